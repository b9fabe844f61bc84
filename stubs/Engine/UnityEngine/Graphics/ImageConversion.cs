// Stand-in for Unity's ImageConversion (LoadImage): the work is Texture2D's.

namespace UnityEngine
{
    public static class ImageConversion
    {
        public static bool LoadImage(this Texture2D tex, byte[] data) => tex.LoadImage(data, false);
    }
}
