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
    public void ACrashLaterKeepsTheFinishedPhase(float seconds, string phase, string firstBlank)
    {
        using var game = new GameRun();
        ToTestFlight(game);
        game.Run("click StartButton", "wait " + seconds, "contact CheckFloor 机身", "wait 1");
        Assert.Equal(phase, Flight.airInfo.flightPhase);
        Assert.NotEqual("-", Text("completePanel/Score01"));
        Assert.Equal("-", Text("completePanel/" + firstBlank));
        Assert.Equal("0.00", Text("completePanel/Get" + firstBlank));
        // in the climb the run's scores are lost too; once cruising they count
        Assert.Equal(phase == "cruisePhase", Score("Score14") > 0);
    }

    // the designs that break up: too fast (a strong engine on a light plane), three stalls (a wing turned by 20°)
    [Theory]
    [InlineData(3, 400f, 0f, "飞机速度过大解体爆炸", "speedLimitExplosion")]
    [InlineData(0, 800f, 20f, "飞机失速结构受损爆炸", "tripleStallExplosion")]
    public void ADesignThatBreaksUpExplodes(int thrustType, float weight, float wingYaw, string tip, string result)
    {
        using var game = new GameRun();
        ToTestFlight(game, thrustType, weight, wingYaw);
        Fly(game, 40);
        Assert.Equal(tip, Text("boomtip/StatuText"));
        Assert.Equal(result, Flight.airInfo.result);
        Assert.Equal(result == "tripleStallExplosion" ? "3" : "0", Text("HUD/StallText"));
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
}
