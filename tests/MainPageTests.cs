// The main page's jobs, after logging in against the server stand-in. The server edition logs in by the dongle
// serial typed in, behind the licence check (GameRun); the default and personal editions log in with the editor
// login, which calls the dongle check itself, so they run as a process in the seconds before the refusal.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

[Collection("server")]
public class MainPageTests
{
    static ServerFixture server;
    const string Login = "type Account pilot0001\ntype Password secret123\nclick EditorLoginButton\nwait 1\n";

    public MainPageTests(ServerFixture fixture)
    {
        server = fixture;
        server.Post("/test/reset", "");
        server.Post("/test/accounts", "{\"username\":\"pilot0001\",\"password\":\"secret123\",\"phone\":\"13912345678\",\"snCode\":\"1234\"}");
    }

    static GameRun ServerEditionMainPage()
    {
        var game = new GameRun(ProjectEnum.Server);
        game.Run("type SNCode 1234", "click UsbLoginButton", "wait 1", "wait 1");
        return game;
    }

    [Fact]
    public void ProfessionalMenuAfterUserInfoAndCloudHangar()
    {
        server.Post("/test/hangar", "{\"username\":\"pilot0001\",\"slot\":1,\"name\":\"蓝鹰\",\"planeInfo\":{}}");
        var text = GameProcess.Run(Login + "wait 0.6\nshow\n");
        Assert.Contains("GET /dev-api/professional/getInfo -> 200", server.Console);
        Assert.Contains("POST /dev-api/professional/service/getHangarByUUID -> 200", server.Console);
        Assert.Contains("\"name\": \"蓝鹰\"", text);
        foreach (var button in new[] { "EditorPlaneButton", "MyHangerButton", "LocalHangerButton", "RaceButton", "BackButton" })
            Assert.Contains("MainContent/" + button + " | Button", text);
        Assert.Contains("VersionText | Text \"软件版本:\"", text);
        Assert.Contains("UserNameText | Text \"pilot0001\"", text);
    }

    [Fact]
    public void PersonalMenuFetchesModulesAndPersonalHangar()
    {
        server.Post("/test/accounts/pilot0001", "{\"timeLimitModule\":\"1\",\"twoModuleDate\":\"30\"}");
        var text = GameProcess.Run(Login + "wait 0.6\nshow\n", "--edition PersonalFTD");
        Assert.Contains("/dev-api/vue/user/getUserInfo -> 200", server.Console);
        Assert.Contains("GET /dev-api/personal/getInfo -> 200", server.Console);
        Assert.Contains("POST /dev-api/personal/service/getHangarByUUID -> 200", server.Console);
        Assert.Contains("\"timeLimitModule\":1", text);
        Assert.Contains("RaceButton | Button \"竞赛\" (not interactable)", text);
        Assert.DoesNotContain("VersionText | Text", text);
    }

    [Fact]
    public void ServerEditionShowsBaseAndAdvancedChoiceByServiceState()
    {
        server.Post("/test/accounts/pilot0001", "{\"advancedStatus\":\"1\"}");
        using var game = ServerEditionMainPage();
        var shown = game.Run("show");
        Assert.DoesNotContain("LocalHangerButton", shown);
        Assert.True(shown.Contains("VersionText1 | Text \"软件版本:\""), shown + game.Output);
        Assert.Contains("飞机智造/BaseAndProPage/BaseButton | Button \"基础版\"", shown);
        Assert.Contains("飞机智造/BaseAndProPage/ProButton | Button \"进阶版\" (not interactable)", shown);
        shown = game.Run("click BaseButton", "show");
        Assert.DoesNotContain("BaseAndProPage", shown);
        Assert.Equal(0, StaticHolder.versionState);
        Assert.False(StaticHolder.isPro);
    }

    static string Md5(byte[] b) => BitConverter.ToString(MD5.HashData(b)).Replace("-", "").ToLower();
    static byte[][] Files(string tag) => Enumerable.Range(0, 6).Select(i => Encoding.UTF8.GetBytes(tag + "-file-" + i)).ToArray();
    static void AddPlane(int id, int number, byte[][] files) =>
        server.Post("/test/planes", "{\"id\":" + id + ",\"name\":\"plane" + id + "\",\"number\":" + number + ",\"files\":[" +
            string.Join(",", files.Select(f => "\"" + Convert.ToBase64String(f) + "\"")) + "]}");
    static readonly string[] Names = { "1.png", "2.png", "3.png", "4.png", "Screenshot.png" };
    static void WriteLocal(string root, int id, byte[][] files, string name)
    {
        var dir = Directory.CreateDirectory(Path.Combine(root, id.ToString())).FullName;
        for (int i = 0; i < 5; i++) File.WriteAllBytes(Path.Combine(dir, Names[i]), files[i]);
        File.WriteAllBytes(Path.Combine(dir, name + ".txt"), files[5]);
    }

