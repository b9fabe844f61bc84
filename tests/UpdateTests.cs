// The DLC update: the update icon of the DLC edition (in-process, behind the licence check), its hand-off to the
// updater (the built game as a process, which then starts the updater), and the updater itself (started as the
// README starts it: --program= --dlccode=), against modules the tests put on the server stand-in. The updater's
// games.json sits next to the build's folder; the tests point its modulesRoot at a folder of their own.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using SingleDLCUpdateTool;
using UnityEngine;
using Xunit;

[Collection("server")]
public class UpdateTests : IDisposable
{
    static ServerFixture server;
    readonly string modules = Directory.CreateTempSubdirectory("workshop-modules-").FullName;
    static readonly string BuildDir = Path.GetFullPath(Path.Combine(GameProcess.StreamingAssets, "..", ".."));

    public UpdateTests(ServerFixture fixture)
    {
        server = fixture;
        server.Post("/test/reset", "");
        server.Post("/test/update/region", "{\"prov\":\"浙江\",\"city\":\"杭州\"}");
        ForgetRegion();
        File.WriteAllText(Path.Combine(BuildDir, "games.json"), JsonSerializer.Serialize(new { modulesRoot = modules }));
    }

    /// <summary>Removes the IP region cache (24 h) of an earlier run, the game's and the tests' own.</summary>
    static void ForgetRegion()
    {
        foreach (var dir in new[] { BuildDir, Path.GetFullPath(Path.Combine(Application.dataPath, "..")) })
            File.Delete(Path.Combine(dir, "iploc.json"));
    }

    public void Dispose()
    {
        File.Delete(Path.Combine(BuildDir, "games.json"));
        Directory.Delete(modules, true);
    }

    static void Module(string id, string version, string files, string extra = "") =>
        server.Post("/test/update/modules", "{\"id\":\"" + id + "\",\"dlcCode\":\"dlc-demo\",\"version\":\"" + version + "\",\"files\":" + files + extra + "}");
    static string Updater(string program = "mod1") => GameProcess.Run("", "--program=\"" + program + "\" --dlccode=dlc-demo");
    static JsonElement Store(string list) => JsonDocument.Parse(server.Get("/test/update")).RootElement.GetProperty(list);
    string Read(string path) => File.ReadAllText(Path.Combine(modules, "mod1", path));

    static string CheckIcon(ProjectEnum edition = ProjectEnum.DLC)
    {
        using var game = new GameRun(edition);
        return game.Run("wait 1", "show") + game.Output;
    }

    [Fact]
    public void DlcEditionShowsUpdateIconWhenServerHasNewerAllowedVersion()
    {
        Module("mod1", "1.0.1", "{}");
        var text = CheckIcon();
        Assert.Contains("UpdateIcon/updateButton | Button", text);
        var ask = Store("asks")[0];
        Assert.Equal("浙江省,杭州", ask.GetProperty("regionName").GetString());
        Assert.Equal("127.0.0.1", ask.GetProperty("clientIp").GetString());
        Assert.Equal("dlc-demo", ask.GetProperty("dlcCode").GetString());
        Assert.Matches("^[0-9a-f-]{32,36}$", ask.GetProperty("deviceId").GetString());
    }

    // same version: no permission asked; refused by the server, or by its region limit when the IP region is unknown
    // (the check goes on with an empty region); another edition: no check at all
    [Fact]
    public void UpdateIconStaysHiddenUnlessNewerAndAllowed()
    {
        Module("mod1", "1.0.0", "{}");
        var texts = new[] { CheckIcon(), null, null, null };
        Assert.Contains("hasNewVersion=False", texts[0]);
        Assert.Equal(0, Store("asks").GetArrayLength());
        Module("mod1", "1.0.1", "{}", ",\"isUpdate\":\"0\"");
        Assert.Contains("权限=Ineligible", texts[1] = CheckIcon());
        server.Post("/test/reset", "");
        ForgetRegion();
        Module("mod1", "1.0.1", "{}", ",\"regions\":[\"浙江\"]");
        Assert.Contains("定位 region=, ip=", texts[2] = CheckIcon());
        Assert.Contains("权限=Ineligible", texts[2]);
        Assert.Contains("当前非 DLC 版本", texts[3] = CheckIcon(ProjectEnum.None));
        Assert.Equal(1, Store("asks").GetArrayLength());
        Assert.All(texts, t => Assert.DoesNotContain("UpdateIcon/updateButton", t));
    }

    [Fact]
    public void UpdateButtonStartsUpdaterWithProgramAndDlcCodeThenGameQuits()
    {
        Module("Debug", "1.0.1", "{\"a.txt\":\"A\"}");
        var text = GameProcess.Run("wait 1\nclick updateButton\n", "--edition DLC");
        Assert.Contains("已启动更新程序: " + Path.Combine(BuildDir, "net10.0", "Game") + " --program=\"Debug\" --dlccode=\"dlc-demo\"", text);
        Assert.Contains("[UpdateSyncManager] program=Debug, dlcCode=dlc-demo, path=" + Path.Combine(modules, "Debug"), text);
        Assert.Equal(2, text.Split("Application.Quit").Length - 1);   // the game, then the updater
        Assert.Equal("A", File.ReadAllText(Path.Combine(modules, "Debug", "a.txt")));
        Assert.Equal("浙江省,杭州", Store("reports")[0].GetProperty("region").GetString());
    }

