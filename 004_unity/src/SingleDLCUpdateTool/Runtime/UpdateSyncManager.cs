using System;
using System.Collections;
using System.IO;
using UnityEngine;

namespace SingleDLCUpdateTool
{
    /// <summary>
    /// A 包更新程序的驱动（SingleDLCUpdateIcon 以 --program="模块目录名" --dlccode="dlcCode" 启动）：
    /// 取服务器版本，新于模块目录 version.json 的版本才更新（无 version.json 时全量，否则增量），
    /// 用 UpdateReport 统计各阶段耗时与结果并上报，然后退出。
    /// </summary>
    public class UpdateSyncManager : MonoBehaviour
    {
        void Start()
        {
            string programId = Arg("--program="), dlcCode = Arg("--dlccode=");
            if (programId == "" || dlcCode == "")
            {
                Debug.LogError("[UpdateSyncManager] 缺少参数 --program= 或 --dlccode=");
                Application.Quit();
                return;
            }
            GameInfo game = ConfigManager.Instance.GetGame(programId);
            if (game == null)
            {
                game = new GameInfo { id = programId, name = programId, path = ConfigManager.Instance.GetDefaultGamePath(programId) };
                ConfigManager.Instance.AddGame(game);
            }
            string localVersion = VersionManager.Instance.GetLocalVersion(game.path);
            Debug.Log("[UpdateSyncManager] program=" + programId + ", dlcCode=" + dlcCode + ", path=" + game.path + ", 本地版本=" + localVersion);

            VersionService.Fetch(programId, "remote", dlcCode, serverVersion =>
            {
                if (VersionManager.Instance.CompareVersionNumbers(localVersion, serverVersion) <= 0)
                {
                    Debug.Log("[UpdateSyncManager] 服务器版本 " + serverVersion + "，已是最新，无需更新");
                    Application.Quit();
                    return;
                }
                bool fullUpdate = !File.Exists(Path.Combine(game.path, "version.json"));
                IpLocationInfo location = IpGeoLocation.TryGetCached();
                UpdateReport.Session session = UpdateReport.Begin(game.name, localVersion, serverVersion,
                    UpdateReport.UpdateTypeOptional, location != null ? location.RegionName : "");
                UpdateManager.Instance.OnUpdateComplete += (ok, message) =>
                {
                    Debug.Log("[UpdateSyncManager] " + (ok ? "更新完成: " : "更新失败: ") + message);
                    if (ok) { session.SetVersionAfter(game.localVersion); session.MarkSuccess(); }
                    session.Finish();
                    StartCoroutine(UploadAndQuit(session));
                };
                Debug.Log("[UpdateSyncManager] " + localVersion + " -> " + serverVersion + (fullUpdate ? "，全量更新" : "，增量更新"));
                UpdateManager.Instance.StartUpdate(game, fullUpdate);
            },
            error =>
            {
                Debug.LogError("[UpdateSyncManager] 获取服务器版本失败: " + error);
                Application.Quit();
            });
        }

        private IEnumerator UploadAndQuit(UpdateReport.Session session)
        {
            yield return UpdateReport.Upload(session);
            Application.Quit();
        }

        private static string Arg(string name)
        {
            string arg = Array.Find(Environment.GetCommandLineArgs(), a => a.StartsWith(name, StringComparison.Ordinal));
            return arg == null ? "" : arg.Substring(name.Length).Trim().Trim('"');
        }
    }
}
