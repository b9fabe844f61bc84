/*
 * Drives the main menu scene. Start reads session-wide static flags from StaticHolder and
 * NetworkManager to choose which canvas is shown first and which buttons are visible or enabled.
 * It then adds every button listener, mostly scene loads through SceneLoader. Depending on
 * netManager.version, it also empties PlaneDataManager's hangar lists and starts user-info and
 * hangar requests. Update then keeps the shown user name and the hangar buttons' interactable
 * state in step with NetworkManager and StaticHolder.isDownLoadedPlane every frame. The remaining
 * public methods serve UI events and FunctionCenter: version selection, quality toggles, help
 * links, settings and quitting.
 */
using SimpleFileBrowser;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static MainPageScript;

public class MainPageScript : MonoBehaviour
{
    /// <summary>
    /// Overwritten in Start by FindObjectOfType, so any Inspector value is replaced and a
    /// NetworkManager must exist in the scene.
    /// </summary>
    public NetworkManager netManager;
    public Button EditorPlaneButton;
    public Button MyHangerButton;
    public Text MyHangerText;
    public Button LocalHangerButton;
    public Button RaceButton;
    public GameObject mainPageCanvas;
    /// <summary>
    /// Hidden by zeroing alpha and turning off interaction and raycasts, not by deactivating its
    /// GameObject.
    /// </summary>
    public CanvasGroup baseAndProCanvas;
    public GameObject raceCanvas;
    public GameObject newRaceContestCanvas;
    public GameObject loadingPanel;
    public GameObject helpPanel;
    public GameObject helpPPanel;
    public GameObject UserUIPanel;
    public Button ExitButton;
    public Button HelpButton;
    public Button HelpPButton;
    public Button UsernameButton;
    public Button BackButton;
    public Text UserNameText;
    public Text UserNameText1;
    /// <summary>
    /// Entries 0, 1 and 2 map to NetworkManager.quality values 0, 1 and 2; with fewer than three
    /// entries, neither Start nor ChangeToggle touches quality.
    /// </summary>
    public List<Toggle> toggleList = new List<Toggle>();
    /// <summary>
    /// GetSetting always ends with settingFilePath set to totalSetting.json under StreamingAssets,
    /// whatever AutoLoadEditor and AutoLoadHanger hold.
    /// </summary>
    public bool AutoLoadEditor;
    public string settingFilePath;
    public bool AutoLoadHanger;
    /// <summary>
    /// Serializable so JsonUtility can map it; fields without initializers start at 0.
    /// </summary>
    [System.Serializable]
    public class FlightInput
    {

        public int weather;
        public int wind;
        public int windDirection;
        public int isPlayback;
        public string audioEffect = "1";
        public string music = "1";
        public int imageQuality = 2;
        public int time = 1;
        public string playBackPath = "";
    }

    /// <summary>
    /// Wraps the list because JsonUtility cannot use a bare list as the top-level JSON value.
    /// </summary>
    [System.Serializable]
    public class FlightInputWrap
    {
        public List<FlightInput> SceneLists = new List<FlightInput>();
    }
    public Button AiButton;
    public GameObject chatRoot;
    /// <summary>
    /// Set to false when HelpButton opens the help panel, and otherwise only through SetDirectOpen.
    /// </summary>
    public bool isDirectOpen;
    public Dropdown dropdown;
    /// <summary>
    /// isStart and timer delay Update's user-name writes until 0.5 s after the scene starts.
    /// </summary>
    bool isStart;
    float timer;
    public Text VersionText;
    public Text VersionText1;
    public RaceManage raceManage;
    public MainPageAdd mainPageAdd;

    public List<LocalPlaneDataMD5> planeDataMD5List = new List<LocalPlaneDataMD5>();

