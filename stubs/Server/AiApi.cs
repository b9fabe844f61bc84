// Stand-in for the game's web servers: the AI assistant. The language model (chat/completions on the training
// server, where ChatDeepSeek's SELF model posts) answers with a plain reply made from the question it received; the
// flight-data agent (system/aiInfo/analyze, UploadJson) answers from the flight data it was sent. Each answer takes a
// moment, as a model's does.
using System.Text.Json;
using static Server.Http;

namespace Server;

public static class AiApi
{
    const int ThinkingMs = 300;

    public static void Map(WebApplication app)
    {
        app.MapPost("/dev-api/chat/completions", Chat);
        app.MapPost("/dev-api/system/aiInfo/analyze", Analyze);
    }

    static string Text(JsonElement e, string key) =>
        e.ValueKind == JsonValueKind.Object && e.TryGetProperty(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : "";

    /// <summary>OpenAI-style {model, messages: [{role, content}]}: the reply restates the last user question.</summary>
    static async Task<IResult> Chat(HttpRequest r)
    {
        if (string.IsNullOrEmpty(r.Headers.Authorization)) return Results.Json(new { error = new { message = "缺少 API 密钥" } }, statusCode: 401);
        var body = (await JsonDocument.ParseAsync(r.Body)).RootElement;
        var asked = body.TryGetProperty("messages", out var m) ? m.EnumerateArray().Where(x => Text(x, "role") == "user").Select(x => Text(x, "content")).ToList() : new();
        string question = asked.LastOrDefault()?.Trim() ?? "";
        if (question == "") return Results.Json(new { error = new { message = "问题不能为空" } }, statusCode: 400);
        await Task.Delay(ThinkingMs);
        string answer = $"你问的是：“{question}”。" + (asked.Count > 1 ? $"这是本次对话的第 {asked.Count} 个问题。" : "");
        return Results.Json(new
        {
            id = "chatcmpl-" + Guid.NewGuid().ToString("N"),
            @object = "chat.completion",
            model = Text(body, "model"),
            choices = new[] { new { index = 0, message = new { role = "assistant", content = answer }, finish_reason = "stop" } },
        });
    }

    /// <summary>{sessionId, query, flightData?, aircraft?, messages?} -> {code, msg, data: {answer}}.</summary>
    static async Task<IResult> Analyze(HttpRequest r)
    {
        var body = (await JsonDocument.ParseAsync(r.Body)).RootElement;
        if (!body.TryGetProperty("flightData", out var data)) return R(500, "没有收到飞行数据，请先上传飞行数据");
        await Task.Delay(ThinkingMs);
        var items = data.ValueKind != JsonValueKind.Object ? new List<string> { data.ToString() }
            : data.EnumerateObject().Where(p => p.Value.ValueKind is JsonValueKind.String or JsonValueKind.Number && p.Value.ToString() is not ("" or "0"))
                  .Select(p => p.Name + "=" + p.Value).ToList();
        string answer = $"关于“{Text(body, "query")}”：你上传的飞行数据有 {items.Count} 项：{string.Join("，", items)}。";
        return R(200, "操作成功", ("data", new { answer }));
    }
}
