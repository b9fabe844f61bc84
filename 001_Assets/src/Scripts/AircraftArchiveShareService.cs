/*
 * Sorts out what happens after an archive share upload fails, and keeps uploads that failed for
 * network reasons so they can be sent again later. HandleFailure works through the failure in a
 * fixed order. A reply marked alreadyPublished is treated as a success. A rate limit or any other
 * backend reply only sets a status message. A failure with no parsed reply leads either to a local
 * HTML preview or, when enableRetryQueue is on, to a queue directory under QueueRoot.
 * FlushQueueOnStart later resends the queued entries in sorted name order through SendDraft, and
 * it stops at the first entry that still gets no usable reply. The nested classes are the JSON
 * shapes exchanged with the site backend and with the WeChat bind endpoints.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using Best.HTTP;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 飞机档案分享：接口 / 取图配置、重传队列、失败处理，以及与网站后端、微信绑定接口往来的数据结构。
/// </summary>
public partial class AircraftArchiveShareService : MonoBehaviour
{
    // ------------------------------------------------------------------
    // 网站后端（分享到社区 / 朋友圈）
    // ------------------------------------------------------------------
    [Header("网站后端")]
    [Tooltip("分享网站接口基址（含 YOUR-SITE 视为未配置）")]
    public string apiBaseUrl = DefaultApiBaseUrl;
    /// <summary>
    /// FlushQueueOnStart appends this to apiBaseUrl after trimming the base's trailing '/', so the
    /// path needs its own leading '/'.
    /// </summary>
    [Tooltip("分享到社区：上传档案草稿的接口路径（multipart）")]
    public string draftPath = "/api/archive/draft";
    [Tooltip("分享到朋友圈：生成分享页的接口路径（multipart）")]
    public string momentsDraftPath = "/api/archive/moments";
    [Tooltip("朋友圈二维码地址模板，{key} = 返回的分享 key，{base} = apiBaseUrl；留空 = 用返回的 shareUrl / url")]
    public string momentsShareUrlTemplate = "";
    [Tooltip("二维码贴图边长（像素，128~1024）")]
    public int qrPixels = 512;
    [Tooltip("二维码过期后自动刷新")]
    public bool autoRefreshQrOnExpiry = true;
    [Tooltip("已绑定微信时跳过帖子编辑弹窗，直接出二维码")]
    public bool momentsSkipEditPanel = false;
    /// <summary>
    /// HandleFailure reads this only for failures with no parsed reply and only when
    /// localPreviewWhenNoServer is off. Rate limits and backend rejections are never queued.
    /// </summary>
    [Tooltip("上传因网络失败时存入本地队列（persistentDataPath/ArchiveShare/queue），下次进入时自动补传")]
    public bool enableRetryQueue = true;

    [Header("微信绑定")]
    [Tooltip("未绑定微信时允许在游戏内扫码绑定")]
    public bool allowInGameWechatBind = true;
    [Tooltip("绑定微信前先验证账号密码")]
    public bool verifyPasswordBeforeWechatBind = true;
    [Tooltip("微信绑定接口基址；留空 = Adress.Editor_IpAddress")]
    public string wechatApiBaseUrl = "";
    public string wechatVerifyPasswordPath = "/personal/verifyPassword";
    public string wechatQrPath = "/personal/wechat/qrcode";
    public string wechatScanResultPath = "/personal/wechat/scanResult";
    public string wechatBindPath = "/personal/wechat/bind";
    [Tooltip("扫码结果轮询间隔（秒，1~10）")]
    public int wechatPollSeconds = 2;
    [Tooltip("扫码结果最多轮询次数（10~600）")]
    public int wechatPollMaxTimes = 150;
    [Tooltip("二维码失效后自动换新码的次数（0~10）")]
    public int wechatQrRetryMax = 3;

    [Header("入口按钮")]
    public Vector2 shareButtonOffset = Vector2.zero;
    public float entryButtonGap = 20f;

    [Header("取图")]
    [Tooltip("上传图片总张数上限（1~12，含结算页截图与档案整图）")]
    public int maxImagesTotal = 8;
    [Tooltip("视角图拍摄顺序（相机下标）；留空 = 按相机原序，第 1 张为封面")]
    public int[] viewOrder = new int[0];
    [Tooltip("机身占画面比例")]
    public float viewFill = DefaultViewFill;
    [Tooltip("取不到飞机渲染点时，用根节点位置为中心的方框兜底取景")]
    public bool fallbackFrameWhenNoPlane = true;
    public float fallbackFrameBoxSize = 12f;
    [Tooltip("拍视角图时临时补光")]
    public bool captureFillLight = true;
    public float captureFillLightIntensity = DefaultShotFillLightIntensity;
    [Tooltip("单张图片上限（KB）")]
    public int imageMaxKB = 600;
    public int jpgQuality = 90;
    [Tooltip("图片长边上限（像素）")]
    public int imageMaxEdge = 1920;
    [Tooltip("一次上传的图片总量上限（KB），0 = 不限")]
    public int uploadTotalMaxKB = 6144;
    [Tooltip("末张附带档案整图（poster.jpg）")]
    public bool includeArchivePoster = true;
    [Tooltip("档案整图用 uiCamera 离屏渲染档案卡片")]
    public bool archivePosterUseCardRender = true;
    public int archivePosterRenderHeight = 1080;
    [Tooltip("在结算页分享时附带结算页截图（testshot.jpg）")]
    public bool includeWindTunnelShot = true;
    [Tooltip("结算页截图固定为倒数第二张")]
    public bool windTunnelShotAtSecondLast = true;
    public bool windTunnelShotUseOffscreenRender = true;
    public bool windTunnelShotCropToPanel = true;
    public bool useWholeScreenCapture = true;
    [Tooltip("结算页截图时隐藏「再来一次 / 暂不分享」等按钮")]
    public bool hideButtonsInWindTunnelShot = true;

    [Header("风洞测试")]
    [Tooltip("风洞测试名称（PlaneDataManager 没给时用）")]
    public string windTunnelTestName = "";
    [Tooltip("结算面板标题格式，{0} = 测试名称")]
    public string windTunnelPanelTitleFormat = "{0} · 试飞得分";

    // 档案页文本列表里上传的指标（2 总翼展 … 11 垂直尾翼面积）及其名称（按文本下标）
    static readonly int[] FieldIndices = { 2, 3, 4, 5, 6, 7, 8, 9, 10, 11 };
    /// <summary>
    /// Thirteen labels indexed by text position. The ten values in FieldIndices select positions 2
    /// to 11; for example, index 2 gives 总翼展 and index 11 gives 垂直尾翼面积.
    /// </summary>
    static readonly string[] FieldLabels =
    {
        "机师姓名", "建档日期", "总翼展", "翼弦", "展弦比", "机翼面积",
        "长", "宽", "高", "质量", "尾翼横向面积", "垂直尾翼面积", "飞机名称"
    };

    /// <summary>
    /// Because this cache is static, its sprites are shared by every instance of the component and
    /// outlive any single one.
    /// </summary>
    static readonly Dictionary<string, Sprite> _roundSpriteCache = new Dictionary<string, Sprite>();
    readonly List<ShareImage> pendingImages = new List<ShareImage>();
    readonly List<GameObject> thumbItems = new List<GameObject>();
    readonly List<Texture2D> thumbTextures = new List<Texture2D>();
    int momentsLastShownSecond = -1;

    // ------------------------------------------------------------------
    // 上传结果处理
    // ------------------------------------------------------------------

    /// <summary>返回里第一个可跳转的地址：发布页 → 作品页 → 分享页 → url。</summary>
    static string FirstUrl(ShareResponse resp)
    {
        if (resp == null) return "";
        // Array order sets the priority. Empty strings count as absent, so a blank publishUrl
        // falls through to postUrl, then shareUrl, then url.
        string[] urls = { resp.publishUrl, resp.postUrl, resp.shareUrl, resp.url };
        foreach (string u in urls)
            if (!string.IsNullOrEmpty(u)) return u;
        // Returns an empty string rather than null, which OpenUrl then ignores.
        return "";
    }

    void OpenUrl(string url)
    {
        // Null or empty input does nothing, so callers can pass FirstUrl's result without checking
        // it first.
        if (string.IsNullOrEmpty(url)) return;
        Debug.Log("[ArchiveShare] 打开网页: " + url);
        Application.OpenURL(url);
    }

    /// <summary>限流：HTTP 429 或后端返回 RATE_LIMIT / TOO_MANY / 「频繁」。</summary>
    static bool IsRateLimited(ShareResponse resp, string raw)
    {
        // Joins code and error with a space so that one substring search covers both. For example,
        // code null and error "TOO_MANY_REQUESTS" gives " TOO_MANY_REQUESTS", which matches. With
        // no parsed reply this string is empty and only the message test below can fire.
        string code = resp != null ? (resp.code ?? "") + " " + (resp.error ?? "") : "";
        if (code.IndexOf("RATE", StringComparison.OrdinalIgnoreCase) >= 0
            || code.IndexOf("TOO_MANY", StringComparison.OrdinalIgnoreCase) >= 0
            || code.Contains("429")) return true;
        // Prefers message, then msg. When both are empty, the raw string passed in is searched
        // instead.
        string msg = resp != null ? (resp.message ?? resp.msg) : null;
        if (string.IsNullOrEmpty(msg)) msg = raw;
        return !string.IsNullOrEmpty(msg) && (msg.Contains("频繁") || msg.IndexOf("Too Many Requests", StringComparison.OrdinalIgnoreCase) >= 0);
    }

    static string RateLimitedHint(int retryAfterSeconds)
    {
        // A value of 0 or less gives the generic wording. For example, 45 gives "请 45 秒后再试", while
        // 61 gives CeilToInt(1.017) = 2 minutes, the same as 120.
        if (retryAfterSeconds <= 0) return "操作太频繁，请稍后再试";
        if (retryAfterSeconds < 60) return "操作太频繁，请 " + retryAfterSeconds + " 秒后再试";
        return "操作太频繁，请 " + Mathf.CeilToInt(retryAfterSeconds / 60f) + " 分钟后再试";
    }

    /// <summary>错误信息压成一行短句给状态栏用（去换行，最多 30 字）。</summary>
    static string MsgBrief(string msg)
    {
        string m = ExtractApiMsg(msg, null);
        // Tabs and line breaks become spaces before trimming, so the 30-character cut counts
        // visible text. A 45-character message keeps its first 30 characters plus "…".
        m = m.Replace("\r", " ").Replace("\n", " ").Replace("\t", " ").Trim();
        return m.Length <= 30 ? m : m.Substring(0, 30) + "…";
    }

    /// <summary>
    /// The checks run in order. alreadyPublished wins even over a rate limit. The rate-limit test
    /// comes before the general resp != null case because a rate-limited reply is also non-null and
    /// would otherwise be reported as a plain rejection.
    /// </summary>
    void HandleFailure(ShareResponse resp, string err, ArchivePayload payload, string sn, List<ShareImage> images)
    {
        if (resp != null && resp.alreadyPublished)
        {
            HandleSuccess(resp);   // 已发布过：直接打开作品页
            return;
        }
        if (IsRateLimited(resp, err))
        {
            // lastRetryAfterSeconds is a class field, not part of resp.
            SetStatus(RateLimitedHint(lastRetryAfterSeconds));
            return;
        }
        if (resp != null)
        {
            // 后端明确拒绝（字段不对、未登录等）：重传也没用，直接给原因
            SetStatus("发布失败：" + ShortApiMsg(resp, err));
            return;
        }
        // Only failures with no parsed reply reach this point. A local preview takes precedence
        // over queueing.
        if (localPreviewWhenNoServer)
        {
            OpenLocalPreview(payload, images);
            return;
        }
        // If EnqueueUpload returns false because writing to disk failed, the raw error is shown
        // instead.
        if (enableRetryQueue && EnqueueUpload(payload, sn, images))
            SetStatus("网络异常，已保存到本地，下次进入时自动重新上传");
        else
            SetStatus("发布失败：" + MsgBrief(err));
    }

    /// <summary>不连后端时：把档案数据与图片写到本地，生成一页 HTML 并用浏览器打开。</summary>
    void OpenLocalPreview(ArchivePayload payload, List<ShareImage> images)
    {
        try
        {
            // There is one folder per archiveId, so previewing the same archive again overwrites
            // files that have the same names.
            string dir = Path.Combine(Application.persistentDataPath, "ArchiveShare", "preview", payload.archiveId);
            Directory.CreateDirectory(dir);
            var html = new System.Text.StringBuilder();
            html.Append("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>")
                .Append(Esc(payload.title)).Append("</title></head><body>");
            html.Append("<h1>").Append(Esc(payload.title)).Append("</h1>");
            html.Append("<p>").Append(Esc(payload.planeName)).Append(" · ").Append(Esc(payload.owner))
                .Append(" · ").Append(Esc(payload.date)).Append("</p>");
            if (!string.IsNullOrEmpty(payload.intro)) html.Append("<p>").Append(Esc(payload.intro)).Append("</p>");
            html.Append("<table>");
            foreach (ArchiveField f in payload.fields)
                html.Append("<tr><td>").Append(Esc(f.label)).Append("</td><td>").Append(Esc(f.value))
                    .Append(' ').Append(Esc(f.unit)).Append("</td></tr>");
            html.Append("</table>");
            for (int i = 0; images != null && i < images.Count; i++)
            {
                if (images[i] == null || images[i].bytes == null) continue;
                // The first image is named "cover" and later ones "view1", "view2" and so on. The
                // list index is kept even when an entry is skipped, so names stay matched to
                // positions. ext defaults to jpg.
                string name = (i == 0 ? "cover" : "view" + i) + "." + (string.IsNullOrEmpty(images[i].ext) ? "jpg" : images[i].ext);
                File.WriteAllBytes(Path.Combine(dir, name), images[i].bytes);
                html.Append("<p><img src=\"").Append(name).Append("\" style=\"max-width:100%\"></p>");
            }
            html.Append("</body></html>");
            string page = Path.Combine(dir, "index.html");
            File.WriteAllText(page, html.ToString());
            File.WriteAllText(Path.Combine(dir, "payload.json"), JsonConvert.SerializeObject(payload, JsonSettings));
            SetStatus("未连接网站，已生成本地预览");
            // Backslashes become forward slashes so that a Windows path forms a usable file URL.
            OpenUrl("file://" + page.Replace('\\', '/'));
        }
        catch (Exception e)
        {
            // Any IO or serialization error ends up as a status message. Files written before the
            // error remain on disk.
            Debug.LogWarning("[ArchiveShare] 本地预览生成失败: " + e.Message);
            SetStatus("本地预览生成失败");
        }
    }

    static string Esc(string s)
    {
        // '&' is replaced first so the '&' inside the entities added afterwards is not escaped
        // again. For example, "a<b" becomes "a&lt;b".
        return string.IsNullOrEmpty(s) ? "" : s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
    }

    // ------------------------------------------------------------------
    // 重传队列：每条一个目录（meta.json + 0.jpg 1.jpg …，第 0 张为封面）
    // ------------------------------------------------------------------

    bool EnqueueUpload(ArchivePayload payload, string sn, List<ShareImage> images)
    {
        try
        {
            // The directory name is archiveId plus a local timestamp to the second. The ordinal
            // sort in FlushQueueOnStart therefore groups entries by archiveId and orders each
            // archive's entries by time.
            string dir = Path.Combine(QueueRoot, payload.archiveId + "_" + DateTime.Now.ToString("yyyyMMddHHmmss"));
            Directory.CreateDirectory(dir);
            for (int i = 0; i < images.Count; i++)
                File.WriteAllBytes(Path.Combine(dir, i + ".jpg"), images[i].bytes);
            var meta = new QueuedUpload { sn = sn, payload = payload, imageCount = images.Count };
            // meta.json is written last, so FlushQueueOnStart only finds a complete entry once all
            // its images are on disk.
            File.WriteAllText(Path.Combine(dir, "meta.json"), JsonConvert.SerializeObject(meta, JsonSettings));
            Debug.Log("[ArchiveShare] 上传失败，已入重传队列: " + dir);
            return true;
        }
        catch (Exception e)
        {
            Debug.LogWarning("[ArchiveShare] 写入重传队列失败: " + e.Message);
            return false;
        }
    }

    /// <summary>启动时把队列里的上传逐条补发到社区接口；成功或被后端明确拒绝的删掉，网络仍不通的留着下次再试。</summary>
    IEnumerator FlushQueueOnStart()
    {
        // Returns before reading the queue when the site is unconfigured or offline preview is
        // forced, so queued entries are kept rather than discarded.
        if (!Directory.Exists(QueueRoot)) yield break;
        if (ForceOfflinePreview || string.IsNullOrEmpty(apiBaseUrl) || apiBaseUrl.Contains("YOUR-SITE")) yield break;
        string[] dirs = Directory.GetDirectories(QueueRoot);
        // The ordinal sort gives the same resend order on every platform, whatever order
        // GetDirectories returns.
        Array.Sort(dirs, StringComparer.Ordinal);
        foreach (string dir in dirs)
        {
            QueuedUpload meta = null;
            var images = new List<ShareImage>();
            try
            {
                meta = JsonConvert.DeserializeObject<QueuedUpload>(File.ReadAllText(Path.Combine(dir, "meta.json")));
                // Reads exactly imageCount files named 0.jpg, 1.jpg and so on. A missing file
                // throws, and the entry is dropped as corrupt.
                for (int i = 0; meta != null && i < meta.imageCount; i++)
                    images.Add(new ShareImage { bytes = File.ReadAllBytes(Path.Combine(dir, i + ".jpg")), ext = "jpg", bytesSourceName = i + ".jpg" });
            }
            catch (Exception e) { Debug.LogWarning("[ArchiveShare] 重传队列条目损坏，丢弃: " + dir + " " + e.Message); meta = null; }
            // Unreadable JSON, a missing payload or zero images all mean the entry can never be
            // resent, so its directory is deleted.
            if (meta == null || meta.payload == null || images.Count == 0)
            {
                TryDeleteDir(dir);
                continue;
            }

            ShareResponse resp = null;
            string err = null;
            // resp and err are captured through the callback and read once the nested coroutine
            // has finished.
            yield return SendDraft(apiBaseUrl.TrimEnd('/') + draftPath, meta.sn, meta.payload, images, (r, e) => { resp = r; err = e; }, true);
            if (resp != null && (resp.ok || resp.alreadyPublished))
            {
                Debug.Log("[ArchiveShare] 重传成功: " + meta.payload.archiveId + " → " + FirstUrl(resp));
                TryDeleteDir(dir);
            }
            else if (resp != null && !IsRateLimited(resp, err))
            {
                Debug.LogWarning("[ArchiveShare] 重传被后端拒绝，丢弃: " + ShortApiMsg(resp, err));
                TryDeleteDir(dir);
            }
            else
            {
                // No reply or a rate limit ends the whole flush. This entry and all later ones
                // stay for the next start rather than being tried now.
                Debug.Log("[ArchiveShare] 重传仍未成功，留待下次: " + MsgBrief(err));
                yield break;
            }
        }
    }

    static void TryDeleteDir(string dir)
    {
        // Deletes recursively and swallows errors. A directory that cannot be deleted stays and is
        // read again on the next start.
        try { Directory.Delete(dir, true); } catch { }
    }

    // ------------------------------------------------------------------
    // 数据结构
    // ------------------------------------------------------------------

    /// <summary>一张待上传的图片（JPEG 字节）。</summary>
    public class ShareImage
    {
        public byte[] bytes;
        public string ext;
        public string bytesSourceName;   // 来源文件名：view0.jpg / testshot.jpg / poster.jpg
    }

    /// <summary>上传档案草稿 / 朋友圈分享页的返回。</summary>
    public class ShareResponse
    {
        public bool ok;
        public bool alreadyPublished;    // 这架飞机已发布过
        public bool autoMatched;         // 已按微信身份识别到网站账号
        public bool reused;              // 复用已有分享页
        /// <summary>
        /// code/error and message/msg are alternative fields for the same information.
        /// IsRateLimited checks each pair together.
        /// </summary>
        public string code;
        public string error;
        public string message;
        public string msg;
        public string key;
        public string draftKey;
        public string momentKey;
        public string publishUrl;        // 发布页
        public string postUrl;           // 已发布的作品页
        public string shareUrl;          // 朋友圈分享页
        public string url;
    }

    /// <summary>随图片一起上传的档案数据（payload 字段，null 不上传）。</summary>
    public class ArchivePayload
    {
        /// <summary>
        /// Used directly as a folder name for both local previews and queued uploads.
        /// </summary>
        public string archiveId;
        public string title;
        public string intro;
        public string owner;
        public string planeName;
        public string date;
        public string softwareVersion;
        /// <summary>
        /// Starts as an empty list, so OpenLocalPreview can loop over a newly built payload without
        /// a null check.
        /// </summary>
        public List<ArchiveField> fields = new List<ArchiveField>();
        public ArchiveScore score;
        public float? flyTime;
        public string flyResult;
        public WindTunnelScore windTunnel;
    }

    public class ArchiveField
    {
        public string label;
        public string value;
        public string unit;

        public ArchiveField(string label, string value, string unit)
        {
            this.label = label;
            this.value = value;
            this.unit = unit;
        }
    }

    /// <summary>飞行考试成绩：总分与起飞 / 巡航 / 降落三段得分。</summary>
    public class ArchiveScore
    {
        public float total;
        public float phase1;
        public float phase2;
        public float phase3;
    }

    /// <summary>试飞结果（由结算页提供）。</summary>
    public class FlightSummary
    {
        /// <summary>
        /// Holds the same score fields as ArchiveScore plus flight time and result, which
        /// ArchivePayload keeps separately in flyTime and flyResult.
        /// </summary>
        public float total;
        public float phase1;
        public float phase2;
        public float phase3;
        public float flyTime;
        public string flyResult;
    }

    /// <summary>风洞测试数据。</summary>
    public class WindTunnelScore
    {
        public string category;
        public string name;
        public List<WindTunnelItem> items = new List<WindTunnelItem>();
        public float? totalScore;
        public float? nameScore;
        public string totalTime;
    }

    public class WindTunnelItem
    {
        public string key;
        public string value;
        public string unit;
        public string score;
    }

    /// <summary>截图前分享 UI 的可见状态。</summary>
    class ShotUIState
    {
        /// <summary>
        /// One visibility flag per piece of UI, recorded so each piece can be set back after a
        /// capture.
        /// </summary>
        public bool share, moments, tips, shareBtn, momentsBtn, archive;
    }

    /// <summary>重传队列里一条上传的元数据。</summary>
    class QueuedUpload
    {
        /// <summary>
        /// The serial is stored with the entry so a resend uses the same sn as the original
        /// attempt.
        /// </summary>
        public string sn;
        /// <summary>
        /// Tells FlushQueueOnStart how many numbered image files to read.
        /// </summary>
        public int imageCount;
        public ArchivePayload payload;
    }

    // ---- 微信绑定接口 ----
    public class WxQrRequest { public string scene; public string snNumber; }
    /// <summary>
    /// code is an int here, unlike the string code in ShareResponse.
    /// </summary>
    public class WxQrResponse { public int code; public string msg; public WxQrData data; }
    public class WxQrData { public string ticket; public string qrCodeImage; }
    public class WxScanRequest { public string ticket; public string snNumber; }
    /// <summary>
    /// The openid from a scan result is the value that WxBindRequest carries.
    /// </summary>
    public class WxScanResponse { public string status; public string msg; public string openid; }
    public class WxBindRequest { public string openid; }
    public class WxBindResult { public int code; public string msg; }
    public class WxVerifyPasswordRequest { public string username; public string password; }

    public partial class WxVerifyPasswordResponse
    {
        public int code;
        public string msg;
    }
}
