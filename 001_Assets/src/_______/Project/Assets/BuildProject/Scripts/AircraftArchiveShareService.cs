/*
 * Builds and wires the archive-sharing UI. Panels, labels, buttons and inputs are either created
 * in code from template controls or taken from scene objects by the Bind methods, and both paths
 * write the same fields, so later code does not care which path ran. Code-built panels are
 * siblings of the popup and are raised with SetAsLastSibling. ResolveMomentsUrl picks the URL that
 * MakeQrTexture draws, and button backgrounds are rounded sprites drawn in code and cached by size
 * in a static dictionary. OpenSharePanel closes the scan page, hides the archive, sets the mode
 * and title, disables publishing and starts image preparation; dismissing a tip calls
 * RestoreArchiveAfterShareUI.
 */
using System;
using System.IO;
using System.Collections.Generic;
using LitJson;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;

/// <summary>
/// 「发布飞机档案」分享面板服务（桌面事故停机坪）。
/// </summary>
public partial class AircraftArchiveShareService : MonoBehaviour
{
    /// <summary>构建「分享到朋友圈」专用面板（显示分享二维码）。</summary>
    private void CreateMomentsPanel(Button buttonTemplate, GameObject popup)
    {
        // The panel is parented to the popup's parent, not the popup, so it is a sibling;
        // SetAsLastSibling then draws it over the popup and every earlier sibling, since later UI
        // siblings render on top.
        momentsPanel = new GameObject("ShareToMomentsPanel", typeof(RectTransform), typeof(Image));
        momentsPanel.transform.SetParent(popup.transform.parent, false);
        momentsPanel.transform.SetAsLastSibling();

        RectTransform momentsRect = momentsPanel.GetComponent<RectTransform>();
        momentsRect.anchorMin = new Vector2(0.5f, 0.5f);
        momentsRect.anchorMax = new Vector2(0.5f, 0.5f);
        momentsRect.pivot = new Vector2(0.5f, 0.5f);
        // With centre anchors and pivot, anchoredPosition zero centres the 920×940 panel, and
        // every child position below is an offset from that centre.
        momentsRect.sizeDelta = new Vector2(920, 940);
        momentsRect.anchoredPosition = Vector2.zero;
        momentsPanel.GetComponent<Image>().color = new Color(0.02f, 0.06f, 0.12f, 0.97f);

        momentsTitleText = CreateLabel(momentsPanel.transform, "分享到朋友圈", new Vector2(0, 425), new Vector2(860, 84), 60, TextAnchor.MiddleCenter);

        // 二维码：白色底板衬托黑色码图
        GameObject backdrop = new GameObject("QrBackdrop", typeof(RectTransform), typeof(Image));
        backdrop.transform.SetParent(momentsPanel.transform, false);
        momentsQrBackdropRt = backdrop.GetComponent<RectTransform>();
        momentsQrBackdropRt.anchorMin = new Vector2(0.5f, 0.5f);
        momentsQrBackdropRt.anchorMax = new Vector2(0.5f, 0.5f);
        momentsQrBackdropRt.pivot = new Vector2(0.5f, 0.5f);
        momentsQrBackdropRt.sizeDelta = new Vector2(460, 460);
        momentsQrBackdropRt.anchoredPosition = new Vector2(0, 145);
        backdrop.GetComponent<Image>().color = Color.white;

        // The code image shares the backdrop's centre (0,145) and is created after it, so it draws
        // on top; wherever it is smaller than the 460 square, the white backdrop shows as a
        // border.
        GameObject imgObj = new GameObject("QrImage", typeof(RectTransform), typeof(RawImage));
        imgObj.transform.SetParent(momentsPanel.transform, false);
        RectTransform imgRect = imgObj.GetComponent<RectTransform>();
        imgRect.anchorMin = new Vector2(0.5f, 0.5f);
        imgRect.anchorMax = new Vector2(0.5f, 0.5f);
        imgRect.pivot = new Vector2(0.5f, 0.5f);
        imgRect.sizeDelta = new Vector2(QrMaxDisplay, QrMaxDisplay);
        imgRect.anchoredPosition = new Vector2(0, 145);
        momentsQrImage = imgObj.GetComponent<RawImage>();
        // A white tint leaves the texture's colours unchanged, because RawImage multiplies its
        // texture by this colour.
        momentsQrImage.color = Color.white;

        int numHints = 3;
        momentsHintTexts = new Text[numHints];
        momentsHintTexts[0] = CreateLabel(momentsPanel.transform, "1. 打开手机微信 →「扫一扫」，扫描上方二维码", new Vector2(0, -185), new Vector2(860, 52), 36, TextAnchor.MiddleCenter);
        momentsHintTexts[1] = CreateLabel(momentsPanel.transform, "2. 打开后点右上角「···」→「分享到朋友圈」", new Vector2(0, -235), new Vector2(860, 52), 36, TextAnchor.MiddleCenter);
        // The third hint starts empty and shows nothing until its text is set.
        momentsHintTexts[2] = CreateLabel(momentsPanel.transform, "", new Vector2(0, -285), new Vector2(880, 52), 36, TextAnchor.MiddleCenter);
        // The 460 backdrop spans y -85 to 375, and this 52-tall label at -125 covers -151 to -99,
        // so the timer sits between the code and the first hint at -185.
        momentsTimerText = CreateLabel(momentsPanel.transform, "", new Vector2(0, -125), new Vector2(860, 52), 40, TextAnchor.MiddleCenter);
        momentsTimerText.color = new Color(1f, DefaultViewFill, 0.4f, 1f); // 倒计时用醒目金色

        momentsStatusText = CreateLabel(momentsPanel.transform, "", new Vector2(0, -350), new Vector2(860, 52), 36, TextAnchor.MiddleCenter);
        momentsStatusText.color = new Color(0.75f, 0.9f, 1f, 1f);

        // Refresh (primary style) sits at x +175 and Close (secondary) at -175; both are 310 wide,
        // leaving a 40-unit gap between x -20 and +20. A font size of -1 takes CreateButton's
        // default.
        momentsRefreshButton = CreateButton(buttonTemplate, momentsPanel.transform, "刷新二维码", new Vector2(175, -425), new Vector2(310, 84), true, -1);
        momentsRefreshButton.onClick.AddListener(OnMomentsRefreshClicked);
        Button momentsClose = CreateButton(buttonTemplate, momentsPanel.transform, "关闭", new Vector2(-175, -425), new Vector2(310, 84), false, -1);
        momentsClose.onClick.AddListener(CloseMomentsPanel);
    }

