/*
 * Serializable request and response shapes for the update-eligibility call; the response wraps a
 * code, a message and data whose isUpdate flag is a string, not a bool.
 */
using System;

namespace SingleDLCUpdateTool
{
    /// <summary>
    /// 模块是否可用 API 请求体
    /// </summary>
    [Serializable]
    public class UpdateEligibilityRequest
    {
        public string deviceId;
        public string regionName;
        public string clientIp;
        public string dlcCode;
    }

    /// <summary>
    /// 模块是否可用 API 响应体（与 GetDlcVersion 接口格式一致）
    /// </summary>
    [Serializable]
    public class UpdateEligibilityResponse
    {
        public int code;
        public string msg;
        public UpdateEligibilityData data;
    }

    [Serializable]
    public class UpdateEligibilityData
    {
        public string isUpdate;
        public string updateContent;
    }
}
