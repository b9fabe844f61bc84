// Stand-in for Easy Save 3: the scripts only name its namespace ES3Internal (a using directive), which a
// referenced assembly holds only with a type in it.
namespace ES3Internal
{
    internal static class ES3Namespace { }
}
