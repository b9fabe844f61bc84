/*
 * Drives a side chat panel that shows the current conversation kept by DialogueManager, takes user
 * input and shows model replies with a per-character reveal. A send or suggestion request adds the
 * user message to the dialogue, builds a user bubble and a "thinking" placeholder bubble, then
 * sets GlobalSetting.Locked so most buttons only show a wait tip. The reply callback stores the
 * text, and TypewriterEffect fills the placeholder and then calls DialogueManager.UnLock. Bubbles
 * are placed by hand: each one's y position is minus the summed heights of the bubbles above it,
 * and the content height is recomputed as bubbles resize. The new-dialogue button moves in and out
 * of the message list so that clearing the list does not destroy it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using Tea;
using TexDrawLib;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Video;
using LitJson;

public class DialogueSmallChatPanelController : MonoBehaviour 
{
    /// <summary>
    /// Set in Awake, so other scripts can reach this panel once it has awakened.
    /// </summary>
    public static DialogueSmallChatPanelController Instance;

    [Header("UI References")]
    public RectTransform           SmallChatPanelRT;            // 小聊天栏
    /// <summary>
    /// The CanvasGroups are read from the two panels in Start, then faded by ToggleFullScreen and
    /// reset by CloseSmallChatPanel.
    /// </summary>
    private CanvasGroup            smallCG;
    public RectTransform           BigChatPanelRT;              // 大聊天栏
    private CanvasGroup            bigCG;
    public Transform               messageContent;              // 消息列表内容区域
    private RectTransform          messageRT;
    public GameObject              LLMMessagePrefab;            // LLM 消息框预制体
    public GameObject              UserMessagePrefab;           // User 消息框预制体
    public Button                  newDialogueBtn;              // 新建会话按钮

    public Button                  newDialogueBtnLeft;          // 新建会话按钮左
    public Button                  FullScreenBtn;
    public Button                  CloseChatBtn;
    public Toggle                  PullToggle;

    public Sprite                  ArrowLeft;
    public Sprite                  ArrowRight;

    public Vector2                 UserMsgBoxAdd;
    public float                   UserMsgXMax;
    public Vector2                 LLMMsgBoxAdd;
    public float                   LLMMsgXMax;

    public TMP_InputField          MSG_InputField;
    public Button                  SendMsgBtn;
    public Button                  SuggestBtn;


    /// <summary>
    /// Fetched lazily from Tea_TTS_ChatInfos on the first user message.
    /// </summary>
    private ChatDeepSeek           m_ChatModel;                 // ai 模块

    /// <summary>
    /// The placeholder bubble made by AddTempLLMMsg, which ShowResponseContent and TypewriterEffect
    /// later fill with the reply.
    /// </summary>
    private GameObject             CurrentLLMDialogue;

    
    
    private void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        smallCG = SmallChatPanelRT.GetComponent<CanvasGroup>();
        bigCG = BigChatPanelRT.GetComponent<CanvasGroup>();
        messageRT = messageContent.GetComponent<RectTransform>();
        
        // 绑定新建会话按钮事件
        newDialogueBtn.onClick.AddListener(OnCreateNewDialogue);
        newDialogueBtnLeft.onClick.AddListener(OnCreateNewDialogue);
        CloseChatBtn.onClick.AddListener(CloseSmallChatPanel);
        
        PullToggle.onValueChanged.AddListener(OnPullValueChanged);
        
        // 绑定发送消息按钮
        SendMsgBtn.onClick.AddListener(SendMsg);
        
        // 绑定获取建议按钮
        SuggestBtn.onClick.AddListener(GetSuggestion);
        
        // 绑定全屏按钮
        FullScreenBtn.onClick.AddListener(ToggleFullScreen);
        

        // Opens the first dialogue in DialogueManager's sorted order if there is one; otherwise
        // the list stays as the scene built it.
        Dialogue d1 = DialogueManager.Instance.GetSortedDialogues().FirstOrDefault();
        if (d1 != null) LoadDialogue(d1.dialogueId);
    }

    
    /// <summary>
    /// Hides the panel's parent and restores both CanvasGroups to visible and clickable, so the
    /// next open does not start from a half-finished fade.
    /// </summary>
    private void CloseSmallChatPanel() 
    {
        SmallChatPanelRT.transform.parent.gameObject.SetActive(false);
        smallCG.alpha = 1;
        smallCG.blocksRaycasts = true;
        
        BigChatPanelRT.gameObject.SetActive(false);
        bigCG.alpha = 1;
        bigCG.blocksRaycasts = true;

        // Stopping coroutines ends any running reveal before it reaches its own UnLock, so the
        // unlock is done here instead.
        StopAllCoroutines();
        DialogueManager.Instance.UnLock();
    }

    
    
    private void OnDisable() 
    {
    }

    
    
    /// <summary>
    /// 全屏控制
    /// </summary>
    private void ToggleFullScreen()
    {
        if (GlobalSetting.Locked)
        {
            DialogueManager.Instance.ShowTip("请稍后操作");
            return;
        }
        
        // The small panel stops taking clicks at once, while the big panel only takes them after
        // its 0.2 s fade-in finishes.
        DOTween.To(() => smallCG.alpha, (x) => smallCG.alpha = x, 0, 0.2f);
        smallCG.blocksRaycasts = false;
        // When the fade completes, the big panel is activated, the small one is deactivated, and
        // the big panel's UI controller is initialised.
        DOTween.To(() => bigCG.alpha, (x) => bigCG.alpha = x, 1, 0.2f).OnComplete(() => 
        {
            bigCG.blocksRaycasts = true;
            BigChatPanelRT.gameObject.SetActive(true);
            SmallChatPanelRT.gameObject.SetActive(false);
            DialogueManager.Instance.dialogueUIController.Init();
        });
    }
    
    /// <summary>
    /// 侧拉托栏控制
    /// </summary>
    /// <param name="b"></param>
    private void OnPullValueChanged(bool b) 
    {
        if (GlobalSetting.Locked)
        {
            DialogueManager.Instance.ShowTip("请稍后操作");
            return;
        }
        
        // Slides the panel over 0.3 s to x 0 when the toggle is on and to x -521 when it is off,
        // swapping the arrow sprite. Only opening reloads the conversation.
        if (b) 
        {
            SmallChatPanelRT.DOAnchorPosX(0, 0.3f);
            PullToggle.GetComponent<Image>().sprite = ArrowLeft;
            Init();
        }
        else 
        {
            SmallChatPanelRT.DOAnchorPosX(-(521), 0.3f);
            PullToggle.GetComponent<Image>().sprite = ArrowRight;
        }
        
    }
        
        
    
    /// <summary>
    /// 打开侧栏时刷新布局
    /// </summary>
    public void Init() 
    {
        // With no dialogues at all, the list is emptied. The button is taken out first so the
        // destroy loop leaves it intact.
        Dialogue d1 = DialogueManager.Instance.GetSortedDialogues().FirstOrDefault();
        if (d1 != null) 
        {
            LoadDialogue(d1.dialogueId);
            return;
        }

        
        TakeAwayNewDialogueBtn();
        for (int i = messageContent.childCount - 1; i >= 0; i--)
            DestroyImmediate(messageContent.GetChild(i).gameObject);
        // The content height is not reset here, so the button only returns to the list if the
        // height left over is above 750.
        GiveBackNewDialogueBtn();
    }
    
    /// <summary>
    /// 发送消息至大模型
    /// </summary>
    private void SendMsg() 
    {
        if (GlobalSetting.Locked)
        {
            DialogueManager.Instance.ShowTip("请稍后操作");
            return;
        }
        
        
        // Input made only of whitespace is dropped before anything is stored or locked.
        if (string.IsNullOrEmpty(MSG_InputField.text.Trim())) 
        {
            Debug.Log("[Tea_TTSChatSample] 输入内容为空，取消发送");
            return;
        }

        // Vertical tabs become newlines. At most one trailing newline is then cut before trimming,
        // so "hi\n" becomes "hi".
        MSG_InputField.text = MSG_InputField.text.Replace("\v", "\n");
        string msg = "";
        if (MSG_InputField.text.EndsWith("\n")) 
        {
            msg = MSG_InputField.text.Substring(0, MSG_InputField.text.Length - 1);
        }
        else 
        {
            msg = MSG_InputField.text;
        }
        msg = msg.Trim();
        Debug.Log("[Tea_TTSChatSample] 发送消息: " + msg);

        // The message is stored before AddUserMsg runs, so the history AddUserMsg reads for the
        // chat model already ends with this message.
        DialogueManager.Instance.AddMessageToCurrentDialogue(msg, "U:");
        MSG_InputField.text = "";
        
        AddUserMsg(msg);

        AddTempLLMMsg();
        
        // The lock is set once the request is sent, and is released by UnLock at the end of
        // TypewriterEffect or when the panel closes.
        GlobalSetting.Locked = true;
    }

    /// <summary>
    /// 建议询问
    /// </summary>
    private void GetSuggestion() 
    {
        if (GlobalSetting.Locked)
        {
            DialogueManager.Instance.ShowTip("请稍后操作");
            return;
        }
        
        string msg = "你好，这是我的飞行数据，请帮我分析一下。";
        // A suggestion always starts a new dialogue of type GetSuggestion. Loading it clears the
        // list before the fixed prompt is added.
        string id = DialogueManager.Instance.CreateNewDialogue(null, DialogueType.GetSuggestion);
        LoadDialogue(id);
        DialogueManager.Instance.AddMessageToCurrentDialogue(msg, "U:");
        
        // offline = true makes AddUserMsg answer through UploadJson.UploadLocalJson instead of the
        // chat model.
        AddUserMsg(msg, true);

        AddTempLLMMsg();
        
        GlobalSetting.Locked = true;
    }

    
    
    /// <summary>
    /// 点击新建会话按钮时调用：创建新会话、切换当前会话并刷新 UI
    /// </summary>
    private void OnCreateNewDialogue()
    {
        if (GlobalSetting.Locked)
        {
            DialogueManager.Instance.ShowTip("请稍后操作");
            return;
        }
        
        string id = DialogueManager.Instance.CreateNewDialogue(null, DialogueType.Chat);
        LoadDialogue(id);
    }
    
    
    /// <summary>
    /// 加载指定会话记录，并将该会话排序到列表前面
    /// </summary>
    /// <param name="dialogueId"></param>
    public void LoadDialogue(string dialogueId)
    {
        // Switches DialogueManager's current dialogue, then rebuilds every bubble from its stored
        // messages.
        DialogueManager.Instance.SetCurrentDialogue(dialogueId);

        RefreshCurrentDialogue();
    }

    
    
    /// <summary>
    /// 获得当前对话的偏移量
    /// </summary>
    /// <returns></returns>
    private float CalculateOffset() 
    {
        // Sums the heights of every child except the new-dialogue button. That sum is where the
        // next bubble starts: with bubbles 150 and 200 high, the next one goes at y = -350.
        float offset = 0;
        foreach (RectTransform child in messageContent) 
        {
            if (child.name == "NewDialogueBtn")
                continue;
            offset += child.sizeDelta.y;
        }
        return offset;
    }
    
    
    /// <summary>
    /// 获得某个元素的偏移量
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    private float CalculateOffset(int index, bool hasBtn = false) 
    {
        // Does the same sum but only over children before index, so it gives the position of the
        // child at that index. hasBtn is not read.
        float offset = 0;
        for (int i = 0; i < index; i++) 
        {
            if (messageContent.GetChild(i).name == "NewDialogueBtn")continue;
            offset += messageContent.GetChild(i).GetComponent<RectTransform>().sizeDelta.y;
        }
        return offset;
    }
    
    
    /// <summary>
    /// 自动调整 Content 高度，使消息体始终在最下面
    /// </summary>
    private void AdjustContentHeight()
    {
        // Unlike CalculateOffset, this total includes the button when it is a child, plus 10 spare
        // units. It then tries to move the button back into the list.
        float totalHeight = 0;
        foreach (RectTransform child in messageContent)
        {
            totalHeight += child.sizeDelta.y;
        }
        
        GiveBackNewDialogueBtn();
        
        messageRT.sizeDelta = new Vector2(messageRT.sizeDelta.x, totalHeight + 10);
    }
    
    
    /// <summary>
    /// 移除切换按钮并置顶
    /// </summary>
    public void TakeAwayNewDialogueBtn() 
    {
        // Reparents the button under the enclosing ScrollRect, found even when inactive, and pins
        // it at (0,0). This keeps it out of the list while the list's children are destroyed.
        newDialogueBtn.transform.parent = messageRT.GetComponentInParent<ScrollRect>(true).transform;
        newDialogueBtn.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
    }
    
    /// <summary>
    /// 设置切换按钮到末尾
    /// </summary>
    public void GiveBackNewDialogueBtn() 
    {
        // The button only goes back into the list once the content is taller than 750. A short
        // list keeps it at the ScrollRect.
        if (messageRT.sizeDelta.y <= 750) return;
        
        newDialogueBtn.transform.parent = messageContent;
        newDialogueBtn.GetComponent<RectTransform>().anchoredPosition = new Vector2(8.5f, 0);
        newDialogueBtn.transform.localScale = Vector3.one;
    }
    
    
    /// <summary>
    /// 刷新 UI：清空 messageContent 下的所有子物体，然后根据当前会话数据动态实例化消息体
    /// </summary>
    public void RefreshCurrentDialogue()
    {
        // The order matters. The button is taken out before the children are destroyed, and the
        // height is reset to 750 so GiveBackNewDialogueBtn leaves it out until bubbles make the
        // list taller.
        TakeAwayNewDialogueBtn();
        for (int i = messageContent.childCount - 1; i >= 0; i--)
            DestroyImmediate(messageContent.GetChild(i).gameObject);
        messageRT.sizeDelta = new Vector2(messageRT.sizeDelta.x, 750);
                
        DialogueManager.Instance.GetSortedDialogues().FirstOrDefault(d => d.dialogueId == DialogueManager.Instance.CurrentDialogueId);
        // Each stored message starts with a role prefix: "U:" gives a user bubble, and any other
        // prefix gives a model bubble.
        List<string> messages = DialogueManager.Instance.GetCurrentMessages();
        int index = 0;
        foreach (string msg in messages)
        {
            float offset = CalculateOffset();
            
            GameObject go = Instantiate(msg.StartsWith("U:") ? UserMessagePrefab : LLMMessagePrefab, messageContent);
            
            RectTransform rt = go.GetComponent<RectTransform>();
            rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, -offset);

            // Keeps everything after the first colon, so a colon inside the message survives:
            // "M:a:b" gives "a:b".
            string msgReal = msg.Split(new[] { ':' }, 2)[1];
            var tmpText = go.GetComponentInChildren<Text>();
            tmpText.text = "";
            tmpText.text += msgReal;
            
            var texText = go.GetComponentInChildren<TEXDraw>();
            // The Text copy holds the raw text and is used for measuring. The TEXDraw copy shows
            // the text after GlobalSetting.FormatMsg.
            texText.text = GlobalSetting.FormatMsg(msgReal);

            // The bubble is never made shorter than the prefab's own height.
            float preferredHeight = tmpText.preferredHeight < rt.sizeDelta.y ? rt.sizeDelta.y : tmpText.preferredHeight;
            Vector2 sizeDelta = Vector2.zero;
            if (msg.StartsWith("U:")) 
            {
                // User text shorter than 30.8 keeps the prefab layout. Taller text gets full width
                // and top-left alignment.
                if (tmpText.preferredHeight < 30.8f) 
                {
                    sizeDelta = new Vector2(tmpText.preferredWidth, preferredHeight);
                    
                    sizeDelta.x = Mathf.Min(sizeDelta.x + UserMsgBoxAdd.x, UserMsgXMax);
                    sizeDelta.x = UserMsgXMax;
                }
                else 
                {
                    rt.sizeDelta = new Vector2(UserMsgXMax, rt.sizeDelta.y);
                    sizeDelta = new Vector2(tmpText.preferredWidth, tmpText.preferredHeight + UserMsgBoxAdd.y);
                    
                    sizeDelta.x = Mathf.Min(sizeDelta.x + UserMsgBoxAdd.x, UserMsgXMax);
                    sizeDelta.x = UserMsgXMax;
                    
                    tmpText.alignment = TextAnchor.UpperLeft;
                    texText.alignment = new Vector2(0, 1);
                }
            }
            else if (msg.StartsWith("M:")) 
            {
                // Model bubbles grow by LLMMsgBoxAdd and are capped at LLMMsgXMax. For example,
                // 400 + 40 with a cap of 420 gives a width of 420.
                sizeDelta = new Vector2(rt.sizeDelta.x, preferredHeight + LLMMsgBoxAdd.y);

                sizeDelta.x = Mathf.Min(sizeDelta.x + LLMMsgBoxAdd.x, LLMMsgXMax);
            }

            rt.sizeDelta = sizeDelta;
            
            // The fitter makes the TEXDraw's height follow its content. ResizeParent reads that
            // height a frame later.
            var csf = texText.gameObject.AddComponent<ContentSizeFitter>();
            csf.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            csf.SetLayoutVertical();
            
            // Passes the index this bubble has just taken and its role letter from the part before
            // the first colon.
            StartCoroutine(ResizeParent(rt, texText.GetComponent<RectTransform>(), messageContent.childCount - 1, msg.Split(':')[0]));
            index++;
        }
        
        // The first scroll uses heights from before the resize coroutines run. The second call,
        // after 0.2 s, scrolls again once they have resized the bubbles.
        CurrentDialogueGoToBottom();
        GiveBackNewDialogueBtn();
        Invoke(nameof(CurrentDialogueGoToBottom), 0.2f);
    }

    
    
    private IEnumerator ResizeParent(RectTransform parent, RectTransform son, int index, string pre) 
    {
        // Waits one frame so the text's size from its ContentSizeFitter is current before it is
        // read.
        yield return null;
        // Sets the bubble height from the text height with fixed constants. For a user bubble with
        // text 50.8 high: 131.8 + 50.8 - 30.8 = 151.8.
        if (pre == "U")
            parent.sizeDelta = new Vector2(parent.sizeDelta.x, 131.8f + son.sizeDelta.y - 30.8f);
        else
            parent.sizeDelta = new Vector2(parent.sizeDelta.x,
                188.7188f + (son.sizeDelta.y - 60));
        
        // The bubble is placed again below its predecessors, because resizing can change the
        // heights above it.
        float offset1 = CalculateOffset(index);
        parent.anchoredPosition = new Vector2(parent.anchoredPosition.x, -offset1);

        AdjustContentHeight();
    }

    
    /// <summary>
    /// 在 UI 列表中加入一条 user 消息
    /// </summary>
    /// <param name="msg"></param>
    private void AddUserMsg(string msg, bool offline = false)
    {
        // The new bubble goes under all existing bubbles.
        float offset = CalculateOffset();
        
        GameObject go = Instantiate(UserMessagePrefab, messageContent);
        RectTransform rt = go.GetComponent<RectTransform>();
        rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, -offset);

        Text tmpText = go.GetComponentInChildren<Text>();
        tmpText.text = "";
        tmpText.text += msg;
                
        TEXDraw texText = go.GetComponentInChildren<TEXDraw>();
        texText.text = (msg);

        float preferredHeight = tmpText.preferredHeight < rt.sizeDelta.y ? rt.sizeDelta.y : tmpText.preferredHeight;
        Vector2 sizeDelta;
        // Text that fits the prefab height keeps the default layout. Longer text widens the box to
        // UserMsgXMax, adds UserMsgBoxAdd.y to the height and aligns top-left.
        if (tmpText.preferredHeight < rt.sizeDelta.y) 
        {
            sizeDelta = new Vector2(tmpText.preferredWidth, preferredHeight);
            
            sizeDelta.x = Mathf.Min(sizeDelta.x + UserMsgBoxAdd.x, UserMsgXMax);
            sizeDelta.x = UserMsgXMax;
            
            rt.sizeDelta = sizeDelta;
            
            var csf = texText.gameObject.AddComponent<ContentSizeFitter>();
            csf.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            csf.SetLayoutVertical();
            
            StartCoroutine(ResizeParent(rt, texText.GetComponent<RectTransform>(), messageContent.childCount - 1, "U"));
        }
        else 
        {
            rt.sizeDelta = new Vector2(UserMsgXMax, rt.sizeDelta.y);
            sizeDelta = new Vector2(tmpText.preferredWidth, tmpText.preferredHeight + UserMsgBoxAdd.y);
            
            sizeDelta.x = Mathf.Min(sizeDelta.x + UserMsgBoxAdd.x, UserMsgXMax);
            sizeDelta.x = UserMsgXMax;
            
            tmpText.alignment = TextAnchor.UpperLeft;
            texText.alignment = new Vector2(0, 1);
            
            rt.sizeDelta = sizeDelta;
            
            var csf = texText.gameObject.AddComponent<ContentSizeFitter>();
            csf.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            csf.SetLayoutVertical();
            
            StartCoroutine(ResizeParent(rt, texText.GetComponent<RectTransform>(), messageContent.childCount - 1, "U"));
        }
                
        
        AdjustContentHeight();
        CurrentDialogueGoToBottom();

        // The dialogue id is captured now, so the reply can tell whether the user has switched
        // dialogues while waiting.
        if (m_ChatModel == null) m_ChatModel = Tea_TTS_ChatInfos.Instance.GetComponent<ChatDeepSeek>();
        string dialogueId = DialogueManager.Instance.CurrentDialogueId;
        System.Action<string> reply = r =>
        {
            // If the same dialogue is still shown, the reply is stored and revealed in the bubble.
            if (dialogueId == DialogueManager.Instance.CurrentDialogueId) { HandleResponse(r); return; }
            // 回复到达前已切换会话：存入提问的会话，不动当前界面
            string shown = DialogueManager.Instance.CurrentDialogueId;
            // Otherwise the reply is stored in the dialogue that asked by switching to it briefly,
            // then the shown dialogue is restored without rebuilding the UI.
            DialogueManager.Instance.SetCurrentDialogue(dialogueId);
            DialogueManager.Instance.AddMessageToCurrentDialogue(r, "M:");
            DialogueManager.Instance.SetCurrentDialogue(shown);
        };
        
        if (!offline)
        {
            // 发送消息至大模型
            if (DialogueManager.Instance.GetCurrentDialogueType() == DialogueType.Chat)
            {
                var messages = DialogueManager.Instance.GetCurrentMessages();
                m_ChatModel.PostMsg(msg, reply, messages);
            }
            else
            {
                GetComponent<UploadJson>().PostMsg(reply);
            }
        }
        else
        {
            GetComponent<UploadJson>().UploadLocalJson(reply);
        }
    }

    private void HandleResponse(string response)
    {
        // Only runs when the reply belongs to the dialogue still shown.
        Debug.Log(response);
        // 保存响应文本到当前会话
        DialogueManager.Instance.AddMessageToCurrentDialogue(response, "M:");
        
        ShowResponseContent(response);
    }
    
    private void AddTempLLMMsg() 
    {
        // Placed under the user bubble just added, and remembered in CurrentLLMDialogue for the
        // reply.
        float offset = CalculateOffset();
        
        GameObject go = Instantiate(LLMMessagePrefab, messageContent);
        CurrentLLMDialogue = go;
        RectTransform rt = go.GetComponent<RectTransform>();
        rt.anchoredPosition = new Vector2(rt.anchoredPosition.x, -offset);

        Text tmpText = go.GetComponentInChildren<Text>();
        tmpText.text = "";
        tmpText.text += "思考中...";
        var main = go.GetComponentInChildren<TEXDraw>();
        main.text = "思考中...";
        
        float preferredHeight = tmpText.preferredHeight < rt.sizeDelta.y ? rt.sizeDelta.y : tmpText.preferredHeight;
        Vector2 sizeDelta = new Vector2(rt.sizeDelta.x, preferredHeight + LLMMsgBoxAdd.y);

        sizeDelta.x = Mathf.Min(sizeDelta.x + LLMMsgBoxAdd.x, LLMMsgXMax);
        
        AdjustContentHeight();
    }

    
    
    /// <summary>
    /// 在 UI 列表中加入一条 ai 消息
    /// </summary>
    private void ShowResponseContent(string responseStr)
    {
        // The placeholder gets a ContentSizeFitter here, so its height can follow the text the
        // reveal writes into it.
        RectTransform rt = CurrentLLMDialogue.GetComponent<RectTransform>();
        TEXDraw texText = CurrentLLMDialogue.GetComponentInChildren<TEXDraw>();
        var csf = texText.gameObject.AddComponent<ContentSizeFitter>();
        csf.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        csf.SetLayoutVertical();
        
        StartCoroutine(ResizeParent(rt, texText.GetComponent<RectTransform>(), messageContent.childCount - 1, "M"));
        
        StartCoroutine(TypewriterEffect(responseStr));
    }

    private IEnumerator TypewriterEffect(string msg) 
    {
        // The bubble and its index are captured at the start, so the reveal keeps working on this
        // bubble even if the field is changed later.
        int index = messageContent.childCount - 1;
        GameObject CurrentLLMDialogue = this.CurrentLLMDialogue;
        RectTransform rt = CurrentLLMDialogue.GetComponent<RectTransform>();
        Text tmpText = CurrentLLMDialogue.GetComponentInChildren<Text>();
        tmpText.text = "";
        
        TEXDraw texText = CurrentLLMDialogue.GetComponentInChildren<TEXDraw>();
        
        tmpText.text = "";
        texText.text = "";
        
        float timer = 0;

        float previousHeight = rt.sizeDelta.y;

        // FormatPre runs on the whole reply before the reveal. FormatMsg runs only once, on the
        // finished text, after the loop.
        msg = GlobalSetting.FormatPre(msg);
        foreach (char c in msg) 
        {
            tmpText.text += c.ToString();
            
            texText.text += c.ToString();
            // After each character, the width is set to LLMMsgXMax and the height to the TEXDraw
            // height plus LLMMsgBoxAdd.y.
            Vector2 sizeDelta = new Vector2(tmpText.preferredWidth, texText.GetComponent<RectTransform>().sizeDelta.y);
            
            sizeDelta.x = Mathf.Min(sizeDelta.x + LLMMsgBoxAdd.x, LLMMsgXMax);
            sizeDelta.x = LLMMsgXMax;
            sizeDelta.y = sizeDelta.y + LLMMsgBoxAdd.y;
            
            rt.sizeDelta = sizeDelta;
            
            float currentHeight = rt.sizeDelta.y;
            
            float height = currentHeight - previousHeight;

            previousHeight = rt.sizeDelta.y;
            
            // The content is moved up by however much the bubble just grew, so the newest line
            // stays in view.
            messageRT.anchoredPosition = new Vector2(messageRT.anchoredPosition.x, messageRT.anchoredPosition.y + height);

            // The full content height is recalculated only about once per second of accumulated
            // frame time, not once per character.
            timer += Time.deltaTime;
            if (timer >= 1) 
            {
                AdjustContentHeight();
                timer = 0;
            }

            // The reveal shows one character every 0.02 s or more.
            yield return new WaitForSeconds(0.02f);
        }

        texText.text = GlobalSetting.FormatMsg(texText.text);

        StartCoroutine(ResizeParent(rt, texText.GetComponent<RectTransform>(), index, "M"));
        
        AdjustContentHeight();
        CurrentDialogueGoToBottom();
        
        // Ending the reveal releases the lock that SendMsg and GetSuggestion set.
        DialogueManager.Instance.UnLock();
    }

    public void CurrentDialogueGoToBottom() 
    {
        // Forces a layout update first, so the scroll uses the current content height. A value of
        // 0 means the bottom of the list.
        Canvas.ForceUpdateCanvases();
        messageContent.GetComponentInParent<ScrollRect>(true).verticalNormalizedPosition = 0;
    }
}
