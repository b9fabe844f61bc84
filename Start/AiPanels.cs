// The AI assistant's small and big chat panels, held by the scenes that open them (MainPage, EditPlane):
// chatRoot/LogicAdd (the conversation store DialogueManager, both panel controllers, the flight-data agent UploadJson)
// and chatRoot/Canvas-Chat (the TTS chat page Tea_TTSChatSample with its bubbles Tea_TTS_ChatInfos, the small panel,
// the big panel with its page switcher Tea_TTS_UIControl, the busy tip). The big panel waits hidden (alpha 0) as the
// controllers refresh it; message and list-item prefabs are templates under the inactive chatRoot/Prefabs.
using Tea;
using TexDrawLib;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void AiPanels()
    {
        var root = new GameObject("chatRoot");
        var logic = new GameObject("LogicAdd");
        logic.transform.SetParent(root.transform, false);
        var prefabs = Ui.Panel(root.transform, "Prefabs", false).transform;
        var userMsg = Message(prefabs, "Info-User", "Info-User-Base", 900, 88.2f);
        Ui.Button(userMsg.transform, "CopyBtn", "复制");
        userMsg.AddComponent<UserInfoHandler>();
        var llmMsg = Message(prefabs, "Info-LLM", "Base", 1382, 146.3435f);
        var smallUserMsg = Message(prefabs, "SmallInfo-User", "Base", 420, 131.8f);
        var smallLlmMsg = Message(prefabs, "SmallInfo-LLM", "Base", 460, 188.7188f);
        Ui.Button(smallLlmMsg.transform, "CopyBtn", "复制");
        Ui.Button(smallLlmMsg.transform, "RefreshBtn", "重新输出");
        smallLlmMsg.AddComponent<SmallChatInfoHandle>();
        var item = Ui.Panel(prefabs, "DialogueItem");
        item.AddComponent<Image>();
        var li = item.AddComponent<DialogueListItem>();
        li.normalView = Ui.Panel(item.transform, "NormalView");
        var title = Ui.Panel(li.normalView.transform, "TitleText");
        title.AddComponent<Image>();
        title.AddComponent<Button>();
        li.titleText = TmpLabel(title.transform, "Text", "");
        li.editButton = Ui.Button(li.normalView.transform, "EditBtn", "重命名");
        li.DeleteButton = Ui.Button(li.normalView.transform, "DeleteBtn", "删除");
        li.editView = Ui.Panel(item.transform, "EditView", false);
        li.nameInputField = TmpField(li.editView.transform, "NameInput", "对话名称");

        var chat = Ui.Canvas(root.transform, "Canvas-Chat");
        var c = chat.transform;
        var small = logic.AddComponent<DialogueSmallChatPanelController>();
        small.SmallChatPanelRT = Rect(Ui.Panel(c, "SmallChatPanel"), -521, 480, 900);
        Ui.Group(small.SmallChatPanelRT.gameObject, 1f);
        var s = Ui.Panel(small.SmallChatPanelRT, "Root").transform;
        small.PullToggle = Ui.Toggle(s, "Toggle", "AI助手");
        small.PullToggle.gameObject.AddComponent<Image>();
        small.newDialogueBtnLeft = Ui.Button(s, "SmallNewChatBtn", "新对话");
        small.FullScreenBtn = Ui.Button(s, "FullScreenBtn", "全屏");
        small.CloseChatBtn = Ui.Button(s, "SmallCloseBtn", "关闭");
        small.messageContent = Scroll(s, "SmallMessages", 480, 750);
        small.newDialogueBtn = Ui.Button(small.messageContent.parent, "NewDialogueBtn", "开启新对话");
        small.MSG_InputField = TmpField(s, "MsgInput", "有什么问题尽管问我");
        small.SendMsgBtn = Ui.Button(s, "SendMsgBtn", "发送");
        small.SuggestBtn = Ui.Button(s, "SuggestBtn", "分析我的飞行数据");
        small.UserMessagePrefab = smallUserMsg;
        small.LLMMessagePrefab = smallLlmMsg;
        small.UserMsgBoxAdd = new Vector2(40, 100); small.UserMsgXMax = 420;
        small.LLMMsgBoxAdd = new Vector2(40, 128); small.LLMMsgXMax = 460;

        var big = logic.AddComponent<DialogueUIController>();
        big.BigChatPanel = Rect(Ui.Panel(c, "BigChatPanel"), 0, 1920, 1080);
        var bigGroup = Ui.Group(big.BigChatPanel.gameObject, 0f);
        bigGroup.interactable = true;
        big.SmallChatPanel = small.SmallChatPanelRT;
        small.BigChatPanelRT = big.BigChatPanel;
        var pages = big.BigChatPanel.gameObject.AddComponent<Tea_TTS_UIControl>();
        pages.mainPage = Ui.Panel(big.BigChatPanel, "MainPage");
        Ui.Button(big.BigChatPanel, "SwitchMainPageBtn", "对话页", pages.Button_SwitchMainPage);
        pages.leftPage = Rect(Ui.Panel(pages.mainPage.transform, "LeftPage"), 150, 300, 1080);
        var l = pages.leftPage.transform;
        big.newDialogueBtnLeft = Ui.Button(l, "NewDialogueBtnLeft", "新建对话");
        big.searchInputField = TmpField(l, "SearchInput", "搜索对话");
        big.clearSearchButton = Ui.Button(l, "ClearSearchBtn", "清除");
        big.DeleteAllBtn = Ui.Button(l, "DeleteAllBtn", "删除全部");
        big.dialogueListContent = Scroll(l, "DialogueList", 300, 900);
        big.dialogueItemPrefab = item;
        pages.rightPage = Rect(Ui.Panel(pages.mainPage.transform, "RightPage"), 150, -300, 0);
        pages.rightPage.anchorMin = Vector2.zero; pages.rightPage.anchorMax = Vector2.one;
        var r = pages.rightPage.transform;
        pages.leftOpenBtn = Ui.Button(r, "LeftOpenBtn", "<", pages.Button_SwitchLeftPage);
        pages.leftOpenAnimationCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        big.currentDialogueTitle = TmpLabel(r, "Title", "");
        big.ExitFullScreenBtn = Ui.Button(r, "ExitFullScreenBtn", "退出全屏");
        big.CloseChatBtn = Ui.Button(r, "CloseChatBtn", "关闭");
        big.messageContent = Scroll(r, "Messages", 1382, 682.2f);
        big.messageRT = (RectTransform)big.messageContent;
        big.newDialogueBtn = Ui.Button(big.messageContent.parent, "NewDialogueBtn", "开启新对话");
        big.UserMessagePrefab = userMsg;
        big.LLMMessagePrefab = llmMsg;

        var tts = chat.AddComponent<Tea_TTSChatSample>();
        Ui.Serialized(tts, "m_ApiToken", "scene-api-token");   // the Inspector's token; the real one is not in the repository
        Ui.Serialized(tts, "m_SystemPrompt", "你是飞行工坊的 AI 助手，回答飞机设计与飞行的问题。");
        Ui.Serialized(tts, "m_InputField", TmpField(r, "InputField", "有什么问题尽管问我"));
        Ui.Serialized(tts, "m_SendButton", Ui.Button(r, "SendButton", "发送"));
        tts.m_SuggestionButton = Ui.Button(r, "SuggestionButton", "分析我的飞行数据");
        var infos = chat.AddComponent<Tea_TTS_ChatInfos>();
        infos.prefab_Info_User = userMsg;
        infos.prefab_Info_LLM = llmMsg;
        infos.content = (RectTransform)big.messageContent;
        infos.UserInfoAdd = new Vector2(40, 57); infos.UserInfoXMax = 900;
        infos.LLMInfoAdd = new Vector2(40, 86); infos.LLMInfoXMax = 1382;

        var tip = Ui.Panel(c, "TipBox");
        tip.AddComponent<Image>();
        var load = Ui.Panel(tip.transform, "load").AddComponent<Image>();
        load.type = Image.Type.Filled;
        logic.AddComponent<UploadJson>();
        // last, so that the panels are refreshed while Canvas-Chat is still shown, before DialogueManager.Start hides it
        var manager = logic.AddComponent<DialogueManager>();
        manager.ChatRoot = chat;
        manager.TipBox = tip;

        var page = Object.FindObjectOfType<MainPageScript>();
        if (page != null) page.chatRoot = root;
        var editor = Object.FindObjectOfType<MainEditorScript>();
        if (editor != null) editor.chatRoot = root;
    }

    /// <summary>A message bubble: Base/Text (measured) and Base/TEXDraw (shown).</summary>
    static GameObject Message(Transform parent, string name, string baseName, float width, float height)
    {
        var go = Ui.Panel(parent, name);
        Rect(go, 0, width, height);
        var b = Ui.Panel(go.transform, baseName).transform;
        Rect(Ui.Label(b, "Text", "").gameObject, 0, width - 40, 30);
        Rect(Ui.Panel(b, "TEXDraw"), 0, width - 40, 30).gameObject.AddComponent<TEXDraw>();
        return go;
    }

    static RectTransform Rect(GameObject go, float x, float width, float height)
    {
        var rt = (RectTransform)go.transform;
        rt.anchoredPosition = new Vector2(x, 0);
        rt.sizeDelta = new Vector2(width, height);
        return rt;
    }

    /// <summary>A scroll view; returns its content.</summary>
    static Transform Scroll(Transform parent, string name, float width, float height)
    {
        var view = Ui.Panel(parent, name).AddComponent<ScrollRect>();
        view.content = Rect(Ui.Panel(view.transform, "Content"), 0, width, height);
        return view.content;
    }

    static TextMeshProUGUI TmpLabel(Transform parent, string name, string text)
    {
        var t = Ui.Panel(parent, name).AddComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    static TMP_InputField TmpField(Transform parent, string name, string placeholder)
    {
        var go = Ui.Panel(parent, name);
        go.AddComponent<Image>();
        var f = go.AddComponent<TMP_InputField>();
        f.placeholder = TmpLabel(go.transform, "Placeholder", placeholder);
        f.textComponent = TmpLabel(go.transform, "Text", "");
        return f;
    }
}
