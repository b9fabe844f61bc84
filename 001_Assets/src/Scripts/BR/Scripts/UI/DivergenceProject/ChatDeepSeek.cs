using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// AI 助手的大模型客户端：把当前会话（系统提示 + 历史 "U:"/"M:" 消息 + 本次提问）以 chat/completions 格式
/// POST 给大模型接口，把回复文字交给回调。
/// SELF = 自家训练服务器（Adress.aiInfo 同一后台，带编辑器 token）。
/// </summary>
public class ChatDeepSeek : MonoBehaviour
{
    public enum ChatModel
    {
        SELF
    }

    public ChatModel model = ChatModel.SELF;

    [TextArea] public string m_SystemSetting = string.Empty;   // 系统提示词

    [SerializeField] private string api_key = string.Empty;    // 由 Tea_TTSChatSample 反射写入

    private const string ModelName = "deepseek-chat";
    private const int MaxHistory = 20;                         // 最多带上最近 20 条历史

    /// <summary>自家服务器的对话接口：与 Adress.aiInfo 同一个 dev-api 后台。</summary>
    private static string SelfUrl
    {
        get
        {
            string info = Adress.aiInfo;
            int i = info.IndexOf("/system/", StringComparison.Ordinal);
            return (i > 0 ? info.Substring(0, i) : info.TrimEnd('/')) + "/chat/completions";
        }
    }

    /// <summary>发送一条消息；history 为当前会话的消息列表（"U:"用户 / "M:"模型），回调得到回复（失败时为提示文字）。</summary>
    public void PostMsg(string msg, Action<string> callback, List<string> history)
    {
        StartCoroutine(Request(msg, callback, history));
    }

    private IEnumerator Request(string msg, Action<string> callback, List<string> history)
    {
        var messages = new List<object>();
        if (!string.IsNullOrEmpty(m_SystemSetting))
            messages.Add(new { role = "system", content = m_SystemSetting });

        List<string> past = history != null ? new List<string>(history) : new List<string>();
        // 本次提问通常已经记进会话里（最后一条 "U:"+msg）；没记进去时补上
        if (past.Count == 0 || past[past.Count - 1] != "U:" + msg) past.Add("U:" + msg);
        if (past.Count > MaxHistory) past = past.GetRange(past.Count - MaxHistory, MaxHistory);
        foreach (string m in past)
        {
            if (m == null || m.Length < 2) continue;
            if (m.StartsWith("U:")) messages.Add(new { role = "user", content = m.Substring(2) });
            else if (m.StartsWith("M:")) messages.Add(new { role = "assistant", content = m.Substring(2) });
        }

        string body = JsonConvert.SerializeObject(new { model = ModelName, messages = messages, stream = false });
        string url = SelfUrl;

        using (UnityWebRequest req = new UnityWebRequest(url, "POST"))
        {
            req.uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(body));
            req.downloadHandler = new DownloadHandlerBuffer();
            req.timeout = 60;
            req.SetRequestHeader("content-type", "application/json;charset=UTF-8");
            req.SetRequestHeader("userType", "client_professional");
            NetworkManager nm = NetworkManager.Instance;
            string token = !string.IsNullOrEmpty(api_key) ? "Bearer " + api_key : (nm != null ? nm.editor_Token : null);
            if (!string.IsNullOrEmpty(token)) req.SetRequestHeader("Authorization", token);

            yield return req.SendWebRequest();

            string text = req.downloadHandler != null ? req.downloadHandler.text : null;
            if (req.result != UnityWebRequest.Result.Success)
            {
                Debug.LogWarning("[ChatDeepSeek] 请求失败: " + req.error + " " + text);
                callback?.Invoke("网络连接失败，请稍后再试。");
                yield break;
            }

            string reply = ParseReply(text);
            if (string.IsNullOrEmpty(reply))
            {
                Debug.LogWarning("[ChatDeepSeek] 无法解析回复: " + text);
                reply = "抱歉，没有得到有效回复，请稍后再试。";
            }
            callback?.Invoke(reply);
        }
    }

    /// <summary>取回复文字：choices[0].message.content；自家后台包一层 {code,msg,data} 时取 data 里的同名字段或 data 本身。</summary>
    private static string ParseReply(string json)
    {
        if (string.IsNullOrEmpty(json)) return null;
        try
        {
            JToken root = JToken.Parse(json);
            JToken data = root["data"];
            if (data != null && data.Type == JTokenType.String) return (string)data;
            JToken node = data != null && data.Type == JTokenType.Object ? data : root;
            string content = (string)node.SelectToken("choices[0].message.content") ?? (string)node["content"];
            return content?.Trim();
        }
        catch (Exception e)
        {
            Debug.LogWarning("[ChatDeepSeek] 回复不是 JSON: " + e.Message);
            return null;
        }
    }
}
