using System;
using UnityEngine;

namespace SingleDLCUpdateTool
{
    /// <summary>
    /// 远端版本查询：GET 版本接口（ConfigManager.GetVersionApiUrl）?dlcCode=，取 data.version（或平铺的 version）。
    /// </summary>
    public static class VersionService
    {
        private const int TimeoutSeconds = 10;

        /// <param name="gameId">模块 id（仅用于日志）</param>
        /// <param name="mode">版本来源，调用方只用 "remote"（远端接口）</param>
        public static void Fetch(string gameId, string mode, string dlcCode, Action<string> onSuccess, Action<string> onError)
        {
            string url = ConfigManager.Instance.GetVersionApiUrl() + "?dlcCode=" + Uri.EscapeDataString(dlcCode ?? "");
            Debug.Log("[SingleDLC VersionService] " + mode + " " + gameId + ": GET " + url);
            NetworkManager.Instance.Get(url, response =>
            {
                RemoteVersionResponse parsed = null;
                try { parsed = JsonUtility.FromJson<RemoteVersionResponse>(response); }
                catch (Exception e) { onError?.Invoke("版本响应解析异常: " + e.Message); return; }
                if (parsed == null || (parsed.code != 0 && parsed.code != 200))
                {
                    onError?.Invoke(parsed == null ? "版本响应为空" : "code=" + parsed.code + " " + parsed.msg);
                    return;
                }
                string version = parsed.data != null && !string.IsNullOrEmpty(parsed.data.version) ? parsed.data.version : parsed.version;
                if (string.IsNullOrEmpty(version)) onError?.Invoke("版本响应缺少 version");
                else onSuccess?.Invoke(version.Trim());
            }, onError, TimeoutSeconds);
        }
    }
}
