// Set-up of the race edition's start RaceLogin: the race session's services (event bus, AppMain, the race server's
// API with its scene loader, the event-driven scene loader and its loading overlay), kept across scenes since the
// login token and the result upload serve the race scenes; and the login form (name, group list, login, refresh).
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>The race server: the host of Address.API_URL_UploadResult (reached through SERVER_URL).</summary>
    const string RaceServerURL = "https://competition.flightsim.example/dev-api";

    static void RaceLogin()
    {
        var services = new GameObject("AppMain");
        Object.DontDestroyOnLoad(services);
        services.AddComponent<EventManager>();
        services.AddComponent<AppMain>();
        services.AddComponent<RaceVersionAPIManager>().ServerURL = RaceServerURL;
        var loadScene = services.AddComponent<LoadSceneManage>();
        services.AddComponent<SceneLoadService>();
        var fps = new GameObject("FPSDisplay");                        // the race product's frame-rate overlay, kept across scenes
        fps.transform.SetParent(services.transform);                    // with the services, so held once
        fps.AddComponent<FPSDisplay>();
        var overlay = Ui.Canvas(services.transform, "LoadingCanvas", 0f);
        var overlayUi = overlay.AddComponent<LoadingUIController>();
        Ui.Serialized(overlayUi, "loadingCanvas", overlay.GetComponent<CanvasGroup>());
        Ui.Serialized(overlayUi, "progressSlider", Ui.Panel(overlay.transform, "ProgressSlider").AddComponent<Slider>());
        Ui.Serialized(overlayUi, "progressText", Ui.Label(overlay.transform, "ProgressText", ""));
        Ui.Serialized(overlayUi, "sceneNameText", Ui.Label(overlay.transform, "SceneNameText", ""));

        var canvas = Ui.Canvas(null, "Canvas");
        var form = Ui.Panel(canvas.transform, "RaceLoginPanel");
        var login = form.AddComponent<RaceLoginUI>();
        login.userNameInput = Ui.Field(form.transform, "UserName");
        login.groupDropdown = Ui.Panel(form.transform, "GroupDropdown").AddComponent<Dropdown>();
        login.loginButton = Ui.Button(form.transform, "LoginButton", "登录", login.Login);
        login.tipText = Ui.Label(form.transform, "TipText", "");
        Ui.Button(form.transform, "RaceLogin", "刷新").gameObject.AddComponent<LoadSceneButton>();

        // LoadSceneManage's loading picture: its first four children are shown while the next scene loads
        var loadingImage = Ui.Panel(canvas.transform, "LoadingImage");
        Ui.Panel(loadingImage.transform, "Background", false).AddComponent<Image>();
        var slider = Ui.Panel(loadingImage.transform, "LoadingSlider", false).AddComponent<Slider>();
        var text = Ui.Label(loadingImage.transform, "LoadingText", "");
        text.gameObject.SetActive(false);
        Ui.Label(loadingImage.transform, "LoadingTip", "加载中").gameObject.SetActive(false);
        loadScene.loadingImage = loadingImage;
        loadScene.loadingSlider = slider;
        loadScene.loadingText = text;
    }

    /// <summary>Fills a private [SerializeField] field, as the scene file does.</summary>
}
