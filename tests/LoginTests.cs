// The login scene's jobs, against the server stand-in, behind the licence check.
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[Collection("server")]
public class LoginTests
{
    static ServerFixture server;
    public LoginTests(ServerFixture server)
    {
        LoginTests.server = server;
        server.Post("/test/reset", "");
        server.Post("/test/accounts", "{\"username\":\"pilot0001\",\"password\":\"secret123\",\"phone\":\"13912345678\"}");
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
        Assert.Contains("/system/device/editByClientVersionAndClientName", server.Console);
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
}
