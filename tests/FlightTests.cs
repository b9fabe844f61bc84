// The test flight (PlaneTestScene 3): a plane handed over as the editor hands it over (PlaneDataManager's plane data,
// part transforms and colour textures), then the automatic flight, its scores and uploads, the textures, saving,
// practice mode and the way back. Runs behind the licence check; the server edition logs in by the dongle serial.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[Collection("server")]
public class FlightTests
{
    static ServerFixture server;

    public FlightTests(ServerFixture fixture)
    {
        server = fixture;
        server.Post("/test/reset", "");
        server.Post("/test/accounts", "{\"username\":\"pilot0001\",\"password\":\"secret123\",\"phone\":\"13912345678\",\"snCode\":\"1234\"}");
    }

    /// <summary>The server edition logged in by its serial, on the main page.</summary>
    static GameRun LoggedIn()
    {
        var game = new GameRun(ProjectEnum.Server);
        game.Run("type SNCode 1234", "click UsbLoginButton", "wait 1", "wait 1");
        return game;
    }

    /// <summary>What MainEditorScript.TransferAirplaneParameter and the editor's part choice leave in PlaneDataManager.</summary>
    static void HandOver(int proto = 0, int thrustType = 0, float weight = 800f, float wingScale = 1f)
    {
        var pdm = PlaneDataManager.Instance;
        var data = new PlaneData
        {
            moduleIndex = new ModuleIndex { BodyIndex = proto, LeftWingIndex = proto, RightWingIndex = proto, TailHLIndex = proto, TailHRIndex = proto, TailVIndex = proto, ThrustObjIndex = -1 },
            thrustType = thrustType, totalWeight = weight,
        };
        var wing = new Vector3(1f, 1f, wingScale);
        PlaneDataManager.SetModifyTransData(data.PlaneBody, Vector3.zero, Quaternion.identity, Vector3.one);
        PlaneDataManager.SetModifyTransData(data.LeftWing, new Vector3(-0.5f, 0f, 0.3f), Quaternion.identity, wing);
        PlaneDataManager.SetModifyTransData(data.RightWing, new Vector3(0.5f, 0f, 0.3f), Quaternion.identity, wing);
        PlaneDataManager.SetModifyTransData(data.Tail_H_L, new Vector3(-0.3f, 0.2f, -3.3f), Quaternion.identity, Vector3.one);
        PlaneDataManager.SetModifyTransData(data.Tail_H_R, new Vector3(0.3f, 0.2f, -3.3f), Quaternion.identity, Vector3.one);
        PlaneDataManager.SetModifyTransData(data.Tail_V, new Vector3(0f, 0.6f, -3.3f), Quaternion.identity, Vector3.one);
        pdm._PlaneData = data;
        pdm.planeTexture01 = new Texture2D(2048, 2048, TextureFormat.ARGB32, false);
        pdm.planeTexture02 = new Texture2D(2048, 2048, TextureFormat.ARGB32, false);
        pdm.planeTexture03 = new Texture2D(2048, 2048, TextureFormat.ARGB32, false);
        pdm.planeTexture04 = new Texture2D(2048, 2048, TextureFormat.ARGB32, false);
    }

    static void Log(string s) => File.AppendAllText("/tmp/wt9-flight.log", s + "\n");
    static string Text(string path) => GameObject.Find("Canvas").transform.Find(path).GetComponent<Text>().text;

    [Fact]
    public void FliesAutomaticallyScoresAndUploads()
    {
        using var game = LoggedIn();
        HandOver();
        game.Run("wait 0.1");
        SceneLoader.Instance.LoadScene(SceneEnum.TestScene, 4);
        game.Run("wait 1.5", "click StartButton");
        for (int i = 0; i < 30; i++)
        {
            var o = game.Run("wait 5");
            var a = GameObject.Find("Aircraft");
            Log($"t={i * 5 + 5} pos={a.transform.position} v={a.GetComponent<Rigidbody>().velocity} state={Text("HUD/StatuText")} pitch={Text("HUD/angleText")}");
            if (GameObject.Find("Canvas").transform.Find("completePanel").gameObject.activeSelf) break;
        }
        var shown = game.Run("show");
        Log(shown);
        File.WriteAllText("/tmp/wt9-out.log", game.Output);
        Assert.Contains("TotalScore", shown);
    }
}
