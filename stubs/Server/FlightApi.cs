// Stand-in for the game's web servers: the test flight (flight data for the AI assistant, hangar-slot save, practice grade).
// The plane's textures come from /dev-api/profile/** (MainPageApi). Test hook: GET /test/flight -> {aiInfo, grades, hangars}.
using static Server.Http;

namespace Server;

public static class FlightApi
{
    /// <summary>What was uploaded, with the uploading account: AIPlaneInfo bodies. The practice grade (AircraftGrade) goes to
    /// /system/grade with the races' grades (RaceApi).</summary>
    static readonly List<Dictionary<string, string>> AiInfos = new();

    public static void Map(WebApplication app)
    {
        Store.Resetting += () => AiInfos.Clear();
        // AIPlaneInfo {versionName, planInfo (PlaneData JSON), resultInfo (AirInfo JSON), version, rule}
        app.On("/system/aiInfo/add", q => Keep(q, AiInfos, "planInfo", "resultInfo"));
        app.On("/professional/service/upload/planeInfo", SaveToSlot);
        app.On("/personal/service/upload/planeInfo", SaveToSlot);
        app.MapGet("/test/flight", () =>
        {
            lock (Store.Gate) return Results.Json(new { aiInfo = AiInfos, grades = RaceApi.Sent(), hangars = Store.Hangars }, Json);
        });
    }

    static IResult Keep(Req q, List<Dictionary<string, string>> list, params string[] required)
    {
        if (q.User is not { } a) return Unauthorized(q);
        if (required.Any(k => q[k] == "")) return R(500, "参数不完整");
        list.Add(new Dictionary<string, string>(q.Args) { ["account"] = a.Username });
        return R(200, "新增成功");
    }

    /// <summary>PlaneInfoData {uuid, name, chartlet, chartletName, planeInfo, slot}: the plane takes the slot, replacing the one there
    /// (manage mode's addPlane: not imported).</summary>
    internal static IResult SaveToSlot(Req q)
    {
        if (q.User is not { } a) return Unauthorized(q);
        if (q["uuid"] != "" && q["uuid"] != a.UuId) return R(500, "没有权限访问该机库");
        if (!int.TryParse(q["slot"], out int slot) || slot < 1 || q["planeInfo"] == "") return R(500, "参数不完整");
        var list = Store.Hangars.TryGetValue(a.UuId, out var l) ? l : Store.Hangars[a.UuId] = new();
        var old = list.FirstOrDefault(p => p.Slot == slot);
        list.RemoveAll(p => p.Slot == slot);
        list.Add(new HangarPlane
        {
            Id = old?.Id ?? Store.Hangars.Values.SelectMany(x => x).Select(x => x.Id).DefaultIfEmpty(0).Max() + 1, Slot = slot,
            Number = q.Path.EndsWith("/addPlane") ? 0 : slot, Name = q["name"],
            ChartletName = q["chartletName"], Chartlet = q["chartlet"], PlaneInfo = q["planeInfo"],
        });
        return R(200, "上传成功");
    }
}
