using System;
using System.Collections.Generic;

public class Dialogue
{
    public string dialogueId;
    public string title;
    public DialogueType type; // 对话类型
    public string flight_result; //仅当type=1时有效，保存机票总金额
    public DateTime lastActiveTime;
    public bool isArchived;
    public bool isLocked;
    public int totalTokens;

    public bool isNew = false;
    public bool isRenaming = false;

    public Dialogue()
    {
        lastActiveTime = DateTime.Now;
    }
}

public class DialogueData
{
    public List<Dialogue> dialogues;
    public Dictionary<string, List<string>> messageContents; // 对话ID -> 消息列表
}

public enum DialogueType
{
    Chat,
    AI_Agent,
    GetSuggestion = AI_Agent   // 飞行数据分析会话（走 UploadJson 智能体），即 AI_Agent
}