    /// <summary>构建独立的提示面板（固定在屏幕中）。</summary>
    private void CreateTipsPanel(Button buttonTemplate, GameObject popup)
    {
        // Like the scan page, the tips panel is a sibling of the popup, not a child.
        tipsPanel = new GameObject("ArchiveShareTipsPanel", typeof(RectTransform), typeof(Image));
        tipsPanel.transform.SetParent(popup.transform.parent, false);
        tipsPanel.transform.SetAsLastSibling();

        RectTransform tipsRect = tipsPanel.GetComponent<RectTransform>();
        tipsRect.anchorMin = new Vector2(0.5f, 0.5f);
        tipsRect.anchorMax = new Vector2(0.5f, 0.5f);
        tipsRect.pivot = new Vector2(0.5f, 0.5f);
        tipsRect.sizeDelta = new Vector2(900, 400);
        tipsRect.anchoredPosition = Vector2.zero;
        tipsPanel.GetComponent<Image>().color = new Color(0.02f, 0.06f, 0.12f, 0.98f);

        // The label has vertical overflow, so a long message grows past its 200-unit box instead
        // of being clipped.
        tipsText = CreateLabel(tipsPanel.transform, "", new Vector2(0, 50), new Vector2(840, 200), 40, TextAnchor.MiddleCenter);
        tipsText.color = Color.white;

        Button okButton = CreateButton(buttonTemplate, tipsPanel.transform, "知道了", new Vector2(0, -120), new Vector2(320, 84), true, -1);
        okButton.onClick.AddListener(HideTips);
    }