    // new, changed, removed and unchanged planes against the server's list with MD5s
    [Fact]
    public void LocalHangerSyncDownloadsChangedDeletesGoneWritesSortOrder()
    {
        string root = Path.Combine(Application.streamingAssetsPath, "LocalAircraftInfo");
        if (Directory.Exists(root)) Directory.Delete(root, true);
        var same = Files("same"); var changedOld = Files("old"); var changedNew = Files("new"); var fresh = Files("fresh");
        changedOld[0] = changedNew[0];
        AddPlane(1, 3, same); AddPlane(2, 1, changedNew); AddPlane(3, 2, fresh);
        WriteLocal(root, 1, same, "plane1"); WriteLocal(root, 2, changedOld, "plane2"); WriteLocal(root, 9, Files("gone"), "plane9");
        var sameStamp = File.GetLastWriteTimeUtc(Path.Combine(root, "1", "1.png"));
        try
        {
            using var game = ServerEditionMainPage();
            game.Run("wait 1");
            Assert.True(StaticHolder.isDownLoadedPlane, game.Output);
            foreach (var (id, files) in new[] { (1, same), (2, changedNew), (3, fresh) })
            {
                for (int i = 0; i < 5; i++) Assert.Equal(Md5(files[i]), Md5(File.ReadAllBytes(Path.Combine(root, id.ToString(), Names[i]))));
                Assert.Equal(Md5(files[5]), Md5(File.ReadAllBytes(Directory.GetFiles(Path.Combine(root, id.ToString()), "*.txt").Single())));
            }
            Assert.Equal(sameStamp, File.GetLastWriteTimeUtc(Path.Combine(root, "1", "1.png")));
            Assert.False(Directory.Exists(Path.Combine(root, "9")));
            Assert.Equal("2,3,1", File.ReadAllText(Path.Combine(root, "sort.txt")).Trim());
        }
        finally { Directory.Delete(root, true); }
    }

    [Fact]
    public void LocalHangerButtonEnabledAfterSync()
    {
        string root = Path.Combine(GameProcess.StreamingAssets, "LocalAircraftInfo");
        AddPlane(5, 1, Files("five"));
        try
        {
            var text = GameProcess.Run(Login + "wait 0.6\nshow\n");
            Assert.Contains("LocalHangerButton | Button \"本地机库\"\n", text.Replace("\r", ""));
            Assert.True(File.Exists(Path.Combine(root, "5", "plane5.txt")));
        }
        finally { if (Directory.Exists(root)) Directory.Delete(root, true); }
    }

    [Theory]
    [InlineData("EditorPlaneButton", "scene: EditPlane")]
    [InlineData("MyHangerButton", "scene: MyHanger")]
    [InlineData("LocalHangerButton", "scene: MyLocalHanger")]
    [InlineData("BackButton", "scene: 登录界面")]
    [InlineData("RaceButton", "NewRaceContestCanvas")]
    public void NavigatesFromMainPage(string button, string expected)
    {
        var text = GameProcess.Run(Login + "wait 0.6\nclick " + button + "\nwait 0.1\nshow\n");
        var after = text.Substring(text.LastIndexOf("scene: "));
        Assert.Contains(expected, after);
    }

    [Fact]
    public void ExitButtonQuits()
    {
        var text = GameProcess.Run(Login + "wait 0.6\nclick ExitButton\nwait 1\nshow\n");
        Assert.Contains("Application.Quit", text);
        Assert.DoesNotContain("scene: ", text);
    }

    [Fact]
    public void VolumeSavedAndReadBackQualityAndTutorialLink()
    {
        string setting = Path.Combine(Application.streamingAssetsPath, "totalSetting.json");
        string original = File.ReadAllText(setting);
        try
        {
            using (var game = ServerEditionMainPage())
            {
                game.Run("click HelpButton", "slide Volume 0.3", "click close");
                Assert.Equal(0.3f, JsonUtility.FromJson<TotalSetting>(File.ReadAllText(setting)).volume, 3);
                game.Run("click QualityHigh");
                Assert.Equal(2, PlayerPrefs.GetInt("Quality"));
                var shown = game.Run("click HelpButton", "click ButtonTut", "show");
                Assert.Contains("UrlTip1/UrlText | Text \"https://tutorials.example/medialist/personal\"", shown);
            }
            using (var next = ServerEditionMainPage())
                Assert.True(Math.Abs(PlaneDataManager.Instance.volume - 0.3f) < 0.001f, next.Output);
        }
        finally { File.WriteAllText(setting, original); }
    }
}
