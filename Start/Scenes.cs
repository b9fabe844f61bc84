// The scenes of the build, in build-index order, each with its set-up (what the scene file would hold).
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class Scenes
{
    public static void Register()
    {
        SceneManager.ClearRegistrations();
        SceneManager.Register(SceneEnum.Pre, Pre);            // 0
        SceneManager.Register(SceneEnum.Login, Login);        // 1
        SceneManager.Register(SceneEnum.EditPlane, EditPlane);    // 2
        SceneManager.Register(SceneEnum.MainPage, MainPage);  // 3
        SceneManager.Register(SceneEnum.MyHanger, MyHanger);
        SceneManager.Register(SceneEnum.MyLocalHanger, MyLocalHanger);
        SceneManager.Register(SceneEnum.PlaneTestMenu, PlaneTestMenu);
        SceneManager.Register(SceneEnum.TestScene, TestScene);
        SceneManager.Register(SceneEnum.StartMenu2D, StartMenu2D);
        SceneManager.Register(SceneEnum.SelectMenu2D, SelectMenu2D);
        // the race maps and score screens: RaceScenes.cs
        foreach (var s in new[] { "XueShan", "Tejidao", "HaiDaoJiDi", "XueShan2D", "Tejidao2D", "HaiDaoJiDi2D" })
            SceneManager.Register(s, RingMap);
        SceneManager.Register("Stunt1", () => StuntMap(("Japan_Air column", 3), ("Japan_Air column_2", 1)));
        SceneManager.Register("Stunt2", () => StuntMap(("Hongkong_Air column", 5), ("Hongkong_Air column_2", 1)));
        SceneManager.Register("Stunt3", () => StuntMap(("Singapore_Air column", 4), ("Singapore_Air column_2", 1)));
        SceneManager.Register("Stunt12D", () => StuntMap(("Japan_Air column", 3), ("Japan_Air column_2", 1)));
        SceneManager.Register("Stunt22D", () => StuntMap(("Hongkong_Air column", 5), ("Hongkong_Air column_2", 1)));
        SceneManager.Register("Stunt32D", () => StuntMap(("Singapore_Air column", 4), ("Singapore_Air column_2", 1)));
        SceneManager.Register("KusaiLake2D", () => StuntMap(("Little Kusai Lake_Air column", 2)));
        SceneManager.Register("ShaMo", DualTaskMap);
        SceneManager.Register("RingScoreDisplay2D", RingScore);
        SceneManager.Register("StuntScoreDisplay2D", StuntScore);
        SceneManager.Register("DualTaskScoreDisplay2D", DualScore);
        SceneManager.Register("RaceLogin", RaceLogin);
    }

    // a scene whose scripts are not set up yet: loading it shows as the active scene
    static void Blank() { }

    /// <summary>The first scene: the managers that live for the whole run.</summary>
    static void Pre()
    {
        new GameObject("AutoLoadLoginScene").AddComponent<AutoLoadLoginScene>();
        var dog = new GameObject("USBdog");
        var canvas = Ui.Canvas(dog.transform, "Canvas");
        Ui.Label(canvas.transform, "Text", "");
        var usb = dog.AddComponent<USBdog>();
        var netGo = new GameObject("NetworkManager");
        var prompt = Ui.Canvas(netGo.transform, "Exitprompt");
        prompt.SetActive(false);
        var promptText = Ui.Label(prompt.transform, "ExitPromptText", "");
        var net = netGo.AddComponent<NetworkManager>();
        Ui.Button(prompt.transform, "PromptSureButton", "确认", net.statePromptSure);
        net.uSUSB = usb;
        net.Exitprompt = prompt;
        net.ExitPromptText = promptText;
        new GameObject("SceneRecorder").AddComponent<SceneRecorder>();
        new GameObject("FunctionCenter").AddComponent<FunctionCenter>();
        new GameObject("PlaneDataManager").AddComponent<PlaneDataManager>();
    }
}
