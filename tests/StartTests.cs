using System;
using System.IO;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartShowsLoginSceneThenDongleRefusalQuits()
    {
        var original = Console.Out; var input = Console.In;
        var output = new StringWriter();
        Console.SetOut(output);
        Console.SetIn(new StringReader("show\nwait 4\nshow\n"));
        try { Program.Main(new string[0]); }
        finally { Console.SetOut(original); Console.SetIn(input); UnityEngine.EngineLoop.Reset(); }
        var text = output.ToString();
        Assert.Contains("scene: 登录界面", text);
        Assert.Contains("无加密锁", text);
        Assert.Contains("Application.Quit", text);
        Assert.Equal(1, CountOf(text, "scene: "));
    }

    static int CountOf(string s, string part) => s.Split(part).Length - 1;

    [Fact]
    public void LoginPanelComesUpForDefaultEdition()
    {
        using var game = new GameRun();
        var shown = game.Run("show");
        Assert.Contains("scene: 登录界面", shown);
        Assert.Contains("LoginPanel/Account | InputField", shown);
        Assert.Contains("LoginPanel/Password | InputField", shown);
        Assert.Contains("LoginPanel/RememberPassword | Toggle", shown);
        Assert.Contains("LoginPanel/AutoLogin | Toggle", shown);
        foreach (var button in new[] { "LoginButton", "RegisterButton", "ForgotPasswordButton", "ExitButton" })
            Assert.Contains("LoginPanel/" + button + " | Button", shown);
        Assert.DoesNotContain("无加密锁", game.Output);
    }
}
