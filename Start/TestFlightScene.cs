// Set-up of the test flight PlaneTestScene 3: InitPlaneOld on InitPlaneObject, the Aircraft with its Rigidbody, flight
// model and the parts of the four prototypes (CJ-6, P51, BF109, Huixing) that the designed plane is assembled from, the
// ground and runway with their crash checks, the flight HUD, the complete and failure panels with their score texts,
// the exit dialog, the save dialogs (plane name, hangar slot, overwrite confirmation, local folder exists) and the
// practice timer.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void TestScene()
    {
        var init = new GameObject("InitPlaneObject");
        var aircraft = new GameObject("Aircraft");
        aircraft.transform.position = new Vector3(0f, 1f, 0f);
        new GameObject("Cameras").transform.SetParent(aircraft.transform, false);
        var planes = new GameObject("Planes").transform;          // child 1: what a crash hides
        planes.SetParent(aircraft.transform, false);
        var rb = aircraft.AddComponent<Rigidbody>();
        rb.isKinematic = true;
        rb.useGravity = false;                                    // CheckAirPlaneState adds the weight itself
        rb.mass = 800f;                                           // the scene's plane; a handed-over one brings its weight
        var physics = aircraft.AddComponent<AircraftPhysics>();
        var controller = aircraft.AddComponent<AirplaneController>();
        physics.enabled = controller.enabled = false;             // StartFly switches them on

        // ground, city and runway: a contact with a part of the plane is a crash (CheckPlaneCrackBuildOld)
        var floor = new GameObject("CheckFloor");
        floor.AddComponent<BoxCollider>().isTrigger = true;
        floor.AddComponent<CheckPlaneCrackBuildOld>();
        var city = TestFlightParts.Solid("city");
        city.AddComponent<BoxCollider>();
        city.AddComponent<CheckPlaneCrackBuildOld>().isCity = true;

        var p = init.AddComponent<InitPlaneOld>();
        p.airCraft = aircraft;
        p.aircraftPhysics = physics;
        p.airplaneController = controller;
        p.CheckFloor = floor;
        p.city = city;
        foreach (var name in new[] { "lanGan", "T1", "T2", "ground", "paodao" })
            typeof(InitPlaneOld).GetField(name).SetValue(p, TestFlightParts.Solid(name));
        foreach (var list in new[] { p.lanGanMaterailList, p.T1List, p.T2List, p.groundMaterialList, p.cityMaterialList, p.paodaoMaterialList })
            for (int q = 0; q < 3; q++) list.Add(new Material(Shader.Find("Standard")) { name = "quality" + q });
        string[] names = { "CJ-6", "P51", "BF109", "Huixing" };
        float[] sizes = { 1f, 1.1f, 0.95f, 1.05f };
        for (int i = 0; i < 4; i++) p.planeProtoTypes.Add(TestFlightParts.Prototype(planes, names[i], sizes[i]));
        p.printObj = new GameObject("printObj");                  // the 3D-print model: per prototype its six parts
        for (int i = 0; i < 4; i++)
        {
            var model = TestFlightParts.Hidden(p.printObj.transform, names[i]);
            for (int part = 0; part < 6; part++) TestFlightParts.Hidden(model, "part" + part);
        }
        p.planeDataJson = TestFlightParts.SamplePlane();
        p.airInfo = new InitPlaneOld.AirInfo { aircraftParameters = new InitPlaneOld.AircraftParameters(), flightData = new InitPlaneOld.FlightData() };
        p.TexturesList = new System.Collections.Generic.List<Texture2D> { null, null, null, null };
        p._Effects = Enumerable.Range(0, 6).Select(i => TestFlightParts.Hidden(init.transform, "Effect" + i).gameObject).ToList();
        p.Clips = Enumerable.Range(0, 6).Select(i => AudioClip.Create("clip" + i, 1, 1, 44100, false)).ToArray();
        p.AudioClips.AddRange(Enumerable.Range(0, 7).Select(i => AudioClip.Create("effect" + i, 1, 1, 44100, false)));

        var canvas = Ui.Canvas(null, "Canvas");
        p.UIRoot = canvas.transform;
        var c = canvas.transform;
        // flight HUD
        var hud = Ui.Panel(c, "HUD").transform;
        foreach (var name in new[] { "SpeedText", "distanceText", "HeightText", "climbText", "rollText", "angleText", "directText",
                     "forceText", "StatuText", "StallText", "PowerText", "PowerValueText", "UserNameText", "zhanxianbiText", "zhanxianbiCoefText" })
            typeof(InitPlaneOld).GetField(name).SetValue(p, Ui.Label(hud, name, ""));
        p.TotalTime = Ui.Label(hud, "TotalTime", "0.00").gameObject;
        p.PowerValue = Ui.Panel(hud, "PowerValue").AddComponent<Image>();
        p.loseSpeedText = Ui.Label(Ui.Panel(hud, "LoseSpeed", false).transform, "loseSpeedText", "失速");
        p.StartButton = Ui.Button(c, "StartButton", "开始试飞");
        p.StartButton.gameObject.SetActive(false);
        p.CloseButton = Ui.Button(c, "CloseButton", "返回");
        p.zhinengTiFenButton = Ui.Button(c, "zhinengTiFenButton", "智能提分");
        p.zhinengTiFenButtonB = Ui.Button(c, "zhinengTiFenButtonB", "智能提分");
        p.airInfoButton = Ui.Button(c, "airInfoButton", "飞机档案");
        p.airInfoButton.gameObject.SetActive(false);
        p.AiButton = Ui.Button(c, "AiButton", "AI助手");
        AiPanels();
        p.chatRoot = GameObject.Find("chatRoot");
        // the archive card's dialog (player and plane name), its star and QR code
        p.airInfoSureObj = Ui.Panel(c, "airInfoSureObj", false);
        p.userNameInputField = Ui.Field(p.airInfoSureObj.transform, "userNameInputField");
        p.airNameInputField = Ui.Field(p.airInfoSureObj.transform, "airNameInputField");
        p.airInfoSureButton = Ui.Button(p.airInfoSureObj.transform, "airInfoSureButton", "确认");
        p.shareService = ShareUi(init, c, p.airInfoSureObj);
        p.starObj = Ui.Panel(c, "starObj", false);
        p.zxingObj = Ui.Panel(c, "zxingObj", false);
        p.zxingObj.AddComponent<RawImage>();
        p.zxingObj.AddComponent<BarcodeCam>();
        Ui.Panel(c, "Loadingbg", false);
        var tip = Ui.Panel(c, "boomtip", false);
        Ui.Label(tip.transform, "StatuText", "");

        // the complete panel: item values Score01-13, item scores GetScore01-13, phase scores Score14-16, total and times
        var done = Ui.Panel(c, "completePanel", false);
        p.completePanel = done;
        var d = done.transform;
        Ui.Label(d, "ScoreText", "试飞得分");
        for (int i = 1; i <= 16; i++) Ui.Label(d, "Score" + i.ToString("00"), "");
        for (int i = 1; i <= 13; i++) Ui.Label(d, "GetScore" + i.ToString("00"), "");
        foreach (var name in new[] { "TotalScore", "TotalTime", "TotalTimeA", "TotalTimeB" }) Ui.Label(d, name, "");
        foreach (var (name, text) in new[] { ("SaveToHanger", "保存到机库"), ("BackToEditor", "返回设计"), ("BackToEditor_1", "返回设计"),
                     ("BackToHanger_1", "返回机库"), ("Exit", "退出"), ("3D打印", "3D打印") })
            Ui.Button(d, name, text);
        var failure = Ui.Panel(c, "failurePanel", false);
        p.failurePanel = failure;
        foreach (var name in new[] { "SaveToHanger", "BackToEditor", "Exit" }) Ui.Button(failure.transform, name, name);
        var exit = Ui.Panel(c, "confirmExitPanel", false);
        p.confirmExitPanel = exit;
        Ui.Label(exit.transform, "Text", "是否退出试飞");
        Ui.Button(exit.transform, "Exit", "退出");
        Ui.Button(exit.transform, "BackToEditor", "返回设计");
        Ui.Button(exit.transform, "close", "关闭");

        // saving: the plane's name, then a hangar slot and the overwrite confirmation; a local folder that exists
        var nameBg = Ui.Panel(c, "PlaneNamePanelbg", false);
        var named = Ui.Panel(nameBg.transform, "PlaneNamePanel").transform;
        Ui.Field(named, "InputField");
        Ui.Button(named, "Save", "保存");
        Ui.Button(named, "close", "关闭");
        var slots = Ui.Panel(Ui.Panel(c, "SelectSlotPanelbg", false).transform, "SelectSlotPanel").transform;
        for (int i = 1; i <= 5; i++) Ui.Button(slots, "Btn0" + i, "空").gameObject.AddComponent<RawImage>();
        Ui.Button(slots, "Save", "保存");
        Ui.Button(slots, "close", "关闭");
        var agree = Ui.Panel(slots, "AgreeSavebg", false);
        Ui.Label(agree.transform, "Text", "是否覆盖此机位");
        Ui.Button(agree.transform, "AgreeSave", "确定");
        p.AlreadyExist = Ui.Panel(c, "AlreadyExist", false);
        Ui.Label(p.AlreadyExist.transform, "Text", "飞机已存在");
        Ui.Button(p.AlreadyExist.transform, "Cover", "覆盖");
        Ui.Button(p.AlreadyExist.transform, "Cancel", "取消");

        // practice mode: the contest timer and the grade's submit button
        p.ContestTimerPanel = Ui.Panel(c, "ContestTimerPanel", false);
        p.ContestTimerText = Ui.Label(p.ContestTimerPanel.transform, "ContestTimerText", "");
        p.ContestTimerImage = Ui.Panel(p.ContestTimerPanel.transform, "ContestTimerImage").AddComponent<Image>();
        p.ContestSubmitBtn = Ui.Button(p.ContestTimerPanel.transform, "ContestSubmitBtn", "提交成绩");

        // the archive card's texts (date, sizes, areas, scores)
        p.RenderCanvas = Ui.Panel(c, "RenderCanvas", false);
        for (int i = 0; i < 18; i++) p.aircraftInfoTextList.Add(Ui.Label(p.RenderCanvas.transform, "AircraftInfo" + i, ""));
    }
}