    /// <summary>用指定内容弹出提示框（永驻屏幕中，需点击「知道了」关闭）。</summary>
    private void ShowTips(string msg)
    {
        // Returns silently when the panel or its label was never built or bound.
        if (tipsPanel == null || tipsText == null) return;
        tipsText.text = msg;
        tipsPanel.SetActive(true);
        // Raised on every call, so the tip appears above panels opened after it was built.
        tipsPanel.transform.SetAsLastSibling();
    }

    /// <summary>关闭提示框（用户点「知道了」时触发）。</summary>
    private void HideTips()
    {
        if (tipsPanel != null) tipsPanel.SetActive(false);
        // Runs on every dismissal, even when tipsPanel is null.
        RestoreArchiveAfterShareUI();
    }

    /// <summary>决定朋友圈二维码应编码的 URL：优先用朋友圈专用模板，否则回退到原逻辑。</summary>
    private string ResolveMomentsUrl(ShareResponse resp)
    {
        if (resp == null) return "";
        // Key priority is momentKey, then key, then draftKey, with empty strings treated as
        // missing: momentKey "" and key "k1" gives "k1".
        string key = !string.IsNullOrEmpty(resp.momentKey) ? resp.momentKey : (!string.IsNullOrEmpty(resp.key) ? resp.key : resp.draftKey);
        // Once a template is set, the response's own URLs are never consulted, and a missing key
        // returns "" rather than falling back.
        if (!string.IsNullOrEmpty(momentsShareUrlTemplate))
        {
            if (string.IsNullOrEmpty(key)) return "";
            // Trimming the slash avoids a doubled slash: base "X/" becomes "X", and template
            // "/m/{key}" with key "k1" gives "/m/k1", which starts with "/" and so becomes
            // "X/m/k1".
            string baseUrl = apiBaseUrl.TrimEnd('/');
            string u = momentsShareUrlTemplate.Replace("{key}", key).Replace("{base}", baseUrl);
            if (u.StartsWith("/")) u = baseUrl + u;
            return u;
        }
        // Without a template the order is shareUrl, then url, then FirstUrl only when the fallback
        // flag is on. An empty result makes MakeQrTexture return null.
        if (!string.IsNullOrEmpty(resp.shareUrl)) return resp.shareUrl;
        if (!string.IsNullOrEmpty(resp.url)) return resp.url;
        if (momentsFallbackToCommunity) return FirstUrl(resp);
        return "";
    }

    /// <summary>
    /// 生成二维码贴图：用 ZXing.Net 编码内容。
    /// 白底黑码，码点为 1:1 方格，每个码点取不超过 size 的最大整数倍像素。
    /// </summary>
    private Texture2D MakeQrTexture(string text, int size)
    {
        // Empty content gives null, not a blank texture, so callers must handle null.
        if (string.IsNullOrEmpty(text)) return null;
        // The requested size is forced into 128–1024, so 2000 becomes 1024 and 50 becomes 128.
        int target = Mathf.Clamp(size, 128, 1024);

        ZXing.Common.BitMatrix matrix = null;
        try
        {
            Dictionary<ZXing.EncodeHintType, object> hints = new Dictionary<ZXing.EncodeHintType, object>();
            hints[ZXing.EncodeHintType.MARGIN] = 4; // 安静区 4 个模块
            // With 0 requested for both sides the output is not enlarged, so the code treats each
            // matrix cell as one module, margin included, and does its own scaling below.
            matrix = new ZXing.QrCode.QRCodeWriter().encode(text, ZXing.BarcodeFormat.QR_CODE, 0, 0, hints);
        }
        catch (Exception e)
        {
            // Any encoding exception is logged and turned into null.
            Debug.LogWarning("[ArchiveShare] 二维码编码失败: " + e.Message);
            return null;
        }
        if (matrix == null || matrix.Width <= 0 || matrix.Height <= 0) return null;

        int n = matrix.Width;
        // Integer division keeps modules square and equal: 29 modules with target 460 give m = 15
        // and a 435-pixel image. When the module count exceeds the target, m stays 1 and the image
        // is larger than the target.
        int m = Mathf.Max(1, target / n); // 每个码点占 m 像素，1:1 方格
        int img = n * m;

        // 白底黑码：true（暗点）画黑，其余保持白色
        Color32 white = new Color32(255, 255, 255, 255);
        Color32 black = new Color32(0, 0, 0, 255);
        Color32[] pixels = new Color32[img * img];
        // Filling white first means only dark modules need writing.
        for (int i = 0; i < pixels.Length; i++) pixels[i] = white;
        for (int y = 0; y < matrix.Height; y++)
            for (int x = 0; x < matrix.Width; x++)
            {
                if (!matrix[x, y]) continue; // true 是暗点，画黑
                for (int dy = 0; dy < m; dy++)
                {
                    // Texture rows count from the bottom, while matrix rows count from the top, so
                    // this flips them; with m = 15, y = 0 and dy = 0 map to row 434, the top row.
                    int rowTop = (img - 1 - (y * m + dy)) * img;
                    for (int dx = 0; dx < m; dx++)
                        pixels[rowTop + x * m + dx] = black;
                }
            }

        // Point filtering keeps module edges sharp when the RawImage scales the texture to its
        // display size.
        Texture2D tex = new Texture2D(img, img, TextureFormat.RGB24, false);
        tex.SetPixels32(pixels);
        tex.filterMode = FilterMode.Point;
        tex.wrapMode = TextureWrapMode.Clamp;
        tex.Apply();
        Debug.Log("[ArchiveShare] 二维码已生成: " + img + "x" + img + "（" + n + " 模块 × " + m + "px）");
        return tex;
    }

