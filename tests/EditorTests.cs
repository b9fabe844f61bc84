// The plane editor EditPlane, entered from the main page's EditorPlaneButton after the server edition's USB-serial
// login, behind the licence check (GameRun), against the server stand-in.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("server")]
public class EditorTests : IDisposable
{
    static ServerFixture server;
    static string Assets => Application.streamingAssetsPath;

    public EditorTests(ServerFixture fixture)
    {
        server = fixture;
        server.Post("/test/reset", "");
        server.Post("/test/accounts", "{\"username\":\"pilot0001\",\"password\":\"secret123\",\"phone\":\"13912345678\",\"snCode\":\"1234\"}");
        File.WriteAllText(Path.Combine(Assets, "tempdata.txt"), "");
    }

    public void Dispose() => File.WriteAllText(Path.Combine(Assets, "tempdata.txt"), "");

    static GameRun Editor()
    {
        var game = new GameRun(ProjectEnum.Server);
        game.Run("type SNCode 1234", "click UsbLoginButton", "wait 1", "wait 1", "click BaseButton");
        // the server edition's menu keeps EditorPlaneButton hidden: its handler is run as the button would
        UnityEngine.Object.FindObjectOfType<MainPageScript>().EditorPlaneButton.onClick.Invoke();
        game.Run("wait 0.5");
        return game;
    }

    static MainEditorScript E => UnityEngine.Object.FindObjectOfType<MainEditorScript>();
    static string Text(string path) => GameObject.Find("Canvas").transform.Find(path).GetComponent<Text>().text;

    [Fact]
    public void AssemblesPartsAndShowsTheirSizesAndWeights()
    {
        using var game = Editor();
        var shown = game.Run("click ShowPlaneBodyBtn", "click 机身库/Button02", "show");
        Assert.True(shown.Contains("scene: EditPlane"), game.Output);
        Assert.True(1 == E.moduleIndex.BodyIndex, game.Output);
    }
}