/// <summary>The objects of the test flight scene that the set-up builds in numbers.</summary>
static class TestFlightParts
{
    internal static GameObject Solid(string name)
    {
        var go = new GameObject(name);
        go.AddComponent<MeshFilter>();
        go.AddComponent<MeshRenderer>();
        return go;
    }

    /// <summary>The plane the scene holds for a start without the editor: prototype CJ-6, its textures on the server.</summary>
    internal static string SamplePlane()
    {
        var d = new PlaneData { moduleIndex = new ModuleIndex { ThrustObjIndex = -1 }, totalWeight = 800f };
        var parts = new[] { d.PlaneBody, d.LeftWing, d.RightWing, d.Tail_H_L, d.Tail_H_R, d.Tail_V };
        var at = new[] { Vector3.zero, new Vector3(-0.5f, 0f, 0.3f), new Vector3(0.5f, 0f, 0.3f), new Vector3(-0.3f, 0.2f, -3.3f), new Vector3(0.3f, 0.2f, -3.3f), new Vector3(0f, 0.6f, -3.3f) };
        for (int i = 0; i < 6; i++) PlaneDataManager.SetModifyTransData(parts[i], at[i], Quaternion.identity, Vector3.one);
        d.planeTexture01 = "/profile/plane/1/1.png";
        d.planeTexture02 = "/profile/plane/1/2.png";
        d.planeTexture03 = "/profile/plane/1/3.png";
        d.planeTexture04 = "/profile/plane/1/4.png";
        return Newtonsoft.Json.JsonConvert.SerializeObject(d, new UnityTypeConverter());
    }

