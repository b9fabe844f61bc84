using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// AI 助手的「飞行数据分析」智能体（挂在 LogicAdd 上）：
/// UploadLocalJson 把本地最近一次的飞行成绩（StreamingAssets/aircraftGrade.json）和当前飞机（currentAircraft.json）
/// 连同提问发给训练服务器（与 Adress.aiInfo 同一后台）的分析接口，飞行成绩记在该会话的 flight_result 里；
/// PostMsg 在同一会话里继续追问，带上该会话的飞行成绩。
/// </summary>
public class UploadJson : MonoBehaviour
{
    /// <summary>分析接口：Adress.aiInfo 所在的 /system/aiInfo 下的 analyze。</summary>
    private static string AnalyzeUrl
    {
        get
        {
            string info = Adress.aiInfo;
            int i = info.LastIndexOf('/');
            return (i > 0 ? info.Substring(0, i) : info) + "/analyze";
        }
    }

    /// <summary>上传本地飞行数据并请求分析，回调得到分析结果（失败时为提示文字）。</summary>
    public void UploadLocalJson(Action<string> onReply)
    {
        string grade = ReadStreaming("aircraftGrade.json");
        if (grade == null)
        {
            StartCoroutine(NoFlightData(onReply));
            return;
        }
        if (DialogueManager.Instance != null) DialogueManager.Instance.SetCurrentFlightResult(grade);
        var body = new Dictionary<string, object>
        {
            ["sessionId"] = DialogueManager.Instance != null ? DialogueManager.Instance.CurrentDialogueId : "",
            ["query"] = LastUserMessage(),
            ["flightData"] = ParseOrText(grade),
        };
        string aircraft = ReadStreaming("currentAircraft.json");
        if (aircraft != null) body["aircraft"] = ParseOrText(aircraft);
        StartCoroutine(Post(JsonConvert.SerializeObject(body), onReply));
    }

    /// <summary>没有本地飞行数据：像网络回复一样稍后回答，在调用方 0.2 秒的「思考中」之后。</summary>
    private IEnumerator NoFlightData(Action<string> onReply)
    {
        yield return new WaitForSeconds(0.2f);
        onReply?.Invoke("没有找到本地飞行数据，请先完成一次试飞再来分析。");
    }

    /// <summary>在当前分析会话里继续提问（带上会话历史和该会话的飞行成绩），回调得到回复。</summary>
    public void PostMsg(Action<string> onReply)
    {
        List<string> history = DialogueManager.Instance != null ? DialogueManager.Instance.GetCurrentMessages() : new List<string>();
        var messages = new List<object>();
        foreach (string m in history)
        {
            if (m == null || m.Length < 2) continue;
            if (m.StartsWith("U:")) messages.Add(new { role = "user", content = m.Substring(2) });
            else if (m.StartsWith("M:")) messages.Add(new { role = "assistant", content = m.Substring(2) });
        }
        var body = new Dictionary<string, object>
        {
            ["sessionId"] = DialogueManager.Instance != null ? DialogueManager.Instance.CurrentDialogueId : "",
            ["query"] = LastUserMessage(),
            ["messages"] = messages,
        };
        string flight = DialogueManager.Instance != null ? DialogueManager.Instance.GetCurrentFlightResult() : null;
        if (!string.IsNullOrEmpty(flight)) body["flightData"] = ParseOrText(flight);
        StartCoroutine(Post(JsonConvert.SerializeObject(body), onReply));
    }

    private static string LastUserMessage()
    {
        List<string> history = DialogueManager.Instance != null ? DialogueManager.Instance.GetCurrentMessages() : null;
        for (int i = history != null ? history.Count - 1 : -1; i >= 0; i--)
            if (history[i] != null && history[i].StartsWith("U:")) return history[i].Substring(2);
        return "";
    }

    private static string ReadStreaming(string name)
    {
        string path = Path.Combine(Application.streamingAssetsPath, name);
        return File.Exists(path) ? File.ReadAllText(path) : null;
    }

    private static object ParseOrText(string json)
    {
        try { return JToken.Parse(json); }
        catch { return json; }
    }

    private IEnumerator Post(string json, Action<string> onReply)
    {
        using (UnityWebRequest req = new UnityWebRequest(AnalyzeUrl, "POST"))
        {
            req.uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(json));
            req.downloadHandler = new DownloadHandlerBuffer();
            req.timeout = 60;
            req.SetRequestHeader("content-type", "application/json;charset=UTF-8");
            req.SetRequestHeader("userType", "client_professional");
            NetworkManager nm = NetworkManager.Instance;
            if (nm != null && !string.IsNullOrEmpty(nm.editor_Token)) req.SetRequestHeader("Authorization", nm.editor_Token);

            yield return req.SendWebRequest();

            string text = req.downloadHandler != null ? req.downloadHandler.text : null;
            if (req.result != UnityWebRequest.Result.Success)
            {
                Debug.LogWarning("[UploadJson] 请求失败: " + req.error + " " + text);
                onReply?.Invoke("网络连接失败，请稍后再试。");
                yield break;
            }
            onReply?.Invoke(ParseReply(text) ?? "抱歉，没有得到有效的分析结果，请稍后再试。");
        }
    }

    /// <summary>回复格式 {code, msg, data}：data 为字符串或含 answer / content 字段；code 非 200 时返回 msg。</summary>
    private static string ParseReply(string json)
    {
        if (string.IsNullOrEmpty(json)) return null;
        try
        {
            JObject root = JObject.Parse(json);
            int code = root.Value<int?>("code") ?? 200;
            if (code != 200) return root.Value<string>("msg");
            JToken data = root["data"];
            if (data == null) return root.Value<string>("msg");
            if (data.Type == JTokenType.String) return (string)data;
            return (string)(data["answer"] ?? data["content"]);
        }
        catch (Exception e)
        {
            Debug.LogWarning("[UploadJson] 回复不是 JSON: " + e.Message);
            return null;
        }
    }
}
