// Stand-in for Simple File Browser (namespace SimpleFileBrowser): FileBrowser's load / save dialogs, filters and
// quick links, and FileBrowserHelpers. There is no file dialog here: a dialog closes at once (with the frame's timers) as
// cancelled (onCancel), unless a test has set FileBrowser.NextResult, whose paths it then returns (onSuccess).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace SimpleFileBrowser
{
    public class FileBrowser : MonoBehaviour
    {
        public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }
        public enum PickMode { Files = 0, Folders = 1, FilesAndFolders = 2 }
        public delegate void OnSuccess(string[] paths);
        public delegate void OnCancel();

        public class Filter
        {
            public readonly string name;
            public readonly HashSet<string> extensions;
            public readonly string defaultExtension;
            public Filter(string name) { this.name = name; extensions = null; }
            public Filter(string name, string extension) : this(name, new[] { extension }) { }
            public Filter(string name, params string[] extensions)
            {
                this.name = name;
                this.extensions = new HashSet<string>(extensions.Select(e => e.StartsWith(".") ? e.ToLowerInvariant() : "." + e.ToLowerInvariant()));
                defaultExtension = this.extensions.FirstOrDefault();
            }
            public bool MatchesExtension(string extension, bool extensionMayHaveMultipleSuffixes)
                => extensions == null || extensions.Contains((extension ?? "").ToLowerInvariant());
            public override string ToString() => name + (extensions == null ? "" : " (" + string.Join(", ", extensions) + ")");
        }

        /// <summary>Test hook: the paths the next dialog returns as if the user had picked them (then it is cleared).
        /// While null, a dialog is cancelled.</summary>
        public static string[] NextResult;

        static readonly List<Filter> filters = new List<Filter>();
        static readonly List<(string name, string path)> quickLinks = new List<(string, string)>();
        static string defaultFilter;
        static string[] excludedExtensions = new string[0];
        static bool showAllFiles = true;

        public static bool IsOpen { get; private set; }
        public static bool Success { get; private set; }
        public static string[] Result { get; private set; }
        public static bool AskPermissions { get; set; } = true;
        public static bool SingleClickMode { get; set; }
        public static bool ShowFileOverwriteDialog { get; set; } = true;
        public static bool CheckWriteAccessToDestinationDirectory { get; set; }
        public static bool ShowHiddenFiles { get; set; }
        public static bool DisplayHiddenFilesToggle { get; set; } = true;
        public static string AllFilesFilterText { get; set; } = "All Files (.*)";
        public static string FoldersFilterText { get; set; } = "Folders";
        public static string PickFolderQuickLinkText { get; set; } = "Browse...";
        public static IReadOnlyList<Filter> Filters => filters;

        public static void SetFilters(bool showAllFilesFilter) { showAllFiles = showAllFilesFilter; filters.Clear(); }
        public static void SetFilters(bool showAllFilesFilter, IEnumerable<string> filterExtensions)
            => SetFilters(showAllFilesFilter, filterExtensions?.Select(e => new Filter(e, e)).ToArray() ?? new Filter[0]);
        public static void SetFilters(bool showAllFilesFilter, params string[] filterExtensions) => SetFilters(showAllFilesFilter, (IEnumerable<string>)filterExtensions);
        public static void SetFilters(bool showAllFilesFilter, IEnumerable<Filter> newFilters)
        {
            showAllFiles = showAllFilesFilter;
            filters.Clear();
            if (newFilters != null) filters.AddRange(newFilters.Where(f => f != null));
        }
        public static void SetFilters(bool showAllFilesFilter, params Filter[] newFilters) => SetFilters(showAllFilesFilter, (IEnumerable<Filter>)newFilters);
        public static bool SetDefaultFilter(string defaultFilter)
        {
            FileBrowser.defaultFilter = defaultFilter;
            return defaultFilter == null || filters.Any(f => f.extensions != null && f.extensions.Contains((defaultFilter.StartsWith(".") ? defaultFilter : "." + defaultFilter).ToLowerInvariant()));
        }
        public static void SetExcludedExtensions(params string[] excludedExtensions) => FileBrowser.excludedExtensions = excludedExtensions ?? new string[0];
        public static bool AddQuickLink(string name, string path, Sprite icon = null)
        {
            if (string.IsNullOrEmpty(path) || !Directory.Exists(path)) return false;
            quickLinks.Add((name, path));
            return true;
        }
        public static void ClearQuickLinks() => quickLinks.Clear();
        public static Permission CheckPermission() => Permission.Granted;
        public static Permission RequestPermission() => Permission.Granted;

        public static bool ShowLoadDialog(OnSuccess onSuccess, OnCancel onCancel, PickMode pickMode, bool allowMultiSelection = false,
            string initialPath = null, string initialFilename = null, string title = "Load", string loadButtonText = "Select")
            => Show(onSuccess, onCancel, title);
        public static bool ShowSaveDialog(OnSuccess onSuccess, OnCancel onCancel, PickMode pickMode, bool allowMultiSelection = false,
            string initialPath = null, string initialFilename = null, string title = "Save", string saveButtonText = "Save")
            => Show(onSuccess, onCancel, title);

        public static IEnumerator WaitForLoadDialog(PickMode pickMode, bool allowMultiSelection = false, string initialPath = null,
            string initialFilename = null, string title = "Load", string loadButtonText = "Select")
        {
            if (!ShowLoadDialog(null, null, pickMode, allowMultiSelection, initialPath, initialFilename, title, loadButtonText)) yield break;
            while (IsOpen) yield return null;
        }
        public static IEnumerator WaitForSaveDialog(PickMode pickMode, bool allowMultiSelection = false, string initialPath = null,
            string initialFilename = null, string title = "Save", string saveButtonText = "Save")
        {
            if (!ShowSaveDialog(null, null, pickMode, allowMultiSelection, initialPath, initialFilename, title, saveButtonText)) yield break;
            while (IsOpen) yield return null;
        }

        static OnSuccess pendingSuccess;
        static OnCancel pendingCancel;
        static int dialogId, openFrame;

        // The dialog "opens" now and closes with the frame's timers (this frame or the next) with the test's paths, or cancelled.
        static bool Show(OnSuccess onSuccess, OnCancel onCancel, string title)
        {
            // A dialog still open two frames on lost its closing (the engine was started afresh): forget it.
            if (IsOpen && Time.frameCount <= openFrame + 1) { Debug.LogError("FileBrowser: multiple dialogs are not allowed"); return false; }
            IsOpen = true; Success = false; Result = null; openFrame = Time.frameCount;
            pendingSuccess = onSuccess; pendingCancel = onCancel;
            int id = ++dialogId;
            Debug.Log("FileBrowser: " + title + " dialog (no file dialog here)");
            EngineLoop.At(Time.time, () => { if (IsOpen && id == dialogId) Close(); });
            return true;
        }

        static void Close()
        {
            var paths = NextResult;
            NextResult = null;
            var ok = pendingSuccess; var cancel = pendingCancel;
            pendingSuccess = null; pendingCancel = null;
            IsOpen = false;
            if (paths != null && paths.Length > 0)
            {
                Success = true; Result = paths;
                ok?.Invoke(paths);
            }
            else
            {
                Success = false; Result = null;
                cancel?.Invoke();
            }
        }

        public static void HideDialog(bool invokeCancelCallback = false)
        {
            if (!IsOpen) return;
            var cancel = pendingCancel;
            pendingSuccess = null; pendingCancel = null;
            IsOpen = false; Success = false; Result = null;
            if (invokeCancelCallback) cancel?.Invoke();
        }
    }

    public static class FileBrowserHelpers
    {
        public static bool FileExists(string path) => File.Exists(path);
        public static bool DirectoryExists(string path) => Directory.Exists(path);
        public static bool IsDirectory(string path) => Directory.Exists(path);
        public static bool IsPathDescendantOfAnother(string path, string parentFolderPath)
            => Path.GetFullPath(path).StartsWith(Path.GetFullPath(parentFolderPath).TrimEnd('/', '\\') + Path.DirectorySeparatorChar);
        public static string GetDirectoryName(string path) => Path.GetDirectoryName(path);
        public static string GetFilename(string path) => Path.GetFileName(path);
        public static long GetFilesize(string path) => new FileInfo(path).Length;
        public static DateTime GetLastModifiedDate(string path) => File.GetLastWriteTime(path);
        public static string CreateFileInDirectory(string directoryPath, string filename) { var p = Path.Combine(directoryPath, filename); File.WriteAllBytes(p, new byte[0]); return p; }
        public static string CreateFolderInDirectory(string directoryPath, string folderName) { var p = Path.Combine(directoryPath, folderName); Directory.CreateDirectory(p); return p; }
        public static void WriteBytesToFile(string targetPath, byte[] bytes) => File.WriteAllBytes(targetPath, bytes);
        public static void WriteTextToFile(string targetPath, string text) => File.WriteAllText(targetPath, text);
        public static void AppendBytesToFile(string targetPath, byte[] bytes) { using var f = new FileStream(targetPath, FileMode.Append); f.Write(bytes, 0, bytes.Length); }
        public static void AppendTextToFile(string targetPath, string text) => File.AppendAllText(targetPath, text);
        public static void AppendFileToFile(string targetPath, string sourceFileToAppend) => AppendBytesToFile(targetPath, File.ReadAllBytes(sourceFileToAppend));
        public static byte[] ReadBytesFromFile(string sourcePath) => File.ReadAllBytes(sourcePath);
        public static string ReadTextFromFile(string sourcePath) => File.ReadAllText(sourcePath);
        public static void CopyFile(string sourcePath, string destinationPath) => File.Copy(sourcePath, destinationPath, true);
        public static void MoveFile(string sourcePath, string destinationPath) => File.Move(sourcePath, destinationPath, true);
        public static void DeleteFile(string path) => File.Delete(path);
        public static void DeleteDirectory(string path) => Directory.Delete(path, true);
        public static string RenameFile(string path, string newName) { var p = Path.Combine(Path.GetDirectoryName(path) ?? "", newName); File.Move(path, p); return p; }
    }
}
