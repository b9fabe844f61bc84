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
        Ui.Button(l, "LoginButton", "登录", manage.Log);
        Ui.Button(l, "EditorLoginButton", "账号登录", manage.EditorLog);
        Ui.Button(l, "RegisterButton", "注册", manage.Register);
        Ui.Button(l, "ForgotPasswordButton", "忘记密码", manage.OpenFogotPassword);
        Ui.Button(l, "ExitButton", "退出", manage.ExitApplication);
        manageGo.AddComponent<InputFieldTab>().inputFields.AddRange(new[] { manage.phoneText, manage.passwordText });

        var r = register.transform;
        Ui.Panel(r, "单位名称");
        manage.RegisterIF = new[]
        {
            Ui.Field(r, "RegisterUserName", manage.RegisterGetName),
            Ui.Field(r, "RegisterPassword", manage.RegisterGetPassword, InputField.ContentType.Password),
            Ui.Field(r, "RegisterConfirmPassword", manage.RegisterGetConfirmPassword, InputField.ContentType.Password),
            Ui.Field(r, "RegisterPhone", manage.RegisterGetPhone),
            Ui.Field(r, "RegisterCode", manage.RegisterGetCode),
        };
        var registerCode = Ui.Button(r, "RegisterGetCodeButton", "获取验证码", manage.RegisterRequestCodeBtn);
        Ui.Button(r, "RegisterConfirmButton", "确定", manage.Gotit);
        Ui.Button(r, "RegisterBackButton", "返回", manage.OpenLogin);

        var f = forgot.transform;
        manage.FogotPasswordIF = new[]
        {
            Ui.Field(f, "ForgotUserName", manage.ForgetUserName),
            Ui.Field(f, "ForgotPhone", manage.ForgetGetPhone),
            Ui.Field(f, "ForgotCode", manage.ForgetGetCode),
            Ui.Field(f, "ForgotPassword", manage.ForgetGetPassword, InputField.ContentType.Password),
        };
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
        switcher.departmentModeObj = Ui.Panel(pro.transform, "DepartmentMode", false);
    }
}
