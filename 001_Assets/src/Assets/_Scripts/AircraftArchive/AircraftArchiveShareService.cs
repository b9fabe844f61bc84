/*
 * Runs the flows that share a finished aircraft archive: posting it as a community draft, making a
 * share page whose link is shown as a QR code, and binding a WeChat account by QR scan first when
 * needed. Both upload coroutines build a payload from the archive page's Text fields, the flight
 * summary and wind-tunnel data, gather pending images, and send them through SendDraft;
 * OnPublishClicked starts them only while the shared busy flag is clear. The binding coroutine
 * fetches a ticket, polls the scan result and submits the openid. A counter, wechatBindGen, makes
 * an older run stop quietly once the counter moves on. JSON requests go through PostJson, whose
 * callback gets a body plus an error text that is null on success, and replies are parsed with
 * SafeParse, which turns bad JSON into null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// 生成飞机档案后的“分享到社区 / 朋友圈”。
/// </summary>
public partial class AircraftArchiveShareService : MonoBehaviour
{
    // =====================================================================
    //  微信绑定
    // =====================================================================

    /// <summary>完整绑定流程：取二维码 → 轮询扫码结果 → 提交绑定。</summary>
    private IEnumerator WechatBindRoutine()
    {
        // A second start while another flow holds busy returns at once without changing the panel.
        if (busy) yield break;
        busy = true;
        // This run keeps its own generation number. Any later increment of wechatBindGen, by a
        // newer run or by a close, makes this run stop at its next gen check without touching the
        // panel.
        int gen = ++wechatBindGen;   // 我这一轮的代数
        string baseUrl = ResolveWechatBase();
        string sn = SafeSn();

        SetMomentsStatus("正在获取绑定二维码…");
        // Passing null also destroys the previous QR texture through ShowMomentsQrTexture.
        ShowMomentsQrTexture(null);

        // ---------- ① 取绑定二维码 ----------
        string ticket = null;
        {
            // ticket is set only inside this callback, and only when the reply has code 200 and a
            // non-empty ticket. Every other outcome leaves it null, and the status line already
            // explains why.
            yield return PostJson(baseUrl + wechatQrPath,
                JsonConvert.SerializeObject(new WxQrRequest { scene = "bind", snNumber = sn }),
                (body, err) =>
                {
                    if (!string.IsNullOrEmpty(err)) { SetMomentsStatus("获取绑定二维码失败：" + MsgBrief(err) + "（可点「重新获取二维码」重试）"); return; }
                    var r = SafeParse<WxQrResponse>(body);
                    // code 为 200 且带 ticket 才算成功
                    if (r == null || r.code != 200 || r.data == null || string.IsNullOrEmpty(r.data.ticket))
                    {
                        SetMomentsStatus("获取绑定二维码失败：" + (r != null && !string.IsNullOrEmpty(r.msg) ? r.msg : "返回异常") + "（可点「重新获取二维码」重试）");
                        return;
                    }
                    ticket = r.data.ticket;
                    // If the image fails to decode, the ticket is still kept, so polling goes on
                    // and only the status asks the user to retry.
                    var tex = MakeTextureFromBase64(r.data.qrCodeImage);
                    ShowMomentsQrTexture(tex);
                    SetMomentsStatus(tex != null ? "请用手机微信扫码，并在手机上确认绑定" : "二维码图片解析失败，请点「重新获取二维码」");
                });
        }

        // 在取码阶段可能被「重新获取二维码/关闭」刷新掉 —— 此时新一轮已接管，
        // 这里直接收工，别继续轮询（否则占着已复位的 busy、也可能串台）。
        if (gen != wechatBindGen)
        {
            busy = false;
            Debug.Log("[ArchiveShare] 绑定流程被刷新/关闭打断（取码阶段），已复位 busy");
            yield break;
        }
        // A null ticket means step one failed and has already shown its message.
        if (string.IsNullOrEmpty(ticket)) { busy = false; yield break; }

        // ---------- ② 轮询扫码结果 ----------
        busy = false;   // 轮询不占 busy，取消按钮保持可点
        string openid = null;
        bool scanned = false;
        bool needNewQr = false;
        // Bounds the number of polls. For example, a setting of 1000 gives 600 polls and a setting
        // of 5 gives 10.
        int maxTimes = Mathf.Clamp(wechatPollMaxTimes, 10, 600);
        for (int i = 0; i < maxTimes; i++)
        {
            // 已扫码待确认时加快到 1 秒轮询，确认绑定后能立刻发现，不用白等
            yield return new WaitForSeconds(scanned ? 1f : Mathf.Clamp(wechatPollSeconds, 1, 10));
            // The gen check runs both before and after the request, because a request can take up
            // to 30 seconds.
            if (gen != wechatBindGen) yield break;   // 被取消/关闭了，悄悄退出

            string body = null, err = null;
            yield return PostJson(baseUrl + wechatScanResultPath,
                JsonConvert.SerializeObject(new WxScanRequest { ticket = ticket, snNumber = sn }),
                (b, e) => { body = b; err = e; });
            if (gen != wechatBindGen) yield break;   // 网络回来时已被刷新 → 直接退出

            // A network error or an unparsable reply still uses up one of the maxTimes attempts.
            if (!string.IsNullOrEmpty(err)) continue;   // 网络抖动，下一轮再试
            var r = SafeParse<WxScanResponse>(body);
            if (r == null) continue;

            // A missing status becomes an empty string, so only the openid check and the msg
            // pass-through below can act on it.
            string st = r.status ?? "";
            if (st == "waiting")
            {
                // 扫码待确认时把提示换掉，让用户知道「去手机上点确认」
                if (!string.IsNullOrEmpty(r.msg) && r.msg.Contains("确认") && !scanned)
                {
                    scanned = true;
                    SetMomentsStatus("已扫码，请在手机上确认绑定…");
                }
                continue;
            }
            if (st == "expired") { SetMomentsStatus("二维码已过期，正在重新获取…"); needNewQr = true; break; }
            if (st == "mismatch")
            {
                SetMomentsStatus("账号与设备不匹配，无法绑定" + (string.IsNullOrEmpty(r.msg) ? "，请联系客服" : "：" + r.msg));
                yield break;
            }
            // The openid check comes before the "success" branch. A "success" reply that carries
            // an openid therefore goes on to binding, and only a "success" without one is treated
            // as a WeChat already bound elsewhere.
            if (st == "unbound" || !string.IsNullOrEmpty(r.openid)) { openid = r.openid; break; }
            if (st == "success") { SetMomentsStatus("该微信已绑定其他账号，请换一个微信扫码（正在换新二维码…）"); needNewQr = true; break; }
            // 其他中间状态继续轮询，msg 透传给用户看
            if (!string.IsNullOrEmpty(r.msg)) SetMomentsStatus(r.msg);
        }

        // The loop can exit through a break or by running out of polls; either way, a newer run
        // takes over here.
        if (gen != wechatBindGen) yield break;

        // A wechatQrRetryMax of 0 disables automatic renewal, so the first expiry or conflict ends
        // with the manual-retry message.
        int maxRetry = Mathf.Clamp(wechatQrRetryMax, 0, 10);
        if (needNewQr)
        {
            // 二维码换新：gen 自增让本轮的「关闭/重新获取」引用失效，再抢新锁递归
            if (wechatQrRetryCount < maxRetry)
            {
                // This method only ever increments wechatQrRetryCount. With maxRetry at 3, three
                // renewals are made and the fourth expiry shows the manual-retry message.
                wechatQrRetryCount++;
                wechatBindGen++;
                // busy was already cleared at the start of polling, so the nested run passes its
                // busy check and takes a fresh generation. This run waits for the nested run to
                // finish and then ends.
                yield return WechatBindRoutine();
            }
            else
            {
                SetMomentsStatus("二维码连续失效，请点「重新获取二维码」再试一次");
            }
            yield break;
        }

        // The poll budget ran out without reaching a bindable state.
        if (string.IsNullOrEmpty(openid))
        {
            SetMomentsStatus("绑定超时，请点「重新获取二维码」再试一次");
            yield break;
        }

        // ---------- ③ 提交绑定 ----------
        busy = true;
        SetMomentsStatus("正在绑定微信…");
        bool bindOk = false;
        string bindMsg = null;
        yield return PostJson(baseUrl + wechatBindPath,
            JsonConvert.SerializeObject(new WxBindRequest { openid = openid }),
            (body, err) =>
            {
                // Only code 200 counts as bound; a transport error, an unparsable body or any
                // other code leaves bindOk false with a message for the status line.
                if (!string.IsNullOrEmpty(err)) { bindMsg = err; return; }
                var r = SafeParse<WxBindResult>(body);
                if (r != null && r.code == 200) { bindOk = true; return; }
                bindMsg = r != null && !string.IsNullOrEmpty(r.msg) ? r.msg : "返回异常";
            });
        busy = false;

        if (!bindOk)
        {
            SetMomentsStatus("绑定失败：" + MsgBrief(bindMsg) + "（可点「重新获取二维码」重试）");
            yield break;
        }
        // A run that was closed while the bind request was in flight skips saving the openid and
        // does not start sharing.
        if (gen != wechatBindGen) yield break;   // 提交值回来时若已被关闭，别再改动弹窗

        // The openid is stored before MomentsRoutine runs, so the sharing flow that follows sees
        // the account as bound.
        ApplyWechatBound(openid);
        OpenMomentsPanel(false);     // 绑定后直接继续分享到朋友圈
        yield return MomentsRoutine();
    }

    /// <summary>绑定成功后落地：内存、uuId.json 均立即生效，避免再次进入还是未绑定。</summary>
    private void ApplyWechatBound(string openid)
    {
        // Only the length of the openid is logged, never its value.
        Debug.Log("[ArchiveShare] 微信绑定成功，openid 长度 = " + (openid != null ? openid.Length : 0));
        try
        {
            var inst = NetworkManager.Instance;
            // isWechatBound follows whether the stored openid is non-empty.
            if (inst != null) { inst.wechatOpenid = openid ?? ""; inst.isWechatBound = !string.IsNullOrEmpty(inst.wechatOpenid); }
        }
        catch { }
        try
        {
            // The JSON file is patched only if it already exists and parses to an object. The
            // other keys are written back as they were read.
            string jsonPath = Path.Combine(Application.streamingAssetsPath, "uuId.json");
            if (!File.Exists(jsonPath)) return;
            var dict = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(jsonPath));
            if (dict == null) return;
            dict["wechatOpenid"] = openid ?? "";
            dict["isWechatBound"] = true;
            File.WriteAllText(jsonPath, JsonConvert.SerializeObject(dict));
            Debug.Log("[ArchiveShare] 微信绑定成功，已回写 uuId.json");
        }
        catch (Exception e) { Debug.LogWarning("[ArchiveShare] 回写 uuId.json 失败（不影响绑定）: " + e.Message); }
    }
    // =====================================================================
    //  HTTP（网站后端）
    // =====================================================================

    private IEnumerator PostJson(string url, string json, Action<string, string> done)
    {
        // An empty URL reports an error through the callback instead of sending a request, so
        // callers always get a callback.
        if (string.IsNullOrEmpty(url)) { done?.Invoke(null, "接口地址为空"); yield break; }
        using (UnityWebRequest req = new UnityWebRequest(url, UnityWebRequest.kHttpVerbPOST))
        {
            // A null json sends an empty object.
            req.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(json ?? "{}"));
            req.downloadHandler = new DownloadHandlerBuffer();
            req.timeout = 30;
            req.SetRequestHeader("content-type", "application/json;charset=UTF-8");
            req.SetRequestHeader("userType", "client_professional");

            // 有登录态时带上 token
            try
            {
                var inst = NetworkManager.Instance;
                string token = inst != null ? inst.editor_Token : null;
                // The token is sent exactly as stored, with no scheme prefix added.
                if (!string.IsNullOrEmpty(token)) req.SetRequestHeader("Authorization", token);
            }
            catch { }

            yield return req.SendWebRequest();
            // The body is read on failure too, so callers can show a server message.
            string body = req.downloadHandler != null ? req.downloadHandler.text : "";
            if (req.result == UnityWebRequest.Result.Success)
            {
                // Logs cut the body to 400 characters on success and 200 on failure.
                Debug.Log("[ArchiveShare] " + url + " → " + (body != null && body.Length > 400 ? body.Substring(0, 400) : body));
                done?.Invoke(body, null);
            }
            else
            {
                Debug.LogWarning("[ArchiveShare] " + url + " 请求失败: " + req.error + " | " + (body != null && body.Length > 200 ? body.Substring(0, 200) : body));
                // On failure the error text prefers the body's msg or message field and falls back
                // to the transport error. Callers treat any non-empty error as failure.
                done?.Invoke(body, ExtractApiMsg(body, req.error));
            }
        }
    }

    /// <summary>
    /// The window opens when a multi-image upload is rejected and runs on real time, so it keeps
    /// counting while the game is paused.
    /// </summary>
    private static bool MomentsCoverOnlyNow { get { return Time.realtimeSinceStartup < momentsSingleImageUntil; } }

    /// <summary>后端拒绝「非封面图」。兼容英文枚举（BAD_FIELD）与中文「只接受一张封面图」。</summary>
    private static bool IsCoverOnlyRejection(ShareResponse resp, string raw)
    {
        // The code is taken from code first, then error; the text is taken from message, then msg,
        // then the raw error string. For example, a null response with raw text containing 封面
        // still counts as a rejection.
        string code = resp != null ? (string.IsNullOrEmpty(resp.code) ? resp.error : resp.code) : null;
        string msg = resp != null ? (string.IsNullOrEmpty(resp.message) ? resp.msg : resp.message) : null;
        if (string.IsNullOrEmpty(msg)) msg = raw;
        if (!string.IsNullOrEmpty(msg) && msg.Contains("封面")) return true;
        return !string.IsNullOrEmpty(code) && code.IndexOf("BAD_FIELD", StringComparison.OrdinalIgnoreCase) >= 0;
    }

    /// <summary>按服务端返回的错误类型给提示 —— 为联调准备的「接口找不到」专用分支。</summary>
    private string MomentsFailHint(ShareResponse resp, string raw)
    {
        // The rate-limit check comes before the other cases.
        if (IsRateLimited(resp, raw)) return RateLimitedHint(lastRetryAfterSeconds);
        // The field order here is the reverse of IsCoverOnlyRejection: error is checked before
        // code.
        string c = resp != null ? (string.IsNullOrEmpty(resp.error) ? resp.code : resp.error) : null;
        if (!string.IsNullOrEmpty(c) && c.IndexOf("NOT_FOUND", StringComparison.OrdinalIgnoreCase) >= 0)
        {
            Debug.LogWarning("[ArchiveShare] 朋友圈接口不存在：" + momentsDraftPath + "（需网站侧新建；或临时把 momentsFallbackToCommunity 打开）");
            return "朋友圈接口还没上线，请联系网站同事";
        }
        // The reason is cut to 15 characters so the whole hint fits on the panel.
        return "生成失败：" + ShortApiMsg(resp, raw, 15);
    }

    /// <summary>取原因（优先 message/msg 里的中文）。maxChars 控制展示短不短。</summary>
    private static string ShortApiMsg(ShareResponse resp, string raw, int maxChars = 22)
    {
        string m = null;
        if (resp != null)
        {
            // The reason is taken from message, then msg, then error, then whatever ExtractApiMsg
            // finds in the raw text.
            if (!string.IsNullOrEmpty(resp.message)) m = resp.message;
            else if (!string.IsNullOrEmpty(resp.msg)) m = resp.msg;
            else if (!string.IsNullOrEmpty(resp.error)) m = resp.error;
        }
        if (string.IsNullOrEmpty(m)) m = ExtractApiMsg(raw, null);
        if (string.IsNullOrEmpty(m)) m = "网络异常";
        // Line breaks and tabs become spaces before the length is measured. With maxChars 22, a
        // 30-character reason becomes its first 22 characters followed by an ellipsis.
        m = m.Replace("\r", " ").Replace("\n", " ").Replace("\t", " ").Trim();
        if (m.Length <= maxChars) return m;
        return m.Substring(0, maxChars) + "…";
    }

    private static string ExtractApiMsg(string body, string fallback)
    {
        if (!string.IsNullOrEmpty(body))
        {
            try
            {
                // 兼容 msg / message 两种字段
                var dict = JsonConvert.DeserializeObject<Dictionary<string, object>>(body);
                if (dict != null)
                {
                    // msg is checked before message.
                    if (dict.ContainsKey("msg") && dict["msg"] != null) return dict["msg"].ToString();
                    if (dict.ContainsKey("message") && dict["message"] != null) return dict["message"].ToString();
                }
            }
            catch { /* 非 JSON 就直接拿原文 */ }
        }
        // Without a JSON msg field, the fallback wins over the raw body, and an empty body with no
        // fallback yields a generic network-error text.
        if (!string.IsNullOrEmpty(fallback)) return fallback;
        if (!string.IsNullOrEmpty(body)) return body;
        return "网络异常";
    }

    // =====================================================================
    //  二维码
    // =====================================================================
    private void ShowMomentsQrTexture(Texture2D tex)
    {
        // The service owns the displayed QR texture. The old one is destroyed unless the same
        // texture is passed in again, and null just clears the image.
        if (momentsQrTexture != null && momentsQrTexture != tex)
        {
            Destroy(momentsQrTexture);          // 换码前先释旧图，免重复累积
            momentsQrTexture = null;
        }
        momentsQrTexture = tex;
        if (momentsQrImage != null) momentsQrImage.texture = tex;

        FitQrDisplay(tex);
    }

    /// <summary>默认：只在勾选 qrAutoFitToTexture 时按纹理像素算 1:1 正方形（原始生成模式）。</summary>
    private void FitQrDisplay(Texture2D tex)
    {
        if (momentsQrImage == null) return;
        // With auto-fit on, the side is the smaller of the texture's shorter edge and
        // QrMaxDisplay. A 430×430 texture with QrMaxDisplay at 300 gives a 300×300 image and a
        // 340×340 backdrop; a null texture uses QrMaxDisplay.
        if (!qrAutoFitToTexture) return;    // 默认不动尺寸：继承你在场景里预设的大小
        float q = QrMaxDisplay;
        if (tex != null) q = Mathf.Min(Mathf.Min(tex.width, tex.height), QrMaxDisplay);
        momentsQrImage.rectTransform.sizeDelta = new Vector2(q, q);
        if (momentsQrBackdropRt != null)
            momentsQrBackdropRt.sizeDelta = new Vector2(q + 40f, q + 40f);
    }

    /// <summary>接口返回的 qrCodeImage 可能带 data:image/png;base64, 前缀，先去掉再解码。</summary>
    private static Texture2D MakeTextureFromBase64(string base64)
    {
        if (string.IsNullOrEmpty(base64)) return null;
        try
        {
            // Everything up to and including "base64," (7 characters) is dropped, so a data-URI
            // prefix is removed and plain base64 passes through unchanged.
            int idx = base64.IndexOf("base64,", StringComparison.Ordinal);
            if (idx >= 0) base64 = base64.Substring(idx + 7);
            byte[] bytes = Convert.FromBase64String(base64.Trim());
            // LoadImage replaces the 2×2 placeholder with the decoded size. A decode failure
            // destroys the texture, so nothing leaks.
            var tex = new Texture2D(2, 2, TextureFormat.RGB24, false);
            if (!tex.LoadImage(bytes)) { Destroy(tex); return null; }
            return tex;
        }
        catch (Exception e) { Debug.LogWarning("[ArchiveShare] 二维码 base64 解析失败: " + e.Message); return null; }
    }

    /// <summary>宽容 JSON 解析 —— 解析失败时返回 null，不抛异常。</summary>
    private static T SafeParse<T>(string json) where T : class
    {
        // Empty input, malformed JSON and a body of the wrong shape all return null, so callers
        // only need a null check.
        if (string.IsNullOrEmpty(json)) return null;
        try { return JsonConvert.DeserializeObject<T>(json); }
        catch { return null; }
    }

    private void SetStatus(string msg)
    {
        if (statusText != null) statusText.text = msg;
    }

    // =====================================================================
    //  点击「分享」
    // =====================================================================
    private void OnPublishClicked()
    {
        // The guards run in order: busy, a block reason, images still preparing, missing title, no
        // pending images. Only the first failing guard's message is shown.
        if (busy) return;
        if (!string.IsNullOrEmpty(shareBlockReason))
        {
            SetStatus(shareBlockReason + "，无法分享");
            return;
        }
        if (preparingImages)
        {
            SetStatus("图片还在准备中，请稍候…");
            return;
        }
        if (titleInput == null || string.IsNullOrEmpty(titleInput.text))
        {
            SetStatus("请先填写帖子标题");
            return;
        }
        if (pendingImages.Count == 0)
        {
            SetStatus("图片还没准备好，请稍候或点「取消」重进");
            return;
        }

        // The panel mode decides the target: moments mode builds a share page, otherwise the
        // archive is posted as a community draft.
        if (sharePanelMomentsMode) { StartCoroutine(MomentsRoutine()); return; }
        StartCoroutine(PublishRoutine());
    }

    /// <summary>
    /// A provider that is missing or throws gives an empty string instead of stopping the upload.
    /// </summary>
    private string SafePlaneName() { try { return planeNameProvider != null ? planeNameProvider() : ""; } catch { return ""; } }

    private string SafeOwner() { try { return ownerProvider != null ? ownerProvider() : ""; } catch { return ""; } }

    private string SafeArchiveId()
    {
        try
        {
            string id = archiveIdProvider != null ? archiveIdProvider() : null;
            if (!string.IsNullOrEmpty(id)) return id;
        }
        catch { }
        // With no usable provider id, the ID comes from MakeStableArchiveId(null), which is
        // time-based and changes every second.
        return MakeStableArchiveId(null);
    }

    /// <summary>
    /// Both buttons follow the same flag, so cancel is also locked while an upload runs.
    /// </summary>
    private void SetInteractable(bool value)
    {
        if (publishButton != null) publishButton.interactable = value;
        if (cancelButton != null) cancelButton.interactable = value;
    }

    /// <summary>同一份数据每次都得到同一 ID，服务端才能把重复上传判成同一条。</summary>
    public static string MakeStableArchiveId(string planeDataJson)
    {
        // The null fallback gives "AC" plus 14 timestamp digits, so repeated uploads without data
        // are not recognised as the same archive.
        if (string.IsNullOrEmpty(planeDataJson))
            return "AC" + System.DateTime.Now.ToString("yyyyMMddHHmmss"); // 拿不到数据时兜底（不保证幂等）
        using (var md5 = System.Security.Cryptography.MD5.Create())
        {
            // Only the first 8 MD5 bytes are kept, each written as two lowercase hex digits (a
            // byte 0x0f becomes "0f"). The result is "AC" plus 16 characters, 18 in all.
            byte[] h = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(planeDataJson));
            var sb = new System.Text.StringBuilder("AC", 18);
            for (int i = 0; i < 8; i++) sb.Append(h[i].ToString("x2"));
            return sb.ToString();
        }
    }

    // =====================================================================
    //  上传流程
    // =====================================================================
    private IEnumerator PublishRoutine()
    {
        // Every exit path below clears busy and unlocks the buttons again.
        busy = true;
        SetInteractable(false);

        // 1) 打包档案数据（不依赖网络）
        var payload = BuildPayload();
        if (payload == null)
        {
            SetStatus("档案数据不完整，请重新生成飞机档案");
            busy = false; SetInteractable(true); yield break;
        }

        // 2) 补齐图片
        yield return EnsurePendingImages();
        List<ShareImage> images = pendingImages;
        if (images.Count == 0)
        {
            SetStatus("图片读取失败，请重试");
            busy = false; SetInteractable(true); yield break;
        }

        long totalBytes = 0; foreach (var im in images) totalBytes += im.bytes.Length;
        // The last image counts as the full archive poster only when its source name starts with
        // "poster".
        bool hasPoster = images.Count > 0 && !string.IsNullOrEmpty(images[images.Count - 1].bytesSourceName)
                         && images[images.Count - 1].bytesSourceName.StartsWith("poster");
        // The size is shown in whole KB; 153600 bytes shows as 150 KB.
        SetStatus("已提取 " + payload.fields.Count + " 项数据、" + images.Count + " 张图片（封面=3/4 视角大图" + (hasPoster ? "，末张=档案整图" : "") + "）（" + (totalBytes / 1024f).ToString("0") + " KB）");

        // 3) 上传
        string url = apiBaseUrl.TrimEnd('/') + draftPath;
        // An empty base URL or one still containing the placeholder text counts as unconfigured,
        // as does forced offline preview. The local preview opens only when it is enabled.
        if (ForceOfflinePreview || string.IsNullOrEmpty(apiBaseUrl) || apiBaseUrl.Contains("YOUR-SITE"))
        {
            if (localPreviewWhenNoServer || ForceOfflinePreview) OpenLocalPreview(payload, images);
            else SetStatus("未配置网站地址");
            busy = false; SetInteractable(true);
            yield break;
        }

        string sn = SafeSn();
        ShareResponse resp = null;
        string errMsg = null;
        yield return SendDraft(url, sn, payload, images, (r, e) => { resp = r; errMsg = e; }, true);

        // Only an ok response counts as success here, unlike the moments flow, which also accepts
        // alreadyPublished.
        if (resp != null && resp.ok)
            HandleSuccess(resp);
        else
            HandleFailure(resp, errMsg, payload, sn, images);

        busy = false; SetInteractable(true);
    }

    private IEnumerator MomentsRoutine()
    {
        busy = true;
        SetInteractable(false);
        // The panel is reopened in its non-binding state before any work starts.
        OpenMomentsPanel(false);
        SetMomentsStatus("正在准备作品，请稍候…");
        // 清掉上一次的二维码
        if (momentsQrImage != null) momentsQrImage.texture = null;

        // Moments mode uses the plane name as the title when the title box is empty and sends no
        // intro.
        var payload = BuildPayload(true);
        if (payload == null) { SetMomentsStatus("档案数据不完整，请重新生成飞机档案"); busy = false; SetInteractable(true); yield break; }

        // coverOnly is read before any upload, so a window opened by this run's own rejection does
        // not block the single retry below.
        bool coverOnly = momentsUploadCoverOnly || MomentsCoverOnlyNow;
        yield return EnsurePendingImages();
        List<ShareImage> images = pendingImages;
        if (images.Count == 0) { SetMomentsStatus("图片未就绪，请关闭后重新点「分享到朋友圈」"); busy = false; SetInteractable(true); yield break; }

        bool useCommunityFallback = momentsFallbackToCommunity;  // ⚠️ 联调临时开关
        // The community fallback switch sends to the draft endpoint instead of the moments
        // endpoint and skips the cover-only retry.
        string endpoint = apiBaseUrl.TrimEnd('/') + (useCommunityFallback ? draftPath : momentsDraftPath);
        // A false return means the images cannot fit the total size budget, and nothing is sent.
        if (!TrimImagesToTotalBudget(images))
        {
            SetMomentsStatus("图片总量过大，请减少分享图片后重试");
            busy = false; SetInteractable(true);
            yield break;
        }
        SetMomentsStatus("正在生成分享页，请稍候…（" + images.Count + " 张图片）");

        if (ForceOfflinePreview || string.IsNullOrEmpty(apiBaseUrl) || apiBaseUrl.Contains("YOUR-SITE"))
        {
            SetMomentsStatus("未配置网站地址，无法生成分享二维码"); busy = false; SetInteractable(true); yield break;
        }

        string sn = SafeSn();
        ShareResponse resp = null;
        string errMsg = null;
        yield return SendDraft(endpoint, sn, payload, images, (r, e) => { resp = r; errMsg = e; }, !useCommunityFallback);

        // 朋友圈接口拒绝多图时，改为只传封面重试一次
        if (!useCommunityFallback && !coverOnly && images.Count > 1 && IsCoverOnlyRejection(resp, errMsg))
        {
            momentsSingleImageUntil = Time.realtimeSinceStartup + MomentsSingleImageRetrySeconds;
            Debug.LogWarning("[ArchiveShare] 朋友圈接口暂不支持多图 → " + MomentsSingleImageRetrySeconds + " 秒内改为只传封面（" + images.Count + " 张 → 1 张）");
            SetMomentsStatus("分享页暂只支持一张图，正改用封面重试…");
            var coverOnlyList = new List<ShareImage> { images[0] };
            resp = null; errMsg = null;
            yield return SendDraft(endpoint, sn, payload, coverOnlyList, (r, e) => { resp = r; errMsg = e; }, false);
        }

        // alreadyPublished 也算成功：复用已有分享页
        if (resp != null && (resp.ok || resp.alreadyPublished))
        {
            if (!coverOnly && images.Count > 1) momentsSingleImageUntil = 0f;   // 多图上传成功 → 解除单图降级
            string finalUrl = ResolveMomentsUrl(resp);
            // A success without a resolvable URL shows a different hint depending on whether the
            // fallback endpoint was used.
            if (string.IsNullOrEmpty(finalUrl))
            {
                SetMomentsStatus(useCommunityFallback ? "没拿到分享地址，请稍后重试" : "接口没返回分享页地址（朋友圈接口可能还没上线）");
            }
            else
            {
                if (resp.alreadyPublished) SetMomentsStatus("这架飞机已分享过，直接复用已有分享页");
                else if (resp.reused && !string.IsNullOrEmpty(resp.message)) SetMomentsStatus(ShortApiMsg(resp, resp.message));
                ShowMomentsQr(finalUrl);
            }
        }
        else
        {
            SetMomentsStatus(MomentsFailHint(resp, errMsg));
        }

        busy = false; SetInteractable(true);
    }

    // =====================================================================
    //  打包
    // =====================================================================
    private ArchivePayload BuildPayload(bool usePlaneNameAsTitle = false)
    {
        List<Text> fields = null;
        try { fields = fieldsProvider != null ? fieldsProvider() : null; }
        catch (Exception e) { Debug.LogWarning("[ArchiveShare] 提取字段失败: " + e.Message); }
        // Without field texts no payload is built, and both callers report incomplete archive
        // data.
        if (fields == null) return null;

        var p = new ArchivePayload();
        if (usePlaneNameAsTitle)
        {
            string rawTitle = titleInput != null ? titleInput.text.Trim() : "";
            string planeTitle = SafePlaneName();
            // 标题优先沿用用户输入，没有则用飞机名
            p.title = !string.IsNullOrEmpty(rawTitle) ? rawTitle
                : (string.IsNullOrEmpty(planeTitle) ? "我的飞机" : planeTitle);
            p.intro = "";
        }
        else
        {
            p.title = titleInput != null ? titleInput.text.Trim() : "";
            p.intro = introInput != null ? introInput.text.Trim() : "";
        }
        p.owner = SafeOwner();
        p.planeName = SafePlaneName();
        p.archiveId = SafeArchiveId();
        // 当前软件版本
        p.softwareVersion = NetworkManager.versionName;

        // 取档案页的发布时间（fields[1]），分隔符统一成「-」
        string rawDate = fields.Count > 1 && fields[1] != null ? fields[1].text : "";
        p.date = string.IsNullOrEmpty(rawDate) ? System.DateTime.Now.ToString("yyyy-MM-dd") : rawDate.Replace('/', '-').Replace('.', '-').Trim();

        // 指标数据：把 Text 里的「233N」拆成 value=233 / unit=N
        foreach (int i in FieldIndices)
        {
            // FieldIndices and FieldLabels share the same index. Indices past the end of the field
            // list are skipped, so a shorter page just gives fewer entries.
            if (i < fields.Count)
            {
                var t = fields[i];
                string value, unit;
                SplitValueAndUnit(t != null ? t.text : "", out value, out unit);
                p.fields.Add(new ArchiveField(FieldLabels[i], value, unit));
            }
        }

        // ---- 飞行考试成绩 / 时间 / 结果（考完才有）----
        FlightSummary fs = null;
        // Score, flight time and result stay unset when there is no summary or its provider
        // throws.
        try { fs = flightProvider != null ? flightProvider() : null; } catch { fs = null; }
        if (fs != null)
        {
            p.score = new ArchiveScore { total = fs.total, phase1 = fs.phase1, phase2 = fs.phase2, phase3 = fs.phase3 };
            p.flyTime = fs.flyTime;
            p.flyResult = fs.flyResult;
        }

        // ---- 风洞测试数据（有才带上）----
        try { p.windTunnel = windTunnelProvider != null ? windTunnelProvider() : null; }
        catch (Exception e) { Debug.LogWarning("[ArchiveShare] 取风洞测试数据失败: " + e.Message); p.windTunnel = null; }

        return p;
    }

    /// <summary>
    /// 把档案页的显示文本拆成「数值」和「单位」。
    /// </summary>
    public static void SplitValueAndUnit(string raw, out string value, out string unit)
    {
        // Leading digits and dots form the value, after an optional sign. "233N" gives 233 and N,
        // "-12.5 m/s" gives -12.5 and m/s, ".5kg" gives .5 and kg. Text that does not start with a
        // number, such as "N/A", stays whole as the value with an empty unit.
        value = raw == null ? "" : raw.Trim();
        unit = "";
        if (string.IsNullOrEmpty(value)) return;
        int i = 0;
        if (value[0] == '-' || value[0] == '+') i = 1;
        int start = i;
        while (i < value.Length && (char.IsDigit(value[i]) || value[i] == '.')) i++;
        if (i > start)
        {
            unit = value.Substring(i).Trim();
            value = value.Substring(0, i).Trim();
        }
    }

    // =====================================================================
    //  读取设备 / 用户数据（失败时直接返回空串，仍可生成）
    // =====================================================================
    private string SafeSn()
    {
        try
        {
            var inst = NetworkManager.Instance;
            if (inst != null && inst.uSUSB != null && !string.IsNullOrEmpty(inst.uSUSB.SNCode))
            {
                string sn = inst.uSUSB.SNCode.Trim();
                // A serial equal to the literal "1234" is treated like a missing one and comes
                // back empty.
                if (sn != "1234") return sn;
            }
        }
        catch { }
        return "";
    }

    private string SafeWechatOpenid()
    {
        try
        {
            var inst = NetworkManager.Instance;
            if (inst != null && !string.IsNullOrEmpty(inst.wechatOpenid)) return inst.wechatOpenid.Trim();
        }
        catch { }
        return "";
    }

    private string SafeWechatUnionid()
    {
        try
        {
            var inst = NetworkManager.Instance;
            if (inst != null && !string.IsNullOrEmpty(inst.wechatUnionid)) return inst.wechatUnionid.Trim();
        }
        catch { }
        return "";
    }

    /// <summary>
    /// Binding is decided only from the in-memory openid; the isWechatBound flag is not read.
    /// </summary>
    private bool IsWechatBound()
    {
        return !string.IsNullOrEmpty(SafeWechatOpenid());
    }
}
