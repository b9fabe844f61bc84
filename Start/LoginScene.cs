// Set-up of the login scene 登录界面: the login, register and forgot-password panels of LogInPanelManage,
// the per-edition canvases that UISwitcher_Login shows, and the USB-serial login of the server edition.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void Login()
    {
        new GameObject("Main Camera").AddComponent<CameraRound>();

        // 飞机智造Pro: the account login panels (shown for the default, personal, Apple and manage editions)
        var pro = Ui.Canvas(null, "飞机智造Pro");
        Ui.Group(pro, 1f);
        var panels = Ui.Panel(pro.transform, "LoginPanels");
        Ui.Panel(panels.transform, "Loading", false);
        var manageGo = Ui.Panel(panels.transform, "LogInPanelManage");
        var m = manageGo.transform;
        Ui.Panel(m, "Welcome", false);
        var login = Ui.Panel(m, "LoginPanel", false);
        var register = Ui.Panel(m, "RegisterPanel", false);
        var forgot = Ui.Panel(m, "ForgotPasswordPanel", false);
        var tip = Ui.Panel(panels.transform, "Tip", false);
        Ui.Label(tip.transform, "Text", "");

        var manage = manageGo.AddComponent<LogInPanelManage>();
        manage.loginPanel = login;
        manage.tip = tip;
        var l = login.transform;
        manage.phoneText = Ui.Field(l, "Account", manage.LoginGetUserPhone);
        manage.passwordText = Ui.Field(l, "Password", manage.LoginGetUserPassword, InputField.ContentType.Password);
        manage.rememberPasswordToggle = Ui.Toggle(l, "RememberPassword", "记住密码", manage.IfRemember);
        manage.autoLoginToggle = Ui.Toggle(l, "AutoLogin", "自动登录", manage.IfAuTologin);
        Ui.Button(l, "ShowPasswordButton", "显示密码").gameObject.AddComponent<HidePassword>().inputField = manage.passwordText;
        Ui.Button(l, "LoginButton", "登录", manage.Log);
        Ui.Button(l, "EditorLoginButton", "账号登录", manage.EditorLog);
        var limited = Ui.Button(l, "RegisterButton", "注册", manage.Register).gameObject.AddComponent<ChangeCursor>();
        limited.limitObj = Ui.Panel(l, "LimitTip", false);
        Ui.Label(limited.limitObj.transform, "Text", "首次登录需完善账号信息");
        Ui.Button(l, "ForgotPasswordButton", "忘记密码", manage.OpenFogotPassword);
        Ui.Button(l, "ExitButton", "退出", manage.ExitApplication);
        manageGo.AddComponent<InputFieldTab>().inputFields.AddRange(new[] { manage.phoneText, manage.passwordText });

        // register panel: the first login changes the account's name and password with an SMS code;
        // CheckInputField checks each field as it is left and enables the confirm button when all pass
        var r = register.transform;
        Ui.Panel(r, "单位名称");
        var check = register.AddComponent<CheckInputField>();
        var fields = new (string name, UnityEngine.Events.UnityAction<string> set, InputField.ContentType type, int min, int max)[]
        {
            ("RegisterAccount", manage.RegisterGetAccount, InputField.ContentType.Standard, 1, 20),
            ("RegisterUserName", manage.RegisterGetName, InputField.ContentType.Standard, 8, 20),
            ("RegisterOldPassword", null, InputField.ContentType.Password, 8, 20),
            ("RegisterPassword", manage.RegisterGetPassword, InputField.ContentType.Password, 8, 20),
            ("RegisterConfirmPassword", manage.RegisterGetConfirmPassword, InputField.ContentType.Password, 8, 20),
            ("RegisterPhone", manage.RegisterGetPhone, InputField.ContentType.Standard, 11, 11),
            ("RegisterCode", manage.RegisterGetCode, InputField.ContentType.IntegerNumber, 6, 6),
        };
        var registerIF = new InputField[fields.Length];
        for (int i = 0; i < fields.Length; i++)
        {
            int index = i;
            var field = Ui.Field(r, fields[i].name, fields[i].set, fields[i].type);
            field.onEndEdit.AddListener(_ => check.CheckInputFieldLimit(index));
            var prompt = Ui.Panel(field.transform, "RedPrompt", false);
            check.inputFieldsList.Add(new InputFieldType
            {
                inputField = field, minLimit = fields[i].min, maxLimit = fields[i].max,
                redPrompt = prompt, greenPrompt = Ui.Panel(field.transform, "GreenPrompt", false),
                promptText = Ui.Label(prompt.transform, "PromptText", ""),
            });
            registerIF[i] = field;
        }
        check.inputFieldsList[1].isGetUser = true;
        check.inputFieldsList[2].isPassword = true;
        check.inputFieldsList[4].isAgree = true;
        check.inputFieldsList[4].isAgreeInputField = registerIF[3];
        check.inputFieldsList[5].isMobile = true;
        manage.RegisterIF = registerIF;
        var registerCode = Ui.Button(r, "RegisterGetCodeButton", "获取验证码", manage.RegisterRequestCodeBtn);
        check.agreeToggle = Ui.Toggle(r, "AgreeToggle", "我已阅读并同意服务协议", check.OnClickAgreePanelToggle);
        check.agreePanel = Ui.Panel(r, "AgreePanel", false);
        Ui.Label(check.agreePanel.transform, "Text", "服务协议");
        Ui.Button(check.agreePanel.transform, "AgreeCloseButton", "关闭", check.CancelAgreePanel);
        Ui.Button(r, "AgreementButton", "服务协议", check.OpenAgreePanel);
        check.finishButton = Ui.Button(r, "RegisterConfirmButton", "确定", manage.Gotit).gameObject;
        Ui.Button(r, "RegisterBackButton", "返回", manage.OpenLogin);

        var f = forgot.transform;
        manage.FogotPasswordIF = new[]
        {
            Ui.Field(f, "ForgotUserName", manage.ForgetUserName),
            Ui.Field(f, "ForgotPhone", manage.ForgetGetPhone),
            Ui.Field(f, "ForgotCode", manage.ForgetGetCode),
            Ui.Field(f, "ForgotPassword", manage.ForgetGetPassword, InputField.ContentType.Password),
        };
        // the user name filled in from the dongle serial (NetworkManager, Adress.GetUserName) is handed on as it changes
        manage.FogotPasswordIF[0].onValueChanged.AddListener(manage.ForgetUserName);
        var forgotCode = Ui.Button(f, "ForgotGetCodeButton", "获取验证码", manage.FogotPasswordRequestCodeBtn);
        Ui.Button(f, "ForgotConfirmButton", "确定", manage.ForgotGotit);
        Ui.Button(f, "ForgotBackButton", "返回", manage.GotItAgain);
        manage.allCodeBtn = new[] { registerCode.gameObject, forgotCode.gameObject };

        // 飞机智造: the server edition's USB-serial login
        var server = Ui.Canvas(null, "飞机智造", 0f);
        var usbLogin = server.AddComponent<UsbLoginComponent>();
        usbLogin.Input_SNCode = Ui.Field(server.transform, "SNCode");
        usbLogin.Btn_Login = Ui.Button(server.transform, "UsbLoginButton", "登录");
        Ui.Button(server.transform, "UsbExitButton", "退出", usbLogin.ExitApplication);

        // 竞赛模拟: the department and ProDLC editions' canvas
        Ui.Canvas(null, "竞赛模拟", 0f);
        var switcher = new GameObject("UISwitcher").AddComponent<UISwitcher_Login>();
        switcher.departmentModeObj = DepartmentLauncher(pro.transform);
        UpdateIcon();   // the DLC edition's update icon: Start/UpdateIcon.cs
    }
}
