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

    static void Log(string s) => File.AppendAllText("/tmp/wt9-flight.log", s + "\n");

    [Theory]
    [InlineData(0, 800f, 0f)]
    [InlineData(3, 400f, 0f)]
    [InlineData(0, 2500f, 0f)]
    [InlineData(1, 1800f, 0f)]
    [InlineData(0, 800f, 20f)]
    public void Explore(int thrust, float weight, float yaw)
    {
        using var game = LoggedIn();
        ToTestFlight(game, thrust, weight, yaw);
        var shown = Fly(game, 240);
        var p = UnityEngine.Object.FindObjectOfType<InitPlaneOld>();
        Log($"{thrust} {weight} {yaw}: result={p.airInfo.result} boom={p.boomStatus} phase={p.airInfo.flightPhase} total={p.airInfo.totalScore} time={p.airInfo.totalTime} out={p.airInfo.isOutOfBounds}");
        Log(string.Join("\n", shown.Split('\n').Where(l => l.Contains("completePanel") || l.Contains("boomtip"))));
    }
}