    /// <summary>绑定场景里已布置好的自定义入口按钮（朋友圈 / 社区）。</summary>
    private void BindCustomEntryButtons()
    {
        // An unassigned button is skipped, and its GameObject field keeps its previous value.
        if (uiMomentsEntryButton != null)
        {
            momentsButtonGo = uiMomentsEntryButton.gameObject;
            uiMomentsEntryButton.onClick.AddListener(OnMomentsEntryClicked);
        }
        if (uiShareEntryButton != null)
        {
            shareButtonGo = uiShareEntryButton.gameObject;
            // The community entry opens the share panel in normal mode, while the moments entry
            // goes through OnMomentsEntryClicked.
            uiShareEntryButton.onClick.AddListener(() => { OpenSharePanel(false); });
        }
        Debug.Log("[ArchiveShare] 已启用自定义入口按钮（朋友圈="
            + (uiMomentsEntryButton != null ? "有" : "无") + " / 社区="
            + (uiShareEntryButton != null ? "有" : "无") + "）");
    }

    /// <summary>绑定场景里已布置好的「发布飞机档案」自定义弹窗，接管原脚本自造的分享面板。</summary>
    private void BindCustomSharePanel()
    {
        // sharePanel is replaced unconditionally, even by null, but every other field changes only
        // when its scene reference tests true. A Unity Object tests false when null or destroyed,
        // so a missing reference keeps the old value.
        sharePanel = uiSharePanel;
        if (uiShareTitleText) shareTitleText = uiShareTitleText;
        if (uiTitleLabelText) titleLabelText = uiTitleLabelText;
        if (uiIntroLabelText) introLabelText = uiIntroLabelText;
        if (uiTitleInput) titleInput = uiTitleInput;
        if (uiIntroInput) { introInput = uiIntroInput; introInputGo = uiIntroInput.gameObject; }
        if (uiStatusText) statusText = uiStatusText;
        // Publish and cancel get their click handlers only through this binding.
        if (uiPublishButton) { publishButton = uiPublishButton; uiPublishButton.onClick.AddListener(OnPublishClicked); }
        if (uiCancelButton) { cancelButton = uiCancelButton; uiCancelButton.onClick.AddListener(() => { CloseSharePanel(); }); }
        if (uiThumbRoot) thumbRoot = uiThumbRoot;
        if (uiThumbTitleText) thumbTitleText = uiThumbTitleText;
        if (uiThumbHintText) thumbHintText = uiThumbHintText;
        Debug.Log("[ArchiveShare] 已启用自定义「帖子编辑弹窗」");
    }

