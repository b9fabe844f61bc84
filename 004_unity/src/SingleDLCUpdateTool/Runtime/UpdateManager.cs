/*
 * Brings a game's install folder in line with a server, either by downloading and unpacking one
 * full zip or by comparing per-file MD5 lists and fetching only the files that differ. StartUpdate
 * refuses overlapping runs through isUpdating and starts UpdateCoroutine. UpdateCoroutine runs the
 * full or the incremental coroutine, then reads the resulting version.json and stores the new
 * local version through ConfigManager. Both inner paths report progress through one shared
 * UpdateProgress object. When an inner path fails, it clears isUpdating, sets updateAborted and
 * raises OnUpdateComplete itself, so the outer coroutine stops without reporting again. Both paths
 * write version.json last, through a temp file, so its presence marks a finished install.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace SingleDLCUpdateTool
{
    /// <summary>
    /// Runs as one persistent MonoBehaviour so its coroutines keep running across scene loads.
    /// Timings and failures are also recorded into UpdateReport.Current whenever one exists.
    /// </summary>
    public class UpdateManager : MonoBehaviour
    {
        /// <summary>
        /// The extraction phase fills the remaining 0.3 of the bar. For example, with half the
        /// bytes extracted the bar reads 0.7 + 0.3 × 0.5 = 0.85.
        /// </summary>
        private const float DownloadPhaseWeight = 0.7f;   // download 占70%
        private const string VersionFileName = "version.json";

        /// <summary>
        /// Set by Awake, which runs inside AddComponent, so the lazy getter and a component placed
        /// in a scene both end up registered here.
        /// </summary>
        private static UpdateManager instance;
        public static UpdateManager Instance
        {
            get
            {
                // The first access creates a GameObject carrying this component. DontDestroyOnLoad
                // keeps it alive across scene changes.
                if (instance == null)
                {
                    GameObject go = new GameObject("[SingleDLC]UpdateManager");
                    instance = go.AddComponent<UpdateManager>();
                    DontDestroyOnLoad(go);
                }
                return instance;
            }
        }

        /// <summary>
        /// Handlers receive the same UpdateProgress instance on each call, mutated in place between
        /// calls. FullUpdate replaces the instance at its start, so a handler that keeps a
        /// reference across updates can hold an old one.
        /// </summary>
        public event Action<UpdateProgress> OnProgressChanged;
        /// <summary>
        /// Raised with true and a message when an update finishes, or with false and a reason
        /// string when a step fails.
        /// </summary>
        public event Action<bool, string> OnUpdateComplete;

        private string currentGameId;
        private GameInfo currentGame;
        private string tempPath;
        /// <summary>
        /// Blocks a second StartUpdate until the current run clears it. The inner failure branches
        /// clear it together with setting updateAborted.
        /// </summary>
        private bool isUpdating;
        /// <summary>
        /// Tells UpdateCoroutine that the inner coroutine has already cleared isUpdating and raised
        /// OnUpdateComplete.
        /// </summary>
        private bool updateAborted;
        /// <summary>
        /// Rebuilt on each incremental run. It holds Add entries first, for files that are new or
        /// have a different hash on the server, then Delete entries for files listed only locally.
        /// </summary>
        private List<FileChange> changes = new List<FileChange>();
        private UpdateProgress progress = new UpdateProgress();

        /// <summary>
        /// Creates a TempUpdate folder one level above Application.dataPath. The full zip is
        /// downloaded into it before extraction.
        /// </summary>
        private void Awake()
        {
            instance = this;
            tempPath = Path.Combine(Application.dataPath, "..", "TempUpdate");
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }
        }

        /// <summary>
        /// Agent整合专用：DLC下载/安装完成后, 用服务器给的版本号直接覆盖本地version.json,
        /// 绕过Unity侧增量对比。只用于首次下载/安装后的版本对齐, 不发起任何文件请求。
        /// </summary>
        /// <param name="gamePath">游戏路径（安装目录）</param>
        /// <param name="version">服务器端游戏版本，uint字符串，如 "160"</param>
        /// <returns>是否写入成功</returns>
        public bool OverwriteLocalVersion(string gamePath, string version)
        {
            // An empty or null version writes nothing and returns false.
            if (string.IsNullOrEmpty(version)) return false;
            bool ok = VersionManager.WriteLocalVersion(gamePath, version);
            Debug.Log(ok
                ? "[SingleDLC UpdateManager] 本地版本已对齐: " + version
                : "[SingleDLC UpdateManager] 本地版本对齐失败, 路径: " + gamePath);
            return ok;
        }

        /// <summary>
        /// game.id and game.path must be set. A call made while a run is in progress is logged and
        /// dropped rather than queued.
        /// </summary>
        public void StartUpdate(GameInfo game, bool fullUpdate = false)
        {
            if (isUpdating)
            {
                Debug.LogError("[SingleDLC UpdateManager] 上一次更新尚未结束，忽略本次请求: " + game.id);
                return;
            }
            currentGame = game;
            currentGameId = game.id;
            isUpdating = true;
            updateAborted = false;
            progress.isFullPackagePhase = false;   // 防止上一次全量包残留的标志位串进本次更新

            StartCoroutine(UpdateCoroutine(fullUpdate));
        }

        /// <summary>
        /// URLs are built as server/gameId/…, so a server S and id g1 give S/g1/g1_full.zip for a
        /// full update and S/g1/version.json for an incremental one.
        /// </summary>
        private IEnumerator UpdateCoroutine(bool fullUpdate)
        {
            string serverUrl = ConfigManager.Instance.GetServerUrl();
            string gameUrl = serverUrl + "/" + currentGameId;
            string gamePath = currentGame.path;

            if (fullUpdate)
            {
                yield return StartCoroutine(FullUpdate(gameUrl, gamePath));
            }
            else
            {
                yield return StartCoroutine(IncrementalUpdate(gameUrl, gamePath));
            }

            // The inner coroutine has already reported the failure, so returning here avoids
            // raising OnUpdateComplete a second time.
            if (updateAborted)
            {
                yield break;
            }

            // 读更新后的版本号前先确认version.json真的产出了,
            // 否则 ReadVersionFromLocalFile 会悄悄回退 "0.0.0", 导致Agent误判下载成功
            string verifyPath = Path.Combine(gamePath, "version.json");
            if (!File.Exists(verifyPath))
            {
                // Separates a missing or empty folder from a folder that holds files but no
                // version.json, so the report carries the more specific reason.
                string reason = (!Directory.Exists(gamePath) || Directory.GetFileSystemEntries(gamePath).Length == 0)
                    ? "下载后目录仍为空"
                    : "下载的文件中没有version.json";
                Debug.LogError("[SingleDLC UpdateManager] " + reason + ", 路径: " + verifyPath);
                if (UpdateReport.Current != null) UpdateReport.Current.SetFailure("install", reason);
                isUpdating = false;
                if (OnUpdateComplete != null) OnUpdateComplete(false, reason);
                yield break;
            }

            // The version, a timestamp and the cleared update flag are saved through ConfigManager
            // before success is reported.
            string newVersion = ReadVersionFromLocalFile(gamePath);
            currentGame.localVersion = newVersion;
            currentGame.lastUpdated = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            currentGame.hasUpdate = false;
            ConfigManager.Instance.UpdateGameInfo(currentGame);

            isUpdating = false;
            if (OnUpdateComplete != null) OnUpdateComplete(true, "更新完成");
        }

        /// <summary>
        /// Downloads the zip to tempPath, empties the game folder, extracts into it and deletes the
        /// zip, in that order. The game folder is touched only after a successful download, so a
        /// failed download leaves the existing install in place.
        /// </summary>
        private IEnumerator FullUpdate(string gameUrl, string gamePath)
        {
            string downloadUrl = gameUrl + "/" + currentGameId + "_full.zip";
            string zipPath = Path.Combine(tempPath, "full.zip");

            // A fresh object drops counts left from an earlier run. totalFiles of 1 stands for the
            // single archive until ExtractZip replaces it with the entry count.
            progress = new UpdateProgress();
            progress.totalFiles = 1;
            progress.completedFiles = 0;
            progress.currentFile = "下载全量包";
            progress.isFullPackagePhase = true;
            OnProgressChanged?.Invoke(progress);

            bool downloadComplete = false;
            bool downloadSuccess = false;
            // Measured from the request until the completion callback, then added to the report as
            // download time.
            var downloadSw = System.Diagnostics.Stopwatch.StartNew();
            NetworkManager.Instance.DownloadFile(
                downloadUrl,
                zipPath,
                (success) =>
                {
                    downloadSw.Stop();
                    if (UpdateReport.Current != null) UpdateReport.Current.AddDownload(downloadSw.ElapsedMilliseconds);
                    downloadSuccess = success;
                    downloadComplete = true;
                },
                (p) =>
                {
                    progress.downloadedBytes = (long)(p * 1000000);
                    // 下载进度占前70%, 其余留给解压
                    progress.progress = p * DownloadPhaseWeight;
                    if (OnProgressChanged != null) OnProgressChanged.Invoke(progress);
                }
            );

            // Waits one frame at a time for the completion callback, which sets the flag for both
            // success and failure.
            while (!downloadComplete)
            {
                yield return null;
            }

            // No files in the game folder have been changed at this point.
            if (!downloadSuccess)
            {
                string downloadError = "全量包下载失败";
                Debug.LogError("[SingleDLC FullUpdate] 下载失败，取消更新");
                if (UpdateReport.Current != null) UpdateReport.Current.SetFailure("download", downloadError);
                progress.currentFile = "下载失败";
                OnProgressChanged?.Invoke(progress);
                isUpdating = false;
                updateAborted = true;
                OnUpdateComplete?.Invoke(false, downloadError);
                yield break;
            }

            progress.currentFile = "解压中";
            progress.isFullPackagePhase = false;
            // 下载阶段结束, 进度定在0.7
            progress.progress = DownloadPhaseWeight;
            OnProgressChanged?.Invoke(progress);

            // 用各自安全的清理,不再需要事后补写版本号
            var overallSw = System.Diagnostics.Stopwatch.StartNew();
            try
            {
                // Passing null protects nothing, so every file and subfolder under gamePath is
                // removed while the folder itself is kept for extraction.
                if (Directory.Exists(gamePath))
                {
                    DeleteGameContentsExcept(gamePath, null);   // 清空目录内容
                }
                else
                {
                    Directory.CreateDirectory(gamePath);
                }
                // Time spent clearing the folder is recorded as install time here; extraction time
                // is added separately below.
                overallSw.Stop();
                if (UpdateReport.Current != null) UpdateReport.Current.AddInstall(overallSw.ElapsedMilliseconds);
            }
            catch (Exception e)
            {
                overallSw.Stop();
                if (UpdateReport.Current != null) UpdateReport.Current.AddInstall(overallSw.ElapsedMilliseconds);
                string prepareError = "解压准备失败: " + e.Message;
                Debug.LogError("[SingleDLC FullUpdate] " + prepareError);
                if (UpdateReport.Current != null) UpdateReport.Current.SetFailure("install", prepareError);
                progress.currentFile = "解压失败";
                OnProgressChanged?.Invoke(progress);
                isUpdating = false;
                updateAborted = true;
                OnUpdateComplete?.Invoke(false, prepareError);
                yield break;
            }

            bool extractSuccess = true;
            overallSw = System.Diagnostics.Stopwatch.StartNew();
            // ExtractZip reports failure only through the callback, which flips extractSuccess.
            yield return StartCoroutine(ExtractZip(zipPath, gamePath, () => extractSuccess = false));
            overallSw.Stop();
            if (UpdateReport.Current != null) UpdateReport.Current.AddInstall(overallSw.ElapsedMilliseconds);

            // The zip is deleted whether or not extraction succeeded, so a failed extraction
            // requires a new download.
            if (File.Exists(zipPath))
            {
                File.Delete(zipPath);
            }

            if (!extractSuccess)
            {
                string extractError = "全量包解压失败";
                if (UpdateReport.Current != null) UpdateReport.Current.SetFailure("install", extractError);
                isUpdating = false;
                updateAborted = true;
                OnUpdateComplete?.Invoke(false, extractError);
                yield break;
            }

            // Reached only after extraction succeeded; completedFiles now equals the entry count
            // ExtractZip set.
            progress.completedFiles = progress.totalFiles;
            progress.progress = 1f;
            OnProgressChanged?.Invoke(progress);
        }

        // 清目录内容,保留符合条件的路径(Item1:特定文件保护)
        private static void DeleteGameContentsExcept(string gamePath, string protectedPath)
        {
            // protectedPath is normalized to a full path without a trailing separator, so it
            // compares equal to the normalized entry paths in DeleteEntryExcept. Null or empty
            // means everything is deleted.
            string protectedFull = string.IsNullOrEmpty(protectedPath)
                ? null
                : Path.GetFullPath(protectedPath).TrimEnd(
                    Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            foreach (string entry in Directory.GetFileSystemEntries(gamePath))
            {
                DeleteEntryExcept(entry, protectedFull);
            }
        }

        /// <summary>
        /// Descends only into directories that contain the protected path and removes all other
        /// entries outright. A file entry is deleted without a path comparison, so only a directory
        /// path is kept. For example, protecting root/a/b deletes root/x, descends into root/a,
        /// deletes root/a/c and leaves root/a/b.
        /// </summary>
        private static void DeleteEntryExcept(string entry, string protectedFull)
        {
            if (string.IsNullOrEmpty(protectedFull))
            {
                if (File.Exists(entry)) File.Delete(entry);
                else if (Directory.Exists(entry)) Directory.Delete(entry, true);
                return;
            }

            if (File.Exists(entry))
            {
                File.Delete(entry);
                return;
            }
            if (!Directory.Exists(entry)) return;

            string entryFull = Path.GetFullPath(entry).TrimEnd(
                Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            // 命中受保护路径本身, 跳过
            if (string.Equals(entryFull, protectedFull, StringComparison.OrdinalIgnoreCase)) return;

            // 受保护路径在此之下, 需逐个筛选, 不能整目录删除
            if (protectedFull.StartsWith(entryFull + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                foreach (string sub in Directory.GetFileSystemEntries(entry))
                {
                    DeleteEntryExcept(sub, protectedFull);
                }
                return;
            }

            // 无交集, 整目录删除
            Directory.Delete(entry, true);
        }

        /// <summary>
        /// Opens the archive once only to validate it, so a missing or unreadable zip fails before
        /// any file is written. It then extracts every ordinary entry and extracts the root
        /// version.json last. Failures reach the caller only through onError.
        /// </summary>
        private IEnumerator ExtractZip(string zipPath, string gamePath, Action onError)
        {
            bool failed = false;
            string errorMsg = null;

            try
            {
                using (FileStream probe = File.OpenRead(zipPath))
                using (new ZipArchive(probe, ZipArchiveMode.Read)) { }
            }
            catch (Exception e)
            {
                Debug.LogError("[SingleDLC FullUpdate] 解压失败: " + e.Message);
                progress.currentFile = "解压失败";
                OnProgressChanged?.Invoke(progress);
                onError?.Invoke();
                yield break;
            }

            using (FileStream stream = File.OpenRead(zipPath))
            {
                using (ZipArchive archive = new ZipArchive(stream, ZipArchiveMode.Read))
                {
                    // 预计算总数与总字节数(只读元数据,不解压)
                    var fileEntries = new System.Collections.Generic.List<ZipArchiveEntry>();
                    // Only the first entry named exactly version.json at the archive root,
                    // compared ignoring case, is held back. A later duplicate or one inside a
                    // subfolder goes into fileEntries and is extracted like any other file.
                    ZipArchiveEntry versionEntry = null;
                    foreach (var entry in archive.Entries)
                    {
                        if (string.IsNullOrEmpty(entry.Name)) continue;   // 跳过目录条目
                        if (versionEntry == null && IsRootVersionEntry(entry)) versionEntry = entry;
                        else fileEntries.Add(entry);
                    }

                    // total includes the version entry, so the loop leaves completedFiles at
                    // fileEntries.Count. It reaches total only once version.json is written.
                    int total = fileEntries.Count + (versionEntry != null ? 1 : 0);
                    progress.totalFiles = total;
                    progress.completedFiles = 0;

                    long totalBytes = 0;
                    foreach (var entry in fileEntries) totalBytes += entry.Length;
                    if (versionEntry != null) totalBytes += versionEntry.Length;
                    long extractedBytes = 0;
                    progress.totalBytes = totalBytes;
                    progress.downloadedBytes = 0;

                    var sw = System.Diagnostics.Stopwatch.StartNew();

                    for (int i = 0; i < fileEntries.Count; i++)
                    {
                        ZipArchiveEntry entry = fileEntries[i];
                        // Each entry gets its own try, because C# forbids yield return inside a
                        // try block that has a catch clause. Errors are carried out of the loop
                        // through failed and errorMsg.
                        try
                        {
                            string entryPath = Path.Combine(gamePath, entry.FullName);
                            // Entries whose resolved path leaves gamePath abort the extraction.
                            // For example, ../x.dll resolves outside the folder and fails here.
                            if (!IsPathInside(gamePath, entryPath))
                            {
                                throw new IOException("压缩包条目路径不在游戏目录内: " + entry.FullName);
                            }
                            string parentDir = Path.GetDirectoryName(entryPath);
                            if (!string.IsNullOrEmpty(parentDir))
                            {
                                Directory.CreateDirectory(parentDir);
                            }
                            entry.ExtractToFile(entryPath, true);
                        }
                        catch (Exception e)
                        {
                            failed = true;
                            errorMsg = e.Message;
                            break;   // 用标志位代替 yield break
                        }

                        extractedBytes += entry.Length;
                        // 解压进度: 用累计字节 / 总字节 (按大小, 大文件变化缓慢)
                        float extractFrac = totalBytes > 0
                            ? (float)extractedBytes / totalBytes
                            : (total > 0 ? (float)(i + 1) / total : 1f);

                        progress.completedFiles = i + 1;
                        progress.downloadedBytes = extractedBytes;
                        progress.currentFile = "解压中";
                        // 解压进度占后30%(0.7~1)
                        progress.progress = DownloadPhaseWeight + 0.3f * extractFrac;
                        OnProgressChanged?.Invoke(progress);

                        // 分帧: 每 ~30ms 让出一帧
                        if (sw.ElapsedMilliseconds >= 30)
                        {
                            // Batches many small files into one frame while keeping long
                            // extractions from freezing the game.
                            sw.Restart();
                            yield return null;
                        }
                    }

                    // 最后解压版本文件, 使增量更新检测可用 (Item4)
                    if (!failed && versionEntry != null)
                    {
                        progress.currentFile = "写入版本信息";
                        OnProgressChanged?.Invoke(progress);
                        try
                        {
                            string versionDest = Path.Combine(gamePath, "version.json");
                            string versionTempPath = versionDest + ".tmp";
                            // Removes a stale temp file left by an earlier attempt.
                            if (File.Exists(versionTempPath)) File.Delete(versionTempPath);
                            versionEntry.ExtractToFile(versionTempPath, true);
                            CommitFileAtomically(versionTempPath, versionDest);
                            extractedBytes += versionEntry.Length;
                            progress.downloadedBytes = extractedBytes;
                            progress.completedFiles = total;
                            Debug.Log("[SingleDLC FullUpdate] 全量包解压完成，版本文件已最后提交");
                        }
                        catch (Exception e)
                        {
                            failed = true;
                            errorMsg = e.Message;
                        }
                    }
                    sw.Stop();
                }
            }

            // Failures are reported after the using blocks have closed the archive and stream, so
            // the caller can delete the zip file.
            if (failed)
            {
                Debug.LogError("[SingleDLC FullUpdate] 解压失败: " + errorMsg);
                progress.currentFile = "解压失败";
                OnProgressChanged?.Invoke(progress);
                onError?.Invoke();
                yield break;
            }
        }


        /// <summary>
        /// Matches only an entry at the archive root; data/version.json does not match.
        /// </summary>
        private static bool IsRootVersionEntry(ZipArchiveEntry entry)
        {
            return string.Equals(entry.FullName, "version.json", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Both paths are resolved and the root gets exactly one trailing separator. So C:/game2/x
        /// is not inside C:/game, and the root itself is not inside itself. The comparison ignores
        /// case.
        /// </summary>
        private static bool IsPathInside(string rootPath, string path)
        {
            string rootFull = Path.GetFullPath(rootPath).TrimEnd(
                Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(path).StartsWith(rootFull, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// File.Replace swaps in the file over an existing target, and File.Move handles a new one.
        /// If either throws while the temp file still exists, the temp file is copied over the
        /// target with overwrite. If the temp file is gone, the original exception is rethrown. Any
        /// remaining temp file is removed afterwards, and errors from that delete are ignored.
        /// </summary>
        private static void CommitFileAtomically(string tempPath, string destPath)
        {
            try
            {
                if (File.Exists(destPath))
                {
                    File.Replace(tempPath, destPath, null);
                }
                else
                {
                    File.Move(tempPath, destPath);
                }
                return;
            }
            catch (Exception)
            {
                // Replace/Move 在少数跨卷场景下会失败, 回退到复制提交
                if (!File.Exists(tempPath))
                {
                    throw;
                }

                File.Copy(tempPath, destPath, true);
            }
            finally
            {
                if (File.Exists(tempPath))
                {
                    try { File.Delete(tempPath); }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Fetches the server's version.json and diffs its file-to-MD5 map against the local one.
        /// It then applies the changes in list order and finally rewrites the local version.json
        /// from a second fetch. Because the local list changes only at the end, a run that stops
        /// partway is diffed again from the old list the next time.
        /// </summary>
        private IEnumerator IncrementalUpdate(string gameUrl, string gamePath)
        {
            string serverUrl = ConfigManager.Instance.GetServerUrl();
            string versionUrl = serverUrl + "/" + currentGameId + "/version.json";

            progress.currentFile = "获取版本信息";
            OnProgressChanged?.Invoke(progress);

            string json = null;
            bool versionDone = false;
            var versionSw = System.Diagnostics.Stopwatch.StartNew();
            // The error callback only sets the done flag. json stays null, so the empty check
            // below treats a failed request the same as an empty body.
            NetworkManager.Instance.Get(versionUrl, (result) =>
            {
                versionSw.Stop();
                if (UpdateReport.Current != null) UpdateReport.Current.AddRequest(versionSw.ElapsedMilliseconds);
                json = result;
                versionDone = true;
            }, (error) =>
            {
                versionSw.Stop();
                if (UpdateReport.Current != null) UpdateReport.Current.AddRequest(versionSw.ElapsedMilliseconds);
                versionDone = true;
            });

            while (!versionDone)
            {
                yield return null;
            }

            if (string.IsNullOrEmpty(json))
            {
                string versionError = "获取版本信息失败";
                Debug.LogError("[SingleDLC IncrementalUpdate] " + versionError + ", URL: " + versionUrl);
                if (UpdateReport.Current != null) UpdateReport.Current.SetFailure("download", versionError);
                progress.currentFile = versionError;
                OnProgressChanged?.Invoke(progress);
                isUpdating = false;
                updateAborted = true;
                OnUpdateComplete?.Invoke(false, versionError);
                yield break;
            }

            var serverFiles = ParseVersionJson(json);
            var localFiles = LoadLocalVersionFiles(gamePath);

            changes.Clear();
            int totalChanges = 0;

            foreach (var kvp in serverFiles)
            {
                // A file counts as changed when it is missing locally or when its hash differs as
                // an exact string. For example, local a.dll=abc and server a.dll=abd gives an Add.
                if (!localFiles.ContainsKey(kvp.Key) || localFiles[kvp.Key] != kvp.Value)
                {
                    changes.Add(new FileChange
                    {
                        relativePath = kvp.Key,
                        serverMd5 = kvp.Value,
                        type = FileChange.ChangeType.Add
                    });
                    totalChanges++;
                }
            }

            // Delete entries are appended after every Add, so removals run only once all downloads
            // have succeeded.
            foreach (var kvp in localFiles)
            {
                if (!serverFiles.ContainsKey(kvp.Key))
                {
                    changes.Add(new FileChange
                    {
                        relativePath = kvp.Key,
                        type = FileChange.ChangeType.Delete
                    });
                    totalChanges++;
                }
            }

            progress.totalFiles = totalChanges;
            progress.completedFiles = 0;

            int completed = 0;
            foreach (var change in changes)
            {
                progress.currentFile = change.relativePath;
                progress.completedFiles = completed;
                // Advances by whole files here and by fractional file progress during a download.
                // For example, 3 of 10 done with the fourth half fetched gives (3 + 0.5) / 10 =
                // 0.35.
                progress.progress = totalChanges > 0 ? (float)completed / totalChanges : 1f;
                OnProgressChanged?.Invoke(progress);

                if (change.type == FileChange.ChangeType.Delete)
                {
                    string deletePath = Path.Combine(gamePath, change.relativePath);
                    // A delete path outside gamePath, or a file that is already absent, is skipped
                    // and still counted as completed.
                    if (IsPathInside(gamePath, deletePath) && File.Exists(deletePath))
                    {
                        var installSw = System.Diagnostics.Stopwatch.StartNew();
                        File.Delete(deletePath);
                        installSw.Stop();
                        if (UpdateReport.Current != null) UpdateReport.Current.AddInstall(installSw.ElapsedMilliseconds);
                    }
                }
                else
                {
                    string fileUrl = serverUrl + "/" + currentGameId + "/files/" + change.relativePath;
                    string filePath = Path.Combine(gamePath, change.relativePath);
                    if (!IsPathInside(gamePath, filePath))
                    {
                        Debug.LogWarning("[SingleDLC IncrementalUpdate] 跳过不在游戏目录内的路径: " + change.relativePath);
                        // A skipped path still advances completed, so the progress fraction keeps
                        // its denominator.
                        completed++;
                        continue;
                    }

                    string dirPath = Path.GetDirectoryName(filePath);
                    // DownloadFile is given the final path directly, so its parent folder must
                    // exist first.
                    Directory.CreateDirectory(dirPath);

                    bool downloadSuccess = false;
                    bool done = false;

                    // 单文件下载加重试 (3次, 每次间隔1秒)
                    int maxRetries = 3;
                    // Each attempt downloads straight over the installed file. A failed attempt's
                    // output is deleted before the next try. After three failures the old copy is
                    // gone and the whole update is aborted.
                    for (int retry = 0; retry < maxRetries; retry++)
                    {
                        // Reset on each attempt, because the previous attempt's callback has
                        // already set it.
                        done = false;
                        var downloadSw = System.Diagnostics.Stopwatch.StartNew();
                        NetworkManager.Instance.DownloadFile(
                            fileUrl,
                            filePath,
                            (success) =>
                            {
                                downloadSw.Stop();
                                if (UpdateReport.Current != null) UpdateReport.Current.AddDownload(downloadSw.ElapsedMilliseconds);
                                if (success)
                                {
                                    var checkSw = System.Diagnostics.Stopwatch.StartNew();
                                    // The downloaded file is hashed to lowercase hex and compared
                                    // with the server value as an exact string. A mismatch is
                                    // logged and reported, and the download still counts as a
                                    // success.
                                    string localMd5 = CalculateMD5(filePath);
                                    checkSw.Stop();
                                    if (UpdateReport.Current != null) UpdateReport.Current.AddCheck(checkSw.ElapsedMilliseconds);
                                    if (localMd5 != change.serverMd5)
                                    {
                                        // MD5不会阻塞更新, 但必须告诉Agent本次报告有问题
                                        Debug.LogWarning("文件MD5不匹配: " + change.relativePath);
                                        if (UpdateReport.Current != null) UpdateReport.Current.MarkCheckMismatch(change.relativePath);
                                    }
                                    downloadSuccess = true;
                                }
                                done = true;
                            },
                            (fileProgress) =>
                            {
                                progress.currentFile = change.relativePath;
                                progress.completedFiles = completed;
                                progress.progress = totalChanges > 0
                                    ? (completed + fileProgress) / totalChanges
                                    : 1f;
                                OnProgressChanged?.Invoke(progress);
                            }
                        );

                        while (!done)
                        {
                            yield return null;
                        }

                        if (downloadSuccess) break;

                        // 失败: 删弃产物, 等 1 秒重试
                        if (File.Exists(filePath)) File.Delete(filePath);
                        Debug.LogWarning(string.Format("[SingleDLC 重试 {0}/{1}] 下载失败: {2}", retry + 1, maxRetries, change.relativePath));
                        // WaitForSeconds uses scaled time, so the pause before a retry lasts as
                        // long as Time.timeScale allows.
                        yield return new WaitForSeconds(1f);
                    }

                    if (!downloadSuccess)
                    {
                        // 重试耗尽: 仍然取消整次更新 (保守, 避免半成品)
                        string errorMsg = "文件下载失败: " + change.relativePath;
                        Debug.LogError("[SingleDLC 更新失败] " + errorMsg);
                        if (UpdateReport.Current != null)
                            UpdateReport.Current.SetFailure("download", errorMsg);
                        isUpdating = false;
                        updateAborted = true;
                        OnUpdateComplete?.Invoke(false, errorMsg);
                        yield break;
                    }
                }

                completed++;
            }

            // 最后下载version.json
            progress.currentFile = "下载版本文件";
            OnProgressChanged?.Invoke(progress);

            bool versionFileDone = false;
            bool versionFileSuccess = false;
            // Fetched again rather than reusing the first response, so the stored list is whatever
            // the server returns at the end of the run.
            string finalVersionUrl = serverUrl + "/" + currentGameId + "/version.json";
            var finalVersionSw = System.Diagnostics.Stopwatch.StartNew();
            NetworkManager.Instance.Get(finalVersionUrl, (versionJson) =>
            {
                finalVersionSw.Stop();
                if (UpdateReport.Current != null) UpdateReport.Current.AddRequest(finalVersionSw.ElapsedMilliseconds);
                if (!string.IsNullOrEmpty(versionJson))
                {
                    var installVersionSw = System.Diagnostics.Stopwatch.StartNew();
                    WriteVersionJsonAtomically(gamePath, versionJson);
                    installVersionSw.Stop();
                    if (UpdateReport.Current != null) UpdateReport.Current.AddInstall(installVersionSw.ElapsedMilliseconds);
                    versionFileSuccess = true;
                }
                else
                {
                    Debug.LogError("[SingleDLC IncrementalUpdate] 版本文件内容为空，放弃提交");
                    if (UpdateReport.Current != null) UpdateReport.Current.SetFailure("download", "版本文件内容为空");
                }
                versionFileDone = true;
            }, (error) =>
            {
                finalVersionSw.Stop();
                if (UpdateReport.Current != null) UpdateReport.Current.AddRequest(finalVersionSw.ElapsedMilliseconds);
                string versionDownloadError = "版本文件下载失败: " + error;
                Debug.LogError("[SingleDLC IncrementalUpdate] " + versionDownloadError);
                if (UpdateReport.Current != null) UpdateReport.Current.SetFailure("download", versionDownloadError);
                versionFileDone = true;
            });

            while (!versionFileDone)
            {
                yield return null;
            }

            // Both failure callbacks have already filled the report, so only the flags and the
            // event remain to be set.
            if (!versionFileSuccess)
            {
                isUpdating = false;
                updateAborted = true;
                OnUpdateComplete?.Invoke(false, "版本文件下载失败");
                yield break;
            }

            // completedFiles is set to the full change count, including any skipped paths, before
            // progress is reported as 1.
            progress.completedFiles = totalChanges;
            progress.progress = 1f;
            OnProgressChanged?.Invoke(progress);
        }

        /// <summary>
        /// Writes the whole text to version.json.tmp beside the target and then commits it through
        /// CommitFileAtomically. It creates the parent folder first so the write can succeed on a
        /// fresh install.
        /// </summary>
        private static void WriteVersionJsonAtomically(string gamePath, string json)
        {
            string versionFilePath = Path.Combine(gamePath, "version.json");
            string versionTempPath = versionFilePath + ".tmp";
            string parentDir = Path.GetDirectoryName(versionFilePath);

            if (!string.IsNullOrEmpty(parentDir))
            {
                Directory.CreateDirectory(parentDir);
            }

            File.WriteAllText(versionTempPath, json);
            CommitFileAtomically(versionTempPath, versionFilePath);
        }

        // 只读 version.json.version (纯字符串解析, 规避 JsonUtility 运行时对私有字段反序列化不稳)。
        private string ReadVersionFromLocalFile(string gamePath)
        {
            string localVersionPath = Path.Combine(gamePath, "version.json");
            if (!File.Exists(localVersionPath))
            {
                return "0.0.0";
            }

            string json = File.ReadAllText(localVersionPath);
            try
            {
                // Uses the first "version" key, skips to the colon after it and returns the text
                // between the next two quotes. For example, {"version": "160", …} yields 160. A
                // missing file, a missing key or any index error gives 0.0.0.
                int keyIndex = json.IndexOf("\"version\"");
                if (keyIndex < 0) return "0.0.0";
                int start = json.IndexOf("\"", json.IndexOf(":", keyIndex + 9) + 1) + 1;
                int end = json.IndexOf("\"", start);
                return json.Substring(start, end - start);
            }
            catch
            {
                return "0.0.0";
            }
        }

        /// <summary>
        /// A missing local version.json gives an empty map, which turns every server file into an
        /// Add.
        /// </summary>
        private Dictionary<string, string> LoadLocalVersionFiles(string gamePath)
        {
            Dictionary<string, string> files = new Dictionary<string, string>();
            string localVersionPath = Path.Combine(gamePath, "version.json");

            if (File.Exists(localVersionPath))
            {
                string json = File.ReadAllText(localVersionPath);
                files = ParseVersionJson(json);
            }

            return files;
        }

        /// <summary>
        /// Reads alternating quoted strings as key and then value, from just past "files" to the
        /// last closing brace. For example, "files": {"a.dll": "abc"} gives a.dll → abc. Values
        /// must be quoted strings, and a repeated key keeps its last value.
        /// </summary>
        private Dictionary<string, string> ParseVersionJson(string json)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            int filesStart = json.IndexOf("\"files\"") + 9;
            int filesEnd = json.LastIndexOf("}");

            // IndexOf returns −1 for a missing "files" key, which becomes 8 after adding its
            // 9-character length, so this check catches it.
            if (filesStart < 9 || filesEnd < 0)
            {
                return result;
            }

            string filesJson = json.Substring(filesStart, filesEnd - filesStart);
            int pos = 0;

            while (pos < filesJson.Length)
            {
                int keyStart = filesJson.IndexOf("\"", pos);
                if (keyStart < 0) break;

                int keyEnd = filesJson.IndexOf("\"", keyStart + 1);
                if (keyEnd < 0) break;

                string key = filesJson.Substring(keyStart + 1, keyEnd - keyStart - 1);

                int valueStart = filesJson.IndexOf("\"", keyEnd + 1);
                if (valueStart < 0) break;

                int valueEnd = filesJson.IndexOf("\"", valueStart + 1);
                if (valueEnd < 0) break;

                string value = filesJson.Substring(valueStart + 1, valueEnd - valueStart - 1);
                result[key] = value;

                pos = valueEnd + 1;
            }

            return result;
        }

        /// <summary>
        /// Returns the hash as 32 lowercase hex characters, the format compared against serverMd5.
        /// </summary>
        private string CalculateMD5(string filePath)
        {
            using (MD5 md5 = MD5.Create())
            {
                using (FileStream stream = File.OpenRead(filePath))
                {
                    byte[] hash = md5.ComputeHash(stream);
                    StringBuilder sb = new StringBuilder();
                    foreach (byte b in hash)
                    {
                        sb.Append(b.ToString("x2"));
                    }
                    return sb.ToString();
                }
            }
        }
    }
}
