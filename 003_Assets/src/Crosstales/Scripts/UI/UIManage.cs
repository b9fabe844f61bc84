/*
 * Runs the flight-training menu. Awake resets the shared aircraft lists and reads volume from
 * totalSetting.json. Start resolves the Rewired player and calls GetInfo, which fills the static
 * AircraftInformation lists from a local currentAircraft.json; the Get coroutine fills the same
 * lists from a server response instead. Each path, when it succeeds, calls InitUIData, which reads
 * currentPracticeSetting.json, derives Information.mode, raceIndex and trackIndex, and calls
 * Select1 to turn them into Information.sceneIndex; StartGame later maps sceneIndex and isVR to a
 * scene name passed to LoadSceneManage. The static fields and the Information and
 * AircraftInformation values are shared with other code, so the order Awake, Start, InitUIData,
 * StartGame matters, and quitting kills external processes matched by name in two timed passes
 * before exiting.
 */
using DG.Tweening;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;
using Cursor = UnityEngine.Cursor;
using Debug = UnityEngine.Debug;
using DownloadHandlerTexture = UnityEngine.Networking.DownloadHandlerTexture;
using Image = UnityEngine.UI.Image;
using Process = System.Diagnostics.Process;
using QualitySettings = UnityEngine.QualitySettings;
using Rect = UnityEngine.Rect;
using Slider = UnityEngine.UI.Slider;

public class UIManage : MonoBehaviour
{
    public GameObject rulePanel;
    public Button ruleBt;
    /// <summary>
    /// One panel per raceIndex value; OnClickRuleBt shows only the entry at raceIndex, so the list
    /// needs more entries than the highest raceIndex in use.
    /// </summary>
    public List<GameObject> ruleObjects = new List<GameObject>();

    GetHangarList hangarList;
    public RaycastHit hit;
    /// <summary>
    /// Rewired player 0, looked up in Start; it stays null if that lookup throws, which Update
    /// checks before reading input.
    /// </summary>
    Rewired.Player player;
    /// <summary>
    /// Set to true by StartGame after a scene load has been requested.
    /// </summary>
    bool isTiaozhuan = false;
    /// <summary>
    /// Only its saidaos sprite array is read here, as loading-screen images; the scene loading
    /// itself goes through loadSceneManage.
    /// </summary>
    public LoadSceneManage loadsm;
    /// <summary>
    /// Each entry's first grandchild (child 0 of child 0) acts as a selection marker; Select turns
    /// all of them off and then turns on the one at the chosen slot.
    /// </summary>
    public List<GameObject> saidaoAircraftList = new List<GameObject>();
    /// <summary>
    /// SelectMode writes the track name at the same position into each entry's Text at child 1 of
    /// child 0, so this list must not be longer than the option list for the chosen difficulty (13
    /// names for normal, 12 otherwise).
    /// </summary>
    public List<GameObject> saidaoList1 = new List<GameObject>();
    public List<GameObject> aircraftList = new List<GameObject>();
    public List<Sprite> spriteList = new List<Sprite>();
    public List<string> nameList = new List<string>();
    public Text titleText;
    public Text titleText1;
    public Text modeText;
    /// <summary>
    /// Paged menus shown one entry at a time by ClickLeftArrow, ClickRightArrow and SelectRacePage,
    /// with the visible position held in the matching menuIndex field; MenuList1 is paged while
    /// raceIndex is 0, MenuList2 otherwise.
    /// </summary>
    public List<GameObject> MenuList = new List<GameObject>();
    public List<GameObject> MenuList1 = new List<GameObject>();
    public List<GameObject> MenuList2 = new List<GameObject>();
    int menuIndex = 0;
    int menuIndex1 = 0;
    int menuIndex2 = 0;
    /// <summary>
    /// Has no storage of its own; reads and writes go straight to StaticHolder.IsInSimulation.
    /// </summary>
    public static bool isContestType { get { return StaticHolder.IsInSimulation; } set { StaticHolder.IsInSimulation = value; } }//是否是竞赛模式
    public string uuidPath = "";
    public string uuId;
    public string tokenPath = "";
    /// <summary>
    /// Sent as the Authorization header by Get; being static, it is shared with every other reader.
    /// </summary>
    static public string token;
    /// <summary>
    /// Position of the selected aircraft in the parallel AircraftInformation lists; Get uses it as
    /// it stands to pick the initial plane JSON, so it must be below the list count there.
    /// </summary>
    static public int slotIndex;
    /// <summary>
    /// Number of usable aircraft slots: the server item count capped at 5 in Get, or 1 for the
    /// local file in GetInfo; StartGame does nothing while it is 0.
    /// </summary>
    static public int slotCount;
    /// <summary>
    /// Set from the practice task in LoadPracticeSettingFromFile to 0, 1 or 2; it picks the option
    /// and sprite lists, the Select1 scene table, the rule entries and which menu list the arrows
    /// page.
    /// </summary>
    static public int raceIndex;//0竞速 1穿越气柱
    /// <summary>
    /// Its planeDataJson is assigned before InitPlane.initMethod is invoked in Get, GetInfo and
    /// Select.
    /// </summary>
    public InitPlane initPlane;
    public LoadSceneManage loadSceneManage;

    /// <summary>
    /// One object per difficulty, indexed by Information.mode (0, 1 or 2) in SelectMode.
    /// </summary>
    public List<GameObject> modeList = new List<GameObject>();

    /// <summary>
    /// ChangeLeftBg shows bg and hides bg1; ChangeRightBg does the reverse.
    /// </summary>
    public GameObject bg;
    public GameObject bg1;
    /// <summary>
    /// Its Button's interactable flag is recomputed every frame in Update from bodyIndexList.
    /// </summary>
    public GameObject startGameButton;


    /// <summary>
    /// Static, and both music and audioEffect are set from the same volume field of
    /// totalSetting.json in Awake.
    /// </summary>
    public static float music;
    public static float audioEffect;
    /// <summary>
    /// Deserialized from totalSetting.json in Awake.
    /// </summary>
    public TotalSetting fl;
    string textPath;

    public static int clientType;
    /// <summary>
    /// Chooses between the 2D and VR scene names in StartGame, and whether the menu objects are
    /// hidden while the rule view is open.
    /// </summary>
    public static bool isVR;
    /// <summary>
    /// Hidden by StartGame before a non-VR scene load.
    /// </summary>
    public GameObject menuCanvas;

