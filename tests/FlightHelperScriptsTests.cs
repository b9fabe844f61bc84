// The helper scripts of the race flight and its menus, where the scene set-ups put them: the instrument panel, the
// on-screen log, the camera look, the VR re-centre, the circling blimp (race maps), the recorder's creator, the VR switch
// and pointer highlight (StartMenu2D), the frame-rate overlay (RaceLogin). Behind the licence check.
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[Collection("server")]
public class FlightHelperScriptsTests
{
    public FlightHelperScriptsTests(ServerFixture fixture) => fixture.Post("/test/reset", "");

    static string Text(string path) => GameObject.Find(path).GetComponent<Text>().text;
    static Transform Find(string path) => GameObject.Find(path).transform;

    /// <summary>Free practice from the editor's Drive, on the ring map, the plane flying.</summary>
    static GameRun Flying()
    {
        var game = RaceTests.FromEditorDrive();
        game.Run("click StartButton", "wait 6", "key Space", "wait 1");
        Assert.Equal("XueShan", SceneManager.GetActiveScene().name);
        return game;
    }

    [Fact]
    public void TheInstrumentPanelFollowsTheFlight()
    {
        using var game = Flying();
        Assert.Equal("0", Text("EdgePanel/shiweiSpeedText"));        // tens of m/s, still rolling
        game.Run("wait 3");
        Assert.True(int.Parse(Text("EdgePanel/shiweiSpeedText")) > 0);
        Assert.Equal("1.0", Text("EdgePanel/Gforce_text"));           // level flight: 1 g
        var plane = Find("Aircraft");
        plane.position = new Vector3(0, 300, plane.position.z);   // 300 m: 984 ft, in hundreds
        game.Run("wait 3");
        Assert.Matches("^0[89]$", Text("EdgePanel/alt1Text"));
        plane.rotation = Quaternion.Euler(0, 0, 30);
        game.Run("axis Yaw 1", "wait 0.02");
        Assert.InRange(Find("EdgePanel/pos").localEulerAngles.z, 25f, 30f);  // the horizon banks with the plane
        Assert.True(Find("EdgePanel/ball").localPosition.x > 0);          // the slip ball follows the rudder
    }

    [Fact]
    public void TheOnScreenLogShowsTheLastSixteenLines()
    {
        using var game = Flying();
        Assert.StartsWith("跳转场景SelectMenu2D->XueShan\n", Text("LogMSG/myLog"));
        for (int i = 1; i <= 20; i++) Debug.Log("line " + i);
        var lines = Text("LogMSG/myLog").TrimEnd('\n').Split('\n');
        Assert.Equal(16, lines.Length);
        Assert.Equal("line 5", lines[0]);
    }

    [Fact]
    public void HoldingTheLookButtonTurnsTheCameraWithinNinetyDegrees()
    {
        using var game = Flying();
        var cam = Find("CameraRig/Camera");
        Input.HoldAxis("LookHorizontal", 100);                    // no hold button: the camera stays
        TextPlayer.Frame();
        Assert.Equal(0f, cam.localEulerAngles.y, 1);
        Input.HoldAxis("CameraRotateHold", 1);
        Input.HoldAxis("LookHorizontal", 100);
        Input.HoldAxis("LookVertical", -50);
        TextPlayer.Frame();
        Assert.Equal(20f, cam.localEulerAngles.y, 1);             // 100 x 0.2°
        Assert.Equal(10f, cam.localEulerAngles.x, 1);
        Input.HoldAxis("CameraRotateHold", 1);
        Input.HoldAxis("LookHorizontal", 1000);
        TextPlayer.Frame();
        Assert.Equal(90f, cam.localEulerAngles.y, 1);
        TextPlayer.Frame();
        Assert.Equal(CursorLockMode.None, Cursor.lockState);      // let go: the cursor is free again
    }

    [Fact]
    public void TheVRCalibrateButtonRecentresTheViewOnTheCockpit()
    {
        using var game = Flying();
        var rig = Find("CameraRig");
        game.Run("axis Calibrate 1");                             // in 2D the button does nothing
        Assert.Equal(Vector3.zero, rig.localPosition);
        UIManage.isVR = true;
        game.Run("axis Calibrate 1");
        Assert.True((Find("CameraRig/Camera").position - Find("CockpitPoint").position).magnitude < 0.01f);
    }

    [Fact]
    public void TheBlimpCirclesItsPivot()
    {
        using var game = Flying();
        Transform blimp = Find("Blimp"), pivot = Find("BlimpPivot");
        var before = blimp.position;
        game.Run("wait 1");
        Assert.Equal(300f, (blimp.position - pivot.position).magnitude, 1);
        Assert.Equal(40f, Vector3.Angle(before - pivot.position, blimp.position - pivot.position), 1);
    }

    [Fact]
    public void StartMenuCreatesOneRecorderThatTheMenuFindsWhenItComesBack()
    {
        using var game = new GameRun();
        SceneManager.LoadScene(SceneEnum.StartMenu2D);
        game.Run("wait 0.5");
        var recorder = GameObject.Find("FFRecorder").GetComponent<FFRecorder>();
        Assert.Equal(FFRecorder.Bitrate._1500k, recorder.bitrate);
        SceneManager.LoadScene(SceneEnum.StartMenu2D);
        game.Run("wait 0.5");
        Assert.Single(Object.FindObjectsOfType<FFRecorder>(), r => r.name == "FFRecorder");
        Assert.Same(recorder, Object.FindObjectOfType<UIManage>().ff);
    }

    [Fact]
    public void TheVRSwitchMeetsNoHeadset()
    {
        using var game = new GameRun();
        SceneManager.LoadScene(SceneEnum.StartMenu2D);
        var log = game.Run("wait 0.5", "click EnableVR", "click ToggleOpenVR", "wait 0.1", "click DisableVR");
        Assert.Contains("Initializing XR Failed", log);
        Assert.Contains("OpenVR 加载器添加结果: True", log);
        Assert.Contains("OpenVR 加载器初始化失败", log);
        Assert.Contains("XR stopped completely.", log);
        Assert.False(Object.FindObjectOfType<OpenVRController>().IsXRSystemActive());
    }

    [Fact]
    public void TheVRPointerEnlargesTheButtonItPointsAt()
    {
        using var game = new GameRun();
        SceneManager.LoadScene(SceneEnum.StartMenu2D);
        game.Run("wait 0.5");
        var start = Find("Menu/StartButton");
        start.position = new Vector3(0, 50, 0);
        Physics.Raycast(new Vector3(0, 50, -10), Vector3.forward, out Object.FindObjectOfType<UIManage>().hit);
        game.Run("wait 0.1");
        Assert.Equal(1.1f, start.localScale.x, 3);
        Assert.Equal(1f, Find("Menu/RuleButton").localScale.x, 3);
    }

    [Fact]
    public void TheRaceEditionShowsTheFrameRateInEveryScene()
    {
        using var game = new GameRun(scene: "RaceLogin");
        game.Run("wait 2");
        Assert.Equal("FPS: 50.0", Text("FPSDisplay/fpsText"));     // frames of 0.02 s
        game.Run("click RaceLogin", "wait 2");                      // 刷新 loads RaceLogin again: still one overlay
        Assert.Single(Object.FindObjectsOfType<FPSDisplay>());
        SceneManager.LoadScene(SceneEnum.StartMenu2D);
        Assert.Contains("FPSDisplay/fpsText | Text \"FPS: 50.0\"", game.Run("wait 0.5", "show"));
    }
}
