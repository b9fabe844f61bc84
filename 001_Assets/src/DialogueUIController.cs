/*
 * Drives the full-size chat window: a searchable list of dialogues and the selected dialogue's
 * messages, both rebuilt from DialogueManager.Instance on each change. Buttons and list items
 * check GlobalSetting.Locked first and only show a tip while it is set. RefreshCurrentDialogue
 * destroys and re-creates every message bubble and sizes each from its Text's preferred size. It
 * then starts one ResizeParent coroutine per bubble; a frame later each reads the TEXDraw height,
 * resizes the bubble and re-stacks it by summing the heights of earlier siblings. Selecting,
 * creating or deleting a dialogue ends in RefreshCurrentDialogue, which also rebuilds the list so
 * the current entry is highlighted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Linq;
using TMPro;
using Tea;
using DG.Tweening;
using TexDrawLib;

public class DialogueUIController : MonoBehaviour
{
    [Header("UI References")]
    public RectTransform BigChatPanel;
    /// <summary>
    /// Cached in Start; ExitFullScreen fades alpha and toggles raycast blocking through these, and
    /// CloseBigChatPanel resets them.
    /// </summary>
    CanvasGroup bigCG;
    public RectTransform SmallChatPanel;
    CanvasGroup smallCG;
    public Transform dialogueListContent;
    public GameObject dialogueItemPrefab;
    public TextMeshProUGUI currentDialogueTitle;
    public Transform messageContent;
    /// <summary>
    /// Overwritten in Start with messageContent's own RectTransform, whose height
    /// AdjustContentHeight keeps equal to the summed bubble heights.
    /// </summary>
    public RectTransform messageRT;
    public GameObject messagePrefab; // 弃用
    public GameObject LLMMessagePrefab;
    public GameObject UserMessagePrefab;
    public Button newDialogueBtn;
    public Button newDialogueBtnLeft;
    public Button DeleteAllBtn;
    public Button CloseChatBtn;
    public Button ExitFullScreenBtn;
    
    [Header("Search Components")]
    public TMP_InputField searchInputField;
    public Button clearSearchButton;
    /// <summary>
    /// Lower-cased, trimmed filter text; empty means RefreshDialogueList shows every dialogue.
    /// </summary>
    private string currentSearchText = "";

    private void Start()
    {
        // Both panels must carry a CanvasGroup, since later code uses these fields without null
        // checks.
        smallCG = SmallChatPanel.GetComponent<CanvasGroup>();
        bigCG = BigChatPanel.GetComponent<CanvasGroup>();
        messageRT = messageContent.GetComponent<RectTransform>();

        // 初始化listeners
        newDialogueBtn.onClick.AddListener(OnCreateNewDialogue);
        newDialogueBtnLeft.onClick.AddListener(OnCreateNewDialogue);
        // After a deletion both views are rebuilt, because the current dialogue may be the one
        // that was removed.
        DeleteAllBtn.onClick.AddListener(() => {
            if(GlobalSetting.Locked){
                DialogueManager.Instance.ShowTip("请稍后操作");
                return;
            }
            DialogueManager.Instance.DeleteAllDialogues();
            RefreshDialogueList();
            RefreshCurrentDialogue();
        });
        CloseChatBtn.onClick.AddListener(CloseBigChatPanel);
        ExitFullScreenBtn.onClick.AddListener(ExitFullScreen);
        
        // 添加搜索功能监听
        searchInputField.onValueChanged.AddListener(OnSearchTextChanged);
        clearSearchButton.onClick.AddListener(ClearSearch);
        
        // 初始化对话列表
        RefreshDialogueList();
        // Opens the first dialogue in GetSortedDialogues order; with no dialogues nothing is
        // loaded.
        var dialogue = DialogueManager.Instance.GetSortedDialogues().FirstOrDefault();
        if (dialogue != null)
        {
            LoadDialogue(dialogue.dialogueId);
        }
    }

    

    void ExitFullScreen()
    {
        if(GlobalSetting.Locked){
            DialogueManager.Instance.ShowTip("请稍后操作");
            return;
        }
        // 启动small出现的动画
        DOTween.To(()=>smallCG.alpha, x=>smallCG.alpha=x, 1, 0.2f).OnComplete(()=>{
            smallCG.blocksRaycasts = true;
            SmallChatPanel.gameObject.SetActive(true);
            BigChatPanel.gameObject.SetActive(false);
            DialogueManager.Instance.smallChatPanelController.Init();
        });
        // 启动big退出的动画
        DOTween.To(()=>bigCG.alpha, x=>bigCG.alpha=x, 0, 0.2f);
        // Input to the big panel is cut at once rather than after its fade, so it cannot be
        // clicked mid-animation.
        bigCG.blocksRaycasts = false;
    }

    /// <summary>
    /// Restores both CanvasGroups to visible and interactive so the next ExitFullScreen fade starts
    /// from a known state, stops this component's coroutines including pending ResizeParent calls,
    /// then calls UnLock.
    /// </summary>
    void CloseBigChatPanel(){
        // 隐藏整个大聊天面板
        BigChatPanel.parent.gameObject.SetActive(false);
        // 重置大聊天面板状态，以便下次使用
        bigCG.alpha = 1;
        bigCG.blocksRaycasts = true;
        // 重置小聊天面板状态，也可选
        smallCG.gameObject.SetActive(false);
        smallCG.alpha = 1;
        smallCG.blocksRaycasts = true;
        // 停止本面板的协程
        StopAllCoroutines();
        DialogueManager.Instance.UnLock();
    }

    /// <summary>
    /// Repeats Start's list refresh and first-dialogue load without registering listeners, so
    /// repeated calls add no duplicate handlers.
    /// </summary>
    public void Init()
    {
        RefreshDialogueList();
        var dialogue = DialogueManager.Instance.GetSortedDialogues().FirstOrDefault();
        if (dialogue != null)
        {
            LoadDialogue(dialogue.dialogueId);
        }
    }
    
    private void OnSearchTextChanged(string searchText)
    {
        // Example: "  Hello " becomes "hello"; the list is rebuilt on every keystroke.
        currentSearchText = searchText.ToLower().Trim();
        RefreshDialogueList();
    }
    
    private void ClearSearch()
    {
        searchInputField.text = "";
        currentSearchText = "";
        RefreshDialogueList();
    }

    private void OnCreateNewDialogue()
    {
        if(GlobalSetting.Locked){
            DialogueManager.Instance.ShowTip("请稍后操作");
            return;
        }
        string newId = DialogueManager.Instance.CreateNewDialogue(null, DialogueType.Chat);
        RefreshDialogueList();
        LoadDialogue(newId);
    }

    public void RefreshDialogueList()
    {
        // 清空现有列表
        for (int i = dialogueListContent.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(dialogueListContent.GetChild(i).gameObject);
        }
        
        // 获取对话列表并根据搜索条件过滤
        var dialogues = DialogueManager.Instance.GetSortedDialogues();
        
        // 如果有搜索文本，进行过滤
        if (!string.IsNullOrEmpty(currentSearchText))
        {
            // Keeps a dialogue when its lower-cased title contains the filter or
            // DialogueContainsText finds it in the messages; because the filter is lower case too,
            // title matching ignores case.
            dialogues = dialogues.Where(d => 
                // 根据标题搜索
                d.title.ToLower().Contains(currentSearchText) ||
                // 根据对话内容搜索
                DialogueManager.Instance.DialogueContainsText(d.dialogueId, currentSearchText)
            ).ToList();
        }
        
        // 创建对话项
        foreach (var dialogue in dialogues)
        {
            GameObject item = Instantiate(dialogueItemPrefab, dialogueListContent);
            var text = item.GetComponentInChildren<TextMeshProUGUI>();
            text.text = dialogue.title;
            // The current dialogue gets bold title text and a light grey background.
            if(dialogue.dialogueId==DialogueManager.Instance.CurrentDialogueId){
                text.fontStyle = FontStyles.Bold;
                item.GetComponent<Image>().color = new Color(0.9f,0.9f,0.9f);
            }
            
            // Each lambda captures this iteration's dialogue, so every item loads or deletes its
            // own id; the Find paths depend on the prefab's child layout.
            item.transform.Find("NormalView/TitleText").GetComponent<Button>().onClick.AddListener(()=>{
                if(GlobalSetting.Locked){
                    DialogueManager.Instance.ShowTip("请稍后操作");
                    return;
                }
                LoadDialogue(dialogue.dialogueId);
            });
            
            item.transform.Find("NormalView/DeleteBtn").GetComponent<Button>().onClick.AddListener(()=>{
                if(GlobalSetting.Locked){
                    DialogueManager.Instance.ShowTip("请稍后操作");
                    return;
                }
                DialogueManager.Instance.DeleteDialogue(dialogue.dialogueId);
                RefreshDialogueList();
                RefreshCurrentDialogue(); 
            });
            
            // 如果对话列表项有组件可以显示搜索匹配信息，可以设置
            DialogueListItem dialogueItem = item.GetComponent<DialogueListItem>();
            // Items without DialogueListItem just show the title.
            if (dialogueItem != null)
            {
                dialogueItem.Setup(dialogue, currentSearchText);
            }
        }
    }

    /// <summary>
    /// Setting the current id is followed by a full message rebuild, which also refreshes the list
    /// highlight.
    /// </summary>
    public void LoadDialogue(string dialogueId)
    {
        DialogueManager.Instance.SetCurrentDialogue(dialogueId);
        RefreshCurrentDialogue();
    }

    public void RefreshTitle()
    {
        var dialogue = DialogueManager.Instance.GetSortedDialogues()
            .FirstOrDefault(d => d.dialogueId == DialogueManager.Instance.CurrentDialogueId);
        // With no dialogue matching the current id, a fixed placeholder title is shown.
        currentDialogueTitle.text = dialogue?.title ?? "无对话";
    }

    /// <summary>
    /// Sums the heights of every child except one named NewDialogueBtn; called before a bubble is
    /// added, the total is where the new bubble starts, e.g. bubbles of 100 and 150 give an
    /// anchored y of -250.
    /// </summary>
    float CalculateOffset(){
        float offset = 0;
        foreach(RectTransform chatAreaTransform in messageContent){
            if(chatAreaTransform.name=="NewDialogueBtn") continue;
            offset+=chatAreaTransform.sizeDelta.y;
        }
        return offset;
    }
    /// <summary>
    /// Same sum over only the first index children, giving the top of the child at that index after
    /// earlier bubbles were resized.
    /// </summary>
    float CalculateOffset(int index){
        float offset = 0;
        for(int i=0;i<index;i++){
            if(messageContent.GetChild(i).name=="NewDialogueBtn") continue;
            offset+=messageContent.GetChild(i).GetComponent<RectTransform>().sizeDelta.y;
        }
        return offset;
    }

    /// <summary>
    /// Unlike CalculateOffset, counts every child, NewDialogueBtn included when it is parented
    /// here, and writes the total as the content height.
    /// </summary>
    void AdjustContentHeight(){
        float offset=0;
        foreach(RectTransform chatAreaTransform in messageContent){
            offset+=chatAreaTransform.sizeDelta.y;
        }
        messageRT.sizeDelta = new Vector2(messageRT.sizeDelta.x, offset);
    }

    void RefreshContentParentHeight(){
        
        // Below GlobalSetting.MinBigChatPanelContentY the parent fitter is disabled and the scroll
        // view pinned to that minimum; otherwise the fitter is toggled off and on so it
        // recomputes.
        if(messageRT.sizeDelta.y<GlobalSetting.MinBigChatPanelContentY){
            RectTransform scrollViewRT = messageContent.GetComponentInParent<ContentSizeFitter>().GetComponent<RectTransform>();            
            messageContent.GetComponentInParent<ContentSizeFitter>().enabled = false;
            scrollViewRT.sizeDelta = new Vector2(
                scrollViewRT.sizeDelta.x,
                GlobalSetting.MinBigChatPanelContentY
            );
            
        }
        else{
            messageContent.GetComponentInParent<ContentSizeFitter>().enabled = false;
            messageContent.GetComponentInParent<ContentSizeFitter>().enabled = true;
        } 
    }

    /// <summary>
    /// Moves the button onto the ScrollRect, found even if inactive, before RefreshCurrentDialogue
    /// destroys every child of messageContent, so the button is not destroyed with them.
    /// </summary>
    public void TakeAwayNewDialogueBtn(){
        newDialogueBtn.transform.parent  = messageRT.GetComponentInParent<ScrollRect>(true).transform;
        newDialogueBtn.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,0);
    }
    public void GiveBackNewDialogueBtn(){
        // Returns the button to the message list only when content is taller than a fixed height;
        // otherwise it stays on the ScrollRect at its origin.
        if(messageRT.sizeDelta.y>700f){
            newDialogueBtn.transform.parent = messageContent;
            newDialogueBtn.GetComponent<RectTransform>().anchoredPosition = new Vector2(8,0);
            newDialogueBtn.transform.localScale = Vector3.one;
        }
    }


    public void RefreshCurrentDialogue()
    {
        TakeAwayNewDialogueBtn();
        // 重置
        for (int i = messageContent.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(messageContent.GetChild(i).gameObject);
        }
        
        // Content height is reset to a fixed start value before bubbles are re-added.
        messageRT.sizeDelta = new Vector2(
            messageRT.sizeDelta.x, 
            682.2f
        );

        // 刷新标题
        var dialogue = DialogueManager.Instance.GetSortedDialogues()
            .FirstOrDefault(d => d.dialogueId == DialogueManager.Instance.CurrentDialogueId);
        currentDialogueTitle.text = dialogue?.title ?? "无对话";

        // 刷新消息
        var messages = DialogueManager.Instance.GetCurrentMessages();
        int index = 0;
        foreach (var msg in messages)
        {
            // Each new bubble is placed below all existing children using their current heights;
            // the ResizeParent coroutines correct positions later.
            float offset = CalculateOffset();
            // A "U:" prefix selects the user bubble, anything else the model bubble.
            GameObject newPrefab = Instantiate(msg.StartsWith("U:")?UserMessagePrefab:LLMMessagePrefab, messageContent);
            RectTransform chatAreaTransform = newPrefab.GetComponent<RectTransform>();
            chatAreaTransform.anchoredPosition = new Vector2(
                chatAreaTransform.anchoredPosition.x,
                -offset
            );
            // Splits at the first colon only, so colons in the body survive, e.g. "M:a:b" gives
            // "a:b"; a message without a colon throws IndexOutOfRangeException here.
            string updateMsg = msg.Split(new[] { ':' }, 2)[1];
            // User RepChat Init
            Text text = newPrefab.GetComponentInChildren<Text>();
            text.text = "";
            text.text += updateMsg ;
            // TEXDraw
            TEXDraw textDraw = newPrefab.GetComponentInChildren<TEXDraw>();
            textDraw.text = GlobalSetting.FormatMsg(updateMsg);          
            // Height is at least the prefab's own height, e.g. a prefab of 80 with text needing
            // 120 gives 120, with text needing 40 gives 80.
            float contentY = (text.preferredHeight < chatAreaTransform.sizeDelta.y
             ? chatAreaTransform.sizeDelta.y 
             : text.preferredHeight);
            Vector2 sizeDelta = Vector2.zero;

            if(msg.StartsWith("U:")){
                
                // Short user text: width is the text width plus UserInfoAdd.x, capped at
                // UserInfoXMax, with content centred vertically.
                if(text.preferredHeight<chatAreaTransform.sizeDelta.y){
                    sizeDelta = new Vector2(text.preferredWidth, contentY);
                    sizeDelta.x = Mathf.Min(sizeDelta.x + Tea_TTS_ChatInfos.Instance.UserInfoAdd.x,Tea_TTS_ChatInfos.Instance.UserInfoXMax);

                    text.alignment = TextAnchor.MiddleRight;
                    textDraw.alignment = new Vector2(0,0.5f);
                    chatAreaTransform.sizeDelta = sizeDelta;
                    // TextDraw和Text相关
                    ContentSizeFitter csf = textDraw.gameObject.AddComponent<ContentSizeFitter>();
                    csf.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
                    csf.SetLayoutVertical();
                    // childCount-1 is this bubble's index, which ResizeParent uses to re-sum the
                    // heights above it.
                    StartCoroutine(ResizeParent(chatAreaTransform, textDraw.GetComponent<RectTransform>(),messageContent.childCount-1,true));
                }else{
                    // 长文本，设置userinfo固有大小
                    chatAreaTransform.sizeDelta = new Vector2(Tea_TTS_ChatInfos.Instance.UserInfoXMax,chatAreaTransform.sizeDelta.y);

                    sizeDelta = new Vector2(text.preferredWidth, text.preferredHeight + Tea_TTS_ChatInfos.Instance.UserInfoAdd.y);

                    sizeDelta.x = Mathf.Min(sizeDelta.x + Tea_TTS_ChatInfos.Instance.UserInfoAdd.x,Tea_TTS_ChatInfos.Instance.UserInfoXMax);

                    sizeDelta.x = Tea_TTS_ChatInfos.Instance.UserInfoXMax;
                    text.alignment = TextAnchor.UpperLeft;
                    textDraw.alignment = new Vector2(0,1f);
                    chatAreaTransform.sizeDelta = sizeDelta;
                    // TextDraw和Text相关
                    ContentSizeFitter csf = textDraw.gameObject.AddComponent<ContentSizeFitter>();
                    csf.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
                    csf.SetLayoutVertical();
                    StartCoroutine(ResizeParent(chatAreaTransform, textDraw.GetComponent<RectTransform>(),messageContent.childCount-1,true));
                }


            }else if(msg.StartsWith("M:")){
                // Model bubbles narrow the TEXDraw by GlobalSetting.NewMSGWidth and grow by
                // LLMInfoAdd, with width capped at LLMInfoXMax.
                textDraw.GetComponent<RectTransform>().sizeDelta = 
                new Vector2(textDraw.GetComponent<RectTransform>().sizeDelta.x-GlobalSetting.NewMSGWidth,textDraw.GetComponent<RectTransform>().sizeDelta.y) ;
                sizeDelta = new Vector2(
                    chatAreaTransform.sizeDelta.x,
                    contentY + Tea_TTS_ChatInfos.Instance.LLMInfoAdd.y
                );

                // LLM是否需要增加到最大size?
                sizeDelta.x = Mathf.Min(sizeDelta.x + Tea_TTS_ChatInfos.Instance.LLMInfoAdd.x,Tea_TTS_ChatInfos.Instance.LLMInfoXMax);
                
                chatAreaTransform.sizeDelta = sizeDelta;
                // TextDraw和Text相关
                ContentSizeFitter csf = textDraw.gameObject.AddComponent<ContentSizeFitter>();
                csf.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
                csf.SetLayoutVertical();
                StartCoroutine(ResizeParent(chatAreaTransform, textDraw.GetComponent<RectTransform>(),messageContent.childCount-1,false));
            }

            index++;
            // Content height is recomputed after each bubble from the sizes set so far.
            AdjustContentHeight();
        }

        // Runs before any coroutine resizing, so the height check sees only the first-pass sizes.
        GiveBackNewDialogueBtn();

        // Scrolls to the newest message; the list rebuild follows so the highlight matches the
        // current dialogue.
        CurrentDialogueGoToBottom();
        RefreshDialogueList();
    }

    /// <summary>
    /// Waits one frame so layout can apply the TEXDraw fitter, then sets the bubble height to a
    /// fixed base plus the TEXDraw height above its own fixed base, with separate constants for
    /// user and model bubbles.
    /// </summary>
    IEnumerator ResizeParent(RectTransform parent, RectTransform son,int index, bool isUser){
        yield return null;
        if(isUser){
            parent.sizeDelta = new Vector2(
                parent.sizeDelta.x, 
                88.2f
                + (son.sizeDelta.y - 31.2f));
        }else{
            parent.sizeDelta = new Vector2(
                parent.sizeDelta.x, 
                146.3435f
                + (son.sizeDelta.y - 60f));
        }

        // Re-positions from the siblings before index, whose heights earlier coroutines may
        // already have updated.
        float offset = CalculateOffset(index);
        parent.anchoredPosition = new Vector2(
                parent.anchoredPosition.x,
                -offset
            );
        AdjustContentHeight();
    }

    public void CurrentDialogueGoToBottom(){
        // A vertical normalized position of 0 is the bottom of the ScrollRect.
        messageContent.GetComponentInParent<ScrollRect>(true).verticalNormalizedPosition = 0;
    }
}
