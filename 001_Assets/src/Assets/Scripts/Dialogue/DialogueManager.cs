using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;
using System.IO;
using DG.Tweening;
using UnityEngine.UI;
using Tea;

public class DialogueManager : MonoBehaviour
{
    public static DialogueManager Instance;

    private DialogueData dialogueData;
    private string currentDialogueId;
    private string savePath;
    private int newDialogueCounter = 1;

    // 引用
    public DialogueUIController dialogueUIController;
    public DialogueSmallChatPanelController smallChatPanelController;

    public GameObject ChatRoot;
    public GameObject TipBox;
    public bool IsAniPlaying=false;

    private Tweener loadLoop;


    // 添加JSON序列化设置
    private JsonSerializerSettings jsonSettings = new JsonSerializerSettings
    {
        Formatting = Formatting.Indented,
        ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
        DateTimeZoneHandling = DateTimeZoneHandling.Utc
    };

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            Initialize();
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        dialogueUIController = GetComponent<DialogueUIController>();
        smallChatPanelController = GetComponent<DialogueSmallChatPanelController>();
        ChatRoot.SetActive(true);
        Canvas.ForceUpdateCanvases();
        ChatRoot.SetActive(false);

        float test = 1382 - Mathf.Abs(dialogueUIController.messageRT.rect.width);
        Tea.Tea_TTS_ChatInfos.Instance.LLMInfoXMax -= test;
        GlobalSetting.NewMSGWidth = test;
        Tea.Tea_TTS_ChatInfos.Instance.UserInfoXMax -= test;
    }

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.M))
        {
            ChatRoot.SetActive(true);
            smallChatPanelController.Init();
            dialogueUIController.Init();
        }
    }

    private void Initialize()
    {
        // 初始化保存路径
        savePath = Path.Combine(Application.persistentDataPath, "dialogueData.json");

        // 加载已有数据
        LoadDialogueData();
    }

    private void LoadDialogueData()
    {
        if (File.Exists(savePath))
        {
            string json = File.ReadAllText(savePath);
            dialogueData = JsonConvert.DeserializeObject<DialogueData>(json, jsonSettings);

            // 确保数据结构完整
            if (dialogueData.dialogues == null)
                dialogueData.dialogues = new List<Dialogue>();

            if (dialogueData.messageContents == null)
                dialogueData.messageContents = new Dictionary<string, List<string>>();

            // 更新计数器
            newDialogueCounter = dialogueData.dialogues.Count + 1;
        }
        else
        {
            // 创建新数据结构
            dialogueData = new DialogueData
            {
                dialogues = new List<Dialogue>(),
                messageContents = new Dictionary<string, List<string>>()
            };

            // 创建默认对话
            CreateNewDialogue();
        }
    }

    public void SaveDialogueData()
    {
        string json = JsonConvert.SerializeObject(dialogueData, jsonSettings);
        File.WriteAllText(savePath, json);
    }

    // 创建新对话
    public string CreateNewDialogue(string customTitle = null, DialogueType dtype = DialogueType.Chat)
    {
        string id = Guid.NewGuid().ToString();
        string title = customTitle ?? $"新对话 {newDialogueCounter++}";

        Dialogue newDialogue = new Dialogue
        {
            dialogueId = id,
            title = title,
            lastActiveTime = DateTime.Now,
            type = dtype,
            flight_result = ""
        };

        dialogueData.dialogues.Add(newDialogue);
        dialogueData.messageContents.Add(id, new List<string>());
        //如果是由于输入了查询航班而创建的话，那么加入第一条消息
        if (customTitle!=null)
            dialogueData.messageContents[id].Add("U:" + customTitle);

        SetCurrentDialogue(id);
        SaveDialogueData();
        return id;
    }

    // 设置当前对话
    public void SetCurrentDialogue(string dialogueId)
    {
        currentDialogueId = dialogueId;

        // 更新最后活动时间
        var dialogue = dialogueData.dialogues.FirstOrDefault(d => d.dialogueId == dialogueId);
        if (dialogue != null)
        {
            dialogue.lastActiveTime = DateTime.Now;
            SortDialogues();
            SaveDialogueData();
        }
    }

    public void AddMessageToCurrentDialogue(string messageContent,string preStr)
    {
        if (string.IsNullOrEmpty(currentDialogueId))
        {
            Debug.Log("空框");
            currentDialogueId = CreateNewDialogue(messageContent);
            dialogueUIController.RefreshTitle();
            dialogueUIController.RefreshDialogueList();
            return;
        }

        if (dialogueData.messageContents.ContainsKey(currentDialogueId))
        {
            dialogueData.messageContents[currentDialogueId].Add(preStr + messageContent);
            var dialogue = dialogueData.dialogues.First(d => d.dialogueId == currentDialogueId);

            dialogue.lastActiveTime = DateTime.Now;

            // 首次消息更新标题
            if (dialogueData.messageContents[currentDialogueId].Count == 1)
            {
                dialogue.title = GenerateDialogueTitle(messageContent);
                dialogueUIController.RefreshTitle();
                dialogueUIController.RefreshDialogueList();
            }

            SortDialogues();
            SaveDialogueData();
        }
    }

    // 删除对话
    public void DeleteDialogue(string dialogueId)
    {
        dialogueData.dialogues.RemoveAll(d => d.dialogueId == dialogueId);
        dialogueData.messageContents.Remove(dialogueId);
        SaveDialogueData();

        // 如果删除的是当前对话，切换到最近的一个
        if (currentDialogueId == dialogueId)
        {
            currentDialogueId = dialogueData.dialogues.FirstOrDefault()?.dialogueId;
        }
    }

    public void DeleteAllDialogues()
    {
        currentDialogueId = null;
        newDialogueCounter = 1;
        dialogueData.dialogues.Clear();
        dialogueData.messageContents.Clear();
        SaveDialogueData();
    }

    // 生成对话标题（取第一条消息的前15个字符）
    private string GenerateDialogueTitle(string content)
    {
        if (content.Length <= 15) return content;
        return content.Substring(0, 15) + "...";
    }

    // 对话排序（按最后活动时间降序）
    private void SortDialogues()
    {
        dialogueData.dialogues = dialogueData.dialogues
            .OrderByDescending(d => d.lastActiveTime)
            .ToList();
    }

    // 开始重命名
    public void StartRenamingDialogue(string dialogueId)
    {
        var dialogue = dialogueData.dialogues.FirstOrDefault(d => d.dialogueId == dialogueId);
        if (dialogue != null)
        {
            foreach (var d in dialogueData.dialogues)
            {
                d.isRenaming = false;
            }
            dialogue.isRenaming = true;
            SaveDialogueData();
        }
    }

    // 完成重命名
    public void FinishRenamingDialogue(string dialogueId, string newName)
    {
        var dialogue = dialogueData.dialogues.FirstOrDefault(d => d.dialogueId == dialogueId);
        if (dialogue != null && !string.IsNullOrEmpty(newName))
        {
            dialogue.title = newName;
            dialogue.isRenaming = false;
            SaveDialogueData();
        }
    }

    //取消重命名
    public void CancelRenamingDialogue(string dialogueId)
    {
        var dialogue = dialogueData.dialogues.FirstOrDefault(d => d.dialogueId == dialogueId);
        if (dialogue != null)
        {
            dialogue.isRenaming = false;
            SaveDialogueData();
        }
    }

    // 检查对话是否包含搜索文本
    public bool DialogueContainsText(string dialogueId, string searchText)
    {
        if (!dialogueData.messageContents.ContainsKey(dialogueId))
            return false;

        return dialogueData.messageContents[dialogueId]
            .Any(msg => msg.ToLower().Contains(searchText.ToLower()));
    }

    // 获取排序后的对话列表
    public List<Dialogue> GetSortedDialogues()
    {
        return dialogueData.dialogues
            .OrderByDescending(d => d.lastActiveTime)
            .ToList();
    }

    // 获取当前对话消息列表
    public List<string> GetCurrentMessages()
    {
        if (string.IsNullOrEmpty(currentDialogueId) ||
            !dialogueData.messageContents.ContainsKey(currentDialogueId))
            return new List<string>();

        return dialogueData.messageContents[currentDialogueId];
    }

    public void SetCurrentFlightResult(string result)
    {
        var current_dialogue = dialogueData.dialogues.FirstOrDefault(d => d.dialogueId == CurrentDialogueId);
        if (current_dialogue != null && !string.IsNullOrEmpty(result))
        {
            current_dialogue.flight_result = result;
            SaveDialogueData();
        }
    }

    public string GetCurrentFlightResult()
    {
        return dialogueData.dialogues.FirstOrDefault(d => d.dialogueId == CurrentDialogueId).flight_result;
    }

    public string CurrentDialogueId => currentDialogueId;
    public DialogueType GetCurrentDialogueType() => dialogueData.dialogues.FirstOrDefault(d => d.dialogueId == CurrentDialogueId).type;

      
    public void ShowTip(string msg="请稍后操作")
    {
        if (IsAniPlaying) return;

        // 根据小聊天面板是否显示决定提示框位置
        bool smallPanelActive = smallChatPanelController.SmallChatPanelRT.gameObject.activeInHierarchy;
        float posX = 235f;
        if (smallPanelActive)
        {
            posX = -702f;
        }
        TipBox.transform.localPosition = new Vector3(posX, 0f, 0f);

        TipBox.GetComponent<Image>().color = new Color32(255, 255, 255, 0);
        TipBox.transform.Find("load").GetComponent<Image>().fillAmount = 0f;

        loadLoop = TipBox.transform.Find("load").GetComponent<Image>().DOFillAmount(1f, 1f).SetLoops(-1, LoopType.Restart);
        TipBox.GetComponent<Image>().DOFade(1f, 0.5f).OnComplete(() => { });

        IsAniPlaying = true;
    }




    public void UnLock()
    {
        IsAniPlaying = false;
        GlobalSetting.Locked = false;
        loadLoop.Kill(false);
        loadLoop = null;

        TipBox.GetComponent<Image>().color = new Color32(255, 255, 255, 0);
        TipBox.transform.Find("load").GetComponent<Image>().fillAmount = 0f;
    }

    private void OnEnable()
    {
        UnLock();
    }
}
