// The login scene's jobs, against the server stand-in. In-process runs start behind the licence check (GameRun);
// runs that meet the dongle refusal, or that need a new start, run the built game as a process (GameProcess).
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[Collection("server")]
public class LoginTests
{
    static ServerFixture server;
    public LoginTests(ServerFixture fixture)
    {
        server = fixture;
        server.Post("/test/reset", "");
        server.Post("/test/accounts", "{\"username\":\"pilot0001\",\"password\":\"secret123\",\"phone\":\"13912345678\",\"snCode\":\"1234\"}");
    }

    static void AssertScene(GameRun game, string scene)
    {
        var shown = game.Run("show");
        Assert.True(Regex.Match(shown, "scene: (.*)").Groups[1].Value.Trim() == scene, game.Output + server.Console);
    }

    [Fact]
    public void AccountLoginRegistersDeviceThenOpensMainPage()
    {
        using var game = new GameRun();
        game.Run("type Account pilot0001", "type Password secret123", "click LoginButton", "wait 1");
        AssertScene(game, "MainPage");
        Assert.Contains("POST /dev-api/system/device/editByClientVersionAndClientName -> 200", server.Console);
    }

    [Fact]
    public void PasswordRuleRefusesBeforeAnyRequest()
    {
        using var game = new GameRun();
        var before = server.Console.Length;
        game.Run("type Account pilot0001", "type Password ab c", "click LoginButton", "wait 1");
        AssertScene(game, "登录界面");
        Assert.Equal("密码由8-20位字符组成，不能有空格！", NetworkManager.Instance.returnInfo);
        Assert.DoesNotContain("user/login", server.Console.Substring(before));
    }

    [Fact]
    public void WrongPasswordStaysOnLogin()
    {
        using var game = new GameRun();
        game.Run("type Account pilot0001", "type Password wrongpass1", "click LoginButton", "wait 1");
        AssertScene(game, "登录界面");
    }

    [Fact]
    public void UnregisteredAccountOpensRegisterPanel()
    {
        using var game = new GameRun();
        var shown = game.Run("type Account newpilot01", "type Password secret123", "click LoginButton", "wait 1", "show");
        Assert.Contains("RegisterPanel/RegisterUserName", shown);
        Assert.DoesNotContain("LoginPanel/LoginButton", shown);
    }

    // The editor login calls the dongle check itself: run as from the console, the login goes through in the three
    // seconds before the refusal ends the program.
    [Theory]
    [InlineData("None")]
    [InlineData("PersonalFTD")]
    public void EditorLoginMeetsDongleRefusalYetReachesMainPageBeforeQuit(string edition)
    {
        var text = GameProcess.Run("type Account pilot0001\ntype Password secret123\nclick EditorLoginButton\nwait 1\nshow\nwait 3\nshow\n", "--edition " + edition);
        Assert.Contains("scene: MainPage", text);
        Assert.Contains("无加密锁", text);
        Assert.Contains("Application.Quit", text);
        Assert.Single(Regex.Matches(text, "scene: "));
    }

    [Fact]
    public void ManageEditionEditorLoginSkipsDongle()
    {
        using var game = new GameRun(ProjectEnum.ThirdParty);
        game.Run("type Account pilot0001", "type Password secret123", "click EditorLoginButton", "wait 1");
        AssertScene(game, "MainPage");
    }

    [Fact]
    public void RememberedCredentialsLogInAutomaticallyOnNextStart()
    {
        using var game = new GameRun();
        game.Run("click RememberPassword", "click AutoLogin", "type Account pilot0001", "type Password secret123", "click LoginButton", "wait 1");
        AssertScene(game, "MainPage");
        Assert.Equal(1, PlayerPrefs.GetInt("AutoLogin"));
        var next = GameProcess.Run("wait 1\nshow\n", "", game.DataDir);
        Assert.Contains("scene: MainPage", next);
    }

    [Fact]
    public void LauncherHandOffMeetsDongleRefusal()
    {
        string uuid = Path.Combine(GameProcess.StreamingAssets, "uuId.json");
        Directory.CreateDirectory(GameProcess.StreamingAssets);
        File.WriteAllText(uuid, "{\"username\":\"pilot0001\",\"password\":\"secret123\",\"uuId\":\"u-1\",\"token\":\"t-1\",\"phone\":\"13912345678\"}");
        try
        {
            var text = GameProcess.Run("wait 1\nshow\nwait 3\n", "--edition IHMI");
            Assert.Contains("scene: MainPage", text);
            Assert.Contains("无加密锁", text);
            Assert.Contains("Application.Quit", text);
        }
        finally { File.Delete(uuid); }
    }

    // The first login of an account made with an activation code (department edition: personal login) opens the
    // register panel; the new name and password need an SMS code, then they log in. Run as a process: the login calls
    // the dongle check, so all of it happens in the three seconds before the refusal ends the program.
    [Fact]
    public void FirstLoginChangesNameAndPasswordWithSmsCode()
    {
        server.Post("/test/accounts", "{\"username\":\"firstuser1\",\"password\":\"activate1\",\"registered\":false}");
        using var game = new GameProcess("--edition ProDepartment");
        game.Send("type Account firstuser1\ntype Password activate1\nclick EditorLoginButton\nwait 0.2\n" +
                  "type RegisterAccount firstuser1\ntype RegisterUserName newpilot99\ntype RegisterOldPassword activate1\n" +
                  "type RegisterPassword newpass123\ntype RegisterConfirmPassword newpass123\ntype RegisterPhone 13912345670\n" +
                  "click AgreeToggle\nclick RegisterGetCodeButton\nwait 1");
        string code = server.SmsCode("13912345670");
        game.Send("type RegisterCode " + code + "\nclick RegisterConfirmButton\nwait 0.2\nshow\nclick EditorLoginButton\nwait 0.2\nshow");
        var text = game.Finish();
        Assert.Contains("LoginPanel/Account | InputField \"newpilot99\"", text);
        Assert.Contains("scene: MainPage", text);
    }

