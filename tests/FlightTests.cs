// The test flight (PlaneTestScene 3): a plane handed over as the editor hands it over (PlaneDataManager's plane data,
// part transforms and colour textures), then the automatic flight with its phase scores and uploads, the textures of a
// flight started on its own, saving the plane, practice mode and the way back. Runs behind the licence check; the
// server edition logs in by the dongle serial.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using Xunit;

[Collection("server")]
public class FlightTests : IDisposable
{
    static ServerFixture server;

    public FlightTests(ServerFixture fixture)
    {
        server = fixture;
        server.Post("/test/reset", "");
        server.Post("/test/accounts", "{\"username\":\"pilot0001\",\"password\":\"secret123\",\"phone\":\"13912345678\",\"snCode\":\"1234\"}");
    }

    // what a flight, a save or a grade leaves in StreamingAssets
    public void Dispose()
    {
        foreach (var name in new[] { "AircraftInfo", "FlightLogs", "PlaneData", "AircraftTexture", "ManagerModeLocalAircraftInfo", "shot.png",
                     "tempdata.txt", "aircraftGrade.json", "currentAircraft.json", "Screenshot.png" })
        {
            var path = Path.Combine(Application.streamingAssetsPath, name);
            if (Directory.Exists(path)) Directory.Delete(path, true);
            else File.Delete(path);
        }
        // shipped with the program (other tests' scenes read them): emptied, not removed
        Directory.CreateDirectory(Path.Combine(Application.streamingAssetsPath, "AircraftTexture"));
        File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "tempdata.txt"), "");
    }

    /// <summary>The server edition logged in by its serial, on the main page.</summary>
    static GameRun LoggedIn()
    {
        var game = new GameRun(ProjectEnum.Server);
        game.Run("type SNCode 1234", "click UsbLoginButton", "wait 1", "wait 1");
        return game;
    }

    /// <summary>What the editor leaves in PlaneDataManager for the test flight (MainEditorScript.TransferAirplaneParameter:
    /// the parts chosen, their transforms, the four colour textures; the engine and weight of the design), then the load.</summary>
    static void ToTestFlight(GameRun game, int thrustType = 0, float weight = 800f, float wingYaw = 0f)
    {
        var pdm = PlaneDataManager.Instance;
        var data = new PlaneData
        {
            moduleIndex = new ModuleIndex { ThrustObjIndex = -1 },
            thrustType = thrustType, totalWeight = weight,
        };
        PlaneDataManager.SetModifyTransData(data.PlaneBody, Vector3.zero, Quaternion.identity, Vector3.one);
        PlaneDataManager.SetModifyTransData(data.LeftWing, new Vector3(-0.5f, 0f, 0.3f), Quaternion.Euler(0f, wingYaw, 0f), Vector3.one);
        PlaneDataManager.SetModifyTransData(data.RightWing, new Vector3(0.5f, 0f, 0.3f), Quaternion.identity, Vector3.one);
        PlaneDataManager.SetModifyTransData(data.Tail_H_L, new Vector3(-0.3f, 0.2f, -3.3f), Quaternion.identity, Vector3.one);
        PlaneDataManager.SetModifyTransData(data.Tail_H_R, new Vector3(0.3f, 0.2f, -3.3f), Quaternion.identity, Vector3.one);
        PlaneDataManager.SetModifyTransData(data.Tail_V, new Vector3(0f, 0.6f, -3.3f), Quaternion.identity, Vector3.one);
        pdm._PlaneData = data;
        pdm.planeTexture01 = new Texture2D(2048, 2048, TextureFormat.ARGB32, false);
        pdm.planeTexture02 = new Texture2D(2048, 2048, TextureFormat.ARGB32, false);
        pdm.planeTexture03 = new Texture2D(2048, 2048, TextureFormat.ARGB32, false);
        pdm.planeTexture04 = new Texture2D(2048, 2048, TextureFormat.ARGB32, false);
        SceneLoader.Instance.LoadScene(SceneEnum.TestScene, 4);
        game.Run("wait 1.2");
    }

    static bool Ended => GameObject.Find("Canvas/completePanel") != null;

    /// <summary>Starts the flight and runs it until the complete panel shows (or the time is up); returns what shows then.</summary>
    static string Fly(GameRun game, float seconds = 200f)
    {
        game.Run("click StartButton");
        for (float t = 0; t < seconds && !Ended; t += 5) game.Run("wait 5");
        return game.Run("show");
    }

    static float Score(string name) => float.Parse(GameObject.Find("Canvas/completePanel/" + name).GetComponent<UnityEngine.UI.Text>().text.TrimEnd('s', 'm', '°'));

    static string Text(string path) => GameObject.Find("Canvas/" + path).GetComponent<UnityEngine.UI.Text>().text;
    static InitPlaneOld Flight => UnityEngine.Object.FindObjectOfType<InitPlaneOld>();
    static JsonElement Uploads => JsonDocument.Parse(server.Get("/test/flight")).RootElement;

    [Fact]
    public void FliesThroughEveryPhaseShowsPhaseScoresAndUploadsTheFlightData()
    {
        using var game = LoggedIn();
        ToTestFlight(game);
        var shown = Fly(game);
        Assert.DoesNotContain("boomtip", shown);
        foreach (var item in new[] { "Score01", "Score03", "Score07", "Score09", "Score13" }) Assert.NotEqual("-", Text("completePanel/" + item));
        float total = Score("TotalScore");
        Assert.Equal(Score("Score14") + Score("Score15") + Score("Score16"), total, 2);
        Assert.Equal(Enumerable.Range(1, 13).Sum(i => Score("GetScore" + i.ToString("00"))), total, 2);
        Assert.InRange(total, 1f, 100f);
        Assert.Equal("approachPhase", Flight.airInfo.flightPhase);
        Assert.EndsWith("Settlement", Flight.airInfo.result);

        // the flight data for the AI assistant: the plane and the result, as the logged-in user
        game.Run("wait 0.5");
        var upload = Uploads.GetProperty("aiInfo")[0];
        Assert.Equal("pilot0001", upload.GetProperty("account").GetString());
        Assert.Equal("3", upload.GetProperty("version").GetString());
        var result = JsonDocument.Parse(upload.GetProperty("resultInfo").GetString()).RootElement;
        Assert.Equal(total, result.GetProperty("totalScore").GetSingle(), 2);
        Assert.Equal(Flight.airInfo.result, result.GetProperty("result").GetString());
        Assert.Contains("\"thrustType\":0", upload.GetProperty("planInfo").GetString());
        var saved = Directory.GetFiles(Path.Combine(Application.streamingAssetsPath, "AircraftInfo")).Single();
        Assert.Contains("\"flightPhase\":\"approachPhase\"", File.ReadAllText(saved));
        Assert.StartsWith("stage,time,RotationX", File.ReadAllText(Directory.GetFiles(Path.Combine(Application.streamingAssetsPath, "FlightLogs")).Single()));
    }

    // the engine and weight of the design decide how the plane takes off
    [Fact]
    public void TwoDesignsFlyDifferently()
    {
        string[] after = new string[2];
        for (int i = 0; i < 2; i++)
        {
            using var game = new GameRun();
            ToTestFlight(game, thrustType: i, weight: 800f + 500f * i);
            game.Run("click StartButton", "wait 12");
            after[i] = Text("HUD/distanceText") + " " + Text("HUD/HeightText");
            Assert.Equal(new[] { "低功率发动机", "中功率发动机" }[i], Text("HUD/PowerText"));
        }
        Assert.NotEqual(after[0], after[1]);
    }

    // a crash in the take-off run: the causes the ground's crash check knows, and a wheel touching the ground is none
    [Theory]
    [InlineData("CheckFloor", "机身", "飞机碰撞爆炸")]
    [InlineData("CheckFloor", "左机翼", "飞机碰撞爆炸")]
    [InlineData("city", "前轮", "飞机碰撞爆炸")]
    [InlineData("CheckFloor", "前轮", null)]
    public void ACrashEndsTheFlightWithoutScores(string ground, string part, string tip)
    {
        using var game = new GameRun();
        ToTestFlight(game);
        game.Run("click StartButton", "wait 2", $"contact {ground} {part}", "wait 1");
        if (tip == null)
        {
            Assert.False(Ended);
            Assert.False(Flight.boomonce);
            return;
        }
        Assert.True(Ended);
        Assert.Equal(tip, Text("boomtip/StatuText"));
        Assert.Equal("normalCollisionExplosion", Flight.airInfo.result);
        Assert.Equal("takeoffClimbPhase", Flight.airInfo.flightPhase);
        Assert.Equal("-", Text("completePanel/Score01"));
        Assert.Equal("0.00", Text("completePanel/GetScore01"));
        Assert.Equal("0.00", Text("completePanel/TotalScore"));
        Assert.Equal("120.00s", Text("completePanel/TotalTimeB"));
    }

    // the phase reached decides which items keep their values and scores: the later ones show "-" and score 0
    [Theory]
    [InlineData(16, "takeoffClimbPhase", "Score03")]
    [InlineData(34, "cruisePhase", "Score07")]
    [InlineData(42, "descentPreparationPhase", "Score09")]
    public void ACrashLaterKeepsTheFinishedPhase(float seconds, string phase, string firstBlank)
    {
        using var game = new GameRun();
        ToTestFlight(game);
        game.Run("click StartButton", "wait " + seconds, "contact CheckFloor 机身", "wait 1");
        Assert.Equal(phase, Flight.airInfo.flightPhase);
        Assert.NotEqual("-", Text("completePanel/Score01"));
        Assert.Equal("-", Text("completePanel/" + firstBlank));
        Assert.Equal("0.00", Text("completePanel/Get" + firstBlank));
        // in the climb the run's scores are lost too; once cruising they count, and the cruise's once descending
        Assert.Equal(phase != "takeoffClimbPhase", Score("Score14") > 0);
        Assert.Equal(phase == "descentPreparationPhase", Score("Score15") > 0);
    }

    // the designs that break up: too fast (a strong engine on a light plane), three stalls (a wing turned by 60°),
    // a hard touch-down (a heavy plane: more than 3 g)
    [Theory]
    [InlineData(3, 400f, 0f, "飞机速度过大解体爆炸", "speedLimitExplosion")]
    [InlineData(1, 800f, 60f, "飞机失速结构受损爆炸", "tripleStallExplosion")]
    [InlineData(3, 3500f, 0f, "接地过载值大于3爆炸", "overloadLandingExplosion")]
    public void ADesignThatBreaksUpExplodes(int thrustType, float weight, float wingYaw, string tip, string result)
    {
        using var game = new GameRun();
        ToTestFlight(game, thrustType, weight, wingYaw);
        Fly(game, 90);
        Assert.Equal(tip, Text("boomtip/StatuText"));
        Assert.Equal(result, Flight.airInfo.result);
        if (result == "tripleStallExplosion") Assert.Equal("3", Text("HUD/StallText"));
        if (result == "overloadLandingExplosion") Assert.InRange(Flight.airInfo.flightData.landingGvalue, 3f, 10f);
    }

    // the landing area: within 10 km and 31° either side of the runway's axis, or within 10 m of the start
    [Theory]
    [InlineData(0f, 300f, false)]
    [InlineData(150f, 300f, false)]
    [InlineData(200f, 300f, true)]
    [InlineData(-8f, -5f, false)]
    [InlineData(0f, -300f, true)]
    public void LeavingTheLandingAreaEndsTheFlight(float x, float z, bool ends)
    {
        using var game = new GameRun();
        ToTestFlight(game);
        game.Run("click StartButton", "wait 1");
        var start = GameObject.Find("Aircraft").transform.position;
        GameObject.Find("Aircraft").transform.position = start + new Vector3(x, 0f, z);
        game.Run("wait 0.5");
        Assert.Equal(ends, Ended);
        if (ends) Assert.Equal("飞机超出可停机区域结束", Text("boomtip/StatuText"));
        if (ends) Assert.Equal("outOfBoundsTermination", Flight.airInfo.result);
    }

    // a flight started on its own (no editor before it) fetches the scene plane's four textures from the server;
    // the fourth is missing there: that one is skipped and the others still arrive
    [Fact]
    public void StartedOnItsOwnDownloadsThePlaneTextures()
    {
        var colours = new[] { Color.red, Color.green, Color.blue };
        var files = colours.Select(c =>
        {
            var t = new Texture2D(8, 4);
            t.SetPixels(Enumerable.Repeat(c, 32).ToArray());
            return "\"" + Convert.ToBase64String(t.EncodeToPNG()) + "\"";
        });
        server.Post("/test/planes", "{\"id\":1,\"files\":[" + string.Join(",", files) + "]}");
        using var game = new GameRun(scene: SceneEnum.TestScene);
        game.Run("wait 2");
        for (int i = 0; i < 4; i++)
        {
            var texture = (Texture2D)Flight.planeProtoTypes[i].LeftWing.GetComponent<MeshRenderer>().material.mainTexture;
            Assert.Equal(i < 3, texture?.width == 8);
            if (i < 3) Assert.Equal(colours[i], texture.GetPixel(1, 1));
        }
        Assert.Contains("404", game.Output);
    }

    const string SaveName = "click Canvas/PlaneNamePanelbg/PlaneNamePanel/Save";

    // T3 in the manager edition: a folder per plane name; the same name again asks first, then cancel keeps, cover replaces
    [Fact]
    public void SavesThePlaneToALocalFolderOverwritingOnlyAfterConfirmation()
    {
        using var game = new GameRun(ProjectEnum.ThirdParty);
        PlaneDataSaveForFly.SaveThumb(new Texture2D(4, 4).EncodeToPNG());   // the editor's picture of the design
        ToTestFlight(game);
        game.Run("click StartButton", "wait 2", "contact CheckFloor 机身", "wait 1");
        game.Run("click SaveToHanger", "type InputField 蓝鹰", SaveName);
        string dir = Path.Combine(Application.streamingAssetsPath, "ManagerModeLocalAircraftInfo", "蓝鹰");
        Assert.Contains("\"thrustType\":0", File.ReadAllText(Path.Combine(dir, "蓝鹰.txt")));
        foreach (var name in new[] { "1.png", "2.png", "3.png", "4.png", "Screenshot.png" }) Assert.True(File.Exists(Path.Combine(dir, name)), name);
        Assert.Null(GameObject.Find("Canvas/PlaneNamePanelbg"));

        File.WriteAllText(Path.Combine(dir, "mark"), "");
        game.Run("click SaveToHanger", "type InputField 蓝鹰", SaveName);
        Assert.NotNull(GameObject.Find("Canvas/AlreadyExist"));
        game.Run("click Cancel");
        Assert.Null(GameObject.Find("Canvas/AlreadyExist"));
        Assert.True(File.Exists(Path.Combine(dir, "mark")));
        game.Run(SaveName, "click Cover");
        Assert.False(File.Exists(Path.Combine(dir, "mark")));
        Assert.True(File.Exists(Path.Combine(dir, "蓝鹰.txt")));
    }

    // T3 to the server: name, slot, the overwrite question, then the upload; behind the licence check the editions
    // that offer it are not logged in, so the server refuses and the game goes back to the main page
    [Fact]
    public void SavingToAHangarSlotAsksBeforeOverwriting()
    {
        using var game = new GameRun();
        ToTestFlight(game);
        game.Run("click StartButton", "wait 2", "contact CheckFloor 机身", "wait 1");
        game.Run("click SaveToHanger", "type InputField 蓝鹰", SaveName, "click Btn02", "click Canvas/SelectSlotPanelbg/SelectSlotPanel/Save");
        Assert.NotNull(GameObject.Find("Canvas/SelectSlotPanelbg/SelectSlotPanel/AgreeSavebg"));
        Assert.False(GameObject.Find("Canvas/SelectSlotPanelbg/SelectSlotPanel/Btn03").GetComponent<UnityEngine.UI.Button>().enabled);
        var text = game.Run("click AgreeSave", "wait 1");
        Assert.Contains("\"slot\":2", text);
        Assert.Contains("\"name\":\"蓝鹰\"", text);
        Assert.Contains("认证失败", text);
        Assert.Equal(SceneEnum.MainPage, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    /// <summary>What the race page and the editor leave for a practice flight: the settings, a grade to fill and the
    /// contest timer started in the editor and paused for the flight.</summary>
    static void Practice(int seconds, string task, string task2 = "-")
    {
        var net = UnityEngine.Object.FindObjectOfType<NetworkManager>();
        NetworkManager.isContest = true;
        net.practiceSettings = new PracticeSettings { id = 7, mode = "练习", time = seconds, task = task, task2 = task2, trackName = "-" };
        net.aircraftGrade = new AircraftGrade();
        ContestTimerManager.Instance.InitializeTimer(seconds);
        ContestTimerManager.Instance.PauseTimer();
        Directory.CreateDirectory(Path.Combine(Application.streamingAssetsPath, "AircraftTexture"));   // MainEditorScript.SetLocalColor
    }

    // the contest timer runs on in the flight; the grade is filled by the flight, saved and submitted
    [Fact]
    public void PracticeFlightRunsTheTimerAndSubmitsTheGrade()
    {
        using var game = LoggedIn();
        Practice(600, "-");
        ToTestFlight(game);
        game.Run("click StartButton", "wait 2", "contact CheckFloor 机身", "wait 1");
        Assert.StartsWith("09:5", Text("ContestTimerPanel/ContestTimerText"));
        game.Run("click ContestSubmitBtn", "wait 1");
        var grade = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "aircraftGrade.json"));
        Assert.Contains("\"propertyTotalScore\":\"0.00\"", grade);
        Assert.Contains("\"thrustType\":0", File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "currentAircraft.json")));
        Assert.True(File.Exists(Path.Combine(Application.streamingAssetsPath, "AircraftTexture", "color04.png")));
        var sent = Uploads.GetProperty("grades")[0];
        Assert.Equal("pilot0001", sent.GetProperty("account").GetString());
        Assert.Equal("-", sent.GetProperty("task").GetString());
        Assert.Equal(SceneEnum.MainPage, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    // T4 when the time runs out during the flight: only the submit is left; a practice with tasks goes on to the 2D flights
    [Fact]
    public void WhenThePracticeTimeRunsOutOnlyTheSubmitRemains()
    {
        using var game = LoggedIn();
        Practice(3, "绕圈", "穿环");
        ToTestFlight(game);
        game.Run("click StartButton", "wait 2", "contact CheckFloor 机身", "wait 2");
        Assert.Equal("00:00", Text("ContestTimerPanel/ContestTimerText"));
        Assert.False(Flight.completePanel.transform.Find("BackToEditor").GetComponent<UnityEngine.UI.Button>().interactable);
        game.Run("click CloseButton");
        Assert.False(GameObject.Find("Canvas/confirmExitPanel/Exit").GetComponent<UnityEngine.UI.Button>().interactable);
        game.Run("click ContestSubmitBtn", "wait 1");
        Assert.Equal(SceneEnum.StartMenu2D, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(2, StaticHolder.TotalDriveCount);
        Assert.True(RaceManage.isSubmitGrade);
        Assert.Equal(0, Uploads.GetProperty("grades").GetArrayLength());
    }

    // Crash blocking on the test flight's own share service (the personal edition shares from the archive popup): after a crash
    // the popup hides both share entries when the service blocks sharing of crashed planes; by default the plane's
    // looks come back and both entries stay
    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void ACrashHidesTheShareEntriesWhenTheServiceBlocksIt(bool block)
    {
        using var game = new GameRun(ProjectEnum.PersonalFTD);
        ToTestFlight(game);
        Flight.shareService.blockShareWhenCrashed = block;
        game.Run("click StartButton", "wait 2", "contact CheckFloor 机身", "wait 1", "click airInfoButton");
        var popup = Flight.airInfoSureObj.transform;
        Assert.True(popup.gameObject.activeSelf);
        Assert.Equal(!block, popup.Find("ShareToMomentsButton").gameObject.activeSelf);
        Assert.Equal(!block, popup.Find("ShareToCommunityButton").gameObject.activeSelf);
        Assert.Equal(!block, Flight.airCraft.transform.GetChild(1).gameObject.activeSelf);
    }

    // the way back, from the exit dialog or the complete panel, by where the plane came from
    [Theory]
    [InlineData("", false, "click CloseButton|click Canvas/confirmExitPanel/Exit", "MainPage")]
    [InlineData("", false, "click CloseButton|click Canvas/confirmExitPanel/BackToEditor", "EditPlane")]
    [InlineData("", true, "click Canvas/completePanel/BackToEditor", "EditPlane")]
    [InlineData("hanger", false, "click CloseButton", "MyHanger")]
    [InlineData("new", false, "click CloseButton", "MyLocalHanger")]
    [InlineData("hanger", true, "click Canvas/completePanel/BackToHanger_1", "MyHanger")]
    [InlineData("hanger", true, "click Canvas/completePanel/BackToEditor_1", "EditPlane")]
    public void GoesBackWhereThePlaneCameFrom(string from, bool crash, string clicks, string scene)
    {
        using var game = new GameRun();
        PlaneDataManager.Instance.isFromHanger = from == "hanger";
        PlaneDataManager.Instance.isFromnNewHanger = from == "new";
        ToTestFlight(game);
        if (crash) game.Run("click StartButton", "wait 2", "contact CheckFloor 机身", "wait 1");
        game.Run(clicks.Split('|'));
        game.Run("wait 0.1");
        Assert.Equal(scene, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }
}
