// Stand-in for the game's web servers: the DLC modules (the DLC catalogue and the licences bound to a dongle serial;
// card keys are always refused, so only a test's own call grants a licence) and the department launcher's version.
// Test hooks:
//   POST /test/dlc      {dlcCode, dlcName, disabled?, snNumber?, expires? (yyyy-MM-dd), unbound?}: a catalogue entry,
//                       and with snNumber a licence of that dongle until expires (none: permanent)
//   POST /test/version  {versionName, address}: the department launcher's newest version
using System.Text.Json;
using static Server.Http;

namespace Server;

public static class DlcApi
{
    class Dlc { public string Name = ""; public bool Disabled; }
    class Licence { public string Sn = "", Code = ""; public DateTime? Expires; public bool Unbound; }

    static readonly Dictionary<string, Dlc> Catalogue = new();
    static readonly List<Licence> Licences = new();
    static string versionName, address;

    static void Reset()
    {
        Catalogue.Clear(); Licences.Clear();
        versionName = "1.0.0"; address = "https://train.example/download/航空科创平台.zip";
    }

    public static void Map(WebApplication app)
    {
        Reset();
        Store.Resetting += Reset;
        app.On("/client/dcl/getDlcUser", DlcUser);
        app.On("/client/dcl/isActive", q => R(200, "查询成功", ("data", new { statusValue = State(q["dlcCode"], q["snNumber"]) })));
        app.On("/client/dcl/activeDlc", q => R(500, "卡密无效"));
        app.On("/system/version/getVersion", q => q.User == null ? Unauthorized(q)
            : R(200, "操作成功", ("data", new { versionName, address })));

        app.MapPost("/test/dlc", async (HttpRequest r) =>
        {
            var b = (await JsonDocument.ParseAsync(r.Body)).RootElement;
            string S(string k) => b.TryGetProperty(k, out var v) ? v.GetString() : null;
            bool B(string k) => b.TryGetProperty(k, out var v) && v.GetBoolean();
            lock (Store.Gate)
            {
                Catalogue[S("dlcCode")] = new Dlc { Name = S("dlcName") ?? "", Disabled = B("disabled") };
                if (S("snNumber") is { } sn)
                {
                    Licences.RemoveAll(l => l.Sn == sn && l.Code == S("dlcCode"));
                    Licences.Add(new Licence { Sn = sn, Code = S("dlcCode"), Unbound = B("unbound"), Expires = S("expires") is { } e ? DateTime.Parse(e) : null });
                }
            }
            return Results.Json(new { dlcCode = S("dlcCode") });
        });
        app.MapPost("/test/version", async (HttpRequest r) =>
        {
            var b = (await JsonDocument.ParseAsync(r.Body)).RootElement;
            lock (Store.Gate) { versionName = b.GetProperty("versionName").GetString(); address = b.GetProperty("address").GetString(); }
            return Results.Json(new { versionName });
        });
    }

    static Licence Find(string code, string sn) => Licences.FirstOrDefault(l => l.Code == code && l.Sn == sn && sn != "");
    static bool Expired(Licence l) => l.Expires is { } e && e.Date < DateTime.Today;

    /// <summary>isActive: what a click on the DLC may do ("正常" launches; the others ask for a card key or are shown).</summary>
    static string State(string code, string sn)
    {
        var l = Find(code, sn);
        if (l == null) return "未激活";
        if (l.Unbound) return "已解绑";
        if (Expired(l)) return "已过期";
        return Catalogue.TryGetValue(code, out var d) && d.Disabled ? "该DLC已停用" : "正常";
    }

    /// <summary>DlcCodes {dlcCodes[], snNumber}: each known DLC with its licence (statusValue) and its own state (sourceValue).</summary>
    static IResult DlcUser(Req q)
    {
        string[] codes = [];
        try { if (q["dlcCodes"].StartsWith('[')) codes = JsonSerializer.Deserialize<string[]>(q["dlcCodes"]) ?? []; } catch (JsonException) { }
        var rows = codes.Where(Catalogue.ContainsKey).Select(c =>
        {
            var l = Find(c, q["snNumber"]);
            var status = l == null ? "未激活" : l.Unbound ? "已解绑" : Expired(l) ? "已过期"
                       : l.Expires is { } e ? "有效期至" + e.ToString("yyyy-MM-dd") : "永久有效";
            return new { dlcCode = c, dlcName = Catalogue[c].Name, statusValue = status, sourceValue = Catalogue[c].Disabled ? "停用" : "正常" };
        }).ToList();
        return R(200, "查询成功", ("data", rows));
    }
}
