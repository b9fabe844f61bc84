using Xunit;

public class StartTests
{
    [Fact]
    public void StartShowsLoginSceneThenDongleRefusalQuits()
    {
        var text = GameProcess.Run("show\nwait 4\nshow\n");
        Assert.Contains("scene: 登录界面", text);
        Assert.Contains("LoginPanel/LoginButton | Button", text);
        Assert.Contains("无加密锁", text);
        Assert.Contains("Application.Quit", text);
        Assert.Single(System.Text.RegularExpressions.Regex.Matches(text, "scene: "));
    }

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
