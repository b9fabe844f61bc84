// Set-up of the DLC panel of 飞机智造Pro (FlightWisdom) on the main page: DLCButtonBuilder's buttons, activation,
// uninstall and security mask, with its LauncherFreezeManager; and of the department launcher 航空科创平台
// (DeparmentManage) that UISwitcher_Login shows in the login scene for the department editions.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>A prefab: kept under a switched-off canvas, as an asset is kept out of the scene.</summary>
    static GameObject Prefab(string name)
    {
        var assets = GameObject.Find("LauncherPrefabs") ?? Ui.Canvas(null, "LauncherPrefabs");
        assets.GetComponent<Canvas>().enabled = false;
        return Ui.Panel(assets.transform, name);
    }

    /// <summary>The DLC panel: other editions switch the node off (DLCButtonBuilder's own note).</summary>
    static void DlcPanel(Transform parent)
    {
        var panel = Ui.Panel(parent, "DLCPanel", StaticHolder.projectEnum == ProjectEnum.FlightWisdom);
        var p = panel.transform;
        var freeze = panel.AddComponent<LauncherFreezeManager>();
        freeze.hideWindowWhileFrozen = false; // the text player has no window to hide (user32 is Windows')
        var dlc = panel.AddComponent<DLCButtonBuilder>();
        dlc.freezeManager = freeze;
        dlc.SNText = Ui.Label(p, "SNText", "");
        dlc.UserNameText = Ui.Label(p, "UserNameText", "");
        dlc.buttonContainer = Ui.Panel(p, "DLCButtons").transform;
        dlc.leftArrow = Ui.Button(p, "LeftArrow", "<");
        dlc.rightArrow = Ui.Button(p, "RightArrow", ">");
        dlc.emptyDlcPrompt = Ui.Panel(p, "EmptyDlcPrompt", false);
        Ui.Label(dlc.emptyDlcPrompt.transform, "Text", "未检测到已安装的DLC");

        var button = Prefab("DLCButton");
        Ui.Label(button.transform, "Text", "");
        button.AddComponent<Image>();
        button.AddComponent<Button>();
        var hint = Ui.Panel(button.transform, "ExpireHintImage", false);
        hint.AddComponent<Image>();
        Ui.Label(hint.transform, "ExpireHintText", "");
        dlc.buttonPrefab = button;

        dlc.activatePanel = Ui.Panel(p, "ActivatePanel", false);
        var a = dlc.activatePanel.transform;
        dlc.cardKeyInputs = Ui.Field(a, "CardKey");
        dlc.confirmBtn = Ui.Button(a, "ConfirmButton", "激活");
        dlc.cancelBtn = Ui.Button(a, "CancelButton", "取消");

        dlc.uninstallContextPanel = Ui.Panel(p, "UninstallContextPanel", false);
        dlc.contextUninstallBtn = Ui.Button(dlc.uninstallContextPanel.transform, "ContextUninstallButton", "卸载");
        dlc.uninstallConfirmPanel = Ui.Panel(p, "UninstallConfirmPanel", false);
        Ui.Label(dlc.uninstallConfirmPanel.transform, "Text", "确定卸载该DLC？");
        dlc.uninstallConfirmBtn = Ui.Button(dlc.uninstallConfirmPanel.transform, "UninstallConfirmButton", "确定");
        dlc.uninstallCancelBtn = Ui.Button(dlc.uninstallConfirmPanel.transform, "UninstallCancelButton", "取消");

        dlc.securityMask = Ui.Panel(p, "SecurityMask", false);
        dlc.securityMask.AddComponent<Image>();
        dlc.freezePanel = Ui.Panel(p, "FreezePanel", false);
        Ui.Button(p, "DLCExitButton", "退出", dlc.Exit);
    }

    /// <summary>The department launcher 航空科创平台: its own login, then the grid of titles and modules.</summary>
    static GameObject DepartmentLauncher(Transform parent)
    {
        var go = Ui.Panel(parent, "DepartmentMode", false);
        var t = go.transform;
        var dm = go.AddComponent<DeparmentManage>();
        dm._canvasGroup = go.AddComponent<CanvasGroup>();
        dm.tip = Ui.Panel(t, "DepartmentTip", false);
        Ui.Label(dm.tip.transform, "Text", "");

        dm.logUI = Ui.Panel(t, "DepartmentLogin");
        var l = dm.logUI.transform;
        dm.phoneText = Ui.Field(l, "DepartmentAccount", dm.LoginGetUserPhone);
        dm.passwordText = Ui.Field(l, "DepartmentPassword", dm.LoginGetUserPassword, InputField.ContentType.Password);
        dm.rememberPasswordToggle = Ui.Toggle(l, "DepartmentRememberPassword", "记住密码", dm.IfRemember);
        dm.autoLoginToggle = Ui.Toggle(l, "DepartmentAutoLogin", "自动登录", dm.IfAuTologin);
        Ui.Button(l, "DepartmentLoginButton", "登录", dm.Log);
        Ui.Button(l, "DepartmentExitButton", "退出", dm.Exit);

        dm.mainUI = Ui.Panel(t, "DepartmentMain", false);
        var m = dm.mainUI.transform;
        dm.UserNameText = Ui.Label(m, "DepartmentUserName", "");
        dm.titlePrefabParent = Ui.Panel(m, "Titles").transform;
        dm.leftTitleArrow = Ui.Button(m, "TitleLeftArrow", "<", dm.OnClickTitleLeftArrow);
        dm.rightTitleArrow = Ui.Button(m, "TitleRightArrow", ">", dm.OnClickTitleRightArrow);
        dm.leftModuleArrow = Ui.Button(m, "ModuleLeftArrow", "<", dm.OnClickModuleLeftArrow);
        dm.rightModuleArrow = Ui.Button(m, "ModuleRightArrow", ">", dm.OnClickModuleRightArrow);
        dm.refreshUI = Ui.Panel(m, "RefreshTip", false);
        Ui.Button(dm.refreshUI.transform, "OpenRefreshButton", "有新版本", dm.OpenRefreshUI);
        Ui.Button(m, "AccountSecurityButton", "账号设置", dm.OpenAccountSecurity);
        dm.accountSecurity = Ui.Panel(m, "AccountSecurity", false);
        Ui.Button(dm.accountSecurity.transform, "ChangeAccountButton", "切换账号", dm.ChangeAccountSecurity);
        Ui.Button(dm.accountSecurity.transform, "CloseAccountSecurityButton", "关闭", dm.CloseAccountSecurity);
        Ui.Button(m, "DepartmentQuitButton", "退出", dm.Exit);
        dm.newUI = Ui.Panel(t, "UpdatePanel", false);
        dm.currentVersionText = Ui.Label(dm.newUI.transform, "CurrentVersionText", "");
        dm.newestVersionText = Ui.Label(dm.newUI.transform, "NewestVersionText", "");
        Ui.Button(dm.newUI.transform, "StartDownLoadButton", "更新", dm.StartDownLoad);
        Ui.Button(dm.newUI.transform, "CloseRefreshButton", "关闭", dm.CloseRefreshUI);
        dm.securityMask = Ui.Panel(t, "DepartmentSecurityMask", false);
        dm.securityMask.AddComponent<Image>();

        // prefabs: a title (0 highlighted, 1 normal with its lock, 2 its modules) and a module (1/0 picture with its name)
        dm._normalImage = Prefab("TitleNormalImage").AddComponent<Image>();
        dm._highLightImage = Prefab("TitleHighLightImage").AddComponent<Image>();
        dm._lockImage = Prefab("LockTitleImage").AddComponent<Image>();
        var title = Prefab("DepartmentTitle");
        title.AddComponent<Image>();
        title.AddComponent<Button>();
        Ui.Label(Ui.Panel(title.transform, "HighLight").AddComponent<Image>().transform, "Text", "");
        var normal = Ui.Panel(title.transform, "Normal").AddComponent<Image>().transform;
        Ui.Label(normal, "Text", "");
        Ui.Panel(normal, "Lock", false).AddComponent<Image>();
        Ui.Panel(title.transform, "Modules");
        dm.titlePrefab = title;
        var module = Prefab("DepartmentModule");
        module.AddComponent<Image>();
        module.AddComponent<Button>();
        Ui.Panel(module.transform, "Frame");
        var picture = Ui.Panel(Ui.Panel(module.transform, "Content").transform, "Picture").AddComponent<Image>();
        Ui.Label(picture.transform, "ModuleText", "");
        dm.modulePrefab = module;
        return go;
    }
}