    [Fact]
    public void RegisterFieldRulesAndNameUniqueness()
    {
        server.Post("/test/accounts", "{\"username\":\"takenname1\",\"password\":\"secret123\"}");
        using var game = new GameRun();
        var shown = game.Run("click RegisterButton", "type RegisterUserName 12345678", "type RegisterPhone 12345", "show");
        Assert.Contains("新名称8-20位英文字母或数字，不能是纯数字", shown);
        Assert.Contains("这可不是手机号", shown);
        shown = game.Run("wait 0.5", "type RegisterUserName takenname1", "wait 0", "wait 1.5", "show");   // each name's answer before the next step: the check reads it 1 s later
        Assert.Contains("用户名已被使用", shown);
        shown = game.Run("click RegisterGetCodeButton", "show");
        Assert.Equal("请输入有效的手机号！", NetworkManager.Instance.returnInfo);
        Assert.Contains("RegisterConfirmButton | Button \"确定\" (not interactable)", shown);
    }

    [Fact]
    public void ForgotPasswordWithTheFilledInNameRefusesWrongAndStaleCodesThenNewPasswordWorks()
    {
        using var game = new GameRun();
        var shown = game.Run("click ForgotPasswordButton", "wait 0.5", "show");
        Assert.Contains("ForgotUserName | InputField \"pilot0001\"", shown);
        game.Run("type ForgotPhone 13912345678", "click ForgotGetCodeButton", "wait 0.5");
        var code = server.SmsCode("13912345678");
        game.Run("type ForgotCode 000000", "type ForgotPassword newsecret9", "click ForgotConfirmButton", "wait 0.5");
        Assert.Contains("ForgotPasswordPanel", game.Run("show"));
        server.Post("/test/sms/13912345678/expire", "");
        game.Run("type ForgotCode " + code, "click ForgotConfirmButton", "wait 0.5");
        Assert.Contains("ForgotPasswordPanel", game.Run("show"));
        game.Run("click ForgotGetCodeButton", "wait 0.5");
        while (server.SmsCode("13912345678") == code) System.Threading.Thread.Sleep(20);
        game.Run("type ForgotCode " + server.SmsCode("13912345678"), "click ForgotConfirmButton", "wait 0.5");
        shown = game.Run("show");
        Assert.Contains("LoginPanel/LoginButton", shown);
        game.Run("type Account pilot0001", "type Password newsecret9", "click LoginButton", "wait 1");
        AssertScene(game, "MainPage");
    }

    [Fact]
    public void ExitButtonQuits()
    {
        var text = GameProcess.Run("click ExitButton\nshow\n");
        Assert.Contains("Application.Quit", text);
        Assert.DoesNotContain("scene: ", text);
    }

    [Fact]
    public void LogoutEndsTheSession()
    {
        using var game = new GameRun();
        game.Run("type Account pilot0001", "type Password secret123", "click LoginButton", "wait 1", "click LogoutButton", "wait 0.5");
        Assert.Contains("GET /dev-api/vue/user/logout -> 200", server.Console);
    }

    [Theory]
    [InlineData(ProjectEnum.Server, "飞机智造 | CanvasGroup alpha 1")]
    [InlineData(ProjectEnum.ProDepartment, "竞赛模拟 | CanvasGroup alpha 1")]
    public void LoginPanelChosenPerEdition(ProjectEnum edition, string expected)
    {
        using var game = new GameRun(edition);
        Assert.Contains(expected, game.Run("show"));
    }

    // The server edition fills the serial from the dongle check (which refuses, as from the console).
    [Fact]
    public void UsbSerialLoginOpensMainPage()
    {
        var text = GameProcess.Run("show\nclick UsbLoginButton\nwait 0.5\nshow\n", "--edition Server");
        Assert.Contains("SNCode | InputField \"1234\"", text);
        Assert.Contains("scene: MainPage", text);
        Assert.Contains("无加密锁", text);
    }

    [Fact]
    public void ServiceWatchdogSendsExpiredAccountBackToLogin()
    {
        using var game = new GameRun(ProjectEnum.Server);
        game.Run("type SNCode 1234", "click UsbLoginButton", "wait 1");
        AssertScene(game, "MainPage");
        game.Run("wait 11");
        Assert.Contains("POST /dev-api/professional/verifyAccount -> 200", server.Console);
        AssertScene(game, "MainPage");
        server.Post("/test/accounts/pilot0001", "{\"status\":\"1\"}");
        var shown = game.Run("wait 11", "show");
        Assert.Contains("ExitPromptText | Text \"账号已到期\\n点击确认退出\"", shown);
        game.Run("click PromptSureButton", "wait 0.2");
        AssertScene(game, "登录界面");
    }
}
