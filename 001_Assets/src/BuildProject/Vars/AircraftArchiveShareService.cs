/*
 * Captures share screenshots and appends each one as JPEG bytes to a caller-supplied list of
 * ShareImage. One coroutine captures the wind-tunnel settlement page and another captures the
 * archive poster. Both record which share panels, buttons and popups are active, hide the ones
 * that must not appear, and capture the screen. The capture is done by an offscreen multi-camera
 * render, a screen capture cropped to a panel rectangle, a whole-screen capture, or a uiCamera
 * render into a RenderTexture. Cropping helpers map a panel's RectTransform to texture pixels and
 * shrink the result to imageMaxEdge. Every path logs failures and restores RenderTexture.active,
 * the camera target and UI visibility in finally.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

public partial class AircraftArchiveShareService:MonoBehaviour
{
/// <summary>
/// Adds at most one image, "testshot.jpg", to result. The offscreen path is tried first, and the
/// frame-waiting screen path runs only when that path leaves tex null.
/// </summary>
private IEnumerator CaptureWindTunnelShot(List<ShareImage> result)
{
    // The log reason is picked in this order: switch off, no uiCamera, no panel provider, and
    // otherwise the settlement panel not being visible.
    if (!ShouldCaptureWindTunnel() || uiCamera == null)
    {
        string why = !includeWindTunnelShot ? "开关 includeWindTunnelShot 关闭" :
                     (uiCamera == null ? "uiCamera 未设置" :
                     (windTunnelPanelProvider == null ? "未接线结算面板 provider" : "分享时结算面板不可见（不是在结算页分享的？）"));
        Debug.Log($"[ArchiveShare] 试飞结算页截图：跳过（{why}）");
        yield break;
    }

    // Remember whatever panel the user currently has open (family / moments) and always
    // hide the share panel for this shot only; restore in finally.
    bool panelWasActive    = sharePanel    != null && sharePanel.activeSelf;
    bool momentsWasActive  = momentsPanel  != null && momentsPanel.activeSelf;
    bool tipsWasActive     = tipsPanel     != null && tipsPanel.activeSelf;
    bool btnWasActive      = shareButtonGo != null && shareButtonGo.activeSelf;
    bool mBtnWasActive     = momentsButtonGo != null && momentsButtonGo.activeSelf;
    // The archive popup (if the user opened it from the share panel) must not be in this
    // shot either — hide it, remember, restore in finally.
    bool archiveWasActive  = archivePopupGo != null && archivePopupGo.activeSelf;

    // 隐藏结算页"再来一次 / 暂不分享"等交互按钮（只用于本次截图，finally 还原）。
    List<GameObject> hiddenButtons = HideSettlementButtons();

    // tex stays null until some capture succeeds, and each later fallback is gated on that null.
    Texture2D tex = null;
    if (windTunnelShotUseOffscreenRender)
    {
        // 离屏取图：临时隐藏分享 UI，渲染完立即还原，屏幕上的画面不受影响。
        ShotUIState uiState = SnapshotShotUI();
        HideShotUI();
        try
        {
            // Forces canvas layout to rebuild, so the panel corners read for cropping reflect the
            // current frame.
            Canvas.ForceUpdateCanvases();
            GameObject panel = windTunnelPanelProvider != null ? windTunnelPanelProvider() : null;
            if (windTunnelShotCropToPanel && panel != null)
            {
                tex = CaptureOffscreenCroppedToPanel(panel);
            }
            if (tex == null)
            {
                Debug.LogWarning("[ArchiveShare] 离屏取图未成功 → 改用传统整屏截图（该次会有一次短暂闪烁）");
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning($"[ArchiveShare] 离屏取图异常 → 改用传统整屏截图: {e.Message}");
            tex = null;
        }
        // Runs after the try/catch, so the on-screen UI is put back whether or not the offscreen
        // render threw, before any fallback hides it again.
        RestoreShotUI(uiState);
    }

    // 传统截图：先隐藏分享 UI，等一帧让画面干净，再截图。
    if (tex == null)
    {
        // Only the fallback hides UI across frames; waiting one frame and then for end of frame
        // lets the hidden state reach the rendered frame before it is read.
        HideShotUI();
        yield return null;
        yield return new WaitForEndOfFrame();
    }

    // The active RenderTexture and the camera's own target are saved so finally can put both back
    // even if rendering throws.
    RenderTexture originalRT = RenderTexture.active;
    RenderTexture prevTarget = uiCamera.targetTexture;
    RenderTexture tempRT     = null;
    try
    {
        if (tex == null)
        {
            if (useWholeScreenCapture)
            {
                GameObject panel = windTunnelPanelProvider != null ? windTunnelPanelProvider() : null;
                if (windTunnelShotCropToPanel && panel != null)
                {
                    tex = CaptureScreenCroppedToPanel(panel);
                }
                if (tex == null)
                {
                    tex = CaptureWholeScreenFitted();
                }
            }
            else
            {
                // The size is floored at 320x240 and the long edge is capped. For example, a
                // 2400x1080 screen with imageMaxEdge 1280 gives s = 1280/2400 ≈ 0.533, so w = 1280
                // and h = 576.
                int w = Mathf.Max(320, Screen.width);
                int h = Mathf.Max(240, Screen.height);
                int maxEdge = Mathf.Max(320, imageMaxEdge);
                int longEdge = Mathf.Max(w, h);
                if (longEdge > maxEdge)
                {
                    float s = (float)maxEdge / longEdge;
                    w = Mathf.Max(1, Mathf.RoundToInt(w * s));
                    h = Mathf.Max(1, Mathf.RoundToInt(h * s));
                }

                // Has a 24-bit depth buffer and 4x MSAA, and only uiCamera draws into it, so this
                // image contains what that one camera sees.
                tempRT = new RenderTexture(w, h, 24);
                tempRT.antiAliasing = 4;
                tempRT.Create();
                uiCamera.targetTexture = tempRT;
                uiCamera.Render();
                // The camera target is restored right after the single Render call, so the screen
                // keeps drawing normally.
                uiCamera.targetTexture = prevTarget;

                RenderTexture.active = tempRT;
                tex = new Texture2D(w, h, TextureFormat.RGB24, false);
                // ReadPixels copies from RenderTexture.active, which is why tempRT is made active
                // just before this call and the original is restored after it.
                tex.ReadPixels(new Rect(0, 0, w, h), 0, 0);
                tex.Apply();
                RenderTexture.active = originalRT;
            }
        }

        if (tex == null)
        {
            Debug.LogWarning("[ArchiveShare] 试飞结算页截图失败（拿到空图，跳过这张）");
            yield break;
        }

        // The byte budget is given in bytes. For example, imageMaxKB 300 passes 307200, together
        // with jpgQuality.
        byte[] bytes = EncodeToBudget(tex, imageMaxKB * 1024, jpgQuality);
        result.Add(new ShareImage { bytes = bytes, ext = "jpg", bytesSourceName = "testshot.jpg" });
        Debug.Log($"[ArchiveShare] 试飞结算页截图已捕获: {tex.width}x{tex.height} / {bytes.Length/1024f:0} KB{(useWholeScreenCapture ? "（整屏）" : "（uiCamera）")}{(windTunnelShotUseOffscreenRender ? " · 离屏" : "")}");
    }
    catch (Exception e)
    {
        Debug.LogWarning($"[ArchiveShare] 试飞结算页截图失败（跳过）: {e.Message}");
    }
    finally
    {
        RenderTexture.active       = originalRT;
        if (uiCamera != null) uiCamera.targetTexture = prevTarget;
        // The texture is no longer needed once it has been encoded to bytes, so it is destroyed on
        // success and on failure alike.
        if (tex != null) Object.Destroy(tex);
        if (tempRT != null)
        {
            tempRT.Release();
            Object.Destroy(tempRT);
        }
        // Each object is reactivated only if it was active before the shot, so panels the user had
        // closed stay closed.
        if (archivePopupGo != null && archiveWasActive)   archivePopupGo.SetActive(true);
        if (sharePanel    != null && panelWasActive)      sharePanel.SetActive(true);
        if (momentsPanel  != null && momentsWasActive)    momentsPanel.SetActive(true);
        if (tipsPanel     != null && tipsWasActive)       tipsPanel.SetActive(true);
        if (shareButtonGo != null && btnWasActive)        shareButtonGo.SetActive(true);
        if (momentsButtonGo != null && mBtnWasActive)     momentsButtonGo.SetActive(true);
        // 恢复结算页按钮
        RestoreHiddenObjects(hiddenButtons);
    }
}

/// <summary>分享截图前，记录分享相关弹窗/按钮当前是否可见，以便截完恢复。</summary>
private ShotUIState SnapshotShotUI()
{
    // Captures the same six active flags that HideShotUI turns off, so RestoreShotUI can reverse
    // exactly that set.
    return new ShotUIState
    {
        share      = sharePanel    != null && sharePanel.activeSelf,
        moments    = momentsPanel  != null && momentsPanel.activeSelf,
        tips       = tipsPanel     != null && tipsPanel.activeSelf,
        shareBtn   = shareButtonGo != null && shareButtonGo.activeSelf,
        momentsBtn = momentsButtonGo != null && momentsButtonGo.activeSelf,
        archive    = archivePopupGo != null && archivePopupGo.activeSelf
    };
}

/// <summary>本次截图不该出现的 UI 统统关掉（离屏取图与传统截图共用）。</summary>
private void HideShotUI()
{
    // Each field is null-checked, so any unassigned reference is simply skipped.
    if (sharePanel    != null) sharePanel.SetActive(false);
    if (momentsPanel  != null) momentsPanel.SetActive(false);
    if (tipsPanel     != null) tipsPanel.SetActive(false);
    if (shareButtonGo != null) shareButtonGo.SetActive(false);
    if (momentsButtonGo != null) momentsButtonGo.SetActive(false);
    if (archivePopupGo != null) archivePopupGo.SetActive(false);
}

/// <summary>截图结束恢复 UI（只恢复"截图前可见的"那部分）。</summary>
private void RestoreShotUI(ShotUIState st)
{
    // A null state restores nothing. Otherwise only the objects recorded as active are turned back
    // on, and the archive popup comes first.
    if (st == null) return;
    if (archivePopupGo != null && st.archive)   archivePopupGo.SetActive(true);
    if (sharePanel    != null && st.share)      sharePanel.SetActive(true);
    if (momentsPanel  != null && st.moments)    momentsPanel.SetActive(true);
    if (tipsPanel     != null && st.tips)       tipsPanel.SetActive(true);
    if (shareButtonGo != null && st.shareBtn)   shareButtonGo.SetActive(true);
    if (momentsButtonGo != null && st.momentsBtn) momentsButtonGo.SetActive(true);
}

/// <summary>
/// 离屏截图：
/// ①枚举场景里所有没有输出纹理的相机；②建一张全屏 RenderTexture，让每台相机按 depth 顺序渲染到它上面；
/// ③从 RenderTexture 读回整图，再裁到面板矩形并缩放。屏幕上的画面不受影响。
/// 失败返回 null，由调用方退回传统截图路线。
/// </summary>
private Texture2D CaptureOffscreenCroppedToPanel(GameObject panel)
{
    // The capture size matches the screen, floored at 320x240, so panel coordinates can be mapped
    // to it one-to-one in the later crop.
    if (panel == null) return null;

    int w = Mathf.Max(320, Screen.width);
    int h = Mathf.Max(240, Screen.height);

    // 枚举可用相机：只取没设输出纹理的，按 depth 从小到大（后画的在上面）。
    List<Camera> cams = new List<Camera>();
    try
    {
        // Cameras that already render into a texture are skipped. Restoring every listed camera's
        // targetTexture to null therefore returns it to the state it had before.
        foreach (Camera c in Camera.allCameras)
        {
            if (c == null) continue;
            if (c.targetTexture != null) continue;   // 已经在渲染到纹理上的不参与
            cams.Add(c);
        }
        // Sorting by ascending depth makes higher-depth cameras render later and so draw over the
        // lower ones, as they would on screen.
        cams.Sort(delegate (Camera a, Camera b) { return a.depth.CompareTo(b.depth); });
    }
    catch (Exception e)
    {
        Debug.LogWarning($"[ArchiveShare] 离屏截图：枚举相机失败: {e.Message}");
        return null;
    }
    // Returning null here sends the caller to the screen-capture fallback.
    if (cams.Count == 0)
    {
        Debug.LogWarning("[ArchiveShare] 离屏截图：场景里没有可用相机");
        return null;
    }

    RenderTexture originalRT = RenderTexture.active;
    RenderTexture offRT      = null;
    Texture2D full           = null;
    try
    {
        offRT = new RenderTexture(w, h, 24);
        offRT.antiAliasing = 4;
        offRT.Create();

        RenderTexture.active = offRT;
        // The target is cleared once to black before any camera draws, so areas no camera clears
        // start as black instead of undefined memory.
        GL.Clear(true, true, Color.black);       // 一开始先清掉
        RenderTexture.active = originalRT;

        foreach (Camera c in cams)
        {
            if (c == null) continue;
            // Each camera is pointed at offRT for one Render only. The finally below clears its
            // target even if Render throws, so no camera is left rendering offscreen.
            c.targetTexture = offRT;
            try
            {
                c.Render();
            }
            finally
            {
                c.targetTexture = null;
            }
        }

        // 从 offRT 读回来
        RenderTexture.active = offRT;
        full = new Texture2D(w, h, TextureFormat.RGB24, false);
        // The full composite is read back at screen size; cropping and scaling happen afterwards,
        // in CropScreenToPanelAndScale.
        full.ReadPixels(new Rect(0, 0, w, h), 0, 0);
        full.Apply();
        RenderTexture.active = originalRT;
        Debug.Log($"[ArchiveShare] 离屏截图: {w}x{h}（{cams.Count} 台相机）");
    }
    catch (Exception e)
    {
        Debug.LogWarning($"[ArchiveShare] 离屏截图失败: {e.Message}");
    }
    finally
    {
        // offRT is released and destroyed on every exit, and RenderTexture.active is put back
        // before that happens.
        RenderTexture.active = originalRT;
        if (offRT != null)
        {
            offRT.Release();
            Object.Destroy(offRT);
        }
    }
    // A failed read leaves full null, and that null is passed back to the caller as failure.
    if (full == null) return null;

    // The crop is a new texture, so the full-size intermediate can be destroyed right away.
    Texture2D crop = CropScreenToPanelAndScale(full, panel);
    Object.Destroy(full);
    return crop;
}

/// <summary>
/// 把一张整屏图裁到面板像素矩形，再缩到配置的最大边长；裁剪失败返回 null。
/// </summary>
private Texture2D CropScreenToPanelAndScale(Texture2D full, GameObject panel)
{
    if (full == null) return null;
    Texture2D crop = null;
    try
    {
        // The panel rectangle comes back in this texture's pixel space, with the origin at the
        // bottom left.
        Rect panelRect = GetPanelPixelRect(panel, full.width, full.height);
        // The origin is clamped into the texture. For example, on a 1920x1080 image a panel at x =
        // -10 gives cx = 0.
        int cx = Mathf.Clamp(Mathf.RoundToInt(panelRect.x), 0, Mathf.Max(0, full.width  - 1));
        int cy = Mathf.Clamp(Mathf.RoundToInt(panelRect.y), 0, Mathf.Max(0, full.height - 1));
        // Width and height are clamped to at least 1 and to what fits past the origin. For
        // example, cx = 1800 with a panel width of 400 gives cw = 120.
        int cw = Mathf.Clamp(Mathf.RoundToInt(panelRect.width),  1, full.width  - cx);
        int ch = Mathf.Clamp(Mathf.RoundToInt(panelRect.height), 1, full.height - cy);
        // GetPixels needs a readable texture. The region is copied into a new RGB24 texture of
        // exactly cw by ch.
        Color[] px = full.GetPixels(cx, cy, cw, ch);
        crop = new Texture2D(cw, ch, TextureFormat.RGB24, false);
        crop.SetPixels(px);
        crop.Apply();
        Debug.Log($"[ArchiveShare] 截图裁剪: 整屏 {full.width}x{full.height} → 面板 {cw}x{ch}（x={cx}, y={cy}）");
    }
    catch (Exception e)
    {
        Debug.LogWarning($"[ArchiveShare] 截图裁剪失败（改用整屏）: {e.Message}");
    }
    if (crop == null) return null;
    // The long edge is capped at imageMaxEdge with a floor of 320. For example, a 1600x900 crop
    // with imageMaxEdge 1280 is scaled by 0.8 to about 1280x720.
    int maxEdgeC = Mathf.Max(320, imageMaxEdge);
    if (Mathf.Max(crop.width, crop.height) > maxEdgeC)
    {
        Texture2D scaled = null;
        // If scaling fails or returns null, the unscaled crop is returned instead of nothing.
        try { scaled = ScaleTexture(crop, (float)maxEdgeC / Mathf.Max(crop.width, crop.height)); }
        catch (Exception e) { Debug.LogWarning($"[ArchiveShare] 裁剪图缩放失败（用原图）: {e.Message}"); }
        if (scaled != null)
        {
            Object.Destroy(crop);
            crop = scaled;
        }
    }
    return crop;
}

/// <summary>
/// 传统截图路线（离屏路线失败时的退路）：先抓整屏，再裁到面板矩形。
/// </summary>
private Texture2D CaptureScreenCroppedToPanel(GameObject panel)
{
    Texture2D full = null;
    try
    {
        // ScreenCapture reads the current frame, which is why callers reach this only after
        // waiting for end of frame.
        full = ScreenCapture.CaptureScreenshotAsTexture();
    }
    catch (Exception e)
    {
        Debug.LogWarning($"[ArchiveShare] 整屏截图失败: {e.Message}");
    }
    if (full == null) return null;

    Texture2D result2 = CropScreenToPanelAndScale(full, panel);
    Object.Destroy(full);
    return result2;
}

/// <summary>把内容面板矩形转换成"截图像素"坐标（原点在左下，和 ReadPixels/GetPixels 一致）。</summary>
private Rect GetPanelPixelRect(GameObject panel, int texW, int texH)
{
    // When the object has no RectTransform, the whole texture is used as the crop rectangle.
    RectTransform rt = panel != null ? panel.transform as RectTransform : null;
    if (rt == null)
    {
        return new Rect(0f, 0f, texW, texH);
    }
    Camera cam = null;
    // Overlay canvases need a null camera for WorldToScreenPoint; camera-space and world-space
    // canvases use their worldCamera.
    Canvas c = panel.GetComponentInParent<Canvas>();
    if (c != null && c.renderMode != RenderMode.ScreenSpaceOverlay)
    {
        cam = c.worldCamera;
    }
    Vector3[] corners = new Vector3[4];   // 0左下 1左上 2右上 3右下（世界坐标）
    rt.GetWorldCorners(corners);
    Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
    Vector2 max = new Vector2(float.MinValue, float.MinValue);
    for (int i = 0; i < 4; i++)
    {
        // A min/max over all four projected corners gives an axis-aligned screen rectangle, even
        // when the panel is rotated or mirrored.
        Vector2 p = RectTransformUtility.WorldToScreenPoint(cam, corners[i]);
        min = Vector2.Min(min, p);
        max = Vector2.Max(max, p);
    }
    // 屏幕坐标 → 纹理像素坐标（纹理左下原点）
    float sx = (float)texW / Mathf.Max(1, Screen.width);
    // Screen pixels are scaled to texture pixels. For example, a 960x540 texture taken from a
    // 1920x1080 screen gives sx = sy = 0.5.
    float sy = (float)texH / Mathf.Max(1, Screen.height);
    return new Rect(min.x * sx, min.y * sy, (max.x - min.x) * sx, (max.y - min.y) * sy);
}

/// <summary>
/// 抓一张完整的当前画面（整屏截图），缩到配置的最大边长。
/// </summary>
private Texture2D CaptureWholeScreenFitted()
{
    Texture2D full = null;
    try
    {
        // Unlike the cropped variant, a capture exception returns null at once.
        full = ScreenCapture.CaptureScreenshotAsTexture();
    }
    catch (Exception e)
    {
        Debug.LogWarning($"[ArchiveShare] 整屏截图失败: {e.Message}");
        return null;
    }
    if (full == null) return null;

    // This uses the same cap rule as the crop path: the long edge is limited to max(320,
    // imageMaxEdge), and on a scaling failure the full-size capture is kept.
    int maxEdge = Mathf.Max(320, imageMaxEdge);
    int longEdge = Mathf.Max(full.width, full.height);
    if (longEdge > maxEdge)
    {
        Texture2D scaled = null;
        try { scaled = ScaleTexture(full, (float)maxEdge / longEdge); }
        catch (Exception e)
        {
            Debug.LogWarning($"[ArchiveShare] 截图缩放失败（用原图）: {e.Message}");
        }
        if (scaled != null)
        {
            Object.Destroy(full);
            full = scaled;
        }
    }
    return full;
}

/// <summary>
/// 结算页截图前：隐藏结算窗里的交互按钮（"再来一次""暂不分享"等）。
/// 做法：找 windTunnelPanelProvider 返回的结算窗下的所有可见 Button 并暂时 SetActive(false)；
///       宽度超过 1200 或高度超过 700 的按钮不藏，避免把整块界面藏掉。
/// 返回被隐藏的按钮列表，供 finally 恢复。
/// </summary>
private List<GameObject> HideSettlementButtons()
{
    var hidden = new List<GameObject>();
    // When the switch is off, an empty list is returned, so the restore in the caller does
    // nothing.
    if (!hideButtonsInWindTunnelShot) return hidden;
    try
    {
        GameObject panel = windTunnelPanelProvider != null ? windTunnelPanelProvider() : null;
        if (panel == null) return hidden;
        // Inactive children are included in the search but skipped by the activeSelf check below.
        // Buttons that were already hidden are therefore never reactivated later.
        Button[] buttons = panel.GetComponentsInChildren<Button>(true);
        foreach (var b in buttons)
        {
            if (b == null || !b.gameObject.activeSelf) continue;

            // 跳过尺寸很大的按钮（可能覆盖整块界面）。
            RectTransform brt = b.transform as RectTransform;
            if (brt != null)
            {
                // Limits are in the button's own rect units: wider than 1200 or taller than 700 is
                // treated as a large area and left visible.
                if (Mathf.Abs(brt.rect.width)  > 1200f) continue;
                if (Mathf.Abs(brt.rect.height) > 700f)  continue;
            }

            // Each hidden object is recorded so that RestoreHiddenObjects reactivates exactly
            // these and nothing else.
            b.gameObject.SetActive(false);
            hidden.Add(b.gameObject);
        }
        if (hidden.Count > 0)
        {
            Debug.Log($"[ArchiveShare] 结算页截图：已临时隐藏 {hidden.Count} 个交互按钮");
        }
    }
    catch (Exception e)
    {
        Debug.LogWarning($"[ArchiveShare] 隐藏结算页按钮失败（不影响截图）: {e.Message}");
    }
    return hidden;
}

/// <summary>截图完后恢复之前被 HideSettlementButtons 隐藏的对象。</summary>
private void RestoreHiddenObjects(List<GameObject> hidden)
{
    // A null list or destroyed entries are skipped, so restoring after the panel has been torn
    // down does not throw.
    if (hidden == null) return;
    for (int i = 0; i < hidden.Count; i++)
    {
        if (hidden[i] != null) hidden[i].SetActive(true);
    }
}

/// <summary>
/// 捕获档案整图：档案卡片离屏渲染、整屏截图（裁到档案弹窗）或 uiCamera 渲染三选一。
/// 失败时不往结果里添加图片。
/// </summary>
private IEnumerator CaptureArchivePoster(List<ShareImage> result)
{
    // Adds at most one image, "poster.jpg", to result. Before capturing, the views and archive
    // data are refreshed, so the card shows current values.
    if (!includeArchivePoster || uiCamera == null) yield break;

    // 先刷新一次视图和档案数据，再截（让截到的卡片是「当前最新」的）。
    SafeRefreshViews();
    try { fieldsProvider?.Invoke(); } catch (Exception e) { Debug.LogWarning($"[ArchiveShare] 刷新档案数据失败: {e.Message}"); }

    // 档案卡片 Canvas 若是关闭的，临时打开，结束后还原。
    bool cardWasActive = true;
    // cardWasActive starts as true, so when there is no card canvas the finally step never
    // deactivates anything.
    if (archiveCardCanvas != null)
    {
        cardWasActive = archiveCardCanvas.activeSelf;
        if (!cardWasActive) archiveCardCanvas.SetActive(true);
    }

    bool panelWasActive   = sharePanel   != null && sharePanel.activeSelf;
    bool momentsWasActive = momentsPanel != null && momentsPanel.activeSelf;
    bool tipsWasActive    = tipsPanel    != null && tipsPanel.activeSelf;
    bool btnWasActive     = shareButtonGo != null && shareButtonGo.activeSelf;
    bool mBtnWasActive    = momentsButtonGo != null && momentsButtonGo.activeSelf;

    // Records whether this coroutine itself activated the archive popup, so finally closes only a
    // popup it opened.
    bool opened = false;
    // 离屏卡片渲染时根本不碰弹窗；走全屏截取路线才需要临时藏弹窗
    if (!(archivePosterUseCardRender && uiCamera != null))
    {
        if (sharePanel   != null) sharePanel.SetActive(false);
        if (momentsPanel != null) momentsPanel.SetActive(false);
        if (tipsPanel    != null) tipsPanel.SetActive(false);
        if (shareButtonGo   != null) shareButtonGo.SetActive(false);
        if (momentsButtonGo != null) momentsButtonGo.SetActive(false);
        // 档案弹窗若被分享 UI 藏起来了，要在这一帧前打开，整屏截图里才有它；finally 里再关回去。
        if (archiveHiddenByShareUI && archivePopupGo != null && !archivePopupGo.activeSelf) { archivePopupGo.SetActive(true); opened = true; }
    }
    yield return null;                       // 等一帧，让隐藏生效
    yield return new WaitForEndOfFrame();    // 再等到帧末，确保主帧缓冲已画完

    RenderTexture originalRT = RenderTexture.active;
    // Saved before any branch runs, so finally can restore uiCamera's own target and the active
    // RenderTexture.
    RenderTexture prevTarget = uiCamera.targetTexture;
    Texture2D    full         = null;
    RenderTexture tempRT     = null;

    try
    {
        // 1) 档案弹窗若被分享 UI 藏起来了，临时打开，finally 里再关回去。
        if (archiveHiddenByShareUI && archivePopupGo != null && !archivePopupGo.activeSelf)
        {
            // The popup can be opened here even on the card-render path, where the pre-wait block
            // was skipped.
            archivePopupGo.SetActive(true);
            opened = true;
        }

        // Card rendering is preferred. A null result falls through to a whole-screen capture,
        // after the share UI has been hidden for it.
        if (archivePosterUseCardRender)
        {
            // 2a) 离屏渲染一张独立的"档案卡片"图。
            full = RenderArchiveCard();
            if (full == null)
            {
                Debug.LogWarning("[ArchiveShare] 档案卡片渲染为空，退回整屏截图（排查：RenderCanvas / UICamera 状态）");
                // 退路也要隐藏分享UI
                if (sharePanel   != null) sharePanel.SetActive(false);
                if (momentsPanel != null) momentsPanel.SetActive(false);
                if (tipsPanel    != null) tipsPanel.SetActive(false);
                if (shareButtonGo   != null) shareButtonGo.SetActive(false);
                if (momentsButtonGo != null) momentsButtonGo.SetActive(false);
                full = CaptureWholeScreenFitted();
            }
        }
        else if (useWholeScreenCapture)
        {
            // 2b) 整屏截图：
            //    - 弹窗开着 → 截整屏再裁到弹窗矩形
            //    - 弹窗没开 → 截整屏
            full = null;
            // activeInHierarchy is used rather than activeSelf, so a popup under an inactive
            // parent counts as not visible and is not used for cropping.
            bool picksActive = archivePopupGo != null && archivePopupGo.activeInHierarchy;
            if (picksActive)
            {
                // A failed crop leaves full null and drops to the whole-screen capture below; the
                // warning is logged only when the popup was not visible.
                full = CaptureScreenCroppedToPanel(archivePopupGo);
            }
            if (full == null)
            {
                if (!picksActive)
                {
                    Debug.LogWarning("[ArchiveShare] 档案弹窗不可见，档案整图退回整屏截图");
                }
                full = CaptureWholeScreenFitted();
            }
        }
        else
        {
            // 2c) 渲染到一个与屏幕同宽高比的视窗
            int w = Mathf.Max(320, Screen.width);
            // Same sizing as the settlement uiCamera path. For example, a 1920x1080 screen with
            // imageMaxEdge 1280 renders at 1280x720.
            int h = Mathf.Max(240, Screen.height);
            int maxEdge = Mathf.Max(320, imageMaxEdge);
            int longEdge = Mathf.Max(w, h);
            if (longEdge > maxEdge)
            {
                float s = (float)maxEdge / longEdge;
                w = Mathf.Max(1, Mathf.RoundToInt(w * s));
                h = Mathf.Max(1, Mathf.RoundToInt(h * s));
            }

            tempRT = new RenderTexture(w, h, 24);
            tempRT.antiAliasing = 4;
            tempRT.Create();
            uiCamera.targetTexture = tempRT;
            uiCamera.Render();
            uiCamera.targetTexture = prevTarget;
            RenderTexture.active = tempRT;

            full = new Texture2D(w, h, TextureFormat.RGB24, false);
            full.ReadPixels(new Rect(0, 0, w, h), 0, 0);
            full.Apply();
            RenderTexture.active = originalRT;
        }

        // Leaving through yield break still runs finally, so the UI and camera state are restored
        // on this path too.
        if (full == null)
        {
            Debug.LogWarning("[ArchiveShare] 档案整图捕获失败（拿到空图，跳过整图）");
            yield break;
        }

        // The image is encoded under the same byte budget and quality as the settlement shot, and
        // the texture is destroyed in finally after encoding.
        byte[] bytes = EncodeToBudget(full, imageMaxKB * 1024, jpgQuality);
        result.Add(new ShareImage { bytes = bytes, ext = "jpg", bytesSourceName = "poster.jpg" });
        string arr = archivePosterUseCardRender ? "（档案卡片图）" : (useWholeScreenCapture ? "（整屏/裁到档案弹窗）" : "（uiCamera）");
        Debug.Log($"[ArchiveShare] 档案整图已捕获: {full.width}x{full.height} / {bytes.Length/1024f:0} KB{arr}");
    }
    catch (Exception e)
    {
        Debug.LogWarning($"[ArchiveShare] 档案整图捕获失败（跳过整图，仅传视角图）: {e.Message}");
    }
    finally
    {
        // ---- 收尾：恢复相机、弹窗与卡片 Canvas 的原状态 ----
        RenderTexture.active = originalRT;
        // uiCamera may have been destroyed while the coroutine waited, so it is null-checked
        // before its target is restored.
        if (uiCamera != null) uiCamera.targetTexture = prevTarget;
        if (full != null) Object.Destroy(full);
        // Share panels and buttons are reactivated only if they were active at the start,
        // whichever capture branch ran.
        if (sharePanel    != null && panelWasActive)   sharePanel.SetActive(true);
        if (momentsPanel  != null && momentsWasActive) momentsPanel.SetActive(true);
        if (tipsPanel     != null && tipsWasActive)    tipsPanel.SetActive(true);
        if (shareButtonGo   != null && btnWasActive)   shareButtonGo.SetActive(true);
        if (momentsButtonGo != null && mBtnWasActive)  momentsButtonGo.SetActive(true);
        // 临时打开的卡片 Canvas 还原
        if (archiveCardCanvas != null && !cardWasActive) archiveCardCanvas.SetActive(false);
        // 临时打开的弹窗关回去
        if (opened && archivePopupGo != null) archivePopupGo.SetActive(false);
        if (tempRT != null)
        {
            tempRT.Release();
            Object.Destroy(tempRT);
        }
    }
}
}
