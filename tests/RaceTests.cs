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
public class RaceTests : IDisposable
{
    static ServerFixture server;
    static readonly string[] HandOver = { "currentPracticeSetting.json", "currentAircraft.json", "aircraftGrade.json", "uuId.json" };
    public RaceTests(ServerFixture fixture)
    {
        server = fixture;
        server.Post("/test/reset", "");
        server.Post("/test/accounts", "{\"username\":\"pilot0001\",\"password\":\"secret123\",\"realName\":\"张飞行\"}");
    }
    public void Dispose()
    {
        foreach (var f in HandOver) File.Delete(Path.Combine(Application.streamingAssetsPath, f));
    }

    static ModifyTransData At(float x, float y, float z) => new ModifyTransData { localPosition = new Vector3(x, y, z), localRotation = Quaternion.identity, localScale = Vector3.one };
    internal static PlaneData Plane() => new PlaneData
    {
        moduleIndex = new ModuleIndex { BodyIndex = 1, LeftWingIndex = 1, RightWingIndex = 1, TailHLIndex = 1, TailHRIndex = 1, TailVIndex = 1 },
        totalWeight = 800, thrustType = 1,
        PlaneBody = At(0, 0, 0), LeftWing = At(-2.5f, 0, 0), RightWing = At(2.5f, 0, 0),
        Tail_H_L = At(-0.8f, 0, -4), Tail_H_R = At(0.8f, 0, -4), Tail_V = At(0, 0.6f, -4),
    };

    /// <summary>The editor's Drive: the plane in StaticHolder, isEditorToFly, then SelectMenu2D (the editor was the last menu).</summary>
    internal static GameRun FromEditorDrive()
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

    /// <summary>The contest as the main page's RaceManage and the editor's test flight hand it over: logged in, the
    /// practice setting, plane and property grade in StreamingAssets, the simulation flags; then StartMenu2D.</summary>
    static GameRun Contest(string task, string track, string mode = "普通", int twice = 0, string task2 = "-", string track2 = "")
    {
        var game = new GameRun();
        var login = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, object>>(
            server.Post("/dev-api/professional/login", "{\"username\":\"pilot0001\",\"password\":\"secret123\"}"));
        StaticHolder.realName = "张飞行";
        StaticHolder._PlaneData = Plane();
        NetworkManager.isContest = true;
        var setting = new PracticeSettings { mode = mode, flyMode = mode, task = task, trackName = track, account = "pilot0001", task2 = task2, trackName2 = track2, flyMode2 = mode, trackFlyTwice = twice, time = 600 };
        StaticHolder.FlyTwiceThisTime = twice == 1;
        StaticHolder.TotalDriveCount = task2 == "-" ? 1 : 2;
        StaticHolder.CurrentDriveIndex = 1;
        string dir = Application.streamingAssetsPath;
        File.WriteAllText(Path.Combine(dir, HandOver[0]), JsonUtility.ToJson(setting));
        File.WriteAllText(Path.Combine(dir, HandOver[1]), JsonConvert.SerializeObject(Plane(), new UnityTypeConverter()));
        File.WriteAllText(Path.Combine(dir, HandOver[3]), JsonUtility.ToJson(new UUID1 { username = "pilot0001", token = login["token"].ToString() }));
        File.WriteAllText(Path.Combine(dir, HandOver[2]), JsonConvert.SerializeObject(new AircraftGrade { account = "pilot0001", mode = mode, flyMode = mode, propertyTotalScore = "80.00", trialFlightTime = "30.00" }));
        SceneManager.LoadScene(SceneEnum.StartMenu2D);
        game.Run("wait 0.5");
        return game;
    }

    static void AssertScene(GameRun game, string scene) => Assert.True(SceneManager.GetActiveScene().name == scene, scene + " expected:\n" + game.Output);

