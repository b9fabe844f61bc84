// The small scripts that the scenes hold beside their main jobs: the password eye, the cursor hint, the HUD, the
// letterbox bars, the mesh export, the VR switch, each where its scene set-up puts it.
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class HelperScriptsTests
{
    [Fact]
    public void PasswordEyeShowsAndHidesThePassword()
    {
        using var game = new GameRun();
        Assert.Contains("LoginPanel/Password | InputField \"*********\"", game.Run("type Password secret123", "show"));
        Assert.Contains("LoginPanel/Password | InputField \"secret123\"", game.Run("click ShowPasswordButton", "show"));
        Assert.Contains("LoginPanel/Password | InputField \"*********\"", game.Run("click ShowPasswordButton", "show"));
    }

    [Fact]
    public void CursorHintShowsWhileThePointerIsOverTheLimitedButton()
    {
        using var game = new GameRun();
        var button = TextPlayer.Find("RegisterButton");
        ExecuteEvents.Execute(button, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
        Assert.Contains("LoginPanel/LimitTip/Text | Text \"首次登录需完善账号信息\"", game.Run("show"));
        ExecuteEvents.Execute(button, new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler);
        Assert.DoesNotContain("LimitTip", game.Run("show"));
    }
}