    /// <summary>绑定自定义的「扫码页」。</summary>
    private void BindCustomMomentsPanel()
    {
        // Same pattern: the panel is replaced unconditionally, and the parts only when they are
        // present.
        momentsPanel = uiMomentsPanel;
        if (uiMomentsTitleText) momentsTitleText = uiMomentsTitleText;
        if (uiMomentsQrImage) { momentsQrImage = uiMomentsQrImage; momentsQrImage.color = Color.white; }
        if (uiMomentsQrBackdrop) momentsQrBackdropRt = uiMomentsQrBackdrop;
        if (uiMomentsStatusText) momentsStatusText = uiMomentsStatusText;
        if (uiMomentsTimerText) momentsTimerText = uiMomentsTimerText;
        if (uiMomentsRefreshButton) { momentsRefreshButton = uiMomentsRefreshButton; uiMomentsRefreshButton.onClick.AddListener(OnMomentsRefreshClicked); }
        if (uiMomentsCloseButton) uiMomentsCloseButton.onClick.AddListener(CloseMomentsPanel);
        // An empty hint array does not replace the existing one.
        if (uiMomentsHintTexts != null && uiMomentsHintTexts.Length > 0) momentsHintTexts = uiMomentsHintTexts;
        Debug.Log("[ArchiveShare] 已启用自定义「扫码页」");
    }

    /// <summary>绑定自定义的「提示弹窗」。</summary>
    private void BindCustomTipsPanel()
    {
        // tipsPanel may become null here, and ShowTips then returns early.
        tipsPanel = uiTipsPanel;
        if (uiTipsText) tipsText = uiTipsText;
        if (uiTipsOkButton) uiTipsOkButton.onClick.AddListener(HideTips);
        Debug.Log("[ArchiveShare] 已启用自定义「提示弹窗」");
    }

    /// <summary>绑定「微信验证密码」前置弹窗：分享朋友圈时先验账户密码。</summary>
    private void BindWechatVerifyPanel()
    {
        // With no panel, nothing is bound; otherwise the panel starts hidden until it is opened.
        if (wechatVerifyPanel == null) return;
        if (wechatVerifyConfirmButton != null) wechatVerifyConfirmButton.onClick.AddListener(OnClickWechatVerifyConfirm);
        if (wechatVerifyCancelButton != null) wechatVerifyCancelButton.onClick.AddListener(OnClickWechatVerifyCancel);
        // The user-name field is shown read-only.
        if (wechatVerifyUserName != null) wechatVerifyUserName.interactable = false;
        wechatVerifyPanel.SetActive(false);
        Debug.Log("[ArchiveShare] 已启用「账号密码验证弹窗」（绑定微信前先验证）");
    }

    /// <summary>取可用字体：优先用场景中已有按钮/输入框的字体，否则用内置 Arial。</summary>
    private Font ResolveFont(Button buttonTemplate, InputField inputTemplate)
    {
        try
        {
            // Search order is the first Text under the button template, including inactive
            // children, then under the input template, then built-in Arial. Exceptions in the
            // template search are swallowed, and null comes back if the Arial lookup also throws.
            if (buttonTemplate != null)
            {
                Text text = buttonTemplate.GetComponentInChildren<Text>(true);
                if (text != null && text.font != null) return text.font;
            }
            if (inputTemplate != null)
            {
                Text text = inputTemplate.GetComponentInChildren<Text>(true);
                if (text != null && text.font != null) return text.font;
            }
        }
        catch { }
        try { return Resources.GetBuiltinResource<Font>("Arial.ttf"); }
        catch { return null; }
    }

    /// <summary>创建一个 Text 标签。</summary>
    private Text CreateLabel(Transform parent, string content, Vector2 pos, Vector2 size, int fontSize, TextAnchor align)
    {
        // Centre anchors make pos an offset from the parent's centre.
        GameObject go = new GameObject("Label", typeof(RectTransform), typeof(Text));
        go.transform.SetParent(parent, false);
        RectTransform rect = go.GetComponent<RectTransform>();
        rect.anchorMin = new Vector2(0.5f, 0.5f);
        rect.anchorMax = new Vector2(0.5f, 0.5f);
        rect.pivot = new Vector2(0.5f, 0.5f);
        rect.sizeDelta = size;
        rect.anchoredPosition = pos;
        Text t = go.GetComponent<Text>();
        t.font = (uiFont != null) ? uiFont : Resources.GetBuiltinResource<Font>("Arial.ttf");
        t.text = content;
        t.fontSize = fontSize;
        t.alignment = align;
        t.color = Color.white;
        // Text wraps horizontally but spills vertically instead of clipping.
        t.horizontalOverflow = HorizontalWrapMode.Wrap;
        t.verticalOverflow = VerticalWrapMode.Overflow;
        return t;
    }

