// Set-ups of the cloud hangar MyHanger, the local hangar MyLocalHanger and the wind-tunnel menu PlaneTestMenu.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void MyHanger() => Hangar();
    // the same scene: MyHangerScript reads the local folders when PlaneDataManager.isFromnNewHanger is set. Its rows are
    // no cloud slots, so outside manage mode it offers no 管理机库 (whose delete and clear know only the cloud hangar);
    // what only that button opens (清空机库, each row's 删除 and their dialogs) stays inactive with it.
    static void MyLocalHanger()
    {
        Hangar();
        if (!NetworkManager.isManageMode) GameObject.Find("MainScript/ManageHangerButton").SetActive(false);
    }

    static readonly string[] HangarProtoNames = { "CJ-6", "P51", "BF109", "Huixing" };
    static readonly string[] HangarArchiveLabels = { "机师姓名", "建档日期", "总翼展", "翼弦", "展弦比", "机翼面积", "长", "宽", "高", "质量", "尾翼横向面积", "垂直尾翼面积", "飞机名称" };

    /// <summary>MyHangerScript on "MainScript" (NetworkManager finds it by that name) with its plane strip, the four
    /// part prototypes it shows a plane with, the parameter panel, the delete dialogs and the archive card.</summary>
    static void Hangar()
    {
        var camGo = new GameObject("Main Camera");
        camGo.tag = "MainCamera";
        camGo.AddComponent<Camera>();
        camGo.transform.position = new Vector3(0, 1, -20);

        var main = Ui.Canvas(null, "MainScript");
        var m = main.transform;
        var h = main.AddComponent<MyHangerScript>();
        main.AddComponent<HangerObjClick>();
        h.username = Ui.Label(m, "UserName", "");
        h.planename = Ui.Label(m, "PlaneName", "");
        h.LeftButton = Ui.Button(m, "LeftButton", "<");
        h.RightButton = Ui.Button(m, "RightButton", ">");
        h.itemsParent = Ui.Panel(m, "Items").transform;
        var item = Ui.Panel(m, "ItemTemplate", false);
        Ui.Label(item.transform, "name", "");
        Ui.Label(item.transform, "number", "");
        Ui.Toggle(item.transform, "Toggle", "导入");
        Ui.Panel(item.transform, "corrcet", false);
        Ui.Button(item.transform, "remove", "删除").gameObject.SetActive(false);
        item.AddComponent<RawImage>();
        item.AddComponent<Button>();
        item.AddComponent<ItemID>();
        h.itemPrefab = item;

        h.dpdn = Ui.Panel(m, "ThrustDropdown").AddComponent<Dropdown>();
        h.dpdn.captionText = Ui.Label(h.dpdn.transform, "Label", "");
        h.dpdn.AddOptions(new List<string> { "3000N", "5000N", "6000N", "7000N", "8000N", "10000N", "12000N", "15000N" });
        h.FinishButton = Ui.Button(m, "FinishButton", "试飞");
        h.EditorButton = Ui.Button(m, "EditorButton", "继续创作");
        h.ExportButton = Ui.Button(m, "ExportButton", "导出");
        h.BackButton = Ui.Button(m, "BackButton", "返回");
        h.ManageHangerButton = Ui.Button(m, "ManageHangerButton", "管理机库");
        h.ClearHangerButton = Ui.Button(m, "ClearHangerButton", "清空机库");
        h.ClearHangerButton.gameObject.SetActive(false);
        main.AddComponent<MyHangerScriptAdd>().DriveBtn = Ui.Button(m, "DriveButton", "驾驶");
        h.HelpButton = Ui.Button(m, "HelpButton", "帮助");
        var help = Ui.Panel(m, "HelpPanel", false);
        Ui.Label(help.transform, "Text", "点击飞机部件查看参数，点击空白处查看整机参数");
        h.CloseHelpButton = Ui.Button(help.transform, "CloseHelpButton", "关闭");
        h.ClearAllPlanePanel = HangarDialog(m, "ClearAllPlanePanel", "确定清空机库中的所有飞机？");
        h.ClearOnePlanePanel = HangarDialog(m, "ClearOnePlanePanel", "确定删除这架飞机？");
        h.ParameterPanel = Ui.Panel(m, "ParameterPanel");
        foreach (var n in new[] { "sca", "weight", "pole", "thrust" }) Ui.Label(h.ParameterPanel.transform, n, "");

        // the archive card (rendered views and the 13 archive texts), its popup and the QR code
        h.RenderCanvas = Ui.Panel(m, "RenderCanvas", false);
        var card = h.RenderCanvas.transform;
        foreach (var l in HangarArchiveLabels) h.aircraftInfoTextList.Add(Ui.Label(card, l, ""));
        h.shotCameras = new Camera[3];
        h.rawImages = new RawImage[3];
        for (int i = 0; i < 3; i++)
        {
            var shot = new GameObject("ShotCamera" + i);
            shot.transform.position = new Vector3(i * 6 - 6, 3, -15);
            h.shotCameras[i] = shot.AddComponent<Camera>();
            h.rawImages[i] = Ui.Panel(card, "View" + i).AddComponent<RawImage>();
        }
        h.uiCamera = new GameObject("UICamera").AddComponent<Camera>();
        h.airInfoButton = Ui.Button(m, "AirInfoButton", "飞机档案");
        h.airInfoButton.gameObject.SetActive(false);
        h.airInfoSureObj = Ui.Panel(m, "AirInfoPanel", false);
        var a = h.airInfoSureObj.transform;
        h.userNameInputField = Ui.Field(a, "UserNameInput");
        h.airNameInputField = Ui.Field(a, "AirNameInput");
        h.airInfoSureButton = Ui.Button(a, "AirInfoSureButton", "确认");
        h.zxingObj = Ui.Panel(m, "QRCode", false);
        h.zxingObj.AddComponent<RawImage>();
        h.zxingObj.AddComponent<BarcodeCam>();
        h.AiButton = Ui.Button(m, "AiButton", "AI助手");
        h.shareService = ShareUi(main, m, h.airInfoSureObj);

        // the part prototypes (CJ-6, P51, BF109, Huixing) and the print copy of the plane
        var planes = new GameObject("Planes").transform;
        var floor = new GameObject("Floor");
        floor.transform.position = new Vector3(30, -1, 0);
        floor.AddComponent<BoxCollider>().size = new Vector3(40, 0.2f, 100);
        var print = new GameObject("PrintPlane");
        print.transform.SetParent(planes, false);
        h.printObj = print;
        h.planeProtoTypes = new List<PlaneProtoType>();
        for (int i = 0; i < HangarProtoNames.Length; i++)
        {
            h.planeProtoTypes.Add(HangarPrototype(planes, HangarProtoNames[i], 1f + 0.25f * i));
            var p = new GameObject(HangarProtoNames[i]).transform;
            p.SetParent(print.transform, false);
            for (int j = 0; j < 6; j++) HangarSolid(p, "Print" + j, Vector3.one).gameObject.SetActive(false);
        }
        h.TexturesList = new List<Texture2D> { null, null, null, null };
        for (int i = 0; i < 4; i++) h.BaseTexturesList.Add(new Texture2D(2048, 2048) { name = "color0" + (i + 1) });   // the paint textures' size
        HangarHelpers(camGo, h, item, planes);
    }

    /// <summary>The share service with the custom UI its Inspector holds: the two entry buttons in the archive popup,
    /// the post editor, the QR page, the tips box and the password check before binding WeChat (hangar and test flight).</summary>
    static AircraftArchiveShareService ShareUi(GameObject host, Transform m, GameObject popup)
    {
        var s = host.AddComponent<AircraftArchiveShareService>();
        s.wechatPollSeconds = 1;   // the Inspector's poll interval (seconds, 1..10)
        s.uiMomentsEntryButton = Ui.Button(popup.transform, "ShareToMomentsButton", "分享到朋友圈");
        s.uiShareEntryButton = Ui.Button(popup.transform, "ShareToCommunityButton", "分享到社区");

        s.uiSharePanel = Ui.Panel(m, "ShareToCommunityPanel", false);
        var p = s.uiSharePanel.transform;
        s.uiShareTitleText = Ui.Label(p, "ShareTitle", "分享到社区");
        s.uiTitleLabelText = Ui.Label(p, "TitleLabel", "帖子标题");
        s.uiTitleInput = Ui.Field(p, "TitleInput");
        s.uiIntroLabelText = Ui.Label(p, "IntroLabel", "飞机介绍");
        s.uiIntroInput = Ui.Field(p, "IntroInput");
        s.uiThumbRoot = Ui.Panel(p, "ThumbRoot");
        s.uiThumbTitleText = Ui.Label(p, "ThumbTitle", "");
        s.uiThumbHintText = Ui.Label(p, "ThumbHint", "");
        s.uiStatusText = Ui.Label(p, "ShareStatus", "");
        s.uiPublishButton = Ui.Button(p, "PublishButton", "发布到社区");
        s.uiCancelButton = Ui.Button(p, "ShareCancelButton", "取消");

        s.uiMomentsPanel = Ui.Panel(m, "ShareToMomentsPanel", false);
        p = s.uiMomentsPanel.transform;
        s.uiMomentsTitleText = Ui.Label(p, "MomentsTitle", "分享到朋友圈");
        s.uiMomentsQrBackdrop = (RectTransform)Ui.Panel(p, "QrBackdrop").transform;
        s.uiMomentsQrImage = Ui.Panel(p, "QrImage").AddComponent<RawImage>();
        s.uiMomentsHintTexts = new[] { Ui.Label(p, "Hint1", ""), Ui.Label(p, "Hint2", ""), Ui.Label(p, "Hint3", "") };
        s.uiMomentsTimerText = Ui.Label(p, "MomentsTimer", "");
        s.uiMomentsStatusText = Ui.Label(p, "MomentsStatus", "");
        s.uiMomentsRefreshButton = Ui.Button(p, "MomentsRefreshButton", "刷新二维码");
        s.uiMomentsCloseButton = Ui.Button(p, "MomentsCloseButton", "关闭");

        s.uiTipsPanel = Ui.Panel(m, "ShareTipsPanel", false);
        s.uiTipsText = Ui.Label(s.uiTipsPanel.transform, "TipsText", "");
        s.uiTipsOkButton = Ui.Button(s.uiTipsPanel.transform, "TipsOkButton", "知道了");

        // private [SerializeField] fields, as the scene file's serializer sets them
        var v = Ui.Panel(m, "WechatVerifyPanel", false).transform;
        Ui.Serialized(s, "wechatVerifyPanel", v.gameObject);
        Ui.Label(v, "Text", "绑定微信前请验证账号密码");
        Ui.Serialized(s, "wechatVerifyUserName", Ui.Field(v, "VerifyUserName"));
        Ui.Serialized(s, "wechatVerifyPassword", Ui.Field(v, "VerifyPassword", null, InputField.ContentType.Password));
        Ui.Serialized(s, "wechatVerifyStatusText", Ui.Label(v, "VerifyStatus", ""));
        Ui.Serialized(s, "wechatVerifyConfirmButton", Ui.Button(v, "VerifyConfirmButton", "验证并绑定微信"));
        Ui.Serialized(s, "wechatVerifyCancelButton", Ui.Button(v, "VerifyCancelButton", "取消"));
        return s;
    }


    static GameObject HangarDialog(Transform parent, string name, string prompt)
    {
        var d = Ui.Panel(parent, name, false);
        Ui.Label(d.transform, "Text", prompt);
        Ui.Button(d.transform, "OKButton", "确定");
        Ui.Button(d.transform, "CancelButton", "取消");
        return d;
    }

    /// <summary>One plane type: body, wings (with the span marks Left/Right and their section mesh), tails, the
    /// landing gear poles and wheels, each part clickable (collider, outline) and with its size in its mesh bounds.</summary>
    static PlaneProtoType HangarPrototype(Transform parent, string name, float f)
    {
        var root = new GameObject(name).transform;
        root.SetParent(parent, false);
        var gear = new Dictionary<string, Transform>();
        foreach (var g in new[] { "起落架_前", "起落架_左", "起落架_右", "前轮", "左轮", "右轮" })
            (gear[g] = HangarSolid(root, g, new Vector3(0.1f, 1f, 0.1f))).gameObject.SetActive(false);
        var p = new PlaneProtoType { proto_type_name = name, proto_type_root = root };
        p.PlaneBody = HangarPart(root, "机身", new Vector3(1f, 1.2f, 7f) * f);
        HangarLeg(p.PlaneBody, gear["起落架_前"], gear["前轮"]);
        p.LeftWing = HangarWing(root, "左机翼", "Left", new Vector3(4f, 0.2f, 1.5f) * f, gear["起落架_左"], gear["左轮"]);
        p.RightWing = HangarWing(root, "右机翼", "Right", new Vector3(4f, 0.2f, 1.5f) * f, gear["起落架_右"], gear["右轮"]);
        p.Tail_H_L = HangarWing(root, "左尾翼", "Edge", new Vector3(1.5f, 0.1f, 0.8f) * f, null, null);
        p.Tail_H_R = HangarWing(root, "右尾翼", "Edge", new Vector3(1.5f, 0.1f, 0.8f) * f, null, null);
        p.Tail_V = HangarPart(root, "垂直尾翼", new Vector3(0.1f, 1.5f, 1f) * f);
        HangarSolid(p.Tail_V, "Edge", Vector3.one);
        HangarSolid(p.Tail_V, "Rudder", Vector3.one);
        p.ThrustObj = HangarSolid(root, "发动机", Vector3.one);
        foreach (var part in new[] { p.PlaneBody, p.LeftWing, p.RightWing, p.Tail_H_L, p.Tail_H_R, p.Tail_V }) part.gameObject.SetActive(false);
        return p;
    }

    static Transform HangarWing(Transform root, string name, string mark, Vector3 size, Transform pole, Transform wheel)
    {
        var w = HangarPart(root, name, size);
        HangarSolid(w, mark, Vector3.one * 0.1f);
        HangarSolid(HangarSolid(w, "Section", Vector3.one), "Mesh", size);
        if (pole != null) HangarLeg(w, pole, wheel);
        return w;
    }

    static void HangarLeg(Transform part, Transform pole, Transform wheel)
    {
        var c = new GameObject("CubeJ").AddComponent<RuntimeHandle.CheckTouchDistance>();
        c.transform.SetParent(part, false);
        c.pole = pole;
        c.wheel = wheel;
    }

    static Transform HangarPart(Transform parent, string name, Vector3 size)
    {
        var t = HangarSolid(parent, name, size);
        t.gameObject.AddComponent<BoxCollider>().size = size;
        t.gameObject.AddComponent<Outline>().enabled = false;
        return t;
    }

    static Transform HangarSolid(Transform parent, string name, Vector3 size)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        // the part's art is a box of its size: the print export (MeshCombineTest) writes its corners and faces
        var h = size / 2;
        var box = new Mesh { name = name, vertices = Enumerable.Range(0, 8).Select(i => Vector3.Scale(h, new Vector3(i & 1, i >> 1 & 1, i >> 2 & 1) * 2 - Vector3.one)).ToArray(),
            triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 } };
        box.RecalculateNormals();
        go.AddComponent<MeshFilter>().sharedMesh = box;
        go.AddComponent<MeshRenderer>();
        return go.transform;
    }

    /// <summary>The wind-tunnel menu: the test's name, its rule pages (each picture opens large), the plane's name and
    /// thumbnail, start and back.</summary>
    static void PlaneTestMenu()
    {
        var root = Ui.Canvas(null, "PlaneTestMenu");
        var r = root.transform;
        var menu = root.AddComponent<PlaneTestMenuManage>();
        menu.testTypeText = Ui.Label(Ui.Panel(r, "TestType").transform, "Text", "风洞测试");
        menu.maxImage = Ui.Panel(r, "MaxImage", false).AddComponent<Image>();
        Ui.Button(menu.maxImage.transform, "MaxImageClose", "关闭", menu.Exit);
        string[] rules = { "1. 飞机放入风洞，逐级加大风速", "2. 记录升力、阻力与姿态", "3. 按各项指标计算得分" };
        for (int i = 0; i < rules.Length; i++)
        {
            int page = i;
            var p = Ui.Panel(r, "RulePage" + (i + 1), i == 0);
            Ui.Label(p.transform, "Text", rules[i]);
            Ui.Button(p.transform, "RuleImage", "查看大图", () => menu.changeMaxImage(page));
            menu.rulesList.Add(p);
            var sprite = Sprite.Create(new Texture2D(64, 36), new Rect(0, 0, 64, 36), Vector2.zero);
            sprite.name = "rule" + (i + 1);
            menu.sprites.Add(sprite);
        }
        menu.leftArrowButton = Ui.Button(r, "LeftArrowButton", "<");
        menu.rightArrowButton = Ui.Button(r, "RightArrowButton", ">");
        menu.rawImage = Ui.Panel(r, "Thumbnail").AddComponent<RawImage>();
        menu.nameImage = Ui.Panel(r, "NameImage", false);
        menu.nameText = Ui.Label(menu.nameImage.transform, "NameText", "");
        menu.startGameButton = Ui.Button(r, "StartGameButton", "开始测试");
        menu.closeButton = Ui.Button(r, "CloseButton", "返回");
    }

    /// <summary>The hangar's helpers: its camera turned by a right-drag (CameraRotate, with the empty MouseCurser that
    /// 003 keeps beside its mouse-look camera), the print copy kept on the shown plane (FollowTarget) and exported as OBJ
    /// for 3D printing by the export button that lights up with it (MeshCombineTest), a span label on each wing mark
    /// that keeps its size as the wing is scaled (WingSpanLabel), and a long press on a plane that opens the hangar's management.</summary>
    static void HangarHelpers(GameObject cam, MyHangerScript h, GameObject item, Transform planes)
    {
        cam.AddComponent<CameraRotate>();
        cam.AddComponent<MouseCurser>();
        h.printObj.AddComponent<FollowTarget>().target = planes;
        h.printObj.AddComponent<MeshCombineTest>().exportButton = h.ExportButton;
        foreach (var p in h.planeProtoTypes)
            foreach (var mark in new[] { p.LeftWing.Find("Left"), p.RightWing.Find("Right") })
            {
                var label = new GameObject("SpanLabel");
                label.transform.SetParent(mark, false);
                label.AddComponent<WingSpanLabel>().coefficient = 2000;   // 1 m out from the mark at any wing scale
            }
        var press = item.AddComponent<LongPressTrigger>();
        press.onLongPress = new UnityEngine.Events.UnityEvent();
        item.AddComponent<HangarRowPress>().hanger = h;
    }

    // each row (a copy of the template) adds its own long-press listener once it starts
    private class HangarRowPress : MonoBehaviour
    {
        public MyHangerScript hanger;

        void Start()
        {
            GetComponent<LongPressTrigger>().onLongPress.AddListener(() => { if (hanger.ManageHangerButton.gameObject.activeInHierarchy) hanger.ManageHangerButton.onClick.Invoke(); });
        }
    }
}