    #region  轨迹选择
    /// <summary>
    /// Rule view for one raceIndex value; InitPageNum copies pageParent's children into
    /// rulePageList, pageIndex is the zero-based visible page, and pageText shows it one-based over
    /// the page count.
    /// </summary>
    [System.Serializable]
    public class Rule
    {
        public GameObject ruleObj;
        public GameObject pageParent;
        public int pageIndex;
        public Text pageText;
        public List<GameObject> rulePageList = new List<GameObject>();
    }
    /// <summary>
    /// Track names for the "极限钻圈" task (raceIndex 0); the position of a name is the trackIndex, and
    /// Select1 maps positions to scenes. This list has 13 names while the medium and hard lists
    /// have 12 with no RD11, so from position 10 on the same index means different tracks: index 10
    /// is "E-RD11-雪山" here but "M-RD12-海岛基地" in the medium list, which is why Select1 keeps a
    /// separate table for mode 0.
    /// </summary>
    List<string> normalOptionsList = new List<string>() //穿越赛道（A，B）
    {
        "E-RD01-雪山",
        "E-RD02-雪山",
        "E-RD03-雪山",
        "E-RD04-雪山",
        "E-RD05-小岛",
        "E-RD06-小岛",
        "E-RD07-小岛",
        "E-RD08-海岛基地",
        "E-RD09-海岛基地",
        "E-RD10-海岛基地",
        "E-RD11-雪山",
        "E-RD12-海岛基地",
        "E-RD13-海岛基地"
    };
    /// <summary>
    /// Medium counterpart of the list above; it lines up position by position with the hard list,
    /// so both share one Select1 table.
    /// </summary>
    List<string> mediumOptionsList = new List<string>() //穿越赛道（A，B）
    {
        "M-RD01-雪山",
        "M-RD02-雪山",
        "M-RD03-雪山",
        "M-RD04-雪山",
        "M-RD05-小岛",
        "M-RD06-小岛",
        "M-RD07-小岛",
        "M-RD08-海岛基地",
        "M-RD09-海岛基地",
        "M-RD10-海岛基地",
        "M-RD12-海岛基地",
        "M-RD13-海岛基地"
    };
    List<string> difficultOptionsList = new List<string>() //穿越赛道（A，B）
    {
        "H-RD01-雪山",
        "H-RD02-雪山",
        "H-RD03-雪山",
        "H-RD04-雪山",
        "H-RD05-小岛",
        "H-RD06-小岛",
        "H-RD07-小岛",
        "H-RD08-海岛基地",
        "H-RD09-海岛基地",
        "H-RD10-海岛基地",
        "H-RD12-海岛基地",
        "H-RD13-海岛基地"
    };

    /// <summary>
    /// Track names for the "穿越气柱" task (raceIndex 1). The normal list has 14 names including AD11
    /// and AD12, the others 12 without them, so "E-AD13-雪山湖泊" is index 12 here and "M-AD13-雪山湖泊" is
    /// index 10 in the medium list; Select1 sends both to sceneIndex 6.
    /// </summary>
    [Header("竞速任务赛道列表")]
    List<string> normalOptionsList1 = new List<string>()
    {
        "E-AD01-香港",
        "E-AD02-香港",
        "E-AD03-香港",
        "E-AD04-新加坡",
        "E-AD05-新加坡",
        "E-AD06-新加坡",
        "E-AD07-新加坡",
        "E-AD08-海岸",
        "E-AD09-海岸",
        "E-AD10-海岸",
        "E-AD11-香港",
        "E-AD12-香港",
        "E-AD13-雪山湖泊",
        "E-AD14-雪山湖泊"
    };
    List<string> mediumOptionsList1 = new List<string>()
    {
        "M-AD01-香港",
        "M-AD02-香港",
        "M-AD03-香港",
        "M-AD04-新加坡",
        "M-AD05-新加坡",
        "M-AD06-新加坡",
        "M-AD07-新加坡",
        "M-AD08-海岸",
        "M-AD09-海岸",
        "M-AD10-海岸",
        "M-AD13-雪山湖泊",
        "M-AD14-雪山湖泊"
    };
    List<string> difficultOptionsList1 = new List<string>()
    {
        "H-AD01-香港",
        "H-AD02-香港",
        "H-AD03-香港",
        "H-AD04-新加坡",
        "H-AD05-新加坡",
        "H-AD06-新加坡",
        "H-AD07-新加坡",
        "H-AD08-海岸",
        "H-AD09-海岸",
        "H-AD10-海岸",
        "H-AD13-雪山湖泊",
        "H-AD14-雪山湖泊"
    };

    /// <summary>
    /// Track names for the "双重任务" task (raceIndex 2), three per difficulty; Select1 sends every
    /// index of this task to sceneIndex 7.
    /// </summary>
    List<string> normalOptionsList2 = new List<string>()
    {
        "E-DT01-荒漠",
        "E-DT02-荒漠",
        "E-DT03-荒漠"
    };
    List<string> mediumOptionsList2 = new List<string>()
    {
        "M-DT01-荒漠",
        "M-DT02-荒漠",
        "M-DT03-荒漠"
    };
    List<string> difficultOptionsList2 = new List<string>()
    {
        "H-DT01-荒漠",
        "H-DT02-荒漠",
        "H-DT03-荒漠"
    };

    //训练界面赛道展示
    public Text modeNameText;
    /// <summary>
    /// These display fields are filled by LoadPracticeSettingFromFile; taskNameText, trackNameText,
    /// aircraftImage and trackImage are null-checked there, while modeNameText is written
    /// unconditionally and must be assigned.
    /// </summary>
    public Text taskNameText;
    public Text trackNameText;
    public UnityEngine.UI.RawImage aircraftImage;
    public Image trackImage;

    // 难度显示精灵
    public List<Sprite> sprites = new List<Sprite>(); // 可用于难度选择的 Image 组件列表

    // 穿越气柱
    public List<Sprite> normalSprites = new List<Sprite>();
    /// <summary>
    /// Track preview sprites read with trackIndex: the lists without a suffix when raceIndex is 0,
    /// suffix 1 when it is 1, suffix 2 when it is 2, one set per difficulty. Each must follow its
    /// option list in order and be at least as long, or the lookup throws.
    /// </summary>
    public List<Sprite> mediumSprites = new List<Sprite>();
    public List<Sprite> difficultSprites = new List<Sprite>();

    // 竞速任务
    public List<Sprite> normalSprites1 = new List<Sprite>();
    public List<Sprite> mediumSprites1 = new List<Sprite>();
    public List<Sprite> difficultSprites1 = new List<Sprite>();

    // 双重任务
    public List<Sprite> normalSprites2 = new List<Sprite>();
    public List<Sprite> mediumSprites2 = new List<Sprite>();
    public List<Sprite> difficultSprites2 = new List<Sprite>();


    [Header("飞行数据记录器")]
    public FFRecorder ff;
    #endregion

    public static callback someVoid;

    // 显示默认设置
    public void Awake()
    {
        // Passing null restores the default system cursor.
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);

        // When currentAircraft.json is missing, GetInfo leaves the static lists untouched, so this
        // clear is what keeps entries from an earlier visit out of them.
        ClearInformation();

        textPath = Application.streamingAssetsPath + "/totalSetting.json";
        // Picks the grade endpoint base address by project; for any other project value
        // AddGradelist keeps whatever it already held.
        if (StaticHolder.projectEnum == ProjectEnum.ECLOUD_VR)
        {
            Adress.AddGradelist = Adress.Editor_IpAddress + "/system/grade";

        }
        if (StaticHolder.projectEnum == ProjectEnum.Norletia_vr)
        {
            Adress.AddGradelist = Adress.Editor_IpAddressPro + "/system/grade";

        }
        // File.ReadAllText throws when the file is missing, which ends Awake before ff is looked
        // up.
        fl = JsonUtility.FromJson<TotalSetting>(File.ReadAllText(textPath));
        if (fl != null)
        {
            // music and audioEffect both take fl.volume, so they always start equal.
            music = fl.volume;
            audioEffect = fl.volume;
            print("音量:" + music.ToString() + "音效" + audioEffect.ToString());
        }