    public Image JSMN_Title; // 组件引用
    public Sprite JSMN_Title_Sprite; // 备用资源
    public GameObject tips;
    /// <summary>
    /// Index 0 is used when netManager.version is 0 and index 1 for every other version, so both
    /// lists need at least two entries.
    /// </summary>
    public List<GameObject> urlTipsList = new List<GameObject>();
    public List<Text> urlTextList = new List<Text>();
    public Text titleText;
    /// <summary>
    /// Swaps the title sprite only when not pro; SetNativeSize resizes the Image's RectTransform to
    /// the new sprite's pixel size, and nothing here restores the old sprite.
    /// </summary>
    public void ChangeJSMNTitle()
    {
        
            if (!StaticHolder.isPro)
            {
                JSMN_Title.sprite = JSMN_Title_Sprite;
                JSMN_Title.SetNativeSize();
            }
        
    }

    /// <summary>
    /// The result is the loading-image index passed to SceneLoader.LoadScene; for example, the
    /// local hangar passes 5 and gets 2, the same image as scene 3, while any unlisted index gets
    /// 0.
    /// </summary>
    private int GetImageIndexBySceneIndex(int sceneIndex)
    {
        // 根据场景索引获取对应的图片索引
        switch (sceneIndex)
        {
            case 0: // 登录场景
            case 1: // 主场景
                return 0; // 第一张图片
            case 2: // 编辑器场景
                return 1; // 第二张图片  
            case 3: // 机库场景
            case 5: // 本地机库场景
                return 2; // 第三张图片
            case 4: // 测试场景
                return 3; // 第四张图片
            default:
                return 0; // 默认使用第一张图片
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        // Time.timeScale is static and survives scene loads, so it is reset here in case an
        // earlier scene changed it.
        Time.timeScale = 1;
        netManager = FindObjectOfType<NetworkManager>();
        // Lets FunctionCenter call InitBaseAndProPage later, once the selection page is shown.
        FunctionCenter.Instance.OnInitBaseAndProPage = InitBaseAndProPage;
        StaticHolder.isClearRaceInformation = true;
        netManager.tip = tips;
        if (StaticHolder.projectEnum != ProjectEnum.Base)
        {
            titleText.text = "基础版";
        }
        // The local hangar button stays visible only when isLocalHangar is set and isServer is
        // not.
        if(NetworkManager.isLocalHangar||NetworkManager.isServer)
        {
            if(NetworkManager.isServer)
            {
                LocalHangerButton.gameObject.SetActive(false);
            }
            // Requests the local hangar list only when no plane is downloaded yet, the session is
            // not pro and the project is none of Base, Exhibition or Isseu; the Del object with
            // del "2" is sent as JSON.
            if(!StaticHolder.isDownLoadedPlane&&!StaticHolder.isPro && StaticHolder.projectEnum != ProjectEnum.Base && StaticHolder.projectEnum != ProjectEnum.Exhibition&& StaticHolder.projectEnum != ProjectEnum.Isseu)
            {
                Del del = new Del();
                del.del = "2";
                print("del:" + JsonUtility.ToJson(del));
                StartCoroutine(netManager.Get(Adress.GetLocalHangarlist, JsonUtility.ToJson(del), MeetingEnum.Get));
            }
        }else
        {
            LocalHangerButton.gameObject.SetActive(false);
        }
        if (StaticHolder.projectEnum == ProjectEnum.Teaching || StaticHolder.projectEnum == ProjectEnum.Base)
        {
            RaceButton.gameObject.SetActive(false);
        }
        print("StaticHolder.isBuilding:" + StaticHolder.isBuilding);
        // The branches are checked in this order, so isDriving wins over isBuilding and
        // IsInSimulation; the driving return skips the chooser, forces base mode with versionState
        // 0 and clears isDriving so the next load takes another branch.
        if (StaticHolder.isDriving)
        {
            baseAndProCanvas.alpha = 0;
            baseAndProCanvas.interactable = false;
            baseAndProCanvas.blocksRaycasts = false;
            mainPageCanvas.SetActive(true);
            StaticHolder.isPro = false;
            StaticHolder.versionState = 0;
            StaticHolder.isDriving = false;
        }
        else if (StaticHolder.isBuilding)
        {
            mainPageAdd.ToggleContent(false);
        }
        else if(StaticHolder.IsInSimulation)
        {
          
            mainPageAdd.ToggleContent(true);
            raceCanvas.SetActive(true);
            mainPageCanvas.SetActive(false);
        }
        else if(StaticHolder.projectEnum == ProjectEnum.Exhibition||StaticHolder.projectEnum == ProjectEnum.Isseu)
        {
            raceCanvas.SetActive(true);
        }
        else
        {
            mainPageAdd.ToggleContent(true);
        }

        // Each click looks up the chat objects by literal child names; renaming any of them in the
        // hierarchy makes Find return null and the click throw.
        AiButton.onClick.AddListener(() =>
        {

             chatRoot.transform.Find("Canvas-Chat").gameObject.SetActive(true);
                chatRoot.transform.Find("LogicAdd").GetComponent<DialogueSmallChatPanelController>().Init();
            chatRoot.transform.Find("LogicAdd").GetComponent<DialogueUIController>().Init();
            chatRoot.transform.Find("Canvas-Chat").Find("SmallChatPanel").Find("Root").Find("Toggle").GetComponent<Toggle>().isOn = true;
        });

        // NetworkManager.quality is used directly as the list index to restore the saved choice.
        if (toggleList.Count >= 3)
            toggleList[NetworkManager.quality].isOn = true;
        // Reads the stored volume and writes the settings back through raceManage, so raceManage
        // must be assigned before Start runs.
        GetSetting();

        // One-shot flag: cleared here, so only the first main-page load after it is set opens the
        // race canvas.
        if (NetworkManager.isContest)
        {
            NetworkManager.isContest = false;
            mainPageCanvas.SetActive(false);
            raceCanvas.SetActive(true);
        }
        if(StaticHolder.projectEnum == ProjectEnum.Teaching)
        {
            MyHangerText.text= "教学机库";
        }
        // Versions 0 and 3 enable racing: 0 opens newRaceContestCanvas and fills VersionText, 3
        // opens raceCanvas and fills VersionText1; any other version disables the race button and
        // hides both version labels.
        if (netManager.version == 0||netManager.version == 3)
        {
            if(netManager.version==0)
            {
                print("软件版本:" + NetworkManager.versionName);
                VersionText.text = "软件版本:" + NetworkManager.versionName;
                RaceButton.onClick.AddListener(() => {

                    newRaceContestCanvas.SetActive(true);
                    mainPageCanvas.SetActive(false);
                });
            }
            else
            {
                RaceButton.onClick.AddListener(() => {
                    raceCanvas.SetActive(true);
                    mainPageCanvas.SetActive(false);
                });
                VersionText1.text = "软件版本:" + NetworkManager.versionName;
                RaceButton.interactable = true;
            }
            

        }
        else
        {
            RaceButton.interactable = false;
            VersionText.gameObject.SetActive(false);
            VersionText1.gameObject.SetActive(false);
        }
        // Runs after the version block, so manage mode disables racing even for versions 0 and 3.
        if(NetworkManager.isManageMode)
        {
            AiButton.gameObject.SetActive(false);
            RaceButton.interactable = false;
        }
        WWWForm form = new WWWForm();
        form.AddField("token", NetworkManager.token);
        // The listener is only added here, so in other modes the local hangar button has no click
        // handler even if it is shown.
        if (NetworkManager.isLocalHangar)
        {
            LocalHangerButton.onClick.AddListener(() => {
               
                SceneLoader.Instance.LoadScene(SceneEnum.MyLocalHanger, this.GetImageIndexBySceneIndex(5));
                PlaneDataManager.Instance.isFromnNewHanger = true;

            });
        }
        // For version 0, the editor, hangar, back and name controls are revealed only inside the
        // GetUserInfo callback, after the request completes.
        if(netManager.version==0)
        {
            HelpPButton.gameObject.SetActive(false);
            HelpButton.gameObject.SetActive(true);
            StartCoroutine(netManager.GetUserInfo(Adress.EEditorProfessional_getInfo, () => {
                EditorPlaneButton.gameObject.SetActive(true);
                MyHangerButton.gameObject.SetActive(true);
                BackButton.gameObject.SetActive(true);
                UserNameText.gameObject.SetActive(true);
                if (netManager.version == 0)
                {
                    UsernameButton.interactable = true;
                }
                else
                {
                    UsernameButton.interactable = false;
                }
                PlaneDataManager.Instance.isFromnNewHanger = false;
                PlaneDataManager.Instance.isFromHanger = false;
                PlaneDataManager.Instance.isBackToEditor = false;
                PlaneDataManager.Instance.isFromEditor = false;
                // Replaces the hangar lists with new empty ones before the hangar request starts,
                // discarding data left from an earlier scene.
                PlaneDataManager.Instance.HangerDatas = new List<HangerData>();
                PlaneDataManager.Instance.planeNames = new List<string>();
                PlaneDataManager.Instance.tempHangerDatas = new List<HangerData>();
                PlaneDataManager.Instance.tempPlaneNames = new List<string>();
                // Competition projects skip the hangar request entirely.
                if (StaticHolder.projectEnum != ProjectEnum.Competition)
                {
                   
                    StartCoroutine(netManager.GetHangarByUUID(Adress.EEditorProfessional_getHangarByUUID, () =>
                    {

                    }));
                }

            }));
        }
        else if(netManager.version == 1||netManager.version == 2)
        {
            EditorPlaneButton.interactable = false;
            MyHangerButton.interactable = false;
            WWWForm from = new WWWForm();
            StartCoroutine(netManager.Get(Adress.getUserInfo, from, MeetingEnum.Get));
            print("netManager.version !=0");
            StartCoroutine(netManager.GetUserInfo(Adress.EditorPersonal_getInfo, () => {
                print("EditorPersonal_getInfo");
                EditorPlaneButton.gameObject.SetActive(true);
                MyHangerButton.gameObject.SetActive(true);
                BackButton.gameObject.SetActive(true);
                UserNameText.gameObject.SetActive(true);
                    UsernameButton.interactable = false;
                    PlaneDataManager.Instance.isFromHanger = false;
                    PlaneDataManager.Instance.isBackToEditor = false;
                    PlaneDataManager.Instance.isFromEditor = false;
                    PlaneDataManager.Instance.tempHangerDatas = new List<HangerData>();
                    PlaneDataManager.Instance.tempPlaneNames = new List<string>();
                    PlaneDataManager.Instance.HangerDatas = new List<HangerData>();
                    PlaneDataManager.Instance.planeNames = new List<string>();
                    StartCoroutine(netManager.GetHangarByUUID(Adress.EditorPersonal_getHangarByUUID, () => {
                       
                    }));
                
            }));
        }else if(netManager.version==3)
        {
            
                // Version 3 only resets the hangar state and starts no requests, so its buttons
                // keep their scene defaults.
                PlaneDataManager.Instance.isFromnNewHanger = false;
                PlaneDataManager.Instance.isFromHanger = false;
                PlaneDataManager.Instance.isBackToEditor = false;
                PlaneDataManager.Instance.isFromEditor = false;
                PlaneDataManager.Instance.HangerDatas = new List<HangerData>();
                PlaneDataManager.Instance.planeNames = new List<string>();
                PlaneDataManager.Instance.tempHangerDatas = new List<HangerData>();
                PlaneDataManager.Instance.tempPlaneNames = new List<string>();
        }
        HelpPButton.onClick.AddListener(() =>
        { 
            helpPPanel.gameObject.SetActive(true);
        });
        // The slider shows the current PlaneDataManager volume; the close button below copies the
        // slider value back and persists it with raceManage.SaveTotalSetting.
        HelpButton.onClick.AddListener(() =>
        {
            helpPanel.transform.parent.gameObject.SetActive(true);
            helpPanel.GetComponentInChildren<Slider>().value = PlaneDataManager.Instance.volume;
            isDirectOpen = false;
        });

        helpPanel.transform.Find("close").GetComponent<Button>().onClick.AddListener(() =>
        {
            PlaneDataManager.Instance.volume = helpPanel.GetComponentInChildren<Slider>().value;
            helpPanel.transform.parent.gameObject.SetActive(false);
            raceManage.SaveTotalSetting();
        });
        helpPanel.transform.Find("ButtonSoc").GetComponent<Button>().onClick.AddListener(() =>
        {
          
                helpPanel.transform.Find("ScoHelp").gameObject.SetActive(true);
        });
        helpPanel.transform.Find("ButtonTut").GetComponent<Button>().onClick.AddListener(() =>
        {
            OpenUrlTip();
        });
        loadingPanel.SetActive(false);
        // When DeparmentManage.isServer is set, the editor button opens TestScene instead of
        // EditPlane.
        EditorPlaneButton.onClick.AddListener(() => {

            if (DeparmentManage.isServer)
            {
                SceneLoader.Instance.LoadScene(SceneEnum.TestScene, this.GetImageIndexBySceneIndex(4));
            }
            else
            {
                SceneLoader.Instance.LoadScene(SceneEnum.EditPlane, this.GetImageIndexBySceneIndex(2));
            }
        });

        
        MyHangerButton.onClick.AddListener(() =>
        {
            // Teaching projects send the hangar button to the local hangar scene by string name
            // and mark the new-hangar path.
            if (StaticHolder.projectEnum == ProjectEnum.Teaching)
            {
                PlaneDataManager.Instance.isFromnNewHanger = true;
                SceneLoader.Instance.LoadScene("MyLocalHanger", this.GetImageIndexBySceneIndex(5));
            }
            else
            {
                SceneLoader.Instance.LoadScene("MyHanger", this.GetImageIndexBySceneIndex(3));
            }
        });
        BackButton.onClick.AddListener(() =>
        {
            if (DeparmentManage.isServer)
            {
                SceneLoader.Instance.LoadScene(SceneEnum.EditPlane, this.GetImageIndexBySceneIndex(2));
            }
            else
            {
                // Before returning to Login, the check state is cleared and versionState is set to
                // -1, which is outside the 0 and 1 values the selection page assigns.
                StaticHolder.isOpenCheckState = false;
                StaticHolder.versionState = -1;
                SceneLoader.Instance.LoadScene(SceneEnum.Login, this.GetImageIndexBySceneIndex(0));
            }

        });

        // Every branch falls through to the delayed Exit, so the application quits even after the
        // server branch starts reloading MainPage.
        ExitButton.onClick.AddListener(() =>
        {
            if (DeparmentManage.isServer)
            {
                SceneLoader.Instance.LoadScene(SceneEnum.MainPage, this.GetImageIndexBySceneIndex(1));
                DeparmentManage.isReset = true;
            }
            else if (NetworkManager.isDepartmentMode)
            {
                string gameAddress = UnityEngine.Application.dataPath;
                print(Directory.GetParent(UnityEngine.Application.dataPath));

                // Walks four parents up from the data folder; for example, X/A/B/C/Game_Data
                // becomes X. The department branch only prints the result.
                for (int i = 0; i < 4; i++)
                {

                    gameAddress = Directory.GetParent(gameAddress).FullName;
                }
                print(gameAddress);
            }
            else if (NetworkManager.isPersonal)
            {
                string gameAddress = UnityEngine.Application.dataPath;
                print(Directory.GetParent(UnityEngine.Application.dataPath));

                for (int i = 0; i < 4; i++)
                {

                    gameAddress = Directory.GetParent(gameAddress).FullName;
                }
                print(gameAddress);
                // Starts an executable in that folder; any exception from Process.Start is
                // swallowed, and quitting still follows.
                try
                {
                    System.Diagnostics.Process.Start(gameAddress + "/蔚蓝穿越-VR飞行工坊.exe");
                }
                catch
                {

                }

            }
            // Calls Exit by method name after 0.5 s, so renaming Exit breaks quitting without a
            // compile error.
            Invoke("Exit", 0.5f);
        });

    }
    /// <summary>
    /// 基础版/进阶版选择页（UISwitcher_MainPage 显示后调用）：服务已到期的版本不能进入，选择后进入主界面
    /// </summary>
    public void InitBaseAndProPage()
    {
        // Only the first child's buttons are used, and only the first two of them: index 0 is base
        // and 1 is advanced. Each is enabled unless its status string equals "1".
        Button[] buttons = baseAndProCanvas.transform.GetChild(0).GetComponentsInChildren<Button>();
        for (int i = 0; i < buttons.Length && i < 2; i++)
        {
            // Copied into a local so each closure captures its own index rather than the loop
            // variable.
            int state = i;//0 基础版 1 进阶版
            buttons[i].interactable = (state == 0 ? StaticHolder.serviceStatus : StaticHolder.advancedStatus) != "1";
            // Clearing listeners first keeps repeated calls from stacking duplicate handlers.
            buttons[i].onClick.RemoveAllListeners();
            buttons[i].onClick.AddListener(() =>
            {
                StaticHolder.isPro = state == 1;
                StaticHolder.versionState = state;
                baseAndProCanvas.alpha = 0;
                baseAndProCanvas.interactable = false;
                baseAndProCanvas.blocksRaycasts = false;
                mainPageCanvas.SetActive(true);
            });
        }
    }
    public void ExitSoft()
    {
        // The sign-out request is issued first; quitting is delayed 0.5 s by Invoke.
        netManager.LogOut(Adress.Signout);
        Invoke("Exit", 0.5f);
    }

    /// <summary>
    /// Coroutine that replaces PlaneDataManager.aircraftImages with a new dictionary and then loads
    /// the images one at a time, keyed by file name without extension. onComplete runs even when
    /// the folder is missing. Two files that share a name but differ in extension make
    /// Dictionary.Add throw.
    /// </summary>
    public IEnumerator LoadImagesFromStreamingAssets(System.Action<Dictionary<string, Texture2D>> onComplete)
    {
        PlaneDataManager.Instance.aircraftImages = new Dictionary<string, Texture2D>();

        // 获取LocalImage文件夹路径
        string localImagePath = Path.Combine(Application.streamingAssetsPath, "LocalAircraftImage");

        if (!Directory.Exists(localImagePath))
        {
            Debug.LogWarning($"LocalImage文件夹不存在: {localImagePath}");
            onComplete?.Invoke(PlaneDataManager.Instance.aircraftImages);
            yield break;
        }

        // 支持的图片扩展名
        string[] supportedFormats = { ".png", ".jpg", ".jpeg", ".bmp", ".tga", ".tiff" };

        // 获取文件夹中所有图片文件
        string[] imageFiles = Directory.GetFiles(localImagePath);

        foreach (string filePath in imageFiles)
        {
            // 获取文件名（不包括扩展名）
            string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(filePath);
            // Lower-cased so that, for example, ".PNG" matches ".png".
            string extension = Path.GetExtension(filePath).ToLower();

            // 检查是否为支持的图片格式
            if (System.Array.Exists(supportedFormats, format => format == extension))
            {
                // 使用UnityWebRequest加载图片
                string fileUri = "file://" + filePath;

                using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(fileUri))
                {
                    yield return www.SendWebRequest();

                    // A failed file is logged and skipped, and the loop continues with the next
                    // file.
                    if (www.result == UnityWebRequest.Result.Success)
                    {
                        Texture2D texture = DownloadHandlerTexture.GetContent(www);
                        PlaneDataManager.Instance. aircraftImages.Add(fileNameWithoutExtension, texture);

                    }
                    else
                    {
                        Debug.LogError($"加载图片失败: {fileNameWithoutExtension}, 错误: {www.error}");
                    }
                }
            }
        }


        Debug.Log($"共加载了 {PlaneDataManager.Instance.aircraftImages.Count} 张图片");

        onComplete?.Invoke(PlaneDataManager.Instance.aircraftImages);

    }
    /// <summary>
    /// Loads the local records, logs every hash field, then starts the compare-and-sync coroutine.
    /// </summary>
    public void GetLocalPlaneDataMD5()
    {

        LocalPlaneDataMD5Loader.LoadAllLocalPlaneDataMD5();
        foreach (var a in StaticHolder.localPlaneDataMD5s)
        {
            print(string.Format("文件夹MD5:{0},{1},{2},{3},{4},{5},{6}", a.planeTexture01MD5, a.planeTexture02MD5, a.planeTexture03MD5, a.planeTexture04MD5, a.screenShotMD5, a.planeDataMD5, a.number));
        }
        StartCoroutine(LocalPlaneDataMD5Loader.CompareAndSync());
    }
    public void Exit()
    {
        Application.Quit();
    }
    public void OpenUrlTip()
    {
        if (netManager.version == 0)
        {
            urlTipsList[0].gameObject.SetActive(true);
            urlTextList[0].text = "https://tutorials.example/medialist/professional";
        }
        else
        {
            urlTipsList[1].gameObject.SetActive(true);
            urlTextList[1].text = "https://tutorials.example/medialist/personal";
        }
        
    }
    public void OpenURL(string path)
    {
        Application.OpenURL(path);
    }
    public void SetDirectOpen(bool isOpen)
    {
        isDirectOpen = isOpen;
    }

