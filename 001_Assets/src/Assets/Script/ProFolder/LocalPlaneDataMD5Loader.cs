/*
 * Keeps a local mirror of aircraft files under StreamingAssets/LocalAircraftInfo in step with an
 * online list, using MD5 digests to decide what to fetch. LoadAllLocalPlaneDataMD5 hashes the four
 * textures, screenshot and data text file in each numeric-id folder. It then rebuilds
 * StaticHolder.localPlaneDataMD5s in sort.txt order or by id. CompareAndSync compares that list
 * with StaticHolder.onlinePlaneDataMD5s and queues downloads for new ids and changed files, which
 * BatchDownload runs at most five at a time. It then deletes folders for ids gone online, writes a
 * fresh sort.txt and rescans, while the static isSyncing flag keeps a second sync from starting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Networking;

public static class LocalPlaneDataMD5Loader
{
    /// <summary>
    /// Set by CompareAndSync for the length of a sync; a call made while it is true returns at once
    /// without invoking its callback.
    /// </summary>
    public static bool isSyncing = false;
    // 最大并发下载数
    private const int MaxConcurrentDownloads = 5;

    /// <summary>
    /// 遍历 LocalAircraftInfo 下的所有2级子目录，加载飞机数据
    /// </summary>
    public static void LoadAllLocalPlaneDataMD5()
    {
        string rootPath = Path.Combine(Application.streamingAssetsPath, "LocalAircraftInfo");
        // A missing root leaves the existing list untouched, because the Clear below is not
        // reached.
        if (!Directory.Exists(rootPath))
        {
            Debug.LogWarning($"LocalAircraftInfo目录不存在: {rootPath}");
            return;
        }
        StaticHolder.localPlaneDataMD5s.Clear();
        
        // Only the immediate subfolders are read; a folder whose name does not parse as a long,
        // such as "backup", is skipped.
        foreach (var dirPath in Directory.GetDirectories(rootPath))
        {
            // 目录名即 id
            if (!long.TryParse(Path.GetFileName(dirPath), out long id))
                continue;

            // Any file that is absent leaves its MD5 field unset, so the comparison in
            // CompareAndSync treats it as different from any online digest that is not also unset.
            LocalPlaneDataMD5 info = new LocalPlaneDataMD5 { id = id };

            // 计算各文件的 MD5
            string texture01File = Path.Combine(dirPath, "1.png");
            if (File.Exists(texture01File))
                info.planeTexture01MD5 = GetMD5Hash(texture01File);

            string texture02File = Path.Combine(dirPath, "2.png");
            if (File.Exists(texture02File))
                info.planeTexture02MD5 = GetMD5Hash(texture02File);

            string texture03File = Path.Combine(dirPath, "3.png");
            if (File.Exists(texture03File))
                info.planeTexture03MD5 = GetMD5Hash(texture03File);

            string texture04File = Path.Combine(dirPath, "4.png");
            if (File.Exists(texture04File))
                info.planeTexture04MD5 = GetMD5Hash(texture04File);

            string screenShotFile = Path.Combine(dirPath, "Screenshot.png");
            if (File.Exists(screenShotFile))
                info.screenShotMD5 = GetMD5Hash(screenShotFile);

            // 查找 .txt 文件（飞机数据文件名可能不固定）
            string[] txtFiles = Directory.GetFiles(dirPath, "*.txt");
            // Only the first file returned by GetFiles is hashed. CompareAndSync deletes old .txt
            // files before fetching a new one, so each folder keeps a single data file.
            if (txtFiles.Length > 0)
            {
                // 取第一个 txt 作为数据文件
                info.planeDataMD5 = GetMD5Hash(txtFiles[0]);
            }
            StaticHolder.localPlaneDataMD5s.Add(info);
        }

        // 排序：优先使用 sort.txt，没有则按 id 升序
        string sortFilePath = Path.Combine(rootPath, "sort.txt");
        if (File.Exists(sortFilePath))
            ApplySortOrder(sortFilePath);
        else
            StaticHolder.localPlaneDataMD5s.Sort((a, b) => a.id.CompareTo(b.id));
    }

    /// <summary>
    /// Reorders the loaded list by the comma-separated ids in sort.txt: listed ids come first in
    /// file order, then the rest in scan order. For example, a file holding "3, 1" with folders 1,
    /// 2 and 3 gives 3, 1, 2. Ids that are not numbers or have no folder are ignored.
    /// </summary>
    private static void ApplySortOrder(string sortFilePath)
    {
        string[] idStrings = File.ReadAllText(sortFilePath).Split(',', StringSplitOptions.RemoveEmptyEntries);

        // 使用字典加速查找
        var dict = new Dictionary<long, LocalPlaneDataMD5>();
        foreach (var s in StaticHolder.localPlaneDataMD5s)
            dict[s.id] = s;

        var sortedList = new List<LocalPlaneDataMD5>();
        foreach (string idStr in idStrings)
        {
            string trimmed = idStr.Trim();
            if (long.TryParse(trimmed, out long id) && dict.TryGetValue(id, out var solt))
                sortedList.Add(solt);
        }

        // 追加未在 sort.txt 中的条目
        foreach (var plane in StaticHolder.localPlaneDataMD5s)
        {
            if (!sortedList.Contains(plane))
                sortedList.Add(plane);
        }

        // The list object is replaced rather than reordered in place, so any reference to the old
        // list held elsewhere keeps the previous order.
        StaticHolder.localPlaneDataMD5s = sortedList;
    }
    

    #region 同步下载的方法

    /// <summary>
    /// 同步本地与在线飞机数据：文件比对 + 文件下载
    /// </summary>
    public static IEnumerator CompareAndSync(Action onComplete = null)
    {
        // 防止重复执行
        if (isSyncing)
            yield break;
        isSyncing = true;

        string basePath = Path.Combine(Application.streamingAssetsPath, "LocalAircraftInfo");
        // 确保本地目录存在
        if (!Directory.Exists(basePath))
            Directory.CreateDirectory(basePath);

        // 1. 获取在线数据列表
        List<LocalPlaneDataMD5> onlineList = StaticHolder.onlinePlaneDataMD5s;
        List<LocalPlaneDataMD5> localList = StaticHolder.localPlaneDataMD5s;

        // With an empty online list the sync ends here and reports completion, so no local folder
        // is deleted and sort.txt is left as it is.
        if (onlineList.Count == 0)
        {
            isSyncing = false;
            onComplete?.Invoke();
            yield break;
        }

        // 2. 构建本地数据字典（加速查找）
        var localDict = new Dictionary<long, LocalPlaneDataMD5>();
        foreach (var item in localList)
            localDict[item.id] = item;

        var onlineDict = new Dictionary<long, LocalPlaneDataMD5>();
        foreach (var item in onlineList)
            onlineDict[item.id] = item;

        // 3. 比对，生成下载任务列表
        List<KeyValuePair<string, string>> downloadTasks = new List<KeyValuePair<string, string>>();

        // 3.1 本地无此 id → 全量下载所有文件
        foreach (var online in onlineList)
        {
            // A new id gets all six files queued, even when a path is empty; DownloadAndSaveFile
            // counts an empty path as success, so such a slot simply produces no file.
            if (!localDict.ContainsKey(online.id))
            {
                string targetDir = Path.Combine(basePath, online.id.ToString());
                Directory.CreateDirectory(targetDir);

                downloadTasks.Add(new KeyValuePair<string, string>(
                    online.planeTexture01Path,
                    Path.Combine(targetDir, "1.png")));
                downloadTasks.Add(new KeyValuePair<string, string>(
                    online.planeTexture02Path,
                    Path.Combine(targetDir, "2.png")));
                downloadTasks.Add(new KeyValuePair<string, string>(
                    online.planeTexture03Path,
                    Path.Combine(targetDir, "3.png")));
                downloadTasks.Add(new KeyValuePair<string, string>(
                    online.planeTexture04Path,
                    Path.Combine(targetDir, "4.png")));
                downloadTasks.Add(new KeyValuePair<string, string>(
                    online.chartlet,
                    Path.Combine(targetDir, "Screenshot.png")));
                // The data file is named after the aircraft with invalid characters removed, which
                // is why LoadAllLocalPlaneDataMD5 finds it by its .txt extension rather than a
                // fixed name.
                string safeName = SanitizeFileName(online.name);
                downloadTasks.Add(new KeyValuePair<string, string>(
                    online.planeDataPath,
                    Path.Combine(targetDir, safeName + ".txt")));
            }
        }

        // 3.2 本地有但 MD5 不同 → 下载差异文件
        foreach (var online in onlineList)
        {
            // For an id present locally, each file is queued only when the online and local
            // digests differ and an online path exists, so an unchanged file is not fetched again.
            if (localDict.TryGetValue(online.id, out LocalPlaneDataMD5 local))
            {
                string targetDir = Path.Combine(basePath, online.id.ToString());

                // 贴图·1
                if (online.planeTexture01MD5 != local.planeTexture01MD5 &&
                    !string.IsNullOrEmpty(online.planeTexture01Path))
                {
                    downloadTasks.Add(new KeyValuePair<string, string>(
                        online.planeTexture01Path,
                        Path.Combine(targetDir, "1.png")));
                }

                // 贴图·2
                if (online.planeTexture02MD5 != local.planeTexture02MD5 &&
                    !string.IsNullOrEmpty(online.planeTexture02Path))
                {
                    downloadTasks.Add(new KeyValuePair<string, string>(
                        online.planeTexture02Path,
                        Path.Combine(targetDir, "2.png")));
                }

                // 贴图·3
                if (online.planeTexture03MD5 != local.planeTexture03MD5 &&
                    !string.IsNullOrEmpty(online.planeTexture03Path))
                {
                    downloadTasks.Add(new KeyValuePair<string, string>(
                        online.planeTexture03Path,
                        Path.Combine(targetDir, "3.png")));
                }

                // 贴图·4
                if (online.planeTexture04MD5 != local.planeTexture04MD5 &&
                    !string.IsNullOrEmpty(online.planeTexture04Path))
                {
                    downloadTasks.Add(new KeyValuePair<string, string>(
                        online.planeTexture04Path,
                        Path.Combine(targetDir, "4.png")));
                }

                // 截图
                if (online.screenShotMD5 != local.screenShotMD5 &&
                    !string.IsNullOrEmpty(online.chartlet))
                {
                    downloadTasks.Add(new KeyValuePair<string, string>(
                        online.chartlet,
                        Path.Combine(targetDir, "Screenshot.png")));
                }

                //飞机数据 - 删除目录中已有的 TXT 文件，确保只有一个 TXT
                if (online.planeDataMD5 != local.planeDataMD5 &&
                    !string.IsNullOrEmpty(online.planeDataPath))
                {
                    // 删除已有的 txt 文件（飞机名可能变更）
                    string[] existingTxts = Directory.GetFiles(targetDir, "*.txt");
                    // Old .txt files are deleted while the task list is built, before any download
                    // starts, so a renamed aircraft does not leave two data files in its folder.
                    foreach (string txt in existingTxts)
                    {
                        File.Delete(txt);
                    }

                    string safeName = SanitizeFileName(online.name);
                    downloadTasks.Add(new KeyValuePair<string, string>(
                        online.planeDataPath,
                        Path.Combine(targetDir, safeName + ".txt")));
                }
            }
        }

        // 4. 启动批量下载
        bool allSuccess = true;
        if (downloadTasks.Count > 0)
        {
            Debug.Log($"开始下载 {downloadTasks.Count} 个文件，最多同时 {MaxConcurrentDownloads} 个并发");
            // The lambda copies BatchDownload's result into allSuccess; yielding the enumerator
            // makes this coroutine wait until every queued download has reported.
            yield return BatchDownload(downloadTasks, success => allSuccess = success);
        }

        // 5. 删除本地存在但线上已删除的飞机目录
        foreach (var local in localList)
        {
            // Folders for ids missing online are removed recursively, together with the Unity
            // .meta file beside them.
            if (!onlineDict.ContainsKey(local.id))
            {
                string deletePath = Path.Combine(basePath, local.id.ToString());
                if (Directory.Exists(deletePath))
                {
                    Directory.Delete(deletePath, true);
                }
                string deleteMetaPath = deletePath + ".meta";
                if (File.Exists(deleteMetaPath))
                {
                    File.Delete(deleteMetaPath);
                }
            }
        }

        // 在刷新本地数据前写入新的 sort.txt，确保排序顺序正确
        WriteSortFile(basePath, onlineList);

        // 6. 刷新本地数据
        LoadAllLocalPlaneDataMD5();

        // isSyncing is cleared whatever the outcome, but onComplete runs only when every download
        // succeeded, so a caller waiting on it is not notified after a partial failure.
        isSyncing = false;
        if (allSuccess)
            onComplete?.Invoke();
    }

    /// <summary>
    /// 批量下载文件，限制最大并发数
    /// </summary>
    private static IEnumerator BatchDownload(
        List<KeyValuePair<string, string>> tasks,
        Action<bool> onFinished)
    {
        // The callback lambda below captures these counters, and the downloads update them while
        // running on CoroutineHelper.Instance, since a static class cannot start coroutines
        // itself.
        int activeCount = 0;
        int completedCount = 0;
        int failCount = 0;
        int totalCount = tasks.Count;
        int currentIndex = 0;

        // Example with 12 tasks: the first frame starts 5, and each later frame tops the running
        // count back up to 5 as callbacks arrive. The loop exits once all 12 have reported.
        while (completedCount < totalCount)
        {
            // 启动下载直到达到并发上限
            while (activeCount < MaxConcurrentDownloads && currentIndex < totalCount)
            {
                var task = tasks[currentIndex];
                currentIndex++;
                activeCount++;
                CoroutineHelper.Instance.StartCoroutine(DownloadAndSaveFile(task.Key, task.Value,
                    success =>
                    {
                        activeCount--;
                        completedCount++;
                        if (!success)
                            failCount++;
                    }));
            }

            // 等待下一帧
            yield return null;
        }

        // Reports true only when no download failed; an empty task list would report true at once,
        // though CompareAndSync never calls this with none.
        onFinished?.Invoke(failCount == 0);
    }

    /// <summary>
    /// 写入 sort.txt 文件，保证排序顺序一致性
    /// </summary>
    private static void WriteSortFile(string basePath, List<LocalPlaneDataMD5> onlineList)
    {
        // 按 number 字段排序
        var sorted = new List<LocalPlaneDataMD5>(onlineList);
        // Orders by the online number field, so ids 10 and 20 with numbers 2 and 1 are written as
        // "20,10". List.Sort is not stable, so ids with equal numbers can come out in any order.
        sorted.Sort((a, b) =>
        {
            return a.number.CompareTo(b.number);
        });

        string sortStr = string.Join(",", sorted.Select(x => x.id.ToString()));
        string sortPath = Path.Combine(basePath, "sort.txt");
        File.WriteAllText(sortPath, sortStr);
    }

    /// <summary>
    /// 下载单个文件并保存到指定路径
    /// </summary>
    private static IEnumerator DownloadAndSaveFile(string url, string savePath, Action<bool> onComplete = null)
    {
        if (string.IsNullOrEmpty(url))
        {
            onComplete?.Invoke(true); // 没有下载地址，视为成功（无文件可下载）
            yield break;
        }

        // A url that already starts with http, which also covers https, is used as is; any other
        // value is treated as a path and appended to a fixed base address.
        string fullUrl = url.StartsWith("http") ? url : "https://aircraft-portal.example/dev-api" + url;

        bool success = false;
        using (UnityWebRequest www = UnityWebRequest.Get(fullUrl))
        {
            yield return www.SendWebRequest();

            if (www.result == UnityWebRequest.Result.Success)
            {
                try
                {
                    // WriteAllBytes replaces an existing file; a write error is caught and
                    // reported as a failure so the batch counters still advance.
                    File.WriteAllBytes(savePath, www.downloadHandler.data);
                    success = true;
                }
                catch (Exception e)
                {
                    Debug.LogError($"保存失败: {savePath}, 错误: {e.Message}");
                }
            }
            else
            {
                Debug.LogError($"下载失败: {fullUrl}, 错误: {www.error}");
            }
        }

        onComplete?.Invoke(success);
    }

    /// <summary>
    /// 清理文件名中的非法字符
    /// </summary>
    private static string SanitizeFileName(string name)
    {
        // A null or empty name becomes "default", so the data file is saved as default.txt.
        if (string.IsNullOrEmpty(name))
            return "default";

        // 移除不可用于文件名的字符
        char[] invalidChars = Path.GetInvalidFileNameChars();
        string result = name;
        // Strips every character the platform rejects in file names, e.g. "F/16" becomes "F16";
        // the rejected set differs between platforms.
        foreach (char c in invalidChars)
            result = result.Replace(c.ToString(), "");
        return result;
    }

    /// <summary>
    /// 计算文件的 MD5
    /// </summary>
    private static string GetMD5Hash(string filePath)
    {
        using (MD5 md5 = MD5.Create())
        {
            using (FileStream stream = File.OpenRead(filePath))
            {
                byte[] hash = md5.ComputeHash(stream);
                // Produces 32 lowercase hex characters without separators; for example, bytes AB
                // 01 give "AB-01" from BitConverter and then "ab01".
                return BitConverter.ToString(hash).Replace("-", "").ToLower();
            }
        }
    }



    #endregion
}
