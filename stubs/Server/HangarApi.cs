// Stand-in for the game's web servers: the hangars (delete a slot or clear, the archive poster upload and its page
// address), the archive share website (community draft and Moments page, multipart) and the WeChat bind (password
// check, bind QR, scan poll, bind), with the WeChat side played from this store.
//
// Test hooks:
//   GET  /test/hangar/{username}        {data: [{slot, name}]} the account's cloud hangar
//   POST /test/files/{**address}        raw body stored at /{address} (served under /dev-api/profile/...)
//   POST /test/wechat/{username}/scan   {openid, confirmed (default true), expired} the user's last bind QR is scanned
//   POST /test/share/down               {down} the share website answers no connection while down
//   GET  /test/share                    the drafts and Moments pages received [{key, kind, archiveId, sn, wxOpenid, payload, images}]
using System.IO.Compression;
using System.Text;
using System.Text.Json;
using static Server.Http;

namespace Server;

public class ShareDraft { public string Key, Kind, ArchiveId, Sn, WxOpenid, Payload; public int Images; public DateTime At; }
public class BindTicket { public string Ticket, Username, Openid = ""; public bool Scanned, Confirmed, Expired; }

public static class HangarApi
{
    static readonly Dictionary<string, string> planPaths = new();    // account -> address of the last archive poster
    static readonly List<ShareDraft> drafts = new();
    static readonly List<BindTicket> tickets = new();
    static bool shareDown;
    public static readonly TimeSpan RepeatWindow = TimeSpan.FromSeconds(30);   // one upload of an archive per 30 s

    public static void Map(WebApplication app)
    {
        Store.Resetting += () => { planPaths.Clear(); drafts.Clear(); tickets.Clear(); shareDown = false; };
        app.On("/professional/service/delhangar", DeleteSlot);
        app.On("/system/file/planPath", q =>
        {
            if (q.User == null) return Unauthorized(q);
            if (!q.Files.TryGetValue("planPath", out var png) || q["account"] == "") return R(500, "上传文件不能为空");
            var address = $"/profile/plan/{q["account"]}/{Store.NewToken()[..8]}.png";
            Store.Files[address] = png;
            planPaths[q["account"]] = address;
            return R(200, "上传成功", ("data", address));
        });
        app.On("/system/file/getPlanPathByAccount", q =>
            planPaths.TryGetValue(q["account"], out var a)
                ? R(200, "查询成功", ("data", new { account = q["account"], planUrl = "https://" + Host(q.Ctx) + "/dev-api" + a }))
                : R(500, "该账号没有飞机档案"));

        app.MapPost("/api/archive/draft", (HttpRequest r) => Share(r.HttpContext, "draft"));
        app.MapPost("/api/archive/moments", (HttpRequest r) => Share(r.HttpContext, "moments"));
        app.MapGet("/p/{key}", (string key) => { lock (Store.Gate) return drafts.Any(d => d.Key == key) ? Results.Content("<h1>飞机档案 " + key + "</h1>", "text/html") : Results.NotFound(); });

        app.On("/personal/verifyPassword", q =>
            Store.Find(q["username"]) is { } a && a.Password == q["password"] && q["password"] != "" ? R(200, "验证通过") : R(500, "账号或密码错误"));
        app.On("/personal/wechat/qrcode", q =>
        {
            if (q.User is not { } a) return Unauthorized(q);
            var t = new BindTicket { Ticket = Store.NewToken(), Username = a.Username };
            tickets.Add(t);
            return R(200, "操作成功", ("data", new { ticket = t.Ticket, qrCodeImage = "data:image/png;base64," + Convert.ToBase64String(Png(t.Ticket)) }));
        });
        app.On("/personal/wechat/scanResult", ScanResult);
        app.On("/personal/wechat/bind", q =>
        {
            if (q.User is not { } a) return Unauthorized(q);
            if (q["openid"] == "" || !tickets.Any(t => t.Username == a.Username && t.Confirmed && t.Openid == q["openid"])) return R(500, "未扫码确认");
            if (Store.Accounts.Any(x => x != a && x.WechatOpenid == q["openid"])) return R(500, "该微信已绑定其他账号");
            a.WechatOpenid = q["openid"];
            return R(200, "绑定成功");
        });

        app.MapGet("/test/hangar/{username}", (string username) =>
        {
            lock (Store.Gate)
                return Store.Find(username) is { } a
                    ? Results.Json(new { data = Store.Hangars.GetValueOrDefault(a.UuId, new()).OrderBy(p => p.Slot).Select(p => new { slot = p.Slot, name = p.Name }) })
                    : Results.NotFound();
        });
        app.MapPost("/test/files/{**address}", async (string address, HttpRequest r) =>
        {
            using var ms = new MemoryStream();
            await r.Body.CopyToAsync(ms);
            lock (Store.Gate) Store.Files["/" + address] = ms.ToArray();
            return Results.Json(new { address = "/" + address });
        });
        app.MapPost("/test/wechat/{username}/scan", async (string username, HttpRequest r) =>
        {
            var body = (await JsonDocument.ParseAsync(r.Body)).RootElement;
            lock (Store.Gate)
            {
                if (tickets.LastOrDefault(t => t.Username == username) is not { } t) return Results.NotFound();
                t.Scanned = true;
                t.Openid = body.TryGetProperty("openid", out var o) ? o.GetString() : "";
                t.Confirmed = !body.TryGetProperty("confirmed", out var c) || c.GetBoolean();
                t.Expired = body.TryGetProperty("expired", out var e) && e.GetBoolean();
                return Results.Json(new { ticket = t.Ticket });
            }
        });
        app.MapPost("/test/share/down", async (HttpRequest r) =>
        {
            var body = (await JsonDocument.ParseAsync(r.Body)).RootElement;
            lock (Store.Gate) shareDown = body.GetProperty("down").GetBoolean();
            return Results.Json(new { down = shareDown });
        });
        app.MapGet("/test/share", () => { lock (Store.Gate) return Results.Json(drafts, Json); });
    }