    /// <summary>
    /// The first toggle that is on wins; if none is on, quality keeps its old value but is still
    /// written to PlayerPrefs under "Quality".
    /// </summary>
    public void ChangeToggle()
    {
        if (toggleList.Count <= 2)
            return;
        if (toggleList[0].isOn)
        {
            NetworkManager.quality = 0;
        }
        else if (toggleList[1].isOn)
        {
            NetworkManager.quality = 1;
        }
        else if (toggleList[2].isOn)
        {
            NetworkManager.quality = 2;
        }
        PlayerPrefs.SetInt("Quality", NetworkManager.quality);
    }
    /// <summary>
    /// Reads totalSetting.json synchronously with File.ReadAllText, which throws if the file is
    /// missing; only volume is applied before the settings are saved back.
    /// </summary>
    public void GetSetting()
    {
        if (AutoLoadEditor)
        {

            settingFilePath = Application.streamingAssetsPath + "/AircraftBuilding_Input.json";
        }
        if (AutoLoadHanger)
        {


            settingFilePath = Application.streamingAssetsPath + "/Editor2D_Input.json";
        }
        settingFilePath = Application.streamingAssetsPath + "/totalSetting.json";
        TotalSetting flightInput = new TotalSetting();
        flightInput = JsonUtility.FromJson<TotalSetting>(File.ReadAllText(settingFilePath));
        PlaneDataManager.Instance.volume = flightInput.volume;
        raceManage.SaveTotalSetting();
    }
    /// <summary>
    /// After the 0.5 s delay, realname is shown when it is non-empty and username otherwise.
    /// </summary>
    private void Update()
    {
        timer += Time.deltaTime;
        if (timer > 0.5f)
        {
            isStart = true;
        }
        if (netManager != null && isStart)
        {
            if (string.IsNullOrEmpty(netManager.realname))
            {
                UserNameText.text = netManager.username;
                UserNameText1.text = netManager.username;
            }
            else
            {
                UserNameText.text = netManager.realname;
                UserNameText1.text = netManager.realname;
            }
        }

        // Re-applied every frame, so in Teaching projects it overrides any interactable value
        // Start gave MyHangerButton.
        if (StaticHolder.isDownLoadedPlane)
        {
            if(StaticHolder.projectEnum ==ProjectEnum.Teaching)
            {
                MyHangerButton.interactable = true;
            }
            else
            {
                LocalHangerButton.interactable = true;
            }
        }
        else
        {
            if (StaticHolder.projectEnum == ProjectEnum.Teaching)
            {
                MyHangerButton.interactable = false;
            }
            else
            {
                LocalHangerButton.interactable = false;
            }

        }

    }

    public void BackFromRaceCanvas()
    {
        // Exhibition and Isseu projects quit after 0.5 s instead of returning to the main page.
        if (StaticHolder.projectEnum == ProjectEnum.Exhibition || StaticHolder.projectEnum == ProjectEnum.Isseu)
        {
            Invoke("Exit", 0.5f);
        }
        else
        {
            raceCanvas.gameObject.SetActive(false);
            mainPageCanvas.gameObject.SetActive(true);
        }


    }
}
