// Stand-in for Simple File Browser: the scripts only name its namespace SimpleFileBrowser (a using directive),
// which a referenced assembly holds only with a type in it.
namespace SimpleFileBrowser
{
    internal static class FileBrowserNamespace { }
}
