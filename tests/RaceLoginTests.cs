// The race edition's start (scene RaceLogin), in-process against the server stand-in: the unit's race groups listed,
// the login with a name and a group, the flight plan downloaded into StreamingAssets, then StartMenu2D; the race result
// upload; the scene loading through the event bus with its overlay. The plan files the runs write are put back after.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[Collection("server")]
public class RaceLoginTests : IDisposable
{
    static ServerFixture server;
    static readonly string Assets = Application.streamingAssetsPath;
    readonly Dictionary<string, byte[]> shipped;
    readonly int consoleFrom;

    public RaceLoginTests(ServerFixture fixture)
    {
        server = fixture;
        shipped = Directory.GetFiles(Assets, "*", SearchOption.AllDirectories).ToDictionary(f => f, File.ReadAllBytes);
        server.Post("/test/reset", "");
        server.Post("/test/accounts", "{\"username\":\"racer01\",\"realName\":\"张三\"}");
        Group("赛事测试", "初中组", "racer01", Plan());
        Group("赛事测试", "高中组", "", "");
        consoleFrom = server.Console.Length;
    }

    public void Dispose()
    {
        foreach (var f in Directory.GetFiles(Assets, "*", SearchOption.AllDirectories).Where(f => !shipped.ContainsKey(f))) File.Delete(f);
        foreach (var kv in shipped) File.WriteAllBytes(kv.Key, kv.Value);
    }

