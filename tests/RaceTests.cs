// The 2D races: free practice from the editor's Drive (SelectMenu2D), the contest hand-over (StartMenu2D), the ring race,
// the dual task, the stunt race, their score screens and grade uploads, against the server stand-in, behind the licence check.
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[Collection("server")]
public class RaceTests
{
    static ServerFixture server;
    public RaceTests(ServerFixture fixture)
    {
        server = fixture;
        server.Post("/test/reset", "");
    }

    static ModifyTransData At(float x, float y, float z) => new ModifyTransData { localPosition = new Vector3(x, y, z), localRotation = Quaternion.identity, localScale = Vector3.one };
    static PlaneData Plane() => new PlaneData
    {
        moduleIndex = new ModuleIndex { BodyIndex = 1, LeftWingIndex = 1, RightWingIndex = 1, TailHLIndex = 1, TailHRIndex = 1, TailVIndex = 1 },
        totalWeight = 800, thrustType = 1,
        PlaneBody = At(0, 0, 0), LeftWing = At(-2.5f, 0, 0), RightWing = At(2.5f, 0, 0),
        Tail_H_L = At(-0.8f, 0, -4), Tail_H_R = At(0.8f, 0, -4), Tail_V = At(0, 0.6f, -4),
    };

    /// <summary>The editor's Drive: the plane in StaticHolder, isEditorToFly, then SelectMenu2D (the editor was the last menu).</summary>
    static GameRun FromEditorDrive()
    {
        var game = new GameRun();
        StaticHolder._PlaneData = Plane();
        StaticHolder.planeName = "蓝鹰";
        StaticHolder.isEditorToFly = true;
        PersistentSingleton<SceneRecorder>.Instance.SceneList.Add(SceneEnum.EditPlane);
        SceneManager.LoadScene(SceneEnum.SelectMenu2D);
        StaticHolder.isClearRaceInformation = true;
        game.Run("wait 1");
        return game;
    }

    static void AssertScene(GameRun game, string scene) => Assert.True(SceneManager.GetActiveScene().name == scene, scene + " expected:\n" + game.Output);

    /// <summary>Flies the plane into the current ring's centre (offset by `off`) and reports the contact.</summary>
    static void ThroughRing(GameRun game, Vector3 off)
    {
        var ring = GameObject.Find("Trigger");
        GameObject.Find("Aircraft").transform.position = ring.transform.position + off;
        game.Run("contact 机身 Trigger");
    }

    [Fact]
    public void FreePracticeRingRace()
    {
        using var game = FromEditorDrive();
        var text = game.Run("show", "click StartButton", "wait 6", "key Space", "wait 0.5", "show");
        AssertScene(game, "XueShan");
        Assert.Contains("钻圈进度:0/10", text);
        ThroughRing(game, new Vector3(0, 0, 0));
        ThroughRing(game, new Vector3(30, 0, 0));
        for (int i = 2; i < 10; i++) ThroughRing(game, Vector3.zero);
        text = game.Run("wait 8", "show");
        File.WriteAllText("/tmp/wt10-data/out3.txt", game.Output);
        AssertScene(game, "RingScoreDisplay2D");
    }
}
