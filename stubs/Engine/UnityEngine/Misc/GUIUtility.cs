// Stand-in for Unity's GUIUtility: the system clipboard is kept in memory (there is no desktop here).
namespace UnityEngine
{
    public static class GUIUtility
    {
        public static string systemCopyBuffer { get; set; } = "";
    }
}
