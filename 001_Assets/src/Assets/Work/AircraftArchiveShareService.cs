/*
 * Runs the share flow for the current aircraft archive: a community/moments share panel, a
 * coroutine pipeline that captures the images to upload, an editable thumbnail strip, and a QR
 * panel for moments sharing or for binding WeChat after an optional password check.
 * OnMomentsEntryClicked routes to the password check, the bind QR, the moments QR or the share
 * panel. Capture runs in a fixed order: it waits for plane textures, captures views, then an
 * optional wind tunnel shot, then an optional poster, and finally reorders the list. pendingImages
 * is the shared list that capture fills, the thumbnails render, Move/Delete edit, and
 * EnsurePendingImages reuses only while lastCapturedArchiveId still matches the open archive.
 * archiveHiddenByShareUI pairs HideArchiveForShareUI with RestoreArchiveAfterShareUI, and Update
 * counts down the QR deadline that ShowMomentsQr sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Newtonsoft.Json;

/// <summary>
/// 飞机档案 → 分享到「社区」/「朋友圈」。
/// </summary>
public partial class AircraftArchiveShareService : MonoBehaviour
{
    // ======================== 分享 UI 可见性（收纳底层档案弹窗） ========================

    private void ApplySharePanelMode(bool momentsMode)
    {
        // The moments entry passes true and the community entry passes false; every widget is
        // null-checked, so the panel still works when only some of its fields are wired.
        if (shareTitleText != null)
        {
            shareTitleText.text = momentsMode ? "分享到朋友圈" : "分享到社区";
        }

        // 发布按钮文案也随入口不同变化：社区「发布到社区」 / 朋友圈「生成分享二维码」
        if (publishButton != null)
        {
            SetButtonText(publishButton.gameObject, momentsMode ? "生成分享二维码" : "发布到社区");
        }

        // 朋友圈模式不需要简介输入
        if (introLabelText != null) introLabelText.gameObject.SetActive(!momentsMode);
        if (introInputGo != null) introInputGo.SetActive(!momentsMode);
    }

    /// <summary>
    /// 弹出分享 UI 前：隐藏底层档案弹窗（分享面板半透明，避免透出），并记下是由分享 UI 隐藏的。
    /// </summary>
    private void HideArchiveForShareUI()
    {
        // The flag is set only when this call actually hides an active popup, so Restore will not
        // reopen a popup that was already closed before any share UI appeared.
        if (archivePopupGo == null) return;
        if (!archivePopupGo.activeSelf) return;
        archivePopupGo.SetActive(false);
        archiveHiddenByShareUI = true;
        Debug.Log("[ArchiveShare] 已隐藏底层档案弹窗（分享面板半透明，避免透出）");
    }

    /// <summary>关掉最后一个分享 UI 后恢复底层档案弹窗（四个面板全无 activeSelf 才恢复）。</summary>
    private void RestoreArchiveAfterShareUI()
    {
        // Restore is called whenever any share UI closes, but the popup comes back only when the
        // last of the four panels closes; any panel still active returns early. The flag is
        // cleared before reactivating, so a second call does nothing.
        if (!archiveHiddenByShareUI) return;
        if (sharePanel != null && sharePanel.activeSelf) return;
        if (momentsPanel != null && momentsPanel.activeSelf) return;
        if (tipsPanel != null && tipsPanel.activeSelf) return;
        if (wechatVerifyPanel != null && wechatVerifyPanel.activeSelf) return;
        archiveHiddenByShareUI = false;
        if (archivePopupGo != null) archivePopupGo.SetActive(true);
        Debug.Log("[ArchiveShare] 分享 UI 已全部关闭，恢复底层档案弹窗");
    }

    private void CloseSharePanel()
    {
        if (sharePanel != null) sharePanel.SetActive(false);
        // Cleared even if a capture coroutine is still running; that coroutine sets it false again
        // when it finishes.
        preparingImages = false;
        RestoreArchiveAfterShareUI();
    }

    private void SetPublishInteractable(bool v)
    {
        if (publishButton != null) publishButton.interactable = v;
    }

    private void SetThumbHint(string s)
    {
        if (thumbHintText != null) thumbHintText.text = s;
    }

    private string ThumbTitleString()
    {
        if (!allowImageEdit) return "图片（顺序已排好）";
        return "图片（可调顺序 / 删除）";
    }

    private string ThumbCountString()
    {
        // An empty list gives an empty hint; three images with editing allowed gives a count of 3
        // and marks image 1 as the cover.
        if (pendingImages.Count <= 0) return "";
        if (!allowImageEdit)
            return "共 " + pendingImages.Count + " 张 · 第 1 张为封面，需要调整顺序请到网页端";
        return "共 " + pendingImages.Count + " 张（第 1 张 = 封面）";
    }

    // ======================== 抓图 ========================

    private System.Collections.IEnumerator PrepareImagesRoutine()
    {
        // State is reset before capture starts so the strip empties and publishing stays disabled
        // until the images exist; CaptureAllImages records the archive id again.
        preparingImages = true;
        imagesReady = false;
        pendingImages.Clear();
        lastCapturedArchiveId = null;
        RebuildThumbnails();

        SetThumbHint("正在准备图片…");
        SetPublishInteractable(false);

        yield return StartCoroutine(CaptureAllImages());

        preparingImages = false;
        // Publishing is enabled only when at least one image was produced.
        imagesReady = pendingImages.Count > 0;
        SetPublishInteractable(imagesReady);
        if (!imagesReady)
        {
            SetThumbHint("");
            SetStatus("图片读取失败，请重试");
        }
        else
        {
            SetThumbHint(ThumbCountString());
            SetStatus("");
        }
    }

    /// <summary>
    /// 飞机涂装是异步加载的，不等涂装就抓图会是白模。
    /// 这里等到涂装加载结束（查询出异常也视为结束，避免卡死），最多等 12 秒，超时后按当前画面继续抓图。
    /// </summary>
    private System.Collections.IEnumerator WaitForPlaneTextures()
    {
        // Without a provider there is nothing to wait for and capture starts immediately.
        if (planeTexturesReadyProvider == null) yield break;

        bool alreadyReady = true;
        // A throwing provider is treated as ready, so a faulty check cannot block capture.
        try { alreadyReady = planeTexturesReadyProvider(); } catch { alreadyReady = true; }
        if (alreadyReady) yield break;

        Debug.Log("[ArchiveShare] 飞机涂装仍在加载，等加载完再抓图…（否则会是白模）");
        float t0 = Time.realtimeSinceStartup;
        // realtimeSinceStartup is unaffected by Time.timeScale, so the 12 s limit still holds
        // while the game is paused.
        while (Time.realtimeSinceStartup - t0 < 12f)
        {
            // One frame passes before each poll, giving the texture loader time to progress.
            yield return null;
            try
            {
                if (planeTexturesReadyProvider()) break;
            }
            catch
            {
                break;
            }
        }
        float waited = Time.realtimeSinceStartup - t0;
        // Timeout is judged by elapsed time, so a ready result that first arrives after 12 s is
        // still logged as a timeout.
        if (waited >= 12f)
        {
            Debug.LogWarning("[ArchiveShare] 等待涂装超时（" + 12f.ToString("0") + "s），按当前画面继续抓图（可能仍是白模）");
        }
        else
        {
            Debug.Log("[ArchiveShare] 涂装加载完成，等待 " + waited.ToString("0.00") + "s，开始抓图");
        }
    }

    /// <summary>
    /// 生成要上传的图片组：预览视图 + 结算页截图（倒数第二张）+ 档案卡（末张）。
    /// 抓图前先等涂装加载，避免白模。
    /// </summary>
    private System.Collections.IEnumerator CaptureAllImages()
    {
        // Tail images reserve slots out of the total. For example, maxImagesTotal 6 with both
        // poster and wind tunnel gives tailCount 2 and viewBudget 4; with maxImagesTotal 1,
        // viewBudget still floors at 1, so the list can hold 3 images.
        int total = Mathf.Clamp(maxImagesTotal, 1, 12);
        int tailCount = (includeArchivePoster ? 1 : 0) + (ShouldCaptureWindTunnel() ? 1 : 0);
        int viewBudget = Mathf.Max(1, total - tailCount);

        yield return StartCoroutine(WaitForPlaneTextures());
        // 涂装刚就绪时再刷一次视图，确保预览用的飞机是带贴皮的
        if (planeTexturesReadyProvider != null) SafeRefreshViews();

        // The id is taken before capturing, so EnsurePendingImages can later tell whether these
        // images belong to the archive now open.
        lastCapturedArchiveId = SafeArchiveId();
        yield return StartCoroutine(CaptureViews(pendingImages, viewBudget));
        // The strip is rebuilt after each stage, so thumbnails appear progressively during a long
        // capture.
        RebuildThumbnails();

        if (ShouldCaptureWindTunnel())
        {
            yield return StartCoroutine(CaptureWindTunnelShot(pendingImages));
            RebuildThumbnails();
        }

        if (includeArchivePoster)
        {
            yield return StartCoroutine(CaptureArchivePoster(pendingImages));
        }

        // 结算页截图约定固定为倒数第二张（列表末尾是档案卡，其前一张即倒数第二）
        NormalizeWindTunnelShotOrder();
        RebuildThumbnails();

        // 调试：把即将上传的每张图导出到本地，便于核对
        DumpImagesForDebug();
    }

    /// <summary>
    /// 把 pendingImages 的字节导出到 persistentDataPath/ArchiveShare/debug/，文件名带时间戳和序号（便于在资源管理器里挨个看）。
    /// </summary>
    private void DumpImagesForDebug()
    {
        // This runs only when the debug flag is on and there is something to write.
        if (!debugDumpUploadImages) return;
        if (pendingImages.Count <= 0) return;
        try
        {
            string dir = System.IO.Path.Combine(Application.persistentDataPath, "ArchiveShare", "debug");
            System.IO.Directory.CreateDirectory(dir);
            string stamp = System.DateTime.Now.ToString("MMdd_HHmmss");
            System.Text.StringBuilder names = new System.Text.StringBuilder();
            for (int i = 0; i < pendingImages.Count; i++)
            {
                ShareImage img = pendingImages[i];
                if (img == null || img.bytes == null) continue;
                string src = string.IsNullOrEmpty(img.bytesSourceName) ? "img.jpg" : img.bytesSourceName;
                // The 1-based two-digit index keeps files in upload order; the third image from
                // testshot.jpg becomes stamp_03_testshot.jpg.
                string fileName = stamp + "_" + (i + 1).ToString("D2") + "_" + src;
                string filePath = System.IO.Path.Combine(dir, fileName);
                // Each write has its own try, so one failed file does not stop the rest; the outer
                // catch covers directory creation.
                try
                {
                    System.IO.File.WriteAllBytes(filePath, img.bytes);
                }
                catch (Exception fileEx)
                {
                    Debug.LogWarning("[ArchiveShare] 导出图片失败 " + fileName + ": " + fileEx.Message);
                }
                if (names.Length > 0) names.Append("  ");
                names.Append("[").Append(i + 1).Append("]").Append(src).Append(" ")
                     .Append((img.bytes.Length / 1024f).ToString("0")).Append("KB");
            }
            Debug.Log("[ArchiveShare] 本次上传图片 " + pendingImages.Count + " 张： " + names);
            Debug.Log("[ArchiveShare] 已导出到: " + dir);
        }
        catch (Exception ex)
        {
            Debug.LogWarning("[ArchiveShare] 导出调试图片失败（不影响分享）: " + ex.Message);
        }
    }

    /// <summary>
    /// 结算页截图（testshot.jpg）约定为倒数第二张、档案海报（poster.jpg）为最后一张：
    /// 若两者都在，则把结算页截图移到 poster 之前。
    /// </summary>
    private void NormalizeWindTunnelShotOrder()
    {
        // Reordering happens only when the flag is on and both the shot and the poster are
        // present; otherwise capture order stands.
        if (!windTunnelShotAtSecondLast) return;
        if (pendingImages.Count < 2) return;

        int shotIdx = ImageIndexOf("testshot.jpg");
        if (shotIdx < 0) return;

        int posterIdx = ImageIndexOf("poster.jpg");
        if (posterIdx < 0) return; // 没有档案海报当末张 → 顺序不动

        ShareImage shotImg = pendingImages[shotIdx];
        pendingImages.RemoveAt(shotIdx);
        // The poster index is looked up again because removing the shot shifts later entries left.
        // For example, [v1, shot, v2, poster] becomes [v1, v2, poster], the poster is at 2, and
        // inserting there gives [v1, v2, shot, poster]. If the shot was already second-last, it
        // returns to the same index and nothing is logged.
        int insertAt = Mathf.Clamp(ImageIndexOf("poster.jpg"), 0, pendingImages.Count);
        pendingImages.Insert(insertAt, shotImg);
        if (shotIdx != insertAt)
            Debug.Log("[ArchiveShare] 图片顺序：结算页截图已固定为倒数第二张（共 " + pendingImages.Count + " 张）");
    }

    private int ImageIndexOf(string sourceName)
    {
        // This returns the first entry whose source name matches exactly, skipping nulls; -1 means
        // absent.
        for (int i = 0; i < pendingImages.Count; i++)
        {
            if (pendingImages[i] != null && pendingImages[i].bytesSourceName == sourceName)
                return i;
        }
        return -1;
    }

    private System.Collections.IEnumerator EnsurePendingImages()
    {
        // Existing images are reused only if they were captured for the archive that is open now.
        if (pendingImages.Count > 0)
        {
            // 图都是按「当时打开的哪辆飞机」抓的。窗口一直开着时，当前档案可能已换成另一辆
            // → 点发布时图已经不属于这辆飞机了，社区里就会出现「飞机配着别人的图」。
            string nowId = SafeArchiveId();
            // An empty recorded id never matches, so it always forces a fresh capture.
            if (!string.IsNullOrEmpty(lastCapturedArchiveId) && lastCapturedArchiveId == nowId)
                yield break;
            Debug.Log("[ArchiveShare] 待上传的图片属于其它作品（" + lastCapturedArchiveId + " ≠ " + nowId + "）→ 作废重抓，避免把上一架飞机的图传上去");
            pendingImages.Clear();
            imagesReady = false;
            RebuildThumbnails();
            SetThumbHint("正在重新准备图片…");
        }
        // This is reached both when the list was empty and after a stale list was cleared; capture
        // appends into pendingImages.
        yield return StartCoroutine(CaptureAllImages());
    }

    private bool ShouldCaptureWindTunnel()
    {
        // Returns false when the option is off, the provider is missing, the panel is inactive in
        // the hierarchy, or the provider throws.
        if (!includeWindTunnelShot) return false;
        try
        {
            GameObject panel = windTunnelPanelProvider != null ? windTunnelPanelProvider() : null;
            return panel != null && panel.activeInHierarchy;
        }
        catch
        {
            return false;
        }
    }

    // ======================== 缩略图 ========================

    private void RebuildThumbnails()
    {
        if (thumbRoot == null || buttonTemplateRef == null) return;
        // Preview textures are created anew on every rebuild, so the old objects and textures are
        // destroyed first to avoid piling up.
        for (int i = 0; i < thumbItems.Count; i++) if (thumbItems[i] != null) Destroy(thumbItems[i]);
        thumbItems.Clear();
        for (int i = 0; i < thumbTextures.Count; i++) if (thumbTextures[i] != null) Destroy(thumbTextures[i]);
        thumbTextures.Clear();

        int n = pendingImages.Count;
        // Each slot is 116 wide with a 10 gap, so slots are 126 apart and centred. For n=3, totalW
        // is 368 and the x positions are -126, 0 and 126.
        float totalW = n > 0 ? n * 116f + (n - 1) * 10f : 0f;

        for (int i = 0; i < n; i++)
        {
            float x = -totalW * 0.5f + 58f + i * 126f;

            GameObject holder = new GameObject("Thumb" + i.ToString(), typeof(RectTransform));
            holder.transform.SetParent(thumbRoot.transform, false);
            RectTransform hr = holder.GetComponent<RectTransform>();
            hr.anchorMin = hr.anchorMax = new Vector2(0.5f, 0.5f);
            hr.pivot = new Vector2(0.5f, 0.5f);
            hr.sizeDelta = new Vector2(116f, 132f);
            hr.anchoredPosition = new Vector2(x, 0f);
            thumbItems.Add(holder);

            CreateLabel(holder.transform, (i + 1).ToString(), new Vector2(0f, 54f), new Vector2(44f, 24f), 24, TextAnchor.MiddleCenter);

            GameObject imgGo = new GameObject("Img", typeof(RectTransform), typeof(RawImage));
            imgGo.transform.SetParent(holder.transform, false);
            RectTransform ir = imgGo.GetComponent<RectTransform>();
            ir.anchorMin = ir.anchorMax = new Vector2(0.5f, 0.5f);
            ir.pivot = new Vector2(0.5f, 0.5f);
            ir.sizeDelta = new Vector2(108f, 76f);
            ir.anchoredPosition = new Vector2(0f, 14f);
            RawImage raw = imgGo.GetComponent<RawImage>();
            raw.color = Color.white;
            // If decoding fails, the RawImage keeps its white colour with no texture.
            Texture2D tex = MakePreviewTexture(pendingImages[i]);
            if (tex != null)
            {
                thumbTextures.Add(tex);
                raw.texture = tex;
            }

            // The index is copied per iteration because a lambda would otherwise capture the
            // shared loop variable and see its final value.
            int idx = i;
            Button left = CreateButton(buttonTemplateRef, holder.transform, "◀", new Vector2(-40f, -38f), new Vector2(34f, 28f), false, 24);
            Button right = CreateButton(buttonTemplateRef, holder.transform, "▶", new Vector2(0f, -38f), new Vector2(34f, 28f), false, 24);
            Button del = CreateButton(buttonTemplateRef, holder.transform, "✕", new Vector2(40f, -38f), new Vector2(34f, 28f), true, 24);
            // Indexes refer to positions at build time; every move or delete rebuilds the strip,
            // so the handlers stay in sync with the list.
            if (left != null) left.onClick.AddListener(() => { MoveImage(idx, -1); });
            if (right != null) right.onClick.AddListener(() => { MoveImage(idx, 1); });
            if (del != null) del.onClick.AddListener(() => { DeleteImage(idx); });

            // The buttons are still created but hidden when editing is not allowed.
            if (!allowImageEdit)
            {
                if (left != null) left.gameObject.SetActive(false);
                if (right != null) right.gameObject.SetActive(false);
                if (del != null) del.gameObject.SetActive(false);
            }
        }
    }

    private void MoveImage(int idx, int dir)
    {
        // This swaps with the neighbour; a move past either end, such as MoveImage(0, -1), is
        // ignored.
        if (idx < 0 || idx >= pendingImages.Count) return;
        int target = idx + dir;
        if (target < 0 || target >= pendingImages.Count) return;
        ShareImage tmp = pendingImages[idx];
        pendingImages[idx] = pendingImages[target];
        pendingImages[target] = tmp;
        RebuildThumbnails();
        SetThumbHint(ThumbCountString());
    }

    private void DeleteImage(int idx)
    {
        if (idx < 0 || idx >= pendingImages.Count) return;
        // The last remaining image cannot be deleted, so an upload always has at least one image.
        if (pendingImages.Count <= 1)
        {
            SetStatus("至少保留 1 张图片");
            return;
        }
        pendingImages.RemoveAt(idx);
        RebuildThumbnails();
        SetThumbHint(ThumbCountString());
        SetStatus("");
    }

    private Texture2D MakePreviewTexture(ShareImage img)
    {
        if (img == null || img.bytes == null || img.bytes.Length == 0) return null;
        try
        {
            // The 2x2 size is only a placeholder; LoadImage replaces it with the decoded
            // dimensions.
            Texture2D tex = new Texture2D(2, 2, TextureFormat.RGB24, false);
            if (!tex.LoadImage(img.bytes))
            {
                Destroy(tex);
                return null;
            }
            // The longer side is scaled toward 108, matching the thumbnail width. A 1920x1080
            // image gives a scale of 108/1920 = 0.05625. The Max(1, …) prevents division by zero.
            float scale = 108f / Mathf.Max(1, Mathf.Max(tex.width, tex.height));
            Texture2D small = ScaleTexture(tex, scale);
            // Only the reduced copy is kept; the full-size decode is released straight away.
            Destroy(tex);
            return small;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// 同步「分享按钮可见性」：blocked = true 时隐藏社区与朋友圈分享按钮（reason 为空则用默认原因）。
    /// </summary>
    public void SetShareBlocked(bool blocked, string reason = null)
    {
        // Blocking with a null or empty reason uses a default message; unblocking clears the
        // reason, which alone decides visibility.
        shareBlockReason = blocked ? (string.IsNullOrEmpty(reason) ? "当前状态不支持分享" : reason) : null;
        bool visible = string.IsNullOrEmpty(shareBlockReason);
        if (shareButtonGo != null) shareButtonGo.SetActive(visible);
        if (momentsButtonGo != null) momentsButtonGo.SetActive(visible);
        if (!visible) Debug.Log("[ArchiveShare] 已隐藏分享按钮：" + shareBlockReason);
    }

    /// <summary>分享到朋友圈入口。微信没绑过 → 先绑定；绑过 → 直接生成二维码或打开分享面板。</summary>
    private void OnMomentsEntryClicked()
    {
        if (busy) return;
        // While blocked, the entry only shows the reason as a tip.
        if (!string.IsNullOrEmpty(shareBlockReason))
        {
            ShowTips(shareBlockReason + "，无法分享。");
            return;
        }
        bool bound = IsWechatBound();
        string apiBase = ResolveWechatBase();
        Debug.Log("[ArchiveShare] 朋友圈入口判定：已绑定=" + bound + " / openid长度=" + (SafeWechatOpenid() != null ? SafeWechatOpenid().Length : 0)
                  + " / 允许游戏内绑定=" + allowInGameWechatBind + " / 绑定接口基址=" + (string.IsNullOrEmpty(apiBase) ? "(空)" : apiBase)
                  + " → " + (!bound && allowInGameWechatBind && !string.IsNullOrEmpty(apiBase) ? "走绑定流程" : "直接分享"));
        // The bind flow needs an unbound account, in-game binding allowed and a resolvable base
        // URL; if any is missing, an unbound user goes straight to sharing.
        if (!bound && allowInGameWechatBind && !string.IsNullOrEmpty(apiBase))
        {
            // 绑定微信前先验证账号密码，防止他人代绑
            if (verifyPasswordBeforeWechatBind && wechatVerifyPanel != null)
            {
                ShowWechatVerifyPanel();
                return;
            }
            // 没开账号密码验证 / 没弹窗 → 直接走绑定
            OpenMomentsPanel(true);
            StartCoroutine(WechatBindRoutine());
            return;
        }
        // 已绑定：可跳过编辑面板直接出二维码，否则打开分享面板（朋友圈模式）
        if (momentsSkipEditPanel)
        {
            OpenMomentsPanel(false);
            StartCoroutine(MomentsRoutine());
        }
        else
        {
            OpenSharePanel(true);
        }
    }

    private void OpenMomentsPanel(bool bindMode)
    {
        if (momentsPanel == null) return;
        // The share panel is closed first so only one share surface shows, and the moments panel
        // is moved last so it draws on top.
        if (sharePanel != null) sharePanel.SetActive(false);
        HideArchiveForShareUI();
        SafeRefreshViews();
        momentsPanelOpen = true;
        // Auto-refresh and QR retry counters restart with each opening.
        momentsAutoRefreshCount = 0;
        wechatQrRetryCount = 0;
        wechatBindGen++; // 作废仍在跑的旧轮询
        ApplyMomentsPanelMode(bindMode);
        momentsPanel.SetActive(true);
        momentsPanel.transform.SetAsLastSibling();
    }

    private void ApplyMomentsPanelMode(bool bindMode)
    {
        momentsBindMode = bindMode;
        if (momentsTitleText != null) momentsTitleText.text = bindMode ? "绑定微信" : "分享到朋友圈";
        if (momentsRefreshButton != null) SetButtonText(momentsRefreshButton.gameObject, bindMode ? "重新获取二维码" : "刷新二维码");
        if (momentsHintTexts != null)
        {
            string[] lines = bindMode ? new string[]
            {
                "1. 打开手机微信 →「扫一扫」，扫描上方二维码",
                "2. 在手机上确认，即可把该微信绑定到当前账号",
                "3. 绑定成功后会自动继续分享到朋友圈"
            } : new string[]
            {
                "请用手机微信扫码，分享到朋友圈",
                "",
                ""
            };
            // Only as many lines as both arrays allow are written; extra text fields keep their
            // old text.
            for (int i = 0; i < momentsHintTexts.Length && i < lines.Length; i++)
            {
                if (momentsHintTexts[i] != null) momentsHintTexts[i].text = lines[i];
            }
        }
        // A zero deadline stops Update's countdown until a new QR sets one.
        momentsQrDeadline = 0f;
        momentsLastShownSecond = -1;
        if (momentsTimerText != null) momentsTimerText.text = "";
    }

    private void CloseMomentsPanel()
    {
        momentsPanelOpen = false;
        // Closing also bumps the generation, so a poll still running after close becomes outdated.
        wechatBindGen++;
        momentsBindMode = false;
        momentsQrDeadline = 0f;
        momentsLastShownSecond = -1;
        if (momentsPanel != null) momentsPanel.SetActive(false);
        if (momentsQrImage != null) momentsQrImage.texture = null;
        // The QR texture is destroyed on close; the RawImage is detached first so it never shows a
        // destroyed texture.
        if (momentsQrTexture != null) { Destroy(momentsQrTexture); momentsQrTexture = null; }
        if (momentsTimerText != null) momentsTimerText.text = "";
        RestoreArchiveAfterShareUI();
    }

    private void OnMomentsRefreshClicked()
    {
        if (busy) return;
        momentsAutoRefreshCount = 0; // 手动刷新：清零自动重刷计数
        wechatQrRetryCount = 0;      // 绑定微信：手动刷新也清零重试计数
        if (momentsBindMode)
        {
            StartCoroutine(WechatBindRoutine());
            return;
        }
        StartCoroutine(MomentsRoutine());
    }

    private void Update()
    {
        // Update does work only while the panel is open and a QR deadline is set.
        if (!momentsPanelOpen || momentsQrDeadline <= 0f) return;
        float remain = momentsQrDeadline - Time.realtimeSinceStartup;
        if (remain > 0f)
        {
            // Seconds are rounded up, so 0.2 s left shows as 1, and the text is rewritten only
            // when the whole second changes.
            int sec = Mathf.CeilToInt(remain);
            if (sec != momentsLastShownSecond)
            {
                momentsLastShownSecond = sec;
                if (momentsTimerText != null) momentsTimerText.text = "二维码有效期约 " + sec + " 秒";
            }
        }
        else
        {
            // Zeroing the deadline makes this expiry branch run once per QR.
            momentsQrDeadline = 0f;
            if (momentsTimerText != null) momentsTimerText.text = "二维码已过期";
            // Up to 5 automatic regenerations are allowed; opening the panel or a manual refresh
            // resets the count.
            if (autoRefreshQrOnExpiry && !busy && momentsAutoRefreshCount < 5)
            {
                momentsAutoRefreshCount++;
                SetMomentsStatus("二维码已过期，正在重新生成…（自动第 " + momentsAutoRefreshCount + " 次）");
                StartCoroutine(MomentsRoutine());
            }
            else
            {
                SetMomentsStatus("二维码已过期，请点「刷新二维码」重新生成");
            }
        }
    }

    private void SetMomentsStatus(string msg)
    {
        if (momentsStatusText != null) momentsStatusText.text = msg;
    }

    private void ShowMomentsQr(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            SetMomentsStatus("没拿到分享地址，请稍后重试");
            return;
        }
        Debug.Log("[ArchiveShare] 朋友圈二维码地址: " + url);
        Texture2D tex = MakeQrTexture(url, qrPixels);
        ShowMomentsQrTexture(tex);
        // Success is judged by momentsQrTexture after ShowMomentsQrTexture, not by the local tex.
        if (momentsQrTexture != null)
        {
            if (qrValidSeconds > 0)
            {
                // The countdown is at least 30 s; qrValidSeconds 10 gives 30, and 0 or less
                // disables the countdown.
                momentsQrDeadline = Time.realtimeSinceStartup + Mathf.Max(30, qrValidSeconds);
                momentsLastShownSecond = -1;
                if (momentsTimerText != null) momentsTimerText.text = "二维码有效期约 " + Mathf.Max(30, qrValidSeconds) + " 秒";
            }
            else
            {
                momentsQrDeadline = 0f;
                momentsLastShownSecond = -1;
                if (momentsTimerText != null) momentsTimerText.text = "";
            }
            SetMomentsStatus("请用手机微信扫码打开分享页");
        }
        else
        {
            momentsQrDeadline = 0f;
            if (momentsTimerText != null) momentsTimerText.text = "";
            SetMomentsStatus("二维码生成失败，请点「刷新二维码」重试");
        }
    }

    // ======================== 绑定微信前：账号密码验证弹窗 ========================

    /// <summary>弹出「验证账号密码」弹窗（仅在点击「绑定微信」前）。</summary>
    private void ShowWechatVerifyPanel()
    {
        if (wechatVerifyPanel == null) return;
        // Returning when already shown keeps any password the user has typed.
        if (wechatVerifyPanel.activeSelf) return; // 已弹出
        if (wechatVerifyUserName != null)
        {
            // The username is filled from the login state and locked, so only the signed-in
            // account can be verified.
            wechatVerifyUserName.text = SafeLoginUserName();
            wechatVerifyUserName.interactable = false;
        }
        if (wechatVerifyPassword != null) wechatVerifyPassword.text = "";
        SetWechatVerifyStatus("");
        wechatVerifyBusy = false;
        HideArchiveForShareUI();
        wechatVerifyPanel.SetActive(true);
        wechatVerifyPanel.transform.SetAsLastSibling();
        Debug.Log("[ArchiveShare] 弹出账号密码验证弹窗（绑定微信前），账号=" + SafeLoginUserName());
    }

    /// <summary>点「验证并绑定微信」：account/password 过后台验密 → 通过则进入绑定二维码流程。</summary>
    public void OnClickWechatVerifyConfirm()
    {
        // Guards against a second submit while a request is in flight.
        if (wechatVerifyBusy) return;
        string user = wechatVerifyUserName != null ? wechatVerifyUserName.text : "";
        string pwd = wechatVerifyPassword != null ? wechatVerifyPassword.text : "";
        if (string.IsNullOrEmpty(user)) { SetWechatVerifyStatus("账号为空，无法验证"); return; }
        if (string.IsNullOrEmpty(pwd)) { SetWechatVerifyStatus("请输入密码"); if (wechatVerifyPassword != null) wechatVerifyPassword.ActivateInputField(); return; }
        StartCoroutine(WechatVerifyRoutine(user, pwd));
    }

    /// <summary>取消：关弹窗（不清登录态）。</summary>
    public void OnClickWechatVerifyCancel()
    {
        // Cancel is ignored while verification is running.
        if (wechatVerifyBusy) return;
        if (wechatVerifyPassword != null) wechatVerifyPassword.text = "";
        if (wechatVerifyPanel != null) wechatVerifyPanel.SetActive(false);
        SetWechatVerifyStatus("");
        RestoreArchiveAfterShareUI();
        Debug.Log("[ArchiveShare] 已取消账号密码验证，未进入绑定微信流程");
    }

    private System.Collections.IEnumerator WechatVerifyRoutine(string userName, string password)
    {
        wechatVerifyBusy = true;
        SetWechatVerifyStatus("正在验证…");
        string apiBase = ResolveWechatBase();
        // Busy is cleared on every exit path so the user can retry.
        if (string.IsNullOrEmpty(apiBase)) { wechatVerifyBusy = false; SetWechatVerifyStatus("后端地址为空，无法验证"); yield break; }
        string respBody = null;
        string respErr = null;
        // The callback stores the result in locals, which are read once PostJson's coroutine
        // completes.
        yield return StartCoroutine(PostJson(apiBase + wechatVerifyPasswordPath,
            JsonConvert.SerializeObject(new WxVerifyPasswordRequest { username = userName, password = password }),
            (b, e) => { respBody = b; respErr = e; }));
        // Busy is cleared before the response is parsed, so any failure below still allows a
        // retry.
        wechatVerifyBusy = false;
        if (!string.IsNullOrEmpty(respErr)) { SetWechatVerifyStatus("验证失败：" + MsgBrief(respErr)); yield break; }
        WxVerifyPasswordResponse vr = SafeParse<WxVerifyPasswordResponse>(respBody);
        if (vr == null) { SetWechatVerifyStatus("验证失败：返回异常"); yield break; }
        // Only code 200 counts as success; otherwise the server message or a default is shown, and
        // the password is cleared and refocused.
        if (vr.code != 200)
        {
            SetWechatVerifyStatus(!string.IsNullOrEmpty(vr.msg) ? vr.msg : "账号或密码错误");
            if (wechatVerifyPassword != null) { wechatVerifyPassword.text = ""; wechatVerifyPassword.ActivateInputField(); }
            yield break;
        }
        // 验证通过 → 关弹窗 → 进入绑定二维码流程
        if (wechatVerifyPassword != null) wechatVerifyPassword.text = "";
        if (wechatVerifyPanel != null) wechatVerifyPanel.SetActive(false);
        SetWechatVerifyStatus("");
        Debug.Log("[ArchiveShare] 账号密码验证通过 → 进入微信绑定流程");
        // The archive popup stays hidden here because the moments panel takes over from the verify
        // panel.
        OpenMomentsPanel(true);
        StartCoroutine(WechatBindRoutine());
    }

    private string SafeLoginUserName()
    {
        try
        {
            NetworkManager nm = NetworkManager.Instance;
            if (nm != null)
            {
                // The login user's name is preferred, with username as the fallback; both are
                // trimmed. An empty result makes the confirm button refuse to verify.
                if (nm.loginuser != null && !string.IsNullOrEmpty(nm.loginuser.userName)) return nm.loginuser.userName.Trim();
                if (!string.IsNullOrEmpty(nm.username)) return nm.username.Trim();
            }
        }
        catch { }
        return "";
    }

    private void SetWechatVerifyStatus(string s)
    {
        // Null is shown as empty text.
        if (wechatVerifyStatusText != null) wechatVerifyStatusText.text = s ?? "";
    }

    private string ResolveWechatBase()
    {
        // A configured base URL wins over the Adress.Editor_IpAddress fallback. Trailing slashes
        // are trimmed before paths are appended, and an empty result makes callers skip binding or
        // report a missing backend.
        if (!string.IsNullOrEmpty(wechatApiBaseUrl)) return wechatApiBaseUrl.TrimEnd('/');
        try
        {
            string a = Adress.Editor_IpAddress;
            if (!string.IsNullOrEmpty(a)) return a.TrimEnd('/');
        }
        catch { }
        return "";
    }
}
