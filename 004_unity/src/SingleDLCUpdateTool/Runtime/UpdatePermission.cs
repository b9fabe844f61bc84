/*
 * Asks a remote eligibility endpoint whether this device may update a given DLC, using a JSON POST
 * with a 10-second timeout, and maps the reply to one of three states. Check fills the request
 * with empty strings in place of nulls, logs it and sends it. ParseResponse turns the reply into a
 * state, a reason and the update text, which all go to the caller's callback. A missing
 * NetworkManager and network errors both become RequestFailed.
 */
using System;
using UnityEngine;

namespace SingleDLCUpdateTool
{
    /// <summary>
    /// 判定请求/响应的序列化对象（字段名须与远端约定一致，区分大小写）
    /// </summary>
    [Serializable]
    public class UpdateEligibilityRequest
    {
        public string deviceId;
        public string regionName;
        public string clientIp;
        public string dlcCode;
    }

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
        public string isUpdate;      // "1" / "0"
        public string updateContent; // 仅 isUpdate == "1" 时有意义
    }

    /// <summary>
    /// 更新资格判定：向游戏判定接口发起查询，由本机触发，不依赖Agent。
    /// </summary>
    public static class UpdatePermission
    {
        private const int TimeoutSeconds = 10;  // 10秒超时, 避免接口宕机时弹窗久等
        private const string EligibleFlag = "1";
        private const string IneligibleFlag = "0";
        private const int SuccessCode = 200;

        /// <summary>
        /// 发起判定请求，结果经回调返回。
        /// </summary>
        public static void Check(
            string deviceId,
            string regionName,
            string clientIp,
            string dlcCode,
            Action<EligibilityState, string, string> onComplete)
        {
            // The callback receives the state, a reason and the update content. Without a
            // NetworkManager it runs synchronously, before any request is sent.
            if (NetworkManager.Instance == null)
            {
                Debug.LogError("[SingleDLC UpdatePermission] NetworkManager 未初始化");
                onComplete?.Invoke(EligibilityState.RequestFailed, "NetworkManager 不可用", "");
                return;
            }

            // The endpoint URL is read from ConfigManager on every call.
            string url = ConfigManager.Instance.GetRebelApiUrl();
            string body = UnityEngine.JsonUtility.ToJson(new UpdateEligibilityRequest
            {
                deviceId = deviceId ?? "",
                regionName = regionName ?? "",
                clientIp = clientIp ?? "",
                dlcCode = dlcCode ?? ""
            });

            Debug.Log("[SingleDLC UpdatePermission] POST " + url + "\n  body: " + body);

            NetworkManager.Instance.Post(
                url,
                body,
                response =>
                {
                    EligibilityState state = ParseResponse(response, out string reason, out string updateContent);
                    Debug.Log($"[SingleDLC UpdatePermission] 判定结果: {state}, 原因: {reason}");
                    onComplete?.Invoke(state, reason, updateContent);
                },
                error =>
                {
                    Debug.LogError("[SingleDLC UpdatePermission] 请求失败: " + error);
                    onComplete?.Invoke(EligibilityState.RequestFailed, error, "");
                },
                TimeoutSeconds
            );
        }

        /// <summary>
        /// 解析响应体为判定状态
        /// </summary>
        /// <param name="response">响应体JSON字符串</param>
        /// <param name="reason">解析原因或异常描述</param>
        /// <param name="updateContent">更新内容描述，data 缺失或解析失败时为空字符串</param>
        private static EligibilityState ParseResponse(string response, out string reason, out string updateContent)
        {
            // An empty response leaves parsed null and falls through to RequestFailed below. A
            // decoding exception returns early with its message as the reason.
            UpdateEligibilityResponse parsed = null;
            updateContent = "";

            if (!string.IsNullOrEmpty(response))
            {
                try
                {
                    parsed = UnityEngine.JsonUtility.FromJson<UpdateEligibilityResponse>(response);
                }
                catch (Exception e)
                {
                    reason = "响应解析异常: " + e.Message;
                    return EligibilityState.RequestFailed;
                }
            }

            if (parsed == null)
            {
                reason = "响应为空或无法解析";
                return EligibilityState.RequestFailed;
            }

            // 业务码判定：JsonUtility在字段读取失败时不抛异常，会把code留在int默认值0，
            // 需将 0 视为未读到有效业务码而非服务端失败，继续读取 isUpdate 兜底。
            if (parsed.code != 0 && parsed.code != SuccessCode)
            {
                // Any code other than 0 or 200 fails before data is examined. For example, code
                // 500 returns RequestFailed with the reason code=500.
                reason = "code=" + parsed.code;
                return EligibilityState.RequestFailed;
            }

            if (parsed.data == null)
            {
                reason = "data 缺失";
                return EligibilityState.RequestFailed;
            }

            // Filled before the flag is checked, so it reaches the callback even for Ineligible or
            // unrecognized flags.
            updateContent = parsed.data.updateContent ?? "";

            // Only an exact "1" or "0" after trimming counts. For example, " 1 " is Eligible,
            // while "yes" or an empty flag falls through to RequestFailed.
            string flag = (parsed.data.isUpdate ?? "").Trim();
            if (flag == EligibleFlag)
            {
                reason = "isUpdate=" + flag;
                return EligibilityState.Eligible;
            }
            if (flag == IneligibleFlag)
            {
                reason = "isUpdate=" + flag;
                return EligibilityState.Ineligible;
            }

            // 其他值：无法识别
            reason = "无法识别的 isUpdate: [" + parsed.data.isUpdate + "]";
            return EligibilityState.RequestFailed;
        }
    }
}
