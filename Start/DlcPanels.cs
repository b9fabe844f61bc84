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
        var assets = GameObject.Find("Prefabs") ?? Ui.Canvas(null, "Prefabs");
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
}