        ff = FindObjectOfType<FFRecorder>();
    }
    //修改规则界面
    public void OnClickRuleBt()
    {

        rulePanel.SetActive(true);
        // Hides every rule object, then shows only the one for the current raceIndex.
        for (int i = 0; i < ruleObjects.Count; i++)
        {
            ruleObjects[i].SetActive(false);
        }
        ruleObjects[raceIndex].SetActive(true);


    }
    //清空飞机信息
    public void ClearInformation()
    {
        // The four lists are parallel, one entry per aircraft at the same position, so they are
        // cleared together to keep positions aligned.
        AircraftInformation.bodyIndexList.Clear();
        AircraftInformation.planeJsonList.Clear();
        AircraftInformation.textureList.Clear();
        AircraftInformation.nameList.Clear();
    }
    //服务端获取飞机列表
    public IEnumerator Get(string adress, WWWForm form, int numbers)
    {
        // Sends the form as a POST with the static token and a fixed userType header; the
        // coroutine resumes when the request finishes.
        UnityWebRequest webRequest = UnityWebRequest.Post(adress, form);
        webRequest.SetRequestHeader("Authorization", token);
        webRequest.SetRequestHeader("userType", "client_professional");
        yield return webRequest.SendWebRequest();
        // On an HTTP or network error only the log runs: the lists, initPlane and the UI stay as
        // they were.
        if (webRequest.isHttpError || webRequest.isNetworkError)
        {
            Debug.Log("错误地址：" + adress + "错误信息：" + webRequest.error);
        }
        else
        {
            string result = webRequest.downloadHandler.text;
            Debug.Log(adress + "----" + result);
            // The body is parsed as an object, then its "data" member is turned back into text and
            // parsed again as an array; a body with no "data" key throws here and ends the
            // coroutine.
            Dictionary<string, object> resultMap = JsonConvert.DeserializeObject<Dictionary<string, object>>(result);
            Debug.Log(resultMap["data"]);
            List<object> dataList = JsonConvert.DeserializeObject<List<object>>(resultMap["data"].ToString());
            // slotCount is the item count capped at 5, e.g. 7 items give 5 and 3 give 3, yet every
            // item is still appended below.
            if (dataList.Count > 5)
            {
                slotCount = 5;
            }
            else
            {
                slotCount = dataList.Count;
            }
            print(slotCount);
            // An exception anywhere in the loop ends it silently, leaving the lists filled up to
            // the failing item.
            try
            {
                for (int i = 0; i < dataList.Count; i++)
                {
                    Dictionary<string, object> itemMap = JsonConvert.DeserializeObject<Dictionary<string, object>>(dataList[i].ToString());
                    // nameList and textureList get an entry for each item, but planeJsonList only
                    // when "planeInfo" reads without throwing.
                    AircraftInformation.nameList.Add(itemMap["chartletName"].ToString());
                    try
                    {
                        AircraftInformation.planeJsonList.Add(itemMap["planeInfo"].ToString());
                    }
                    catch
                    {
                    }
                    AircraftInformation.textureList.Add(itemMap["chartlet"].ToString());
                    // 飞机机身序号
                    try
                    {
                        // planeInfo is JSON whose "moduleIndex" member is parsed again to read
                        // "BodyIndex"; planeInfo {"moduleIndex":{"BodyIndex":2}} adds 2. It reads
                        // planeJsonList[i], so it relies on each earlier item having had
                        // planeInfo.
                        Dictionary<string, object> planeMap = JsonConvert.DeserializeObject<Dictionary<string, object>>(AircraftInformation.planeJsonList[i].ToString());
                        print(planeMap["moduleIndex"]);
                        Dictionary<string, object> moduleMap = JsonConvert.DeserializeObject<Dictionary<string, object>>(planeMap["moduleIndex"].ToString());
                        print("BodyIndex:" + moduleMap["BodyIndex"]?.ToString());
                        AircraftInformation.bodyIndexList.Add(int.Parse(moduleMap["BodyIndex"].ToString()));
                    }
                    catch
                    {
                        // -1 marks a slot without a readable body: Select ignores such slots, and
                        // Update disables the start button when every slot is -1.
                        AircraftInformation.bodyIndexList.Add(-1);
                    }
                }
            }
            catch
            {
            }
            // Seeds initPlane with the JSON at the static slotIndex, which carries over from
            // earlier use.
            if (AircraftInformation.planeJsonList.Count > 0)
                initPlane.planeDataJson = AircraftInformation.planeJsonList[slotIndex];

            // Practice settings are applied before initMethod runs; initMethod is invoked only if
            // something has subscribed to it.
            InitUIData();
            InitPlane.initMethod?.Invoke();
        }
    }
    //单机服务端获取飞机数据
    // 单机服务端获取飞机数据
    public void GetInfo()
    {
        print("GetInfo");
        // This local variable shadows the textPath field, so the totalSetting.json path stored in
        // Awake is unchanged.
        string textPath = "";

        textPath = Application.streamingAssetsPath + "/currentAircraft.json";

        // 获取Uuid和token
        uuidPath = Application.streamingAssetsPath + "/uuId.json";
        // uuId.json is optional; when present, its token, username and id are copied into
        // NetCeShi's static fields.
        if (File.Exists(uuidPath))
        {
            StreamReader sr2 = File.OpenText(uuidPath);
            string textStr2 = sr2.ReadToEnd();
            sr2.Close();
            UUID1 uU = new UUID1();
            uU = JsonUtility.FromJson<UUID1>(textStr2);

            NetCeShi.token = uU.token;
            NetCeShi.UserName = uU.username;
            NetCeShi.contestId = uU.id;
        }

        // A found currentAircraft.json becomes the single slot: slotCount 1, slotIndex 0, and each
        // parallel list is reset and given exactly one entry.
        if (File.Exists(textPath))
        {
            
            string jsonText = File.ReadAllText(textPath);
            slotCount = 1;
            slotIndex = 0;
            AircraftInformation.nameList.Clear();
            AircraftInformation.planeJsonList.Clear();
            AircraftInformation.textureList.Clear();
            AircraftInformation.bodyIndexList.Clear();

            AircraftInformation.nameList.Add("本地飞机");
            AircraftInformation.planeJsonList.Add(jsonText);
            // The empty texture entry keeps textureList aligned with the other lists.
            AircraftInformation.textureList.Add("");//本地飞机无需加载飞机贴图
            // 飞机机身序号
            try
            {
                // 解析 JSON 数据
                var jsonMap = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonText)!;

                // 获取 BodyIndex
                var bodyIndex = jsonMap["moduleIndex"]!.ToString()!;
                // The "moduleIndex" member holds JSON of its own, which is parsed again to read
                // "BodyIndex"; the value also becomes Information.aircraftIndex.
                var bodyMap = JsonConvert.DeserializeObject<Dictionary<string, object>>(bodyIndex);
                var _bodyIndex = int.Parse(bodyMap["BodyIndex"].ToString()!);
                AircraftInformation.bodyIndexList.Add(_bodyIndex);
                Information.aircraftIndex = _bodyIndex;
            }
            catch
            {
                // Falls back to 0 rather than -1, so the local aircraft stays selectable and the
                // start button stays enabled; Information.aircraftIndex keeps its earlier value in
                // this case.
                AircraftInformation.bodyIndexList.Add(0);
            }
            if (AircraftInformation.planeJsonList.Count > 0)
                initPlane.planeDataJson = AircraftInformation.planeJsonList[0];

            // Same order as in Get: practice settings first, then the plane init callback.
            InitUIData();
            InitPlane.initMethod?.Invoke();
        }
        else
        {
            // When called from Start, the lists stay empty after Awake's clear, so Update keeps
            // the start button disabled and no UI data is loaded.
            Debug.LogError("找不到 currentAircraft.json 文件: " + textPath);
        }
    }
    // 初始化UI数据，从JSON文件加载
    public void InitUIData()
    {
        // 尝试从文件加载练习设置
        LoadPracticeSettingFromFile();
    }

    /// <summary>
    /// 从currentPracticeSetting.json文件加载练习设置
    /// </summary>
    private void LoadPracticeSettingFromFile()
    {
        // A missing file only logs a warning; mode, track and scene values stay as they were.
        string practiceSettingPath = "";

        practiceSettingPath = Application.streamingAssetsPath + "/currentPracticeSetting.json";

        if (File.Exists(practiceSettingPath))
        {
            // 读取练习设置数据
            string practiceSettingJson = File.ReadAllText(practiceSettingPath);

            // 解析 JSON 数据
            var practiceSettingMap = JsonConvert.DeserializeObject<Dictionary<string, object>>(practiceSettingJson)!;

            // 设置模式显示，直接显示字符串，不进行枚举转换
            // 练习模式
            string modeStr = "";
            string taskStr = "-";
            string trackNameStr = "-";

            // Drive 1, or drive 2 flown twice this time, reads the first key set (flyMode, mode,
            // task, trackName); drive 2 without the second flight reads the keys with suffix 2.
            // Any other drive value takes neither branch, so taskStr and trackNameStr stay "-" and
            // no track list is chosen.
            if (StaticHolder.CurrentDriveIndex == 1 || (StaticHolder.CurrentDriveIndex == 2 && StaticHolder.FlyTwiceThisTime))
            {
                // The indexer throws if "flyMode" is absent; "mode" is used only when "flyMode"
                // exists but is empty.
                modeStr = practiceSettingMap["flyMode"].ToString();
                if (string.IsNullOrEmpty(modeStr))
                    modeStr = practiceSettingMap["mode"].ToString();

                // Any other text leaves Information.mode unchanged.
                if (modeStr == "普通") Information.mode = 0;
                else if (modeStr == "中等") Information.mode = 1;
                else if (modeStr == "困难") Information.mode = 2;

                print("modeStr:" + modeStr);

                // A missing "task" or "trackName" gives an empty string, which skips the text
                // update and the track lookup below.
                taskStr = practiceSettingMap.ContainsKey("task") ?
                    practiceSettingMap["task"]!.ToString()! : "";

                trackNameStr = practiceSettingMap.ContainsKey("trackName") ?
                    practiceSettingMap["trackName"]!.ToString()! : "";

                // 直接显示从文件中读取的模式字符串
                modeNameText.text = modeStr;
                if (taskNameText != null && !string.IsNullOrEmpty(taskStr))
                    taskNameText.text = taskStr;
                if (trackNameText != null && !string.IsNullOrEmpty(trackNameStr))
                    trackNameText.text = trackNameStr;
            }
            else if (StaticHolder.CurrentDriveIndex == 2 && !StaticHolder.FlyTwiceThisTime)
            {

                // Same reading as the first branch, using the keys with suffix 2.
                modeStr = practiceSettingMap["flyMode2"].ToString();
                if (string.IsNullOrEmpty(modeStr))
                    modeStr = practiceSettingMap["mode2"].ToString();

                if (modeStr == "普通") Information.mode = 0;
                else if (modeStr == "中等") Information.mode = 1;
                else if (modeStr == "困难") Information.mode = 2;

                print("modeStr:" + modeStr);

                taskStr = practiceSettingMap.ContainsKey("task2") ?
                    practiceSettingMap["task2"]!.ToString()! : "";

                trackNameStr = practiceSettingMap.ContainsKey("trackName2") ?
                    practiceSettingMap["trackName2"]!.ToString()! : "";
                // 直接显示从文件中读取的模式字符串
                modeNameText.text = modeStr;
                if (taskNameText != null && !string.IsNullOrEmpty(taskStr))
                    taskNameText.text = taskStr;
                if (trackNameText != null && !string.IsNullOrEmpty(trackNameStr))
                    trackNameText.text = trackNameStr;
            }



            // 更新飞机图片
            if (aircraftImage != null)
            {
                {
                    // Screenshot.png is loaded on every call, separately from the track lookup,
                    // whenever aircraftImage is assigned.
                    string imagePath = "";
                    imagePath = Application.streamingAssetsPath + "/Screenshot.png";
                    if (File.Exists(imagePath))
                    {
                        try
                        {
                            // The 2x2 texture is a placeholder; LoadImage replaces its size and
                            // content with the image's.
                            var texturesss = File.ReadAllBytes(imagePath); // 读取图片字节

                            // 创建 Texture2D 对象
                            Texture2D tex = new Texture2D(2, 2);

                            // 加载图片字节数据到纹理
                            ImageConversion.LoadImage(tex, texturesss);

                            // 检查纹理是否成功加载
                            if (tex != null)
                            {
                                aircraftImage.texture = tex;  // 将图片设置为显示内容
                            }


                        }
                        catch (System.Exception ex)
                        {
                            // Exceptions from reading the file are logged, and aircraftImage keeps
                            // its previous texture.
                            Debug.LogError($"加载 Screenshot.png 失败: {ex.Message}");
                        }
                    }
                    else
                    {
                        Debug.LogWarning("找不到 Screenshot.png 文件: " + imagePath);
                    }
                }
            }

            // 查找并设置赛道名称（根据难度和索引查找对应的赛道名称）
            List<string> trackList = null;

            // trackList is chosen from the task text and Information.mode, e.g. task "穿越气柱" with
            // mode 1 gives mediumOptionsList1; an unknown task or mode leaves it null.
            print("taskStr:" + taskStr);
            if (taskStr == "极限钻圈")
            {
                if (Information.mode == (int)Mode.普通)
                    trackList = normalOptionsList;
                else if (Information.mode == (int)Mode.中等)
                    trackList = mediumOptionsList;
                else if (Information.mode == (int)Mode.困难)
                    trackList = difficultOptionsList;
            }
            else if (taskStr == "穿越气柱")
            {
                print("穿越气柱");
                if (Information.mode == (int)Mode.普通)
                    trackList = normalOptionsList1;
                else if (Information.mode == (int)Mode.中等)
                    trackList = mediumOptionsList1;
                else if (Information.mode == (int)Mode.困难)
                    trackList = difficultOptionsList1;
            }
            else if (taskStr == "双重任务")
            {
                if (Information.mode == (int)Mode.普通)
                    trackList = normalOptionsList2;
                else if (Information.mode == (int)Mode.中等)
                    trackList = mediumOptionsList2;
                else if (Information.mode == (int)Mode.困难)
                    trackList = difficultOptionsList2;
            }

            if (trackList != null)
            {
                foreach (var temptrack in trackList)
                {
                    print(temptrack);
                }
            }
            // IndexOf needs an exact match, e.g. "M-AD05-新加坡" in mediumOptionsList1 gives 4.
            if (trackList != null && !string.IsNullOrEmpty(trackNameStr))
            {
                // 查找赛道名称对应的索引
                int trackIndex = trackList.IndexOf(trackNameStr);
                if (trackIndex >= 0)
                {
                    // raceIndex is set from the task text the same way for every difficulty
                    // ("极限钻圈" 0, "穿越气柱" 1, "双重任务" 2), and it must be set before Select1 because
                    // Select1 branches on it; continuing the example, index 4 with raceIndex 1 in
                    // mode 1 gives sceneIndex 4.
                    Information.trackIndex = trackIndex;

                    // 根据获取的赛道种类和任务，修改
                    if (Information.mode == (int)Mode.普通)
                    {
                        if (taskStr == "穿越气柱")
                        {
                            raceIndex = 1;
                        }
                        else if (taskStr == "极限钻圈")
                        {
                            raceIndex = 0;
                        }
                        else if (taskStr == "双重任务")
                        {
                            raceIndex = 2;
                        }
                    }
                    else
                    {
                        if (taskStr == "穿越气柱")
                        {
                            raceIndex = 1;
                        }
                        else if (taskStr == "极限钻圈")
                        {
                            raceIndex = 0;
                        }
                        else if (taskStr == "双重任务")
                        {
                            raceIndex = 2;
                        }
                    }

                    // Select1 writes the same trackIndex again and sets Information.sceneIndex.
                    Select1(Information.trackIndex);

                    #region 加载赛道图片UI组件
                    // The sprite comes from the list for the current difficulty and raceIndex, at
                    // trackIndex; raceIndex values other than 0 and 1 use the suffix-2 lists.
                    Sprite trackSprite = null;

                    if (Information.mode == (int)Mode.普通)
                    {
                        if (raceIndex == 0)
                        {
                            trackSprite = normalSprites[trackIndex];
                        }
                        else if (raceIndex == 1)
                        {
                            trackSprite = normalSprites1[trackIndex];
                        }
                        else
                        {
                            trackSprite = normalSprites2[trackIndex];
                        }
                    }
                    else if (Information.mode == (int)Mode.中等)
                    {
                        if (raceIndex == 0)
                        {
                            trackSprite = mediumSprites[trackIndex];
                        }
                        else if (raceIndex == 1)
                        {
                            trackSprite = mediumSprites1[trackIndex];
                        }
                        else
                        {
                            trackSprite = mediumSprites2[trackIndex];
                        }
                    }
                    else if (Information.mode == (int)Mode.困难)
                    {
                        if (raceIndex == 0)
                        {
                            trackSprite = difficultSprites[trackIndex];
                        }
                        else if (raceIndex == 1)
                        {
                            trackSprite = difficultSprites1[trackIndex];
                        }
                        else
                        {
                            trackSprite = difficultSprites2[trackIndex];
                        }
                    }

                    // The resize only runs for a non-null sprite on an object with a
                    // RectTransform.
                    if (trackImage != null)
                    {
                        trackImage.sprite = trackSprite;
                        // 重设 UI Image 尺寸以匹配 Sprite 宽高比
                        if (trackSprite != null)
                        {
                            RectTransform rt = trackImage.GetComponent<RectTransform>();
                            if (rt != null)
                            {
                                // Width is fixed at 960 and height follows the texture's aspect: a
                                // 1920x1080 texture gives aspect 1.78 and height 540.
                                float fixedWidth = 960f;
                                float aspect = (float)trackSprite.texture.width / trackSprite.texture.height;
                                float targetHeight = fixedWidth / aspect;
                                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, fixedWidth);
                                rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, targetHeight);
                            }
                        }
                    }
                    #endregion
                }
                else
                {
                    // With no match, trackIndex, raceIndex and sceneIndex keep their previous
                    // values.
                    Debug.LogWarning("在难度列表中找不到 trackName: " + trackNameStr);
                }
            }

            Debug.Log($"加载练习设置: mode={Information.mode}, trackIndex={Information.trackIndex}, raceIndex={raceIndex}, task={taskStr}, trackName={trackNameStr}");
        }
        else
        {
            Debug.LogWarning("找不到 currentPracticeSetting.json 文件: " + practiceSettingPath);
        }
    }


    // 初始化缩略图项目并设置数据
    private void InitThumbnailItem()
    {
    }
    // 从URL加载纹理的协程
    public IEnumerator StartLoadTexture(string url, System.Action<Texture> cb)
    {
        // The using block disposes the request after the callback has run.
        using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(url))
        {
            yield return uwr.SendWebRequest();

            // On failure the callback is never invoked, so callers get no signal.
            if (uwr.isHttpError || uwr.isNetworkError)
            {
                Debug.Log(uwr.error);
            }
            else
            {
                try
                {
                    Debug.Log("下载了图片：" + url);
                    // Exceptions here are swallowed, so cb may not have run; UnloadUnusedAssets
                    // runs only after cb returns.
                    Texture2D texture = DownloadHandlerTexture.GetContent(uwr);
                    cb?.Invoke(texture);
                    Resources.UnloadUnusedAssets(); // 释放不再使用的资源
                }
                catch (System.Exception)
                {
                    // 如果加载失败则静默处理
                }
            }
        }
    }
    // 开始函数 初始化输入系统
    private void Start()
    {
        try
        {
            // Rewired lookup failures are ignored, leaving player null.
            player = Rewired.ReInput.players.GetPlayer(0);
        }
        catch
        {
        }
        // Runs after Awake, so it refills lists that Awake has already cleared.
        GetInfo();
    }




    //按键检测(和状态检测)
    private void Update()
    {


        #region pc
        // The "MainMenu" action returns to the main page scene through Quict.
        if (player != null && player.GetButtonDown("MainMenu"))
        {
            Quict();
        }
        #endregion

        // 如果开始游戏按钮就交互，如果无机，将其禁用
        if (startGameButton != null)
        {
            // The button starts disabled each frame and is enabled as soon as one slot has a body
            // index other than -1: [-1, 2] enables it, while [-1] or an empty list leaves it
            // disabled.
            startGameButton.GetComponent<Button>().interactable = false;
            if (AircraftInformation.bodyIndexList.Count > 0)
            {
                for (int i = 0; i < AircraftInformation.bodyIndexList.Count; i++)
                {
                    if (AircraftInformation.bodyIndexList[i] != -1)
                    {
                        startGameButton.GetComponent<Button>().interactable = true;
                        break;
                    }
                }
            }
        }

    }
    //左箭头
    public void ChangeLeftBg()
    {
        bg.SetActive(true);
        bg1.SetActive(false);
        // raceIndex moves down by one but not below 0, and Select1(0) selects the first track of
        // the resulting race.
        if (raceIndex > 0)
        {
            raceIndex--;
        }
        Select1(0);
    }
    //右箭头
    public void ChangeRightBg()
    {
        bg.SetActive(false);
        bg1.SetActive(true);
        // raceIndex rises only from 0 to 1; at 1 or 2 it stays. Select1(10) then gives sceneIndex
        // 3 in mode 0 and 6 otherwise when raceIndex is 1, or 7 when it is 2.
        if (raceIndex < 1)
        {
            raceIndex++;
        }
        Select1(10);

    }



    //飞机选择切换
    public void ClickLeftArrow(int index)
    {
        // index 0 pages MenuList; index 1 pages MenuList1 while raceIndex is 0 and MenuList2
        // otherwise; other values do nothing. The first page is the lower bound.
        if (index == 0)
        {
            if (menuIndex > 0)
            {
                MenuList[menuIndex].SetActive(false);
                menuIndex--;
                MenuList[menuIndex].SetActive(true);
            }
        }
        else if (index == 1)
        {
            if (raceIndex == 0)
            {
                if (menuIndex1 > 0)
                {
                    MenuList1[menuIndex1].SetActive(false);
                    menuIndex1--;
                    MenuList1[menuIndex1].SetActive(true);
                }

            }
            else
            {
                if (menuIndex2 > 0)
                {
                    MenuList2[menuIndex2].SetActive(false);
                    menuIndex2--;
                    MenuList2[menuIndex2].SetActive(true);
                }

            }
        }


    }
    //飞机选择切换
    public void ClickRightArrow(int index)
    {
        if (index == 0)
        {
            // Stops at the last page; the current page is hidden before the next one is shown.
            if (menuIndex < MenuList.Count - 1)
            {
                MenuList[menuIndex].SetActive(false);
                menuIndex++;
                MenuList[menuIndex].SetActive(true);
            }
        }
        else if (index == 1)
        {
            if (raceIndex == 0)
            {
                if (menuIndex1 < MenuList1.Count - 1)
                {
                    MenuList1[menuIndex1].SetActive(false);
                    menuIndex1++;
                    MenuList1[menuIndex1].SetActive(true);
                }

            }
            else
            {

                if (menuIndex2 < MenuList2.Count - 1)
                {
                    MenuList2[menuIndex2].SetActive(false);
                    menuIndex2++;
                    MenuList2[menuIndex2].SetActive(true);
                }

            }
        }



    }
    //根据索引设置列表
    public void SelectRacePage(int index)
    {
        // Below 10 the page is index / 3 in MenuList1, and from 10 on it is (index - 10) / 3 in
        // MenuList2, by integer division: 7 gives page 2 and 14 gives page 1. That page must exist
        // in the list.
        if (index < 10)
        {
            menuIndex1 = index / 3;
            for (int i = 0; i < MenuList1.Count; i++)
            {
                MenuList1[i].SetActive(false);
            }
            MenuList1[menuIndex1].SetActive(true);
        }
        else
        {
            menuIndex2 = ((index - 10) / 3);
            for (int i = 0; i < MenuList2.Count; i++)
            {
                MenuList2[i].SetActive(false);
            }
            MenuList2[menuIndex2].SetActive(true);
        }


    }
    public void SelectMode(int index)
    {
        // Each branch sets Information.mode, shows only the modeList entry at that mode and
        // relabels the track entries; values other than 0, 1 and 2 do nothing.
        if (index == 1)
        {
            Information.mode = 1;
            for (int i = 0; i < modeList.Count; i++)
            {
                modeList[i].SetActive(false);
            }
            modeList[Information.mode].SetActive(true);

            // The names always come from the "极限钻圈" lists, whatever raceIndex is.
            for (int i = 0; i < saidaoList1.Count; i++)
            {
                saidaoList1[i].transform.GetChild(0).GetChild(1).GetComponent<Text>().text = mediumOptionsList[i];

            }
        }
        else if (index == 0)
        {
            Information.mode = 0;
            for (int i = 0; i < modeList.Count; i++)
            {
                modeList[i].SetActive(false);
            }
            modeList[Information.mode].SetActive(true);

            for (int i = 0; i < saidaoList1.Count; i++)
            {
                saidaoList1[i].transform.GetChild(0).GetChild(1).GetComponent<Text>().text = normalOptionsList[i];

            }
        }
        else if (index == 2)
        {
            Information.mode = 2;
            for (int i = 0; i < modeList.Count; i++)
            {
                modeList[i].SetActive(false);
            }
            modeList[Information.mode].SetActive(true);
            for (int i = 0; i < saidaoList1.Count; i++)
            {
                saidaoList1[i].transform.GetChild(0).GetChild(1).GetComponent<Text>().text = difficultOptionsList[i];

            }
        }


    }
    //根据飞机列表序号置顶飞机模型
    public void Select(int index)
    {
        // Slots marked -1 are ignored; an index past the end of bodyIndexList skips this check.
        if (index < AircraftInformation.bodyIndexList.Count && AircraftInformation.bodyIndexList[index] == -1)
            return;

        // The chosen slot becomes the static slotIndex, shared with later Select calls and with
        // Get.
        slotIndex = index;
        if (AircraftInformation.planeJsonList.Count > 0)
            initPlane.planeDataJson = AircraftInformation.planeJsonList[slotIndex];

        // 初始化方法
        InitPlane.initMethod?.Invoke();

        // Information.aircraftIndex follows the slot's body index and picks which chord formula
        // runs below.
        if (AircraftInformation.bodyIndexList.Count > 0)
            Information.aircraftIndex = AircraftInformation.bodyIndexList[slotIndex];

        for (int i = 0; i < saidaoAircraftList.Count; i++)
        {
            saidaoAircraftList[i].transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
        }
        // index must be below saidaoAircraftList.Count.
        saidaoAircraftList[index].transform.GetChild(0).GetChild(0).gameObject.SetActive(true);

        // For each active AeroSurface tagged "Wing", the parent's mesh bounds x and z times its
        // lossy scale give an area, and chord = k * (1 - (1 - area / a) / 5). Here k is 1 and a is
        // 5.55: area 5.55 gives 1.0, and area 2.775 gives 1 * (1 - 0.5 / 5) = 0.9.
        // FindObjectsOfType(true) also returns inactive objects, so the activeInHierarchy check
        // limits this to active wings; each parent must carry a MeshFilter.
        if (Information.aircraftIndex == 3)
        {
            AeroSurface[] tempTfs = FindObjectsOfType<AeroSurface>(true);
            for (int i = 0; i < tempTfs.Length; i++)
            {
                if (tempTfs[i].gameObject.tag == "Wing" && tempTfs[i].gameObject.activeInHierarchy)
                {
                    Vector3 size = tempTfs[i].transform.parent.GetComponent<MeshFilter>().mesh.bounds.size;
                    Vector3 scale = tempTfs[i].transform.parent.lossyScale;
                    float area = size.x * scale.x * size.z * scale.z;
                    //计算传入的弦长系数
                    print(tempTfs[i].gameObject.name);
                    tempTfs[i].Config.chord = 1f * (1 - ((1 - area / 5.55f) / 5f));
                }

            }
        }
        else if (Information.aircraftIndex == 2)
        {
            AeroSurface[] tempTfs = FindObjectsOfType<AeroSurface>(true);
            for (int i = 0; i < tempTfs.Length; i++)
            {
                if (tempTfs[i].gameObject.tag == "Wing" && tempTfs[i].gameObject.activeInHierarchy)
                {
                    Vector3 size = tempTfs[i].transform.parent.GetComponent<MeshFilter>().mesh.bounds.size;
                    Vector3 scale = tempTfs[i].transform.parent.lossyScale;
                    float area = size.x * scale.x * size.z * scale.z;
                    //计算传入的弦长系数
                    print(tempTfs[i].gameObject.name);
                    // Same formula with k 1.4 and a 11.23; area 11.23 gives a chord of 1.4.
                    tempTfs[i].Config.chord = 1.4f * (1 - ((1 - area / 11.23f) / 5f));
                }

            }
        }
        else if (Information.aircraftIndex == 1)
        {
            AeroSurface[] tempTfs = FindObjectsOfType<AeroSurface>(true);
            for (int i = 0; i < tempTfs.Length; i++)
            {
                if (tempTfs[i].gameObject.tag == "Wing" && tempTfs[i].gameObject.activeInHierarchy)
                {
                    Vector3 size = tempTfs[i].transform.parent.GetComponent<MeshFilter>().mesh.bounds.size;
                    Vector3 scale = tempTfs[i].transform.parent.lossyScale;
                    float area = size.x * scale.x * size.z * scale.z;
                    //计算传入的弦长系数
                    print(tempTfs[i].gameObject.name);
                    // k 1.4 and a 13.3; area 6.65 gives 1.4 * (1 - 0.5 / 5) = 1.26.
                    tempTfs[i].Config.chord = 1.4f * (1 - ((1 - area / 13.3f) / 5f));
                }

            }
        }
        else
        {
            AeroSurface[] tempTfs = FindObjectsOfType<AeroSurface>(true);
            for (int i = 0; i < tempTfs.Length; i++)
            {
                if (tempTfs[i].gameObject.tag == "Wing" && tempTfs[i].gameObject.activeInHierarchy)
                {
                    Vector3 size = tempTfs[i].transform.parent.GetComponent<MeshFilter>().mesh.bounds.size;
                    Vector3 scale = tempTfs[i].transform.parent.lossyScale;
                    float area = size.x * scale.x * size.z * scale.z;
                    //计算传入的弦长系数
                    print(tempTfs[i].gameObject.name);
                    // Any other body index, including 0, uses k 1.8 and a 10.47.
                    tempTfs[i].Config.chord = 1.8f * (1 - ((1 - area / 10.47f) / 5f));
                }
            }
        }
    }


    //根据二级菜单序号切换场景
    public void Select1(int index)
    {
        // index is a position in the option list for the current raceIndex and difficulty; the
        // tables below turn it into Information.sceneIndex, and an index past a table leaves
        // sceneIndex unchanged.
        print("index" + index.ToString());

        Information.trackIndex = index;
        if (Information.mode == 0)
        {
            // Mode 0 with "极限钻圈": positions 0-3 give scene 0, 4-6 give 1, 7-9 give 2, 10 gives 0
            // ("E-RD11-雪山"), and 11-12 give 2.
            if (raceIndex == 0)
            {
                //根据list序号判断应该加载的场景
                if (index < 4)
                {
                    //雪山
                    Information.sceneIndex = 0;
                }
                else if (index < 7)
                {
                    //陆地
                    Information.sceneIndex = 1;
                }
                else if (index < 10)
                {
                    //海岛
                    Information.sceneIndex = 2;
                }
                else if (index < 11)
                {
                    //雪山
                    Information.sceneIndex = 0;
                }
                else if (index < 13)
                {
                    //海岛
                    Information.sceneIndex = 2;
                }
            }
            else if (raceIndex == 1)
            {
                //根据list序号判断应该加载的场景
                if (index < 3)
                {
                    // Mode 0 with raceIndex 1: positions 0-2 give 3, 3-6 give 4, 7-9 give 5, 10-11
                    // give 3 again, and 12-13 give 6.
                    Information.sceneIndex = 3;
                }
                else if (index < 7)
                {
                    Information.sceneIndex = 4;
                }
                else if (index < 10)
                {
                    Information.sceneIndex = 5;
                }
                else if (index < 12)
                {
                    Information.sceneIndex = 3;
                }
                else if (index < 14)
                {
                    Information.sceneIndex = 6;
                }
            }
            else if (raceIndex == 2)
            {
                // 强强对抗
                Information.sceneIndex = 7;
            }
        }
        else
        {
            // Medium and hard share these tables because their lists line up: raceIndex 0 gives 0
            // for positions 0-3, 1 for 4-6 and 2 for 7-11.
            if (raceIndex == 0)
            {
                //根据list序号判断应该加载的场景
                if (index < 4)
                {
                    //雪山
                    Information.sceneIndex = 0;
                }
                else if (index < 7)
                {
                    //陆地
                    Information.sceneIndex = 1;
                }
                else if (index < 10)
                {
                    //海岛
                    Information.sceneIndex = 2;
                }
                else if (index < 12)
                {
                    //海岛
                    Information.sceneIndex = 2;
                }
            }
            else if (raceIndex == 1)
            {
                //根据list序号判断应该加载的场景
                if (index < 3)
                {
                    // raceIndex 1 here: positions 0-2 give 3, 3-6 give 4, 7-9 give 5, and 10-11
                    // give 6.
                    Information.sceneIndex = 3;
                }
                else if (index < 7)
                {
                    Information.sceneIndex = 4;
                }
                else if (index < 10)
                {
                    Information.sceneIndex = 5;
                }
                else if (index < 12)
                {
                    Information.sceneIndex = 6;
                }
            }
            else if (raceIndex == 2)
            {
                // 强强对抗
                Information.sceneIndex = 7;
            }

        }
    }

    //开始按钮
    public void StartGame()
    {
        // Nothing happens without at least one slot.
        if (slotCount > 0)
        {
            if (isVR == false)
            {
                menuCanvas.SetActive(false);
                // A default loading sprite is set first and each sceneIndex branch then sets its
                // own, so loadsm.saidaos needs at least six sprites; scene indexes 6 and 7 reuse
                // sprite 5.
                loadSceneManage.loadingImage.transform.GetChild(0).GetComponent<Image>().sprite = loadsm.saidaos[0];

                // Note that sceneIndex 5 maps to "Stunt12D" and 3 to "Stunt22D"; any value outside
                // 0-7 requests no scene, though isTiaozhuan is still set.
                if (Information.sceneIndex == 0)
                {
                    loadSceneManage.loadingScene("XueShan2D");//加载界面
                    loadSceneManage.loadingImage.transform.GetChild(0).GetComponent<Image>().sprite = loadsm.saidaos[0];

                }

                else if (Information.sceneIndex == 1)
                {
                    loadSceneManage.loadingScene("Tejidao2D");//加载界面
                    loadSceneManage.loadingImage.transform.GetChild(0).GetComponent<Image>().sprite = loadsm.saidaos[1];

                }

                else if (Information.sceneIndex == 2)
                {
                    loadSceneManage.loadingScene("HaiDaoJiDi2D");//加载界面
                    loadSceneManage.loadingImage.transform.GetChild(0).GetComponent<Image>().sprite = loadsm.saidaos[2];

                }

                else if (Information.sceneIndex == 5)
                {
                    loadSceneManage.loadingScene("Stunt12D");//加载界面
                    loadSceneManage.loadingImage.transform.GetChild(0).GetComponent<Image>().sprite = loadsm.saidaos[3];

                }

                else if (Information.sceneIndex == 3)
                {
                    loadSceneManage.loadingScene("Stunt22D");//加载界面
                    loadSceneManage.loadingImage.transform.GetChild(0).GetComponent<Image>().sprite = loadsm.saidaos[4];

                }

                else if (Information.sceneIndex == 4)
                {
                    loadSceneManage.loadingScene("Stunt32D");//加载界面
                    loadSceneManage.loadingImage.transform.GetChild(0).GetComponent<Image>().sprite = loadsm.saidaos[5];

                }
                else if (Information.sceneIndex == 6)
                {
                    loadSceneManage.loadingScene("KusaiLake2D");//加载界面
                    loadSceneManage.loadingImage.transform.GetChild(0).GetComponent<Image>().sprite = loadsm.saidaos[5];
                }
                else if (Information.sceneIndex == 7)
                {
                    loadSceneManage.loadingScene("ShaMo");//加载界面
                    loadSceneManage.loadingImage.transform.GetChild(0).GetComponent<Image>().sprite = loadsm.saidaos[5];
                }
                isTiaozhuan = true;
            }
            else
            {

                // VR keeps the menu canvas visible and handles only sceneIndex 0 to 5, with the
                // same scene and sprite pairing as the 2D branch; for 6 and 7 no scene is
                // requested.
                loadSceneManage.loadingImage.transform.GetChild(0).GetComponent<Image>().sprite = loadsm.saidaos[0];

                if (Information.sceneIndex == 0)
                {
                    loadSceneManage.loadingScene("XueShanVR");//加载界面
                    loadSceneManage.loadingImage.transform.GetChild(0).GetComponent<Image>().sprite = loadsm.saidaos[0];

                }

                else if (Information.sceneIndex == 1)
                {
                    loadSceneManage.loadingScene("TejidaoVR");//加载界面
                    loadSceneManage.loadingImage.transform.GetChild(0).GetComponent<Image>().sprite = loadsm.saidaos[1];

                }

                else if (Information.sceneIndex == 2)
                {
                    loadSceneManage.loadingScene("HaiDaoJiDiVR");//加载界面
                    loadSceneManage.loadingImage.transform.GetChild(0).GetComponent<Image>().sprite = loadsm.saidaos[2];

                }

                else if (Information.sceneIndex == 5)
                {
                    loadSceneManage.loadingScene("Stunt1VR");//加载界面
                    loadSceneManage.loadingImage.transform.GetChild(0).GetComponent<Image>().sprite = loadsm.saidaos[3];

                }

                else if (Information.sceneIndex == 3)
                {
                    loadSceneManage.loadingScene("Stunt2VR");//加载界面
                    loadSceneManage.loadingImage.transform.GetChild(0).GetComponent<Image>().sprite = loadsm.saidaos[4];

                }

                else if (Information.sceneIndex == 4)
                {
                    loadSceneManage.loadingScene("Stunt3VR");//加载界面
                    loadSceneManage.loadingImage.transform.GetChild(0).GetComponent<Image>().sprite = loadsm.saidaos[5];

                }

                isTiaozhuan = true;
            }

        }

    }



    // 规则
    public List<Rule> rules = new List<Rule>();
    /// <summary>
    /// totalRule is the rule view's root; menuList holds the objects hidden while it is open
    /// outside VR.
    /// </summary>
    public GameObject totalRule;
    public List<GameObject> menuList = new List<GameObject>();
    //初始化缩略页码
    public void InitPageNum()
    {
        // Appends each rule's page objects without clearing, so a second call doubles every page
        // count; pageIndex restarts at 0.
        for (int i = 0; i < rules.Count; i++)
        {
            for (int j = 0; j < rules[i].pageParent.transform.childCount; j++)
            {
                rules[i].rulePageList.Add(rules[i].pageParent.transform.GetChild(j).gameObject);
            }
            rules[i].pageIndex = 0;
        }
    }

    //点击规则按钮
    public void OnClickRule()
    {
        // Shows only the rule for raceIndex and refreshes its label, e.g. pageIndex 0 with 4 pages
        // shows "1/4".
        for (int i = 0; i < rules.Count; i++)
        {
            rules[i].ruleObj.SetActive(false);
        }
        rules[raceIndex].ruleObj.SetActive(true);
        rules[raceIndex].pageText.text = (rules[raceIndex].pageIndex + 1).ToString() + "/" + rules[raceIndex].rulePageList.Count.ToString();
    }
    //点击增页和页码设置
    public void OnClickUpdateRulePage(bool isLeft)
    {
        // isLeft false steps back and true steps forward; at either end the method returns without
        // touching the label, e.g. with 4 pages and pageIndex 3, true returns at once. Every page
        // is hidden before the new one is shown.
        if (isLeft == false)
        {
            if (rules[raceIndex].pageIndex > 0)
            {
                rules[raceIndex].pageIndex--;
                for (int i = 0; i < rules[raceIndex].rulePageList.Count; i++)
                {
                    rules[raceIndex].rulePageList[i].SetActive(false);
                }
                if (rules[raceIndex].pageIndex < rules[raceIndex].rulePageList.Count)//安全范围内指定本页码
                {
                    rules[raceIndex].rulePageList[rules[raceIndex].pageIndex].SetActive(true);
                }
            }
            else
            {
                return;
            }
        }
        else
        {
            if (rules[raceIndex].pageIndex < rules[raceIndex].rulePageList.Count - 1)
            {
                rules[raceIndex].pageIndex++;
                for (int i = 0; i < rules[raceIndex].rulePageList.Count; i++)
                {
                    rules[raceIndex].rulePageList[i].SetActive(false);
                }
                if (rules[raceIndex].pageIndex < rules[raceIndex].rulePageList.Count)//安全范围内指定本页码
                {

                    rules[raceIndex].rulePageList[rules[raceIndex].pageIndex].SetActive(true);
                }
            }
            else
            {
                return;
            }
        }
        rules[raceIndex].pageText.text = (rules[raceIndex].pageIndex + 1).ToString() + "/" + rules[raceIndex].rulePageList.Count.ToString();
    }
    //打开规则界面
    public void OnClickOpenRule()
    {
        // Refreshes the label but does not change which page object is visible.
        totalRule.SetActive(true);
        rules[raceIndex].pageText.text = (rules[raceIndex].pageIndex + 1).ToString() + "/" + rules[raceIndex].rulePageList.Count.ToString();
        // Outside VR the menu objects are hidden while the rules are open and restored by
        // OnClickCloseRule.
        if (isVR == false)
        {
            for (int i = 0; i < menuList.Count; i++)
            {
                menuList[i].SetActive(false);
            }
        }
    }
    //关闭规则界面
    public void OnClickCloseRule()
    {
        totalRule.SetActive(false);
        if (isVR == false)
        {
            for (int i = 0; i < menuList.Count; i++)
            {
                menuList[i].SetActive(true);
            }
        }
    }
    //结束程序
    public void Quit()
    {
        Application.Quit();
    }
    //返回主界面
    public void Quict()
    {
        // Goes through loadSceneManage rather than quitting; Update calls it on the "MainMenu"
        // action.
        loadSceneManage.loadingScene("MainPage");
    }

    //释放资源
    public void OnApplicationQuit()
    {

        // Walks every running process and kills those whose names contain either of the two
        // fragments tested below. GetProcesses is called again on every pass, so the try and
        // continue skip an index that the new snapshot no longer has.
        for (int i = 0; i < Process.GetProcesses().Length; i++)
        {

            System.Diagnostics.Process proc = new Process();
            try
            {
                proc = Process.GetProcesses()[i];
            }
            catch
            {
                continue;
            }
            if (proc.ProcessName.Contains("vrserver"))
            {
                print("关闭服务");
                proc.Kill();


            }
            if (proc.ProcessName.Contains("steam"))
            {
                print("关闭steam");
                proc.Kill();
            }
        }
        // A third name is handled in Delay half a second later, and Delay then schedules Exit
        // after another half second.
        Invoke("Delay", 0.5f);
    }

    void Delay()
    {
        try
        {
            for (int i = 0; i < Process.GetProcesses().Length; i++)
            {
                Process proce = Process.GetProcesses()[i];
                // Only the first matching process is killed before the loop breaks; any exception
                // ends the pass silently, and Exit is still scheduled.
                if (proce.ProcessName.Contains("vrmonitor"))
                {
                    print("模拟器");
                    proce.Kill();
                    break;

                }


            }
        }
        catch
        {

        }
        Invoke("Exit", 0.5f);
    }
    public void Exit()
    {
        Application.Quit();
    }

}
