// Stand-in for the game's web servers: the 2D races (grade uploads, grade lists, practice settings).
using static Server.Http;

namespace Server;

public static class RaceApi
{
    /// <summary>A grade (AircraftGrade) or a practice setting (PracticeSettings) as the client sent it, with its id and owner.</summary>
    class Row { public long Id; public int UserId; public Dictionary<string, string> Fields = new(StringComparer.OrdinalIgnoreCase); }

    static readonly List<Row> Grades = new(), Settings = new();
    static long nextId = 1;
    static readonly string[] SecondFields = { "flyMode2", "task2", "trackName2", "pilotTotalTime2", "pilotTotalScore2", "groupName" };

    public static void Map(WebApplication app)
    {
        Store.Resetting += () => { Grades.Clear(); Settings.Clear(); nextId = 1; };
        app.On("/system/grade", q => Add(q, Grades));
        app.On("/system/grade/editGrade", EditGrade);
        app.On("/system/grade/list", q => List(q, Grades));
        app.On("/system/grade/del", q => Delete(q, Grades));
        app.On("/system/settings", q => Add(q, Settings));
        app.On("/system/settings/list", q => List(q, Settings));
        app.On("/system/settings/listPracticeSettings", q => List(q, Settings));
        app.On("/system/settings/delPracticeSettings", q => Delete(q, Settings));
        app.On("/vue/user/getHangarList", HangarList);
        // test hook: every grade uploaded, as stored
        app.MapGet("/test/grades", () => { lock (Store.Gate) return Results.Json(Grades.Select(Shape).ToList(), Json); });
    }

    /// <summary>The grades uploaded, each with its account (the test flight's hook GET /test/flight).</summary>
    public static List<Dictionary<string, object>> Sent() => Grades.Select(r =>
    {
        var d = Shape(r);
        d["account"] = Store.Accounts.FirstOrDefault(a => a.UserId == r.UserId)?.Username;
        return d;
    }).ToList();

    /// <summary>JSON body of the row: keeps what was sent; answers the new id in data (the score screens read it for the second flight).</summary>
    static IResult Add(Req q, List<Row> rows)
    {
        if (q.User is not { } a) return Unauthorized(q);
        var row = new Row { Id = nextId++, UserId = a.UserId };
        foreach (var kv in q.Args) if (!kv.Key.Equals("id", StringComparison.OrdinalIgnoreCase)) row.Fields[kv.Key] = kv.Value;
        rows.Add(row);
        return R(200, "操作成功", ("data", row.Id));
    }

    /// <summary>SecondGrade {id, flyMode2, task2, trackName2, pilotTotalTime2, pilotTotalScore2, groupName}: the second flight of a grade.</summary>
    static IResult EditGrade(Req q)
    {
        if (q.User is not { } a) return Unauthorized(q);
        var row = Grades.FirstOrDefault(g => g.Id.ToString() == q["id"] && g.UserId == a.UserId);
        if (row == null) return R(500, "成绩不存在");
        foreach (var f in SecondFields) if (q.Has(f)) row.Fields[f] = q[f];
        return R(200, "操作成功");
    }

    /// <summary>The account's rows, newest first; a DLC build lists only the rows of its dlcCode.</summary>
    static IResult List(Req q, List<Row> rows)
    {
        if (q.User is not { } a) return Unauthorized(q);
        var mine = rows.Where(r => r.UserId == a.UserId && (q["dlcCode"] == "" || r.Fields.GetValueOrDefault("dlcCode") == q["dlcCode"]));
        return R(200, "查询成功", ("data", mine.OrderByDescending(r => r.Id).Select(Shape).ToList()));
    }

    static IResult Delete(Req q, List<Row> rows)
    {
        if (q.User is not { } a) return Unauthorized(q);
        return rows.RemoveAll(r => r.Id.ToString() == q["id"] && r.UserId == a.UserId) > 0 ? R(200, "删除成功") : R(500, "记录不存在");
    }

    /// <summary>SelectMenuManage's plane slots, form {uuId}: data [{slot, name, chartletName, chartlet, planeInfo}].</summary>
    static IResult HangarList(Req q)
    {
        if (q.User is not { } a) return Unauthorized(q);
        if (q["uuId"] != a.UuId) return R(500, "没有权限访问该机库");
        var rows = Store.Hangars.GetValueOrDefault(a.UuId, new()).OrderBy(p => p.Slot)
            .Select(p => new { slot = p.Slot, name = p.Name, chartletName = p.ChartletName, chartlet = p.Chartlet, planeInfo = p.PlaneInfo }).ToList();
        return R(200, "查询成功", ("data", rows));
    }

    /// <summary>The row as the client's DTO reads it: id, time and trackFlyTwice as numbers, the rest as text.</summary>
    static Dictionary<string, object> Shape(Row r)
    {
        var d = new Dictionary<string, object> { ["id"] = r.Id };
        foreach (var (k, v) in r.Fields)
            d[k] = k is "time" or "trackFlyTwice" && long.TryParse(v, out var n) ? n : v;
        return d;
    }
}
