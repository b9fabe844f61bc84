// Set-ups of the 2D races: StartMenu2D, SelectMenu2D, the race maps, the score screens, and the main page's contest canvas.
using System.Collections.Generic;
using RuntimeHandle;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    // ------------------------------------------------------------------ menus

    /// <summary>The race simulation's menu: the plane and the practice setting the contest handed over, rules, start.</summary>
    static void StartMenu2D()
    {
        var canvas = Ui.Canvas(null, "StartMenu2D").transform;
        var host = new GameObject("UIManage");
        var ui = host.AddComponent<UIManage>();
        ui.loadsm = ui.loadSceneManage = Loading(host, canvas);
        ui.initPlane = RacePlane(new Vector3(0, 0, 0));
        ui.menuCanvas = Ui.Panel(canvas, "Menu");
        var m = ui.menuCanvas.transform;
        Ui.Label(m, "ModeLabel", "难度");
        ui.modeNameText = Ui.Label(m, "ModeName", "");
        Ui.Label(m, "TaskLabel", "任务");
        ui.taskNameText = Ui.Label(m, "TaskName", "");
        Ui.Label(m, "TrackLabel", "赛道");
        ui.trackNameText = Ui.Label(m, "TrackName", "");
        ui.aircraftImage = Ui.Panel(m, "AircraftImage").AddComponent<RawImage>();
        ui.trackImage = Ui.Panel(m, "TrackImage").AddComponent<Image>();
        ui.startGameButton = Ui.Button(m, "StartButton", "开始", ui.StartGame).gameObject;
        ui.ruleBt = Ui.Button(m, "RuleButton", "规则", () => { ui.OnClickOpenRule(); ui.OnClickRule(); });
        Ui.Button(m, "BackButton", "返回", ui.Quict);
        ui.menuList.Add(ui.menuCanvas);
        foreach (var (list, mode, n, task) in new[] {
            (ui.normalSprites, "E", 13, "RD"), (ui.mediumSprites, "M", 12, "RD"), (ui.difficultSprites, "H", 12, "RD"),
            (ui.normalSprites1, "E", 14, "AD"), (ui.mediumSprites1, "M", 12, "AD"), (ui.difficultSprites1, "H", 12, "AD"),
            (ui.normalSprites2, "E", 3, "DT"), (ui.mediumSprites2, "M", 3, "DT"), (ui.difficultSprites2, "H", 3, "DT") })
            for (int i = 0; i < n; i++) list.Add(Art($"{mode}-{task}{i + 1:00}", 1920, 1080));
        // the rules of the three tasks, a few pages each
        ui.totalRule = Ui.Panel(canvas, "RulePanel", false);
        ui.rulePanel = ui.totalRule;
        var r = ui.totalRule.transform;
        foreach (var (name, pages) in new[] { ("极限钻圈", 3), ("穿越气柱", 4), ("双重任务", 2) })
        {
            var rule = new UIManage.Rule { ruleObj = Ui.Panel(r, name + "规则", false) };
            rule.pageParent = Ui.Panel(rule.ruleObj.transform, "Pages");
            for (int p = 0; p < pages; p++)
            {
                rule.rulePageList.Add(Ui.Panel(rule.pageParent.transform, $"Page{p + 1}", p == 0));
                Ui.Label(rule.rulePageList[p].transform, "RuleText", $"{name}规则 第{p + 1}页");
            }
            rule.pageText = Ui.Label(rule.ruleObj.transform, "PageText", "");
            ui.rules.Add(rule);
            ui.ruleObjects.Add(rule.ruleObj);
        }
        Ui.Button(r, "PrevPage", "上一页", () => ui.OnClickUpdateRulePage(false));
        Ui.Button(r, "NextPage", "下一页", () => ui.OnClickUpdateRulePage(true));
        Ui.Button(r, "CloseRule", "关闭", ui.OnClickCloseRule);
        MenuHelpers(canvas, ui);
    }

    /// <summary>Free practice: the plane from the editor or a hangar slot, task, difficulty and track, rules, start.</summary>
    static void SelectMenu2D()
    {
        var canvas = Ui.Canvas(null, "SelectMenu2D").transform;
        var host = new GameObject("SelectMenuManage");
        var menu = host.AddComponent<SelectMenuManage>();
        menu.loadsm = menu.loadSceneManage = Loading(host, canvas);
        menu.initPlane = RacePlane(new Vector3(0, 0, 0));
        var m = Ui.Panel(canvas, "Menu").transform;
        menu.taskDropdown = Ui.Panel(m, "TaskDropdown").AddComponent<Dropdown>();
        menu.modeDropdown = Ui.Panel(m, "ModeDropdown").AddComponent<Dropdown>();
        menu.trackDropdown = Ui.Panel(m, "TrackDropdown").AddComponent<Dropdown>();
        menu.trackImage = Ui.Panel(m, "TrackImage").AddComponent<Image>();
        foreach (var mode in new[] { "E", "M", "H" })
            foreach (var t in new[] { "RingDive-01", "RingDive-02", "RingDive-03", "RingDive-04", "RingDive-05", "AirDash-01", "AirDash-02", "AirDash-03", "DualTask-01" })
                menu.spriteList.Add(Art(mode + "-" + t, 1920, 1080));
        menu.startGameButton = Ui.Button(m, "StartButton", "开始");
        menu.selectAircraftButton = Ui.Button(m, "SelectAircraftButton", "选择飞机");
        menu.selectAircraftRawImage = Ui.Panel(m, "AircraftImage").AddComponent<RawImage>();
        menu.selectAircraftNameText = Ui.Label(m, "AircraftName", "");
        menu.ruleBt = Ui.Button(m, "RuleButton", "规则", menu.OnClickRuleBt);
        Ui.Button(m, "BackButton", "返回", menu.Quict);
        menu.selectAircraftPanel = Ui.Panel(canvas, "SelectAircraftPanel", false);
        var p = menu.selectAircraftPanel.transform;
        for (int i = 0; i < 5; i++)
        {
            int slot = i;
            var slotGo = Ui.Panel(p, "Slot" + (i + 1));
            var item = Ui.Panel(slotGo.transform, "Item");
            Ui.Panel(item.transform, "Selected", false);
            Ui.Label(item.transform, "Name", "空");
            Ui.Panel(item.transform, "Picture").AddComponent<RawImage>();
            item.AddComponent<Image>();
            item.AddComponent<Button>().onClick.AddListener(() => menu.Select(slot));
            item.GetComponent<Button>().interactable = false;
            menu.saidaoAircraftList.Add(slotGo);
        }
        menu.selectAircraftSureButton = Ui.Button(p, "SureButton", "确定");
        menu.selectAircraftCancelButton = Ui.Button(p, "CancelButton", "取消");
        for (int i = 0; i < 4; i++) menu.BaseTexturesList.Add(new Texture2D(64, 64) { name = "color0" + (i + 1) });
        menu.rulePanel = Ui.Panel(canvas, "RulePanel", false);
        foreach (var name in new[] { "极限钻圈", "穿越气柱", "双重任务" })
        {
            var rule = Ui.Panel(menu.rulePanel.transform, name + "规则", false);
            Ui.Label(rule.transform, "RuleText", name + "规则");
            menu.ruleObjects.Add(rule);
        }
        Ui.Button(menu.rulePanel.transform, "CloseRule", "关闭", () => menu.rulePanel.SetActive(false));
    }

    // ------------------------------------------------------------------ race maps

    /// <summary>A ring map: 13 ring tracks of 10/20/25 rings (easy/medium/hard) ahead of the plane, the HUD.</summary>
    static void RingMap()
    {
        var go = new GameObject("Manage");
        var m = go.AddComponent<ThroughRingManage>();
        var hud = Hud(go, out m.loadSceneManage);
        m.canvas2D = hud.canvas;
        m.initPlane = RacePlane(new Vector3(0, 0, 0));
        FlightHelpers(hud.canvas, m.initPlane);
        m.aircraftList.Add(m.initPlane.gameObject);
        m.anyKey = hud.anyKey; m.Textdjs = hud.countdown; m.debugText = hud.debug;
        m.circleText = hud.Item("Progress"); m.FlightTimeText = hud.Item("FlightTime"); m.PointText = hud.Item("Point");
        m.SpeedText = hud.Item("Speed"); m.loseSpeedText = hud.Item("LoseSpeed", "失速");
        m.powerObj = hud.power; m.PowerValue = hud.powerValue; m.PowerValueText = hud.powerText;
        m.perUI = Ui.Panel(hud.canvas.transform, "PerUI", false);
        m.perDistanceText = Ui.Label(m.perUI.transform, "PerDistance", "");
        m.perScoreText = Ui.Label(m.perUI.transform, "PerScore", "");
        m._arrow = new GameObject("Arrow");
        Ground();
        for (int t = 0; t < 13; t++)
        {
            var track = new GameObject("Track" + (t + 1));
            foreach (var (name, count) in new[] { ("Easy", 10), ("Medium", 20), ("Hard", 25) })
            {
                var set = new GameObject(name);
                set.transform.SetParent(track.transform, false);
                for (int i = 0; i < count; i++)
                {
                    var ring = Obj(set.transform, "Ring" + (i + 1), new Vector3(0, 30, 200 + 150 * i));
                    Obj(ring.transform, "Circle", Vector3.zero);
                    var trigger = Obj(ring.transform, "Trigger", Vector3.zero);
                    var box = trigger.AddComponent<BoxCollider>();
                    box.isTrigger = true; box.size = new Vector3(40, 40, 2);
                    trigger.AddComponent<ThroughRing>();
                    Mark(ring.transform, "Mark");
                }
            }
            m._circleTrackList.Add(track);
        }
    }

    /// <summary>A stunt map: the air-column courses under their root(s), pillars and mountains, the HUD.</summary>
    static void StuntMap(params (string root, int courses)[] roots)
    {
        var go = new GameObject("RaceManage");
        var s = go.AddComponent<StuntRace>();
        var hud = Hud(go, out s.loadSceneManage);
        s.canvas2D = hud.canvas;
        s.initPlane = RacePlane(new Vector3(0, 0, 0));
        FlightHelpers(hud.canvas, s.initPlane);
        s._aircraft = s.initPlane.gameObject;
        s.aircraftControl = s._aircraft.GetComponent<AircraftControl>();
        s.Anykey = hud.anyKey; s.Textdjs = hud.countdown; s._debugText = hud.debug;
        s._circleText = hud.Item("PunishTime"); s._FlightText = hud.Item("FlightTime"); s._PointText = hud.Item("Point");
        s.SpeedText = hud.Item("Speed"); s.pitchAngleText = hud.Item("Pitch"); s.bankAngleText = hud.Item("Bank");
        s.loseSpeedText = hud.Item("LoseSpeed", "失速");
        s.powerObj = hud.power; s.PowerValue = hud.powerValue; s.PowerValueText = hud.powerText;
        s._debugText1 = Ui.Label(hud.canvas.transform, "GateScore", "");
        s._debugText2 = Ui.Label(hud.canvas.transform, "GatePenalty", "");
        Ground().AddComponent<SceneCollider>();
        foreach (var (root, courses) in roots)
        {
            var rootGo = new GameObject(root);
            for (int c = 0; c < courses; c++)
            {
                var course = new GameObject("Course" + (c + 1));
                course.transform.SetParent(rootGo.transform, false);
                course.SetActive(false);
                var columns = Obj(course.transform, "Columns", Vector3.zero);
                var track = Obj(columns.transform, "Track", Vector3.zero);
                int n = 1;
                foreach (var size in new[] { 6, 4, 3 })
                {
                    var set = Obj(track.transform, "Set" + size, Vector3.zero);
                    for (int i = 0; i < size; i++, n++) Gate(set.transform, n, i == size - 1 && size != 6 || n == 6);
                }
            }
        }
    }

    /// <summary>One air-column gate n at z = 100 + 80(n-1); gates 2, 5 and 8 are flown the other way on the way out.
    /// A gate has its trigger "collider" (tag LeftSingle for gates 1-2, else Double; gate 4 is a Quarter gate whose four
    /// quarter triggers collider1..4 sit under "collider"), the zone heights, a column with its penalty zone, its marks.</summary>
    static void Gate(Transform set, int n, bool sky)
    {
        bool quarter = n == 4;
        var gate = Obj(set, sky ? "sky" : quarter ? "4Quarter" : n.ToString(), new Vector3(0, 30, 100 + 80 * (n - 1)));
        var collider = Obj(gate.transform, "collider", Vector3.zero);
        collider.transform.localRotation = n == 2 || n == 5 || n == 8 ? Quaternion.identity : Quaternion.Euler(0, 180, 0);
        collider.tag = quarter ? "Quarter" : n <= 2 ? "LeftSingle" : "Double";
        for (int q = 1; q <= (quarter ? 4 : 0); q++)
        {
            var part = Obj(collider.transform, "collider" + q, new Vector3(q % 2 == 0 ? 15 : -15, q <= 2 ? 15 : -15, 0));
            part.tag = "Quarter";
            Trigger(part, new Vector3(30, 30, 2), false).gameObject.AddComponent<ThroughEvents>();
        }
        if (!quarter) Trigger(collider, new Vector3(60, 60, 2), n == 1).gameObject.AddComponent<ThroughEvents>();
        if (!sky)
        {
            Obj(gate.transform, "height1", new Vector3(0, 15, 0));
            Obj(gate.transform, "height2", new Vector3(0, -15, 0));
            var pillar = Obj(gate.transform, "Pillar" + n, new Vector3(-20, 0, 0));
            Trigger(pillar, new Vector3(10, 200, 10), true);
            pillar.AddComponent<TriggerEvent>();
            var core = Obj(pillar.transform, "PillarCore" + n, Vector3.zero);
            core.AddComponent<BoxCollider>().size = new Vector3(3, 200, 3);
            core.AddComponent<CheckPlaneCrackBuild>();
        }
        foreach (var name in quarter ? new[] { "Mark", "Mark1", "Mark2" } : new[] { "Mark" })
        {
            var mark = Obj(gate.transform, name, new Vector3(0, 25, 0));
            Ui.Label(mark.transform, "Text", "");
            mark.AddComponent<MeshRenderer>();
            mark.SetActive(false);
        }
    }

    static BoxCollider Trigger(GameObject go, Vector3 size, bool enabled)
    {
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true; box.size = size; box.enabled = enabled;
        return box;
    }

    /// <summary>The dual-task desert: 3 tracks of 10 question rings; each ring gets the 2/3/4-hoop prefab of the mode.</summary>
    static void DualTaskMap()
    {
        var go = new GameObject("Manage");
        var d = go.AddComponent<DualTaskManage>();
        var hud = Hud(go, out d.loadSceneManage);
        d.canvas2D = hud.canvas;
        d.initPlane = RacePlane(new Vector3(0, 0, 0));
        FlightHelpers(hud.canvas, d.initPlane);
        d.aircraft = d.initPlane.gameObject;
        d.aircraftControl = d.aircraft.GetComponent<AircraftControl>();
        d.airplaneController = d.aircraft.GetComponent<AirplaneController>();
        d.anyKey = hud.anyKey; d.debugText = hud.debug;
        d.circleText = hud.Item("Progress"); d.FlightTimeText = hud.Item("FlightTime"); d.PointText = hud.Item("Point");
        d.SpeedText = hud.Item("Speed"); d.loseSpeedText = hud.Item("LoseSpeed", "失速");
        d.powerObj = hud.power; d.PowerValue = hud.powerValue; d.PowerValueText = hud.powerText;
        d.perUI = Ui.Panel(hud.canvas.transform, "PerUI", false);
        d.perScoreText = Ui.Label(d.perUI.transform, "PerScore", "");
        d._arrow = new GameObject("Arrow");
        d.throughAudio = new GameObject("ThroughAudio");
        d.throughAudio.AddComponent<AudioSource>();
        Ground();
        // the question panels: "que" and one number per hoop
        var panels = new List<GameObject>();
        foreach (var n in new[] { 2, 3, 4 })
        {
            var panel = Ui.Panel(hud.canvas.transform, $"Circle{n}Panel", false);
            Ui.Label(panel.transform, "que", "");
            for (int i = 1; i <= n; i++) Ui.Label(panel.transform, "number" + i, "");
            panels.Add(panel);
        }
        d.circle2Panel = panels[0]; d.circle3Panel = panels[1]; d.circle4Panel = panels[2];
        // the hoop prefabs: the trigger with its hoops 100 m apart (red, blue, yellow, green from the left)
        var prefabs = new GameObject("Prefabs");
        prefabs.transform.position = new Vector3(0, -1000, 0);
        var made = new List<GameObject>();
        foreach (var n in new[] { 2, 3, 4 })
        {
            var prefab = Obj(prefabs.transform, $"Circle{n}", Vector3.zero);
            var box = prefab.AddComponent<BoxCollider>();
            box.isTrigger = true; box.size = new Vector3(100 * n, 60, 2);
            prefab.AddComponent<DualThroughRing>();
            for (int i = 0; i < n; i++) Obj(prefab.transform, ((HoopColor)i).ToString(), new Vector3(100 * i - 50 * (n - 1), 0, 0));
            made.Add(prefab);
        }
        d.circle2Prefab = made[0]; d.circle3Prefab = made[1]; d.circle4Prefab = made[2];
        for (int t = 0; t < 3; t++)
        {
            var track = new GameObject("DualTrack" + (t + 1));
            track.SetActive(false);
            for (int i = 0; i < 10; i++)
            {
                var ring = Obj(track.transform, "Question" + (i + 1), new Vector3(0, 30, 200 + 200 * i));
                Obj(ring.transform, "Base", Vector3.zero);
                Mark(ring.transform, "Mark");
            }
            d._circleTrackList.Add(track);
            d.spawns.Add(Obj(null, "Spawn" + (t + 1), Vector3.zero));
        }
    }

    // ------------------------------------------------------------------ score screens

    static void RingScore()
    {
        var go = new GameObject("ScoreDisplay");
        var s = go.AddComponent<ThroughRingScoreDisplay>();
        var c = Score(go, out s._loadSceneManage);
        s.titleText = c.title; s._flightTimeText = c.time; s._scoreText = c.score;
        s.submitGradeButton = c.submit; s.BackToEditor = c.backToEditor; s.SavePlane = c.savePlane; s.Back = Ui.Button(c.root, "Back", "返回主页");
        s.PlaneNamePanelBG = c.namePanel; s.InputField_Name = c.nameField; s.SelectSlotPanel = c.slotPanel;
        s.RecordPanel = c.record; s.FirstTableBody = c.firstBody; s.SecondTableBody = c.secondBody;
        s.FirstPoint = c.firstPoint; s.SecondPoint = c.secondPoint; s.ItemPrefab = c.item;
        s.ScoreFirst = c.scoreFirst; s.ScoreSecond = c.scoreSecond; s.FlyTimeFirst = c.timeFirst; s.FlyTimeSecond = c.timeSecond;
        foreach (var (mode, n) in new[] { ("Easy", 10), ("Medium", 20), ("Hard", 25) })
        {
            var image = Ui.Panel(c.root, mode + "Image", false);
            s.modeImageList.Add(image);
            s.indexObjList.Add(Column(image.transform, "Index", n));
            s.pointObjList.Add(Column(image.transform, "Point", n));
        }
        Ui.Button(c.root, "Restart", "重新开始", s.OnClickRestart);
        Ui.Button(c.root, "Signout", "退出", s.OnClickQuit);
    }

    static void StuntScore()
    {
        var go = new GameObject("ScoreDisplay");
        var s = go.AddComponent<StuntRaceScoreDisplay>();
        var c = Score(go, out s._loadSceneManage);
        s.titleText = c.title; s._flightTimeText = c.time; s._scoreText = c.score;
        s._punishTimeText = Ui.Label(c.root, "PunishTime", "");
        s._failTimeText = Ui.Label(c.root, "FailTime", "");
        s.accountText = Ui.Label(c.root, "Account", "");
        s.submitGradeButton = c.submit; s.BackToEditor = c.backToEditor; s.SavePlane = c.savePlane; s.Back = Ui.Button(c.root, "Back", "返回主页");
        s.PlaneNamePanelBG = c.namePanel; s.InputField_Name = c.nameField; s.SelectSlotPanel = c.slotPanel;
        s.RecordPanel = c.record; s.FirstTableBody = c.firstBody; s.SecondTableBody = c.secondBody;
        s.FirstPoint = c.firstPoint; s.SecondPoint = c.secondPoint; s.ItemPrefab = c.item;
        s.ScoreFirst = c.scoreFirst; s.ScoreSecond = c.scoreSecond; s.FlyTimeFirst = c.timeFirst; s.FlyTimeSecond = c.timeSecond;
        s.TotalTimeFirst = Ui.Label(c.record.transform, "TotalTimeFirst", "");
        s.PunishTimeFirst = Ui.Label(c.record.transform, "PunishTimeFirst", "");
        s.TotalTimeSecond = Ui.Label(c.record.transform, "TotalTimeSecond", "");
        s.PunishTimeSecond = Ui.Label(c.record.transform, "PunishTimeSecond", "");
        s.indexObj = Column(c.root, "GateIndex", 20);
        s.pointObj = Column(c.root, "GatePoint", 20);
        Ui.Button(c.root, "Restart", "重新开始", s.OnClickRestart);
        Ui.Button(c.root, "Signout", "退出", s.OnClickQuit);
    }

    static void DualScore()
    {
        var go = new GameObject("ScoreDisplay");
        var s = go.AddComponent<DualTaskScoreDisplay>();
        var c = Score(go, out s._loadSceneManage);
        s.titleText = c.title; s._flightTimeText = c.time; s._scoreText = c.score;
        s.submitGradeButton = c.submit; s.BackToEditor = c.backToEditor; s.SavePlane = c.savePlane;
        s.PlaneNamePanelBG = c.namePanel; s.InputField_Name = c.nameField; s.SelectSlotPanel = c.slotPanel;
        s.indexObj = Column(c.root, "QuestionIndex", 10);
        s.pointObj = Column(c.root, "QuestionPoint", 10);
        Ui.Button(c.root, "Restart", "重新开始", s.OnClickRestart);
        Ui.Button(c.root, "Signout", "退出", s.OnClickQuit);
    }

    /// <summary>The main page's contest canvas (RaceManage): its menu, the grade records and the practice settings lists
    /// with their row prefabs, the record detail, the delete prompt.</summary>
    public static void RaceContestCanvas(RaceManage rm)
    {
        var c = rm.transform;
        rm.mainUI = Ui.Panel(c, "RaceMainUI");
        var m = rm.mainUI.transform;
        rm.userNameText = Ui.Label(m, "RaceUserName", "");
        rm.practiceBt = Ui.Button(m, "PracticeButton", "模拟训练");
        rm.recordBt = Ui.Button(m, "RecordButton", "成绩记录");
        rm.txt_versionCode = Ui.Panel(m, "VersionCode").AddComponent<TMPro.TextMeshProUGUI>();
        rm.recordPanel = Ui.Panel(c, "RecordPanel", false);
        var r = rm.recordPanel.transform;
        rm.recordContent = Ui.Panel(r, "RecordContent");
        rm.recordPageText = Ui.Label(r, "RecordPage", "");
        rm.recordLeftArrow = Ui.Button(r, "RecordLeft", "上一页");
        rm.recordRightArrow = Ui.Button(r, "RecordRight", "下一页");
        rm.recordReturnBt = Ui.Button(r, "RecordReturn", "返回");
        rm.detailRecordPanel = Ui.Panel(c, "DetailRecordPanel", false);
        rm.detailRecordPanel.AddComponent<GradeDetailInformation>();
        rm.detailRecordReturnBt = Ui.Button(rm.detailRecordPanel.transform, "DetailReturn", "返回");
        rm.practicePanel = Ui.Panel(c, "PracticePanel", false);
        var p = rm.practicePanel.transform;
        rm.practiceContent = Ui.Panel(p, "PracticeContent");
        rm.pageText = Ui.Label(p, "PracticePage", "");
        rm.leftArrow = Ui.Button(p, "PracticeLeft", "上一页");
        rm.rightArrow = Ui.Button(p, "PracticeRight", "下一页");
        rm.addPracticeBt = Ui.Button(p, "AddPractice", "新建训练");
        rm.practiceReturnBt = Ui.Button(p, "PracticeReturn", "返回");
        rm.deletePrompt = Ui.Panel(c, "DeletePrompt", false);
        rm.deletePromptText = Ui.Label(rm.deletePrompt.transform, "DeletePromptText", "");
        rm.deleteSureButton = Ui.Button(rm.deletePrompt.transform, "DeleteSure", "确定");
        var prefabs = Ui.Panel(c, "Prefabs", false).transform;
        rm.recordModulePrefab = Ui.Panel(prefabs, "GradeRow");
        rm.recordModulePrefab.AddComponent<GradeInformation>();
        rm.modulePrefab = Ui.Panel(prefabs, "SettingRow");
        rm.modulePrefab.AddComponent<ModuleInformation>();
        foreach (var mode in new[] { "普通", "中等", "困难" }) rm.modeImageSpriteList.Add(Art(mode, 64, 64));
    }

    // ------------------------------------------------------------------ parts

    /// <summary>The plane of a race scene: "Aircrafts"/"Aircraft" with its rigid body, flight model, controls, crash probes
    /// (fuselage 机身 tagged MeshBody, the hull tagged Body, one probe per body type), noses, and the four body types'
    /// part prototypes that InitPlane shows by the plane data's module indices.</summary>
    static InitPlane RacePlane(Vector3 at)
    {
        var root = new GameObject("Aircrafts");
        var plane = Obj(root.transform, "Aircraft", at);
        plane.tag = "Body";
        plane.AddComponent<BoxCollider>().size = new Vector3(10, 2, 8);
        var rb = plane.AddComponent<Rigidbody>();
        rb.mass = 800;
        var control = plane.AddComponent<AircraftControl>();
        var init = plane.AddComponent<InitPlane>();
        init.rigidbody = rb;
        init.airplaneController = plane.AddComponent<AirplaneController>();
        init.aircraftPhysics = plane.GetComponent<AircraftPhysics>();
        init.airCraft = plane;
        // the cockpit view's inner parts and preview are not in the 2D races
        var unused = Obj(plane.transform, "Inner", Vector3.zero);
        unused.SetActive(false);
        init.LeftWingIn = init.RightWingIn = unused;
        init.rp = unused.AddComponent<RawImage>();
        var body = Obj(plane.transform, "机身", Vector3.zero);
        body.tag = "MeshBody";
        var hull = body.AddComponent<BoxCollider>();
        hull.isTrigger = true; hull.size = new Vector3(1.5f, 1.5f, 8);
        control.objAction = body.AddComponent<ObjAction>();
        for (int i = 0; i < 4; i++)
        {
            var proto = Obj(plane.transform, "PlaneProto" + i, Vector3.zero);
            foreach (var gear in new[] { "起落架_前", "起落架_左", "起落架_右", "前轮", "左轮", "右轮" }) Obj(proto.transform, gear, Vector3.zero);
            var p = new PlaneProtoType { proto_type_name = "机体" + i, proto_type_root = proto.transform };
            p.PlaneBody = Part(proto.transform, "PlaneBody", new Vector3(1.2f, 1.2f, 6), ("Body_1", new Vector3(0, 0, 1)), ("Body_2", new Vector3(0, 0, -1)));
            p.LeftWing = Part(proto.transform, "LeftWing", new Vector3(5, 0.2f, 1.5f), ("Aileron_L", new Vector3(-2, 0, 0)), ("Flap_L", new Vector3(-0.8f, 0, 0)));
            p.RightWing = Part(proto.transform, "RightWing", new Vector3(5, 0.2f, 1.5f), ("Aileron_R", new Vector3(2, 0, 0)), ("Flap_R", new Vector3(0.8f, 0, 0)));
            p.Tail_H_L = Part(proto.transform, "Tail_H_L", new Vector3(1.5f, 0.1f, 0.8f), ("Tail_H_L", Vector3.zero));
            p.Tail_H_R = Part(proto.transform, "Tail_H_R", new Vector3(1.5f, 0.1f, 0.8f), ("Tail_H_R", Vector3.zero));
            p.Tail_V = Part(proto.transform, "Tail_V", new Vector3(0.1f, 1.2f, 0.8f), ("Tail_V", Vector3.zero));
            p.Tail_V.Find("Tail_V").localRotation = Quaternion.Euler(0, 0, 90);
            init.planeProtoTypes.Add(p);
            init.TexturesList.Add(null);
            control.objAction1.Add(Obj(plane.transform, "Probe" + i, Vector3.zero).AddComponent<ObjAction>());
            control.nose.Add(Obj(plane.transform, "Nose" + i, new Vector3(0, 0, 3)));
        }
        return init;
    }

    /// <summary>A part prototype: its mesh (with the size InitPlane reads), edge, tip mesh, its aero surfaces, the CubeJ pole.</summary>
    static Transform Part(Transform proto, string name, Vector3 size, params (string name, Vector3 at)[] surfaces)
    {
        var part = Obj(proto, name, Vector3.zero);
        part.AddComponent<MeshFilter>().mesh.bounds = new Bounds(Vector3.zero, size);
        part.AddComponent<MeshRenderer>();
        Obj(part.transform, "Edge", Vector3.zero).AddComponent<MeshRenderer>();
        var tip = Obj(Obj(part.transform, "Tip", Vector3.zero).transform, "TipMesh", Vector3.zero);
        tip.AddComponent<MeshFilter>().mesh.bounds = new Bounds(Vector3.zero, size);
        tip.AddComponent<MeshRenderer>();
        tip.transform.parent.gameObject.AddComponent<MeshRenderer>();
        foreach (var s in surfaces)
        {
            var surface = Obj(part.transform, s.name, s.at);
            surface.AddComponent<AeroSurface>();
            if (name.EndsWith("Wing")) surface.tag = "Wing";
        }
        if (!name.StartsWith("Tail")) Obj(part.transform, "CubeJ", Vector3.zero).AddComponent<CheckTouchDistance>();
        part.SetActive(false);
        return part.transform;
    }

    /// <summary>The loading overlay of LoadSceneManage: picture, progress bar, percent, tip; the tracks' loading pictures.</summary>
    static LoadSceneManage Loading(GameObject host, Transform canvas)
    {
        var lsm = host.AddComponent<LoadSceneManage>();
        lsm.loadingImage = Ui.Panel(canvas, "Loading");
        Ui.Panel(lsm.loadingImage.transform, "LoadingPicture", false).AddComponent<Image>();
        lsm.loadingSlider = Ui.Panel(lsm.loadingImage.transform, "LoadingSlider", false).AddComponent<Slider>();
        lsm.loadingText = Ui.Label(lsm.loadingImage.transform, "LoadingText", "");
        lsm.loadingText.gameObject.SetActive(false);
        Ui.Label(lsm.loadingImage.transform, "LoadingTip", "加载中").gameObject.SetActive(false);
        lsm.saidaos = new Sprite[6];
        for (int i = 0; i < 6; i++) lsm.saidaos[i] = Art("saidao" + i, 1920, 1080);
        return lsm;
    }

    /// <summary>The race HUD: each reading in its own panel (the races show and hide the panel), power bar, start prompt.</summary>
    class RaceHud
    {
        public GameObject canvas, anyKey, power;
        public Text countdown, debug, powerText;
        public Image powerValue;
        public Text Item(string name, string text = "")
        {
            var panel = Ui.Panel(canvas.transform, name + "Panel", false);
            return Ui.Label(panel.transform, name, text);
        }
    }
    static RaceHud Hud(GameObject manager, out LoadSceneManage loading)
    {
        var hud = new RaceHud { canvas = Ui.Canvas(null, "Canvas2D") };
        var c = hud.canvas.transform;
        loading = Loading(manager, Ui.Canvas(null, "LoadingCanvas").transform);
        hud.anyKey = Ui.Panel(c, "AnyKey");
        Ui.Label(hud.anyKey.transform, "AnyKeyText", "按任意键开始");
        hud.countdown = Ui.Label(c, "Countdown", "");
        hud.debug = Ui.Label(c, "Message", "");
        hud.power = Ui.Panel(c, "Power", false);
        hud.powerValue = Ui.Panel(hud.power.transform, "PowerValue").AddComponent<Image>();
        hud.powerText = Ui.Label(hud.power.transform, "PowerText", "");
        return hud;
    }

    /// <summary>What the three score screens share: texts, the buttons, save-to-hangar panels, the two-run comparison.</summary>
    class ScoreCommon
    {
        public Transform root;
        public Text title, time, score, scoreFirst, scoreSecond, timeFirst, timeSecond;
        public Button submit, backToEditor, savePlane;
        public GameObject namePanel, slotPanel, record, item;
        public InputField nameField;
        public Transform firstBody, secondBody, firstPoint, secondPoint;
    }
    static ScoreCommon Score(GameObject host, out LoadSceneManage loading)
    {
        var c = new ScoreCommon { root = Ui.Canvas(null, "ScoreCanvas").transform };
        var r = c.root;
        loading = Loading(host, r);
        c.title = Ui.Label(r, "Title", "");
        c.time = Ui.Label(r, "FlightTime", "");
        c.score = Ui.Label(r, "Score", "");
        c.submit = Ui.Button(r, "SubmitGrade", "提交成绩");
        c.backToEditor = Ui.Button(r, "BackToEditor", "返回编辑器");
        c.savePlane = Ui.Button(r, "SavePlane", "保存到机库");
        c.namePanel = Ui.Panel(r, "PlaneNamePanelBG", false);
        var namePanel = Ui.Panel(c.namePanel.transform, "PlaneNamePanel").transform;
        c.nameField = Ui.Field(namePanel, "PlaneName");
        Ui.Button(namePanel, "Save", "保存");
        Ui.Button(namePanel, "close", "关闭");
        var slots = Ui.Panel(r, "SelectSlotBG", false);
        c.slotPanel = Ui.Panel(slots.transform, "SelectSlotPanel");
        var s = c.slotPanel.transform;
        for (int i = 1; i <= 5; i++) Ui.Button(s, "Btn0" + i, "机位" + i);
        Ui.Button(s, "Save", "保存");
        Ui.Button(s, "close", "关闭");
        Ui.Button(Ui.Panel(s, "AgreeSavebg", false).transform, "AgreeSave", "确认保存");
        c.record = Ui.Panel(r, "RecordPanel", false);
        var rec = c.record.transform;
        c.firstBody = Ui.Panel(rec, "FirstTableBody").transform;
        c.secondBody = Ui.Panel(rec, "SecondTableBody").transform;
        foreach (var (name, set) in new[] { ("FirstPoint", 0), ("SecondPoint", 1) })
        {
            var point = Ui.Panel(rec, name);
            point.AddComponent<Image>();
            Ui.Label(point.transform, "Text", "成绩");
            Ui.Label(point.transform, "value", "");
            if (set == 0) c.firstPoint = point.transform; else c.secondPoint = point.transform;
        }
        c.scoreFirst = Ui.Label(rec, "ScoreFirst", ""); c.scoreSecond = Ui.Label(rec, "ScoreSecond", "");
        c.timeFirst = Ui.Label(rec, "FlyTimeFirst", ""); c.timeSecond = Ui.Label(rec, "FlyTimeSecond", "");
        c.item = Ui.Panel(Ui.Panel(r, "Prefabs", false).transform, "Item");
        Ui.Label(c.item.transform, "key", "");
        Ui.Label(c.item.transform, "value", "");
        return c;
    }

    static GameObject Column(Transform parent, string name, int rows)
    {
        var col = Ui.Panel(parent, name);
        for (int i = 0; i < rows; i++) Ui.Label(col.transform, name + (i + 1), "");
        return col;
    }

    static GameObject Mark(Transform parent, string name)
    {
        var mark = Obj(parent, name, new Vector3(0, 25, 0));
        Ui.Label(Ui.Canvas(mark.transform, "Canvas").transform, "Text", "");
        return mark;
    }

    static GameObject Ground()
    {
        var ground = Obj(null, "Ground", new Vector3(0, -1, 0));
        ground.layer = 4;
        ground.AddComponent<BoxCollider>().size = new Vector3(10000, 2, 10000);
        return ground;
    }

    static GameObject Obj(Transform parent, string name, Vector3 localPosition)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = localPosition;
        return go;
    }

    static Sprite Art(string name, int w, int h) =>
        Sprite.Create(new Texture2D(w, h) { name = name }, new Rect(0, 0, w, h), new Vector2(0.5f, 0.5f));

    // ------------------------------------------------------------------ the flight's helper scripts

    /// <summary>What a race map's flight holds beside the race (VR_Flight_Sim_Template): the instrument panel reading the
    /// plane, the on-screen log, the camera rig (hold-to-look camera, VR re-centre to the cockpit), a blimp circling.</summary>
    static void FlightHelpers(GameObject canvas, InitPlane plane)
    {
        var edge = Ui.Panel(canvas.transform, "EdgePanel").AddComponent<EdgePanel>();
        edge.aircraft = plane.gameObject;
        edge._airplaneController = plane.airplaneController;
        edge._aircraftControl = plane.GetComponent<AircraftControl>();
        edge.totalDir = 1000; edge.totalheight = 40; edge.totalheight1 = 200; edge.totalspeed = 800; edge.totalblackspeed = 40;
        edge.maxLength = 30; edge.maxElevator = 100; edge.maxAngle = 60;
        Ui.Panel(canvas.transform, "LogMSG").AddComponent<LogMSG>();
        var rig = Obj(plane.transform, "CameraRig", Vector3.zero);
        var cam = Obj(rig.transform, "Camera", new Vector3(0, 1, -0.5f));
        cam.AddComponent<Camera>();
        cam.AddComponent<CameraRotateController>();
        var view = rig.AddComponent<CalibrateView>();
        view.CamParent = rig; view.Cam = cam; view.TargetPos = Obj(plane.transform, "CockpitPoint", new Vector3(0, 1.2f, 0.5f));
        Obj(null, "Blimp", new Vector3(0, 150, 300)).AddComponent<MovingInCircles>().pivot = Obj(null, "BlimpPivot", new Vector3(0, 150, 600));
    }

    /// <summary>What StartMenu2D holds beside the menu: the recorder's creator, the VR switch (XR loader on/off, OpenVR),
    /// the VR pointer's highlight on the menu buttons.</summary>
    static void MenuHelpers(Transform canvas, UIManage ui)
    {
        new GameObject("FFmpegCreator").AddComponent<FFmpegCreator>();
        var vr = Ui.Panel(canvas, "VRPanel");
        var switcher = vr.AddComponent<VRModeSwitcher>();
        var openVR = vr.AddComponent<OpenVRController>();
        Ui.Button(vr.transform, "EnableVR", "VR模式", switcher.EnableVR);
        Ui.Button(vr.transform, "DisableVR", "2D模式", switcher.DisableVR);
        Ui.Button(vr.transform, "ToggleOpenVR", "OpenVR", openVR.ToggleOpenVR);
        foreach (Transform b in ui.menuCanvas.transform)
            if (b.GetComponent<Button>() != null) { b.gameObject.AddComponent<BoxCollider>(); b.gameObject.AddComponent<PitchOn>().AU = ui; }
    }
}
