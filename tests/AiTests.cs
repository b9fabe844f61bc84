// The AI assistant on the main page, after the server edition's USB-serial login behind the licence check (GameRun):
// the small and big chat panels, the conversation store (dialogueData.json), the flight-data agent, the TTS chat
// page's buttons and pages, against the server stand-in's model and agent.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[Collection("server")]
public class AiTests
{
    static ServerFixture server;
    const string Suggest = "你好，这是我的飞行数据，请帮我分析一下。";
    static readonly string Grade = Path.Combine(Application.streamingAssetsPath, "aircraftGrade.json");

    public AiTests(ServerFixture fixture)
    {
        server = fixture;
        server.Post("/test/reset", "");
        server.Post("/test/accounts", "{\"username\":\"pilot0001\",\"password\":\"secret123\",\"snCode\":\"1234\"}");
    }

    static GameRun MainPage(string dialogueData = null)
    {
        var game = new GameRun(ProjectEnum.Server);
        if (dialogueData != null) File.WriteAllText(Path.Combine(game.DataDir, "dialogueData.json"), dialogueData);
        game.Run("type SNCode 1234", "click UsbLoginButton", "wait 1", "wait 1", "click BaseButton");
        return game;
    }

    /// <summary>Types a question, sends it, waits for the answer and its typing out; returns what is shown then.</summary>
    static string Ask(GameRun game, string field, string button, string question) =>
        game.Run("type " + field + " " + question, "click " + button, "wait 1", "wait 3", "show");

    static string[] Messages => DialogueManager.Instance.GetCurrentMessages().ToArray();
    static string[] Titles => DialogueManager.Instance.GetSortedDialogues().Select(d => d.title).ToArray();
    static int Asked(string path) => server.Console.Split('\n').Count(l => l.Contains("POST " + path + " -> 200"));

    [Fact]
    public void AsksInSmallAndBigPanelTypesAnswerOutCopiesAndReplays()
    {
        using var game = MainPage();
        game.Run("click AiButton");
        var shown = Ask(game, "MsgInput", "SendMsgBtn", "什么是升力");
        Assert.Contains("SmallMessages/Content/SmallInfo-LLM(Clone)/Base/Text | Text \"你问的是：“什么是升力”。\"", shown);
        game.Run("type MsgInput", "click SendMsgBtn", "wait 1");   // an empty question is not sent
        Assert.Equal(2, Messages.Length);
        Assert.Equal(1, Asked("/dev-api/chat/completions"));

        game.Run("click FullScreenBtn", "wait 0.5");
        shown = Ask(game, "InputField", "SendButton", "怎样提高升阻比");
        Assert.Contains("Messages/Content/Info-LLM(Clone)/Base/Text | Text \"你问的是：“怎样提高升阻比”。这是本次对话的第 2 个问题。\"", shown);
        Assert.Equal(new[] { "U:什么是升力", "M:你问的是：“什么是升力”。", "U:怎样提高升阻比", "M:你问的是：“怎样提高升阻比”。这是本次对话的第 2 个问题。" }, Messages);
        game.Run("click Info-User(Clone)/CopyBtn");
        Assert.Equal("什么是升力", GUIUtility.systemCopyBuffer);

        game.Run("click ExitFullScreenBtn", "wait 0.5", "click SmallInfo-LLM(Clone)/CopyBtn");
        Assert.Equal("你问的是：“什么是升力”。", GUIUtility.systemCopyBuffer);
        shown = game.Run("click SmallInfo-LLM(Clone)/RefreshBtn", "wait 0.1", "show");
        Assert.Contains("SmallInfo-LLM(Clone)/RefreshBtn | Button \"重新输出\" (not interactable)", shown);
        Assert.DoesNotContain("Text \"你问的是：“什么是升力”。\"", shown);
        Assert.True(GlobalSetting.Locked);
        shown = game.Run("wait 1", "show");
        Assert.Contains("SmallInfo-LLM(Clone)/Base/Text | Text \"你问的是：“什么是升力”。\"", shown);
        Assert.False(GlobalSetting.Locked);
    }
}
