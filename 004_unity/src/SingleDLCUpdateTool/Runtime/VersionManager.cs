using System;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace SingleDLCUpdateTool
{
    /// <summary>
    /// 本地版本：读写模块目录下 version.json 的 version 字段，比较版本号。
    /// </summary>
    public class VersionManager
    {
        private const string VersionFileName = "version.json";

        private static VersionManager instance;
        public static VersionManager Instance { get { return instance ?? (instance = new VersionManager()); } }

        /// <summary>gamePath/version.json 的 version，缺失或无法解析时为 "0.0.0"。</summary>
        public string GetLocalVersion(string gamePath)
        {
            string path = Path.Combine(gamePath, VersionFileName);
            try
            {
                string version = File.Exists(path) ? (string)JObject.Parse(File.ReadAllText(path))["version"] : null;
                return string.IsNullOrEmpty(version) ? "0.0.0" : version;
            }
            catch (Exception e)
            {
                Debug.LogWarning("[SingleDLC VersionManager] 读取本地版本失败: " + path + ", " + e.Message);
                return "0.0.0";
            }
        }

        /// <summary>
        /// 按「.」分段逐段按数值比较（"1.0.10" 新于 "1.0.9"，"160" 新于 "159"，缺的段按 0）。
        /// 返回 &gt; 0：服务器版本新于本地（DlcUpdateChecker 据此判定有新版本）；0：相同；&lt; 0：本地更新。
        /// </summary>
        public int CompareVersionNumbers(string localVersion, string serverVersion)
        {
            string[] local = (localVersion ?? "").Trim().Split('.');
            string[] server = (serverVersion ?? "").Trim().Split('.');
            for (int i = 0; i < Math.Max(local.Length, server.Length); i++)
            {
                long l = i < local.Length && long.TryParse(local[i], out long a) ? a : 0;
                long s = i < server.Length && long.TryParse(server[i], out long b) ? b : 0;
                if (l != s) return s > l ? 1 : -1;
            }
            return 0;
        }

        /// <summary>把 version 写入 gamePath/version.json（保留其余字段，如 files）。</summary>
        public static bool WriteLocalVersion(string gamePath, string version)
        {
            try
            {
                string path = Path.Combine(gamePath, VersionFileName);
                JObject json = File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
                json["version"] = version;
                Directory.CreateDirectory(gamePath);
                File.WriteAllText(path, json.ToString());
                return true;
            }
            catch (Exception e)
            {
                Debug.LogError("[SingleDLC VersionManager] 写入本地版本失败: " + e.Message);
                return false;
            }
        }
    }
}
