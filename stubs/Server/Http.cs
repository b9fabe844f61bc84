// Stand-in for the game's web servers: reading a request (JSON, WWWForm, raw bytes) and writing the RuoYi-style answers.
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using Microsoft.AspNetCore.WebUtilities;

namespace Server;

/// <summary>One request: its arguments (query, form fields or top-level JSON keys, all as strings) and its session.</summary>
public class Req
{
    public HttpContext Ctx;
    public string Path;
    public Dictionary<string, string> Args = new(StringComparer.OrdinalIgnoreCase);
    public Dictionary<string, byte[]> Files = new();
    public string Token = "";
    public Session Session;

    public string this[string key] => Args.TryGetValue(key, out var v) ? v ?? "" : "";
    public bool Has(string key) => Args.ContainsKey(key);
    /// <summary>The logged-in account of the Authorization token (not a pending registration).</summary>
    public Account User => Session is { Pending: false } ? Session.Account : null;

    public static async Task<Req> Read(HttpContext c)
    {
        var q = new Req { Ctx = c, Path = c.Request.Path };
        foreach (var kv in c.Request.Query) q.Args[kv.Key] = kv.Value.ToString();
        var type = c.Request.ContentType ?? "";
        if (type.Contains("multipart/", StringComparison.OrdinalIgnoreCase))
        {
            var form = await c.Request.ReadFormAsync();
            foreach (var kv in form) q.Args[kv.Key] = kv.Value.ToString();
            foreach (var f in form.Files)
            {
                using var ms = new MemoryStream();
                await f.CopyToAsync(ms);
                q.Files[f.Name] = ms.ToArray();
            }
        }
        else
        {
            // The game sends JSON also under a form content type (UnityWebRequest.Post(url, string) + raw upload).
            var body = (await new StreamReader(c.Request.Body, Encoding.UTF8).ReadToEndAsync()).Trim();
            if (body.StartsWith('{'))
            {
                try
                {
                    foreach (var p in JsonDocument.Parse(body).RootElement.EnumerateObject())
                        q.Args[p.Name] = p.Value.ValueKind switch
                        {
                            JsonValueKind.String => p.Value.GetString(),
                            JsonValueKind.Null => "",
                            _ => p.Value.GetRawText()
                        };
                }
                catch (JsonException) { }
            }
            else if (body.Contains('='))
                foreach (var kv in QueryHelpers.ParseQuery(body)) q.Args[kv.Key] = kv.Value.ToString();
        }
        var auth = c.Request.Headers.Authorization.ToString();
        q.Token = auth.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? auth[7..].Trim() : auth.Trim();
        return q;
    }
}

public static class Http
{
    public static readonly JsonSerializerOptions Json = new()
    {
        PropertyNamingPolicy = null,
        IncludeFields = true,
        PropertyNameCaseInsensitive = true,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
    };

    /// <summary>The servers' answer shape: {code, msg, message, ...extra}. HTTP status stays 200 as the real servers do.</summary>
    public static IResult R(int code, string msg, params (string Key, object Value)[] extra)
    {
        var d = new Dictionary<string, object> { ["code"] = code, ["msg"] = msg, ["message"] = msg };
        foreach (var (k, v) in extra) d[k] = v;
        return Results.Json(d, Json);
    }

    public static IResult Unauthorized(Req q) => R(401, $"请求访问：{q.Path}，认证失败，无法访问系统资源");

    /// <summary>Maps GET and POST of /dev-api + path to a handler run under the store's lock.</summary>
    public static void On(this WebApplication app, string path, Func<Req, IResult> handler)
    {
        app.MapMethods("/dev-api" + path, new[] { "GET", "POST" }, async (HttpContext c) =>
        {
            var q = await Req.Read(c);
            lock (Store.Gate)
            {
                q.Session = q.Token != "" && Store.Sessions.TryGetValue(q.Token, out var s) ? s : null;
                return handler(q);
            }
        });
    }
}
