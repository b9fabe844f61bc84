// Set-up of the plane editor EditPlane: the four prototypes (CJ-6, P51, BF109, Huixing) with their parts, the part
// libraries, the parameter and check panels, the palette, the dialogs, and MainEditorScript with the scripts beside it.
// Meshes are blank placeholders whose bounds (metres, as the test flight's prototypes) give the sizes, weights and
// volumes the editor reads.
using System.Linq;
using RuntimeHandle;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static readonly string[] Protos = { "CJ-6", "P51", "BF109", "Huixing" };
    // each prototype's size against CJ-6's (as the test flight's prototypes)
    static readonly float[] ProtoScales = { 1f, 1.1f, 0.95f, 1.05f };

    static void EditPlane()
    {
        AiPanels();
        var cam = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        cam.transform.position = new Vector3(0f, 2f, -20f);
        var thumbCam = new GameObject("ThumbnailCamera");
        thumbCam.AddComponent<Camera>();
        thumbCam.SetActive(false);

        // the handle before the editor: it sees the pointer on its arrows before ObjectClickSelect asks isHandleOvered
        var rth = new GameObject("RuntimeTransformHandle").AddComponent<RuntimeTransformHandle>();
        var go = new GameObject("MainEditor");
        var e = go.AddComponent<MainEditorScript>();
        go.AddComponent<RecordEditor>();
        go.AddComponent<RecordColor>();
        e._ColorAreaManager = go.AddComponent<ColorAreaManager>();
        var click = go.AddComponent<ObjectClickSelect>();
        e._AudioSource = go.AddComponent<AudioSource>();
        e.AudioClips = new(); e.planeProtoTypes = new(); e.TexturesList = new(); e.ColorRestoreTexturesList = new();
        for (int i = 0; i < 6; i++) e.AudioClips.Add(AudioClip.Create("editor" + i, 441, 1, 44100, false));
        e.thumbnailCamera = thumbCam;
        e.chatRoot = GameObject.Find("chatRoot");

        // the handle and the empty target it holds when nothing is selected
        var cube = new GameObject("cube");
        e.rth = rth;
        e.rth.target = cube.transform;
        click.cube = cube;
        click.rth = e.rth;

        // the prototypes
        e.PlanesObject = new GameObject("PlanesObject");
        for (int i = 0; i < 4; i++) e.planeProtoTypes.Add(Proto(e, i));
        var p0 = e.planeProtoTypes[0];
        e.PlaneBody = p0.PlaneBody; e.LeftWing = p0.LeftWing; e.RightWing = p0.RightWing;
        e.Tail_H_L = p0.Tail_H_L; e.Tail_H_R = p0.Tail_H_R; e.Tail_V = p0.Tail_V; e.ThrustObj = p0.ThrustObj;
        for (int i = 0; i < 4; i++) e.TexturesList.Add(null);

        e.floorBox = new GameObject("floorBox");
        e.floorBox.AddComponent<BoxCollider>().isTrigger = true;
        e.floorBox.AddComponent<CheckToCloseFloor>().script = e;
        e.sphere = new GameObject("sphere");
        Child(e.sphere, "Center"); Child(e.sphere, "Line");
        e.sphere.SetActive(false);
        e.TriPlane = new GameObject("TriPlane");
        e.TriPlane.AddComponent<MeshFilter>();
        // the landing gear's triangle on the ground: each wheel's pole adds its ground point (front, left and right wheel)
        var gear = e.TriPlane.AddComponent<Drawtriangle>().Vertexs = new();
        foreach (var t in e.PlanesObject.GetComponentsInChildren<CheckTouchDistance>(true)) t.vertexs = gear;
        e.TriPlane.SetActive(false);

        // the editor's UI
        var canvas = Ui.Canvas(null, "Canvas");
        var ui = e.UIroot = canvas.transform;
        e.titleText = Ui.Label(ui, "TitleText", "飞机拼装");
        e.UserTextName = Ui.Label(ui, "UserTextName", "");
        var editor = Ui.Panel(ui, "Editor").transform;
        e.aircraftPart = Ui.Panel(editor, "aircraftPart");
        foreach (var lib in new[] { "机身库", "左机翼库", "右机翼库", "左尾翼库", "右尾翼库", "垂尾库", "发动机库" })
        {
            var l = Ui.Panel(editor, lib, false).transform;
            for (int i = 1; i <= 4; i++) Ui.Button(l, "Button0" + i, Protos[i - 1]);
        }
        var p = e.aircraftPart.transform;
        foreach (var f in typeof(MainEditorScript).GetFields().Where(f => f.FieldType == typeof(Button) && f.Name != "ContestTimeUpConfirmBtn"))
            f.SetValue(e, Ui.Button(f.Name.StartsWith("Show") || f.Name.StartsWith("Thrust") ? p : ui, f.Name, f.Name));
        e.returnBt.gameObject.SetActive(false);
        e.NormalModelBtn.gameObject.SetActive(false);
        e.ReturnButton1.gameObject.SetActive(false);
        e.remindToggle = Ui.Toggle(ui, "RemindToggle", "不再提示", e.IsToggleRemind);

        e.ParameterPanel = Ui.Panel(ui, "ParameterPanel");
        foreach (var n in new[] { "backg", "backg1", "backg2" }) Ui.Panel(e.ParameterPanel.transform, n);
        foreach (var n in new[] { "pos", "rot", "sca", "weight" }) Ui.Label(e.ParameterPanel.transform, n, "");
        e.WarningTitle = Ui.Panel(ui, "WarningTitle");
        foreach (var n in new[] { "Connected", "NotConnected", "Error" }) Ui.Panel(e.WarningTitle.transform, n, false);
        foreach (var n in new[] { "BGPanelbg", "PartConnetTip", "PartConnetAngleErrorTip", "PartToCloseFloorTip", "PartUpMoveLimit" })
            Ui.Label(Ui.Panel(ui, n, false).transform, "Text", n);
        var recv = Ui.Button(ui, "receverButton", "回收");
        recv.gameObject.SetActive(false);
        click.recvBtn = (RectTransform)recv.transform;
        Dialog(ui, "SelectClear", "清除所有零件？", "OKButton", "CancelButton");
        Dialog(ui, "SelectColorClear", "清除所有涂装？", "OKButton", "CancelButton");
        Dialog(ui, "SelectBacktoweilan", "返回主页？", "OKButton", "CancelButton");
        Dialog(ui, "SelectRestorePart", "恢复上次未完成的飞机？", "OKButton", "CancelButton");
        Dialog(ui, "SelectEdit", "选择", "OKButton", "DriveButton", "CancelButton");
        e.SelectPowerPanel = Dialog(ui, "SelectPowerPanel", "选择发动机功率", "LPButton", "HPButton");

        // message panel: Scroll View/Viewport/Content/Text, and its close button
        e.TipsPanel = Ui.Panel(ui, "TipsPanel", false);
        Ui.Label(Ui.Panel(Ui.Panel(Ui.Panel(e.TipsPanel.transform, "Scroll View").transform, "Viewport").transform, "Content").transform, "Text", "");
        Ui.Button(e.TipsPanel.transform, "Button", "确定");

        // palette: seven colours, seven custom colours, and the picker for a new one (its sliders r, g, b as the serializer fills them)
        e.ColorPanel = Ui.Panel(ui, "ColorPanel", false);
        var c = e.ColorPanel.transform;
        foreach (var n in new[] { "red", "orange", "yellow", "blue", "green", "purple", "black" }) Ui.Button(c, n, n);
        for (int i = 0; i < 7; i++)
        {
            var b = Ui.Button(c, "custom0" + i, "+").transform;
            Ui.Panel(b, "Icon").AddComponent<Image>();
            Ui.Panel(b, "Image", false).AddComponent<Image>();
            Ui.Button(b, "replace", "替换").gameObject.SetActive(false);
        }
        var picker = Ui.Panel(c, "ColorPanel", false);
        picker.AddComponent<ColorPick>().color = Ui.Panel(picker.transform, "color").AddComponent<Image>();
        Ui.Button(picker.transform, "OKBtn", "确定");
        Ui.Button(picker.transform, "CloseBtn", "关闭");

        // contest timer
        e.ContestTimerPanel = Ui.Panel(ui, "ContestTimerPanel", false);
        e.ContestTimerText = Ui.Label(e.ContestTimerPanel.transform, "ContestTimerText", "");
        e.ContestTimerImage = Ui.Panel(e.ContestTimerPanel.transform, "ContestTimerImage").AddComponent<Image>();
        e.ContestTimeUpPanel = Ui.Panel(ui, "ContestTimeUpPanel", false);
        Ui.Label(e.ContestTimeUpPanel.transform, "Text", "比赛时间到");
        e.ContestTimeUpConfirmBtn = Ui.Button(e.ContestTimeUpPanel.transform, "ContestTimeUpConfirmBtn", "确定");
        EditorHelpers(cam, e, canvas);
    }

    static GameObject Dialog(Transform parent, string name, string text, params string[] buttons)
    {
        var d = Ui.Panel(parent, name, false);
        Ui.Label(d.transform, "Text", text);
        foreach (var b in buttons) Ui.Button(d.transform, b, b);
        return d;
    }

    static GameObject Child(GameObject parent, string name, bool active = true)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>A part with a placeholder mesh of the given size and the prototype's texture.</summary>
    static GameObject Part(GameObject parent, string name, Vector3 size, Texture2D tex, bool active = true)
    {
        var go = Child(parent, name, active);
        go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = name, bounds = new Bounds(Vector3.zero, size) };
        go.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard")) { mainTexture = tex };
        return go;
    }

    static PlaneProtoType Proto(MainEditorScript e, int i)
    {
        var root = Child(e.PlanesObject, Protos[i]);
        root.AddComponent<PlaneAttribute>();
        var tex = new Texture2D(2048, 2048, TextureFormat.ARGB32, false) { name = Protos[i] };
        e.ColorRestoreTexturesList.Add(tex);
        var pp = new PlaneProtoType { proto_type_name = Protos[i], proto_type_root = root.transform };

        float k = ProtoScales[i];
        var body = Part(root, "机身", new Vector3(1f, 1.2f, 7f) * k, tex, false);
        var mesh = body.GetComponent<MeshFilter>().sharedMesh;
        e.highMeshList.Add(mesh); e.lowMeshList.Add(mesh);
        body.AddComponent<MeshCollider>().sharedMesh = mesh;
        var inner = body.AddComponent<MeshCollider>();
        inner.sharedMesh = mesh; inner.convex = true; inner.isTrigger = true;
        body.AddComponent<CapsuleCollider>().enabled = false;
        body.AddComponent<Outline>().enabled = false;
        body.AddComponent<Rigidbody>().isKinematic = true;
        body.AddComponent<CollisionLimitation>();
        body.AddComponent<CheckObjTouch>();
        var cockpit = Child(body, "座舱");
        cockpit.AddComponent<BoxCollider>().isTrigger = true;
        cockpit.AddComponent<CheckThough>();
        var weight = Child(body, "AddWeight");
        weight.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.2f, 0.3f);
        weight.AddComponent<AddWeight>();
        pp.PlaneBody = body.transform;

        var gear = new[] { "前", "左", "右" }.Select(s => (Part(root, "起落架_" + s, new Vector3(0.1f, 1f, 0.1f), tex, false), Part(root, s + "轮", new Vector3(0.2f, 0.4f, 0.4f), tex, false))).ToArray();
        Pole(body, gear[0]);

        Transform Surface(string name, Vector3 size, Vector3 low, int pole = -1)
        {
            var s = Part(root, name, size, tex, false);
            var col = s.AddComponent<MeshCollider>();
            col.sharedMesh = s.GetComponent<MeshFilter>().sharedMesh; col.convex = true; col.isTrigger = true;
            e.meshColliders.Add(col);
            s.AddComponent<Outline>().enabled = false;
            e.collisionParts.Add(s.AddComponent<CollisionPart>());
            s.AddComponent<Rigidbody>().isKinematic = true;
            Part(s, name + "_1", size, tex).AddComponent<MeshCollider>().isTrigger = true;
            if (low != Vector3.zero) Part(Child(s, "low"), "low", low, tex);
            else Part(s, "low", size, tex);
            if (pole >= 0) { Pole(s, gear[pole]); Child(s, "point"); }
            return s.transform;
        }
        pp.LeftWing = Surface("左机翼", new Vector3(4.5f, 0.2f, 1.6f) * k, new Vector3(4.5f, 0.15f, 1.6f) * k, 1);
        pp.RightWing = Surface("右机翼", new Vector3(4.5f, 0.2f, 1.6f) * k, new Vector3(4.5f, 0.15f, 1.6f) * k, 2);
        pp.Tail_H_L = Surface("左尾翼", new Vector3(1.6f, 0.1f, 0.9f) * k, new Vector3(1.6f, 0.1f, 0.9f) * k);
        pp.Tail_H_R = Surface("右尾翼", new Vector3(1.6f, 0.1f, 0.9f) * k, new Vector3(1.6f, 0.1f, 0.9f) * k);
        pp.Tail_V = Surface("垂直尾翼", new Vector3(0.1f, 1.4f, 1f) * k, Vector3.zero);
        var thrust = Part(root, "螺旋桨", new Vector3(1.8f, 1.8f, 0.3f), tex, false);
        thrust.AddComponent<BoxCollider>();
        thrust.AddComponent<Outline>().enabled = false;
        pp.ThrustObj = thrust.transform;
        return pp;
    }

    /// <summary>The part's CubeJ, which stretches its landing-gear pole down to the ground.</summary>
    static void Pole(GameObject part, (GameObject pole, GameObject wheel) gear)
    {
        var t = Child(part, "CubeJ").AddComponent<CheckTouchDistance>();
        t.pole = gear.pole.transform;
        t.wheel = gear.wheel.transform;
    }

    /// <summary>The editor's orbit camera around the plane (CameraRotateAround, held while the AI chat is pulled out or
    /// the tips show), the 16:9 letterbox of its canvas (CanvasSafeAreaLetterbox with the Expand scaler it asks for)
    /// and the ray distances from the handle (checkRay, a developer tool).</summary>
    static void EditorHelpers(Camera cam, MainEditorScript e, GameObject canvas)
    {
        var orbit = cam.gameObject.AddComponent<CameraRotateAround>();
        orbit.target = e.PlanesObject.transform;
        orbit.targetRotationX = orbit.targetRotationY = 0f;   // the view the scene starts with: along +z at the plane
        orbit.AIChat = e.chatRoot.transform.Find("Canvas-Chat").gameObject;
        orbit.tips = e.TipsPanel;
        var scaler = canvas.AddComponent<CanvasScaler>();
        scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        scaler.referenceResolution = new Vector2(1920, 1080);
        scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
        Ui.Serialized(canvas.AddComponent<CanvasSafeAreaLetterbox>(), "mainCamera", cam);
        e.rth.gameObject.AddComponent<checkRay>().rth = e.rth;
    }
}
