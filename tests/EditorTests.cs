// The plane editor EditPlane, entered by the main page's EditorPlaneButton after the server edition's USB-serial
// login, behind the licence check (GameRun), against the server stand-in. The handle is dragged with the player's
// click (on an arrow) and drag; where a job clicks a part in the 3D view, the test points the mouse as a hand would.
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
    static readonly string[] TempFiles = { "tempcolor01", "tempcolor02", "tempcolor03", "tempcolor04", "currentAircraft.json", "aircraftGrade.json", "Screenshot.png",
        "AircraftTexture/color01.png", "AircraftTexture/color02.png", "AircraftTexture/color03.png", "AircraftTexture/color04.png" };

    public EditorTests(ServerFixture fixture)
    {
        server = fixture;
        server.Post("/test/reset", "");
        server.Post("/test/accounts", "{\"username\":\"pilot0001\",\"password\":\"secret123\",\"phone\":\"13912345678\",\"snCode\":\"1234\"}");
        Dispose();
    }

    public void Dispose()
    {
        Directory.CreateDirectory(Path.Combine(Assets, "AircraftTexture"));   // shipped with the program
        File.WriteAllText(Path.Combine(Assets, "tempdata.txt"), "");
        foreach (var f in TempFiles) File.Delete(Path.Combine(Assets, f));
    }

    // as the race page's start of a contest sets it
    static void Contest(string mode, int seconds)
    {
        NetworkManager.isContest = true;
        var net = UnityEngine.Object.FindObjectOfType<NetworkManager>();
        net.practiceSettings = new PracticeSettings { mode = mode, time = seconds };
        net.aircraftGrade = new AircraftGrade { account = "pilot0001", mode = mode };
    }

    static GameRun Editor(Action beforeEntry = null)
    {
        var game = new GameRun(ProjectEnum.Server);
        game.Run("type SNCode 1234", "click UsbLoginButton", "wait 1", "wait 1", "click BaseButton");
        beforeEntry?.Invoke();
        // the server edition's menu keeps EditorPlaneButton hidden: its handler runs as the button would
        UnityEngine.Object.FindObjectOfType<MainPageScript>().EditorPlaneButton.onClick.Invoke();
        game.Run("wait 0.5");
        return game;
    }

    static MainEditorScript E => UnityEngine.Object.FindObjectOfType<MainEditorScript>();
    static string Text(string path) => GameObject.Find("Canvas").transform.Find(path).GetComponent<Text>().text;
    static ModuleIndex Index => E.moduleIndex;

    // body, two wings, two horizontal tails, fin and engine, each from the chosen prototype
    static void Assemble(GameRun game, int body = 1, int wings = 2, int tails = 0, int fin = 3, string engine = "Button03")
    {
        game.Run("click ShowPlaneBodyBtn", $"click 机身库/Button0{body + 1}",
            "click ShowLeftWingBtn", $"click 左机翼库/Button0{wings + 1}", "click ShowRightWinBtn", $"click 右机翼库/Button0{wings + 1}",
            "click ShowTail_H_LBtn", $"click 左尾翼库/Button0{tails + 1}", "click ShowTail_H_RBtn", $"click 右尾翼库/Button0{tails + 1}",
            "click ShowTail_VBtn", $"click 垂尾库/Button0{fin + 1}", "click ThrustBtn", "click 发动机库/" + engine);
    }

    // each wing and tail reported touching the fuselage
    static void Connect(GameRun game, params string[] parts)
    {
        foreach (var p in parts.Length > 0 ? parts : new[] { "左机翼", "右机翼", "左尾翼", "右尾翼", "垂直尾翼" }) game.Run($"contact {p} 机身");
    }

    // the hand on the mouse over a part of the 3D view
    static void Point(GameRun game, Transform part, string button)
    {
        Input.mousePosition = Camera.main.WorldToScreenPoint(part.position);
        game.Run("key " + button);
    }

    // the wings dragged with the handle out along X, then forward along Z: their wheels ahead of the fuselage's
    static void Wings(GameRun game, int spread, int forward) => game.Run(
        "click LeftWingBtn", "click MoveBtn", "click RuntimeTransformHandle/X", $"drag 0 {-spread} 0", "click RuntimeTransformHandle/Z", $"drag 0 {forward} 0",
        "click RightWinBtn", "click RuntimeTransformHandle/X", $"drag 0 {spread} 0", "click RuntimeTransformHandle/Z", $"drag 0 {-forward} 0");

    // standard-size parts (the code's own switch), the wings placed so that the plane stands on its gear
    static void Finish(GameRun game)
    {
        NetworkManager.isTest = true;
        Assemble(game);
        Wings(game, 250, 25);
        Connect(game);
        game.Run("click FinishBtn", "wait 0.5");
    }

    static string Scene => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;

    static void Reenter(GameRun game)
    {
        game.Run("click CloseButton", "click SelectBacktoweilan/OKButton", "wait 0.5");
        Assert.Equal("MainPage", Scene);
        UnityEngine.Object.FindObjectOfType<MainPageScript>().EditorPlaneButton.onClick.Invoke();
        game.Run("wait 0.5");
    }

    static Vector3 Round(Vector3 v) => new Vector3(MathF.Round(v.x, 2), MathF.Round(v.y, 2), MathF.Round(v.z, 2));

    static float Volume(Transform t, float density)
    {
        var s = t.GetComponent<MeshFilter>().sharedMesh.bounds.size;
        var low = t.GetChild(1).GetChild(0).GetComponent<MeshFilter>().sharedMesh.bounds.size;
        var l = t.lossyScale;
        return (float)Math.Round(s.x * l.x, 2) * (float)Math.Round(low.y * l.y, 2) * (float)Math.Round(low.z * l.z, 2) * density;
    }

    [Fact]
    public void AssemblesPartsMovesRotatesScalesAndShowsSizeAndWeight()
    {
        using var game = Editor();
        Assert.Contains("> not interactable", game.Run("click ShowLeftWingBtn"));   // no fuselage yet
        Assemble(game);
        Assert.Equal(new[] { 1, 2, 2, 0, 0, 3, 1 }, new[] { Index.BodyIndex, Index.LeftWingIndex, Index.RightWingIndex, Index.TailHLIndex, Index.TailHRIndex, Index.TailVIndex, Index.ThrustObjIndex });
        Assert.True(E.planeProtoTypes[3].Tail_V.gameObject.activeInHierarchy && E.planeProtoTypes[1].ThrustObj.gameObject.activeInHierarchy);
        Assert.Equal("质量     低功率发动机 100.00KG", Text("ParameterPanel/weight"));

        var wing = E.LeftWing;
        var width = wing.lossyScale.x;
        game.Run("click LeftWingBtn", "click MoveBtn", "click RuntimeTransformHandle/X", "drag 0 -50 0");   // the X arrow dragged left
        Assert.True(E.rth.isHandleOvered);
        Assert.Equal(wing, E.rth.target);
        Assert.Equal(new Vector3(-0.89f, 2.1f, 11f), Round(wing.localPosition));
        game.Run("click RotateBtn", "click RuntimeTransformHandle/Y", "drag 0 6 0");   // the Y ring pulled along its tangent
        Assert.Equal(new Vector3(0f, 9.92f, 0f), Round(wing.localEulerAngles));
        game.Run("click ScaleBtn", "click RuntimeTransformHandle/X", "drag 0 -10 0");
        Assert.InRange(wing.lossyScale.x / width, 0.5f, 0.9f);
        game.Run("wait 0.1");
        Assert.Equal("位置     <color=#FF0000>X:</color>-0.89，<color=#00FF00>Y:</color>2.10，<color=#0000FF>Z:</color>11.00", Text("ParameterPanel/pos"));
        Assert.Contains("<color=#00FF00>Y:</color>-9.92", Text("ParameterPanel/rot"));
        Assert.Contains($"宽:</color>{wing.GetComponent<MeshFilter>().sharedMesh.bounds.size.x * wing.lossyScale.x:0.00}", Text("ParameterPanel/sca"));
        Assert.Equal($"质量     左机翼 {Volume(wing, 50f):0.00}KG", Text("ParameterPanel/weight"));
        Point(game, E.PlaneBody, "Mouse0");                           // the fuselage clicked in the view: moved, never turned
        Assert.Equal(E.PlaneBody, E.rth.target);
        Assert.False(E.RotateBtn.interactable);
    }

    [Fact]
    public void UndoRedoTakeBackAndClearAll()
    {
        using var game = Editor();
        game.Run("click RedoButton");                                  // nothing to redo: the stack's floor
        Assemble(game);
        var fin = E.Tail_V;
        game.Run("click UndoButton", "click UndoButton");             // the engine, then the fin
        Assert.False(fin.gameObject.activeSelf);
        Assert.Equal(-1, Index.TailVIndex);
        game.Run("click RedoButton");
        Assert.True(fin.gameObject.activeSelf);
        Assert.Equal(3, Index.TailVIndex);

        game.Run("click RightWinBtn", "click RuntimeTransformHandle/X", "drag 0 250 0");   // off the left wing
        var at = Round(E.RightWing.localPosition);
        game.Run("rclick " + E.RightWing.parent.name + "/" + E.RightWing.name);   // right-click: the take-back button
        Assert.Equal("右机翼", E.take_back_part_name);
        game.Run("click receverButton");
        Assert.False(E.RightWing.gameObject.activeSelf);
        Assert.Equal(-1, Index.RightWingIndex);
        game.Run("click UndoButton");                                 // the part comes back where it was
        Assert.True(E.RightWing.gameObject.activeSelf);
        Assert.Equal(at, Round(E.RightWing.localPosition));

        game.Run("click ClearStepsButton", "click SelectClear/CancelButton");
        Assert.True(E.PlaneBody.gameObject.activeSelf);
        game.Run("click ClearStepsButton", "click SelectClear/OKButton");
        Assert.All(E.planeProtoTypes, p => Assert.False(p.PlaneBody.gameObject.activeSelf || p.LeftWing.gameObject.activeSelf || p.ThrustObj.gameObject.activeSelf));
        Assert.Equal(-1, Index.BodyIndex);
        game.Run("click UndoButton");                                 // the steps went with them
        Assert.False(E.PlaneBody.gameObject.activeSelf);
    }

    [Fact]
    public void FinishListsMissingPartsThenChecksGearMassAndCentreOfGravity()
    {
        using var game = Editor();
        Assemble(game);
        Connect(game, "左机翼", "右机翼", "左尾翼");
        game.Run("click UndoButton", "click FinishBtn");              // no engine, two tails loose
        Assert.Equal("右尾翼未连接，请调整后再试。\n垂直尾翼未连接，请调整后再试。\n发动机未连接，请调整后再试。\n",
            Text("TipsPanel/Scroll View/Viewport/Content/Text"));
        game.Run("click TipsPanel/Button", "click RedoButton");
        Connect(game, "右尾翼", "垂直尾翼");
        game.Run("click FinishBtn", "wait 0.5");
        Assert.Equal("配置起落架", Text("TitleText"));
        var data = PlaneDataManager.Instance._PlaneData;
        float parts = data.BodyWeight + data.LwingWeight + data.RwingWeight + data.LtailWeight + data.RtailWeight + data.VtailWeight;
        Assert.InRange(data.LwingWeight - Volume(E.LeftWing, 50f), -0.011f, 0.011f);
        Assert.InRange(data.totalWeight - (parts + data.PolesWeight + 100f), -0.05f, 0.05f);
        Assert.Equal($"质量     飞机 {data.totalWeight:0.00}KG  起落架 {data.PolesWeight:0.00}KG", Text("ParameterPanel/weight"));
        Assert.True(E.LeftWing.Find("CubeJ").GetComponent<RuntimeHandle.CheckTouchDistance>().pole.gameObject.activeSelf);
        Assert.True(E.TriPlane.activeSelf && E.sphere.activeSelf);
        Assert.True(File.Exists(Path.Combine(Assets, "Screenshot.png")));
        Assert.True(GameObject.Find("Canvas/SelectEdit") != null);
    }

    [Fact]
    public void TheCentreOfGravityFollowsTheWingsAndAPlaneOffItsGearIsRefused()
    {
        using var game = Editor();
        NetworkManager.isTest = true;
        Assemble(game);
        Connect(game);
        Wings(game, 250, 0);                                           // spread, not forward: the three wheels in a line
        game.Run("click FinishBtn", "wait 0.5", "click SelectEdit/OKButton");
        var data = PlaneDataManager.Instance._PlaneData;
        Assert.False(data.isCOGI);
        Assert.False(E.PlaneBody.GetComponent<CapsuleCollider>().enabled);
        var before = data.Gpos;
        game.Run("click HPButton");
        Wings(game, 0, 25);
        game.Run("click FinishBtn", "wait 0.5", "click SelectEdit/OKButton");
        Assert.True(data.isCOGI);
        Assert.True(E.PlaneBody.GetComponent<CapsuleCollider>().enabled);
        Assert.InRange(data.Gpos.z - before.z, 0.2f, 1f);             // the wings ahead took the centre of gravity forward
    }

    [Fact]
    public void FinishesAgainAfterEditingAndShowsTheNewMass()
    {
        using var game = Editor();
        Finish(game);
        var data = PlaneDataManager.Instance._PlaneData;
        float first = data.totalWeight;
        game.Run("click SelectEdit/CancelButton", "click LeftWingBtn", "click ScaleBtn", "click RuntimeTransformHandle/X", "drag 0 30 0");   // a wider left wing
        game.Run("click FinishBtn", "wait 0.5");
        Assert.Equal(3, E.TriPlane.GetComponent<Drawtriangle>().Vertexs.Count);
        Assert.True(data.totalWeight > first);
        Assert.Equal($"质量     飞机 {data.totalWeight:0.00}KG  起落架 {data.PolesWeight:0.00}KG", Text("ParameterPanel/weight"));
    }

    [Fact]
    public void PaintsUndoesRedoesAndKeepsCustomColoursOnTheServer()
    {
        using var game = Editor();
        game.Run("click DrawModelBtn");                               // no fuselage: no paint mode
        Assert.Equal("飞机拼装", Text("TitleText"));
        game.Run("click ShowPlaneBodyBtn", "click 机身库/Button01", "click DrawModelBtn");
        Assert.Equal("飞机涂装", Text("TitleText"));
        var tex = E.TexturesList[0];
        var blank = tex.GetPixel(0, 0);
        game.Run("click red");
        Point(game, E.PlaneBody, "Mouse0");                           // the colour area under the pointer
        game.Run("click blue");
        Point(game, E.PlaneBody, "Mouse0");
        Assert.Equal((Color32)new Color(0, 0.2265503f, 1), (Color32)tex.GetPixel(1, 1));
        Assert.Equal(blank, tex.GetPixel(100, 100));                  // another area keeps its colour
        game.Run("click UndoColorButton");
        Assert.Equal(Color.red, tex.GetPixel(0, 0));
        game.Run("click UndoColorButton", "click UndoColorButton");  // past the first fill: stays at the floor
        Assert.Equal(blank, tex.GetPixel(0, 0));
        game.Run("click RedoColorButton");
        Assert.Equal(Color.red, tex.GetPixel(0, 0));

        var mine = new Color(0.2f, 0.4f, 0.6f);
        game.Run("click custom00");                                   // an empty slot opens the picker
        game.Run("slide r 0.2", "slide g 0.4", "slide b 0.6", "click OKBtn");   // the picker's red, green and blue
        Point(game, E.PlaneBody, "Mouse0");
        Assert.Equal((Color32)mine, (Color32)tex.GetPixel(0, 0));
        game.Run("click NormalModelBtn", "wait 0.5");
        Assert.Equal("飞机拼装", Text("TitleText"));
        Assert.Contains("\"customInfo\":\"[{\\\"r\\\":0.2,", server.Console + game.Output);

        Reenter(game);                                                // read back on the next entry
        Assert.Equal(new[] { mine }, E.CustomColorList);
    }

    [Fact]
    public void AutosavesWorkInProgressAndOffersItOnTheNextEntry()
    {
        string temp = Path.Combine(Assets, "tempdata.txt");
        using var game = Editor();
        Assert.Null(GameObject.Find("Canvas/SelectRestorePart"));     // nothing saved: nothing offered
        game.Run("click ShowPlaneBodyBtn", "click 机身库/Button03", "click ShowLeftWingBtn", "click 左机翼库/Button02", "click LeftWingBtn",
            "click RuntimeTransformHandle/X", "drag 0 -50 0");
        var at = Round(E.LeftWing.localPosition);
        Assert.Equal("", File.ReadAllText(temp));
        game.Run("wait 6");                                           // the first autosave after 5 s
        var saved = Newtonsoft.Json.JsonConvert.DeserializeObject<PlaneData>(File.ReadAllText(temp));
        Assert.Equal((2, 1), (saved.moduleIndex.BodyIndex, saved.moduleIndex.LeftWingIndex));
        game.Run("click DrawModelBtn", "click red");
        Point(game, E.PlaneBody, "Mouse0");
        game.Run("click NormalModelBtn");                             // leaving paint mode saves the colours too
        Assert.True(File.Exists(Path.Combine(Assets, "tempcolor03")));

        Reenter(game);
        Assert.Equal(-1, Index.BodyIndex);
        game.Run("click SelectRestorePart/OKButton");
        Assert.Equal((2, 1, -1), (Index.BodyIndex, Index.LeftWingIndex, Index.RightWingIndex));
        Assert.True(E.LeftWing.gameObject.activeSelf);
        Assert.Equal(at, Round(E.LeftWing.localPosition));
        Assert.Equal(Color.red, E.TexturesList[2].GetPixel(0, 0));

        Reenter(game);
        game.Run("click SelectRestorePart/CancelButton");             // declined: the saved work is dropped
        Assert.Equal(-1, Index.BodyIndex);
        Assert.Equal("", File.ReadAllText(temp));
        Assert.False(File.Exists(Path.Combine(Assets, "tempcolor03")));
    }

    [Fact]
    public void TestFlyAsksThePowerAndHandsThePlaneOver()
    {
        using var game = Editor();
        Finish(game);
        game.Run("click SelectEdit/OKButton");
        Assert.True(E.SelectPowerPanel.activeSelf);
        Assert.True(PlaneDataManager.Instance._PlaneData.isCOGI);     // centre of mass inside the gear's triangle
        game.Run("click HPButton");                                   // not this power: back to the editor
        Assert.False(E.SelectPowerPanel.activeSelf);
        Assert.True(GameObject.Find("Canvas/Editor") != null);
        Assert.False(E.LeftWing.Find("CubeJ").GetComponent<RuntimeHandle.CheckTouchDistance>().pole.gameObject.activeSelf);

        Reenter(game);
        Finish(game);
        var paint = E.TexturesList[1];
        paint.SetPixel(5, 5, Color.green);
        game.Run("click RemindToggle", "click SelectEdit/OKButton", "wait 0.2");   // no more asking: low power at once
        Assert.Equal("PlaneTestMenu", Scene);
        var data = PlaneDataManager.Instance._PlaneData;
        Assert.Equal(3000f, data.thrust);
        Assert.Equal((1, 2, 3), (data.moduleIndex.BodyIndex, data.moduleIndex.LeftWingIndex, data.moduleIndex.TailVIndex));
        Assert.Equal(Color.green, PlaneDataManager.Instance.planeTexture02.GetPixel(5, 5));
        Assert.Equal("", PlaneDataManager.Instance.currentPlaneName);
    }

    // E6 through the wind-tunnel menu into the test flight and back (T5): the flight assembles the built plane's parts
    // with its power and paint, and its way back re-edits that plane
    [Fact]
    public void TheTestFlightFliesTheBuiltPlaneAndItsWayBackReEditsIt()
    {
        using var game = Editor();
        Finish(game);
        E.TexturesList[1].SetPixel(5, 5, Color.green);
        game.Run("click SelectEdit/OKButton", "click LPButton", "wait 0.2", "click StartGameButton", "wait 1.2");
        var flight = UnityEngine.Object.FindObjectOfType<InitPlaneOld>();
        var types = flight.planeProtoTypes;
        Assert.True(types[1].PlaneBody.gameObject.activeSelf && types[2].LeftWing.gameObject.activeSelf && types[0].Tail_H_R.gameObject.activeSelf && types[3].Tail_V.gameObject.activeSelf);
        Assert.False(types[0].PlaneBody.gameObject.activeSelf || types[0].LeftWing.gameObject.activeSelf);
        Assert.Equal("低功率发动机", flight.PowerText.text);
        Assert.Equal(Color.green, flight.TexturesList[1].GetPixel(5, 5));
        game.Run("click StartButton", "wait 2", "click AiButton");
        Assert.True(float.Parse(flight.distanceText.text) > 0f);
        Assert.NotNull(GameObject.Find("chatRoot/Canvas-Chat/SmallChatPanel"));   // the assistant opens over the flight

        game.Run("click CloseButton", "click Canvas/confirmExitPanel/BackToEditor", "wait 0.5");
        Assert.Equal("EditPlane", Scene);
        Assert.Equal((1, 2, 0, 3), (Index.BodyIndex, Index.LeftWingIndex, Index.TailHRIndex, Index.TailVIndex));
        Assert.Equal(Color.green, E.TexturesList[1].GetPixel(5, 5));
    }

    [Fact]
    public void DriveWritesThePlaneForTheTwoDFlight()
    {
        using var game = Editor();
        Finish(game);
        game.Run("click SelectEdit/DriveButton", "wait 0.2");
        Assert.Equal("SelectMenu2D", Scene);
        Assert.True(StaticHolder.isEditorToFly);
        var plane = Newtonsoft.Json.JsonConvert.DeserializeObject<PlaneData>(File.ReadAllText(Path.Combine(Assets, "currentAircraft.json")));
        Assert.Equal((1, 0), (plane.moduleIndex.BodyIndex, plane.moduleIndex.TailHLIndex));
        Assert.True(plane.totalWeight > 0f);
        Assert.Equal(4, Directory.GetFiles(Path.Combine(Assets, "AircraftTexture"), "color0*.png").Length);
    }

    [Fact]
    public void ContestBuildIsTimedWithRandomPartsAndSavesTheGradeAtTimeUp()
    {
        using var game = Editor(() => Contest("困难", 3));
        Assert.True(E.ContestTimerPanel.activeSelf);
        Assert.Equal("00:03", E.ContestTimerText.text);
        Assert.Null(GameObject.Find("Canvas/SelectEdit/DriveButton"));
        game.Run("click ShowPlaneBodyBtn", "click ShowLeftWingBtn", "click ShowRightWinBtn");   // no library: the parts are drawn
        Assert.InRange(Index.BodyIndex, 0, 3);
        Assert.True(E.PlaneBody.gameObject.activeSelf && E.LeftWing.gameObject.activeSelf && E.RightWing.gameObject.activeSelf);
        Assert.NotEqual(Index.LeftWingIndex, Index.RightWingIndex);
        game.Run("click PlaneBodyBtn");
        Assert.False(E.ScaleBtn.interactable);                         // the hard mode's fuselage keeps its size
        var scale = E.PlaneBody.localScale;
        game.Run("click ShowPlaneBodyBtn", "click ShowPlaneBodyBtn");   // taken away and drawn again: the same part and size
        Assert.Equal(scale, E.PlaneBody.localScale);

        game.Run("wait 3");
        Assert.True(E.ContestTimeUpPanel.activeSelf);
        game.Run("click ContestTimeUpConfirmBtn", "wait 0.2");
        Assert.Equal("MainPage", Scene);
        Assert.Contains("\"mode\":\"困难\"", File.ReadAllText(Path.Combine(Assets, "aircraftGrade.json")));
    }

    [Fact]
    public void ContestTestFlightGoesStraightToTheTestSceneWithTheColoursWritten()
    {
        using var game = Editor(() => Contest("普通", 60));
        Assert.False(GameObject.Find("Canvas/Editor").transform.Find("机身库/Button01").gameObject.activeSelf);
        Assemble(game, engine: "Button04");                           // the fuselage is drawn, not picked from its library
        Assert.True(E.PlaneBody.gameObject.activeSelf);
        Connect(game);
        game.Run("click FinishBtn", "wait 0.5", "click SelectEdit/OKButton", "wait 0.2");   // no power choice in a contest
        Assert.Equal("PlaneTestScene 3", Scene);
        Assert.True(File.Exists(Path.Combine(Assets, "AircraftTexture/color01.png")));
        Assert.Equal(3, PlaneDataManager.Instance._PlaneData.thrustType);
    }

    // what the test flight's and the hangars' way back into the editor does
    static void BackToEditor(GameRun game, bool fromLocalHangar = false)
    {
        PlaneDataManager.Instance.isFromnNewHanger = fromLocalHangar;
        PlaneDataManager.Instance.isBackToEditor = true;
        SceneLoader.Instance.LoadScene(SceneEnum.EditPlane, 1);
        game.Run("wait 0.5");
    }

    [Fact]
    public void ReEditsAPlaneBackFromTheTestOrAHangarAndLeaves()
    {
        using var game = Editor();
        Finish(game);
        E.TexturesList[2].SetPixel(7, 7, Color.yellow);
        game.Run("click RemindToggle", "click SelectEdit/OKButton", "wait 0.2");
        Assert.Equal("PlaneTestMenu", Scene);

        BackToEditor(game);
        Assert.Equal("EditPlane", Scene);
        Assert.Null(GameObject.Find("Canvas/SelectRestorePart"));     // no restore offer on the way back
        Assert.Equal((1, 2, 0, 3), (Index.BodyIndex, Index.LeftWingIndex, Index.TailHRIndex, Index.TailVIndex));
        Assert.True(E.planeProtoTypes[2].RightWing.gameObject.activeSelf && E.ThrustObj.gameObject.activeSelf);
        Assert.Equal(new Vector3(0f, 0.1f, 0f), E.Tail_V.localPosition);
        Assert.Equal(Color.yellow, E.TexturesList[2].GetPixel(7, 7));
        game.Run("click CloseButton", "click SelectBacktoweilan/CancelButton");
        Assert.Equal("EditPlane", Scene);
        Assert.True(GameObject.Find("Canvas/returnBt") == null && GameObject.Find("Canvas/CloseButton") != null);

        BackToEditor(game, fromLocalHangar: true);
        Assert.True(GameObject.Find("Canvas/returnBt") != null && GameObject.Find("Canvas/CloseButton") == null);
        game.Run("click DrawModelBtn", "click NormalModelBtn");       // painting keeps the way back to that hangar
        Assert.True(GameObject.Find("Canvas/returnBt") != null && GameObject.Find("Canvas/CloseButton") == null);
        game.Run("click returnBt", "wait 0.2");
        Assert.Equal("MyLocalHanger", Scene);
        Assert.False(PlaneDataManager.Instance.isFromEditor);
    }

    [Fact]
    public void UndoKeepsTheLastTenStepsAndANewStepDropsTheRedoTail()
    {
        using var game = Editor();
        game.Run("click ShowPlaneBodyBtn", "click 机身库/Button01");
        for (int i = 0; i < 11; i++) game.Run("click ShowLeftWingBtn", $"click 左机翼库/Button0{i % 4 + 1}");   // shown, then switched 10 times
        Assert.Equal(2, Index.LeftWingIndex);
        for (int i = 0; i < 12; i++) game.Run("click UndoButton");
        Assert.Equal(0, Index.LeftWingIndex);                          // the oldest steps were let go: the first wing stays
        Assert.True(E.PlaneBody.gameObject.activeSelf && E.planeProtoTypes[0].LeftWing.gameObject.activeSelf);
        game.Run("click RedoButton");
        Assert.Equal(1, Index.LeftWingIndex);
        game.Run("click ShowLeftWingBtn", "click 左机翼库/Button04", "click RedoButton");
        Assert.Equal(3, Index.LeftWingIndex);
        Assert.False(E.planeProtoTypes[2].LeftWing.gameObject.activeSelf);
    }

    // the personal edition's editor login, for a user with no custom colours: in the seconds before the refusal
    [Fact]
    public void APersonalUserWithNoCustomColoursPaints()
    {
        var text = GameProcess.Run("type Account pilot0001\ntype Password secret123\nclick EditorLoginButton\nwait 1.6\nclick EditorPlaneButton\nwait 0.3\n" +
            "click ShowPlaneBodyBtn\nclick 机身库/Button01\nclick DrawModelBtn\nshow\n", "--edition PersonalFTD");
        Assert.Contains("\"data\":{\"customInfo\":\"\"", text);
        Assert.Contains("Canvas/TitleText | Text \"飞机涂装\"", text);
    }

    // the default edition, after the editor login that calls the dongle check itself: in the seconds before the refusal
    [Fact]
    public void DefaultEditionUploadsThePaintTextures()
    {
        try
        {
            GameProcess.Run("type Account pilot0001\ntype Password secret123\nclick EditorLoginButton\nwait 1\nwait 0.6\nclick EditorPlaneButton\nwait 0.3\n" +
                "click ShowPlaneBodyBtn\nclick 机身库/Button01\nclick DrawModelBtn\nclick NormalModelBtn\nwait 0.3\n");
            Assert.Contains("POST /dev-api/customInfo/getOrUpdateCustomInfo -> 200", server.Console);
            Assert.Contains("POST /dev-api/professional/service/upload/chartlet -> 200", server.Console);
        }
        finally
        {
            File.WriteAllText(Path.Combine(GameProcess.StreamingAssets, "tempdata.txt"), "");
            foreach (var f in TempFiles) File.Delete(Path.Combine(GameProcess.StreamingAssets, f));
        }
    }
}