    static string Host(HttpContext c) => c.Request.Headers["X-Original-Host"].ToString() is { Length: > 0 } h ? h : c.Request.Host.ToString();

    /// <summary>form {uuId, slot}: slot -1 empties the hangar, else that slot goes and the later ones move up one.</summary>
    internal static IResult DeleteSlot(Req q)
    {
        if (q.User is not { } a) return Unauthorized(q);
        if (q["uuId"] != a.UuId) return R(500, "没有权限访问该机库");
        if (!int.TryParse(q["slot"], out var slot)) return R(500, "参数错误");
        var list = Store.Hangars.GetValueOrDefault(a.UuId, new());
        if (slot == -1) { list.Clear(); return R(200, "机库已清空"); }
        if (list.RemoveAll(p => p.Slot == slot) == 0) return R(500, "该槽位没有飞机");
        foreach (var p in list.Where(p => p.Slot > slot)) p.Slot--;
        return R(200, "删除成功");
    }

    /// <summary>The share website: multipart {sn, archiveId, payload (JSON with a title), wxOpenid, unionid, cover, views}.
    /// A draft answers its publish page, an archive already published its post; Moments needs a bound WeChat.</summary>
    static async Task<IResult> Share(HttpContext c, string kind)
    {
        if (shareDown) { c.Abort(); return Results.Empty; }
        var form = await c.Request.ReadFormAsync();
        lock (Store.Gate)
        {
            string archiveId = form["archiveId"], wx = form["wxOpenid"];
            string title = null;
            try { title = JsonDocument.Parse(form["payload"].ToString()).RootElement.GetProperty("title").GetString(); } catch (Exception) { }
            if (form.Files["cover"] == null) return Fail(400, "BAD_FIELD", "缺少封面图");
            if (string.IsNullOrEmpty(archiveId) || string.IsNullOrEmpty(title)) return Fail(400, "BAD_PAYLOAD", "档案数据不完整");
            if (kind == "moments" && string.IsNullOrEmpty(wx)) return Fail(401, "WX_UNBOUND", "请先绑定微信");
            var last = drafts.LastOrDefault(d => d.ArchiveId == archiveId && d.Kind == kind);
            if (last != null && DateTime.UtcNow - last.At < RepeatWindow)
            {
                c.Response.Headers["Retry-After"] = ((int)Math.Ceiling((RepeatWindow - (DateTime.UtcNow - last.At)).TotalSeconds)).ToString();
                return Fail(429, "RATE_LIMITED", "操作太频繁");
            }
            var d = new ShareDraft
            {
                Key = Store.NewToken()[..12], Kind = kind, ArchiveId = archiveId, Sn = form["sn"], WxOpenid = wx,
                Payload = form["payload"], Images = form.Files.Count, At = DateTime.UtcNow,
            };
            drafts.Add(d);
            string page = "https://" + Host(c) + "/p/" + d.Key;
            return kind == "moments"
                ? Results.Json(new { ok = true, momentKey = d.Key, shareUrl = page, reused = last != null })
                : Results.Json(new { ok = true, key = d.Key, publishUrl = page, autoMatched = !string.IsNullOrEmpty(wx) });
        }
    }

