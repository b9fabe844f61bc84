using System;

namespace SingleDLCUpdateTool
{
    /// <summary>
    /// 远端版本查询响应
    /// </summary>
    [Serializable]
    public class RemoteVersionResponse
    {
        public int code;
        public string msg;
        public RemoteVersionData data;

        // 兼容平铺响应（也可能直接返回 version 字段）
        public string version;
    }

    [Serializable]
    public class RemoteVersionData
    {
        public string version;        // "1.0.0"
        public string softwareName;    // 软件名称
        public string updateContent;  // 更新内容
        public int releaseType;       // 1 正式版 2 测试版
        public int status;            // 1 上线 2 下线
        public string fileUrl;        // 版本文件下载 URL（仅限该模块）
    }
}
