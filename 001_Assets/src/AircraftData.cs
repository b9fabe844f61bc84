/*
 * Runs the race front end of a Unity scene. It has a main menu that leads to a saved
 * practice-setting list, a grade record list with a detail view, a free-form settings editor with
 * two flight slots, and a group flow that confirms a preset race group's track before starting.
 * Start loads track pools from scene info, optionally prepares the group and SelectWayPanel UI by
 * path lookup, then wires the buttons and dropdowns in InitUI. Current choices live in instance
 * fields and in the static mode, flyMode and flyMode2 indices, which the option builders and
 * preview updaters read. Server requests run as coroutines on the NetworkManager held in ceShi,
 * and starting a run writes currentPracticeSetting.json under StreamingAssets before loading the
 * EditPlane scene.
 */
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RaceManage : MonoBehaviour
{
    /// <summary>
    /// Network helper, re-resolved with FindObjectOfType in InitUI. DownLoadGradeList and
    /// DownLoadSettingList return early when it is null. The upload, delete, save and launch paths
    /// use it directly.
    /// </summary>
    public NetworkManager ceShi;
    public GameObject mainUI;
    public Image titleImage;
    public Sprite titleBaseVersionSprite;
    public Sprite titleSpriteNoVersionSprite;
    public Button practiceBt;
    public Button recordBt;
    public Button closeMainUIBt;
    public Text userNameText;
    public GameObject recordPanel;
    public Button recordReturnBt;
    public GameObject recordContent;
    /// <summary>
    /// Rows per record page. UpdateRecordList divides the record count by this value, so it must
    /// stay above zero.
    /// </summary>
    public int perRecordPageNum = 10;
    public int recordPageIndex = 0;
    public GameObject recordModulePrefab;
    public Text recordPageText;
    public Button recordLeftArrow;
    public Button recordRightArrow;
    /// <summary>
    /// Source rows for UpdateRecordList. Each page shows the slice from recordPageIndex *
    /// perRecordPageNum onward.
    /// </summary>
    public List<AircraftGrade> aircraftGradeList = new List<AircraftGrade>();
    public GameObject detailRecordPanel;
    public Button detailRecordReturnBt;
    public AircraftGrade currentGrade;
    public Button upLoadGradeBt;
    public GameObject practicePanel;
    public Button addPracticeBt;
    public Button practiceReturnBt;
    public GameObject practiceContent;
    public int perPageNum = 10;
    public int pageIndex = 0;
    public GameObject modulePrefab;
    public Text pageText;
    public Button leftArrow;
    public Button rightArrow;
    /// <summary>
    /// Difficulty sprites, indexed by the 0–2 value that ModeStringToInt and the mode fields
    /// produce. The record and setting rows index it without a range check, so it needs at least
    /// three entries.
    /// </summary>
    public List<Sprite> modeImageSpriteList = new List<Sprite>();
    public List<GameObject> modeShowList = new List<GameObject>();
    public GameObject settingPanel;
    public Button settingReturnBt;
    public Text modeText;
    public Image modeImage;
    /// <summary>
    /// Per-difficulty preview sprites for the free-form editor. Each is read at the same position
    /// as the matching name list, so names and sprites must stay in the same order.
    /// </summary>
    public List<Sprite> trackSprites = new List<Sprite>();
    public List<Sprite> normaltrackSprites = new List<Sprite>();
    public List<Sprite> mediumtrackSprites = new List<Sprite>();
    public List<Sprite> difficulttrackSprites = new List<Sprite>();
    /// <summary>
    /// Lists with suffix 1 serve task index 1 and lists with suffix 2 serve task index 2. Lists
    /// without a suffix serve task 0, in both TryGetTrackSpriteTable and UpdateTrackImage.
    /// </summary>
    public List<Sprite> normaltrackSprites1 = new List<Sprite>();
    public List<Sprite> mediumtrackSprites1 = new List<Sprite>();
    public List<Sprite> difficulttrackSprites1 = new List<Sprite>();
    public List<Sprite> normaltrackSprites2 = new List<Sprite>();
    public List<Sprite> mediumtrackSprites2 = new List<Sprite>();
    public List<Sprite> difficulttrackSprites2 = new List<Sprite>();
    public InputField minuteInputField;
    public InputField secondInputField;
    public Image flyModeImage;
    public PracticeSettings uploadPracticeSetting = new PracticeSettings();
    public Button selectDriveBt;
    public GameObject selectDrivePanel;
    public Button unSelectDriveBt;
    public GameObject unSelectDrivePanel;
    public Dropdown modeDropDown;
    public Dropdown flyModeDropDown;
    public Dropdown taskDropdown;
    public Dropdown trackDropdown;
    public Dropdown trackDropdown1;
    public Dropdown trackDoubleTaskDropdown1;
    public Image trackImage;
    public Image flyModeImage2;
    public Dropdown flyModeDropDown2;
    public Dropdown taskDropdown2;
    public Dropdown trackDropdown2;
    public Dropdown trackDropdown12;
    public Dropdown trackDoubleTaskDropdown2;
    public Image trackImage2;
    /// <summary>
    /// Track name lists that pair by position with the sprite lists above. UpdateTrackImage and
    /// FindTrackSprite turn a caption into a sprite through IndexOf on these lists.
    /// </summary>
    public List<string> normalOptionsList = new List<string>();
    public List<string> mediumOptionsList = new List<string>();
    public List<string> difficultOptionsList = new List<string>();
    public List<string> normalOptions1List = new List<string>();
    public List<string> mediumOptions1List = new List<string>();
    public List<string> difficultOptions1List = new List<string>();
    public List<string> normalOptions2List = new List<string>();
    public List<string> mediumOptions2List = new List<string>();
    public List<string> difficultOptions2List = new List<string>();
    /// <summary>
    /// Track pools that fill the free-form dropdowns. A, B and C stand for task index 0, 1 and 2,
    /// crossed with difficulty. InitRaceData fills or aliases them, and GetTrackOptionsForMode
    /// copies from them.
    /// </summary>
    public List<string> easyAList = new List<string>();
    public List<string> easyBList = new List<string>();
    public List<string> easyCList = new List<string>();
    public List<string> mediumAList = new List<string>();
    public List<string> mediumBList = new List<string>();
    public List<string> mediumCList = new List<string>();
    public List<string> difficultAList = new List<string>();
    public List<string> difficultBList = new List<string>();
    public List<string> difficultCList = new List<string>();

    /// <summary>
    /// Design difficulty index, 0–2. It is static, so every RaceManage instance shares it and it
    /// keeps its value across scene loads for the life of the process.
    /// </summary>
    public static int mode = 0;
    /// <summary>
    /// Difficulty index of the first flight in the free-form editor. It selects which A/B/C pool
    /// and which sprite list apply.
    /// </summary>
    public static int flyMode = 0;
    public static int flyMode2 = 0;

    /// <summary>
    /// Group flow switches. useGroupMode makes Start build the group UI and lets OnClickPractice
    /// open group selection. The lock flags make the SelectWayPanel design time, design mode and
    /// task controls read-only.
    /// </summary>
    [Header("赛事组别")]
    public bool useGroupMode = true;
    public bool lockDesignTimeInput = true;
    public bool lockDesignModeDropdown = true;
    public List<GameObject> selectWayModeShowList = new List<GameObject>();
    public bool lockDriveTaskDropdown = true;

    /// <summary>
    /// Task text that ApplyDriveTaskDropdowns actually selected for group flight 1. It is empty
    /// when the group has no flight.
    /// </summary>
    public string driveTaskName = "";
    public string driveTaskName2 = "";

    /// <summary>
    /// One track dropdown per task under Drive/mode/Track, kept in child order. Position i is the
    /// dropdown shown for task index i.
    /// </summary>
    public List<Dropdown> driveTrackDropdowns = new List<Dropdown>();
    public List<Dropdown> driveTrackDropdowns2 = new List<Dropdown>();
    /// <summary>
    /// Track picked for group flight 1. FillTrackDropdowns sets it to the first candidate, and
    /// OnDriveTrackValueChanged updates it when the user chooses another.
    /// </summary>
    public string driveTrackName = "";
    public string driveTrackName2 = "";
    /// <summary>
    /// Behaviour switches for the group flow. They control preview aspect, hiding previews that
    /// have no sprite, loading EditPlane after saving, deleting old aircraft files before a run,
    /// and hiding SelectWayPanel once it is resolved.
    /// </summary>
    public bool fitSelectWayTrackImageAspect = true;
    public bool hideSelectWayTrackImageWhenMissing = true;
    public bool jumpToEditPlaneAfterSave = true;
    public bool clearAircraftFilesBeforeStart = true;
    public bool hideSelectWayPanelOnStart = true;

    /// <summary>
    /// Server setting list that UpdateSettingList pages through.
    /// </summary>
    public PracticeList practiceList;
    /// <summary>
    /// Setting that the next run uses. OpenSoft, WriteNewuuId and SaveGroupSettingAndStart copy or
    /// serialize it.
    /// </summary>
    public PracticeSettings currentPracticeSetting;
    public GameObject deletePrompt;
    public Button deleteSureButton;
    public Text deletePromptText;
    // 组别选择 UI
    public GameObject groupSelectUI;
    /// <summary>
    /// Parent of the group buttons. BuildGroupButtons clones its first child as a template and then
    /// replaces all of its children.
    /// </summary>
    public Transform groupSelectLayout;
    public GameObject groupItemPrefab;
    public Button groupSelectCloseBt;
    public TMPro.TMP_Text groupSelectTitleText;
    public string groupSelectTitle = "请选择组别";
    public List<Sprite> groupSprites = new List<Sprite>();

    // 赛事组别列表（从 SceneInfo.json 读取）
    public List<BuildPublisher.RaceGroupInfo> raceGroups = new List<BuildPublisher.RaceGroupInfo>();

    // 赛道确认 (SelectWayPanel) UI
    public GameObject selectWayPanel;
    public TMPro.TMP_Text groupNameText;
    public Button selectWayReturnBt;
    public InputField designMinuteInputField;
    public InputField designSecondInputField;
    public Dropdown designModeDropdown;
    public bool hideDesignModeDropdown = false;
    public Image selectWayModeImage;

    public GameObject selectWayDrivePanel;
    public GameObject selectWayUnSelectDrivePanel;
    public GameObject selectWayUnSelectDriveBt;
    public GameObject selectWaySelectDriveBt;
    public bool selectWayNoDrive = false;
    public GameObject flyTwiceIcon;
    public GameObject driveModeNode;
    public GameObject driveMode2Node;
    public GameObject driveNumImg;
    public GameObject driveNumImg2;

    public Dropdown driveTaskDropdown;
    public Dropdown driveTaskDropdown2;
    public Image selectWayTrackImage;
    public Image selectWayTrackImage2;
    /// <summary>
    /// Which group preview, 0 or 1, may be visible. ApplySelectWayTrackImage hides the other one.
    /// </summary>
    public int activeTrackPreviewIndex = 0;
    public Button selectWaySaveAndStartBt;

    /// <summary>
    /// Group chosen in OnSelectGroup. The SelectWayPanel refresh methods and
    /// BuildPracticeSettingFromGroup read it.
    /// </summary>
    public BuildPublisher.RaceGroupInfo currentGroup;
    private GameObject groupItemTemplate;
    /// <summary>
    /// Items built by the last BuildGroupButtons call. Its running count also picks the background
    /// sprite for each new item.
    /// </summary>
    private readonly List<GroupItem> groupItems = new List<GroupItem>();

    public Toggle toggleDriveSameTwice;
    public Image driveTwiceImage;
    public Sprite driveTwiceSpriteActive;
    public Sprite driveTwiceSpriteDisabled;
    public Image driveTwiceX;
    public Toggle toggle1;
    public Toggle toggle2;
    public Image toggle2X;
    public TMPro.TMP_Text txt_versionCode;
    public Button saveSettingBt;
    public Button saveSettingAndStartBt;
    public Image Race2Image1;
    public Sprite Race2Image1EnableSprite;
    public Sprite Race2Image1DisableSprite;
    public Image Race2Image2;
    public Sprite Race2Image2EnableSprite;
    public Sprite Race2Image2DisableSprite;
    public Image Race2Image3;
    public Sprite Race2Image3EnableSprite;
    public Sprite Race2Image3DisableSprite;

    /// <summary>
    /// Maps a scene index to a loading-background index. Scenes 0 and 1 give 0, 2 gives 1, 3 and 5
    /// give 2, and 4 gives 3. Any other value falls back to 0.
    /// </summary>
    private int GetImageIndexBySceneIndex(int sceneIndex)
    {
        if (sceneIndex == 0 || sceneIndex == 1)
        {
            return 0;
        }
        else if (sceneIndex == 2)
        {
            return 1;
        }
        else if (sceneIndex == 3 || sceneIndex == 5)
        {
            return 2;
        }
        else if (sceneIndex == 4)
        {
            return 3;
        }

        return 0; // 默认背景
    }

    /// <summary>
    /// Routes scene names through GetImageIndexBySceneIndex. "EditPlane" goes through index 2 and
    /// yields 1, the two menu names go through index 1 and yield 0, and unknown names yield 0.
    /// </summary>
    private int GetImageIndexBySceneName(string sceneName)
    {
        if (sceneName == "EditPlane")
        {
            return GetImageIndexBySceneIndex(2);
        }
        else if (sceneName == "StartMenu2D" || sceneName == "MainPage")
        {
            return GetImageIndexBySceneIndex(1);
        }
        else
        {
            return 0; // 默认背景
        }
    }

    /// <summary>
    /// InitRaceData must run before InitUI, because InitUI calls OnTaskChanged and OnTask2Changed,
    /// which fill the dropdowns from the track pools. The group panels are resolved before InitUI
    /// wires the shared controls.
    /// </summary>
    private void Start()
    {
        StaticHolder.FlyTwiceThisTime = false;
        InitRaceData();
        if (useGroupMode)
        {
            InitGroupSelectUI();
            InitSelectWayPanel();
        }
        InitUI();
        LoadVersionCode();
    }

    /// <summary>
    /// Shows the version text only in department or pro builds. File.ReadAllText throws when
    /// VersionCode.txt is missing, and nothing here catches that.
    /// </summary>
    private void LoadVersionCode()
    {
        if (NetworkManager.isDepartmentMode || NetworkManager.isProDLC)
        {
            string versionPath = System.IO.Path.Combine(Application.streamingAssetsPath, "VersionCode.txt");
            txt_versionCode.text = "版本号:" + System.IO.File.ReadAllText(versionPath);
        }
        else
        {
            txt_versionCode.text = "";
        }
    }

    /// <summary>
    /// The UpdateImage adapters match the int signature of Dropdown.onValueChanged and ignore the
    /// index. The 00, 01 and 20 variants refresh the flight 1 preview, and the 10, 11 and 21
    /// variants refresh the flight 2 preview.
    /// </summary>
    private void UpdateImage00(int i)
    {
        UpdateTrackImage();
    }

    private void UpdateImage01(int i)
    {
        UpdateTrackImage();
    }

    private void UpdateImage10(int i)
    {
        UpdateTrackImage2();
    }

    private void UpdateImage11(int i)
    {
        UpdateTrackImage2();
    }

    private void UpdateImage20(int i)
    {
        UpdateTrackImage();
    }

    private void UpdateImage21(int i)
    {
        UpdateTrackImage2();
    }

    /// <summary>
    /// Runs when flight 1's task 0 dropdown changes. It rebuilds the flight 2 lists so flight 2
    /// cannot offer the track flight 1 just took. Listener10 is detached first because restoring
    /// the caption can set trackDropdown2.value, and that would rebuild flight 1 and bounce back.
    /// The caption text is passed as the target so flight 2 keeps its current pick.
    /// </summary>
    private void Listener00(int i)
    {
        trackDropdown2.onValueChanged.RemoveListener(Listener10);
        if (trackDropdown2.gameObject.activeInHierarchy)
        {
            trackDropdown2.onValueChanged.RemoveListener(UpdateImage10);
            UpdateTrackDropdownOptions2(trackDropdown2.captionText.text);
            trackDropdown2.onValueChanged.AddListener(UpdateImage10);
        }
        trackDropdown2.onValueChanged.AddListener(Listener10);
    }

    /// <summary>
    /// Same cross-update as Listener00, for task 1. A change in trackDropdown1 rebuilds flight 2
    /// while Listener11 and UpdateImage11 are off trackDropdown12, then reattaches them.
    /// </summary>
    private void Listener01(int i)
    {
        trackDropdown12.onValueChanged.RemoveListener(Listener11);
        if (trackDropdown12.gameObject.activeInHierarchy)
        {
            trackDropdown12.onValueChanged.RemoveListener(UpdateImage11);
            UpdateTrackDropdownOptions2(trackDropdown12.captionText.text);
            trackDropdown12.onValueChanged.AddListener(UpdateImage11);
        }
        trackDropdown12.onValueChanged.AddListener(Listener11);
    }

    /// <summary>
    /// Reverse direction for task 0. A change in flight 2's trackDropdown2 rebuilds the flight 1
    /// lists with Listener00 detached, so the two listeners do not trigger each other.
    /// </summary>
    private void Listener10(int i)
    {
        trackDropdown.onValueChanged.RemoveListener(Listener00);
        if (trackDropdown.gameObject.activeInHierarchy)
        {
            trackDropdown.onValueChanged.RemoveListener(UpdateImage00);
            UpdateTrackDropdownOptions(trackDropdown.captionText.text);
            trackDropdown.onValueChanged.AddListener(UpdateImage00);
        }
        trackDropdown.onValueChanged.AddListener(Listener00);
    }

    /// <summary>
    /// Reverse direction for task 1. A change in trackDropdown12 rebuilds flight 1 while
    /// trackDropdown1 has Listener01 removed, keeping trackDropdown1's current caption as the
    /// target.
    /// </summary>
    private void Listener11(int i)
    {
        trackDropdown1.onValueChanged.RemoveListener(Listener01);
        if (trackDropdown1.gameObject.activeInHierarchy)
        {
            trackDropdown1.onValueChanged.RemoveListener(UpdateImage01);
            UpdateTrackDropdownOptions(trackDropdown1.captionText.text);
            trackDropdown1.onValueChanged.AddListener(UpdateImage01);
        }
        trackDropdown1.onValueChanged.AddListener(Listener01);
    }

    /// <summary>
    /// Registered on trackDoubleTaskDropdown1, the flight 1 task 2 dropdown. It rebuilds flight 2
    /// with Listener12 and UpdateImage21 detached from trackDoubleTaskDropdown2 during the rebuild.
    /// </summary>
    private void Listener02(int i)
    {
        trackDoubleTaskDropdown2.onValueChanged.RemoveListener(Listener12);
        if (trackDoubleTaskDropdown2.gameObject.activeInHierarchy)
        {
            trackDoubleTaskDropdown2.onValueChanged.RemoveListener(UpdateImage21);
            UpdateTrackDropdownOptions2(trackDoubleTaskDropdown2.captionText.text);
            trackDoubleTaskDropdown2.onValueChanged.AddListener(UpdateImage21);
        }
        trackDoubleTaskDropdown2.onValueChanged.AddListener(Listener12);
    }

    /// <summary>
    /// Registered on trackDoubleTaskDropdown2, the flight 2 task 2 dropdown. It rebuilds flight 1
    /// while Listener02 is detached from trackDoubleTaskDropdown1.
    /// </summary>
    private void Listener12(int i)
    {
        trackDoubleTaskDropdown1.onValueChanged.RemoveListener(Listener02);
        if (trackDoubleTaskDropdown1.gameObject.activeInHierarchy)
        {
            trackDoubleTaskDropdown1.onValueChanged.RemoveListener(UpdateImage20);
            UpdateTrackDropdownOptions(trackDoubleTaskDropdown1.captionText.text);
            trackDoubleTaskDropdown1.onValueChanged.AddListener(UpdateImage20);
        }
        trackDoubleTaskDropdown1.onValueChanged.AddListener(Listener02);
    }

    /// <summary>
    /// Rebuilds the flight 1 lists with no target, so no earlier selection is restored by name.
    /// </summary>
    private void OnDropdownClicked()
    {
        Debug.Log("OnDropdownClicked------刷新内容");
        UpdateTrackDropdownOptions("");
    }

    /// <summary>
    /// When on, it forces the second-flight toggle off. The explicit Invoke(false) runs
    /// ToggleRace2(false) even if toggle2 was already off, because setting isOn to an unchanged
    /// value raises no event. When off, it only makes toggle2 usable again and swaps the sprites.
    /// </summary>
    private void ToggleDriveSameTwice(bool arg0)
    {
        if (arg0)
        {
            toggle2.isOn = false;
            toggle2.onValueChanged.Invoke(false);
            driveTwiceImage.sprite = driveTwiceSpriteActive;
            toggle2X.gameObject.SetActive(true);
            driveTwiceX.gameObject.SetActive(false);
        }
        else
        {
            toggle2.interactable = true;
            driveTwiceImage.sprite = driveTwiceSpriteDisabled;
            toggle2X.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Turns the second flight slot on or off. Off stores "-" in the second-flight fields, the
    /// marker used throughout for "no flight". It then shows the flight 1 preview and clears flight
    /// 2's dropdowns. On forces fly-same-twice off, builds flight 2's lists with flight 1's tracks
    /// excluded, and shows the flight 2 preview.
    /// </summary>
    private void ToggleRace2(bool arg0)
    {
        SetRace2Dropdown(arg0);
        if (!arg0)
        {
            uploadPracticeSetting.flyMode2 = "-";
            uploadPracticeSetting.task2 = "-";
            uploadPracticeSetting.trackName2 = "-";
            Race2Image1.sprite = Race2Image1DisableSprite;
            Race2Image2.sprite = Race2Image2DisableSprite;
            Race2Image3.sprite = Race2Image3DisableSprite;
            trackImage.enabled = true;
            trackImage2.enabled = false;
            driveTwiceX.gameObject.SetActive(false);
            ClearTrackDropdownOptions2();
        }
        else
        {
            Race2Image1.sprite = Race2Image1EnableSprite;
            Race2Image2.sprite = Race2Image2EnableSprite;
            Race2Image3.sprite = Race2Image3EnableSprite;
            trackImage.enabled = false;
            trackImage2.enabled = true;
            driveTwiceX.gameObject.SetActive(true);
            toggle2X.gameObject.SetActive(false);
            // Invoke comes before isOn so ToggleDriveSameTwice(false) runs even if the toggle is
            // already off.
            toggleDriveSameTwice.onValueChanged.Invoke(false);
            toggleDriveSameTwice.isOn = false;
            UpdateTrackDropdownOptions2("");
            UpdateTrackImage2();
        }
    }

    /// <summary>
    /// Makes the flight 2 controls interactive or not, and shows or hides its preview object along
    /// with them.
    /// </summary>
    private void SetRace2Dropdown(bool b)
    {
        flyModeDropDown2.interactable = b;
        taskDropdown2.interactable = b;
        trackDropdown2.interactable = b;
        trackDropdown12.interactable = b;
        trackImage2.gameObject.SetActive(b);
    }

    public void ChangeToggle()
    {

    }

    /// <summary>
    /// Fills the A/B/C track pools. With no scene info, each pool becomes the same list object as
    /// the matching Inspector option list, an assignment and not a copy, and groups end empty.
    /// Otherwise the groups come from the data, and the easy, medium and hard tracks of each racing
    /// scene are appended to whatever the pools already hold.
    /// </summary>
    private void InitRaceData()
    {
        BuildPublisher.SceneInfoData sceneInfoData = BuildPublisher.SceneInfoLoader.Load();
        if (sceneInfoData == null)
        {
            easyAList = normalOptionsList;
            easyBList = normalOptions1List;
            easyCList = normalOptions2List;
            mediumAList = mediumOptionsList;
            mediumBList = mediumOptions1List;
            mediumCList = mediumOptions2List;
            difficultAList = difficultOptionsList;
            difficultBList = difficultOptions1List;
            difficultCList = difficultOptions2List;
            raceGroups = new List<BuildPublisher.RaceGroupInfo>();

            Debug.LogWarning("[RaceManage] 未读到 SceneInfo.json，赛事组别为空。");
            return;
        }

        raceGroups = sceneInfoData.GetGroups();
        print("RaceManage 读取到赛事组别 " + raceGroups.Count + " 个");

        // Only scenes flagged IsRacing contribute. A scene listed twice adds its tracks twice,
        // because AddRange does not de-duplicate.
        foreach (BuildPublisher.SceneInfo item in sceneInfoData.scenes)
        {
            if (!item.IsRacing)
            {
                continue;
            }
            // "Through" scenes feed task 0 (A) and "Stunt" scenes feed task 1 (B). Every other
            // raceType string, including empty, feeds task 2 (C).
            if (item.raceType == "Through")
            {
                easyAList.AddRange(item.tracks.easy);
                mediumAList.AddRange(item.tracks.medium);
                difficultAList.AddRange(item.tracks.hard);

            }
            else if (item.raceType == "Stunt")
            {
                easyBList.AddRange(item.tracks.easy);
                mediumBList.AddRange(item.tracks.medium);
                difficultBList.AddRange(item.tracks.hard);
            }
            else
            {
                easyCList.AddRange(item.tracks.easy);
                mediumCList.AddRange(item.tracks.medium);
                difficultCList.AddRange(item.tracks.hard);
            }
        }
    }

    /// <summary>
    /// Wires the main menu, the record and practice lists and the free-form editor. The order
    /// matters: UpdateImage handlers are attached first, the toggles are reset, OnTaskChanged and
    /// OnTask2Changed fill the dropdowns, and the cross-flight Listener handlers are attached last.
    /// Attaching them earlier would let the first fill trigger cross rebuilds.
    /// </summary>
    private void InitUI()
    {
        ceShi = FindObjectOfType<NetworkManager>();
        practiceBt.onClick.AddListener(OnClickPractice);
        recordBt.onClick.AddListener(OnClickRecord);
        recordReturnBt.onClick.AddListener(OnClickReturnMainUI);
        saveSettingBt.onClick.AddListener(SaveSetting);
        saveSettingAndStartBt.onClick.AddListener(SaveSettingAndStart);
        addPracticeBt.onClick.AddListener(OnClickAddPractice);
        practiceReturnBt.onClick.AddListener(OnClickReturnPractice);
        settingReturnBt.onClick.AddListener(OnClickReturnSetting);
        detailRecordReturnBt.onClick.AddListener(OnClickReturnDetailRecord);

        if (selectDriveBt != null)
        {
            selectDriveBt.onClick.AddListener(OnClickSelectDrive);
        }

        if (unSelectDriveBt != null)
        {
            unSelectDriveBt.onClick.AddListener(OnClickUnSelectDrive);
        }

        if (leftArrow != null)
        {
            leftArrow.onClick.AddListener(() => ChangePage(-1));
        }
        if (rightArrow != null)
        {
            rightArrow.onClick.AddListener(() => ChangePage(1));
        }

        if (recordLeftArrow != null)
        {
            recordLeftArrow.onClick.AddListener(() => ChangeRecordPage(-1));
        }
        if (recordRightArrow != null)
        {
            recordRightArrow.onClick.AddListener(() => ChangeRecordPage(1));
        }

        minuteInputField.onEndEdit.AddListener(OnMinuteEndEdit);
        secondInputField.onEndEdit.AddListener(OnSecondEndEdit);

        print("StaticHolder.realName:" + StaticHolder.realName + "--StaticHolder.userName" + StaticHolder.userName);
        if (!string.IsNullOrEmpty(StaticHolder.realName))
        {
            userNameText.text = StaticHolder.realName;
        }
        else
        {
            userNameText.text = StaticHolder.userName;
        }
        // Client and Institution builds use the title without a version sprite, and Enterprise
        // uses the base-version title. Any other edition keeps the sprite set in the scene.
        if (StaticHolder.projectEnum == ProjectEnum.Client || StaticHolder.projectEnum == ProjectEnum.Institution)
        {
            titleImage.sprite = titleSpriteNoVersionSprite;
        }
        else if (StaticHolder.projectEnum == ProjectEnum.Enterprise)
        {
            titleImage.sprite = titleBaseVersionSprite;
        }


        if (modeDropDown != null)
        {
            modeDropDown.onValueChanged.AddListener(SelectMode);
        }
        if (flyModeDropDown != null)
        {
            flyModeDropDown.onValueChanged.AddListener(SelectFlyMode);
        }
        if (taskDropdown != null)
        {
            // Department and pro builds drop the third task option. RemoveAt(2) needs at least
            // three options in the dropdown.
            if (NetworkManager.isDepartmentMode || NetworkManager.isProDLC)
            {
                taskDropdown.options.RemoveAt(2);
            }
            taskDropdown.onValueChanged.AddListener(OnTaskChanged);
        }

        if (trackDropdown != null)
        {
            trackDropdown.onValueChanged.AddListener(UpdateImage00);
        }

        if (trackDropdown1 != null)
        {
            trackDropdown1.onValueChanged.AddListener(UpdateImage01);
        }

        if (flyModeDropDown2 != null)
        {
            flyModeDropDown2.onValueChanged.AddListener(SelectFlyMode2);
        }
        if (taskDropdown2 != null)
        {
            if (NetworkManager.isDepartmentMode || NetworkManager.isProDLC)
            {
                taskDropdown2.options.RemoveAt(2);
            }
            taskDropdown2.onValueChanged.AddListener(OnTask2Changed);
        }

        if (trackDropdown2 != null)
        {
            trackDropdown2.onValueChanged.AddListener(UpdateImage10);
        }

        if (trackDropdown12 != null)
        {
            trackDropdown12.onValueChanged.AddListener(UpdateImage11);
        }

        if (trackDoubleTaskDropdown1 != null)
        {
            trackDoubleTaskDropdown1.onValueChanged.AddListener(UpdateImage20);
        }

        if (trackDoubleTaskDropdown2 != null)
        {
            trackDoubleTaskDropdown2.onValueChanged.AddListener(UpdateImage21);
        }
        // Attach the handler, then Invoke(false), then set isOn. The UI starts with fly-same-twice
        // off even if the scene saved it on.
        if (toggleDriveSameTwice != null)
        {
            toggleDriveSameTwice.onValueChanged.AddListener(ToggleDriveSameTwice);
            toggleDriveSameTwice.onValueChanged.Invoke(false);
            toggleDriveSameTwice.isOn = false;
            driveTwiceImage.sprite = driveTwiceSpriteDisabled;
        }

        // Same pattern for the second flight. ToggleRace2(false) runs once at startup and leaves
        // flight 2 empty and disabled.
        if (toggle2 != null)
        {
            toggle2.onValueChanged.AddListener(ToggleRace2);
            toggle2.onValueChanged.Invoke(false);
            toggle2.isOn = false;

        }

        // Calls both task handlers directly so the track dropdowns and previews match the current
        // task selections before the user touches anything.
        OnTaskChanged(taskDropdown != null ? taskDropdown.value : 0);
        OnTask2Changed(taskDropdown2 != null ? taskDropdown2.value : 0);
        DownLoadGradeList();
        // Clears the static submit flag each time this menu initialises.
        if (isSubmitGrade)
        {
            isSubmitGrade = false;
        }

        //重新注册监听
        if (trackDropdown != null)
        {
            trackDropdown.onValueChanged.AddListener(Listener00);
        }

        if (trackDropdown1 != null)
        {
            trackDropdown1.onValueChanged.AddListener(Listener01);
        }


        if (trackDropdown2 != null)
        {
            trackDropdown2.onValueChanged.AddListener(Listener10);
        }

        if (trackDropdown12 != null)
        {
            trackDropdown12.onValueChanged.AddListener(Listener11);
        }

        if (trackDoubleTaskDropdown1 != null)
        {
            trackDoubleTaskDropdown1.onValueChanged.AddListener(Listener02);
        }

        if (trackDoubleTaskDropdown2 != null)
        {
            trackDoubleTaskDropdown2.onValueChanged.AddListener(Listener12);
        }
    }

    /// <summary>
    /// Serialises the current volume from PlaneDataManager to totalSetting.json with Newtonsoft,
    /// indented. Write errors are logged and not rethrown.
    /// </summary>
    public void SaveTotalSetting()
    {
        TotalSetting setting = new TotalSetting();
        setting.volume = PlaneDataManager.Instance.volume;

        string path = Application.streamingAssetsPath + "/totalSetting.json";
        try
        {
            string jsonString = Newtonsoft.Json.JsonConvert.SerializeObject(setting, Newtonsoft.Json.Formatting.Indented);
            System.IO.File.WriteAllText(path, jsonString);
            Debug.Log("设置已保存到 totalSetting.json");
        }
        catch (Exception e)
        {
            Debug.LogError("保存 totalSetting.json 失败: " + e.Message);
        }
    }
    /// <summary>
    /// Writes the current volume out through SaveTotalSetting.
    /// </summary>
    private void InitTotalSetting()
    {
        SaveTotalSetting();
    }

    private void OnMusicSliderChanged(float value)
    {
    }

    private void LoadTotalSettingFromFile()
    {
    }

    /// <summary>
    /// Passes the string straight to Application.OpenURL.
    /// </summary>
    public void OpenURL(string path)
    {
        Application.OpenURL(path);
    }

    public void ChangeAccount()
    {
    }

    public void QuitGame()
    {
    }

    public void Exit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Sends currentGrade as JsonUtility JSON to the add-grade address. The request runs as a
    /// coroutine on this behaviour. The trailing 0 is passed the same way by every request in this
    /// class.
    /// </summary>
    public void UpLoadGrade()
    {
        StartCoroutine(ceShi.Get(Adress.AddGradelist, JsonUtility.ToJson(currentGrade), 0));
    }

    /// <summary>
    /// In department and pro builds the request carries the stored dlcCode. Other builds send an
    /// empty code.
    /// </summary>
    public void DownLoadGradeList()
    {
        if (ceShi == null)
        {
            Debug.LogWarning("[RaceManage] 未找到 NetworkManager，跳过成绩列表下载（本地测试模式）。");
            return;
        }
        DLCInfo dlcInfo = new DLCInfo();
        if (NetworkManager.isDepartmentMode || NetworkManager.isProDLC)
        {
            dlcInfo.dlcCode = StaticHolder.dlcCode;
        }
        else
        {
            dlcInfo.dlcCode = "";
        }
        StartCoroutine(ceShi.Get(Adress.GetGradelist, JsonUtility.ToJson(dlcInfo), 0));
    }

    /// <summary>
    /// RemoveAllListeners makes the confirm button act only on the latest id. The lambda captures
    /// id, so confirming calls DeleteGrade for the record the prompt was opened for.
    /// </summary>
    public void OpenDeletePrompt(long id)
    {
        deletePromptText.text = "是否删除该模拟成绩?";
        deletePrompt.gameObject.SetActive(true);
        deleteSureButton.onClick.RemoveAllListeners();
        deleteSureButton.onClick.AddListener(() =>
        {
            DeleteGrade(id);
        });
    }

    /// <summary>
    /// Sends a grade object whose only meaningful field is id. The prompt closes before the request
    /// starts.
    /// </summary>
    public void DeleteGrade(long id)
    {
        deletePrompt.SetActive(false);
        AircraftGrade grade = new AircraftGrade();
        grade.id = id;
        StartCoroutine(ceShi.Get(Adress.DeleteGradelist, JsonUtility.ToJson(grade), 0));
    }

    /// <summary>
    /// Three paths. With groups loaded and group mode on, it opens group selection. Client and
    /// Institution builds without groups stop with a warning. Other builds open the free-form
    /// practice list at page 0 and request it from the server.
    /// </summary>
    public void OnClickPractice()
    {
        if (useGroupMode && raceGroups != null && raceGroups.Count > 0)
        {
            OpenGroupSelectUI();
            return;
        }

        if (StaticHolder.projectEnum == ProjectEnum.Client || StaticHolder.projectEnum == ProjectEnum.Institution)
        {
            Debug.LogWarning("[RaceManage] 当前为机构版，但没有读到赛事组别配置(SceneInfo.json 的 groups)，无法打开组别选择界面。");
            return;
        }

        pageIndex = 0;
        practicePanel.gameObject.SetActive(true);
        mainUI.SetActive(false);
        DownLoadSettingList();
    }

    /// <summary>
    /// Resolves the group selection UI by fixed child names when Inspector references are empty. It
    /// adds a Button to Close if needed and hides the UI. Background sprites are collected here
    /// from the Layout children's Images, de-duplicated and in child order, because
    /// BuildGroupButtons later destroys those children.
    /// </summary>
    private void InitGroupSelectUI()
    {
        if (groupSelectUI == null)
        {
            Transform found = transform.Find("GroupSelectUI");
            if (found != null)
            {
                groupSelectUI = found.gameObject;
            }
        }

        if (groupSelectUI == null)
        {
            Debug.LogWarning("[RaceManage] 未找到 GroupSelectUI，组别流程不可用。");
            return;
        }

        if (groupSelectLayout == null)
        {
            Transform layout = groupSelectUI.transform.Find("Layout");
            if (layout != null)
            {
                groupSelectLayout = layout;
            }
        }

        // Only runs when no sprites were assigned. Children without an Image or sprite add
        // nothing.
        if (groupSprites == null || groupSprites.Count == 0)
        {
            if (groupSelectLayout != null)
            {
                groupSprites = new List<Sprite>();
                for (int index = 0; index < groupSelectLayout.childCount; index++)
                {
                    Image childImage = groupSelectLayout.GetChild(index).GetComponent<Image>();
                    if (childImage != null && childImage.sprite != null && !groupSprites.Contains(childImage.sprite))
                    {
                        groupSprites.Add(childImage.sprite);
                    }
                }
            }
        }

        if (groupSelectTitleText == null)
        {
            Transform title = groupSelectUI.transform.Find("Title");
            if (title != null)
            {
                groupSelectTitleText = title.GetComponentInChildren<TMPro.TMP_Text>(true);
            }
        }

        // An object named Close without a Button gets one added, so clicking it still closes the
        // panel.
        if (groupSelectCloseBt == null)
        {
            Transform closeButton = groupSelectUI.transform.Find("Close");
            if (closeButton != null)
            {
                groupSelectCloseBt = closeButton.GetComponent<Button>();
                if (groupSelectCloseBt == null)
                {
                    groupSelectCloseBt = closeButton.gameObject.AddComponent<Button>();
                }
            }
        }

        if (groupSelectCloseBt != null)
        {
            groupSelectCloseBt.onClick.RemoveAllListeners();
            groupSelectCloseBt.onClick.AddListener(CloseGroupSelectUI);
        }

        // Keeps the panel hidden until OpenGroupSelectUI shows it.
        if (groupSelectUI.activeSelf)
        {
            groupSelectUI.SetActive(false);
        }
    }

    /// <summary>
    /// Retries resolution if Start did not find the UI. It then shows the title, hides the main
    /// menu and rebuilds the buttons from raceGroups on every open.
    /// </summary>
    public void OpenGroupSelectUI()
    {
        if (groupSelectUI == null)
        {
            InitGroupSelectUI();
        }
        if (groupSelectUI == null)
        {
            Debug.LogWarning("[RaceManage] GroupSelectUI 未就绪，无法打开组别选择界面。");
            return;
        }
        if (groupSelectTitleText != null)
        {
            groupSelectTitleText.text = groupSelectTitle;
        }

        groupSelectUI.SetActive(true);
        if (mainUI != null)
        {
            mainUI.SetActive(false);
        }
        BuildGroupButtons();
    }

    /// <summary>
    /// Returns to the main menu. currentGroup is left as it was.
    /// </summary>
    public void CloseGroupSelectUI()
    {
        if (groupSelectUI != null)
        {
            groupSelectUI.SetActive(false);
        }
        if (mainUI != null)
        {
            mainUI.SetActive(true);
        }
    }

    /// <summary>
    /// Resolves SelectWayPanel parts by path when not assigned. ResolveDrivePanels must come before
    /// the track image, task and track dropdown steps, because those search under
    /// selectWayDrivePanel. The Return and Save-and-Start buttons have their listeners replaced,
    /// not added, so a repeat call does not double-bind them.
    /// </summary>
    private void InitSelectWayPanel()
    {
        if (selectWayPanel == null)
        {
            Transform found = transform.Find("SelectWayPanel");
            if (found != null)
            {
                selectWayPanel = found.gameObject;
            }
        }
        if (selectWayPanel == null)
        {
            Debug.LogWarning("[RaceManage] 未找到 SelectWayPanel，选完组别后无法打开赛道确认页。");
            return;
        }

        if (groupNameText == null)
        {
            Transform t = selectWayPanel.transform.Find("mode/GroupNameBG/GroupName");
            if (t != null)
            {
                groupNameText = t.GetComponent<TMPro.TMP_Text>();
                if (groupNameText == null)
                {
                    Debug.LogWarning("[RaceManage] SelectWayPanel/mode/GroupNameBG/GroupName 上没有 TMP_Text 组件。");
                }
            }
            else
            {
                Debug.LogWarning("[RaceManage] 未找到 SelectWayPanel/mode/GroupNameBG/GroupName。");
            }
        }
        // Also replaces the design dropdown's listeners with OnDesignModeChanged and builds
        // selectWayModeShowList.
        ResolveDesignModeDropdown();

        ResolveDrivePanels();
        ResolveSelectWayTrackImages();
        ResolveDriveTaskDropdowns();
        ResolveDriveTrackDropdowns();
        ResolveDesignTimeInputs();

        if (selectWayReturnBt == null)
        {
            Transform t = selectWayPanel.transform.Find("SettingReturnBt");
            if (t != null)
            {
                selectWayReturnBt = t.GetComponent<Button>();
                if (selectWayReturnBt == null)
                {
                    selectWayReturnBt = t.gameObject.AddComponent<Button>();
                }
            }
        }
        if (selectWayReturnBt != null)
        {
            selectWayReturnBt.onClick.RemoveAllListeners();
            selectWayReturnBt.onClick.AddListener(OnClickReturnFromSelectWay);
        }
        else
        {
            Debug.LogWarning("[RaceManage] 未找到 SelectWayPanel/SettingReturnBt。");
        }

        if (selectWaySaveAndStartBt == null)
        {
            Transform t = selectWayPanel.transform.Find("saveAndStart");
            if (t != null)
            {
                selectWaySaveAndStartBt = t.GetComponent<Button>();
                if (selectWaySaveAndStartBt == null)
                {
                    selectWaySaveAndStartBt = t.gameObject.AddComponent<Button>();
                }
            }
        }
        if (selectWaySaveAndStartBt != null)
        {
            selectWaySaveAndStartBt.onClick.RemoveAllListeners();
            selectWaySaveAndStartBt.onClick.AddListener(SaveGroupSettingAndStart);
        }
        else
        {
            Debug.LogWarning("[RaceManage] 未找到 SelectWayPanel/saveAndStart。");
        }
    }

    /// <summary>
    /// Uses the first two InputFields under Design/time, inactive ones included, in hierarchy
    /// order: first for minutes, second for seconds. Fields already assigned in the Inspector are
    /// kept. Fewer than two found only logs a warning.
    /// </summary>
    private void ResolveDesignTimeInputs()
    {
        Transform t = selectWayPanel.transform.Find("Design/time");
        if (t == null)
        {
            Debug.LogWarning("[RaceManage] 未找到 SelectWayPanel/Design/time。");
            return;
        }

        InputField[] fields = t.GetComponentsInChildren<InputField>(true);
        if (designMinuteInputField == null && fields.Length > 0)
        {
            designMinuteInputField = fields[0];
        }
        if (designSecondInputField == null && fields.Length > 1)
        {
            designSecondInputField = fields[1];
        }
        if (fields.Length < 2)
        {
            Debug.LogWarning("[RaceManage] Design/time 下只找到 " + fields.Length + " 个 InputField，需要 2 个（分钟/秒）。");
        }
        if (lockDesignTimeInput)
        {
            if (designMinuteInputField != null)
            {
                designMinuteInputField.interactable = false;
            }
            if (designSecondInputField != null)
            {
                designSecondInputField.interactable = false;
            }
        }
    }
    /// <summary>
    /// Looks for the legacy dropdown at the deeper path first, then on Design/mode itself. Its
    /// handlers are replaced with OnDesignModeChanged. The show list is built from Design/Image
    /// children whose names start with "mode", in child order, and that order is matched against
    /// the mode index.
    /// </summary>
    private void ResolveDesignModeDropdown()
    {
        if (designModeDropdown == null)
        {
            Transform t = selectWayPanel.transform.Find("Design/mode/Dropdown (Legacy)");
            if (t == null)
            {
                t = selectWayPanel.transform.Find("Design/mode");
            }
            if (t != null)
            {
                designModeDropdown = t.GetComponent<Dropdown>();
            }
        }
        if (designModeDropdown == null)
        {
            Debug.LogWarning("[RaceManage] 未找到 SelectWayPanel/Design/mode/Dropdown (Legacy)。");
            return;
        }
        designModeDropdown.onValueChanged.RemoveAllListeners();
        designModeDropdown.onValueChanged.AddListener(OnDesignModeChanged);
        if (lockDesignModeDropdown)
        {
            designModeDropdown.interactable = false;
        }
        if (hideDesignModeDropdown)
        {
            designModeDropdown.gameObject.SetActive(false);
        }
        if (selectWayModeImage == null)
        {
            Transform t = selectWayPanel.transform.Find("Design/mode/Image");
            if (t != null)
            {
                selectWayModeImage = t.GetComponent<Image>();
            }
        }
        // Only rebuilds when nothing was assigned. Child 0 is shown for mode 0, child 1 for mode
        // 1, and so on.
        if (selectWayModeShowList == null || selectWayModeShowList.Count == 0)
        {
            selectWayModeShowList = new List<GameObject>();
            Transform t = selectWayPanel.transform.Find("Design/Image");
            if (t != null)
            {
                foreach (Transform child in t)
                {
                    if (child.name.StartsWith("mode"))
                    {
                        selectWayModeShowList.Add(child.gameObject);
                    }
                }
            }
            else
            {
                Debug.LogWarning("[RaceManage] 未找到 SelectWayPanel/Design/Image，难度内容显示不会切换。");
            }
        }
    }

    /// <summary>
    /// SelectMode also writes the static mode and refreshes the free-form editor. The
    /// SelectWayPanel visuals are updated afterward from the new value.
    /// </summary>
    public void OnDesignModeChanged(int index)
    {
        SelectMode(index);
        UpdateSelectWayModeDisplay();
    }

    /// <summary>
    /// Shows the mode sprite only when mode is within the list. Only the show-list entry whose
    /// position equals mode stays active.
    /// </summary>
    private void UpdateSelectWayModeDisplay()
    {
        if (selectWayModeImage != null && modeImageSpriteList != null && mode >= 0 && mode < modeImageSpriteList.Count)
        {
            selectWayModeImage.sprite = modeImageSpriteList[mode];
        }
        if (selectWayModeShowList != null)
        {
            for (int i = 0; i < selectWayModeShowList.Count; i++)
            {
                if (selectWayModeShowList[i] != null)
                {
                    selectWayModeShowList[i].SetActive(i == mode);
                }
            }
        }
    }

    /// <summary>
    /// Finds the Drive panel, the no-drive panel, the UnselectButton under each, the fly-twice icon
    /// and the two flight nodes with their NumImg badges. It ends by hiding the badges and, if
    /// configured, the whole SelectWayPanel. Later Find calls still work on the hidden panel,
    /// because Transform.Find also searches inactive children.
    /// </summary>
    private void ResolveDrivePanels()
    {
        if (selectWayDrivePanel == null)
        {
            Transform t = selectWayPanel.transform.Find("Drive");
            if (t != null)
            {
                selectWayDrivePanel = t.gameObject;
            }
        }
        if (selectWayUnSelectDrivePanel == null)
        {
            Transform t = selectWayPanel.transform.Find("selectDrive");
            if (t != null)
            {
                selectWayUnSelectDrivePanel = t.gameObject;
            }
        }

        if (selectWayUnSelectDriveBt == null && selectWayDrivePanel != null)
        {
            Transform t = selectWayDrivePanel.transform.Find("UnselectButton");
            if (t != null)
            {
                selectWayUnSelectDriveBt = t.gameObject;
            }
        }

        if (selectWaySelectDriveBt == null && selectWayUnSelectDrivePanel != null)
        {
            Transform t = selectWayUnSelectDrivePanel.transform.Find("UnselectButton");
            if (t != null)
            {
                selectWaySelectDriveBt = t.gameObject;
            }
        }

        if (selectWayUnSelectDriveBt == null)
        {
            Debug.LogWarning("[RaceManage] 未找到 SelectWayPanel/Drive/UnselectButton。");
        }
        if (selectWaySelectDriveBt == null)
        {
            Debug.LogWarning("[RaceManage] 未找到 SelectWayPanel/selectDrive/UnselectButton。");
        }

        if (flyTwiceIcon == null)
        {
            Transform t = selectWayPanel.transform.Find("FlyTwiceIcon");
            if (t != null)
            {
                flyTwiceIcon = t.gameObject;
            }
            else
            {
                Debug.LogWarning("[RaceManage] 未找到 SelectWayPanel/FlyTwiceIcon。");
            }
        }

        if (driveModeNode == null && selectWayDrivePanel != null)
        {
            Transform t = selectWayDrivePanel.transform.Find("mode");
            if (t != null)
            {
                driveModeNode = t.gameObject;
            }
            else
            {
                Debug.LogWarning("[RaceManage] 未找到 SelectWayPanel/Drive/mode。");
            }
        }

        if (driveMode2Node == null && selectWayDrivePanel != null)
        {
            Transform t = selectWayDrivePanel.transform.Find("mode2");
            if (t != null)
            {
                driveMode2Node = t.gameObject;
            }
            else
            {
                Debug.LogWarning("[RaceManage] 未找到 SelectWayPanel/Drive/mode2。");
            }
        }

        if (driveNumImg == null && driveModeNode != null)
        {
            Transform t = driveModeNode.transform.Find("NumImg");
            if (t != null)
            {
                driveNumImg = t.gameObject;
            }
            else
            {
                Debug.LogWarning("[RaceManage] 未找到 SelectWayPanel/Drive/mode/NumImg。");
            }
        }

        if (driveNumImg2 == null && driveMode2Node != null)
        {
            Transform t = driveMode2Node.transform.Find("NumImg");
            if (t != null)
            {
                driveNumImg2 = t.gameObject;
            }
            else
            {
                Debug.LogWarning("[RaceManage] 未找到 SelectWayPanel/Drive/mode2/NumImg。");
            }
        }

        // Starts with the single-flight look. ApplyDriveLayout switches the badges on once a group
        // with two separate flights is shown.
        ApplyDriveNumImgs(false);
        if (hideSelectWayPanelOnStart)
        {
            selectWayPanel.SetActive(false);
        }
    }

    public void OnClickSelectWayUnSelectDrive()
    {
        ApplyDriveSelection(false);
    }

    public void OnClickSelectWaySelectDrive()
    {
        ApplyDriveSelection(true);
    }

    /// <summary>
    /// selectWayNoDrive is the inverse of hasDrive. Exactly one of the Drive and no-drive panels is
    /// shown, when both exist.
    /// </summary>
    private void ApplyDriveSelection(bool hasDrive)
    {
        selectWayNoDrive = !hasDrive;
        if (selectWayDrivePanel != null)
        {
            selectWayDrivePanel.SetActive(hasDrive);
        }
        if (selectWayUnSelectDrivePanel != null)
        {
            selectWayUnSelectDrivePanel.SetActive(!hasDrive);
        }
        ApplyDriveToggleButtons(hasDrive);
    }

    /// <summary>
    /// Sets both stored button objects to the same active state as hasDrive.
    /// </summary>
    private void ApplyDriveToggleButtons(bool hasDrive)
    {
        if (selectWayUnSelectDriveBt != null)
        {
            selectWayUnSelectDriveBt.SetActive(hasDrive);
        }
        if (selectWaySelectDriveBt != null)
        {
            selectWaySelectDriveBt.SetActive(hasDrive);
        }
    }

    /// <summary>
    /// Works out the group layout. trackFlyTwice == 1 means the first track is flown twice, which
    /// shows the icon and hides the second node even if the group defines a second flight. Example:
    /// HasFlight and HasSecondFlight true with trackFlyTwice 1 gives icon on, mode2 hidden, badges
    /// hidden. With trackFlyTwice 0 you get icon off, mode2 shown, badges shown.
    /// </summary>
    private void ApplyDriveLayout()
    {
        bool hasFlight = currentGroup != null && currentGroup.HasFlight;
        bool hasTwoTracks = hasFlight && currentGroup.trackFlyTwice == 1;
        bool dualFlight = hasFlight && currentGroup.HasSecondFlight && !hasTwoTracks;

        if (flyTwiceIcon != null)
        {
            flyTwiceIcon.SetActive(hasTwoTracks);
        }
        if (driveModeNode != null)
        {
            driveModeNode.SetActive(hasFlight);
        }
        if (driveMode2Node != null)
        {
            driveMode2Node.SetActive(dualFlight);
        }
        ApplyDriveNumImgs(dualFlight);
    }

    /// <summary>
    /// The number badges on both flight nodes are shown or hidden together.
    /// </summary>
    private void ApplyDriveNumImgs(bool twoTracks)
    {
        if (driveNumImg != null)
        {
            driveNumImg.SetActive(twoTracks);
        }
        if (driveNumImg2 != null)
        {
            driveNumImg2.SetActive(twoTracks);
        }
    }

    /// <summary>
    /// Looks up the two preview Images under Drive/mode and Drive/mode2. preserveAspect makes wide
    /// track art scale inside the box without stretching.
    /// </summary>
    private void ResolveSelectWayTrackImages()
    {
        if (selectWayTrackImage == null && selectWayDrivePanel != null)
        {
            Transform t = selectWayDrivePanel.transform.Find("mode/Image");
            if (t != null)
            {
                selectWayTrackImage = t.GetComponent<Image>();
            }
            else
            {
                Debug.LogWarning("[RaceManage] 未找到 SelectWayPanel/Drive/mode/Image。");
            }
        }
        if (selectWayTrackImage2 == null && selectWayDrivePanel != null)
        {
            Transform t = selectWayDrivePanel.transform.Find("mode2/Image");
            if (t != null)
            {
                selectWayTrackImage2 = t.GetComponent<Image>();
            }
            else
            {
                Debug.LogWarning("[RaceManage] 未找到 SelectWayPanel/Drive/mode2/Image。");
            }
        }
        if (fitSelectWayTrackImageAspect)
        {
            if (selectWayTrackImage != null)
            {
                selectWayTrackImage.preserveAspect = true;
            }
            if (selectWayTrackImage2 != null)
            {
                selectWayTrackImage2.preserveAspect = true;
            }
        }
    }

    /// <summary>
    /// Picks the name list and sprite list for a task and difficulty. Task 0 and 1 are explicit and
    /// any other task uses the suffix-2 lists. Difficulty 0 and 1 are explicit and any other value
    /// uses the difficult lists. Example: task 1, difficulty 2 gives difficultOptions1List and
    /// difficulttrackSprites1. It returns false only when one of the two lists is null.
    /// </summary>
    private bool TryGetTrackSpriteTable(int taskIndex, int difficultyIndex, out List<string> names, out List<Sprite> sprites)
    {
        names = null;
        sprites = null;
        switch (taskIndex)
        {
            case 0:
                if (difficultyIndex == 0) { names = normalOptionsList; sprites = normaltrackSprites; }
                else if (difficultyIndex == 1) { names = mediumOptionsList; sprites = mediumtrackSprites; }
                else { names = difficultOptionsList; sprites = difficulttrackSprites; }
                break;
            case 1:
                if (difficultyIndex == 0) { names = normalOptions1List; sprites = normaltrackSprites1; }
                else if (difficultyIndex == 1) { names = mediumOptions1List; sprites = mediumtrackSprites1; }
                else { names = difficultOptions1List; sprites = difficulttrackSprites1; }
                break;
            default:
                if (difficultyIndex == 0) { names = normalOptions2List; sprites = normaltrackSprites2; }
                else if (difficultyIndex == 1) { names = mediumOptions2List; sprites = mediumtrackSprites2; }
                else { names = difficultOptions2List; sprites = difficulttrackSprites2; }
                break;
        }
        return names != null && sprites != null;
    }

    /// <summary>
    /// Returns the preview sprite for a task, difficulty and track, or null. "-" or empty for the
    /// task or track means no flight and gives null.
    /// </summary>
    private Sprite FindTrackSprite(string taskName, string difficultyName, string trackName)
    {
        if (string.IsNullOrEmpty(trackName) || trackName == "-")
        {
            return null;
        }
        if (string.IsNullOrEmpty(taskName) || taskName == "-")
        {
            return null;
        }

        List<string> names;
        List<Sprite> sprites;
        // A null dropdown makes TaskNameToIndex use only its fixed names, so any other task text
        // falls back to task 0's lists.
        if (!TryGetTrackSpriteTable(TaskNameToIndex(null, taskName), ModeStringToIndex(difficultyName), out names, out sprites))
        {
            return null;
        }
        // The bounds check covers name lists that are longer than their sprite list and track
        // names the list does not contain.
        int index = names.IndexOf(trackName);
        if (index < 0 || index >= sprites.Count)
        {
            return null;
        }
        return sprites[index];
    }

    /// <summary>
    /// Updates one group preview. A preview that is not the active index is hidden. The active one
    /// shows its sprite when the group has a flight, and for flight 1 also a second separate
    /// flight. When no sprite is found, the preview is hidden if hideSelectWayTrackImageWhenMissing
    /// is set and otherwise keeps its old sprite.
    /// </summary>
    private void ApplySelectWayTrackImage(int flightIndex)
    {
        Image preview = flightIndex == 0 ? selectWayTrackImage : selectWayTrackImage2;
        if (preview == null)
        {
            return;
        }
        // Only one preview shows at a time, so switching the active index hides the other.
        if (flightIndex != activeTrackPreviewIndex)
        {
            preview.enabled = false;
            return;
        }
        // Despite its name, this flag decides whether a preview is looked up at all. For flight 0
        // it is just HasFlight. For flight 1 it also needs a second flight that is not a fly-twice
        // repeat.
        bool hasSecondFlight = currentGroup != null && currentGroup.HasFlight;
        if (flightIndex != 0)
        {
            hasSecondFlight = hasSecondFlight && currentGroup.HasSecondFlight && currentGroup.trackFlyTwice != 1;
        }
        Sprite sprite = null;
        if (hasSecondFlight)
        {
            string taskName = flightIndex == 0 ? driveTaskName : driveTaskName2;
            string trackName = flightIndex == 0 ? driveTrackName : driveTrackName2;
            string difficulty = flightIndex == 0 ? currentGroup.flyMode : currentGroup.flyMode2;
            sprite = FindTrackSprite(taskName, difficulty, trackName);
        }
        if (sprite != null)
        {
            preview.sprite = sprite;
            preview.enabled = true;
            return;
        }
        if (hideSelectWayTrackImageWhenMissing)
        {
            preview.enabled = false;
        }
    }

    /// <summary>
    /// Resets to flight 1, so after a group refresh flight 1's track is visible and flight 2's
    /// preview is hidden until its dropdown changes.
    /// </summary>
    private void RefreshSelectWayTrackImages()
    {
        activeTrackPreviewIndex = 0;
        ApplySelectWayTrackImage(0);
        ApplySelectWayTrackImage(1);
    }

    /// <summary>
    /// Finds the legacy task dropdowns of both flights and locks them when lockDriveTaskDropdown is
    /// set. The group decides the task, and the dropdown only displays it.
    /// </summary>
    private void ResolveDriveTaskDropdowns()
    {
        if (driveTaskDropdown == null && selectWayDrivePanel != null)
        {
            Transform t = selectWayDrivePanel.transform.Find("mode/Task/Dropdown (Legacy)");
            if (t != null)
            {
                driveTaskDropdown = t.GetComponent<Dropdown>();
            }
        }
        if (driveTaskDropdown2 == null && selectWayDrivePanel != null)
        {
            Transform t = selectWayDrivePanel.transform.Find("mode2/Task/Dropdown (Legacy)");
            if (t != null)
            {
                driveTaskDropdown2 = t.GetComponent<Dropdown>();
            }
        }

        if (driveTaskDropdown == null)
        {
            Debug.LogWarning("[RaceManage] 未找到 SelectWayPanel/Drive/mode/Task/Dropdown (Legacy)。");
        }
        if (driveTaskDropdown2 == null)
        {
            Debug.LogWarning("[RaceManage] 未找到 SelectWayPanel/Drive/mode2/Task/Dropdown (Legacy)。");
        }
        if (lockDriveTaskDropdown)
        {
            if (driveTaskDropdown != null)
            {
                driveTaskDropdown.interactable = false;
            }
            if (driveTaskDropdown2 != null)
            {
                driveTaskDropdown2.interactable = false;
            }
        }
    }

    /// <summary>
    /// Selects the group's task text in each visible flight's task dropdown and stores the text
    /// actually shown. A flight that is absent, or a fly-twice second flight, stores an empty
    /// string.
    /// </summary>
    private void ApplyDriveTaskDropdowns()
    {
        bool hasFlight = currentGroup != null && currentGroup.HasFlight;
        bool dualFlight = hasFlight && currentGroup.HasSecondFlight && currentGroup.trackFlyTwice != 1;
        driveTaskName = hasFlight ? SelectDropdownByText(driveTaskDropdown, currentGroup.task) : "";
        driveTaskName2 = dualFlight ? SelectDropdownByText(driveTaskDropdown2, currentGroup.task2) : "";
    }

    /// <summary>
    /// Selects the option whose text equals text and returns it. Setting value raises
    /// onValueChanged when the index changes. When no option matches, the current selection stays
    /// and its text is returned, for example the first option when nothing was picked. An empty
    /// dropdown returns "".
    /// </summary>
    private string SelectDropdownByText(Dropdown dd, string text)
    {
        if (dd == null)
        {
            return "";
        }
        for (int i = 0; i < dd.options.Count; i++)
        {
            if (dd.options[i].text == text)
            {
                dd.value = i;
                dd.RefreshShownValue();
                return text;
            }
        }
        // A mismatch is logged, and the caller then works with the dropdown's current task.
        Debug.LogWarning("[RaceManage] 任务下拉框里没有 [" + text + "] 这一项，已保持原值。");
        dd.RefreshShownValue();
        return dd.options.Count > 0 ? dd.options[dd.value].text : "";
    }

    /// <summary>
    /// Collects the per-task track dropdowns for both flights and routes their changes to
    /// OnDriveTrackValueChanged.
    /// </summary>
    private void ResolveDriveTrackDropdowns()
    {
        CollectTrackDropdowns("mode/Track", driveTrackDropdowns, 0);
        CollectTrackDropdowns("mode2/Track", driveTrackDropdowns2, 1);
    }

    /// <summary>
    /// Fills an empty list from the direct children of the path that carry a Dropdown, in child
    /// order. The list's position therefore equals the task index. Existing handlers on each
    /// dropdown are replaced with one that reports flight, position and new value.
    /// </summary>
    private void CollectTrackDropdowns(string path, List<Dropdown> list, int flightIndex)
    {
        if (list == null)
        {
            return;
        }

        if (list.Count == 0 && selectWayDrivePanel != null)
        {
            Transform t = selectWayDrivePanel.transform.Find(path);
            if (t == null)
            {
                Debug.LogWarning("[RaceManage] 未找到 SelectWayPanel/Drive/" + path + "。");
                return;
            }
            foreach (Transform child in t)
            {
                Dropdown dropdown = child.GetComponent<Dropdown>();
                if (dropdown != null)
                {
                    list.Add(dropdown);
                }
            }
        }

        if (list.Count == 0)
        {
            Debug.LogWarning("[RaceManage] SelectWayPanel/Drive/" + path + " 下没有找到任何 Dropdown。");
            return;
        }

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] == null)
            {
                continue;
            }
            // Copying i into a local gives each lambda its own position. All closures would
            // otherwise share the loop variable and see its final value.
            int index = i;
            list[i].onValueChanged.RemoveAllListeners();
            list[i].onValueChanged.AddListener((int v) => OnDriveTrackValueChanged(flightIndex, index, v));
        }
    }

    /// <summary>
    /// Must run after ApplyDriveTaskDropdowns, because the task names it reads decide which track
    /// dropdown to fill. It ends by resetting the previews to flight 1.
    /// </summary>
    private void ApplyDriveTrackDropdowns()
    {
        bool hasFlight = currentGroup != null && currentGroup.HasFlight;
        bool dualFlight = hasFlight && currentGroup.HasSecondFlight && currentGroup.trackFlyTwice != 1;
        driveTrackName = hasFlight ? FillTrackDropdowns(driveTrackDropdowns, TaskNameToIndex(driveTaskDropdown, driveTaskName), currentGroup.GetTrackCandidates(), 0) : "";
        driveTrackName2 = dualFlight ? FillTrackDropdowns(driveTrackDropdowns2, TaskNameToIndex(driveTaskDropdown2, driveTaskName2), currentGroup.GetTrackCandidates2(), 1) : "";
        RefreshSelectWayTrackImages();
    }

    /// <summary>
    /// Shows only the dropdown at taskIndex and fills it with the group's candidate tracks. It then
    /// selects the first one and returns its text. An out-of-range task index hides every dropdown
    /// and returns "". Setting value to 0 raises OnDriveTrackValueChanged when the previous value
    /// was different.
    /// </summary>
    private string FillTrackDropdowns(List<Dropdown> list, int taskIndex, List<string> candidates, int flightIndex)
    {
        if (list == null || list.Count == 0)
        {
            return "";
        }
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i] != null)
            {
                // Hiding happens before the range check, so an invalid index leaves no track
                // dropdown visible.
                list[i].gameObject.SetActive(i == taskIndex);
            }
        }
        if (taskIndex < 0 || taskIndex >= list.Count)
        {
            Debug.LogWarning("[RaceManage] 任务索引 " + taskIndex + " 超出 Track 下拉范围(" + list.Count + ")，赛道不显示。");
            return "";
        }
        Dropdown dd = list[taskIndex];
        if (dd == null)
        {
            return "";
        }
        dd.options.Clear();
        if (candidates != null)
        {
            for (int i = 0; i < candidates.Count; i++)
            {
                dd.options.Add(new Dropdown.OptionData(candidates[i]));
            }
        }
        if (dd.options.Count == 0)
        {
            Debug.LogWarning("[RaceManage] 组别 [" + currentGroup.name + "] 的第 " + (flightIndex + 1) + " 条赛道没有任何可选赛道。");
        }

        // The first candidate becomes the default track. BuildPracticeSettingFromGroup reads the
        // same name if the user changes nothing.
        dd.value = 0;
        dd.RefreshShownValue();
        return dd.options.Count > 0 ? dd.options[0].text : "";
    }

    /// <summary>
    /// Returns the position of taskName in the dropdown when found. Otherwise "穿越气柱" gives 1,
    /// "双重任务" gives 2 and anything else gives 0. Example: with a null dropdown, "双重任务" gives 2 and
    /// an unknown name gives 0.
    /// </summary>
    private int TaskNameToIndex(Dropdown taskDropdown, string taskName)
    {
        if (taskDropdown != null)
        {
            for (int i = 0; i < taskDropdown.options.Count; i++)
            {
                if (taskDropdown.options[i].text == taskName)
                {
                    return i;
                }
            }
        }
        switch (taskName)
        {
            case "穿越气柱":
                return 1;
            case "双重任务":
                return 2;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Stores the picked track for the flight that raised the change and makes that flight's
    /// preview the active one.
    /// </summary>
    private void OnDriveTrackValueChanged(int flightIndex, int dropdownIndex, int value)
    {
        List<Dropdown> list = flightIndex == 0 ? driveTrackDropdowns : driveTrackDropdowns2;
        string taskName = flightIndex == 0 ? driveTaskName : driveTaskName2;
        Dropdown taskDropdown = flightIndex == 0 ? driveTaskDropdown : driveTaskDropdown2;
        // Ignores events from dropdowns that are not the current task's. FillTrackDropdowns can
        // change hidden ones too.
        if (dropdownIndex != TaskNameToIndex(taskDropdown, taskName))
        {
            return;
        }
        if (list == null || dropdownIndex < 0 || dropdownIndex >= list.Count)
        {
            return;
        }

        Dropdown dd = list[dropdownIndex];
        if (dd == null || dd.options.Count == 0)
        {
            return;
        }
        // The clamp keeps the index inside the options even if value is out of step with a freshly
        // filled list.
        string track = dd.options[Mathf.Clamp(dd.value, 0, dd.options.Count - 1)].text;
        if (flightIndex == 0)
        {
            driveTrackName = track;
        }
        else
        {
            driveTrackName2 = track;
        }
        // Picking a track in flight 2 makes the flight 2 preview the visible one. Both previews
        // are then re-evaluated.
        activeTrackPreviewIndex = flightIndex;
        ApplySelectWayTrackImage(0);
        ApplySelectWayTrackImage(1);
    }

    /// <summary>
    /// A null group counts as no drive.
    /// </summary>
    private bool GroupHasDrive(BuildPublisher.RaceGroupInfo group)
    {
        if (group == null)
        {
            return false;
        }
        return group.HasFlight;
    }

    /// <summary>
    /// Goes back to group selection when that UI exists, which also rebuilds the buttons, and
    /// otherwise to the main menu.
    /// </summary>
    public void OnClickReturnFromSelectWay()
    {
        if (selectWayPanel != null)
        {
            selectWayPanel.SetActive(false);
        }
        if (groupSelectUI != null)
        {
            OpenGroupSelectUI();
        }
        else if (mainUI != null)
        {
            mainUI.SetActive(true);
        }
    }

    /// <summary>
    /// Builds a new setting from currentGroup with id 0. A flight that is missing, or a second
    /// flight that is a fly-twice repeat, gets "-" in its mode, task and track fields. A null group
    /// returns an empty setting.
    /// </summary>
    private PracticeSettings BuildPracticeSettingFromGroup()
    {
        PracticeSettings setting = new PracticeSettings();
        if (currentGroup == null)
        {
            return setting;
        }
        setting.id = 0;
        setting.mode = currentGroup.mode;
        setting.time = currentGroup.time;
        // The group's dlcCode is only kept in department or pro builds.
        setting.dlcCode = (NetworkManager.isDepartmentMode || NetworkManager.isProDLC) ? currentGroup.dlcCode : "";

        bool hasFlight = currentGroup.HasFlight;
        bool dualFlight = hasFlight && currentGroup.HasSecondFlight && currentGroup.trackFlyTwice != 1;
        if (hasFlight)
        {
            setting.flyMode = currentGroup.flyMode;
            setting.task = currentGroup.task;
            // When no track was recorded, the group's first candidate is used. If there are no
            // candidates the name is empty.
            setting.trackName = string.IsNullOrEmpty(driveTrackName) ? FallbackTrackName(0) : driveTrackName;
        }
        else
        {
            setting.flyMode = "-";
            setting.task = "-";
            setting.trackName = "-";
        }
        if (dualFlight)
        {
            setting.flyMode2 = currentGroup.flyMode2;
            setting.task2 = currentGroup.task2;
            setting.trackName2 = string.IsNullOrEmpty(driveTrackName2) ? FallbackTrackName(1) : driveTrackName2;
        }
        else
        {
            setting.flyMode2 = "-";
            setting.task2 = "-";
            setting.trackName2 = "-";
        }
        // Without a flight, fly-twice is forced to 0 so the launch flag stays off.
        setting.trackFlyTwice = hasFlight ? currentGroup.trackFlyTwice : 0;
        setting.account = ceShi != null ? ceShi.userAccount : "";
        return setting;
    }

    /// <summary>
    /// Returns the first candidate track of flight 0 or 1, or "" when the group or its list is null
    /// or empty.
    /// </summary>
    private string FallbackTrackName(int flightIndex)
    {
        if (currentGroup == null)
        {
            return "";
        }
        List<string> candidates = flightIndex == 0 ? currentGroup.GetTrackCandidates() : currentGroup.GetTrackCandidates2();
        return (candidates != null && candidates.Count > 0) ? candidates[0] : "";
    }

    /// <summary>
    /// Writes the setting as JsonUtility JSON to currentPracticeSetting.json, creating the folder
    /// if needed. Failures are logged and not rethrown, so the scene load that follows still
    /// happens.
    /// </summary>
    private void WritePracticeSettingJson(PracticeSettings s)
    {
        string json = JsonUtility.ToJson(s);
        string path = System.IO.Path.Combine(Application.streamingAssetsPath, "currentPracticeSetting.json");
        try
        {
            string dir = System.IO.Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir) && !System.IO.Directory.Exists(dir))
            {
                System.IO.Directory.CreateDirectory(dir);
            }
            System.IO.File.WriteAllText(path, json);
            Debug.Log("[RaceManage] 已写入 " + path + "\n" + json);
        }
        catch (Exception e)
        {
            Debug.LogError("[RaceManage] 写 currentPracticeSetting.json 失败：" + e.Message);
        }
    }

    /// <summary>
    /// Starts a run from the confirmed group. The order is: build the setting, keep it as current,
    /// set the fly-twice flag, mark the session as a contest, delete the previous aircraft files,
    /// copy details into the network manager's grade, write the JSON, then load EditPlane if
    /// configured. Without a group it only logs.
    /// </summary>
    public void SaveGroupSettingAndStart()
    {
        if (currentGroup == null)
        {
            Debug.LogWarning("[RaceManage] 还没选组别，无法开始。");
            return;
        }

        PracticeSettings setting = BuildPracticeSettingFromGroup();
        currentPracticeSetting = setting;
        // The fly-twice flag comes from the group's trackFlyTwice and not from the free-form
        // toggle.
        StaticHolder.FlyTwiceThisTime = setting.trackFlyTwice == 1;

        NetworkManager.isContest = true;

        // Old aircraft and grade files are removed before the new setting is written, so leftovers
        // from the last run cannot be mixed with this one.
        if (clearAircraftFilesBeforeStart)
        {
            DeleteAircraftFiles();
        }

        if (ceShi != null)
        {
            ceShi.practiceSettings = setting;
            if (ceShi.aircraftGrade != null)
            {
                ceShi.aircraftGrade.account = ceShi.userAccount;
                ceShi.aircraftGrade.date = DateTime.Now.ToString("yyyy/MM/dd");
                ceShi.aircraftGrade.mode = setting.mode;
                // "-" means no flight and is kept. An empty flight mode falls back to the design
                // mode. Otherwise the flight mode is used.
                ceShi.aircraftGrade.flyMode = setting.flyMode == "-" ? "-" : (string.IsNullOrEmpty(setting.flyMode) ? setting.mode : setting.flyMode);
                ceShi.aircraftGrade.groupName = currentGroup != null ? currentGroup.name : "";
                StaticHolder.CurrentGroupName = currentGroup != null ? currentGroup.name : "";
            }
        }

        // The file is written even when ceShi is null, so the next scene can still read the
        // setting from disk.
        WritePracticeSettingJson(setting);

        if (jumpToEditPlaneAfterSave)
        {
            LoadEditPlane();
        }
    }

    /// <summary>
    /// Fills SelectWayPanel from currentGroup. Time is split into whole minutes and seconds without
    /// padding, for example 125 gives "2" and "5". The order is fixed: the mode is shown, then the
    /// drive panels, the layout, the task names, and last the tracks, which depend on those names.
    /// </summary>
    private void RefreshSelectWayPanel()
    {
        if (currentGroup == null)
        {
            return;
        }
        if (groupNameText != null)
        {
            groupNameText.text = currentGroup.name;
        }
        if (designMinuteInputField != null)
        {
            // Integer division and modulo, so a time of 59 shows "0" minutes and "59" seconds.
            designMinuteInputField.text = (currentGroup.time / 60).ToString();
        }
        if (designSecondInputField != null)
        {
            designSecondInputField.text = (currentGroup.time % 60).ToString();
        }

        int modeIndex = ModeStringToIndex(currentGroup.mode);
        if (designModeDropdown != null)
        {
            designModeDropdown.value = modeIndex;
            designModeDropdown.RefreshShownValue();
        }
        // Called directly, because setting the dropdown to its current value raises no event and
        // the mode visuals would otherwise stay stale.
        OnDesignModeChanged(modeIndex);

        // Groups without a flight get the no-drive panel.
        ApplyDriveSelection(GroupHasDrive(currentGroup));
        ApplyDriveLayout();
        ApplyDriveTaskDropdowns();
        ApplyDriveTrackDropdowns();
    }

    /// <summary>
    /// Rebuilds the group buttons. On the first call the first existing Layout child is cloned as a
    /// hidden template outside the Layout and kept in groupItemPrefab. Then every Layout child is
    /// destroyed and one copy per non-null group is created. Destroy is deferred until the end of
    /// the frame, so old children still exist while the new ones are added.
    /// </summary>
    private void BuildGroupButtons()
    {
        groupItems.Clear();

        if (groupSelectLayout == null)
        {
            Debug.LogWarning("[RaceManage] 未找到 GroupSelectUI/Layout，无法生成组别按钮。");
            return;
        }

        // 模板：GroupSelectUI/Layout 下已有一个按钮，直接克隆它
        if (groupItemPrefab == null && groupSelectLayout.childCount > 0)
        {
            // Instantiate with no parent puts the clone at the scene root, so the destroy loop
            // below does not remove it.
            GameObject template = Instantiate(groupSelectLayout.GetChild(0).gameObject);
            template.name = "GroupItemTemplate";
            template.SetActive(false);
            // HideAndDontSave keeps the template out of the hierarchy view and out of saved
            // scenes.
            template.hideFlags = HideFlags.HideAndDontSave;
            groupItemPrefab = template;
        }

        // Walks backward so child indices stay valid while objects are destroyed.
        for (int i = groupSelectLayout.childCount - 1; i >= 0; i--)
        {
            Destroy(groupSelectLayout.GetChild(i).gameObject);
        }

        if (groupItemPrefab == null)
        {
            Debug.LogError("[RaceManage] 组别按钮模板缺失（GroupSelectUI/Layout 下没有任何按钮），无法生成组别按钮。");
            return;
        }

        // Null entries are skipped and do not advance the sprite cycle, because the cycle uses
        // groupItems.Count.
        for (int i = 0; i < raceGroups.Count; i++)
        {
            BuildPublisher.RaceGroupInfo group = raceGroups[i];
            if (group == null)
            {
                continue;
            }

            GameObject go = Instantiate(groupItemPrefab, groupSelectLayout);
            go.name = "Group_" + group.id + "_" + group.name;
            go.hideFlags = HideFlags.None;
            go.SetActive(true);

            GroupItem item = go.GetComponent<GroupItem>();
            if (item == null)
            {
                item = go.AddComponent<GroupItem>();
            }
            item.Bind(group, OnSelectGroup);
            if (groupSprites != null && groupSprites.Count > 0 && item.background != null)
            {
                // Backgrounds cycle through the sprites. Example: 3 sprites and 5 groups give
                // sprites 0, 1, 2, 0, 1.
                item.background.sprite = groupSprites[groupItems.Count % groupSprites.Count];
            }
            groupItems.Add(item);
        }

        print("RaceManage 生成组别按钮 " + groupItems.Count + " 个");
    }

    /// <summary>
    /// Keeps the group, hides group selection and opens the confirmation panel filled from it. When
    /// no SelectWayPanel can be found it returns to the main menu, so choosing a group never starts
    /// a scene by itself.
    /// </summary>
    public void OnSelectGroup(BuildPublisher.RaceGroupInfo group)
    {
        if (group == null)
        {
            return;
        }

        currentGroup = group;
        print("RaceManage 选中组别 -> " + DescribeGroup(group));

        if (groupSelectUI != null)
        {
            groupSelectUI.SetActive(false);
        }

        // Retries resolution in case Start ran with group mode off or before the panel existed.
        if (selectWayPanel == null)
        {
            InitSelectWayPanel();
        }

        if (selectWayPanel != null)
        {
            RefreshSelectWayPanel();
            selectWayPanel.SetActive(true);
            return;
        }

        // 没有赛道确认界面可用：兜底回到主界面，绝不进场景。
        if (mainUI != null)
        {
            mainUI.SetActive(true);
        }
    }

    /// <summary>
    /// One-line summary for the log. The second flight shows "-" when enableSecondFlight is false,
    /// but its track count is printed either way.
    /// </summary>
    public static string DescribeGroup(BuildPublisher.RaceGroupInfo g)
    {
        if (g == null)
        {
            return "";
        }
        return string.Format(
            "id={0} name={1} 设计[{2} {3}s] 驾驶1[{4} {5} 赛道{6}条] 驾驶2[{7}] 赛道{8}条 dlcCode={9} trackFlyTwice={10}",
            g.id, g.name,
            g.mode, g.time,
            g.flyMode, g.task, g.GetTrackCandidates().Count,
            g.enableSecondFlight ? (g.flyMode2 + " " + g.task2) : "-",
            g.GetTrackCandidates2().Count,
            g.dlcCode,
            g.trackFlyTwice);
    }

    /// <summary>
    /// Shows the record panel and requests the grade list again each time it opens.
    /// </summary>
    public void OnClickRecord()
    {
        recordPanel.SetActive(true);
        mainUI.SetActive(false);
        DownLoadGradeList();
    }

    public void OnClickCloseMainUI()
    {
    }

    /// <summary>
    /// Goes back from the detail view to the list and leaves the current page as it was.
    /// </summary>
    public void OnClickReturnDetailRecord()
    {
        detailRecordPanel.SetActive(false);
        recordPanel.SetActive(true);
    }

    /// <summary>
    /// Redraws one page of records. Example: 23 records at 10 per page gives 3 pages. An index of 5
    /// is clamped to 2, which shows records 21–23 as "3/3". Zero records still gives "1/1" with an
    /// empty page. Each row's totals add the property value and the two pilot scores, and add the
    /// trial flight time and the two pilot times.
    /// </summary>
    public void UpdateRecordList()
    {
        if (aircraftGradeList == null)
        {
            return;
        }
        int totalCount = aircraftGradeList.Count;
        // Max with 1 keeps the clamp range valid when there are no records.
        int maxPage = Mathf.Max(1, Mathf.CeilToInt((float)totalCount / perRecordPageNum));

        recordPageIndex = Mathf.Clamp(recordPageIndex, 0, maxPage - 1);

        if (recordPageText != null)
        {
            recordPageText.text = $"{recordPageIndex + 1}/{maxPage}";
        }

        if (recordLeftArrow != null)
        {
            recordLeftArrow.interactable = recordPageIndex > 0;
        }
        if (recordRightArrow != null)
        {
            recordRightArrow.interactable = recordPageIndex < maxPage - 1;
        }

        // Old rows are destroyed backward before the guard, so an empty list or a missing prefab
        // still clears the page.
        for (int i = recordContent.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(recordContent.transform.GetChild(i).gameObject);
        }

        if (totalCount == 0 || recordModulePrefab == null)
        {
            return;
        }

        // start and end are record positions, and the row number shown is position + 1, counting
        // across pages.
        int start = recordPageIndex * perRecordPageNum;
        int end = Mathf.Min(start + perRecordPageNum, totalCount);

        for (int i = start; i < end; i++)
        {
            AircraftGrade data = aircraftGradeList[i];
            GameObject go = Instantiate(recordModulePrefab, recordContent.transform);
            GradeInformation info = go.GetComponent<GradeInformation>();
            if (info != null)
            {
                if (info.idText != null)
                {
                    // Shows the position across all pages, not the stored id.
                    info.idText.text = (i + 1).ToString();
                }
                if (info.dateText != null)
                {
                    info.dateText.text = data.date;
                }
                if (info.modeImage != null)
                {
                    info.modeImage.sprite = modeImageSpriteList[ModeStringToInt(data.mode)];
                }
                if (info.flyModeImage != null)
                {
                    // "-" means the record has no flight: the image is hidden and "-" is shown. An
                    // empty value falls back to the design mode's sprite.
                    if (data.flyMode == "-")
                    {
                        info.flyModeImage.gameObject.SetActive(false);
                        info.flyModeText.text = "-";
                    }
                    else if (!string.IsNullOrEmpty(data.flyMode))
                    {
                        info.flyModeText.gameObject.SetActive(false);
                        info.flyModeImage.sprite = modeImageSpriteList[ModeStringToInt(data.flyMode)];
                    }
                    else
                    {
                        info.flyModeText.gameObject.SetActive(false);
                        info.flyModeImage.sprite = modeImageSpriteList[ModeStringToInt(data.mode)];
                    }
                }
                if (info.propertyTotalTimeText != null)
                {
                    info.propertyTotalTimeText.text = FormatTimeToHHMMSSSS(data.propertyTotalTime);
                }
                // Unlike the other fields, flyTwice is used without a null check, so the row
                // prefab must provide it.
                info.flyTwice.gameObject.SetActive(data.trackFlyTwice == 1);
                float trialTime = 0;
                if (info.propertyTotalScoreText != null)
                {
                    info.propertyTotalScoreText.text = data.propertyTotalScore;
                    if (data.propertyTotalScore != "-" && !string.IsNullOrEmpty(data.propertyTotalScore))
                    {
                        // A score that fails to parse counts as 0 in the row total while its raw
                        // text is still shown.
                        try
                        {
                            trialTime = (float)Convert.ToDouble(data.propertyTotalScore);
                        }
                        catch
                        {
                        }
                    }

                }
                if (info.taskText != null)
                {
                    info.taskText.text = data.task;
                }
                if (info.trackNameText != null)
                {
                    info.trackNameText.text = data.trackName;
                }
                if (info.groupText != null)
                {
                    info.groupText.text = data.groupName;
                }
                float pilotTotalTime1 = 0;
                if (info.pilotTotalTimeText != null)
                {
                    info.pilotTotalTimeText.text = FormatTimeToHHMMSSSS(data.pilotTotalTime);
                    if (data.pilotTotalTime != "-" && !string.IsNullOrEmpty(data.pilotTotalTime))
                    {
                        try
                        {
                            pilotTotalTime1 = (float)Convert.ToDouble(data.pilotTotalTime);
                        }
                        catch
                        {
                            // When the time is not a plain number, it is parsed as a formatted
                            // time string instead.
                            pilotTotalTime1 = TimeUtil.TimeStringToSeconds(data.pilotTotalTime);
                        }

                    }
                }
                float scoreTotal1 = 0;
                if (info.pilotTotalScoreText != null)
                {
                    info.pilotTotalScoreText.text = data.pilotTotalScore;
                    if (data.pilotTotalScore != "-" && !string.IsNullOrEmpty(data.pilotTotalScore))
                    {
                        try
                        {
                            scoreTotal1 = (float)Convert.ToDouble(data.pilotTotalScore);
                        }
                        catch
                        {
                        }
                    }
                }
                float time = 0f;
                if (info.trialFlightTimeText != null)
                {
                    info.trialFlightTimeText.text = FormatTimeToHHMMSSSS(data.trialFlightTime);
                    try
                    {
                        time = (float)Convert.ToDouble(data.trialFlightTime);
                    }
                    catch
                    {
                    }
                }
                float scoreTotal2 = 0;

                if (info.flyModeImage2 != null)
                {
                    // Same three cases for the second flight. Here the empty case hides the image
                    // and shows the text.
                    if (data.flyMode2 == "-")
                    {
                        info.flyModeImage2.gameObject.SetActive(false);
                        info.flyModeText2.text = "-";
                    }
                    else if (!string.IsNullOrEmpty(data.flyMode2))
                    {
                        info.flyModeText2.gameObject.SetActive(false);
                        info.flyModeImage2.sprite = modeImageSpriteList[ModeStringToInt(data.flyMode2)];
                    }
                    else
                    {
                        info.flyModeImage2.gameObject.SetActive(false);
                        info.flyModeText2.gameObject.SetActive(true);
                        info.flyModeImage2.sprite = modeImageSpriteList[ModeStringToInt(data.mode)];
                    }
                }
                if (info.taskText2 != null)
                {
                    info.taskText2.text = data.task2;
                }
                float pilotTotalTime2 = 0;
                if (info.pilotTotalTimeText2 != null)
                {
                    info.pilotTotalTimeText2.text = FormatTimeToHHMMSSSS(data.pilotTotalTime2);
                    if (data.pilotTotalTime2 != "-" && !string.IsNullOrEmpty(data.pilotTotalTime2))
                    {
                        try
                        {
                            pilotTotalTime2 = (float)Convert.ToDouble(data.pilotTotalTime2);
                        }
                        catch
                        {
                            pilotTotalTime2 = TimeUtil.TimeStringToSeconds(data.pilotTotalTime2);
                        }
                    }
                    else
                    {
                        info.pilotTotalTimeText2.text = "-";
                    }
                }
                if (info.pilotTotalScoreText2 != null)
                {
                    info.pilotTotalScoreText2.text = data.pilotTotalScore2;
                    if (data.pilotTotalScore2 != "-" && !string.IsNullOrEmpty(data.pilotTotalScore2))
                    {
                        scoreTotal2 = (float)Convert.ToDouble(data.pilotTotalScore2);
                    }
                }

                if (info.totalScore != null)
                {
                    // Row score is the property value plus both pilot scores, two decimals.
                    // Example: 80 + 12.5 + 0 gives "92.50".
                    info.totalScore.text = (trialTime + scoreTotal1 + scoreTotal2).ToString("F2");
                }

                if (info.totalTime != null)
                {
                    // Row time is the trial flight time plus both pilot times in seconds,
                    // formatted by TimeUtil.
                    info.totalTime.text = TimeUtil.SecondsToTimeString(time + pilotTotalTime1 + pilotTotalTime2).ToString();
                }

                if (info.detailButton != null)
                {
                    // Each closure captures this row's record, so the detail button opens the
                    // right one.
                    AircraftGrade gradeData = data;
                    info.detailButton.onClick.RemoveAllListeners();
                    info.detailButton.onClick.AddListener(() =>
                    {
                        ShowRecordDetail(gradeData);
                    });
                }

                if (info.deleteButton != null)
                {
                    info.deleteButton.onClick.RemoveAllListeners();
                    info.deleteButton.onClick.AddListener(() =>
                    {
                        OpenDeletePrompt(data.id);
                    });
                }
            }
        }
    }

    /// <summary>
    /// Fills the detail panel from one record and hides the list. A missing GradeDetailInformation
    /// leaves the panel open and empty. Totals add the same parts as the list row, but the second
    /// flight's numbers are only read when task2 is set.
    /// </summary>
    private void ShowRecordDetail(AircraftGrade data)
    {
        print(data);
        if (data == null || detailRecordPanel == null)
        {
            return;
        }
        print(detailRecordPanel);
        detailRecordPanel.SetActive(true);
        recordPanel.SetActive(false);

        GradeDetailInformation detail = detailRecordPanel.GetComponent<GradeDetailInformation>();
        if (detail == null)
        {
            return;
        }

        if (detail.accountText != null)
        {
            print("StaticHolder.realName:" + StaticHolder.realName);
            // The logged-in user's real name replaces the record's account whenever one is known.
            if (string.IsNullOrEmpty(StaticHolder.realName))
            {
                detail.accountText.text = data.account;
            }
            else
            {
                detail.accountText.text = StaticHolder.realName;

            }
        }
        // version holds the parsed property score, which is the first part of the detail total.
        float version = 0;
        if (detail.dateText != null)
        {
            detail.dateText.text = data.date;
        }

        if (detail.groupNameText != null)
        {
            detail.groupNameText.text = data.groupName;

        }
        if (detail.propertyTotalTimeText != null)
        {
            detail.propertyTotalTimeText.text = FormatTimeToHHMMSSSS(data.propertyTotalTime);
        }
        if (detail.propertyTotalScoreText != null)
        {
            detail.propertyTotalScoreText.text = data.propertyTotalScore;
            if (data.propertyTotalScore != "-" && !string.IsNullOrEmpty(data.propertyTotalScore))
            {
                version = (float)Convert.ToDouble(data.propertyTotalScore);
            }
        }


        if (detail.phase1Text != null)
        {
            detail.phase1Text.text = data.phase1;
        }
        if (detail.runningDistanceText != null)
        {
            detail.runningDistanceText.text = data.runningDistance;
        }
        if (detail.runningAngleText != null)
        {
            detail.runningAngleText.text = data.runningAngle;
        }
        if (detail.climbingTimeText != null)
        {
            detail.climbingTimeText.text = data.climbingTime;
        }
        if (detail.climbingAngleText != null)
        {
            detail.climbingAngleText.text = data.climbingAngle;
        }

        if (detail.phase2Text != null)
        {
            detail.phase2Text.text = data.phase2;
        }
        if (detail.directionAngleText != null)
        {
            detail.directionAngleText.text = data.directionAngle;
        }
        if (detail.flyingRollText != null)
        {
            detail.flyingRollText.text = data.flyingRoll;
        }
        if (detail.flyingTimeText != null)
        {
            detail.flyingTimeText.text = data.flyingTime;
        }
        if (detail.flyHighminsText != null)
        {
            detail.flyHighminsText.text = data.flyHighmins;
        }
        if (detail.phase3Text != null)
        {
            detail.phase3Text.text = data.phase3;
        }
        if (detail.landingTimeText != null)
        {
            detail.landingTimeText.text = data.landingTime;
        }
        if (detail.landingAngleText != null)
        {
            detail.landingAngleText.text = data.landingAngle;
        }
        if (detail.landingGvalueText != null)
        {
            detail.landingGvalueText.text = data.landingGvalue;
        }
        if (detail.endLandingAngleText != null)
        {
            detail.endLandingAngleText.text = data.endLandingAngle;
        }
        if (detail.landingDistanceText != null)
        {
            detail.landingDistanceText.text = data.landingDistance;
        }

        float pilotTotalTime1 = 0;
        float scoreTotal1 = 0;
        float time = 0;

        if (detail.taskText != null)
        {
            detail.trialFlightTimeText.text = FormatTimeToHHMMSSSS(data.trialFlightTime);
            try
            {
                time = (float)Convert.ToDouble(data.trialFlightTime);
            }
            catch
            {
            }
        }

        if (detail.taskText != null)
        {
            detail.taskText.text = data.task;
        }
        if (detail.trackNameText != null)
        {
            detail.trackNameText.text = data.trackName;
        }
        if (detail.pilotTotalTimeText != null)
        {
            detail.pilotTotalTimeText.text = FormatTimeToHHMMSSSS(data.pilotTotalTime);
            if (data.pilotTotalTime != "-" && !string.IsNullOrEmpty(data.pilotTotalTime))
            {
                try
                {
                    pilotTotalTime1 = (float)Convert.ToDouble(data.pilotTotalTime);
                }
                catch
                {
                    pilotTotalTime1 = TimeUtil.TimeStringToSeconds(data.pilotTotalTime);
                }
            }
        }
        if (detail.pilotTotalScoreText != null)
        {
            detail.pilotTotalScoreText.text = data.pilotTotalScore;
            if (data.pilotTotalScore != "-" && !string.IsNullOrEmpty(data.pilotTotalScore))
            {
                scoreTotal1 = (float)Convert.ToDouble(data.pilotTotalScore);
            }
        }

        float pilotTotalTime2 = 0;
        float scoreTotal2 = 0;
        // "-" or an empty task2 marks a single-flight record. The second block is hidden and its
        // time and score stay 0 in the totals.
        if (data.task2 == "-" || string.IsNullOrEmpty(data.task2))
        {
            detail.Task2BG.gameObject.SetActive(false);
        }
        else
        {
            detail.Task2BG.gameObject.SetActive(true);
            if (detail.taskText2 != null)
            {
                detail.taskText2.text = data.task2;
            }            
            if (detail.trackNameText2 != null)
            {
                detail.trackNameText2.text = data.trackName2;
            }
            
            if (detail.pilotTotalTimeText2 != null)
            {
                detail.pilotTotalTimeText2.text = FormatTimeToHHMMSSSS(data.pilotTotalTime2);
                if (data.pilotTotalTime2 != "-" && !string.IsNullOrEmpty(data.pilotTotalTime2))
                {
                    try
                    {
                        pilotTotalTime2 = (float)Convert.ToDouble(data.pilotTotalTime2);
                    }
                    catch
                    {
                        pilotTotalTime2 = TimeUtil.TimeStringToSeconds(data.pilotTotalTime2);
                    }
                }
            }
            if (detail.pilotTotalScoreText2 != null)
            {
                detail.pilotTotalScoreText2.text = data.pilotTotalScore2;
                if (data.pilotTotalScore2 != "-" && !string.IsNullOrEmpty(data.pilotTotalScore2))
                {
                    scoreTotal2 = (float)Convert.ToDouble(data.pilotTotalScore2);
                }
            }
        }

        if (detail.totalScore != null)
        {
            // Detail score: property value plus both pilot scores, two decimals, matching the list
            // row.
            detail.totalScore.text = (version + scoreTotal1 + scoreTotal2).ToString("F2");
        }

        if (detail.totalTime != null)
        {
            Debug.Log(data.trialFlightTime + "-" + time.ToString() + " " + pilotTotalTime1.ToString() + " " + pilotTotalTime2.ToString());
            detail.totalTime.text = TimeUtil.SecondsToTimeString(time + pilotTotalTime1 + pilotTotalTime2);
        }
    }

    /// <summary>
    /// No bounds check here, because UpdateRecordList clamps the index before drawing.
    /// </summary>
    private void ChangeRecordPage(int delta)
    {
        recordPageIndex += delta;
        UpdateRecordList();
    }

    /// <summary>
    /// Rounds to whole seconds and formats mm:ss. Example: 125.6 becomes 126, which gives "02:06".
    /// Negative input shows "00:00".
    /// </summary>
    private string FormatTimeFromFloat(float totalSeconds)
    {
        totalSeconds = Mathf.Max(0f, totalSeconds);
        int roundedSeconds = Mathf.RoundToInt(totalSeconds);
        int minutes = roundedSeconds / 60;
        int seconds = roundedSeconds % 60;

        return $"{minutes:D2}:{seconds:D2}";
    }

    /// <summary>
    /// Leaves the record panel for the main menu.
    /// </summary>
    public void OnClickReturnMainUI()
    {
        mainUI.SetActive(true);
        recordPanel.SetActive(false);
    }

    /// <summary>
    /// Asks for saved practice settings, filtered by dlcCode in department and pro builds. Without
    /// a network manager it only logs.
    /// </summary>
    public void DownLoadSettingList()
    {
        if (ceShi == null)
        {
            Debug.LogWarning("[RaceManage] 未找到 NetworkManager，跳过配置列表下载（本地测试模式）。");
            return;
        }
        DLCInfo dlcInfo = new DLCInfo();
        if (NetworkManager.isDepartmentMode || NetworkManager.isProDLC)
        {
            dlcInfo.dlcCode = StaticHolder.dlcCode;
        }
        else
        {
            dlcInfo.dlcCode = "";
        }
        StartCoroutine(ceShi.Get(Adress.GetSettingslist, JsonUtility.ToJson(dlcInfo), 0));
    }

    /// <summary>
    /// Draws one page of saved settings. Every entry from practiceList is copied into filteredList
    /// and shown. Paging works as in UpdateRecordList. Each row's Start button makes its setting
    /// current and launches through OpenSoft, and its Delete button opens the prompt for its id.
    /// </summary>
    public void UpdateSettingList()
    {
        string modeString = GetModeString(mode);
        List<PracticeSettings> filteredList = new List<PracticeSettings>();
        if (practiceList != null && practiceList.practiceSettings != null)
        {
            foreach (var settings in practiceList.practiceSettings)
            {
                filteredList.Add(settings);
            }
        }
        int totalCount = filteredList.Count;

        print("totalCount:" + totalCount);
        // At least one page, so an empty list shows "1/1".
        int totalPages = Mathf.Max(1, Mathf.CeilToInt((float)totalCount / perPageNum));


        pageIndex = Mathf.Clamp(pageIndex, 0, totalPages - 1);


        if (pageText != null)
        {
            pageText.text = $"{pageIndex + 1}/{totalPages}";
        }

        if (leftArrow != null)
        {
            leftArrow.interactable = pageIndex > 0;
        }
        if (rightArrow != null)
        {
            rightArrow.interactable = pageIndex < totalPages - 1;
        }

        for (int i = practiceContent.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(practiceContent.transform.GetChild(i).gameObject);
        }

        if (totalCount == 0 || modulePrefab == null)
        {
            return;
        }

        int start = pageIndex * perPageNum;
        int end = Mathf.Min(start + perPageNum, totalCount);

        for (int i = start; i < end; i++)
        {
            PracticeSettings data = filteredList[i];
            GameObject go = Instantiate(modulePrefab, practiceContent.transform);
            ModuleInformation info = go.GetComponent<ModuleInformation>();
            if (info != null)
            {
                if (info.idText != null)
                {
                    info.idText.text = (i + 1).ToString();
                }
                if (info.modeImage != null)
                {
                    info.modeImage.sprite = modeImageSpriteList[ModeStringToInt(data.mode)];
                }
                if (info.timeText != null)
                {
                    info.timeText.text = FormatTime(data.time);
                }
                if (info.flyModeImage != null)
                {
                    if (data.flyMode == "-")
                    {
                        info.flyModeImage.gameObject.SetActive(false);
                        info.flyModeText.gameObject.SetActive(true);
                        info.flyModeText.text = "-";
                    }
                    else if (!string.IsNullOrEmpty(data.flyMode))
                    {
                        info.flyModeImage.gameObject.SetActive(true);
                        info.flyModeText.gameObject.SetActive(false);
                        info.flyModeImage.sprite = modeImageSpriteList[ModeStringToInt(data.flyMode)];
                    }
                    else
                    {
                        info.flyModeImage.gameObject.SetActive(true);
                        info.flyModeText.gameObject.SetActive(false);
                        info.flyModeImage.sprite = modeImageSpriteList[ModeStringToInt(data.mode)];
                    }
                }

                // Shows the fly-twice icon only when trackFlyTwice is 1. The row prefab must
                // provide trackFlyTwiceIcon.
                if (data.trackFlyTwice == 1)
                {
                    info.trackFlyTwiceIcon.gameObject.SetActive(true);
                }
                else
                {
                    info.trackFlyTwiceIcon.gameObject.SetActive(false);

                }

                if (info.taskText != null)
                {
                    info.taskText.text = data.task;
                }
                if (info.trackNameText != null)
                {
                    info.trackNameText.text = data.trackName;
                }
                if (info.flyModeImage2 != null)
                {
                    if (data.flyMode2 == "-")
                    {
                        info.flyModeImage2.gameObject.SetActive(false);
                        info.flyModeText2.gameObject.SetActive(true);
                        info.flyModeText2.text = "-";
                    }
                    else if (!string.IsNullOrEmpty(data.flyMode2))
                    {
                        info.flyModeImage2.gameObject.SetActive(true);
                        info.flyModeText2.gameObject.SetActive(false);
                        info.flyModeImage2.sprite = modeImageSpriteList[ModeStringToInt(data.flyMode2)];
                    }
                    else
                    {
                        info.flyModeImage2.gameObject.SetActive(false);
                        info.flyModeText2.gameObject.SetActive(false);
                        info.flyModeImage2.sprite = modeImageSpriteList[ModeStringToInt(data.mode)];
                    }
                }
                if (info.taskText2 != null)
                {
                    info.taskText2.text = data.task2;
                }

                if (info.trackNameText2 != null)
                {
                    info.trackNameText2.text = data.trackName2;
                }
                // AddListener is used on freshly instantiated rows, so each button carries only
                // this row's handler.
                if (info.deleteButton != null)
                {
                    info.deleteButton.onClick.AddListener(() =>
                    {
                        OpenDeletePromptPractice(data.id);
                    });
                }
                if (info.startButton != null)
                {
                    info.startButton.onClick.AddListener(() =>
                    {
                        // The row's setting object itself becomes current, and OpenSoft then
                        // launches it.
                        currentPracticeSetting = data;
                        OpenSoft();
                    });
                }
            }
        }
    }

    /// <summary>
    /// Maps 0, 1 and 2 to the three difficulty labels stored in settings. Any other index gives the
    /// first label.
    /// </summary>
    private string GetModeString(int modeIndex)
    {
        switch (modeIndex)
        {
            case 0:
                return "普通";
            case 1:
                return "中等";
            case 2:
                return "困难";
        }
        return "普通";
    }
    /// <summary>
    /// The three fixed labels map to 0–2. Other text is looked up by position in the design
    /// dropdown, and anything still unmatched gives 0.
    /// </summary>
    private int ModeStringToIndex(string modeString)
    {
        switch (modeString)
        {
            case "中等":
                return 1;
            case "困难":
                return 2;
            case "普通":
                return 0;
            default:
                if (designModeDropdown != null)
                {
                    for (int i = 0; i < designModeDropdown.options.Count; i++)
                    {
                        if (designModeDropdown.options[i].text == modeString)
                        {
                            return i;
                        }
                    }
                }
                return 0;
        }
    }

    /// <summary>
    /// Same single-binding prompt as OpenDeletePrompt, but confirming deletes a practice setting by
    /// id.
    /// </summary>
    public void OpenDeletePromptPractice(long id)
    {
        deletePromptText.text = "是否删除该模拟练习配置?";
        deletePrompt.gameObject.SetActive(true);
        deleteSureButton.onClick.RemoveAllListeners();
        deleteSureButton.onClick.AddListener(() =>
        {
            Delete(id);
        });
    }

    /// <summary>
    /// Sends a setting whose only meaningful field is id to the delete-setting address.
    /// </summary>
    public void Delete(long id)
    {
        deletePrompt.SetActive(false);
        print(id);
        PracticeSettings settings = new PracticeSettings();
        settings.id = id;
        print(settings + "---" + Adress.DeleteSettingslist);
        StartCoroutine(ceShi.Get(Adress.DeleteSettingslist, JsonUtility.ToJson(settings), 0));
    }

    /// <summary>
    /// Opens the free-form editor and refreshes its mode visuals, the flight 1 lists and the
    /// preview from the current static indices.
    /// </summary>
    public void OnClickAddPractice()
    {
        practicePanel.SetActive(false);
        settingPanel.SetActive(true);
        UpdateModeDisplay();
        UpdateTrackDropdownOptions();
        UpdateTrackImage();
    }

    /// <summary>
    /// Leaves the practice list for the main menu.
    /// </summary>
    public void OnClickReturnPractice()
    {
        practicePanel.SetActive(false);
        mainUI.SetActive(true);
    }

    /// <summary>
    /// Leaves the editor for the practice list without saving.
    /// </summary>
    public void OnClickReturnSetting()
    {
        practicePanel.SetActive(true);
        settingPanel.SetActive(false);
    }

    /// <summary>
    /// Shows the flight selection panel and copies the fly-twice toggle into the pending setting.
    /// </summary>
    private void OnClickSelectDrive()
    {
        if (unSelectDrivePanel != null)
        {
            unSelectDrivePanel.SetActive(false);
        }
        if (selectDrivePanel != null)
        {
            selectDrivePanel.SetActive(true);
        }
        if (toggleDriveSameTwice.isOn)
        {
            uploadPracticeSetting.trackFlyTwice = 1;
        }
        else
        {
            uploadPracticeSetting.trackFlyTwice = 0;
        }
    }

    /// <summary>
    /// Shows the no-flight panel and marks both flights in the pending setting with "-".
    /// trackFlyTwice is set to 0.
    /// </summary>
    private void OnClickUnSelectDrive()
    {
        if (selectDrivePanel != null)
        {
            selectDrivePanel.SetActive(false);
        }
        if (unSelectDrivePanel != null)
        {
            unSelectDrivePanel.SetActive(true);
        }

        uploadPracticeSetting.trackFlyTwice = 0;
        uploadPracticeSetting.flyMode = "-";
        uploadPracticeSetting.task = "-";
        uploadPracticeSetting.trackName = "-";

        uploadPracticeSetting.flyMode2 = "-";
        uploadPracticeSetting.task2 = "-";
        uploadPracticeSetting.trackName2 = "-";
    }

    /// <summary>
    /// Turns a stored difficulty label into a sprite index. Unknown or empty text gives 0, so the
    /// index stays within a three-sprite list.
    /// </summary>
    public int ModeStringToInt(string modeName)
    {
        switch (modeName)
        {
            case "普通":
                return 0;
            case "中等":
                return 1;
            case "困难":
                return 2;
        }
        return 0;
    }

    /// <summary>
    /// Fills uploadPracticeSetting from the editor and uploads it. When the no-flight panel is
    /// showing, every flight field gets "-". Otherwise flight 1 comes from the dropdowns, and
    /// flight 2 too when its toggle is on.
    /// </summary>
    public void SaveSetting()
    {
        uploadPracticeSetting.account = ceShi.userAccount;
        uploadPracticeSetting.mode = GetModeString(mode);
        int validMinute = ValidateMinute(minuteInputField.text);
        int validSecond = ValidateSecond(secondInputField.text);
        // Example: minutes "0" and seconds "75" are clamped to 1 and 59, giving 119 seconds.
        uploadPracticeSetting.time = validMinute * 60 + validSecond;
        uploadPracticeSetting.dlcCode = StaticHolder.dlcCode;

        // The visible no-flight panel decides this, not a stored flag.
        if (unSelectDrivePanel != null && unSelectDrivePanel.activeSelf)
        {
            uploadPracticeSetting.flyMode = "-";
            uploadPracticeSetting.task = "-";
            uploadPracticeSetting.trackName = "-";

            uploadPracticeSetting.flyMode2 = "-";
            uploadPracticeSetting.task2 = "-";
            uploadPracticeSetting.trackName2 = "-";
        }
        else
        {
            uploadPracticeSetting.flyMode = GetModeString(flyMode);
            // Stores the option text, not the index, so the saved task matches the labels
            // TaskNameToIndex understands.
            uploadPracticeSetting.task = taskDropdown != null && taskDropdown.options.Count > 0 ? taskDropdown.options[taskDropdown.value].text : string.Empty;
            Dropdown dd = GetActiveTrackDropdown();
            uploadPracticeSetting.trackName = dd != null && dd.options.Count > 0 ? dd.options[dd.value].text : string.Empty;

            if (toggle2.isOn)
            {
                uploadPracticeSetting.flyMode2 = GetModeString(flyMode2);
                uploadPracticeSetting.task2 = taskDropdown2 != null && taskDropdown2.options.Count > 0 ? taskDropdown2.options[taskDropdown2.value].text : string.Empty;
                dd = GetActiveTrackDropdown2();
                uploadPracticeSetting.trackName2 = dd != null && dd.options.Count > 0 ? dd.options[dd.value].text : string.Empty;
            }
            else
            {
                uploadPracticeSetting.flyMode2 = "-";
                uploadPracticeSetting.task2 = "-";
                uploadPracticeSetting.trackName2 = "-";
            }
            if (toggleDriveSameTwice.isOn)
            {
                uploadPracticeSetting.trackFlyTwice = 1;
            }
            else
            {
                uploadPracticeSetting.trackFlyTwice = 0;
            }
            uploadPracticeSetting.dlcCode = StaticHolder.dlcCode;
        }
        // Outside department and pro builds the code is always sent empty, whatever StaticHolder
        // holds.
        if (!NetworkManager.isDepartmentMode && !NetworkManager.isProDLC)
        {
            uploadPracticeSetting.dlcCode = "";
        }
        print("uploadPracticeSetting:" + JsonUtility.ToJson(uploadPracticeSetting));
        UpdateTrackImage();
        StartCoroutine(ceShi.Get(Adress.AddSettingslist, JsonUtility.ToJson(uploadPracticeSetting), 0));
    }

    /// <summary>
    /// Launches right after starting the upload coroutine, without waiting for its reply.
    /// currentPracticeSetting and uploadPracticeSetting are then the same object.
    /// </summary>
    public void SaveSettingAndStart()
    {
        SaveSetting();
        currentPracticeSetting = uploadPracticeSetting;
        // OpenSoft overwrites this flag from trackFlyTwice straight away.
        StaticHolder.FlyTwiceThisTime = true;
        OpenSoft();
    }

    /// <summary>
    /// Writes the clamped value back, so the field always shows what SaveSetting will use.
    /// </summary>
    private void OnMinuteEndEdit(string value)
    {
        int validValue = ValidateMinute(value);
        minuteInputField.text = validValue.ToString();
    }

    private void OnSecondEndEdit(string value)
    {
        int validValue = ValidateSecond(value);
        secondInputField.text = validValue.ToString();
    }

    /// <summary>
    /// Minutes must be 1–120. Non-numeric input becomes 1 and 500 becomes 120.
    /// </summary>
    private int ValidateMinute(string value)
    {
        if (!int.TryParse(value, out int num))
        {
            num = 1;
        }

        return Mathf.Clamp(num, 1, 120);
    }

    /// <summary>
    /// Seconds must be 0–59. Non-numeric input becomes 0 and 75 becomes 59.
    /// </summary>
    private int ValidateSecond(string value)
    {
        if (!int.TryParse(value, out int num))
        {
            num = 0;
        }

        return Mathf.Clamp(num, 0, 59);
    }

    /// <summary>
    /// Shows only the flight 1 track dropdown for the chosen task and rebuilds flight 1. It then
    /// rebuilds flight 2 around its current caption so the exclusion of flight 1's track is up to
    /// date. When the second flight is off, the flight 1 preview is forced visible.
    /// </summary>
    private void OnTaskChanged(int taskIndex)
    {
        if (!toggle2.isOn)
        {
            trackImage.enabled = true;
            trackImage2.enabled = false;
        }
      
        if (trackDropdown != null)
        {
            trackDropdown.gameObject.SetActive(taskIndex == 0);
        }

        if (trackDropdown1 != null)
        {
            trackDropdown1.gameObject.SetActive(taskIndex == 1);
        }

        if (trackDoubleTaskDropdown1 != null)
        {
            trackDoubleTaskDropdown1.gameObject.SetActive(taskIndex == 2);
        }

        UpdateTrackDropdownOptions();
        // These cross listeners are detached while flight 2 is rebuilt, because restoring its
        // caption can change values and start rebuilds in the other direction.
        trackDropdown1.onValueChanged.RemoveListener(Listener01);
        trackDropdown12.onValueChanged.RemoveListener(Listener11);
        trackDoubleTaskDropdown2.onValueChanged.RemoveListener(Listener12);

        UpdateTrackDropdownOptions2(GetActiveTrackDropdown2().captionText.text);

        trackDropdown1.onValueChanged.AddListener(Listener01);
        trackDropdown12.onValueChanged.AddListener(Listener11);
        trackDoubleTaskDropdown2.onValueChanged.AddListener(Listener12);

        UpdateTrackImage();
    }

    /// <summary>
    /// Mirror of OnTaskChanged for flight 2. It shows the dropdown for the task, rebuilds flight 2,
    /// then rebuilds flight 1 around its current caption with selected cross listeners detached.
    /// </summary>
    private void OnTask2Changed(int taskIndex)
    {
        if (trackDropdown2 != null)
        {
            trackDropdown2.gameObject.SetActive(taskIndex == 0);
        }

        if (trackDropdown12 != null)
        {
            trackDropdown12.gameObject.SetActive(taskIndex == 1);
        }

        if (trackDoubleTaskDropdown2 != null)
        {
            trackDoubleTaskDropdown2.gameObject.SetActive(taskIndex == 2);
        }

        UpdateTrackDropdownOptions2();

        trackDropdown.onValueChanged.RemoveListener(Listener00);
        trackDropdown2.onValueChanged.RemoveListener(Listener10);
        trackDoubleTaskDropdown1.onValueChanged.RemoveListener(Listener02);

        UpdateTrackDropdownOptions(GetActiveTrackDropdown().captionText.text);

        trackDropdown.onValueChanged.AddListener(Listener00);
        trackDropdown2.onValueChanged.AddListener(Listener10);
        trackDoubleTaskDropdown1.onValueChanged.AddListener(Listener02);

        UpdateTrackImage2();
    }

    /// <summary>
    /// Rebuilds all three flight 1 track dropdowns from fresh copies of the pools for flyMode. When
    /// the second flight is on and flight 2's dropdown for the same task is visible, its caption is
    /// removed first so both flights cannot hold the same track. A non-empty target is selected
    /// again if it is still offered.
    /// </summary>
    private void UpdateTrackDropdownOptions(string target = "")
    {
        List<string> easyList = GetTrackOptionsForMode(0);
        List<string> mediumList = GetTrackOptionsForMode(1);
        List<string> difficultList = GetTrackOptionsForMode(2);

        if (trackDropdown != null)
        {
            trackDropdown.ClearOptions();
            // List.Remove drops only the first matching name. Example: flight 2 showing track T
            // removes T from flight 1's task 0 options.
            if (toggle2.isOn && trackDropdown2.gameObject.activeInHierarchy)
            {
                Debug.Log("移除" + trackDropdown2.captionText.text);
                easyList.Remove(trackDropdown2.captionText.text);
            }           
            trackDropdown.AddOptions(easyList);
            // A target that is no longer offered leaves the dropdown on whatever entry AddOptions
            // left selected.
            if (target != "")
            {
                if (easyList.Contains(target))
                {
                    trackDropdown.value = easyList.IndexOf(target);
                }
            }
        }

        if (trackDropdown1 != null)
        {
            trackDropdown1.ClearOptions();
            if (toggle2.isOn && trackDropdown12.gameObject.activeInHierarchy)
            {
                mediumList.Remove(trackDropdown12.captionText.text);
            }           
            trackDropdown1.AddOptions(mediumList);

            if (target != "")
            {
                if (mediumList.Contains(target))
                {
                    trackDropdown1.value = mediumList.IndexOf(target);
                }
            }
        }
        if (trackDoubleTaskDropdown1 != null)
        {
            trackDoubleTaskDropdown1.ClearOptions();
            if (toggle2.isOn && trackDoubleTaskDropdown2.gameObject.activeInHierarchy)
            {
                difficultList.Remove(trackDoubleTaskDropdown2.captionText.text);
            }           
            trackDoubleTaskDropdown1.AddOptions(difficultList);
            if (target != "")
            {
                if (difficultList.Contains(target))
                {
                    trackDoubleTaskDropdown1.value = difficultList.IndexOf(target);
                }
            }
        }
    }

    /// <summary>
    /// Mirror for flight 2 using flyMode2. It removes flight 1's caption when flight 1's dropdown
    /// for that task is visible, or when neither is visible, and it does so whether or not the
    /// second-flight toggle is on.
    /// </summary>
    private void UpdateTrackDropdownOptions2(string target = "")
    {
        List<string> easyList = GetTrackOptionsForMode2(0);
        List<string> mediumList = GetTrackOptionsForMode2(1);
        List<string> difficultList = GetTrackOptionsForMode2(2);

        if (trackDropdown2 != null)
        {
            trackDropdown2.ClearOptions();
            // && binds tighter than ||, so the test reads: flight 1 visible, or both hidden.
            if (trackDropdown.gameObject.activeInHierarchy || !trackDropdown.gameObject.activeInHierarchy && !trackDropdown2.gameObject.activeInHierarchy)
            {
                easyList.Remove(trackDropdown.captionText.text);
            }

            trackDropdown2.AddOptions(easyList);
            if (target != "")
            {
                if (easyList.Contains(target))
                {
                    trackDropdown2.value = easyList.IndexOf(target);
                }
            }
        }
        if (trackDropdown12 != null)
        {
            trackDropdown12.ClearOptions();
            if (trackDropdown1.gameObject.activeInHierarchy || !trackDropdown1.gameObject.activeInHierarchy && !trackDropdown12.gameObject.activeInHierarchy)
            {
                mediumList.Remove(trackDropdown1.captionText.text);
            }
            trackDropdown12.AddOptions(mediumList);

            if (target != "")
            {
                if (mediumList.Contains(target))
                {
                    trackDropdown12.value = mediumList.IndexOf(target);
                }
            }
        }
        if (trackDoubleTaskDropdown2 != null)
        {
            trackDoubleTaskDropdown2.ClearOptions();
            if (trackDoubleTaskDropdown1.gameObject.activeInHierarchy || !trackDoubleTaskDropdown1.gameObject.activeInHierarchy && !trackDoubleTaskDropdown2.gameObject.activeInHierarchy)
            {
                difficultList.Remove(trackDoubleTaskDropdown1.captionText.text);
            }

            trackDoubleTaskDropdown2.AddOptions(difficultList);
            if (target != "")
            {
                if (difficultList.Contains(target))
                {
                    trackDoubleTaskDropdown2.value = difficultList.IndexOf(target);
                }
            }
        }
    }

    /// <summary>
    /// Empties the flight 2 track dropdowns, then rebuilds flight 1 around its current caption. The
    /// cross listener on the active flight 1 dropdown is detached while this happens, so restoring
    /// the value does not refill the lists just cleared.
    /// </summary>
    private void ClearTrackDropdownOptions2()
    {
        trackDropdown2.ClearOptions();
        trackDropdown12.ClearOptions();
        trackDoubleTaskDropdown2.ClearOptions();

        string target = "";
        target = GetActiveTrackDropdown().captionText.text;

        // Detaches only the listener of the flight 1 dropdown that matches the current task, and
        // reattaches that same one afterward.
        if (GetActiveTrackDropdown().Equals(trackDropdown))
        {
            trackDropdown.onValueChanged.RemoveListener(Listener00);
        }
        else if (GetActiveTrackDropdown().Equals(trackDropdown1))
        {
            trackDropdown1.onValueChanged.RemoveListener(Listener01);
        }
        else if (GetActiveTrackDropdown().Equals(trackDoubleTaskDropdown1))
        {
            trackDoubleTaskDropdown1.onValueChanged.RemoveListener(Listener02);
        }

        UpdateTrackDropdownOptions(target);
        UpdateTrackImage();

        if (GetActiveTrackDropdown().Equals(trackDropdown))
        {
            trackDropdown.onValueChanged.AddListener(Listener00);
        }
        else if (GetActiveTrackDropdown().Equals(trackDropdown1))
        {
            trackDropdown1.onValueChanged.AddListener(Listener01);
        }
        else if (GetActiveTrackDropdown().Equals(trackDoubleTaskDropdown1))
        {
            trackDoubleTaskDropdown1.onValueChanged.AddListener(Listener02);
        }
    }

    /// <summary>
    /// Returns a new list copied from the pool for this task and flyMode. Callers can remove names
    /// without changing the pools. A flyMode outside 0–2 or a task outside 0–2 gives an empty list.
    /// </summary>
    private List<string> GetTrackOptionsForMode(int taskIndex)
    {
        List<string> options = new List<string>();

        if (taskIndex == 0)
        {
            switch (flyMode)
            {
                case 0:
                    options.AddRange(easyAList);
                    break;
                case 1:
                    options.AddRange(mediumAList);
                    break;
                case 2:
                    options.AddRange(difficultAList);
                    break;
            }
        }
        else if (taskIndex == 1)
        {
            switch (flyMode)
            {
                case 0:
                    options.AddRange(easyBList);
                    break;
                case 1:
                    options.AddRange(mediumBList);
                    break;
                case 2:
                    options.AddRange(difficultBList);
                    break;
            }
        }
        else if (taskIndex == 2)
        {
            switch (flyMode)
            {
                case 0:
                    options.AddRange(easyCList);
                    break;
                case 1:
                    options.AddRange(mediumCList);
                    break;
                case 2:
                    options.AddRange(difficultCList);
                    break;
            }
        }

        return options ?? new List<string>();
    }

    /// <summary>
    /// Same as GetTrackOptionsForMode but keyed by flyMode2 for the second flight.
    /// </summary>
    private List<string> GetTrackOptionsForMode2(int taskIndex)
    {
        List<string> options = new List<string>();

        if (taskIndex == 0)
        {
            switch (flyMode2)
            {
                case 0:
                    options.AddRange(easyAList);
                    break;
                case 1:
                    options.AddRange(mediumAList);
                    break;
                case 2:
                    options.AddRange(difficultAList);
                    break;
            }
        }
        else if (taskIndex == 1)
        {
            switch (flyMode2)
            {
                case 0:
                    options.AddRange(easyBList);
                    break;
                case 1:
                    options.AddRange(mediumBList);
                    break;
                case 2:
                    options.AddRange(difficultBList);
                    break;
            }
        }
        else if (taskIndex == 2)
        {
            switch (flyMode2)
            {
                case 0:
                    options.AddRange(easyCList);
                    break;
                case 1:
                    options.AddRange(mediumCList);
                    break;
                case 2:
                    options.AddRange(difficultCList);
                    break;
            }
        }

        return options ?? new List<string>();
    }

    /// <summary>
    /// Moves the page and asks the server again. pageIndex is only clamped when UpdateSettingList
    /// runs.
    /// </summary>
    private void ChangePage(int delta)
    {
        pageIndex += delta;
        DownLoadSettingList();
    }

    /// <summary>
    /// Whole seconds to mm:ss. Example: 125 gives "02:05", and negatives give "00:00".
    /// </summary>
    private string FormatTime(int totalSeconds)
    {
        totalSeconds = Mathf.Max(0, totalSeconds);
        int minutes = totalSeconds / 60;
        int seconds = totalSeconds % 60;

        return $"{minutes:D2}:{seconds:D2}";
    }


    /// <summary>
    /// Turns a seconds string into mm:ss.ff. Example: "75.5" gives minute 1 and 15.5 s, shown as
    /// "01:15.50". Empty gives "00:00.00". float.TryParse follows the current culture's decimal
    /// separator.
    /// </summary>
    private string FormatTimeToHHMMSSSS(string timeString)
    {
        if (string.IsNullOrEmpty(timeString))
        {
            return "00:00.00";
        }

        float totalSeconds = 0f;
        if (float.TryParse(timeString, out totalSeconds))
        {
            totalSeconds = Mathf.Max(0f, totalSeconds);

            int minutes = Mathf.FloorToInt(totalSeconds / 60f);
            float seconds = totalSeconds % 60f;
            return string.Format("{0:D2}:{1:00.00}", minutes, seconds);
        }
        else
        {
            // Text that is not a number, such as "-", is shown unchanged.
            return timeString;
        }
    }
    /// <summary>
    /// Task 0 maps to trackDropdown and task 1 to trackDropdown1. Any other task, or a null task
    /// dropdown, maps to trackDoubleTaskDropdown1.
    /// </summary>
    private Dropdown GetActiveTrackDropdown()
    {
        if (taskDropdown != null && taskDropdown.value == 0)
        {
            return trackDropdown;
        }
        else if (taskDropdown != null && taskDropdown.value == 1)
        {
            return trackDropdown1;
        }
        return trackDoubleTaskDropdown1;
    }

    /// <summary>
    /// Flight 2 equivalent: task 0 gives trackDropdown2, task 1 gives trackDropdown12, and anything
    /// else gives trackDoubleTaskDropdown2.
    /// </summary>
    private Dropdown GetActiveTrackDropdown2()
    {
        if (taskDropdown2 != null && taskDropdown2.value == 0)
        {
            return trackDropdown2;
        }
        if (taskDropdown2 != null && taskDropdown2.value == 1)
        {
            return trackDropdown12;
        }
        return trackDoubleTaskDropdown2;
    }

    /// <summary>
    /// Finds flight 1's preview by looking up the shown caption in the Inspector name list for the
    /// task and flyMode. It does not look in the A/B/C pools, so a track known only from scene info
    /// has no sprite. In that case the preview is hidden and both save buttons are disabled. A
    /// found sprite shows the preview, hides flight 2's and enables saving.
    /// </summary>
    private void UpdateTrackImage()
    {
        if (trackImage == null || normaltrackSprites == null || mediumtrackSprites == null || difficulttrackSprites == null ||
            normaltrackSprites1 == null || mediumtrackSprites1 == null || difficulttrackSprites1 == null)
            return;

        int taskIndex = taskDropdown != null ? taskDropdown.value : 0;
        Dropdown dropdown = GetActiveTrackDropdown();
        int selectedOptionIndex = 0;
        if (dropdown != null && dropdown.options.Count > 0)
        {
            selectedOptionIndex = Mathf.Clamp(dropdown.value, 0, dropdown.options.Count - 1);
        }
        int selectedIndex = selectedOptionIndex;
        Sprite sprite = null;

        if (taskIndex == 0)
        {
            if (flyMode == 0)
            {
                // selectedIndex from the dropdown value is replaced by the caption's position in
                // the name list. The sprite therefore follows the name, not the option order.
                selectedIndex = normalOptionsList.IndexOf(dropdown.captionText.text);
                Debug.Log(selectedIndex);
                if (selectedIndex == -1)
                {
                    sprite = null;
                }
                else
                {
                    sprite = normaltrackSprites[selectedIndex];
                }
            }
            else if (flyMode == 1)
            {
                selectedIndex = mediumOptionsList.IndexOf(dropdown.captionText.text);
                if (selectedIndex == -1)
                {
                    sprite = null;
                }
                else
                {
                    sprite = mediumtrackSprites[selectedIndex];
                }
            }
            else
            {
                selectedIndex = difficultOptionsList.IndexOf(dropdown.captionText.text);
                if (selectedIndex == -1)
                {
                    sprite = null;
                }
                else
                {
                    sprite = difficulttrackSprites[selectedIndex];
                }
            }
        }
        else if (taskIndex == 1)
        {
            if (flyMode == 0)
            {
                selectedIndex = normalOptions1List.IndexOf(dropdown.captionText.text);
                if (selectedIndex == -1)
                {
                    sprite = null;
                }
                else
                {
                    sprite = normaltrackSprites1[selectedIndex];
                }
            }
            else if (flyMode == 1)
            {
                selectedIndex = mediumOptions1List.IndexOf(dropdown.captionText.text);
                if (selectedIndex == -1)
                {
                    sprite = null;
                }
                else
                {
                    sprite = mediumtrackSprites1[selectedIndex];
                }
            }
            else
            {
                selectedIndex = difficultOptions1List.IndexOf(dropdown.captionText.text);
                if (selectedIndex == -1)
                {
                    sprite = null;
                }
                else
                {
                    sprite = difficulttrackSprites1[selectedIndex];
                }
            }
        }
        else if (taskIndex == 2)
        {
            if (flyMode == 0)
            {
                selectedIndex = normalOptions2List.IndexOf(dropdown.captionText.text);
                if (selectedIndex == -1)
                {
                    sprite = null;
                }
                else
                {
                    sprite = normaltrackSprites2[selectedIndex];
                }
            }
            else if (flyMode == 1)
            {
                selectedIndex = mediumOptions2List.IndexOf(dropdown.captionText.text);
                if (selectedIndex == -1)
                {
                    sprite = null;
                }
                else
                {
                    sprite = mediumtrackSprites2[selectedIndex];
                }
            }
            else
            {
                selectedIndex = difficultOptions2List.IndexOf(dropdown.captionText.text);
                if (selectedIndex == -1)
                {
                    sprite = null;
                }
                else
                {
                    sprite = difficulttrackSprites2[selectedIndex];
                }
            }
        }

        // The save buttons follow this result, so a track without preview art cannot be saved or
        // started.
        if (sprite != null)
        {
            trackImage.sprite = sprite;
            trackImage.enabled = true;
            trackImage2.enabled = false;
            saveSettingBt.interactable = true;
            saveSettingAndStartBt.interactable = true;
            RectTransform rectTransform = trackImage.GetComponent<RectTransform>();
            if (rectTransform != null)
            {
                // Example: a 1920×1080 texture gives aspect 1.777…, so the rect becomes 960 wide
                // and 540 high.
                float targetHeight = 960f;
                float aspectRatio = (float)sprite.texture.width / sprite.texture.height;
                float newWidth = targetHeight / aspectRatio;
                rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, targetHeight);
                rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newWidth);
            }
        }
        else
        {
            // Only flight 1's preview is hidden here, and the flight 2 image is left as it was.
            trackImage.enabled = false;
            saveSettingBt.interactable = false;
            saveSettingAndStartBt.interactable = false;
        }
    }

    /// <summary>
    /// Flight 2 counterpart of UpdateTrackImage, keyed by taskDropdown2 and flyMode2. It also sets
    /// the save buttons, so they follow whichever preview was updated last.
    /// </summary>
    private void UpdateTrackImage2()
    {
        if (trackImage2 == null || normaltrackSprites == null || mediumtrackSprites == null || difficulttrackSprites == null ||
            normaltrackSprites1 == null || mediumtrackSprites1 == null || difficulttrackSprites1 == null)
            return;


        int taskIndex = taskDropdown2 != null ? taskDropdown2.value : 0;
        Dropdown dropdown = GetActiveTrackDropdown2();
        int selectedOptionIndex = 0;
        if (dropdown != null && dropdown.options.Count > 0)
        {
            selectedOptionIndex = Mathf.Clamp(dropdown.value, 0, dropdown.options.Count - 1);
        }
        int selectedIndex = selectedOptionIndex;
        Sprite sprite = null;

        if (taskIndex == 0)
        {
            if (flyMode2 == 0)
            {
                selectedIndex = normalOptionsList.IndexOf(dropdown.captionText.text);
                if (selectedIndex == -1)
                {
                    sprite = null;
                }
                else
                {
                    sprite = normaltrackSprites[selectedIndex];
                }
            }
            else if (flyMode2 == 1)
            {
                selectedIndex = mediumOptionsList.IndexOf(dropdown.captionText.text);
                if (selectedIndex == -1)
                {
                    sprite = null;
                }
                else
                {
                    sprite = mediumtrackSprites[selectedIndex];
                }
            }
            else
            {
                selectedIndex = difficultOptionsList.IndexOf(dropdown.captionText.text);
                if (selectedIndex == -1)
                {
                    sprite = null;
                }
                else
                {
                    sprite = difficulttrackSprites[selectedIndex];
                }
            }
        }
        else if (taskIndex == 1)
        {
            if (flyMode2 == 0)
            {
                selectedIndex = normalOptions1List.IndexOf(dropdown.captionText.text);
                if (selectedIndex == -1)
                {
                    sprite = null;
                }
                else
                {
                    sprite = normaltrackSprites1[selectedIndex];
                }
            }
            else if (flyMode2 == 1)
            {
                selectedIndex = mediumOptions1List.IndexOf(dropdown.captionText.text);
                if (selectedIndex == -1)
                {
                    sprite = null;
                }
                else
                {
                    sprite = mediumtrackSprites1[selectedIndex];
                }
            }
            else
            {
                selectedIndex = difficultOptions1List.IndexOf(dropdown.captionText.text);
                if (selectedIndex == -1)
                {
                    sprite = null;
                }
                else
                {
                    sprite = difficulttrackSprites1[selectedIndex];
                }
            }
        }
        else if (taskIndex == 2)
        {
            if (flyMode2 == 0)
            {
                selectedIndex = normalOptions2List.IndexOf(dropdown.captionText.text);
                if (selectedIndex == -1)
                {
                    sprite = null;
                }
                else
                {
                    sprite = normaltrackSprites2[selectedIndex];
                }
            }
            else if (flyMode2 == 1)
            {
                selectedIndex = mediumOptions2List.IndexOf(dropdown.captionText.text);
                if (selectedIndex == -1)
                {
                    sprite = null;
                }
                else
                {
                    sprite = mediumtrackSprites2[selectedIndex];
                }
            }
            else
            {
                selectedIndex = difficultOptions2List.IndexOf(dropdown.captionText.text);
                if (selectedIndex == -1)
                {
                    sprite = null;
                }
                else
                {
                    sprite = difficulttrackSprites2[selectedIndex];
                }
            }
        }

        if (sprite != null)
        {
            trackImage2.sprite = sprite;
            trackImage2.enabled = true;
            trackImage.enabled = false;
            saveSettingBt.interactable = true;
            saveSettingAndStartBt.interactable = true;

            RectTransform rectTransform = trackImage2.GetComponent<RectTransform>();
            if (rectTransform != null)
            {
                float targetHeight = 960f;

                float aspectRatio = (float)sprite.texture.width / sprite.texture.height;
                float newWidth = targetHeight / aspectRatio;

                rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, targetHeight);
                rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, newWidth);
            }
        }
        else
        {
            trackImage2.enabled = false;
            saveSettingBt.interactable = false;
            saveSettingAndStartBt.interactable = false;
        }

        // With the second flight off, the flight 1 preview is forced back whatever the lookup
        // found.
        if (!toggle2.isOn)
        {
            trackImage2.enabled = false;
            trackImage.enabled = true;

        }
    }
    /// <summary>
    /// Sets the design difficulty and refreshes the editor's mode visuals, the flight 1 lists and
    /// the preview.
    /// </summary>
    public void SelectMode(int index)
    {
        // Logged before the assignment, so it prints the previous mode.
        print("SelectMode:" + mode);
        mode = index;

        UpdateModeDisplay();
        UpdateTrackDropdownOptions();
        UpdateTrackImage();

    }
    /// <summary>
    /// Changes flight 1's difficulty, rebuilds flight 1 and its preview, then rebuilds flight 2
    /// around its current caption so the exclusion follows flight 1's new list. Selected cross
    /// listeners stay detached until the end.
    /// </summary>
    public void SelectFlyMode(int index)
    {
        trackDropdown1.onValueChanged.RemoveListener(Listener01);
        trackDropdown12.onValueChanged.RemoveListener(Listener11);
        trackDoubleTaskDropdown2.onValueChanged.RemoveListener(Listener12);
        flyMode = index;
        UpdateModeDisplay();
        UpdateTrackDropdownOptions();
        UpdateTrackImage();
        UpdateTrackDropdownOptions2(GetActiveTrackDropdown2().captionText.text);
        trackDropdown1.onValueChanged.AddListener(Listener01);
        trackDropdown12.onValueChanged.AddListener(Listener11);
        trackDoubleTaskDropdown2.onValueChanged.AddListener(Listener12);
    }

    /// <summary>
    /// Flight 2 mirror: changes flyMode2, rebuilds flight 2 and its preview, then rebuilds flight 1
    /// around its caption with selected cross listeners detached.
    /// </summary>
    public void SelectFlyMode2(int index)
    {
        trackDropdown.onValueChanged.RemoveListener(Listener00);
        trackDropdown2.onValueChanged.RemoveListener(Listener10);
        trackDoubleTaskDropdown1.onValueChanged.RemoveListener(Listener02);
        flyMode2 = index;
        UpdateModeDisplay2();
        UpdateTrackDropdownOptions2();
        UpdateTrackImage2();
        UpdateTrackDropdownOptions(GetActiveTrackDropdown().captionText.text);
        trackDropdown.onValueChanged.AddListener(Listener00);
        trackDropdown2.onValueChanged.AddListener(Listener10);
        trackDoubleTaskDropdown1.onValueChanged.AddListener(Listener02);
    }

    /// <summary>
    /// Syncs the mode images and dropdowns to the static indices. Only the modeShowList entry at
    /// mode's position stays active. Setting a dropdown value to a different index raises that
    /// dropdown's onValueChanged handler.
    /// </summary>
    private void UpdateModeDisplay()
    {
        print("mode:" + mode + "flymode:" + flyMode);
        if (modeImage != null && modeImageSpriteList != null && mode >= 0 && mode < modeImageSpriteList.Count)
        {
            modeImage.sprite = modeImageSpriteList[mode];
            flyModeImage.sprite = modeImageSpriteList[flyMode];
            modeDropDown.value = mode;
            flyModeDropDown.value = flyMode;
        }

        if (modeShowList != null)
        {
            for (int i = 0; i < modeShowList.Count; i++)
            {
                if (modeShowList[i] != null)
                {
                    modeShowList[i].SetActive(i == mode);
                }
            }
        }
    }
    /// <summary>
    /// Same as UpdateModeDisplay, but syncs flight 2's image and dropdown from flyMode2.
    /// </summary>
    private void UpdateModeDisplay2()
    {
        print("mode:" + mode + "flymode:" + flyMode2);
        if (modeImage != null && modeImageSpriteList != null && mode >= 0 && mode < modeImageSpriteList.Count)
        {
            modeImage.sprite = modeImageSpriteList[mode];
            flyModeImage2.sprite = modeImageSpriteList[flyMode2];
            modeDropDown.value = mode;
            flyModeDropDown2.value = flyMode2;
        }

        if (modeShowList != null)
        {
            for (int i = 0; i < modeShowList.Count; i++)
            {
                if (modeShowList[i] != null)
                {
                    modeShowList[i].SetActive(i == mode);
                }
            }
        }
    }

    private void Update()
    {
    }

    private bool isOpen;
    /// <summary>
    /// Static flag shared by all instances. InitUI clears it each time the menu starts.
    /// </summary>
    public static bool isSubmitGrade;
    private float timer;
    public CanvasGroup canvasGroup;
    public GameObject securityMask;

    /// <summary>
    /// Hides the mask that OpenEditorRaceContestSoft shows.
    /// </summary>
    public void Recover()
    {
        securityMask.SetActive(false);
    }

    /// <summary>
    /// Goes to StartMenu2D when both currentAircraft.json and aircraftGrade.json exist. It stays
    /// put when the saved setting's task is "-" or the setting file cannot be read or parsed.
    /// Example: both files present and no setting file loads the menu.
    /// </summary>
    private void CheckAndLoadScene()
    {
        string streamingPath = Application.streamingAssetsPath;
        string currentAircraftPath = System.IO.Path.Combine(streamingPath, "currentAircraft.json");
        string aircraftGradePath = System.IO.Path.Combine(streamingPath, "aircraftGrade.json");
        string currentPracticeSettingPath = System.IO.Path.Combine(streamingPath, "currentPracticeSetting.json");

        if (System.IO.File.Exists(currentAircraftPath) && System.IO.File.Exists(aircraftGradePath))
        {
            if (System.IO.File.Exists(currentPracticeSettingPath))
            {
                try
                {
                    string jsonContent = System.IO.File.ReadAllText(currentPracticeSettingPath);
                    PracticeSettings setting = JsonUtility.FromJson<PracticeSettings>(jsonContent);

                    // A no-flight setting keeps the user here even though aircraft and grade files
                    // exist.
                    if (setting != null && setting.task == "-")
                    {
                        return;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("读取 currentPracticeSetting.json 失败: " + e.Message);
                    return;
                }
            }

            SceneLoader.Instance.LoadScene("StartMenu2D", GetImageIndexBySceneName("StartMenu2D"));
        }
    }

    /// <summary>
    /// Process started by OpenEditorRaceContestSoft. ExamSoft checks it.
    /// </summary>
    private System.Diagnostics.Process a;

    /// <summary>
    /// Launches the current setting. It needs currentPracticeSetting, ceShi and its aircraftGrade
    /// to be set. It copies the setting and grade details into the network manager, marks the
    /// session as a contest, clears old aircraft files, then writes the setting file and loads
    /// EditPlane through WriteNewuuId.
    /// </summary>
    public void OpenSoft()
    {
        StaticHolder.FlyTwiceThisTime = currentPracticeSetting.trackFlyTwice == 1;
        ceShi.practiceSettings = currentPracticeSetting;
        ceShi.aircraftGrade.account = ceShi.userAccount;
        ceShi.aircraftGrade.date = DateTime.Now.ToString("yyyy/MM/dd");
        ceShi.aircraftGrade.mode = ceShi.practiceSettings.mode;
        // "-" is kept, an empty flight mode falls back to the design mode, and any other value is
        // copied.
        if (ceShi.practiceSettings.flyMode == "-")
        {
            ceShi.aircraftGrade.flyMode = "-";
        }
        else if (!string.IsNullOrEmpty(ceShi.practiceSettings.flyMode))
        {
            ceShi.aircraftGrade.flyMode = ceShi.practiceSettings.flyMode;
        }
        else
        {
            ceShi.aircraftGrade.flyMode = ceShi.practiceSettings.mode;

        }
        print("currentPracticeSetting:" + currentPracticeSetting);
        NetworkManager.isContest = true;
        // Deletion comes before WriteNewuuId writes the new setting file, so only the setting
        // survives into the next scene.
        DeleteAircraftFiles();
        WriteNewuuId(2);
    }

    /// <summary>
    /// Starts the external program under the data folder, shows the mask and quits after 0.5 s.
    /// </summary>
    public void OpenEditorRaceContestSoft()
    {
        a = System.Diagnostics.Process.Start(Application.dataPath + "/PATH/EditorRaceContest/EditorRaceContest.exe");
        securityMask.SetActive(true);
        // Invoke looks the method up by its name string, so renaming Exit breaks this call without
        // a compile error.
        Invoke("Exit", 0.5f);
    }

    /// <summary>
    /// Removes currentAircraft.json, aircraftGrade.json and the files directly inside
    /// AircraftTexture. Subfolders are left alone, because GetFiles lists only the top level.
    /// Failures on texture files are logged per file, but failures on the two JSON files are not
    /// caught.
    /// </summary>
    private void DeleteAircraftFiles()
    {
        string streamingPath = Application.streamingAssetsPath;

        string currentAircraftPath = System.IO.Path.Combine(streamingPath, "currentAircraft.json");
        string aircraftGradePath = System.IO.Path.Combine(streamingPath, "aircraftGrade.json");

        if (System.IO.File.Exists(currentAircraftPath))
        {
            System.IO.File.Delete(currentAircraftPath);
        }
        if (System.IO.File.Exists(aircraftGradePath))
        {
            System.IO.File.Delete(aircraftGradePath);
        }

        // Built with "/" rather than Path.Combine, unlike the paths above.
        string textureFolderPath = Application.streamingAssetsPath + "/AircraftTexture";
        if (System.IO.Directory.Exists(textureFolderPath))
        {
            string[] filePaths = System.IO.Directory.GetFiles(textureFolderPath);
            foreach (string filePath in filePaths)
            {
                try
                {
                    System.IO.File.Delete(filePath);
                }
                catch (System.Exception e)
                {
                    Debug.LogWarning("删除文件失败: " + filePath + ", 错误: " + e.Message);
                }
            }
        }
    }

    /// <summary>
    /// Builds a UUID1 entry from the login data inside a UUIDObj1. It writes currentPracticeSetting
    /// as JsonUtility JSON to currentPracticeSetting.json and then loads EditPlane. A failed write
    /// throws before the scene load.
    /// </summary>
    public void WriteNewuuId(int index)
    {
        UUID1 newUUId = new UUID1();
        NetworkManager networkManager = FindObjectOfType<NetworkManager>();
        newUUId.username = networkManager.username;
        newUUId.password = ceShi.loginuser.password;
        newUUId.realname = ceShi.realname;
        newUUId.token = NetworkManager.token;
        // Client and Institution builds take the phone from the NetworkManager found in the scene.
        // Other editions take it from ceShi's login data.
        if (StaticHolder.projectEnum == ProjectEnum.Client || StaticHolder.projectEnum == ProjectEnum.Institution)
        {
            newUUId.phone = networkManager.phone;
        }
        else
        {
            newUUId.phone = ceShi.logindata.userPhone;
        }

        UUIDObj1 obj1 = new UUIDObj1();
        obj1.uuIdlist.Add(newUUId);

        // The file gets the current setting only, in the same format WritePracticeSettingJson
        // uses.
        string json = JsonUtility.ToJson(currentPracticeSetting);

        System.IO.File.WriteAllText(Application.streamingAssetsPath + "/currentPracticeSetting.json", json);

        LoadEditPlane();
    }

    /// <summary>
    /// Loads EditPlane with the background index that GetImageIndexBySceneName gives for it, which
    /// is 1.
    /// </summary>
    public void LoadEditPlane()
    {
        SceneLoader.Instance.LoadScene("EditPlane", GetImageIndexBySceneName("EditPlane"));
    }

    /// <summary>
    /// Returns false only while the started process is still running under the given name. It
    /// returns true when nothing was started or the process has exited. HasExited is checked first,
    /// so ProcessName is never read from an exited process.
    /// </summary>
    public bool ExamSoft(string name)
    {
        bool pass = true;
        if (a != null)
        {
            if (!a.HasExited && a.ProcessName == name)
            {
                pass = false;
            }
        }
        return pass;
    }

    /// <summary>
    /// Serializable wrapper. JsonUtility cannot serialize a bare list at the top level, so the list
    /// lives in a field.
    /// </summary>
    [Serializable]
    public class UUIDObj1
    {
        public List<UUID1> uuIdlist = new List<UUID1>();
    }

    /// <summary>
    /// Serializable login record with plain public fields, in the shape JsonUtility writes.
    /// </summary>
    [Serializable]
    public class UUID1
    {
        public string username;
        public string password;
        public string realname;
        public string uuId;
        public string token;
        public string phone;
        public bool isVR;
    }
}
