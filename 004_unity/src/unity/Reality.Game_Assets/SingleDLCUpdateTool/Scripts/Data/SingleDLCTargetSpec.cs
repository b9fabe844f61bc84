/*
 * Serializable target description for one DLC module: program id and name, DLC code, and version
 * mode.
 */
using System;

namespace SingleDLCUpdateTool
{
    /// <summary>
    /// 工具侧定义的 DLC 模块目标规格。
    /// </summary>
    [Serializable]
    public class SingleDLCTargetSpec
    {
        public string programId;
        public string dlcCode;
        public string programName;
        public string versionMode;
    }
}