    static string B64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s));
    static readonly string PlaneJson = JsonConvert.SerializeObject(RaceTests.Plane(), new UnityTypeConverter());
    /// <summary>The group's plan: the plane, the settings, a one-flight ring race practice; the textures named are listed but missing on the server.</summary>
    static string Plan(params string[] missing) =>
        ",\"plan\":{\"planInfo\":" + PlaneJson + ",\"totalSetting\":\"{\\\"weather\\\":1}\",\"trainSetting\":" + JsonUtility.ToJson(new PracticeSettings
        { mode = "普通", flyMode = "普通", task = "极限钻圈", trackName = "E-RD05-小岛", task2 = "-", flyMode2 = "-", time = 600 }) +
        (missing.Contains("preview") ? "" : ",\"preview\":\"" + B64("preview") + "\"") + ",\"textures\":{" +
        string.Join(",", new[] { "color01", "color02", "color03", "color04" }.Select(c => "\"" + c + "\":\"" + (missing.Contains(c) ? "" : B64(c)) + "\"")) + "}}";
    static void Group(string unit, string name, string member, string plan) =>
        server.Post("/test/race/groups", "{\"unitName\":\"" + unit + "\",\"name\":\"" + name + "\",\"members\":[" + (member == "" ? "" : "\"" + member + "\"") + "]" + plan + "}");

    static string Read(string file) => File.ReadAllText(Path.Combine(Assets, file));
    static GameRun LoggedIn()
    {
        var game = new GameRun(scene: "RaceLogin");
        game.Run("wait 1.2", "type UserName racer01", "click LoginButton", "wait 1");
        return game;
    }

    [Fact]
    public void GroupsListedThenLoginDownloadsPlanAndLoadsStartMenu2D()
    {
        using var game = new GameRun(scene: "RaceLogin");
        Assert.Contains("GroupDropdown | Dropdown 0: \"初中组\" [0 初中组 | 1 高中组]", game.Run("wait 1.2", "show"));
        game.Run("type UserName racer01", "click LoginButton", "wait 1");
        Assert.True(SceneManager.GetActiveScene().name == "StartMenu2D", game.Output + server.Console);
        Assert.Equal(PlaneJson, Read("currentAircraft.json"));
        Assert.Equal("{\"weather\":1}", Read("totalSetting.json"));
        Assert.Equal("E-RD05-小岛", JObject.Parse(Read("currentPracticeSetting.json"))["trackName"]);
        var uuid = JObject.Parse(Read("uuId.json"));
        Assert.Equal("张三", uuid["username"]);
        Assert.Equal(AppMain.Instance.newToken, uuid["token"]);
        Assert.Equal("preview", Read("shot.png"));
        for (int i = 1; i <= 4; i++) Assert.Equal("color0" + i, Read("AircraftTexture/color0" + i + ".png"));
    }

    [Fact]
    public void UnitNameFileChoosesTheUnitAndAStrangerIsRefused()
    {
        File.WriteAllText(Path.Combine(Assets, "unitName.txt"), "飞行学院");
        Group("飞行学院", "A组", "racer02", Plan());
        using var game = LoggedIn();
        var shown = game.Run("show");
        Assert.Contains("GroupDropdown | Dropdown 0: \"A组\" [0 A组]", shown);
        Assert.Contains("TipText | Text \"该用户不在此比赛分组\"", shown);
        Assert.DoesNotContain("LoginButton | Button \"登录\" (not interactable)", shown);
        Assert.DoesNotContain("selectPlan", server.Console.Substring(consoleFrom));
    }

    [Fact]
    public void UnitWithoutGroupsRefusesTheLogin()
    {
        File.WriteAllText(Path.Combine(Assets, "unitName.txt"), "无此单位");
        using var game = LoggedIn();
        var shown = game.Run("show");
        Assert.Contains("GroupDropdown | Dropdown 0: \"\" []", shown);
        Assert.Contains("TipText | Text \"比赛分组不存在\"", shown);
        Assert.Equal("RaceLogin", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void FailedDownloadIsRetriedAfterFiveSeconds()
    {
        Group("赛事测试", "初中组", "racer01", Plan("color01"));
        using var game = LoggedIn();
        Assert.Equal("RaceLogin", SceneManager.GetActiveScene().name);
        Assert.False(File.Exists(Path.Combine(Assets, "AircraftTexture/color01.png")), game.Output);
        Assert.True(File.Exists(Path.Combine(Assets, "AircraftTexture/color02.png")), game.Output + server.Console);
        Group("赛事测试", "初中组", "racer01", Plan());
        game.Run("wait 4");
        Assert.Equal("RaceLogin", SceneManager.GetActiveScene().name);
        game.Run("wait 1.5");
        Assert.Equal("StartMenu2D", SceneManager.GetActiveScene().name);
        Assert.Equal("color01", Read("AircraftTexture/color01.png"));
    }

    [Fact]
    public void FailedPreviewDownloadIsRetriedToo()
    {
        Group("赛事测试", "初中组", "racer01", Plan("preview"));
        using var game = LoggedIn();
        Group("赛事测试", "初中组", "racer01", Plan());
        game.Run("wait 5.5");
        Assert.Equal("StartMenu2D", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void DownloadedPracticeIsFlownAndItsResultUploaded()
    {
        using var game = LoggedIn();
        Assert.Contains("TrackName | Text \"E-RD05-小岛\"", game.Run("show"));
        game.Run("click StartButton", "wait 6", "key Space", "wait 0.5");
        Assert.True(SceneManager.GetActiveScene().name == "Tejidao2D", game.Output);
        for (int i = 0; i < 10; i++) RaceTests.ThroughRing(game, Vector3.zero);
        Assert.Contains("Score | Text \"100.00\"", game.Run("wait 8", "show"));
        Assert.Equal("RingScoreDisplay2D", SceneManager.GetActiveScene().name);
        var uploaded = JArray.Parse(server.Get("/test/race/results")).Single();
        Assert.Equal(1, (long)uploaded["PlanId"]);                          // the plan of 初中组, the first group
        Assert.Equal("racer01", uploaded["UserName"]);
        Assert.Equal("初中组", uploaded["GroupName"]);
        Assert.Equal("极限钻圈", uploaded["Task"]);
        Assert.Equal("E-RD05-小岛", uploaded["TrackName"]);
        Assert.Equal("100.00", uploaded["DrivingScore"]);
        Assert.Equal(1, AppMain.Instance.resultId);
    }

    [Fact]
    public void DualTaskResultIsUploadedWithThePlan()
    {
        Group("赛事测试", "初中组", "racer01", Plan().Replace("极限钻圈", "双重任务").Replace("E-RD05-小岛", "E-DT01-荒漠"));
        using var game = LoggedIn();
        game.Run("click StartButton", "wait 6", "key Space", "wait 1.2");
        for (int i = 0; i < 10; i++) RaceTests.Answer(game, false);
        game.Run("wait 8");
        Assert.True(SceneManager.GetActiveScene().name == "DualTaskScoreDisplay2D", game.Output);
        var uploaded = JArray.Parse(server.Get("/test/race/results")).Single();
        Assert.Equal(1, (long)uploaded["PlanId"]);
        Assert.Equal("双重任务", uploaded["Task"]);
    }

    [Fact]
    public void RefreshLoadsTheSceneThroughTheEventBusWithTheOverlay()
    {
        using var game = new GameRun(scene: "RaceLogin");
        var shown = game.Run("wait 1.2", "click RaceLogin", "show");
        Assert.Contains("AppMain/LoadingCanvas | CanvasGroup alpha 1", shown);
        Assert.Contains("LoadingCanvas/SceneNameText | Text \"Loading: RaceLogin\"", shown);
        Assert.Contains("LoadingCanvas/ProgressText | Text \"100%\"", game.Run("wait 0.1", "show"));
        shown = game.Run("wait 1.2", "show");
        Assert.DoesNotContain("LoadingCanvas", shown);
        Assert.Contains("GroupDropdown | Dropdown 0: \"初中组\" [0 初中组 | 1 高中组]", shown);
        Assert.Single(UnityEngine.Object.FindObjectsOfType<EventManager>());
    }
}