    [Fact]
    public void UpdaterInstallsFullThenIncrementalAndRecordsVersion()
    {
        Module("mod1", "1.0.1", "{\"a.txt\":\"A\",\"sub/b.txt\":\"B\"}");
        Assert.Contains("0.0.0 -> 1.0.1，全量更新", Updater());
        Assert.Equal("A", Read("a.txt"));
        Assert.Equal("B", Read("sub/b.txt"));
        Assert.Equal("1.0.1", JsonDocument.Parse(Read("version.json")).RootElement.GetProperty("version").GetString());

        Module("mod1", "1.0.10", "{\"sub/b.txt\":\"B2\",\"c.txt\":\"C\"}");
        Assert.Contains("1.0.1 -> 1.0.10，增量更新", Updater());
        Assert.False(File.Exists(Path.Combine(modules, "mod1", "a.txt")));
        Assert.Equal("B2", Read("sub/b.txt"));
        Assert.Equal("C", Read("c.txt"));
        var game = JsonDocument.Parse(File.ReadAllText(Path.Combine(BuildDir, "games.json"))).RootElement.GetProperty("games")[0];
        Assert.Equal("mod1", game.GetProperty("id").GetString());
        Assert.Equal("1.0.10", game.GetProperty("localVersion").GetString());
        Assert.Contains("已是最新，无需更新", Updater());
    }

    // the local version.json's list against the server's: unchanged files are not fetched, files the list does not
    // name are left alone; a file whose MD5 does not match the list is only reported as a warning
    [Theory, InlineData(false), InlineData(true)]
    public void IncrementalPlanFetchesChangedAndNewDeletesGoneKeepsUnlisted(bool compact)
    {
        string dir = Directory.CreateDirectory(Path.Combine(modules, "mod1")).FullName;
        foreach (var (name, content) in new[] { ("keep.txt", "K"), ("change.txt", "old"), ("gone.txt", "G"), ("user.cfg", "mine") })
            File.WriteAllText(Path.Combine(dir, name), content);
        string Md5(string s) => Convert.ToHexString(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(s))).ToLowerInvariant();
        string list = "{\n  \"version\": \"1.0.0\",\n  \"files\": {\n    \"keep.txt\": \"" + Md5("K") +
            "\",\n    \"change.txt\": \"" + Md5("old") + "\",\n    \"gone.txt\": \"" + Md5("G") + "\"\n  }\n}";
        File.WriteAllText(Path.Combine(dir, "version.json"), compact ? list.Replace("\n", "").Replace(" ", "") : list);   // as written with or without spaces
        Module("mod1", "1.1.0", "{\"keep.txt\":\"K\",\"change.txt\":\"new\",\"new/n.txt\":\"N\"}", ",\"md5\":{\"new/n.txt\":\"0123\"}");
        int from = server.Console.Length;
        var text = Updater();
        Assert.Contains("文件MD5不匹配: new/n.txt", text);
        Assert.Contains("更新完成", text);
        Assert.Equal(new[] { "change.txt", "new/n.txt" }, server.Console.Substring(from).Split('\n').Where(l => l.Contains("GET /mod1/files/")).Select(l => l.Split("/files/")[1].Split(' ')[0]));
        Assert.Equal("new", Read("change.txt"));
        Assert.Equal("N", Read("new/n.txt"));
        Assert.Equal("mine", Read("user.cfg"));
        Assert.False(File.Exists(Path.Combine(dir, "gone.txt")));
    }

    [Fact]
    public void UpdaterReportsDurationsAndOutcome()
    {
        Module("mod1", "2.0.0", "{\"a.txt\":\"A\"}");
        Updater();
        var ok = Store("reports")[0];
        string F(JsonElement r, string k) => r.GetProperty(k).GetString();
        Assert.Equal(("mod1", "0.0.0", "2.0.0", "2", "1", ""), (F(ok, "softwareName"), F(ok, "versionBefore"), F(ok, "versionAfter"), F(ok, "updateType"), F(ok, "updateStatus"), F(ok, "failStage")));
        Assert.Equal(new[] { "request", "download", "check", "install" }.Sum(s => long.Parse(F(ok, s + "Duration"))), long.Parse(F(ok, "totalDuration")));
        Assert.Equal(File.ReadAllText(Path.Combine(BuildDir, "deviceid.dat")), F(ok, "deviceId"));
        Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d$", F(ok, "reportTime"));
    }

    // a file the list names that the server cannot send: three tries, then the update fails at the download stage
    [Fact]
    public void FailedDownloadIsReportedWithStageAndReason()
    {
        Module("mod1", "1.0.0", "{\"a.txt\":\"A\"}");
        Updater();
        Module("mod1", "1.0.1", "{\"a.txt\":\"A\"}", ",\"md5\":{\"b.txt\":\"x\"}");
        var text = Updater();
        Assert.Contains("[SingleDLC 重试 3/3] 下载失败: b.txt", text);
        var failed = Store("reports")[1];
        Assert.Equal("2", failed.GetProperty("updateStatus").GetString());
        Assert.Equal("下载", failed.GetProperty("failStage").GetString());
        Assert.Equal("文件下载失败: b.txt", failed.GetProperty("errorReason").GetString());
        Assert.Equal("1.0.0", VersionManager.Instance.GetLocalVersion(Path.Combine(modules, "mod1")));
    }

    [Fact]
    public void VersionCompareIsNumericPerPartAndPositiveWhenServerIsNewer()
    {
        var v = VersionManager.Instance;
        Assert.True(v.CompareVersionNumbers("1.0.9", "1.0.10") > 0);
        Assert.True(v.CompareVersionNumbers("159", "160") > 0);
        Assert.True(v.CompareVersionNumbers("1.2", "1.1.9") < 0);
        Assert.Equal(0, v.CompareVersionNumbers("1.0", "1.0.0"));
        Assert.True(v.CompareVersionNumbers("0.0.0", "0.1") > 0);
    }
}