    internal static Transform Hidden(Transform parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.SetActive(false);
        return go.transform;
    }

    /// <summary>One prototype: body, wings, tails (each with the meshes, control surfaces and points the scripts find) and
    /// wheels. The parts stay hidden until the designed plane is assembled; k scales the prototype's size.</summary>
    internal static PlaneProtoType Prototype(Transform planes, string name, float k)
    {
        var root = new GameObject(name).transform;
        root.SetParent(planes, false);
        var t = new PlaneProtoType { proto_type_name = name, proto_type_root = root };
        t.PlaneBody = Part(root, "机身", new Vector3(1f, 1.2f, 7f) * k);
        var cockpit = Shape(t.PlaneBody, "Cockpit", Vector3.one);
        cockpit.gameObject.AddComponent<BoxCollider>().isTrigger = true;
        cockpit.gameObject.AddComponent<CheckCockpitPoof>();
        t.PlaneBody.gameObject.AddComponent<CapsuleCollider>();
        Child(t.PlaneBody, "螺旋桨", new Vector3(0f, 0f, 3.5f * k)).gameObject.AddComponent<Rotator>();
        Surface(t.PlaneBody, "Body_1", new Vector3(-0.3f, 0f, 0.5f * k), 0f);
        Surface(t.PlaneBody, "Body_2", new Vector3(0.3f, 0f, 0.5f * k), 0f);
        Child(t.PlaneBody, "AddWeight", Vector3.zero);
        t.LeftWing = Wing(root, "左机翼", "_L", -1f, k);
        t.RightWing = Wing(root, "右机翼", "_R", 1f, k);
        t.Tail_H_L = Tail(root, "左尾翼", "Tail_H_L", -1f, k);
        t.Tail_H_R = Tail(root, "右尾翼", "Tail_H_R", 1f, k);
        t.Tail_V = Part(root, "垂直尾翼", new Vector3(0.1f, 1.4f, 1f) * k);
        Shape(t.Tail_V, "Fin", Vector3.one);
        Shape(t.Tail_V, "Rudder", Vector3.one);
        Surface(t.Tail_V, "Tail_V", new Vector3(0f, 0.7f * k, 0f), 90f);
        foreach (var (wheel, at) in new[] { ("前轮", new Vector3(0f, -0.8f, 2f)), ("左轮", new Vector3(-1f, -0.8f, 0f)), ("右轮", new Vector3(1f, -0.8f, 0f)) })
            Child(root, wheel, at * k).gameObject.AddComponent<SphereCollider>().radius = 0.2f;
        return t;
    }

