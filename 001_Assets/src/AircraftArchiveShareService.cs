/*
 * Wires up the archive's share entry points. Setup stores the caller's data providers and cameras,
 * then handles each UI piece in turn: the two entry buttons, the post editor, the QR scan page and
 * the tips dialog. For each piece it either binds the Inspector-supplied custom objects or clones
 * the passed button and input templates into generated UI, and it hides each panel once it exists.
 * Custom references win piece by piece, so a scene can supply some pieces and let the rest be
 * generated, provided all three templates are passed. The Inspector switches and private state
 * declared here are fields of the partial class, and the providers and UI handles stay null until
 * Setup assigns them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 飞机档案 → 分享到社区 / 分享到朋友圈 / 风洞测试数据上传
/// ---------------------------------------------------------------------------------
/// 代码创建，不依赖预制体；依赖场景里已有的：按模板（默认克隆「确认」按钮）生成「分享到朋友圈 / 分享到社区」两个入口
/// 按钮，入口按钮生成在「确认」按钮的原位上（两个并排，可调 shareButtonOffset / entryButtonGap）。
/// 也可在 Inspector 里填自定义 UI 引用，由场景里的界面接管。
/// ・分享到朋友圈：扫码页显示分享二维码（需先绑定微信）
/// ・分享到社区：弹出「帖子标题 + 飞机介绍」编辑弹窗后发布
/// </summary>
public partial class AircraftArchiveShareService : MonoBehaviour
{
    public const string DefaultApiBaseUrl = "https://test.share-api.example";

    public const float DefaultViewFill = 0.85f;

    public const string OfflinePrefKey = "ArchiveShare_Offline";

    /// <summary>
    /// True only when the stored int is exactly 1. A missing key falls back to 0 and so does not
    /// force offline, and any other stored value such as 2 also reads as false.
    /// </summary>
    public static bool ForceOfflinePreview => PlayerPrefs.GetInt(OfflinePrefKey, 0) == 1;

    // ------------------------------------------------------------------
    // Inspector 配置
    // ------------------------------------------------------------------
    [Tooltip("（旧行为开关·默认关）飞机碰撞爆炸（坠机）后**禁止分享**（隐藏两个分享按钮、拦截分享入口）。\n" +
             "默认关（2026-10-13 需求）：坠机后**结算界面出现时会重新显示飞机外观**（runboom 隐藏的 Visuals），\n" +
             "分享截图按原方式取景、能拍到飞机。\n" +
             "打开 = 退回旧行为：禁止分享、保持飞机隐藏。")]
    public bool blockShareWhenCrashed = false; // 2026-10-13：默认关 —— 坠机结算重新显示飞机外观（runboom 隐藏的 Visuals），分享截图按原方式取景能拍到飞机；开 = 退回旧行为（禁止分享）

    [Tooltip("风洞测试数据里是否上传**每项指标分（items）**。\n" +
             "关（默认，2026-10-12 需求）：只上传 分类 + 总分/该分类得分 + 总用时，不带 13 项明细")]
    public bool windTunnelIncludeItems = false;

    [Tooltip("分享弹窗里是否显示**图片预览**（缩略图行 + 张数提示）。\n" +
             "关（默认，2026-10-12 需求）：**不显示** —— 客户端分享不需要预览图片，点完直接等上传结果")]
    public bool showImagePreviewInPanel = false;

    [Tooltip("开：弹窗里的缩略图可以**就地调顺序（◀ ▶）/ 删除（✕）**（需同时开着「图片预览」）。\n" +
             "关（默认）：顺序由客户端按固定规则排好 —— 按需求「图片顺序调整放到网页端做」。（本项仅在 showImagePreviewInPanel = true 时才有意义）")]
    public bool allowImageEdit = false;

    [Header("未配置后端时")]
    public bool localPreviewWhenNoServer = false;

    [Header("调试")]
    [Tooltip("把本次要上传的图片**导出到磁盘**（persistentDataPath/ArchiveShare/debug/）并在 Console 打印图片清单，\n" +
             "方便肉眼核对\"分享出去的图对不对\"。正式发布可关。")]
    public bool debugDumpUploadImages = false;

    [Tooltip("二维码显示尺寸是否按纹理自动适配。\n" +
             "开：按纹理实际像素设成 1:1 正方形（最清晰），白底 = 二维码 + 40 静区。\n" +
             "关（默认）：**完全不改尺寸** —— QrImage / QrBackdrop 保持你在场景里预设的大小，\n" +
             "位置、大小全部由你的布局决定。\n" +
             "★ 自己搭 UI 时保持「关」。")]
    public bool qrAutoFitToTexture = false; // 默认关：自己搭 UI 时不动尺寸

    [Tooltip("二维码有效期（秒）→ 用于倒计时与到期刷新。\n" +
             "**0 = 不倒计时**（独立的分享页地址没有通行证时效，推荐 0）；\n" +
             "临时走社区兜底（momentsFallbackToCommunity=true）时建议填 300，与后端 claimCode TTL 对齐。")]
    public int qrValidSeconds = 0;

    [Tooltip("只上传**封面大图**（1 张）。\n" +
             "关（默认）= 与「分享到社区」**同序同套**上传全部图片（3/4 视角大图 / 顶视 / 正视 / 背视 / 侧视 / 档案整图）。\n" +
             "⚠\uFE0F 若接口拒多图（400「只接受一张封面图」），会自动降级只传封面，并在 2 分钟内保持降级、之后自动重试多图（多图一旦成功立即解除）。")]
    public bool momentsUploadCoverOnly = false;

    [Tooltip("朋友圈接口未上线时，临时退回创作社区草稿上传。⚠\uFE0F 那条路会走社区登录页，仅供联调")]
    public bool momentsFallbackToCommunity = false;

    [Tooltip("账号密码验证弹窗根节点（绑定/解绑前先验证，共用）。留空 = 不做验证")]
    [SerializeField] private GameObject wechatVerifyPanel;
    [Tooltip("验证弹窗-账号输入框（预填当前登录账号，运行时自动设为只读）")]
    [SerializeField] private InputField wechatVerifyUserName;
    [Tooltip("验证弹窗-密码输入框（留空，由用户手动输入）")]
    [SerializeField] private InputField wechatVerifyPassword;
    [Tooltip("验证弹窗-「确定」按钮（留空则需自己在场景里把 onClick 指向 OnClickWechatVerifyConfirm）")]
    [SerializeField] private Button wechatVerifyConfirmButton;
    [Tooltip("验证弹窗-「取消」按钮（留空则需自己在场景里把 onClick 指向 OnClickWechatVerifyCancel）")]
    [SerializeField] private Button wechatVerifyCancelButton;
    [Tooltip("验证弹窗-状态行文字（显示「正在验证 / 密码错误」等；可留空）")]
    [SerializeField] private Text wechatVerifyStatusText;

    // ===== 自定义 UI 接管 =====
    // 填了 Inspector 引用（下面这些）就只负责**接线**：按钮 onClick、把数据灌进你摆的 Text/InputField；
    // 留空则用代码按模板生成的默认界面。自己摆 UI 时应关「二维码自动适配」。

    [Header("自定义 UI（可选）：留空 = 用代码生成的默认界面")]
    [Tooltip("「分享到朋友圈」入口按钮（填了才用你的）")]
    public Button uiMomentsEntryButton;
    [Tooltip("「分享到社区」入口按钮")]
    public Button uiShareEntryButton;

    [Header("自定义 UI · 帖子编辑弹窗")]
    [Tooltip("帖子编辑弹窗根节点（社区 / 朋友圈共用）")]
    public GameObject uiSharePanel;
    [Tooltip("弹窗标题文字（代码会按模式切成「分享到社区」/「分享到朋友圈」；可留空）")]
    public Text uiShareTitleText;
    [Tooltip("「帖子标题」标签（可留空）")]
    public Text uiTitleLabelText;
    [Tooltip("「飞机介绍」标签（朋友圈模式下会被整块隐藏，可留空）")]
    public Text uiIntroLabelText;
    [Tooltip("帖子标题输入框（会默认填入飞机名）")]
    public InputField uiTitleInput;
    [Tooltip("飞机介绍输入框（朋友圈模式下会随标签一起隐藏）")]
    public InputField uiIntroInput;
    [Tooltip("状态行文字（显示「图片准备中 / 正在上传 / 失败原因」等；可留空）")]
    public Text uiStatusText;
    [Tooltip("「发布到社区」按钮（文字会被代码按模式切为「生成分享二维码」；可留空则不接管）")]
    public Button uiPublishButton;
    [Tooltip("「取消」按钮")]
    public Button uiCancelButton;
    [Tooltip("缩略图容器（仅当 showImagePreviewInPanel = true 时用到；默认关闭，可留空）")]
    public GameObject uiThumbRoot;
    [Tooltip("缩略图小标题（可留空）")]
    public Text uiThumbTitleText;
    [Tooltip("缩略图右侧提示（共 N 张 / 封面说明；可留空）")]
    public Text uiThumbHintText;

    [Header("自定义 UI · 扫码页（朋友圈 / 绑定微信）")]
    [Tooltip("扫码页根节点")]
    public GameObject uiMomentsPanel;
    [Tooltip("标题（代码按模式切成「分享到朋友圈」/「绑定微信」；可留空）")]
    public Text uiMomentsTitleText;
    [Tooltip("二维码显示控件（必填，否则扫不了码）")]
    public RawImage uiMomentsQrImage;
    [Tooltip("二维码白底（代码会按二维码实际尺寸自动调大小；可留空）")]
    public RectTransform uiMomentsQrBackdrop;
    [Tooltip("状态行文字（显示进度 / 报错；可留空）")]
    public Text uiMomentsStatusText;
    [Tooltip("倒计时文字（qrValidSeconds > 0 时才写；可留空）")]
    public Text uiMomentsTimerText;
    [Tooltip("「刷新二维码」按钮（文字会按模式切成「重新获取二维码」；可留空）")]
    public Button uiMomentsRefreshButton;
    [Tooltip("「关闭」按钮")]
    public Button uiMomentsCloseButton;
    [Tooltip("分步提示文案（建议放 3 个 Text；代码会按模式写 3 行，可留空）")]
    public Text[] uiMomentsHintTexts;

    [Header("自定义 UI · 提示弹窗")]
    [Tooltip("通用提示弹窗根节点（如「分享到朋友圈需要先绑定微信」）")]
    public GameObject uiTipsPanel;
    [Tooltip("提示文字")]
    public Text uiTipsText;
    [Tooltip("「知道了」按钮")]
    public Button uiTipsOkButton;

    // 两个独立的「分享」入口按钮
    GameObject shareButtonGo;   // 分享到社区
    GameObject momentsButtonGo; // 分享到朋友圈

    // UGUI（代码动态生成，跟随 archivePopup 的 parent 显示在飞机详情界面之上）
    GameObject sharePanel;
    InputField titleInput;
    InputField introInput;
    Text statusText;
    Button publishButton;
    Button cancelButton;
    Text shareTitleText;                 // 弹窗标题（随模式切换：分享到社区 / 分享到朋友圈）
    Text titleLabelText;                 // 「帖子标题」标签
    Text introLabelText;                 // 「飞机介绍」标签（朋友圈模式下整块隐藏）
    GameObject introInputGo;             // 飞机介绍输入框本体（朋友圈模式下隐藏）
    GameObject thumbRoot;                // 涂装缩略图容器
    Text thumbHintText;                  // 缩略图提示文字（右侧，共 N 张）
    Text thumbTitleText;                 // 缩略图小标题（左侧）
    bool sharePanelMomentsMode;          // 当前弹窗是否朋友圈模式
    bool imagesReady;
    bool preparingImages;
    Button buttonTemplateRef;            // 保存引用以供后续使用
    GameObject archivePopupGo;
    bool archiveHiddenByShareUI;         // 跟踪 share UI 是否隐藏了 archive popup
    GameObject archiveCardCanvas;        // archive card Canvas（需隐藏 UI）
    string shareBlockReason;             // 非空 = 当前**分享入口**禁用

    // 扫码页（朋友圈 / 绑定微信 共用）
    GameObject momentsPanel;
    RawImage momentsQrImage;
    RectTransform momentsQrBackdropRt;
    Text momentsStatusText;
    Texture2D momentsQrTexture;          // 当前二维码贴图
    Text momentsTimerText;               // 过期倒计时（qrValidSeconds>0 才用）
    Button momentsRefreshButton;         // 刷新二维码按钮
    Text momentsTitleText;               // 扫码页标题（随模式切换：朋友圈 / 绑定微信）
    Text[] momentsHintTexts;             // 扫码页底部分步提示（随模式切换）

    // 提示弹窗（如「分享到朋友圈需要先绑定微信」）
    GameObject tipsPanel;
    Text tipsText;

    // 朋友圈：扫码页状态
    bool momentsPanelOpen;               // 二维码页是否正在显示
    float momentsQrDeadline;             // 二维码截止时间
    int momentsAutoRefreshCount;         // 二维码过期后已自动刷新次数（上限见 MaxAutoRefreshQr）
    const int MaxAutoRefreshQr = 5;      // 二维码自动刷新最多 5 次
    bool momentsBindMode;                // 绑定微信模式：标题/提示文字换绑定文案
    int wechatBindGen;                   // 当前绑定流程的代号
    int wechatQrRetryCount;              // 「拉二维码接口失败」的重试次数
    bool wechatVerifyBusy;               // 账号密码验证请求进行中（防连点）
    const float QrMaxDisplay = 420f;     // 二维码最大边长
    string lastAutoTitle;
    /// <summary>
    /// The delegates are stored as given and invoked later, so each call reads the archive's state
    /// at that moment rather than at Setup time.
    /// </summary>
    Func<List<Text>> fieldsProvider;
    Func<string> ownerProvider;
    Func<string> planeNameProvider;
    Func<string> archiveIdProvider;
    Func<FlightSummary> flightProvider;
    Func<Transform[]> planeRootsProvider;
    Action refreshArchiveViews;
    Func<bool> planeTexturesReadyProvider;
    string lastCapturedArchiveId;
    Func<GameObject> windTunnelPanelProvider;
    Func<WindTunnelScore> windTunnelProvider;
    /// <summary>
    /// Static, so the single-image downgrade window is shared by every instance of this component
    /// and survives this object being destroyed.
    /// </summary>
    static float momentsSingleImageUntil; // 朋友圈多图被拒后降级到封面那 1 张；到期重新尝试全部图片
    const float MomentsSingleImageRetrySeconds = 120f;

    // 截图用的参考场景相机（ArchiveDetailPopup 从飞机实例里找出来传进来）
    Camera[] shotCameras;
    const float DefaultShotFillLightIntensity = 1.15f; // 截图补光默认强度
    /// <summary>
    /// Static, so one fill light object is cached and reused across all instances instead of one
    /// per component.
    /// </summary>
    static Light shotFillLight;          // 截图共用的补光灯缓存
    Camera uiCamera;                     // 截图时屏蔽（若传入的话）
    Font uiFont;
    bool busy;
    const float EntryButtonWidth = 270f;
    const float EntryButtonHeight = 80f;
    int lastRetryAfterSeconds;

    /// <summary>
    /// Recomputed on every access by joining persistentDataPath with two fixed folder names using
    /// the platform's path separator.
    /// </summary>
    string QueueRoot => Path.Combine(Application.persistentDataPath, "ArchiveShare", "queue");

    /// <summary>
    /// Every trailing parameter from planeRootsProvider onward is optional and defaults to null, so
    /// older call sites that pass only the first ten arguments still compile.
    /// </summary>
    public void Setup(Button buttonTemplate, InputField inputTemplate, GameObject archivePopup,
                      Func<List<Text>> fieldsProvider, Func<string> ownerProvider,
                      Func<string> planeNameProvider, Func<string> archiveIdProvider,
                      Func<FlightSummary> flightProvider, Camera[] shotCameras, Camera uiCamera,
                      Func<Transform[]> planeRootsProvider = null, Action refreshArchiveViews = null,
                      Func<GameObject> windTunnelPanelProvider = null, Func<WindTunnelScore> windTunnelProvider = null,
                      GameObject archiveCardCanvas = null,
                      Func<bool> planeTexturesReadyProvider = null)
    {
        // These assignments run before the early return below, so the providers and cameras are
        // kept even when no UI can be built.
        this.fieldsProvider = fieldsProvider;
        this.ownerProvider = ownerProvider;
        this.planeNameProvider = planeNameProvider;
        this.archiveIdProvider = archiveIdProvider;
        this.flightProvider = flightProvider;
        this.shotCameras = shotCameras;
        this.uiCamera = uiCamera;
        this.planeRootsProvider = planeRootsProvider;
        this.refreshArchiveViews = refreshArchiveViews;
        this.windTunnelPanelProvider = windTunnelPanelProvider;
        this.windTunnelProvider = windTunnelProvider;
        this.archiveCardCanvas = archiveCardCanvas;
        this.planeTexturesReadyProvider = planeTexturesReadyProvider;

        // Only the five share-related references count here; the verify-panel fields do not, so
        // filling in only those still needs the templates.
        bool hasCustomUi = uiSharePanel != null || uiMomentsPanel != null || uiTipsPanel != null
                           || uiShareEntryButton != null || uiMomentsEntryButton != null;
        // All three templates are required together: the button and input are cloned, and the
        // popup supplies the parent for the clones.
        bool hasTemplates = buttonTemplate != null && inputTemplate != null && archivePopup != null;
        // With neither source available the method stops here, which also skips binding the verify
        // panel and starting the queue flush.
        if (!hasCustomUi && !hasTemplates)
        {
            Debug.LogWarning("[ArchiveShare] 既未指定自定义 UI，也缺少 UI 模板引用，分享功能未创建");
            return;
        }

        // The font is resolved before any generated label is created, because CreateLabel and
        // CreateButton in the branches below run after this.
        uiFont = ResolveFont(buttonTemplate, inputTemplate);
        buttonTemplateRef = buttonTemplate;
        archivePopupGo = archivePopup;

        // ---------- 入口按钮（两个）：分享到朋友圈 / 分享到社区 ----------
        bool hasEntryCustom = uiShareEntryButton != null || uiMomentsEntryButton != null;
        if (hasEntryCustom)
        {
            // 你摆了入口按钮（可只摆其中一个）：只绑 onClick，不克隆生成
            BindCustomEntryButtons();
        }
        else if (hasTemplates)
        {
            CreateShareEntryButtons(buttonTemplate, archivePopup);
        }
        else
        {
            Debug.LogWarning("[ArchiveShare] 入口按钮：既未自定义、也无模板可生成，跳过");
        }

        // ---------- 帖子编辑弹窗（社区 / 朋友圈共用）----------
        if (uiSharePanel != null)
        {
            BindCustomSharePanel();
        }
        else if (hasTemplates)
        {
            CreateSharePanel(buttonTemplate, inputTemplate, archivePopup);
        }
        else
        {
            Debug.LogWarning("[ArchiveShare] 帖子编辑弹窗：既未自定义、也无模板可生成，跳过");
        }
        // Unity's bool conversion is false for null and for destroyed objects, so this hides the
        // panel whichever branch produced it and does nothing if neither did.
        if (sharePanel) sharePanel.SetActive(false);

        // ---------- 扫码页（朋友圈通道 / 绑定微信）----------
        if (uiMomentsPanel != null)
        {
            BindCustomMomentsPanel();
        }
        else if (hasTemplates)
        {
            CreateMomentsPanel(buttonTemplate, archivePopup);
        }
        else
        {
            Debug.LogWarning("[ArchiveShare] 扫码页：既未自定义、也无模板可生成，跳过");
        }
        if (momentsPanel) momentsPanel.SetActive(false);

        // ---------- 提示弹窗（通用：如「分享到朋友圈需要先绑定微信」）----------
        if (uiTipsPanel != null)
        {
            BindCustomTipsPanel();
        }
        else if (hasTemplates)
        {
            CreateTipsPanel(buttonTemplate, archivePopup);
        }
        else
        {
            Debug.LogWarning("[ArchiveShare] 提示弹窗：既未自定义、也无模板可生成，跳过");
        }
        if (tipsPanel) tipsPanel.SetActive(false);

        // Runs on every path past the early return, whichever branches were taken above.
        BindWechatVerifyPanel();

        // Started last, after all UI exists. As a coroutine on this MonoBehaviour it stops if the
        // GameObject is deactivated or the component destroyed.
        if (enableRetryQueue) StartCoroutine(FlushQueueOnStart());
    }

    /// <summary>创建一个入口按钮（分享到社区 / 分享到朋友圈）：克隆「确认」按钮并按 xSign 摆在它的左/右侧</summary>
    GameObject CreateEntryButton(Button template, GameObject popup, string goName, string label, float xSign)
    {
        // The clone becomes a child of the popup and inherits the template's components, text and
        // active state.
        GameObject go = Instantiate(template.gameObject, popup.transform);
        go.name = goName;
        // Forced active because the clone copies the template's active flag, so a hidden template
        // would otherwise yield a hidden entry button.
        go.SetActive(true);

        // 先摘掉模板上原有的 onClick 监听，避免克隆体触发模板「确认」的逻辑
        Button newBtn = go.GetComponent<Button>();
        if (newBtn != null)
        {
            newBtn.onClick.RemoveAllListeners();
        }

        // 定位：沿用模板的锚点/轴心与位置（y 与原按钮一致，随 shareButtonOffset 微调）
        RectTransform tplRt = template.GetComponent<RectTransform>();
        RectTransform goRt = go.GetComponent<RectTransform>();
        if (tplRt != null && goRt != null)
        {
            goRt.anchorMin = tplRt.anchorMin;
            goRt.anchorMax = tplRt.anchorMax;
            goRt.pivot = tplRt.pivot;
            // 横向偏移 = xSign * (半个按钮宽 135 + gap/2)；尺寸统一设为 EntryButtonWidth x EntryButtonHeight
            float xOffset = xSign * (135f + entryButtonGap * 0.5f);
            goRt.sizeDelta = new Vector2(EntryButtonWidth, EntryButtonHeight);
            // Because the anchors and pivot were copied from the template, the offsets are
            // measured in the same anchor frame as the original button. Each clone sits on the
            // template's spot, shifted by shareButtonOffset and then moved left or right.
            goRt.anchoredPosition = tplRt.anchoredPosition + shareButtonOffset + new Vector2(xOffset, 0f);
        }

        // 文字：44 号字
        ApplyShareButtonLook(go, label, true, 44);

        // 提到最上层：入口按钮始终可点
        go.transform.SetAsLastSibling();
        return go;
    }

    /// <summary>代码动态生成两个入口按钮，每个克隆「确认」按钮</summary>
    void CreateShareEntryButtons(Button template, GameObject popup)
    {
        // 1) 分享到朋友圈（在左）
        momentsButtonGo = CreateEntryButton(template, popup, "ShareToMomentsButton", "分享到朋友圈", -1f);
        Button momentsBtn = momentsButtonGo.GetComponent<Button>();
        if (momentsBtn != null)
        {
            momentsBtn.onClick.AddListener(OnMomentsEntryClicked);
        }

        // 2) 分享到社区（在右）
        shareButtonGo = CreateEntryButton(template, popup, "ShareToCommunityButton", "分享到社区", 1f);
        Button shareBtn = shareButtonGo.GetComponent<Button>();
        if (shareBtn != null)
        {
            // The community entry opens the editor directly with false. The moments entry instead
            // goes through its own handler above.
            shareBtn.onClick.AddListener(() => OpenSharePanel(false));
        }
    }

    /// <summary>创建帖子编辑弹窗（社区 / 朋友圈共用）：标题 / 标题输入 / 介绍输入 / 状态 / 发布+取消</summary>
    void CreateSharePanel(Button buttonTemplate, InputField inputTemplate, GameObject popup)
    {
        buttonTemplateRef = buttonTemplate;
        archivePopupGo = popup;

        sharePanel = new GameObject("ShareToCommunityPanel", typeof(RectTransform), typeof(Image));
        // Parented to the popup's parent, so the panel is a sibling of the popup and not a child.
        // It stays visible when the popup is hidden, and as the last sibling it renders over the
        // popup. Passing false keeps the local layout values instead of preserving world position.
        sharePanel.transform.SetParent(popup.transform.parent, false);
        sharePanel.transform.SetAsLastSibling();
        RectTransform panelRt = sharePanel.GetComponent<RectTransform>();
        panelRt.anchorMin = new Vector2(0.5f, 0.5f);
        panelRt.anchorMax = new Vector2(0.5f, 0.5f);
        panelRt.pivot = new Vector2(0.5f, 0.5f);
        // 弹窗 1080宽×900高
        const float panelW = 1080f, panelH = 900f;
        panelRt.sizeDelta = new Vector2(panelW, panelH);
        panelRt.anchoredPosition = Vector2.zero;
        sharePanel.GetComponent<Image>().color = new Color(0.02f, 0.06f, 0.12f, 0.96f);

        // top = 450. The upper rows are placed relative to it, so the title centers at 405 and the
        // title row at 312.
        float top = panelH * 0.5f;
        // inputW = 1080 − 380 = 700. Labels at x −400 with width 220 span −510…−290, and inputs at
        // x 80 span −270…430, which leaves a 20-pixel gap between label and box.
        const float labelW = 220f, inputH = 68f, rowH = 52f, inputW = panelW - 380f;

        // 标题（随模式切换：分享到社区 / 分享到朋友圈）
        GameObject titleGo = CreateLabel(sharePanel.transform, "分享到社区", new Vector2(0, top - 45), new Vector2(1000, 84), 60, TextAnchor.MiddleCenter).gameObject;
        shareTitleText = titleGo.GetComponent<Text>();

        // 帖子标题
        GameObject titleLabel = CreateLabel(sharePanel.transform, "帖子标题", new Vector2(-400, top - 138), new Vector2(labelW, rowH), 40, TextAnchor.MiddleLeft).gameObject;
        titleLabelText = titleLabel.GetComponent<Text>();
        titleInput = CreateInput(inputTemplate, sharePanel.transform, new Vector2(80, top - 138), new Vector2(inputW, inputH), "给这架飞机起个标题", false);

        // 飞机介绍（大文本框）
        GameObject introLabel = CreateLabel(sharePanel.transform, "飞机介绍", new Vector2(-400, top - 228), new Vector2(labelW, rowH), 40, TextAnchor.MiddleLeft).gameObject;
        introLabelText = introLabel.GetComponent<Text>();
        // Centered at 450 − 330 = 120 with height 140, so the intro box covers y 50…190, below the
        // single-line title input.
        introInput = CreateInput(inputTemplate, sharePanel.transform, new Vector2(80, top - 330), new Vector2(inputW, 140), "介绍一下这架飞机的设计思路、涂装或故事…", true);
        introInputGo = introInput != null ? introInput.gameObject : null;

        // 涂装缩略图（可选容器）
        if (showImagePreviewInPanel)
        {
            // 缩略图小标题（左侧）+ 张数提示（右侧）
            GameObject thumbTitleGo = CreateLabel(sharePanel.transform, ThumbTitleString(), new Vector2(-400, top - 430), new Vector2(320, 44), 36, TextAnchor.MiddleLeft).gameObject;
            thumbTitleText = thumbTitleGo.GetComponent<Text>();
            GameObject thumbHintGo = CreateLabel(sharePanel.transform, "", new Vector2(300, top - 430), new Vector2(600, 44), 32, TextAnchor.MiddleRight).gameObject;
            thumbHintText = thumbHintGo.GetComponent<Text>();
            thumbHintText.color = new Color(0.7f, 0.85f, 1f, 1f);
            // The thumbnail strip is centered at 450 − 528 = −78 with height 130, so it covers
            // −143…−13. That sits between the intro box, which ends at 50, and the status row.
            thumbRoot = new GameObject("ThumbRoot", typeof(RectTransform));
            thumbRoot.transform.SetParent(sharePanel.transform, false);
            RectTransform thumbRt = thumbRoot.GetComponent<RectTransform>();
            thumbRt.anchorMin = new Vector2(0.5f, 0.5f);
            thumbRt.anchorMax = new Vector2(0.5f, 0.5f);
            thumbRt.pivot = new Vector2(0.5f, 0.5f);
            thumbRt.sizeDelta = new Vector2(panelW - 40f, 130f);
            thumbRt.anchoredPosition = new Vector2(0, top - 528);
        }

        // 状态行（在输入区下方，为底部按钮让位）
        statusText = CreateLabel(sharePanel.transform, "", new Vector2(0, -190), new Vector2(panelW - 80f, 44), 36, TextAnchor.MiddleCenter).GetComponent<Text>();
        statusText.color = new Color(0.75f, 0.85f, 1f, 1f);

        // 底部按钮：两个并排（像素绝对定位，锚点中心）
        publishButton = CreateButton(buttonTemplate, sharePanel.transform, "发布到社区", new Vector2(200, -320), new Vector2(340, 84), true, -1);
        publishButton.onClick.AddListener(OnPublishClicked);

        cancelButton = CreateButton(buttonTemplate, sharePanel.transform, "取消", new Vector2(-200, -320), new Vector2(340, 84), false, -1);
        cancelButton.onClick.AddListener(CloseSharePanel);
    }
}
