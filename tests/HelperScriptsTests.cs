// The small scripts that the scenes hold beside their main jobs: the password eye, the cursor hint, the HUD, the
// letterbox bars, the mesh export, the VR switch, each where its scene set-up puts it.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class HelperScriptsTests
{
    [Fact]
    public void PasswordEyeShowsAndHidesThePassword()
    {
        using var game = new GameRun();
        Assert.Contains("LoginPanel/Password | InputField \"*********\"", game.Run("type Password secret123", "show"));
        Assert.Contains("LoginPanel/Password | InputField \"secret123\"", game.Run("click ShowPasswordButton", "show"));
        Assert.Contains("LoginPanel/Password | InputField \"*********\"", game.Run("click ShowPasswordButton", "show"));
    }

    [Fact]
    public void CursorHintShowsWhileThePointerIsOverTheLimitedButton()
    {
        using var game = new GameRun();
        var button = TextPlayer.Find("RegisterButton");
        ExecuteEvents.Execute(button, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
        Assert.Contains("LoginPanel/LimitTip/Text | Text \"首次登录需完善账号信息\"", game.Run("show"));
        ExecuteEvents.Execute(button, new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler);
        Assert.DoesNotContain("LimitTip", game.Run("show"));
    }
}


// The camera and tool scripts of the editor and the hangar, reached after the server edition's USB-serial login,
// behind the licence check, against the server stand-in.
[Collection("server")]
public class HelperScriptsTestsWithServer
{
    readonly ServerFixture server;
    static string LocalPlanes => System.IO.Path.Combine(Application.streamingAssetsPath, "LocalAircraftInfo");

    public HelperScriptsTestsWithServer(ServerFixture fixture)
    {
        server = fixture;
        server.Post("/test/reset", "");
        server.Post("/test/accounts", "{\"username\":\"pilot0001\",\"password\":\"secret123\",\"snCode\":\"1234\"}");
    }

    /// <summary>The main page after the USB-serial login, then the scene behind one of its buttons.</summary>
    static GameRun Enter(System.Func<MainPageScript, Button> button)
    {
        var game = new GameRun(ProjectEnum.Server);
        game.Run("type SNCode 1234", "click UsbLoginButton", "wait 1", "wait 1", "click BaseButton", "wait 0.2");
        button(Object.FindObjectOfType<MainPageScript>()).onClick.Invoke();   // hidden in this edition's menu
        game.Run("wait 0.5");
        return game;
    }

    /// <summary>A CJ-6 plane as the editor saves it.</summary>
    static string PlaneInfo(int wingX) => "{\"moduleIndex\":{\"BodyIndex\":0,\"LeftWingIndex\":0,\"RightWingIndex\":0,\"TailHLIndex\":0,\"TailHRIndex\":0,\"TailVIndex\":0},\"thrustType\":1,\"totalWeight\":300," +
        string.Join(",", new[] { "PlaneBody", "LeftWing", "RightWing", "Tail_H_L", "Tail_H_R", "Tail_V" }.Select(n => "\"" + n + "\":{\"localPosition\":{\"x\":" + (n == "LeftWing" ? -wingX : n == "RightWing" ? wingX : 0) + ",\"y\":0,\"z\":0}," +
            "\"localRotation\":{\"x\":0,\"y\":0,\"z\":0,\"w\":1},\"localScale\":{\"x\":1,\"y\":1,\"z\":1}}")) + "}";

    /// <summary>This edition's hangar (the local one) showing one CJ-6 plane that the main page synced from the server.</summary>
    GameRun LocalHangar(int wingX = 0)
    {
        string png = "\"" + System.Convert.ToBase64String(new Texture2D(8, 8).EncodeToPNG()) + "\"";
        server.Post("/test/planes", "{\"id\":1,\"name\":\"蓝鹰\",\"number\":1,\"files\":[" + string.Join(",", Enumerable.Repeat(png, 5)) + "],\"dataText\":" +
            System.Text.Json.JsonSerializer.Serialize(PlaneInfo(wingX)) + "}");
        return Enter(p => p.MyHangerButton);   // this edition's hangar is the local one
    }

    [Fact]
    public void RightDragTurnsTheHangarCamera()
    {
        using var game = Enter(p => p.MyHangerButton);
        var cam = Camera.main.transform;
        game.Run("axis Mouse X 5");                     // the mouse moves with no button held
        Assert.Equal(Quaternion.identity, cam.rotation);
        game.Run("drag 1 5 -2", "drag 1 5 -2");
        Assert.InRange(cam.eulerAngles.y, 1f, 20f);     // towards 10° right
        Assert.InRange(cam.eulerAngles.x, 0.5f, 8f);    // and 4° down
    }

    [Fact]
    public void EditorOrbitIsHeldWhileTheAiChatIsPulledOut()
    {
        using var game = Enter(p => p.EditorPlaneButton);
        var cam = Camera.main.transform;
        var plane = GameObject.Find("PlanesObject").transform;
        game.Run("drag 1 2 0");
        var turned = cam.rotation;
        Assert.NotEqual(Quaternion.identity, turned);
        Assert.Equal(15f, Vector3.Distance(cam.position, plane.position), 2);   // around the plane, at its distance
        Assert.Equal(plane.position, cam.position + cam.forward * 15f);
        game.Run("click AiButton", "drag 1 10 0", "axis Mouse ScrollWheel 1");
        Assert.Equal(turned, cam.rotation);
        Assert.Equal(15f, Vector3.Distance(cam.position, plane.position), 2);
        game.Run("click Toggle", "drag 1 10 0", "axis Mouse ScrollWheel 1", "wait 0.5");   // pushed back in: it turns and zooms again
        Assert.NotEqual(turned, cam.rotation);
        Assert.Equal(12f, Vector3.Distance(cam.position, plane.position), 1);   // one notch: 60% of the way to the nearest 10 m
    }

    [Fact]
    public void LetterboxBarsOutsideTheDesignAreaOnAWideScreen()
    {
        using var game = Enter(p => p.EditorPlaneButton);
        Assert.DoesNotContain("__SafeAreaBar", game.Run("show"));
        try
        {
            Screen.SetResolution(2560, 1080, true);
            var shown = game.Run("wait 0.1", "show");
            Assert.Contains("Canvas/__SafeAreaBar_Left | Image", shown);
            Assert.Contains("Canvas/__SafeAreaBar_Right | Image", shown);
            var bar = (RectTransform)GameObject.Find("__SafeAreaBar_Right").transform;
            Assert.Equal(new Vector2(320, 1080), bar.sizeDelta);
            Assert.Equal(new Vector2(1120, 0), bar.anchoredPosition);
            Assert.Equal(new Rect(0.125f, 0f, 0.75f, 1f), Camera.main.rect);   // the 3D view trimmed to the same area
        }
        finally { Screen.SetResolution(1920, 1080, true); }
        game.Run("wait 0.1");
        Assert.DoesNotContain("__SafeAreaBar", game.Run("show"));
    }

    [Fact]
    public void ExportWritesTheShownPlaneAsObj()
    {
        string cwd = System.IO.Directory.GetCurrentDirectory();
        string[] Export(int wingX)
        {
            using var game = LocalHangar(wingX);
            // the code's Windows folder C:\3DPrint is, on Linux, a folder of that name in the current folder: the data folder here
            System.IO.Directory.SetCurrentDirectory(game.DataDir);
            string file = System.IO.Path.Combine(game.DataDir, @"C:\3DPrint", "model.obj");
            Assert.Equal(6, GameObject.Find("PrintPlane").GetComponentsInChildren<MeshFilter>().Length);   // the shown plane's six parts
            game.Run("click ExportButton", "wait 1.9");
            Assert.False(System.IO.File.Exists(file));
            game.Run("wait 0.2");
            Assert.Null(GameObject.Find("PrintPlane"));   // hidden; the combined copy shows instead
            Assert.NotNull(GameObject.Find("NewGameobject"));
            return System.IO.File.ReadAllLines(file);
        }
        try
        {
            var near = Export(0);
            var wide = Export(3);
            Assert.Equal(48, near.Count(l => l.StartsWith("v ")));   // six boxes, mirrored in X
            Assert.Equal(72, near.Count(l => l.StartsWith("f ")));
            Assert.Contains("f 44/44/44 46/46/46 48/48/48", near);
            Assert.DoesNotContain("v -3.5 1 0.5", near);
            Assert.Contains("v -3.5 1 0.5", wide);                 // the right wing's corner, 3 m out
        }
        finally
        {
            System.IO.Directory.SetCurrentDirectory(cwd);
            if (System.IO.Directory.Exists(LocalPlanes)) System.IO.Directory.Delete(LocalPlanes, true);
        }
    }
}
