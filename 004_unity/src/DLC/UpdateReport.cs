/*
 * Gathers one update attempt's outcome and timings into a Session and posts them as JSON. Begin
 * puts a new Session into a static slot, replacing any earlier one. Callers then add durations,
 * check mismatches, failures or success to that Session. Finish freezes the Session and clears the
 * slot only if it still holds that same instance. Upload builds the payload from a Session, logs
 * it, and posts it through NetworkManager to the configured report URL, waiting for the result
 * within a time limit. Stage names stay in English inside the Session and are translated by
 * ToStageValue only when the payload is built. Upload results are only logged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace SingleDLCUpdateTool
{
    /// <summary>
    /// 更新结果统计 / 失败上报（仅 DLC 构建）：
    ///   1) UpdateSyncManager 在 DownloadStart 时 Begin 一个会话；
    ///   2) 下载 / 校验 / 安装各阶段把自己的耗时累加到当前会话（UpdateSyncManager.AddReportDuration）；
    ///   3) 各阶段出错 / 校验不匹配 / 最终写 dlc.version.txt 都会更新会话结果；
    ///   4) DownloadAndInstallCoroutine 在最后集中调用 Upload 发送。
    /// 上报 URL 取自 ConfigManager.GetReportApiUrl()。
    /// </summary>
    public static class UpdateReport
    {
        /// <summary>
        /// These int codes match the values that ToReadableLog decodes: 1 and 2 for the update
        /// type, and 1 and 2 for success and failure.
        /// </summary>
        public const int UpdateTypeForced = 1;   // 强制更新
        public const int UpdateTypeOptional = 2; // 可选更新
        public const int StatusSuccess = 1;
        public const int StatusFailed = 2;

        // ---- 本地试验开关 ----
        // 阶段上传的中英文：服务端暂时需要中文，故由客户端在上传前做转换。
        //（逻辑里内部阶段值始终是英文，仅在真正上传那一刻才转换，预览日志保持英文）。
        public const bool UploadStageInChinese = true;
        public const bool DryRunOnlyLog = false;
        public const bool UseNumericVersionOnly = false;
        public const bool TreatCheckMismatchAsFailure = false;
        // ---- 以上为试验开关 ----

        // 上传超时（只针对上报请求本身，跟下载/安装无关）。
        private const int UploadTimeoutSeconds = 10;

        // 服务端要求格式 2026-06-12 15:15:45（.NET 用「HH」= 24小时制）。
        public const string ReportTimeFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// There is at most one current session. Begin overwrites it without finishing the old one.
        /// </summary>
        private static Session current;
        public static Session Current { get { return current; } }

        /// <summary>开启一个新的更新统计会话（已存在会话时会被替换）。</summary>
        public static Session Begin(string softwareName, string versionBefore, string versionAfter, int updateType, string region)
        {
            // Every value is copied into the new Session. Anyone still holding the old Session can
            // keep using it, but that Session's End no longer clears current.
            current = new Session(softwareName, versionBefore, versionAfter, updateType, region);
            Debug.Log("[SingleDLC UpdateReport] 开始统计: deviceId=" + DeviceIdentifier.DeviceId +
                      " software=" + softwareName + " versionBefore=" + versionBefore +
                      " updateType=" + updateType + "(" + (updateType == UpdateTypeForced ? "强制" : "可选") + ")" +
                      " region='" + region + "'");
            return current;
        }

        public static void End(Session session)
        {
            // The reference comparison stops a Session replaced by a later Begin from clearing the
            // newer current Session.
            if (current == session) current = null;
        }

        /// <summary>
        /// 发送上报（协程，结果只 Log、不影响任何流程）。
        /// 先打印「待上报字段」与最终 JSON body 方便对照。
        /// </summary>
        public static IEnumerator Upload(Session session)
        {
            // A null session means there is nothing to send, and the coroutine ends at once.
            if (session == null) yield break;

            // The payload is built and logged before the network checks, so even a skipped upload
            // leaves its body in the log. reportTime and deviceId are taken at this moment, not
            // when the Session began.
            UpdateReportPayload payload = session.BuildPayload();
            string json = JsonUtility.ToJson(payload);
            Debug.Log("[SingleDLC UpdateReport] ===== 待上报字段 =====\n" + payload.ToReadableLog() +
                      "\n[SingleDLC UpdateReport] ===== JSON body =====\n  " + json);

            if (NetworkManager.Instance == null)
            {
                Debug.LogWarning("[SingleDLC UpdateReport] NetworkManager 未初始化，跳过上报");
                yield break;
            }
            // A missing ConfigManager is handled like an empty URL, and the upload is skipped.
            string api = ConfigManager.Instance != null ? ConfigManager.Instance.GetReportApiUrl() : "";
            if (string.IsNullOrEmpty(api))
            {
                Debug.LogWarning("[SingleDLC UpdateReport] 未配置 reportApiUrl，跳过上报");
                yield break;
            }
            Debug.Log("[SingleDLC UpdateReport] POST " + api);
            // done is set by either callback, and the loop below polls it once per frame.
            bool done = false;
            NetworkManager.Instance.Post(api, json,
                response => { Debug.Log("[SingleDLC UpdateReport] 上报成功: " + response); done = true; },
                error => { Debug.LogError("[SingleDLC UpdateReport] 上报失败: " + error); done = true; },
                UploadTimeoutSeconds);

            // 兜底：即使 UnityWebRequest 超时回调异常，也不让协程挂死。
            float waited = 0f;
            // The limit is 10 + 5 = 15 seconds, so the request's own timeout has a chance to fire
            // and report first.
            float limit = UploadTimeoutSeconds + 5f;
            while (!done && waited < limit)
            {
                // Unscaled time is used so that a timeScale of 0 cannot freeze the count.
                waited += UnityEngine.Time.unscaledDeltaTime;
                yield return null;
            }
            // Giving up only ends this wait. The Post coroutine may still finish and log
            // afterwards.
            if (!done) Debug.LogWarning("[SingleDLC UpdateReport] 上报超时未返回，放弃等待");
        }

        /// <summary>内部英文阶段值 → 上传用阶段值（开启 UploadStageInChinese 时转中文）。</summary>
        public static string ToStageValue(string stage)
        {
            // Null or empty passes through unchanged, so a successful payload keeps failStage as
            // "".
            if (string.IsNullOrEmpty(stage)) return stage;
            // The flag is a constant true, so the three known stages are translated. Any other
            // value is sent unchanged.
            if (UploadStageInChinese)
            {
                switch (stage)
                {
                    case StageDownload: return StageDownloadCn;
                    case StageCheck: return StageCheckCn;
                    case StageInstall: return StageInstallCn;
                }
            }
            return stage;
        }

        // ---------------- 会话（失败时记录第一次失败的阶段 / 原因）----------------
        // 内部阶段值为英文；这里只承载流程内的失败统计。
        public const string StageDownload = "download";
        /// <summary>
        /// These must stay constants because they serve as case labels in ToStageValue and
        /// DescribeStage.
        /// </summary>
        public const string StageCheck = "check";
        public const string StageInstall = "install";
        public const string StageDownloadCn = "下载";
        public const string StageCheckCn = "校验";
        public const string StageInstallCn = "安装";

        /// <summary>
        /// Holds the state of one update attempt. After Finish, every mutator ignores its calls,
        /// but BuildPayload still works.
        /// </summary>
        public class Session
        {
            public string softwareName;
            public string versionBefore;
            public string versionAfter;
            public int updateType;
            public string region;

            /// <summary>
            /// The durations are in milliseconds, as ToReadableLog prints them, and BuildPayload
            /// sums them into totalDuration.
            /// </summary>
            private long requestDuration;
            private long downloadDuration;
            private long checkDuration;
            private long installDuration;

            /// <summary>
            /// The status starts as Failed, so a Session uploaded without MarkSuccess reports
            /// failure, even with an empty failStage.
            /// </summary>
            private int updateStatus = StatusFailed; // 初始按“失败”待定，主流程跑通后 MarkSuccess
            private string failStage = "";
            private string errorReason = "";
            private bool finished;

            // 校验对比有不匹配文件的路径列表（不含失败阶段，仅记录告警）。
            private readonly List<string> checkMismatches = new List<string>();

            // 是否已结束（Finish() 后置 true）。结束后的 Add* 一律忽略，
            // 防止异步回调把累加数据在已上报之后再串进当前会话。
            public bool Finished { get { return finished; } }

            public bool Success { get { return updateStatus == StatusSuccess; } }
            public string FailStage { get { return failStage; } }

            /// <summary>
            /// Null arguments become "", so the string fields of the payload are never null.
            /// </summary>
            public Session(string software, string before, string after, int type, string regionName)
            {
                softwareName = software ?? "";
                versionBefore = before ?? "";
                versionAfter = after ?? "";
                updateType = type;
                region = regionName ?? "";
            }

            /// <summary>
            /// Negative values are clamped to zero: AddDownload(-5) adds 0, while AddDownload(300)
            /// then AddDownload(200) totals 500.
            /// </summary>
            public void AddRequest(long ms) { if (!finished) requestDuration += Math.Max(0, ms); }
            public void AddDownload(long ms) { if (!finished) downloadDuration += Math.Max(0, ms); }
            public void AddCheck(long ms) { if (!finished) checkDuration += Math.Max(0, ms); }
            public void AddInstall(long ms) { if (!finished) installDuration += Math.Max(0, ms); }

            public void SetVersionAfter(string version)
            {
                // An empty value is ignored, so the version passed to Begin is kept.
                if (!string.IsNullOrEmpty(version)) versionAfter = version;
            }

            /// <summary>校验对比时记录有不匹配的文件（仅累计，不直接判失败）。</summary>
            public void MarkCheckMismatch(string relativePath)
            {
                // After Finish, mismatches are no longer recorded.
                if (finished) return;
                checkMismatches.Add(relativePath);
            }

            /// <summary>记录失败。只记录“第一次”失败的阶段与原因（取第一时间最有定位价值）。</summary>
            public void SetFailure(string stage, string reason)
            {
                if (finished) return;
                // Every call sets the status to Failed, but only the first call records its stage
                // and reason. For example, SetFailure("download","timeout") followed by
                // SetFailure("install","x") keeps download and timeout.
                updateStatus = StatusFailed;
                if (string.IsNullOrEmpty(failStage))
                {
                    failStage = stage;
                    errorReason = reason ?? "";
                }
            }

            /// <summary>主流程跑通后标记成功：updateStatus=成功，失败字段清空。</summary>
            public void MarkSuccess()
            {
                if (finished) return;
                // Clearing failStage means a later SetFailure would again count as the first
                // failure and set the status back to Failed.
                updateStatus = StatusSuccess;
                failStage = "";
                errorReason = "";
            }

            public void Finish()
            {
                // The flag is set before End, so the mutators ignore any late async callbacks from
                // here on.
                finished = true;
                End(this);
            }

            public UpdateReportPayload BuildPayload()
            {
                // failStage goes out translated through ToStageValue. totalDuration is the sum of
                // the four durations: for example, 100 + 2000 + 300 + 500 gives 2900. reportTime
                // uses the local clock.
                return new UpdateReportPayload
                {
                    deviceId = DeviceIdentifier.DeviceId,
                    softwareName = softwareName,
                    versionBefore = FormatVersion(versionBefore),
                    versionAfter = FormatVersion(versionAfter),
                    updateType = updateType,
                    updateStatus = updateStatus,
                    failStage = ToStageValue(failStage),
                    errorReason = errorReason,
                    requestDuration = requestDuration,
                    downloadDuration = downloadDuration,
                    checkDuration = checkDuration,
                    installDuration = installDuration,
                    totalDuration = requestDuration + downloadDuration + checkDuration + installDuration,
                    reportTime = DateTime.Now.ToString(ReportTimeFormat),
                    region = region
                };
            }

            /// <summary>
            /// Both null and empty become "". Any other version is returned unchanged.
            /// </summary>
            private static string FormatVersion(string version)
            {
                if (string.IsNullOrEmpty(version)) return "";
                return version;
            }
        }
    }

    /// <summary>发送给服务端的上报包（字段顺序与服务器要求的对象模型一致）。</summary>
    [Serializable]
    public class UpdateReportPayload
    {
        public string deviceId;
        public string softwareName;
        public string versionBefore;
        public string versionAfter;
        public int updateType;
        public int updateStatus;
        public string failStage;
        public string errorReason;
        public long requestDuration;
        public long downloadDuration;
        public long checkDuration;
        public long installDuration;
        public long totalDuration;
        public string reportTime;
        public string region;

        /// <summary>每个字段换行打印，方便在控制台对照要求的请求格式。</summary>
        public string ToReadableLog()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("  deviceId        = " + Show(deviceId));
            sb.AppendLine("  softwareName    = " + Show(softwareName));
            sb.AppendLine("  versionBefore   = " + Show(versionBefore));
            sb.AppendLine("  versionAfter    = " + Show(versionAfter));
            // Only 1 and 2 have labels, and any other number prints as unknown.
            sb.AppendLine("  updateType      = " + updateType +
                          " (" + (updateType == 1 ? "强制" : (updateType == 2 ? "可选" : "未知")) + ")");
            sb.AppendLine("  updateStatus    = " + updateStatus +
                          " (" + (updateStatus == 1 ? "成功" : (updateStatus == 2 ? "失败" : "未知")) + ")");
            sb.AppendLine("  failStage       = " + Show(failStage) + DescribeStage(failStage));
            sb.AppendLine("  errorReason     = " + Show(errorReason));
            sb.AppendLine("  requestDuration = " + requestDuration + " ms");
            sb.AppendLine("  downloadDuration= " + downloadDuration + " ms");
            sb.AppendLine("  checkDuration   = " + checkDuration + " ms");
            sb.AppendLine("  installDuration = " + installDuration + " ms");
            sb.AppendLine("  totalDuration   = " + totalDuration + " ms");
            sb.AppendLine("  reportTime      = " + Show(reportTime));
            sb.Append("  region          = " + Show(region));
            return sb.ToString();
        }

        private static string DescribeStage(string stage)
        {
            if (string.IsNullOrEmpty(stage)) return "";
            switch (stage)
            {
                case UpdateReport.StageDownload: return " (下载)";
                case UpdateReport.StageCheck: return " (校验)";
                case UpdateReport.StageInstall: return " (安装)";
            }
            return "";
        }

        private static string Show(string value)
        {
            // Empty values print as a placeholder, and other values are quoted so leading or
            // trailing spaces stay visible.
            return string.IsNullOrEmpty(value) ? "<空>" : "'" + value + "'";
        }
    }
}