    static IResult Fail(int status, string code, string message) => Results.Json(new { ok = false, code, message }, statusCode: status);

    /// <summary>{ticket, snNumber}: waiting (not scanned, or scanned and not confirmed), expired, mismatch (another
    /// dongle than the account's), success (that WeChat is bound to another account), or unbound with the openid.</summary>
    static IResult ScanResult(Req q)
    {
        if (q.User is not { } a) return Unauthorized(q);
        var t = tickets.FirstOrDefault(x => x.Ticket == q["ticket"] && x.Username == a.Username);
        object S(string status, string msg, string openid = "") => new { status, msg, openid };
        if (t == null || t.Expired) return Results.Json(S("expired", "二维码已过期"));
        if (!t.Scanned) return Results.Json(S("waiting", "等待扫码"));
        if (!t.Confirmed) return Results.Json(S("waiting", "已扫码，请在手机上确认"));
        if (a.SnCode != "" && q["snNumber"] != "" && q["snNumber"] != a.SnCode) return Results.Json(S("mismatch", "账号与设备不匹配"));
        if (Store.Accounts.Any(x => x != a && x.WechatOpenid == t.Openid)) return Results.Json(S("success", "该微信已绑定其他账号"));
        return Results.Json(S("unbound", "已确认", t.Openid));
    }

    /// <summary>A PNG (grey, 8 px per module) of the ticket's bits, as the stand-in's picture of the bind QR code.</summary>
    static byte[] Png(string text)
    {
        var bits = Encoding.UTF8.GetBytes(text).SelectMany(b => Enumerable.Range(0, 8).Select(i => (b >> (7 - i) & 1) == 1)).ToArray();
        int side = (int)Math.Ceiling(Math.Sqrt(bits.Length)), size = side * 8;
        var raw = new MemoryStream();
        for (int y = 0; y < size; y++)
        {
            raw.WriteByte(0);
            for (int x = 0; x < size; x++) { int i = y / 8 * side + x / 8; raw.WriteByte(i < bits.Length && bits[i] ? (byte)0 : (byte)255); }
        }
        var png = new MemoryStream();
        png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
        void Chunk(string type, byte[] data)
        {
            var t = Encoding.ASCII.GetBytes(type);
            png.Write(BitConverter.GetBytes(System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(data.Length)));
            png.Write(t); png.Write(data);
            uint crc = 0xFFFFFFFF;
            foreach (var b in t.Concat(data)) { crc ^= b; for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1)); }
            png.Write(BitConverter.GetBytes(System.Buffers.Binary.BinaryPrimitives.ReverseEndianness(~crc)));
        }
        var header = new byte[13];
        System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header, size);
        System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), size);
        header[8] = 8; // 8-bit greyscale
        Chunk("IHDR", header);
        var z = new MemoryStream();
        using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
        Chunk("IDAT", z.ToArray());
        Chunk("IEND", Array.Empty<byte>());
        return png.ToArray();
    }
}