    /// <summary>
    /// 创建一个按钮：克隆现有按钮，清空点击监听，返回按钮组件供调用方绑定点击。
    /// SetActive 在设置文字之前，保证组件与样式先初始化。
    /// 主操作按钮套用「浅青圆角 + 深蓝字」样式，其余按钮为「灰蓝圆角 + 白字」。
    /// </summary>
    private Button CreateButton(Button template, Transform parent, string content, Vector2 pos, Vector2 size, bool primary = true, int fontSize = -1)
    {
        // The clone keeps the template's children and styling; it is activated at once in case the
        // template was inactive.
        GameObject go = Instantiate(template.gameObject, parent);
        go.name = "Btn_" + content;
        go.SetActive(true);

        Button btn = go.GetComponent<Button>();
        // Script-added listeners are cleared, so callers bind their own handlers.
        if (btn != null) btn.onClick.RemoveAllListeners();

        RectTransform rect = go.GetComponent<RectTransform>();
        rect.anchorMin = new Vector2(0.5f, 0.5f);
        rect.anchorMax = new Vector2(0.5f, 0.5f);
        rect.pivot = new Vector2(0.5f, 0.5f);
        rect.sizeDelta = size;
        rect.anchoredPosition = pos;

        // 圆角填充（一个按钮只保留一个标签文本）
        int size_fontSize = fontSize > 0 ? fontSize : (primary ? 48 : 44);
        ApplyShareButtonLook(go, content, primary, size_fontSize);
        return btn;
    }

    /// <summary>
    /// 给按钮套用统一样式：主操作浅青底（#B4FFF0）+ 深蓝字，圆角矩形，去掉克隆模板自带的多余文本。
    /// </summary>
    private void ApplyShareButtonLook(GameObject buttonGo, string label, bool primary, int fontSize)
    {
        RectTransform rect = buttonGo.GetComponent<RectTransform>();
        // Minimums of 48×32 stop a tiny sprite, and without a RectTransform 220×60 is used; a
        // 310×84 button gets a 310×84 sprite.
        int w = rect != null ? Mathf.Max(48, Mathf.RoundToInt(rect.sizeDelta.x)) : 220;
        int h = rect != null ? Mathf.Max(32, Mathf.RoundToInt(rect.sizeDelta.y)) : 60;

        // 底色：生成与按钮同尺寸的程序化纯色圆角矩形，每种 w×h 只生成一次
        Image img = buttonGo.GetComponent<Image>();
        if (img != null)
        {
            // The sprite is white, so img.color alone sets the fill colour, and buttons of the
            // same size share one sprite.
            img.sprite = GetRoundedRectSprite(w, h);
            img.type = Image.Type.Simple; // 用精灵本身的圆角，整图拉伸（non-9-slice）
            img.color = primary ? new Color32(180, 255, 240, 255) : new Color32(56, 78, 120, 255); // 主操作浅青 #B4FFF0；取消灰蓝
        }

        // 清掉模板里可能自带的所有多余标签
        foreach (Text ex in buttonGo.GetComponentsInChildren<Text>(true))
        {
            // Texts are collected before the new label exists, so it is never destroyed here; Text
            // on the button root itself is kept.
            if (ex == null || ex.gameObject == buttonGo) continue;
            Destroy(ex.gameObject);
        }

        // 唯一标签：填满按钮；主操作深蓝字、取消白字
        GameObject labelGo = new GameObject("Label", typeof(RectTransform), typeof(Text));
        labelGo.transform.SetParent(buttonGo.transform, false);
        RectTransform labelRect = labelGo.GetComponent<RectTransform>();
        // Stretch anchors with 6/3 insets let the label fill the button minus 6 units on each side
        // and 3 top and bottom.
        labelRect.anchorMin = Vector2.zero;
        labelRect.anchorMax = Vector2.one;
        labelRect.offsetMin = new Vector2(6, 3);
        labelRect.offsetMax = new Vector2(-6, -3);
        Text t = labelGo.GetComponent<Text>();
        t.font = (uiFont != null) ? uiFont : Resources.GetBuiltinResource<Font>("Arial.ttf");
        t.text = label;
        t.fontSize = fontSize;
        t.alignment = TextAnchor.MiddleCenter;
        t.color = primary ? (Color)new Color32(32, 48, 144, 255) : Color.white; // 主操作深蓝字（浅青面上可读）；取消保持白字
        t.horizontalOverflow = HorizontalWrapMode.Overflow;
        t.verticalOverflow = VerticalWrapMode.Overflow;
        t.raycastTarget = false; // 不挡住按钮点击
    }

