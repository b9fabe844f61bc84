// Set-up of the main page MainPage: the menu of MainPageScript, the base/advanced choice page that
// UISwitcher_MainPage shows for its editions, help and settings, the race canvases, and sign-out.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void MainPage()
    {
        var root = Ui.Canvas(null, "MainPage");
        var main = Ui.Panel(root.transform, "MainPageCanvas");
        var m = main.transform;
        var page = root.AddComponent<MainPageScript>();
        page.mainPageCanvas = main;
        page.titleText = Ui.Label(m, "TitleText", "");
        page.VersionText = Ui.Label(m, "VersionText", "");
        page.VersionText1 = Ui.Label(m, "VersionText1", "");
        page.UserNameText = Ui.Label(m, "UserNameText", "");
        page.UserNameText.gameObject.SetActive(false);
        page.UserNameText1 = Ui.Label(m, "UserNameText1", "");
        page.UsernameButton = Ui.Button(m, "UsernameButton", "用户信息");

        var add = main.AddComponent<MainPageAdd>();
        add.mainContent = Ui.Panel(m, "MainContent");
        add.buildContent = Ui.Panel(m, "BuildContent", false);
        page.mainPageAdd = add;
        var c = add.mainContent.transform;
        page.EditorPlaneButton = Ui.Button(c, "EditorPlaneButton", "飞机设计");
        page.MyHangerButton = Ui.Button(c, "MyHangerButton", "我的机库");
        page.MyHangerText = page.MyHangerButton.GetComponentInChildren<Text>();
        page.LocalHangerButton = Ui.Button(c, "LocalHangerButton", "本地机库");
        page.RaceButton = Ui.Button(c, "RaceButton", "竞赛");
        page.AiButton = Ui.Button(c, "AiButton", "AI助手");
        page.HelpButton = Ui.Button(c, "HelpButton", "帮助");
        page.HelpPButton = Ui.Button(c, "HelpPButton", "帮助");
        page.BackButton = Ui.Button(c, "BackButton", "返回登录");
        page.ExitButton = Ui.Button(c, "ExitButton", "退出");
        foreach (var b in new[] { page.EditorPlaneButton, page.MyHangerButton, page.BackButton }) b.gameObject.SetActive(false);

        // picture quality: low, medium, high
        var quality = Ui.Panel(m, "Quality");
        var group = quality.AddComponent<ToggleGroup>();
        foreach (var name in new[] { "QualityLow", "QualityMedium", "QualityHigh" })
        {
            var t = Ui.Toggle(quality.transform, name, name);
            t.group = group;
            t.onValueChanged.AddListener(_ => page.ChangeToggle());
            page.toggleList.Add(t);
        }

        // help: volume, scoring help, tutorial link
        var helpRoot = Ui.Panel(root.transform, "HelpRoot", false);
        page.helpPanel = Ui.Panel(helpRoot.transform, "HelpPanel");
        var h = page.helpPanel.transform;
        var volume = Ui.Panel(h, "Volume").AddComponent<Slider>();
        volume.minValue = 0; volume.maxValue = 1;
        Ui.Button(h, "close", "关闭");
        Ui.Button(h, "ButtonSoc", "评分说明");
        Ui.Panel(h, "ScoHelp", false);
        Ui.Button(h, "ButtonTut", "教程");
        page.helpPPanel = Ui.Panel(root.transform, "HelpPPanel", false);
        for (int i = 0; i < 2; i++)
        {
            var tip = Ui.Panel(root.transform, "UrlTip" + i, false);
            page.urlTipsList.Add(tip);
            page.urlTextList.Add(Ui.Label(tip.transform, "UrlText", ""));
        }
        page.tips = Ui.Panel(root.transform, "Tips", false);
        Ui.Label(page.tips.transform, "Text", "");
        page.loadingPanel = Ui.Panel(root.transform, "LoadingPanel");

        // race canvases (the races' own set-up comes with them)
        page.raceCanvas = Ui.Panel(root.transform, "RaceCanvas", false);
        Ui.Button(page.raceCanvas.transform, "BackFromRaceButton", "返回", page.BackFromRaceCanvas);
        page.newRaceContestCanvas = Ui.Panel(root.transform, "NewRaceContestCanvas", false);
        page.raceManage = page.newRaceContestCanvas.AddComponent<RaceManage>();
        RaceContestCanvas(page.raceManage);
        PracticeForm(page.raceManage);
        ContestGroups(page.raceManage);

        // base/advanced choice page shown by UISwitcher_MainPage (the server product's canvas is named 飞机智造)
        var choice = Ui.Canvas(null, StaticHolder.projectEnum == ProjectEnum.Server ? "飞机智造" : "飞机智造Pro");
        page.baseAndProCanvas = Ui.Group(choice, 0f);
        var p = Ui.Panel(choice.transform, "BaseAndProPage", false).transform;
        Ui.Button(p, "BaseButton", "基础版");
        Ui.Button(p, "ProButton", "进阶版");
        var switcher = new GameObject("UISwitcher").AddComponent<UISwitcher_MainPage>();
        switcher.titleText = page.titleText;

        // title bar: service state, purchase with a pay QR code, change password
        var title = Ui.Panel(m, "TitleBar").AddComponent<TitleManage>();
        var tb = title.transform;
        title.payStateText = Ui.Label(tb, "PayStateText", "");
        title.payPanel = Ui.Panel(tb, "PayPanel", false);
        title.payButton = Ui.Button(tb, "PayButton", "开通服务", () => { title.payPanel.SetActive(true); title.ChangePayUIState(); });
        title.payButton.gameObject.SetActive(false);
        var pay = title.payPanel.transform;
        for (int i = 0; i < 3; i++)
        {
            int index = i;
            title.productTexts.Add(Ui.Label(pay, "Product" + i, ""));
            Ui.Button(title.productTexts[i].transform, "BuyButton", "购买", () => title.OpenCodePay(index));
        }
        title.cutCodeInput = Ui.Field(pay, "CutCodeInput");
        title.cutCodeButton = Ui.Button(pay, "CutCodeButton", "使用优惠券", title.VerifyCutCode);
        Ui.Button(pay, "ClosePayButton", "关闭", title.ExitCodePay);
        title.codePayPanel = Ui.Panel(tb, "CodePayPanel", false);
        var qr = Ui.Panel(title.codePayPanel.transform, "PayQRCode");
        qr.AddComponent<RawImage>();
        title.barcodeCam = qr.AddComponent<BarcodeCam>();
        title.payPriceText = Ui.Label(title.codePayPanel.transform, "PayPriceText", "");
        Ui.Button(title.codePayPanel.transform, "ExitCodePayButton", "取消支付", title.ExitCodePay);
        title.alterPasswordPanel = Ui.Panel(tb, "AlterPasswordPanel", false);
        var alter = title.alterPasswordPanel.transform;
        title.oldPasswordInput = Ui.Field(alter, "OldPasswordInput", null, InputField.ContentType.Password);
        title.newPasswordInput = Ui.Field(alter, "NewPasswordInput", null, InputField.ContentType.Password);
        title.confirmPasswordInput = Ui.Field(alter, "ConfirmPasswordInput", null, InputField.ContentType.Password);
        Ui.Button(alter, "AlterPasswordConfirmButton", "确定", title.AlterPassword);
        Ui.Button(alter, "AlterPasswordCloseButton", "关闭", () => title.alterPasswordPanel.SetActive(false));
        Ui.Button(tb, "AlterPasswordButton", "修改密码", () => title.alterPasswordPanel.SetActive(true));

        var logout = root.AddComponent<LogoutManage>();
        Ui.Button(m, "LogoutButton", "退出登录", logout.SignOut);
        AiPanels();
        DlcPanel(m);
    }
    /// <summary>RaceManage's new practice form (SettingPanel): difficulty, time, with or without a flight, the first and second
    /// flight's mode, task and track (one track list per task), fly-twice; the tracks and their pictures are StartMenu2D's
    /// (UIManage's lists), the tracks a contest can fly.</summary>
    static void PracticeForm(RaceManage rm)
    {
        var s = (rm.settingPanel = Ui.Panel(rm.transform, "SettingPanel", false)).transform;
        rm.unSelectDrivePanel = Ui.Panel(s, "NoFlight", false);
        rm.selectDrivePanel = Ui.Panel(s, "Flight");
        rm.unSelectDriveBt = Ui.Button(s, "NoFlightButton", "无飞行");
        rm.selectDriveBt = Ui.Button(s, "FlightButton", "有飞行");
        var f = rm.selectDrivePanel.transform;
        Dropdown Choice(Transform parent, string name, params string[] options)
        {
            var d = Ui.Panel(parent, name).AddComponent<Dropdown>();
            d.captionText = Ui.Label(d.transform, "Label", "");
            d.AddOptions(options.ToList());
            return d;
        }
        string[] modes = { "普通", "中等", "困难" }, tasks = { "极限钻圈", "穿越气柱", "双重任务" };
        rm.modeDropDown = Choice(s, "ModeDropdown", modes);
        rm.minuteInputField = Ui.Field(s, "Minute");
        rm.secondInputField = Ui.Field(s, "Second");
        rm.flyModeDropDown = Choice(f, "FlyModeDropdown", modes);
        rm.taskDropdown = Choice(f, "TaskDropdown", tasks);
        rm.trackDropdown = Choice(f, "RingTrackDropdown");
        rm.trackDropdown1 = Choice(f, "StuntTrackDropdown");
        rm.trackDoubleTaskDropdown1 = Choice(f, "DualTrackDropdown");
        rm.toggleDriveSameTwice = Ui.Toggle(f, "FlyTwice", "同一航线飞两次");
        rm.toggle2 = Ui.Toggle(f, "SecondFlight", "第二次飞行");
        rm.flyModeDropDown2 = Choice(f, "FlyModeDropdown2", modes);
        rm.taskDropdown2 = Choice(f, "TaskDropdown2", tasks);
        rm.trackDropdown2 = Choice(f, "RingTrackDropdown2");
        rm.trackDropdown12 = Choice(f, "StuntTrackDropdown2");
        rm.trackDoubleTaskDropdown2 = Choice(f, "DualTrackDropdown2");
        foreach (var image in new[] { "modeImage", "flyModeImage", "flyModeImage2", "trackImage", "trackImage2", "driveTwiceImage", "driveTwiceX", "toggle2X", "Race2Image1", "Race2Image2", "Race2Image3" })
            typeof(RaceManage).GetField(image).SetValue(rm, Ui.Panel(f, image).AddComponent<Image>());
        rm.saveSettingBt = Ui.Button(s, "SaveSetting", "保存");
        rm.saveSettingAndStartBt = Ui.Button(s, "SaveSettingAndStart", "保存并开始");
        rm.settingReturnBt = Ui.Button(s, "SettingReturn", "返回");
        var startMenu = new UIManage();
        foreach (var level in new[] { "normal", "medium", "difficult" })
            foreach (var task in new[] { "", "1", "2" })
            {
                var names = (List<string>)typeof(UIManage).GetField(level + "OptionsList" + task, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(startMenu);
                typeof(RaceManage).GetField(level + "Options" + task + "List").SetValue(rm, names.ToList());
                ((List<Sprite>)typeof(RaceManage).GetField(level + "trackSprites" + task).GetValue(rm)).AddRange(names.Select(n => Art(n, 1920, 1080)));
            }
    }
    /// <summary>RaceManage's contest groups (SceneInfo.json's groups): the group list (GroupSelectUI, its button template) and the
    /// track confirmation (SelectWayPanel: group name, design mode and time, the flights' task and track choices, start), at the
    /// paths RaceManage finds them by; the fields it would find are wired here, as the stand-in fills unwired ones.</summary>
    static void ContestGroups(RaceManage rm)
    {
        object Part(string path, System.Type type)
        {
            var t = rm.transform;
            foreach (var name in path.Split('/')) t = t.Find(name) ?? Ui.Panel(t, name, t == rm.transform ? false : true).transform;
            if (type == typeof(GameObject)) return t.gameObject;
            var found = t.GetComponent(type);
            return found != null ? found : t.gameObject.AddComponent(type);
        }
        string[] modes = { "普通", "中等", "困难" }, tasks = { "极限钻圈", "穿越气柱", "双重任务" };
        Part("GroupSelectUI/Title", typeof(TMPro.TextMeshProUGUI));
        Part("GroupSelectUI/Close", typeof(Button));
        var item = Ui.Button(((GameObject)Part("GroupPrefabs", typeof(GameObject))).transform, "GroupItem", "");
        item.gameObject.AddComponent<GroupItem>();
        rm.groupItemPrefab = item.gameObject;
        Part("SelectWayPanel/mode/GroupNameBG/GroupName", typeof(TMPro.TextMeshProUGUI));
        ((Dropdown)Part("SelectWayPanel/Design/mode/Dropdown (Legacy)", typeof(Dropdown))).AddOptions(modes.ToList());
        for (int i = 0; i < 3; i++) Part("SelectWayPanel/Design/Image/mode" + i, typeof(GameObject));
        Part("SelectWayPanel/Design/time/Minute", typeof(InputField));
        Part("SelectWayPanel/Design/time/Second", typeof(InputField));
        foreach (var flight in new[] { "mode", "mode2" })
        {
            ((Dropdown)Part("SelectWayPanel/Drive/" + flight + "/Task/Dropdown (Legacy)", typeof(Dropdown))).AddOptions(tasks.ToList());
            foreach (var task in new[] { "Ring", "Stunt", "Dual" }) Part("SelectWayPanel/Drive/" + flight + "/Track/" + task, typeof(Dropdown));
        }
        foreach (var (field, path) in new[] { ("groupSelectUI", "GroupSelectUI"), ("groupSelectLayout", "GroupSelectUI/Layout"), ("groupSelectCloseBt", "GroupSelectUI/Close"),
            ("selectWayPanel", "SelectWayPanel"), ("designModeDropdown", "SelectWayPanel/Design/mode/Dropdown (Legacy)"), ("selectWayModeImage", "SelectWayPanel/Design/mode/Image"),
            ("designMinuteInputField", "SelectWayPanel/Design/time/Minute"), ("designSecondInputField", "SelectWayPanel/Design/time/Second"),
            ("selectWayDrivePanel", "SelectWayPanel/Drive"), ("selectWayUnSelectDrivePanel", "SelectWayPanel/selectDrive"), ("selectWayUnSelectDriveBt", "SelectWayPanel/Drive/UnselectButton"),
            ("selectWaySelectDriveBt", "SelectWayPanel/selectDrive/UnselectButton"), ("flyTwiceIcon", "SelectWayPanel/FlyTwiceIcon"),
            ("driveModeNode", "SelectWayPanel/Drive/mode"), ("driveMode2Node", "SelectWayPanel/Drive/mode2"), ("driveNumImg", "SelectWayPanel/Drive/mode/NumImg"),
            ("driveNumImg2", "SelectWayPanel/Drive/mode2/NumImg"), ("selectWayTrackImage", "SelectWayPanel/Drive/mode/Image"), ("selectWayTrackImage2", "SelectWayPanel/Drive/mode2/Image"),
            ("driveTaskDropdown", "SelectWayPanel/Drive/mode/Task/Dropdown (Legacy)"), ("driveTaskDropdown2", "SelectWayPanel/Drive/mode2/Task/Dropdown (Legacy)"),
            ("selectWayReturnBt", "SelectWayPanel/SettingReturnBt"), ("selectWaySaveAndStartBt", "SelectWayPanel/saveAndStart") })
        {
            var f = typeof(RaceManage).GetField(field);
            f.SetValue(rm, Part(path, f.FieldType));
        }
    }
}