    /// <summary>Flies the plane into the current ring's centre (offset by `off`) and reports the contact.</summary>
    internal static void ThroughRing(GameRun game, Vector3 off)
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
        AssertScene(game, "RingScoreDisplay2D");
        Assert.Contains("EasyImage/Point/Point2 | Text \"7.08\"", text);    // 29.25 m off centre: (5 - 29.25 x 0.05) x 2
        Assert.Contains("Score | Text \"97.08\"", text);
        Assert.DoesNotContain("SubmitGrade", text);                           // free practice: nothing to upload
        text = game.Run("click Restart", "wait 6", "key Space", "wait 0.5", "show");   // fly again
        Assert.Contains("钻圈进度:0/10", text);
        Assert.Empty(ThroughRingManage.PerPointList);
    }

    [Fact]
    public void ContestRingRaceUploadsTheGrade()
    {
        using var game = Contest("极限钻圈", "E-RD05-小岛");
        var text = game.Run("show");
        Assert.Contains("TrackName | Text \"E-RD05-小岛\"", text);
        game.Run("click StartButton", "wait 6", "key Space", "wait 0.5");
        AssertScene(game, "Tejidao2D");
        for (int i = 0; i < 10; i++) ThroughRing(game, new Vector3(0, i == 0 ? 20.75f : 0, 0));
        text = game.Run("wait 8", "show");
        AssertScene(game, "RingScoreDisplay2D");
        Assert.Contains("Score | Text \"98.00\"", text);
        game.Run("click SubmitGrade", "wait 6");
        AssertScene(game, "MainPage");
        var grade = server.Get("/test/grades");
        Assert.Contains("\"pilotTotalScore\":\"98.00\"", grade);
    }

    /// <summary>Reads the question, works it out, and flies through the hoop of the answer (or the next one when `wrong`).</summary>
    internal static void Answer(GameRun game, bool wrong)
    {
        var panel = GameObject.Find("Circle2Panel").transform;
        var q = panel.Find("que").GetComponent<UnityEngine.UI.Text>().text.Split('、')[1].Split(' ');
        int a = int.Parse(q[0]), b = int.Parse(q[2]);
        int result = q[1] switch { "+" => a + b, "-" => a - b, "×" => a * b, _ => a / b };
        int hoop = Enumerable.Range(0, 2).First(i => panel.Find("number" + (i + 1)).GetComponent<UnityEngine.UI.Text>().text == result.ToString());
        if (wrong) hoop = 1 - hoop;
        var ring = GameObject.Find("Circle2(Clone)");
        GameObject.Find("Aircraft").transform.position = ring.transform.GetChild(hoop).position;
        game.Run("contact 机身 Circle2(Clone)", "wait 1.2");
    }

    [Fact]
    public void FreePracticeDualTask()
    {
        using var game = FromEditorDrive();
        game.Run("choose TaskDropdown 2", "click StartButton", "wait 6", "key Space", "wait 1.2");
        AssertScene(game, "ShaMo");
        for (int i = 0; i < 10; i++) Answer(game, i == 3);
        var text = game.Run("wait 8", "show");
        AssertScene(game, "DualTaskScoreDisplay2D");
        Assert.Contains("Score | Text \"90.00\"", text);
        Assert.Contains("QuestionPoint4 | Text \"0.00\"", text);
    }

    /// <summary>Flies the plane through an air-column gate of the course (offset, heading and bank given) and reports it.</summary>
    static void ThroughGate(GameRun game, string gate, Vector3 off, float yaw = 0, float roll = 0, string collider = "collider")
    {
        string path = "Hongkong_Air column_2/Course1/Columns/Track/Set6/" + gate;
        var plane = GameObject.Find("Aircraft").transform;
        plane.position = GameObject.Find(path).transform.position + off;
        plane.rotation = Quaternion.Euler(0, yaw, roll);
        game.Run("contact 机身 " + path + "/" + collider, "wait 0.6");
    }

    [Fact]
    public void FreePracticeStuntRace()
    {
        using var game = FromEditorDrive();
        game.Run("choose TaskDropdown 1", "click StartButton", "wait 6", "key Space", "wait 0.5");
        AssertScene(game, "Stunt2");
        ThroughGate(game, "1", Vector3.zero);
        ThroughGate(game, "2", new Vector3(-10, 0, 0));           // D zone: the wrong side of the column
        ThroughGate(game, "3", new Vector3(0, 20, 0));            // C zone: too high
        ThroughGate(game, "4Quarter", Vector3.zero, 0, 30, "collider/collider1");   // a quarter gate banked 30°: two hits
        ThroughGate(game, "4Quarter", Vector3.zero, 0, 0, "collider/collider3");
        game.Run("contact 机身 Pillar5", "wait 0.6");                // hits the column before gate 5
        ThroughGate(game, "5", Vector3.zero);
        ThroughGate(game, "sky", Vector3.zero);
        foreach (var (g, c) in new[] { ("5", ""), ("4Quarter", "/collider2"), ("4Quarter", "/collider4"), ("3", ""), ("2", ""), ("1", "") })
            ThroughGate(game, g, Vector3.zero, 180, 0, "collider" + c);
        var text = game.Run("wait 8", "show");
        AssertScene(game, "StuntScoreDisplay2D");
        Assert.Contains("Title | Text \"得分:73.00\"", text);
        Assert.Contains("PunishTime | Text \"00:10.00\"", text);
        Assert.Contains("GatePoint3 | Text \"5\"", text);
        Assert.Contains("GatePoint4 | Text \"8\"", text);          // the quarter gate's own bank penalty
        game.Run("click Restart", "wait 6");                    // fly again: the same course
        AssertScene(game, "Stunt22D");
    }

    [Fact]
    public void FreePracticeFromTheHangarSlotsAndRules()
    {
        string plane = JsonConvert.SerializeObject(JsonConvert.SerializeObject(Plane(), new UnityTypeConverter()));
        server.Post("/test/hangar", "{\"username\":\"pilot0001\",\"slot\":1,\"name\":\"坏飞机\",\"planeInfo\":\"{}\"}");
        server.Post("/test/hangar", "{\"username\":\"pilot0001\",\"slot\":2,\"name\":\"蓝鹰\",\"planeInfo\":" + plane + "}");
        using var game = new GameRun();
        var login = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, object>>(
            server.Post("/dev-api/professional/login", "{\"username\":\"pilot0001\",\"password\":\"secret123\"}"));
        StaticHolder.token = login["token"].ToString();
        StaticHolder.version = 1;                               // the personal edition's hangar and paint server
        StaticHolder.UUID = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, object>>(server.Get("/test/accounts/pilot0001"))["uuId"].ToString();
        SceneManager.LoadScene(SceneEnum.SelectMenu2D);
        var text = game.Run("wait 1", "wait 0.5", "click SelectAircraftButton", "click Slot1/Item", "show");
        Assert.Contains("Slot1/Item | Button \"坏飞机\"", text);
        Assert.Equal(1, SelectMenuManage.slotIndex);          // the broken plane (no body) is skipped
        Assert.Contains("GET /dev-api -> 404 (studio.example)", server.Console);   // paint textures of a personal plane
        text = game.Run("click SureButton", "choose ModeDropdown 2", "choose TaskDropdown 1", "click RuleButton", "show");
        Assert.Contains("穿越气柱规则", text);
        Assert.DoesNotContain("极限钻圈规则", text);
        text = game.Run("click CloseRule", "click StartButton", "wait 6");
        AssertScene(game, "Stunt2");
        Assert.Equal(2, Information.mode);
    }

    /// <summary>Starts the race from the menu, passes the 10 rings (the first `off` metres off centre), waits for the score screen.</summary>
    static string FlyRings(GameRun game, float off)
    {
        game.Run("click StartButton", "wait 6", "key Space", "wait 0.5");
        for (int i = 0; i < 10; i++) ThroughRing(game, new Vector3(0, i == 0 ? off + 0.75f : 0, 0));
        return game.Run("wait 8", "show");
    }

    [Fact]
    public void ContestFlownTwiceUploadsTheBetterRun()
    {
        using var game = Contest("极限钻圈", "E-RD01-雪山", twice: 1);
        var text = FlyRings(game, 20);                        // 98 points
        Assert.Contains("SubmitGrade | Button \"再飞一次\"", text);
        game.Run("click SubmitGrade", "wait 6");
        AssertScene(game, "StartMenu2D");
        Assert.Equal(2, StaticHolder.CurrentDriveIndex);
        text = FlyRings(game, 60);                           // 94 points
        Assert.Contains("SubmitGrade | Button \"提交完成\"", text);
        text = game.Run("click SubmitGrade", "wait 1", "show");
        Assert.Contains("RecordPanel/ScoreFirst | Text \"98.00\"", text);
        Assert.Contains("RecordPanel/ScoreSecond | Text \"94.00\"", text);
        var grade = server.Get("/test/grades");
        Assert.Contains("\"pilotTotalScore\":\"98.00\"", grade);
        Assert.Contains("\"trackFlyTwice\":1", grade);
    }

    [Fact]
    public void ContestSecondFlightIsTheDualTask()
    {
        using var game = Contest("极限钻圈", "E-RD01-雪山", task2: "双重任务", track2: "E-DT01-荒漠");
        FlyRings(game, 0);
        game.Run("click SubmitGrade", "wait 6");
        AssertScene(game, "StartMenu2D");
        var text = game.Run("click StartButton", "wait 6", "key Space", "wait 1.2");
        AssertScene(game, "ShaMo");
        for (int i = 0; i < 10; i++) Answer(game, i < 2);
        game.Run("wait 8");
        AssertScene(game, "DualTaskScoreDisplay2D");
        game.Run("click SubmitGrade", "wait 6");
        AssertScene(game, "MainPage");
        var grade = server.Get("/test/grades");
        Assert.Contains("\"pilotTotalScore\":\"100.00\"", grade);
        Assert.Contains("\"task2\":\"双重任务\"", grade);
        Assert.Contains("\"pilotTotalScore2\":\"80.00\"", grade);
    }

    [Fact]
    public void RingRulesFarRingTimeOutAndCrash()
    {
        using var game = FromEditorDrive();
        Assert.DoesNotContain("LoseSpeed", game.Run("click StartButton", "wait 6", "key Space", "wait 0.5", "show"));   // on the runway: no stall
        ThroughRing(game, new Vector3(0, 101, 0));            // more than 100 m from the centre: not passed
        Assert.Equal(0, ThroughRingManage.PerPointList.Count);
        ThroughRing(game, Vector3.zero);
        var plane = GameObject.Find("Aircraft");               // slow and nose high up in the air: the wings stall
        plane.transform.rotation = Quaternion.Euler(-40, 0, 0);
        plane.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 20);
        Assert.Contains("LoseSpeedPanel/LoseSpeed | Text \"失速\"", game.Run("wait 0.1", "show"));
        ThroughRingManage.FlightTime = 299.9f;                 // five minutes are up
        var text = game.Run("wait 0.2", "show");
        Assert.Contains("失败,飞行时间超过5分钟", text);
        game.Run("wait 8");
        AssertScene(game, "RingScoreDisplay2D");
        Assert.Contains("挑战失败", game.Output);

        game.Run("click BackToEditor", "wait 6");            // back the way the driver came: the editor
        AssertScene(game, "EditPlane");
        Assert.False(StaticHolder.isBackToEditor);            // the editor took the plane back to re-edit it
    }

    [Fact]
    public void StuntRulesWrongWayGroundCrashAndBackToTheMenu()
    {
        using var game = FromEditorDrive();
        game.Run("choose TaskDropdown 1", "click StartButton", "wait 6", "key Space", "wait 0.5");
        ThroughGate(game, "1", Vector3.zero, 180);             // flown the wrong way: no pass
        Assert.Equal(0, FindStunt()._trackIndex);
        ThroughGate(game, "1", Vector3.zero);
        Assert.Equal(1, FindStunt()._trackIndex);
        var text = game.Run("contact 机身 PillarCore2", "wait 0.2", "show");   // into the column itself
        Assert.Contains("飞机已经坠毁", text);
        game.Run("wait 8");
        AssertScene(game, "StuntScoreDisplay2D");
        text = game.Run("show");
        Assert.Contains("FailTime | Text \"03:20.00\"", text);

        using var again = FromEditorDrive();
        again.Run("choose TaskDropdown 1", "click StartButton", "wait 6", "key Space", "wait 0.5");
        again.Run("axis MainMenu 1");                          // the controller's menu button: back, with the loading bar
        text = again.Run(Enumerable.Repeat("axis Roll 0", 40).Append("show").ToArray());
        Assert.Matches("LoadingText \\| Text \"[1-9][0-9]?%\"", text);
        again.Run("wait 5");
        AssertScene(again, "SelectMenu2D");
    }

    static StuntRace FindStunt() => GameObject.Find("RaceManage").GetComponent<StuntRace>();

    [Fact]
    public void ContestHandOverWithAnUnknownTrackStaysOnTheMenu()
    {
        using var game = Contest("穿越气柱", "E-AD99-月球");
        var text = game.Run("show");
        Assert.Contains("在难度列表中找不到 trackName: E-AD99-月球", game.Output);
        Assert.Contains("TaskName | Text \"穿越气柱\"", text);
        game.Run("click BackButton", "wait 6");
        AssertScene(game, "MainPage");
    }

    [Fact]
    public void DualTaskGroundCrashEndsTheRace()
    {
        using var game = FromEditorDrive();
        game.Run("choose TaskDropdown 2", "click StartButton", "wait 6", "key Space", "wait 1.2");
        Answer(game, false);
        var text = game.Run("contact 机身 Ground", "wait 8", "show");
        AssertScene(game, "DualTaskScoreDisplay2D");
        Assert.Contains("挑战失败", game.Output);
        Assert.Contains("Score | Text \"10.00\"", text);
    }

    /// <summary>A row the account keeps on the server (a grade or a practice setting), posted with its own login.</summary>
    static void Keep(string path, object row)
    {
        var login = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, object>>(
            server.Post("/dev-api/professional/login", "{\"username\":\"pilot0001\",\"password\":\"secret123\"}"));
        var post = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, server.Url + "/dev-api" + path)
        { Content = new System.Net.Http.StringContent(JsonUtility.ToJson(row), System.Text.Encoding.UTF8, "application/json") };
        post.Headers.TryAddWithoutValidation("Authorization", login["token"].ToString());
        server.Http.SendAsync(post).Wait();
    }
    const string MainPage = "type Account pilot0001\ntype Password secret123\nclick EditorLoginButton\nwait 1\nclick RaceButton\n";

    [Fact]
    public void MainPageGradeRecords()
    {
        Keep("/system/grade", new AircraftGrade { date = "2026/12/10", mode = "普通", flyMode = "普通", task = "极限钻圈", trackName = "E-RD01-雪山", pilotTotalTime = "65.20", pilotTotalScore = "98.00", propertyTotalScore = "80.00", trialFlightTime = "30.00" });
        var text = GameProcess.Run(MainPage + "click RecordButton\nwait 0.5\nshow\nclick deleteButton\nclick DeleteSure\nwait 0.5\nshow\n");
        Assert.Contains("GradeRow(Clone)/trackNameText | Text \"E-RD01-雪山\"", text);
        Assert.Contains("GradeRow(Clone)/totalScore | Text \"178.00\"", text);     // design 80 + flight 98
        Assert.Contains("POST /dev-api/system/grade/del -> 200", server.Console);
        Assert.Equal("[]", server.Get("/test/grades"));
    }

    [Fact]
    public void MainPagePracticeSettingStartsTheContest()
    {
        Keep("/system/settings", new PracticeSettings { mode = "普通", flyMode = "中等", task = "穿越气柱", trackName = "M-AD01-香港", time = 600, task2 = "-", flyMode2 = "-", trackName2 = "-" });
        var text = GameProcess.Run(MainPage + "click PracticeButton\nwait 0.2\nshow\nclick startButton\nwait 0.5\nshow\n");
        Assert.Contains("SettingRow(Clone)/trackNameText | Text \"M-AD01-香港\"", text);
        Assert.Contains("scene: EditPlane", text);                  // on to the editor: the contest's plane
        string handOver = Path.Combine(GameProcess.StreamingAssets, HandOver[0]);
        Assert.Contains("\"trackName\":\"M-AD01-香港\"", File.ReadAllText(handOver));
        File.Delete(handOver);
    }

    [Fact]
    public void MainPageNewPracticeSettingsAreSaved()
    {
        var text = GameProcess.Run(MainPage + "click PracticeButton\nwait 0.1\nclick AddPractice\nchoose FlyModeDropdown 1\nchoose TaskDropdown 1\n" +
            "choose StuntTrackDropdown 2\ntype Minute 500\nclick SaveSetting\nwait 0.1\nclick AddPractice\nclick NoFlightButton\nclick SaveSetting\nwait 0.1\nshow\n");
        var rows = text.Split("SettingRow(Clone)/idText").Skip(1).ToArray();
        Assert.True(rows.Length == 2, text);
        Assert.Contains("trackNameText | Text \"M-AD03-香港\"", rows[1]);        // medium stunt tracks, the third
        Assert.Contains("taskText | Text \"穿越气柱\"", rows[1]);
        Assert.Contains("timeText | Text \"120:00\"", rows[1]);                   // 500 minutes: at most 120
        Assert.Contains("taskText | Text \"-\"", rows[0]);                         // newest first: saved without a flight
    }

    [Fact]
    public void MainPageContestGroupStartsTheContest()
    {
        string sceneInfo = Path.Combine(GameProcess.StreamingAssets, "SceneInfo.json"), handOver = Path.Combine(GameProcess.StreamingAssets, HandOver[0]);
        File.WriteAllText(sceneInfo, "{\"groups\":[{\"id\":1,\"name\":\"初中组\",\"mode\":\"中等\",\"time\":900,\"flyMode\":\"普通\",\"task\":\"极限钻圈\"," +
            "\"trackCandidates\":[\"E-RD05-小岛\",\"E-RD06-小岛\"],\"enableSecondFlight\":true,\"flyMode2\":\"中等\",\"task2\":\"穿越气柱\",\"trackCandidates2\":[\"M-AD01-香港\"]}," +
            "{\"id\":2,\"name\":\"高中组\",\"mode\":\"困难\",\"time\":600,\"task\":\"-\"}]}");
        try
        {
            var text = GameProcess.Run(MainPage + "click PracticeButton\nshow\nclick Group_1_初中组\nshow\nchoose Ring 1\nclick saveAndStart\nwait 0.3\nshow\n");
            Assert.Contains("Layout/Group_2_高中组 | Button \"高中组\"", text);
            Assert.Contains("Design/time/Minute | InputField \"15\" (not interactable)", text);   // the group's design time, fixed
            Assert.Contains("mode2/Track/Stunt | Dropdown 0: \"M-AD01-香港\" [0 M-AD01-香港]", text);
            Assert.Contains("ContestTimerText | Text \"15:00\"", text);                            // on to the editor, timed
            var setting = JsonUtility.FromJson<PracticeSettings>(File.ReadAllText(handOver));
            Assert.Equal(("中等", "E-RD06-小岛", "穿越气柱", "M-AD01-香港"), (setting.mode, setting.trackName, setting.task2, setting.trackName2));
        }
        finally { File.Delete(sceneInfo); File.Delete(handOver); }
    }

    [Fact]
    public void ContestDualTaskFlownTwice()
    {
        using var game = Contest("双重任务", "E-DT01-荒漠", twice: 1);
        for (int run = 0; run < 2; run++)
        {
            game.Run("click StartButton", "wait 6", "key Space", "wait 1.2");
            AssertScene(game, "ShaMo");
            for (int i = 0; i < 10; i++) Answer(game, i < run + 1);
            game.Run("wait 8", "click SubmitGrade", "wait 6");
        }
        var grade = server.Get("/test/grades");
        Assert.Contains("\"pilotTotalScore\":\"80.00\"", grade);     // the second run's own score
        Assert.Contains("\"task\":\"双重任务\"", grade);
        Assert.Contains("\"trackFlyTwice\":1", grade);
    }
}