    /// <summary>
    /// 生成（并缓存）一张圆角矩形贴图：按尺寸绘制、圆角半径约 30% 短边。
    /// </summary>
    private static Sprite GetRoundedRectSprite(int width, int height)
    {
        // A cached sprite that was destroyed compares equal to null in Unity, so it is rebuilt
        // rather than returned.
        string key = width + "x" + height;
        if (_roundSpriteCache.TryGetValue(key, out Sprite cached) && cached != null) return cached;

        // 圆角半径：短边的 30%，限制在 10~30 像素
        int radius = Mathf.Clamp(Mathf.RoundToInt(Mathf.Min(width, height) * 0.3f), 10, 30);
        // Radius examples: 310×84 gives 25.2→25, 48×32 gives 9.6 clamped up to 10, and 920×200
        // gives 60 clamped down to 30.
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGBA32, false);
        tex.wrapMode = TextureWrapMode.Clamp;
        tex.filterMode = FilterMode.Bilinear;

        float halfW = width * 0.5f;
        float halfH = height * 0.5f;
        // rx and ry are the half-sizes of the inner rectangle whose corners are the arc centres.
        float rx = halfW - radius;
        float ry = halfH - radius;
        Color32[] pixels = new Color32[width * height];

        for (int j = 0; j < height; j++)
        {
            for (int i = 0; i < width; i++)
            {
                float px = (i + 0.5f) - halfW;
                float py = (j + 0.5f) - halfH;
                float qx = Mathf.Abs(px) - rx;
                float qy = Mathf.Abs(py) - ry;
                float ox = Mathf.Max(qx, 0f);
                float oy = Mathf.Max(qy, 0f);
                // Signed distance to the rounded box, negative inside. For 310×84, r = 25: the
                // centre pixel has qx = -130, qy = -17, so sd = -42; pixel (0,0) has qx = qy =
                // 24.5, so sd = 34.65 - 25 = 9.65, outside.
                float sd = Mathf.Min(Mathf.Max(qx, qy), 0f) + Mathf.Sqrt(ox * ox + oy * oy) - radius;
                // sd ≤ -0.5 gives full alpha and sd ≥ 0.5 gives zero, with a linear blend across
                // that one-pixel band.
                float a = Mathf.Clamp01(0.5f - sd); // 抗锯齿边缘
                pixels[j * width + i] = new Color32(255, 255, 255, (byte)(a * 255f));
            }
        }

