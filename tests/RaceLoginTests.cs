// The race edition's start (scene RaceLogin), in-process against the server stand-in: the unit's race groups listed,
// the login with a name and a group, the flight plan downloaded into StreamingAssets, then StartMenu2D; the race result
// upload; the scene loading through the event bus with its overlay. The plan files the runs write are put back after.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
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
    /// <summary>The group's plan; the textures named are listed but missing on the server.</summary>
    static string Plan(params string[] missing) =>
        ",\"plan\":{\"planInfo\":{\"name\":\"蓝鹰\"},\"totalSetting\":\"{\\\"weather\\\":1}\",\"trainSetting\":{\"task\":\"钻圈\",\"trackName\":\"雪山\"}," +
        "\"preview\":\"" + B64("preview") + "\",\"textures\":{" +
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
        Assert.Equal("{\"name\":\"蓝鹰\"}", Read("currentAircraft.json"));
        Assert.Equal("{\"weather\":1}", Read("totalSetting.json"));
        Assert.Equal("钻圈", JObject.Parse(Read("currentPracticeSetting.json"))["task"]);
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
    public void RaceResultPublishedAfterTheRaceIsUploaded()
    {
        using var game = LoggedIn();
        Assert.Equal("StartMenu2D", SceneManager.GetActiveScene().name);
        var result = new PlaneUploadData { id = 1, task = "钻圈", trackName = "雪山", drivingScore = "87.50", drivingTime = "123.40" };
        EventManager.Instance.GetBroker<UploadResultEvent>().Publish(new UploadResultEvent(result));
        game.Run("wait 0.1");
        Assert.Equal(1, AppMain.Instance.resultId);
        var uploaded = JArray.Parse(server.Get("/test/race/results")).Single();
        Assert.Equal("racer01", uploaded["UserName"]);
        Assert.Equal("初中组", uploaded["GroupName"]);
        Assert.Equal("87.50", uploaded["DrivingScore"]);
        Assert.Equal("123.40", uploaded["DrivingTime"]);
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
