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
    readonly int mark;   // where this test's part of the server's console begins
    const string Suggest = "你好，这是我的飞行数据，请帮我分析一下。";
    static readonly string Grade = Path.Combine(Application.streamingAssetsPath, "aircraftGrade.json");

    public AiTests(ServerFixture fixture)
    {
        server = fixture;
        mark = server.Console.Length;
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
        game.Run("type " + field + " " + question, "click " + button, "wait 1", "wait 5", "show");   // typed out at one or two frames a letter

    static string[] Messages => DialogueManager.Instance.GetCurrentMessages().ToArray();
    static string[] Titles => DialogueManager.Instance.GetSortedDialogues().Select(d => d.title).ToArray();
    int Asked(string path) => server.Console.Substring(mark).Split('\n').Count(l => l.Contains("POST " + path + " -> 200"));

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

    static string[] Listed(string shown) =>
        shown.Split('\n').Where(l => l.Contains("NormalView/TitleText | Button")).Select(l => l.Split('"')[1]).ToArray();

    [Fact]
    public void ConversationsNewRenameSearchDeleteKeptAcrossStartsAndLockedWhileAnswering()
    {
        string saved;
        using (var game = MainPage())
        {
            Assert.Contains("Canvas-Chat/SmallChatPanel/Root/SendMsgBtn", game.Run("key M", "wait 0.1", "show"));
            Assert.Equal(new[] { "新对话 1" }, Titles);
            game.Run("type MsgInput 什么是升力", "click SendMsgBtn", "click SmallNewChatBtn", "click FullScreenBtn", "wait 0.1");
            Assert.True(GlobalSetting.Locked && DialogueManager.Instance.IsAniPlaying);
            Assert.Equal(new[] { "什么是升力" }, Titles);
            Assert.Contains("SmallInfo-LLM(Clone)/Base/Text | Text \"你问的是：“什么是升力”。\"", game.Run("wait 1", "wait 3", "show"));
            Assert.False(GlobalSetting.Locked);
            game.Run("click SmallNewChatBtn");
            Ask(game, "MsgInput", "SendMsgBtn", "机翼怎么设计");
            Assert.Equal(new[] { "机翼怎么设计", "什么是升力" }, Titles);

            var shown = game.Run("click FullScreenBtn", "wait 0.5", "click EditBtn", "wait 0.1", "type NameInput 机翼讨论", "show");
            Assert.Equal(new[] { "机翼讨论", "什么是升力" }, Titles);
            Assert.Equal(new[] { "机翼讨论", "什么是升力" }, Listed(shown));
            Assert.Equal(new[] { "什么是升力" }, Listed(game.Run("type SearchInput 升力", "show")));
            Assert.Equal(new[] { "机翼讨论" }, Listed(game.Run("type SearchInput 设计", "show")));   // found by content
            Assert.Equal(2, Listed(game.Run("click ClearSearchBtn", "show")).Length);
            shown = game.Run("click DeleteBtn", "show");
            Assert.Equal(new[] { "什么是升力" }, Listed(shown));
            saved = File.ReadAllText(Path.Combine(Application.persistentDataPath, "dialogueData.json"));
        }
        using var next = MainPage(saved);
        var again = next.Run("click AiButton", "wait 0.5", "show");
        Assert.Contains("SmallInfo-LLM(Clone)/Base/Text | Text \"你问的是：“什么是升力”。\"", again);
        Assert.Equal(new[] { "U:什么是升力", "M:你问的是：“什么是升力”。" }, Messages);
    }

    /// <summary>Runs a job with a test flight's grade file in place (as the test flight writes it), then puts back what was there.</summary>
    static void WithFlightGrade(System.Action job)
    {
        string original = File.Exists(Grade) ? File.ReadAllText(Grade) : null;
        File.WriteAllText(Grade, "{\"account\":\"pilot0001\",\"propertyTotalScore\":\"86.5\",\"trialFlightTime\":\"42.10\",\"landingAngle\":\"3.2\",\"trackFlyTwice\":0}");
        try { job(); }
        finally { if (original != null) File.WriteAllText(Grade, original); else File.Delete(Grade); }
    }
    const string Data = "你上传的飞行数据有 4 项：account=pilot0001，propertyTotalScore=86.5，trialFlightTime=42.10，landingAngle=3.2。";

    [Fact]
    public void SuggestionSendsFlightDataToTheAgentAndFollowUpsAskIt()
    {
        string saved;
        using (var game = MainPage())
        {
            game.Run("click AiButton");
            WithFlightGrade(() =>
            {
                var shown = game.Run("click SuggestBtn", "wait 1", "wait 6", "show");
                Assert.Contains("SmallInfo-LLM(Clone)/Base/Text | Text \"关于“" + Suggest + "”：" + Data + "\"", shown);
                Assert.Equal(DialogueType.AI_Agent, DialogueManager.Instance.GetCurrentDialogueType());
                Ask(game, "MsgInput", "SendMsgBtn", "着陆角合适吗");
                Assert.Equal(new[] { "U:" + Suggest, "M:关于“" + Suggest + "”：" + Data, "U:着陆角合适吗", "M:关于“着陆角合适吗”：" + Data }, Messages);
                Assert.Equal(2, Asked("/dev-api/system/aiInfo/analyze"));
                Assert.Equal(0, Asked("/dev-api/chat/completions"));
            });
            saved = File.ReadAllText(Path.Combine(Application.persistentDataPath, "dialogueData.json"));
        }
        // after a new start the analysis conversation asks on with the flight data it keeps
        using var next = MainPage(saved);
        next.Run("click AiButton");
        Ask(next, "MsgInput", "SendMsgBtn", "爬升呢");
        Assert.Equal("M:关于“爬升呢”：" + Data, Messages[5]);
    }

    [Fact]
    public void WithoutFlightDataBothPanelsSayItAndTakeTheNextQuestion()
    {
        const string NoData = "Text \"没有找到本地飞行数据，请先完成一次试飞再来分析。\"";
        string[] next = { "U:着陆角合适吗", "M:没有收到飞行数据，请先上传飞行数据" };   // asked on in the analysis, which has no data
        using var game = MainPage();
        Assert.Contains("SmallInfo-LLM(Clone)/Base/Text | " + NoData, game.Run("click AiButton", "click SuggestBtn", "wait 1", "wait 3", "show"));
        Assert.Equal(0, Asked("/dev-api/system/aiInfo/analyze"));   // nothing sent
        Ask(game, "MsgInput", "SendMsgBtn", "着陆角合适吗");
        Assert.Equal(next, Messages.Skip(2));

        game.Run("click SmallNewChatBtn", "click FullScreenBtn", "wait 0.5");
        Assert.Contains("Messages/Content/Info-LLM(Clone)/Base/Text | " + NoData, game.Run("click SuggestionButton", "wait 1", "wait 3", "show"));
        Ask(game, "InputField", "SendButton", "着陆角合适吗");
        Assert.Equal(next, Messages.Skip(2));
        Assert.False(GlobalSetting.Locked);
    }

    [Fact]
    public void TtsChatPageSendsAsksForAnalysisAndSwitchesItsPages()
    {
        using var game = MainPage();
        game.Run("click AiButton", "click FullScreenBtn", "wait 0.5");
        var shown = Ask(game, "InputField", "SendButton", "什么是迎角");
        Assert.Contains("Messages/Content/Info-LLM(Clone)/Base/Text | Text \"你问的是：“什么是迎角”。\"", shown);
        game.Run("type InputField", "click SendButton", "wait 1");   // an empty question is not sent
        Assert.Equal(2, Messages.Length);
        Assert.False(GlobalSetting.Locked);
        WithFlightGrade(() =>
        {
            shown = game.Run("click SuggestionButton", "wait 1", "wait 6", "show");
            Assert.Contains("Messages/Content/Info-LLM(Clone)/Base/Text | Text \"关于“" + Suggest + "”：" + Data + "\"", shown);
            Assert.Equal(new[] { Suggest.Substring(0, 15) + "...", "什么是迎角" }, Listed(shown));
        });

        var pages = Object.FindObjectOfType<Tea.Tea_TTS_UIControl>();
        Assert.Contains("RightPage/LeftOpenBtn | Button \">\"", game.Run("click LeftOpenBtn", "wait 0.6", "show"));
        Assert.Equal((0f, 0f), (pages.leftPage.anchoredPosition.x, pages.rightPage.sizeDelta.x));
        Assert.Contains("RightPage/LeftOpenBtn | Button \"<\"", game.Run("click LeftOpenBtn", "wait 0.6", "show"));
        Assert.Equal((150f, -300f), (pages.leftPage.anchoredPosition.x, pages.rightPage.sizeDelta.x));
        Assert.DoesNotContain("RightPage", game.Run("click SwitchMainPageBtn", "show"));
        Assert.Contains("RightPage/SendButton", game.Run("click SwitchMainPageBtn", "show"));
        Assert.DoesNotContain("Canvas-Chat", game.Run("click CloseChatBtn", "show"));
    }

    // titles from the first question, rename kept on an empty name or Esc, search in titles and contents regardless of
    // case, a question after deleting all starts a conversation, numbering goes on after a new start
    [Fact]
    public void StoreRulesTitlesRenameSearchDeleteAllNumbering()
    {
        string saved;
        using (var game = MainPage())
        {
            game.Run("click AiButton");
            Ask(game, "MsgInput", "SendMsgBtn", "How does LIFT change with airspeed");
            game.Run("click FullScreenBtn", "wait 0.5", "click EditBtn", "wait 0.1", "type NameInput");
            game.Run("click EditBtn", "wait 0.1");
            Input.HoldKey(KeyCode.Escape);
            game.Run("type NameInput 升力");
            Assert.Equal(new[] { "How does LIFT c..." }, Titles);
            Assert.Single(Listed(game.Run("type SearchInput AIRSPEED", "show")));
            Assert.Empty(Listed(game.Run("type SearchInput drag", "show")));

            var shown = game.Run("click ClearSearchBtn", "click DeleteAllBtn", "show");
            Assert.Contains("RightPage/Title | TMP_Text \"无对话\"", shown);
            Assert.Empty(Titles);
            Ask(game, "InputField", "SendButton", "什么是失速以及怎样从失速中改出");
            Assert.Equal(new[] { "什么是失速以及怎样从失速中改出" }, Titles);
            Assert.Equal(new[] { "U:什么是失速以及怎样从失速中改出", "M:你问的是：“什么是失速以及怎样从失速中改出”。" }, Messages);
            game.Run("click NewDialogueBtnLeft");
            Assert.Equal("新对话 1", Titles[0]);
            saved = File.ReadAllText(Path.Combine(Application.persistentDataPath, "dialogueData.json"));
        }
        using var next = MainPage(saved);
        next.Run("click AiButton", "click SmallNewChatBtn");
        Assert.Equal(new[] { "新对话 3", "新对话 1", "什么是失速以及怎样从失速中改出" }, Titles);
    }

    // the editor opens the chat with the M key; its editor login calls the dongle check, so it runs as a process
    [Fact]
    public void EditorOpensChatWithMKey()
    {
        var text = GameProcess.Run("type Account pilot0001\ntype Password secret123\nclick EditorLoginButton\nwait 1\nclick EditorPlaneButton\nwait 0.1\nshow\nkey M\nwait 0.1\nshow\n");
        var shows = text.Split("scene: ");
        Assert.True(shows.Length >= 3, text);
        Assert.StartsWith("EditPlane", shows[^2]);
        Assert.DoesNotContain("Canvas-Chat", shows[^2]);
        Assert.Contains("chatRoot/Canvas-Chat/SmallChatPanel/Root/SendMsgBtn | Button \"发送\"", shows[^1]);
    }
}
