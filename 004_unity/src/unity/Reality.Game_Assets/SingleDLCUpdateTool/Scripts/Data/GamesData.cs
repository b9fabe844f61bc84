/*
 * Serializable data shapes for the tool: the persisted configuration with endpoint URLs, install
 * and modules roots and the game list, plus per-game records, server file manifests, file change
 * entries and update progress. The URL constants act both as field initializers and as the
 * fallbacks ConfigManager returns when a stored URL is empty.
 */
using System;
using System.Collections.Generic;

namespace SingleDLCUpdateTool
{
    /// <summary>
    /// 模块信息
    /// </summary>
    [Serializable]
    public class GamesData
    {
        /// <summary>默认模块是否可用 API</summary>
        public const string DefaultRebelApiUrl = "https://editor-api.example/dev-api/rebel/isDlcRebel";
        /// <summary>默认模块上报 API</summary>
        public const string DefaultReportApiUrl = "https://editor-api.example/dev-api/rebel/updateMonitor";
        /// <summary>默认模块版本查询 API</summary>
        public const string DefaultVersionApiUrl = "https://editor-api.example/dev-api/rebel/getDlcVersion";

        /// <summary>
        /// Unlike the other URLs, ConfigManager.GetServerUrl returns this as stored, with no
        /// fallback when it is empty.
        /// </summary>
        public string serverUrl = "https://dlc-cdn.example";
        /// <summary>主程序提供的更新资格判定 API（响应格式与版本接口一致）</summary>
        public string rebelApiUrl = DefaultRebelApiUrl;
        /// <summary>模块上报 API（由模块工具直接调用）</summary>
        public string reportApiUrl = DefaultReportApiUrl;
        /// <summary>模块版本查询 API（获取远端版本与 fileUrl）</summary>
        public string versionApiUrl = DefaultVersionApiUrl;
        /// <summary>
        /// Looked up by id through ConfigManager.GetGame, which returns the first match.
        /// </summary>
        public List<GameInfo> games = new List<GameInfo>();

        // 独立程序配置
        public string installRoot = ""; // version.json 版本控制目录（界面填写）
        /// <summary>
        /// When non-empty, ConfigManager.GetDefaultGamePath joins the game id onto it; when empty,
        /// the parent of the tool folder is used.
        /// </summary>
        public string modulesRoot = "";
    }

    /// <summary>
    /// 游戏信息
    /// </summary>
    [Serializable]
    public class GameInfo
    {
        public string id;
        public string name;
        public string path;
        /// <summary>
        /// New entries start at "0.0.0" until an update records a real version.
        /// </summary>
        public string localVersion = "0.0.0";
        public string lastUpdated;
        public bool hasUpdate = false;
        public string iconPath;
    }

    /// <summary>
    /// 服务器版本信息
    /// </summary>
    [Serializable]
    public class ServerVersionInfo
    {
        public string version;
        public string desc;
        public Dictionary<string, string> files = new Dictionary<string, string>();
    }

    /// <summary>
    /// 文件变更信息
    /// </summary>
    [Serializable]
    public class FileChange
    {
        public string relativePath;
        public ChangeType type;
        public string serverMd5; // 服务器端MD5（用于下载和校验）

        public enum ChangeType
        {
            Add,        // 新增
            Modify,     // 修改
            Delete      // 删除
        }
    }

    /// <summary>
    /// 更新进度信息
    /// </summary>
    public class UpdateProgress
    {
        public int totalFiles;
        public int completedFiles;
        public long totalBytes;
        public long downloadedBytes;
        public string currentFile;
        public float progress; // 0.0 - 1.0
        /// <summary>
        /// True once completedFiles reaches totalFiles, including immediately when totalFiles is 0.
        /// </summary>
        public bool isComplete => completedFiles >= totalFiles;
        public bool isFullPackagePhase = false; // 是否正在下载完整包
    }
}
