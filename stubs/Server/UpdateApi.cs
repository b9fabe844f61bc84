// Stand-in for the game's web servers: the DLC updater (version, eligibility, IP region, report, module files).
// A module's version.json lists each file's MD5, and its full zip holds the files and version.json. Eligibility: the
// module's own isUpdate flag, limited to its regions if any. Test hooks:
//   POST /test/update/modules  {id (module folder = --program), dlcCode, version, files: {path: text}, md5: {path: md5}
//                               (stale entries), isUpdate ("1"/"0", default "1"), regions: [part of regionName], ...}
//   POST /test/update/region   {ip (default 127.0.0.1), prov, city}: what the IP service answers for that caller
//   GET  /test/update          {asks: eligibility requests, reports: update reports}
using System.IO.Compression;
using System.Text;
using System.Text.Json;
using static Server.Http;

namespace Server;

public class DlcModule
{
    public string Id = "", DlcCode = "", Version = "", SoftwareName = "", UpdateContent = "", IsUpdate = "1";
    public List<string> Regions = new();                 // regions allowed to update (a part of regionName); empty: all
    public Dictionary<string, string> Files = new();     // relative path -> text
    public Dictionary<string, string> Md5 = new();       // an MD5 listed in place of the file's own, or for a file not here (stale entries)

    public string VersionJson() => JsonSerializer.Serialize(new
    {
        version = Version,
        files = Files.Keys.Union(Md5.Keys).ToDictionary(k => k, k => Md5.GetValueOrDefault(k) ?? Store.Md5(Encoding.UTF8.GetBytes(Files[k]))),
    }, new JsonSerializerOptions(Json) { WriteIndented = true });
}

public static class UpdateApi
{
    static readonly List<DlcModule> Modules = new();
    static readonly Dictionary<string, (string Prov, string City)> Regions = new();   // by client IP
    static readonly List<Dictionary<string, string>> Asks = new(), Reports = new();

    public static void Map(WebApplication app)
    {
        Store.Resetting += () => { Modules.Clear(); Regions.Clear(); Asks.Clear(); Reports.Clear(); };

        // ip9.com.cn/get: the region of the caller's IP
        app.MapGet("/get", (HttpContext c) =>
        {
            string ip = c.Connection.RemoteIpAddress?.MapToIPv4().ToString() ?? "";
            lock (Store.Gate)
                return Regions.TryGetValue(ip, out var r)
                    ? Results.Json(new { ret = 200, data = new { ip, prov = r.Prov, city = r.City } })
                    : Results.Json(new { ret = 404, data = (object)null, msg = "未知IP" });
        });
        app.On("/rebel/getDlcVersion", q => Module(q["dlcCode"]) is { } m
            ? R(200, "查询成功", ("data", new { version = m.Version, softwareName = m.SoftwareName, updateContent = m.UpdateContent, releaseType = 1, status = 1, fileUrl = $"/{m.Id}/{m.Id}_full.zip" }))
            : R(500, "模块不存在"));
        app.On("/rebel/isDlcRebel", q =>
        {
            Asks.Add(new(q.Args));
            if (Module(q["dlcCode"]) is not { } m) return R(500, "模块不存在");
            bool allowed = m.IsUpdate == "1" && (m.Regions.Count == 0 || m.Regions.Any(r => q["regionName"].Contains(r)));
            return R(200, "查询成功", ("data", new { isUpdate = allowed ? "1" : "0", updateContent = allowed ? m.UpdateContent : "" }));
        });
        app.On("/rebel/updateMonitor", q => { Reports.Add(new(q.Args)); return R(200, "上报成功"); });

        // the download host: {id}/version.json, {id}/files/{path}, {id}/{id}_full.zip
        app.MapGet("/{id}/version.json", (string id) => { lock (Store.Gate) return ById(id) is { } m ? Results.Text(m.VersionJson(), "application/json") : Results.NotFound(); });
        app.MapGet("/{id}/files/{**path}", (string id, string path) =>
        {
            lock (Store.Gate)
                return ById(id) is { } m && m.Files.TryGetValue(path, out var text) ? Results.Bytes(Encoding.UTF8.GetBytes(text), "application/octet-stream") : Results.NotFound();
        });
        app.MapGet("/{id}/{name}_full.zip", (string id, string name) =>
        {
            lock (Store.Gate)
            {
                if (name != id || ById(id) is not { } m) return Results.NotFound();
                var ms = new MemoryStream();
                using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                    foreach (var (path, text) in m.Files.Append(new("version.json", m.VersionJson())))
                        using (var w = new StreamWriter(zip.CreateEntry(path).Open())) w.Write(text);
                return Results.Bytes(ms.ToArray(), "application/zip");
            }
        });

        // test hooks
        app.MapPost("/test/update/modules", async (HttpRequest r) =>
        {
            var body = (await JsonDocument.ParseAsync(r.Body)).RootElement;
            lock (Store.Gate)
            {
                var m = new DlcModule();
                Store.Patch(m, body);
                Modules.RemoveAll(x => x.Id == m.Id);
                Modules.Add(m);
                return Results.Json(new { m.Id, m.DlcCode, m.Version });
            }
        });
        app.MapPost("/test/update/region", async (HttpRequest r) =>
        {
            var b = (await JsonDocument.ParseAsync(r.Body)).RootElement;
            string Get(string k) => b.TryGetProperty(k, out var v) ? v.GetString() : null;
            lock (Store.Gate) Regions[Get("ip") ?? "127.0.0.1"] = (Get("prov") ?? "", Get("city") ?? "");
            return Results.Json(new { set = true });
        });
        app.MapGet("/test/update", () => { lock (Store.Gate) return Results.Json(new { asks = Asks, reports = Reports }, Json); });
    }

    static DlcModule Module(string dlcCode) => Modules.FirstOrDefault(m => m.DlcCode == dlcCode);
    static DlcModule ById(string id) => Modules.FirstOrDefault(m => m.Id == id);
}