    static Transform Wing(Transform root, string name, string side, float x, float k)
    {
        var wing = Part(root, name, new Vector3(4.5f, 0.2f, 1.6f) * k);
        Shape(wing, "Wing", Vector3.one);
        Shape(Child(wing, "Roundel", Vector3.zero), "Mesh", new Vector3(4.5f, 0.15f, 1.6f) * k);
        Surface(wing, "Aileron" + side, new Vector3(3f * k * x, 0f, -0.2f), 0f);
        Surface(wing, "Flap" + side, new Vector3(1.2f * k * x, 0f, -0.2f), 0f);
        Child(wing, "CubeJ", new Vector3(2.25f * k * x, 0f, 0f));
        Child(wing, "point", Vector3.zero);
        return wing;
    }

    static Transform Tail(Transform root, string name, string surface, float x, float k)
    {
        var tail = Part(root, name, new Vector3(1.6f, 0.1f, 0.9f) * k);
        Shape(tail, "Plane", Vector3.one);
        Shape(Child(tail, "Roundel", Vector3.zero), "Mesh", new Vector3(1.6f, 0.1f, 0.9f) * k);
        Surface(tail, surface, new Vector3(0.8f * k * x, 0f, 0f), 0f);
        return tail;
    }

    static Transform Part(Transform root, string name, Vector3 size)
    {
        var part = Shape(root, name, size);
        part.gameObject.SetActive(false);
        return part;
    }

    /// <summary>A placeholder mesh: no vertices, only the size (bounds) that the scripts measure parts by.</summary>
    static Transform Shape(Transform parent, string name, Vector3 size)
    {
        var t = Child(parent, name, Vector3.zero);
        t.gameObject.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = name, bounds = new Bounds(Vector3.zero, size) };
        t.gameObject.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
        return t;
    }

    static Transform Child(Transform parent, string name, Vector3 at)
    {
        var t = new GameObject(name).transform;
        t.SetParent(parent, false);
        t.localPosition = at;
        return t;
    }

    static void Surface(Transform parent, string name, Vector3 at, float roll)
    {
        var t = Child(parent, name, at);
        t.localRotation = Quaternion.Euler(0f, 0f, roll);
        t.gameObject.AddComponent<AeroSurface>();
    }
}
