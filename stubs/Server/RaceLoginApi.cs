// Stand-in for the game's web servers: the race edition's start (race groups, race login, plan download, result upload).
// A unit's race groups each hold their members (accounts of the store, by user name) and the flight plan handed to
// them: plane, settings, practice settings, preview picture and the plane's four textures (served under /profile/race/).
// Test hooks:
//   POST /test/race/groups  {unitName, name, members: [username], plan: {planInfo, totalSetting, trainSetting (strings
//                           or objects), preview: base64, textures: {color01..color04: base64 ("" = listed but missing)}}}
//                           -> {id}; replaces a group of the same unit and name
//   GET  /test/race/results the race results uploaded
using System.Text.Json;
using static Server.Http;

namespace Server;

public static class RaceLoginApi
{
    class Group { public long Id; public string Unit = "", Name = ""; public List<string> Members = new(); public JsonElement? Plan; }
    public class Result { public long Id, PlanId; public string UserName = "", GroupName = "", Task = "", TrackName = "", DrivingScore = "", DrivingTime = ""; }

    static readonly List<Group> Groups = new();
    static readonly Dictionary<string, (string Unit, string Name)> GroupOfToken = new();
    static readonly List<Result> Uploads = new();

    public static void Map(WebApplication app)
    {
        Store.Resetting += () => { Groups.Clear(); GroupOfToken.Clear(); Uploads.Clear(); };
        app.On("/system/groups/getGroupsByName", q =>
            R(200, "查询成功", ("data", Groups.Where(g => g.Unit == q["unitName"]).Select(g => new { id = g.Id, name = g.Name }).ToList())));
        app.On("/system/flyingScore/selectPlan", SelectPlan);
        app.On("/system/flyingScore", UploadResult);
        app.MapPost("/test/race/groups", async (HttpRequest r) =>
        {
            var body = (await JsonDocument.ParseAsync(r.Body)).RootElement;
            lock (Store.Gate) return Results.Json(new { id = AddGroup(body) });
        });
        app.MapGet("/test/race/results", () => { lock (Store.Gate) return Results.Json(Uploads, Json); });
    }

    static Group Find(string unit, string name) => Groups.FirstOrDefault(g => g.Unit == unit && g.Name == name);

    /// <summary>/professional/login from the race edition: LoginParams {username, groupName, unitName, type}.</summary>
    public static IResult Login(Req q)
    {
        var g = Find(q["unitName"], q["groupName"]);
        if (g == null) return R(500, "比赛分组不存在");
        var a = Store.Find(q["username"]);
        if (a == null || !g.Members.Contains(a.Username)) return R(500, "该用户不在此比赛分组");
        var token = Store.OpenSession(a);
        GroupOfToken[token] = (g.Unit, g.Name);
        return R(200, "操作成功", ("token", token), ("groupId", g.Id), ("userId", a.UserId), ("realName", a.DisplayName), ("unitName", g.Unit));
    }

    /// <summary>The flight plan of the logged-in user's group: data {id, planInfo, totalSetting, trainSetting, previewPic, attachPic}.</summary>
    static IResult SelectPlan(Req q)
    {
        if (q.User == null || !GroupOfToken.TryGetValue(q.Token, out var key)) return Unauthorized(q);
        var g = Find(key.Unit, key.Name);
        if (g?.Plan is not { } p) return R(500, "该分组未设置飞行方案");
        string Text(string name) => !p.TryGetProperty(name, out var v) ? "" : v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
        var textures = p.TryGetProperty("textures", out var t) ? t.EnumerateObject().Select(x => $"/profile/race/{g.Id}/plan_{x.Name}") : [];
        return R(200, "操作成功", ("data", new
        {
            id = g.Id, planInfo = Text("planInfo"), totalSetting = Text("totalSetting"), trainSetting = Text("trainSetting"),
            previewPic = $"/profile/race/{g.Id}/preview.png", attachPic = string.Join(",", textures),
        }));
    }

    /// <summary>A race result (PlaneUploadData {id, task, trackName, drivingScore, drivingTime}): data = the result's id.</summary>
    static IResult UploadResult(Req q)
    {
        if (q.User == null || !GroupOfToken.TryGetValue(q.Token, out var key)) return Unauthorized(q);
        var r = new Result
        {
            Id = Uploads.Count + 1, PlanId = long.TryParse(q["id"], out var id) ? id : 0, UserName = q.User.Username, GroupName = key.Name,
            Task = q["task"], TrackName = q["trackName"], DrivingScore = q["drivingScore"], DrivingTime = q["drivingTime"],
        };
        Uploads.Add(r);
        return R(200, "操作成功", ("data", r.Id));
    }

    static long AddGroup(JsonElement body)
    {
        string S(string name) => body.TryGetProperty(name, out var v) ? v.GetString() : "";
        var old = Find(S("unitName"), S("name"));
        var g = new Group { Id = old?.Id ?? Groups.Select(x => x.Id).DefaultIfEmpty(0).Max() + 1, Unit = S("unitName"), Name = S("name") };
        if (body.TryGetProperty("members", out var m)) g.Members = m.EnumerateArray().Select(x => x.GetString()).ToList();
        if (body.TryGetProperty("plan", out var p))
        {
            g.Plan = p.Clone();
            foreach (var k in Store.Files.Keys.Where(k => k.StartsWith($"/profile/race/{g.Id}/")).ToList()) Store.Files.Remove(k);
            if (p.TryGetProperty("preview", out var pv)) Store.Files[$"/profile/race/{g.Id}/preview.png"] = Convert.FromBase64String(pv.GetString());
            if (p.TryGetProperty("textures", out var t))
                foreach (var x in t.EnumerateObject().Where(x => x.Value.GetString() != ""))
                    Store.Files[$"/profile/race/{g.Id}/plan_{x.Name}"] = Convert.FromBase64String(x.Value.GetString());
        }
        if (old == null) Groups.Add(g); else Groups[Groups.IndexOf(old)] = g;
        return g.Id;
    }
}