        tex.SetPixels32(pixels);
        tex.Apply();
        // The sprite covers the whole texture as a full-rect mesh with a centre pivot and 100
        // pixels per unit.
        Sprite sprite = Sprite.Create(tex, new Rect(0f, 0f, width, height), new Vector2(0.5f, 0.5f), 100f, 0u, SpriteMeshType.FullRect);
        _roundSpriteCache[key] = sprite;
        return sprite;
    }

    /// <summary>克隆模板创建可编辑输入框，设置占位文字与字号。</summary>
    private InputField CreateInput(InputField template, Transform parent, Vector2 pos, Vector2 size, string placeholder, bool multiline)
    {
        GameObject go = Instantiate(template.gameObject, parent);
        go.name = multiline ? "IntroInput" : "TitleInput";
        go.SetActive(true);

        InputField input = go.GetComponent<InputField>();
        // The clone starts empty, with script-added change and end-edit listeners removed.
        input.text = "";
        input.onValueChanged.RemoveAllListeners();
        input.onEndEdit.RemoveAllListeners();

        if (multiline)
        {
            input.lineType = InputField.LineType.MultiLineNewline;
        }
        else
        {
            input.lineType = InputField.LineType.SingleLine;
            // Single-line titles are capped at 60 characters; multi-line keeps the template's
            // characterLimit.
            input.characterLimit = 60;
        }

        // A plain name in Find searches only direct children, so a deeper placeholder is not
        // restyled.
        Transform ph = go.transform.Find("Placeholder");
        if (ph != null)
        {
            Text phText = ph.GetComponent<Text>();
            if (phText != null)
            {
                phText.text = placeholder;
                phText.fontSize = 34;
            }
        }
        if (input.textComponent != null)
        {
            input.textComponent.fontSize = 36;
        }

        RectTransform rect = go.GetComponent<RectTransform>();
        rect.anchorMin = new Vector2(0.5f, 0.5f);
        rect.anchorMax = new Vector2(0.5f, 0.5f);
        rect.pivot = new Vector2(0.5f, 0.5f);
        rect.sizeDelta = size;
        rect.anchoredPosition = pos;

        return input;
    }

    /// <summary>找到按钮上自带的文字组件并设置内容；优先 Text，否则 TMP_Text。</summary>
    private void SetButtonText(GameObject buttonGo, string content)
    {
        // Text wins over TMP_Text, and each search includes inactive children and takes the first
        // match.
        Text uiText = buttonGo.GetComponentInChildren<Text>(true);
        if (uiText != null) { uiText.text = content; return; }

        TMP_Text tmpText = buttonGo.GetComponentInChildren<TMP_Text>(true);
        if (tmpText != null) { tmpText.text = content; return; }

        Debug.LogWarning("[ArchiveShare] 按钮上找不到文本组件，文字未设置：" + buttonGo.name);
    }

    /// <summary>打开分享面板（含三视图准备）。momentsMode=true 则切到「分享到朋友圈」模式（生成二维码）。</summary>
    private void OpenSharePanel(bool momentsMode)
    {
        // Without a share panel nothing happens, including image preparation.
        if (sharePanel == null) return;

        // 关闭可能仍开着的「扫码页」，避免该面板遮住分享面板挡住点击
        if (momentsPanel != null) momentsPanel.SetActive(false);

        // The archive is hidden and the views refreshed before the panel becomes visible.
        HideArchiveForShareUI();
        SafeRefreshViews();

        // 记录并应用面板模式
        sharePanelMomentsMode = momentsMode;
        ApplySharePanelMode(momentsMode);
        sharePanel.SetActive(true);
        sharePanel.transform.SetAsLastSibling();

        if (titleInput != null)
        {
            string planeNameForTitle = SafePlaneName();
            string autoTitle = string.IsNullOrEmpty(planeNameForTitle) ? "我的飞机" : planeNameForTitle;
            // The title is overwritten only when empty or still equal to the last auto title.
            // Plane "A" fills "A"; if the user types "B", reopening keeps "B"; if the title is
            // still "A" and the plane is now "C", it becomes "C".
            if (string.IsNullOrEmpty(titleInput.text) || titleInput.text == lastAutoTitle)
            {
                if (titleInput.text != autoTitle)
                {
                    titleInput.text = autoTitle;
                    lastAutoTitle = autoTitle;
                    Debug.Log("[ArchiveShare] 帖子标题默认取机库飞机名: " + autoTitle);
                }
            }
        }

        SetStatus(momentsMode ? "图片准备好后点「生成分享二维码」" : "图片准备好后点「发布到社区」");
        // Publishing starts disabled on every open, in either mode.
        SetPublishInteractable(false);
        // The guard stops a second preparation coroutine when the panel is reopened while one is
        // still running.
        if (!preparingImages) StartCoroutine(PrepareImagesRoutine());
    }
}
