/*
 * Drives the main menu of a flight-practice launcher. It wires buttons to panel switches, keeps
 * volume and quality in PlayerPrefs and a JSON file, and pages through two lists (flight grade
 * records and saved practice settings) by instantiating one prefab row per item. Server work goes
 * through coroutines started on ceShi.Get with an Address endpoint and a JSON payload; the lists
 * themselves are read from aircraftGradeList and practiceList, which these methods only render.
 * The static mode (0, 1 or 2) chosen in SelectMode drives setting filters, track dropdown options,
 * mode visuals and the track sprite index. Launching a practice clears old result files, writes
 * login and setting JSON into the external program's StreamingAssets folder and starts that
 * program. Update then polls about every two seconds until it exits, after which Recover decides
 * from the files it left whether to load the StartMenu2D scene.
 */
using System;
using System.IO;
using System.Collections.Generic;
using Newtonsoft.Json;
using Cysharp.Threading.Tasks;
using LitJson;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

using Debug = UnityEngine.Debug;

/// <summary>
/// Start runs InitUI once, so every listener below is added a single time per instance; the
/// references InitUI uses without null checks (such as practiceBt, recordContent and
/// minuteInputField) must be assigned in the Inspector or InitUI throws.
/// </summary>
public class RaceManage : MonoBehaviour
{
    public NetCeShi ceShi; //主要功能实现脚本 
    public GameObject mainUI; //主页面（进入页面）
    public Button practiceBt, recordBt;//模式
    public Button closeMainUIBt;//关闭主页面
    public GameObject changeAccountPanel; //切换账号
    public GameObject loginPanel;
    public Button changeAccountButton; //切换账号确定按钮
    public Button exitButton; //退出
    public Text userNameText;//用户名
    public Button totalSettingBt; //全局设置
    public Slider musicSlider; //音乐滑动条
    public GameObject totalSettingPanel; //全局设置页面
    public GameObject closeTotalSettingButton; //关闭全局设置按钮
    public Button tutorialButton;//教学视频按钮
    public GameObject TutorialPanel; //教学视频页面
    public Button closeTutorialButton;//关闭教学视频按钮
    public GameObject modePanel, recordPanel;  //模式选择面板 和 记录界面
    public Button lowModeBt, normalModeBt, highModeBt, recordReturnBt, modeReturnBt;//3个模式的按钮，返回按钮
    public GameObject recordContent;
    /// <summary>
    /// Zero-based record page; ChangeRecordPage can push it out of range, and UpdateRecordList
    /// clamps it back before use.
    /// </summary>
    public int recordPageIndex = 0;
    /// <summary>
    /// Rows per record page; it is the divisor of the page count, so it must stay above zero.
    /// </summary>
    public int perRecordPageNum = 10;   //每一页内容数量
    public GameObject recordModulePrefab;//记录子模块预制体
    public Text recordPageText; // 记录页码
    public Button recordLeftArrow, recordRightArrow;// 记录页面切换按钮
    public GameObject detailRecordPanel;//记录详情界面
    public Button detailRecordReturnBt;//返回记录界面按钮
    /// <summary>
    /// Grade records shown by UpdateRecordList; this class never writes the list, it only renders
    /// whatever it holds when UpdateRecordList is called.
    /// </summary>
    public List<AircraftGrade> aircraftGradeList = new List<AircraftGrade>();
    /// <summary>
    /// Serialized as JSON by UpLoadGrade; nothing in this class assigns it.
    /// </summary>
    public AircraftGrade currentGrade;
    public Button upLoadGradeBt; //上传记录按钮
    public GameObject practicePanel;
    public Button addPracticeBt, practiceReturnBt;  //练习设置按钮，返回按钮
    public GameObject practiceContent;
    /// <summary>
    /// Zero-based settings page, reset to 0 by SelectMode and clamped only inside
    /// UpdateSettingList.
    /// </summary>
    public int pageIndex = 0;       //当前页码
    public int perPageNum = 10;   //每一页内容数量
    public GameObject modulePrefab;
    public Text pageText; //页码
    public Button leftArrow, rightArrow; //页面切换按钮
    public GameObject settingPanel;//设置面板
    public Button settingReturnBt;//设置返回按钮

    public Text modeText;//模式文本
    public Image modeImage; //模式示意图
    public InputField minuteInputField, secondInputField; //分钟 秒
    public Button selectDriveBt;//进入
    public GameObject selectDrivePanel;//进入详情页面
    public Button unSelectDriveBt;//不进入
    public GameObject unSelectDrivePanel;//不进入详情页面
    public Dropdown taskDropdown; //任务
    public Dropdown trackDropdown; //赛道
    public Dropdown trackDropdown1;//赛道1
    public Image trackImage;//赛道示意图
    public List<Toggle> qualityToggleList = new List<Toggle>();// 质量 0 低 1 中 2 高
    public List<Sprite> modeImageSpriteList = new List<Sprite>();//训练模式 0 入门 1 进阶 2 高史诗
    public List<GameObject> modeShowList = new List<GameObject>();
    public List<Sprite> trackSprites = new List<Sprite>();
    public Button saveSettingBt, saveSettingAndStartBt;//保存并开始 和只保存
    /// <summary>
    /// One object reused for every save: SaveSetting overwrites its fields each time, and
    /// SaveSettingAndStart makes currentPracticeSetting refer to this same instance.
    /// </summary>
    public PracticeSettings uploadPracticeSetting = new PracticeSettings();
    //训练模式
    public static int mode;

    // 赛道选项（黄色任务的赛道1）
    public List<string> normalOptionsList = new List<string>(); // 普通
    /// <summary>
    /// The three lists just above feed trackDropdown and the three below feed trackDropdown1,
    /// chosen by mode in GetTrackOptionsForMode; the position of each name must match the
    /// ten-per-mode layout of trackSprites read by UpdateTrackImage.
    /// </summary>
    public List<string> mediumOptionsList = new List<string>(); // 中等
    public List<string> difficultOptionsList = new List<string>(); // 困难

    // 赛道1选项（红色任务的赛道2）
    public List<string> normalOptions1List = new List<string>(); // 普通1
    public List<string> mediumOptions1List = new List<string>(); // 中等1
    public List<string> difficultOptions1List = new List<string>(); // 困难1

    #region 获取设置列表
    /// <summary>
    /// Saved practice settings that UpdateSettingList filters by mode string; this class reads it
    /// but never assigns it.
    /// </summary>
    public PracticeList practiceList;
    #endregion

    #region 目标板块
    /// <summary>
    /// Setting handed to the external program: a row's start button or SaveSettingAndStart sets it,
    /// and WriteNewuuId writes it to currentPracticeSetting.json.
    /// </summary>
    public PracticeSettings currentPracticeSetting; //现在的练习设置
    #endregion

    public LoadSceneManage loadSceneManage; //切换场景

    void Start()
    {
        // Start Code
        InitUI();
    }

    #region 用户界面和相关设置

    /// <summary>
    /// Binds every button, toggle, slider, input field and dropdown, then restores global settings,
    /// fills the track dropdowns and requests the grade list. Toggle listeners are added before
    /// InitTotalSetting so its isOn assignments reach ChangeToggle, and dropdown listeners are
    /// attached before the first OnTaskChanged call.
    /// </summary>
    private void InitUI()
    {
        practiceBt.onClick.AddListener(OnClickPractice);
        recordBt.onClick.AddListener(OnClickRecord);
        modeReturnBt.onClick.AddListener(OnClickReturnMainUI);
        closeMainUIBt.onClick.AddListener(OnClickCloseMainUI);

        changeAccountButton.onClick.AddListener(ChangeAccount);
        exitButton.onClick.AddListener(QuitGame);
        // 为每个 Toggle 绑定事件
        for (int i = 0; i < qualityToggleList.Count; i++)
        {
            // The bool from the event is ignored; ChangeToggle rereads every toggle, so turning
            // one off also triggers a recompute.
            qualityToggleList[i].onValueChanged.AddListener((b) => { ChangeToggle(); });
        }

        // 绑定全局设置按钮事件
        if (totalSettingBt != null)
        {
            totalSettingBt.onClick.AddListener(OnClickTotalSetting);
        }

        // 绑定关闭全局设置按钮事件（需要找到按钮组件）
        if (closeTotalSettingButton != null)
        {
            Button closeBtn = closeTotalSettingButton.GetComponent<Button>();
            if (closeBtn != null)
            {
                closeBtn.onClick.AddListener(OnClickCloseTotalSetting);
            }
        }

        // 绑定教学视频按钮事件 右侧板块（飞机模型连接处）
        if (tutorialButton != null)
        {
            tutorialButton.onClick.AddListener(OnClickTutorial);
        }

        // 绑定关闭教学视频按钮事件
        if (closeTutorialButton != null)
        {
            closeTutorialButton.onClick.AddListener(OnClickCloseTutorial);
        }

        // 初始化全局设置
        InitTotalSetting();

        recordReturnBt.onClick.AddListener(OnClickReturnMainUI);
        // Indices 0, 1 and 2 become the static mode; GetModeString and the sprite and option
        // lookups all rely on this numbering.
        lowModeBt.onClick.AddListener(() => { SelectMode(0); });
        normalModeBt.onClick.AddListener(() => { SelectMode(1); });
        highModeBt.onClick.AddListener(() => { SelectMode(2); });

        saveSettingBt.onClick.AddListener(SaveSetting);
        saveSettingAndStartBt.onClick.AddListener(SaveSettingAndStart);

        addPracticeBt.onClick.AddListener(OnClickAddPractice);
        practiceReturnBt.onClick.AddListener(OnClickReturnPractice);
        settingReturnBt.onClick.AddListener(OnClickReturnSetting);
        //回退记录详情界面
        detailRecordReturnBt.onClick.AddListener(OnClickReturnDetailRecord);

        // 绑定进入和不进入按钮事件
        if (selectDriveBt != null)
        {
            selectDriveBt.onClick.AddListener(OnClickSelectDrive);
        }

        if (unSelectDriveBt != null)
        {
            unSelectDriveBt.onClick.AddListener(OnClickUnSelectDrive);
        }

        // 绑定页面切换按钮
        if (leftArrow != null)
        {
            // Paging only moves the index and re-requests the settings list; bounds are enforced
            // later in UpdateSettingList.
            leftArrow.onClick.AddListener(() => ChangePage(-1));
        }

        if (rightArrow != null)
        {
            rightArrow.onClick.AddListener(() => ChangePage(1));
        }

        // 绑定记录页面切换按钮
        if (recordLeftArrow != null)
        {
            recordLeftArrow.onClick.AddListener(() => ChangeRecordPage(-1));
        }

        if (recordRightArrow != null)
        {
            recordRightArrow.onClick.AddListener(() => ChangeRecordPage(1));
        }

        //绑定时间输入框事件
        minuteInputField.onEndEdit.AddListener(OnMinuteEndEdit);
        secondInputField.onEndEdit.AddListener(OnSecondEndEdit);
        // Read once here; nothing else in this class updates the label.
        userNameText.text = NetCeShi.UserName;
        // 初始化赛道下拉框选项
        if (taskDropdown != null)
        {
            // Changing the task swaps which track dropdown is visible, while changing either track
            // dropdown only redraws the sprite.
            taskDropdown.onValueChanged.AddListener(OnTaskChanged);
        }

        if (trackDropdown != null)
        {
            trackDropdown.onValueChanged.AddListener((b) => { UpdateTrackImage(); });
        }

        if (trackDropdown1 != null)
        {
            trackDropdown1.onValueChanged.AddListener((b) => { UpdateTrackImage(); });
        }

        // 初始化下拉框
        OnTaskChanged(taskDropdown != null ? taskDropdown.value : 0);

        // Requests grade records at startup; only the request starts here, and UpdateRecordList
        // does the drawing.
        DownLoadGradeList();
    }

    /// <summary>
    /// Maps the first toggle that is on, checked in the order 0, 1, 2, to NetCeShi.quality; with
    /// fewer than three toggles, or none on, the value is left unchanged.
    /// </summary>
    public void ChangeToggle()
    {
        if (qualityToggleList.Count > 2)
        {
            if (qualityToggleList[0].isOn)
            {
                NetCeShi.quality = 0;
            }
            else if (qualityToggleList[1].isOn)
            {
                NetCeShi.quality = 1;
               
            }
            else if (qualityToggleList[2].isOn)
            {
                NetCeShi.quality = 2;
          
            }
        }
    }

    #region 全局设置


    /// <summary>
    /// 初始化全局设置
    /// </summary>
    private void InitTotalSetting()
    {
        // 初始化音量滑动条
        if (PlayerPrefs.HasKey("Volume"))
        {
            // Volume and quality are restored from PlayerPrefs only when each key exists;
            // otherwise NetCeShi keeps whatever it already holds.
            NetCeShi.volume = PlayerPrefs.GetFloat("Volume",0.5f);
        }

        // 初始化画质
        if (PlayerPrefs.HasKey("Quality"))
        {
            NetCeShi.quality = PlayerPrefs.GetInt("Quality", 2);
        }

        // 设置音量滑动条
        if (musicSlider != null)
        {
            // The value is set before the listener is attached, so this first assignment does not
            // call OnMusicSliderChanged.
            musicSlider.value = NetCeShi.volume;
            musicSlider.onValueChanged.AddListener(OnMusicSliderChanged);
        }

        // 设置画质 Toggle
        if (qualityToggleList.Count > NetCeShi.quality && NetCeShi.quality >= 0)
        {
            // The bounds check keeps an out-of-range stored quality from indexing the list, and in
            // that case the toggles keep their scene state. Listeners from InitUI may fire during
            // this loop, but once it ends only the toggle at NetCeShi.quality is on.
            for (int i = 0; i < qualityToggleList.Count; i++)
            {
                qualityToggleList[i].isOn = (i == NetCeShi.quality);
            }
        }

        // Writes the restored values straight back, so PlayerPrefs and totalSetting.json agree
        // with memory from startup on.
        SaveTotalSetting();
    }

    /// <summary>
    /// 音量滑动条值改变时调用
    /// </summary>
    /// <param name="value">滑动条的值，范围 0-1</param>
    private void OnMusicSliderChanged(float value)
    {
        // Only memory changes here; the volume reaches PlayerPrefs and the JSON file when the
        // settings panel is closed or InitTotalSetting runs.
        NetCeShi.volume = value;
    }


    /// <summary>
    /// 点击全局设置按钮
    /// </summary>
    private void OnClickTotalSetting()
    {
        if (totalSettingPanel != null)
        {
            totalSettingPanel.SetActive(true);
        }
    }

    /// <summary>
    /// 点击关闭全局设置按钮
    /// </summary>
    private void OnClickCloseTotalSetting()
    {
        // Closing always saves, even if nothing changed; this is where slider and toggle changes
        // made in the panel get persisted.
        if (totalSettingPanel != null)
        {
            totalSettingPanel.SetActive(false);
        }

        // 关闭时保存设置
        SaveTotalSetting();
    }

    /// <summary>
    /// The tutorial and settings panels replace each other, and OnClickCloseTutorial reverses this
    /// exact swap.
    /// </summary>
    private void OnClickTutorial()
    {
        // 显示教学视频页面
        if (TutorialPanel != null)
        {
            TutorialPanel.SetActive(true);
        }
        // 关闭设置面板
        if (totalSettingPanel != null)
        {
            totalSettingPanel.SetActive(false);
        }
    }

    private void OnClickCloseTutorial()
    {
        // 关闭教学视频页面
        if (TutorialPanel != null)
        {
            TutorialPanel.SetActive(false);
        }
        // 显示回设置面板
        if (totalSettingPanel != null)
        {
            totalSettingPanel.SetActive(true);
        }
    }



    /// <summary>
    /// 从文件读取全局设置
    /// </summary>
    private void LoadTotalSettingFromFile()
    {
        // Reads the same file that SaveTotalSetting writes; a missing file leaves all values as
        // they are.
        string filePath = Application.dataPath + "/PATH/AircraftContest/AircraftContest_Data/StreamingAssets/totalSetting.json";

        if (File.Exists(filePath))
        {
            try
            {
                string jsonContent = File.ReadAllText(filePath);
                // 解析 JSON 格式：{"volume":0.5,"quality":1}
                Dictionary<string, object> settings = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonContent);

                if (settings.ContainsKey("volume"))
                {
                    // Entries come back as boxed JSON values, so they are turned into strings and
                    // parsed. A non-numeric quality throws and is caught below after volume has
                    // already been applied.
                    float volume = float.Parse(settings["volume"].ToString());
                    NetCeShi.volume = volume;
                    PlayerPrefs.SetFloat("Volume", volume);
                }

                if (settings.ContainsKey("quality"))
                {
                    int quality = int.Parse(settings["quality"].ToString());
                    NetCeShi.quality = quality;
                    PlayerPrefs.SetInt("Quality", quality);
                }
            }
            catch (Exception e)
            {
                // Malformed JSON, a null result or a parse error is only logged; nothing is
                // rethrown to the caller.
                Debug.LogError("读取 totalSetting.json 失败: " + e.Message);
            }
        }
    }

    /// <summary>
    /// 保存全局设置
    /// </summary>
    private void SaveTotalSetting()
    {
        // 保存到 PlayerPrefs
        float volume = NetCeShi.volume;
        int quality = NetCeShi.quality;
        // PlayerPrefs are written and flushed first, so they persist even if the file write below
        // fails.
        PlayerPrefs.SetFloat("Volume", volume);
        PlayerPrefs.SetInt("Quality", quality);
        PlayerPrefs.Save();

        // 保存到文件 totalSetting.json
        TotalSetting setting = new TotalSetting
        {
            volume = volume,
            quality = quality
        };

        string filePath = Application.dataPath + "/PATH/AircraftContest/AircraftContest_Data/StreamingAssets/totalSetting.json";

        // A failed write, such as a missing folder, is logged and swallowed; callers are not told.
        try
        {
            string jsonDataString = JsonConvert.SerializeObject(setting, Formatting.Indented);
            File.WriteAllText(filePath, jsonDataString);
            Debug.Log("设置已保存到 totalSetting.json");
        }
        catch (Exception e)
        {
            Debug.LogError("保存 totalSetting.json 失败: " + e.Message);
        }
    }

    #endregion


    /// <summary>
    /// Passes the string unchanged to Application.OpenURL, so callers supply the full address.
    /// </summary>
    public void OpenURL(string path)
    {
        Application.OpenURL(path);
    }

    /// <summary>
    /// Returns to the login panel: hides this menu and the confirm dialog, clears ceShi.isEnter,
    /// and signs out through the endpoint that matches ceShi.version.
    /// </summary>
    public void ChangeAccount()
    {
        loginPanel.gameObject.SetActive(true);
        changeAccountPanel.SetActive(false);
        this.gameObject.SetActive(false);
        ceShi.isEnter = false;
        // Version 0 uses the SignoutPro endpoint; any other version uses Signout.
        if (ceShi.version == 0)
        {
            ceShi.SignOut(Address.SignoutPro);
        }
        else
        {
            ceShi.SignOut(Address.Signout);
        }

        // Credentials stay in the login fields only when remember-password is checked.
        if (!ceShi.logManager.rememberPasswordToggle.isOn)
        {
            ceShi.logManager.phoneText.text = "";
            ceShi.logManager.passwordText.text = "";
        }
    }

    /// <summary>
    /// Signs out, tries to start a companion executable, then quits half a second later through
    /// Invoke rather than at once, so the frame loop keeps running briefly after the sign-out
    /// starts.
    /// </summary>
    public void QuitGame()
    {
        ceShi.SignOut(Address.Signout);
        string path = Application.dataPath;
        print(Directory.GetParent(Application.dataPath));
        // Climbs four directory levels above Application.dataPath; for example, a data path of
        // A/B/C/D/E_Data ends at A.
        for (int i = 0; i < 4; i++)
        {
            path = Directory.GetParent(path).FullName;
        }
        print(path);
        try
        {
            // Any failure to start the executable, such as a missing file, is ignored and the quit
            // still happens.
            System.Diagnostics.Process.Start(path + "/蔚蓝穿越-VR飞行工坊.exe");
        }
        catch
        {

        }

        // Invoke finds Exit by name, so renaming Exit silently stops the quit.
        Invoke("Exit", 0.5f);
    }

    public void Exit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Sends currentGrade serialized with JsonUtility, so only its serializable public fields reach
    /// the server.
    /// </summary>
    public void UpLoadGrade()
    {
        StartCoroutine(ceShi.Get(Address.AddGradelist, JsonUtility.ToJson(currentGrade)));
    }

    /// <summary>
    /// Starts the list request with an empty payload; this method does not touch the UI itself.
    /// </summary>
    public void DownLoadGradeList()
    {
        StartCoroutine(ceShi.Get(Address.GetGradelist, ""));
    }

    /// <summary>
    /// Only the id is set on a fresh AircraftGrade, so the payload carries that id with every other
    /// field at its default.
    /// </summary>
    public void DeleteGrade(long id)
    {
        AircraftGrade aircraftGrade = new AircraftGrade();
        aircraftGrade.id = id;
        StartCoroutine(ceShi.Get(Address.DeleteGradelist, JsonUtility.ToJson(aircraftGrade)));
    }

    #region 以下均为页面管理

    public void OnClickPractice()
    {
        //打开模式选择
        modePanel.SetActive(true);
        mainUI.SetActive(false);
    }

    public void OnClickRecord()
    {
        recordPanel.SetActive(true);
        mainUI.SetActive(false);
        // Opening the record panel always re-requests the list, so the rows can reflect changes
        // made elsewhere.
        DownLoadGradeList();
    }

    /// <summary>
    /// Only opens the change-account dialog; the main UI stays visible underneath.
    /// </summary>
    public void OnClickCloseMainUI()
    {
        changeAccountPanel.SetActive(true);
    }

    public void OnClickReturnDetailRecord()
    {
        // 从详情界面返回到记录界面
        detailRecordPanel.SetActive(false);
        recordPanel.SetActive(true);
    }

    /// <summary>
    /// 更新记录面板UI
    /// </summary>
    public void UpdateRecordList()
    {
        // Renders one page of aircraftGradeList into recordContent and keeps the page label and
        // arrows in step. For example, 23 records at 10 per page give 3 pages; page index 2 shows
        // items 20 to 22, numbered 21 to 23.
        if (aircraftGradeList == null)
        {
            return;
        }

        int total = aircraftGradeList.Count;
        // At least one page exists even when the list is empty, so the label reads 1/1 and the
        // clamp has a valid upper bound.
        int pageCount = Mathf.Max(1, Mathf.CeilToInt(total / (float)perRecordPageNum));

        // 限制页码在有效范围内
        recordPageIndex = Mathf.Clamp(recordPageIndex, 0, pageCount - 1);

        // 更新页码文本
        if (recordPageText != null)
        {
            // Shown one-based; for example, index 0 of 3 pages reads 1/3.
            recordPageText.text = $"{recordPageIndex + 1}/{pageCount}";
        }

        // 更新箭头按钮状态
        if (recordLeftArrow != null)
        {
            // Arrows are disabled at the ends, which together with the clamp keeps paging in
            // range.
            recordLeftArrow.interactable = recordPageIndex > 0;
        }
        if (recordRightArrow != null)
        {
            recordRightArrow.interactable = recordPageIndex < pageCount - 1;
        }

        // 删除原来的子物体
        for (int i = recordContent.transform.childCount - 1; i >= 0; i--)
        {
            // Old rows are removed before the empty and missing-prefab checks, so those cases
            // leave the list blank; Destroy takes effect at the end of the frame.
            Destroy(recordContent.transform.GetChild(i).gameObject);
        }

        if (total == 0)
        {
            return;
        }

        if (recordModulePrefab == null)
        {
            return;
        }

        // 计算当前页要显示的数据范围
        int startIndex = recordPageIndex * perRecordPageNum;
        // Min keeps the last page short; for example, start 20 of 23 stops at 23.
        int endIndex = Mathf.Min(startIndex + perRecordPageNum, total);

        // 生成当前页的模块
        for (int i = startIndex; i < endIndex; i++)
        {
            // data is declared inside the loop body, so each button lambda below captures its own
            // record rather than the last one.
            AircraftGrade data = aircraftGradeList[i];

            // 实例化模块并挂到 Content 下
            GameObject obj = Instantiate(recordModulePrefab, recordContent.transform);
            // A prefab without GradeInformation is still instantiated but stays unfilled.
            GradeInformation moduleInfo = obj.GetComponent<GradeInformation>();

            if (moduleInfo != null)
            {
                // 设置显示信息
                if (moduleInfo.idText != null)
                    moduleInfo.idText.text = (i + 1).ToString();  //序号从1开始
                if (moduleInfo.dateText != null)
                    moduleInfo.dateText.text = data.date;
                if (moduleInfo.modeText != null)
                    moduleInfo.modeText.text = data.mode;
                // Time fields are strings of seconds, shown as mm:ss.ss by FormatTimeToHHMMSSSS.
                if (moduleInfo.propertyTotalTimeText != null)
                    moduleInfo.propertyTotalTimeText.text = FormatTimeToHHMMSSSS(data.propertyTotalTime);
                if (moduleInfo.propertyTotalScoreText != null)
                    moduleInfo.propertyTotalScoreText.text = data.propertyTotalScore;
                if (moduleInfo.taskText != null)
                    moduleInfo.taskText.text = data.task;
                if (moduleInfo.trackNameText != null)
                    moduleInfo.trackNameText.text = data.trackName;
                if (moduleInfo.pilotTotalTimeText != null)
                    moduleInfo.pilotTotalTimeText.text = FormatTimeToHHMMSSSS(data.pilotTotalTime);
                if (moduleInfo.pilotTotalScoreText != null)
                    moduleInfo.pilotTotalScoreText.text = data.pilotTotalScore;
                if (moduleInfo.trialFlightTimeText != null)
                    moduleInfo.trialFlightTimeText.text = FormatTimeToHHMMSSSS(data.trialFlightTime);

                // 绑定详情按钮（使用当前数据的副本）
                if (moduleInfo.detailButton != null)
                {
                    AircraftGrade gradeData = data; // 保存当前模块数据引用
                    // Clearing first leaves exactly one handler on the button, whatever the prefab
                    // carried.
                    moduleInfo.detailButton.onClick.RemoveAllListeners();
                    moduleInfo.detailButton.onClick.AddListener(() =>
                    {
                        ShowRecordDetail(gradeData);
                    });
                }

                // 绑定删除按钮
                if (moduleInfo.deleteButton != null)
                {
                    moduleInfo.deleteButton.onClick.RemoveAllListeners();
                    moduleInfo.deleteButton.onClick.AddListener(() =>
                    {
                        // Deleting only sends the request; the row stays until the list is drawn
                        // again.
                        DeleteGrade(data.id);
                    });
                }
            }
        }
    }

    /// <summary>
    /// 显示记录详情
    /// </summary>
    private void ShowRecordDetail(AircraftGrade data)
    {
        print(data);
        // A null record or missing panel does nothing, and the record list stays visible.
        if (data == null || detailRecordPanel == null)
        {
            return;
        }

        print(detailRecordPanel);
        // 显示详情面板，隐藏记录面板
        detailRecordPanel.SetActive(true);
        recordPanel.SetActive(false);

        // 获取详情面板的 GradeDetailInformation 组件
        GradeDetailInformation detailInfo = detailRecordPanel.GetComponent<GradeDetailInformation>();
        // Panels are already switched at this point, so a panel without GradeDetailInformation
        // appears unfilled while the record list is hidden.
        if (detailInfo == null)
        {
            return;
        }

        // 填充详情数据
        if (detailInfo.accountText != null)
        {
            print("StaticHolder.realName:" + StaticHolder.realName);
            // The account line prefers StaticHolder.realName and falls back to the record's own
            // account when that name is null or empty.
            if (string.IsNullOrEmpty(StaticHolder.realName))
            {
                detailInfo.accountText.text = data.account;
            }
            else
            {
                detailInfo.accountText.text = StaticHolder.realName;
            }

        }
        if (detailInfo.modeText != null)
            detailInfo.modeText.text = data.mode;
        if (detailInfo.dateText != null)
            detailInfo.dateText.text = data.date;
        if (detailInfo.propertyTotalTimeText != null)
            detailInfo.propertyTotalTimeText.text = FormatTimeToHHMMSSSS(data.propertyTotalTime);
        if (detailInfo.propertyTotalScoreText != null)
            detailInfo.propertyTotalScoreText.text = data.propertyTotalScore;

        // 机坪阶段详情
        if (detailInfo.phase1Text != null)
            detailInfo.phase1Text.text = data.phase1;
        if (detailInfo.runningDistanceText != null)
            detailInfo.runningDistanceText.text = data.runningDistance;
        if (detailInfo.runningAngleText != null)
            detailInfo.runningAngleText.text = data.runningAngle;
        if (detailInfo.climbingTimeText != null)
            detailInfo.climbingTimeText.text = data.climbingTime;
        if (detailInfo.climbingAngleText != null)
            detailInfo.climbingAngleText.text = data.climbingAngle;

        // 正式起飞阶段详情
        if (detailInfo.phase2Text != null)
            detailInfo.phase2Text.text = data.phase2;
        if (detailInfo.directionAngleText != null)
            detailInfo.directionAngleText.text = data.directionAngle;
        if (detailInfo.flyingRollText != null)
            detailInfo.flyingRollText.text = data.flyingRoll;
        if (detailInfo.flyingTimeText != null)
            detailInfo.flyingTimeText.text = data.flyingTime;
        if (detailInfo.flyHighminsText != null)
            detailInfo.flyHighminsText.text = data.flyHighmins;

        // 准备降落阶段详情
        if (detailInfo.phase3Text != null)
            detailInfo.phase3Text.text = data.phase3;
        if (detailInfo.landingTimeText != null)
            detailInfo.landingTimeText.text = data.landingTime;
        if (detailInfo.landingAngleText != null)
            detailInfo.landingAngleText.text = data.landingAngle;
        if (detailInfo.landingGvalueText != null)
            detailInfo.landingGvalueText.text = data.landingGvalue;
        if (detailInfo.endLandingAngleText != null)
            detailInfo.endLandingAngleText.text = data.endLandingAngle;
        if (detailInfo.landingDistanceText != null)
            detailInfo.landingDistanceText.text = data.landingDistance;

        if (detailInfo.trialFlightTimeText != null)
            detailInfo.trialFlightTimeText.text = FormatTimeToHHMMSSSS(data.trialFlightTime);

        if (detailInfo.taskText != null)
            detailInfo.taskText.text = data.task;
        if (detailInfo.trackNameText != null)
            detailInfo.trackNameText.text = data.trackName;
        if (detailInfo.pilotTotalTimeText != null)
            detailInfo.pilotTotalTimeText.text = FormatTimeToHHMMSSSS(data.pilotTotalTime);
        if (detailInfo.pilotTotalScoreText != null)
            detailInfo.pilotTotalScoreText.text = data.pilotTotalScore;

    }

    /// <summary>
    /// 切换记录页面
    /// </summary>
    private void ChangeRecordPage(int delta)
    {
        // No bound check here; the arrows' interactable state and the clamp in UpdateRecordList
        // keep the index valid.
        recordPageIndex += delta;
        UpdateRecordList();       
    }

    /// <summary>
    /// 格式化秒数为 mm:ss 格式（用于 float totalSeconds）
    /// </summary>
    private string FormatTimeFromFloat(float totalSeconds)
    {
        // Negative input becomes 0 and the rest rounds to whole seconds; for example, 59.6 gives
        // 60 and prints 01:00.
        totalSeconds = Mathf.Max(0, totalSeconds);
        int totalSecondsInt = Mathf.RoundToInt(totalSeconds);

        // Minutes are not capped, so 3725 seconds prints 62:05.
        int minutes = totalSecondsInt / 60;
        int seconds = totalSecondsInt % 60;

        return $"{minutes:D2}:{seconds:D2}";
    }

    /// <summary>
    /// Hides both the mode and record panels, since either one can lead back here.
    /// </summary>
    public void OnClickReturnMainUI()
    {
        mainUI.SetActive(true);
        modePanel.SetActive(false);
        recordPanel.SetActive(false);
    }

    /// <summary>
    /// Requests saved settings with an empty payload; SelectMode and ChangePage call this.
    /// </summary>
    public void DownLoadSettingList()
    {
        StartCoroutine(ceShi.Get(Address.GetSettingslist, ""));
    }

    /// <summary>
    /// 基于作用于PracticeList里面的PracticeSettings文件，根据mode筛选并生成对应子模块
    /// </summary>
    public void UpdateSettingList()
    {
        // Renders one page of practiceList entries whose mode string matches the current mode,
        // using the same paging rules as UpdateRecordList.
        string modeString = GetModeString(mode);

        // 根据mode筛选数据
        List<PracticeSettings> filteredList = new List<PracticeSettings>();
        if (practiceList != null && practiceList.practiceSettings != null)
        {
            foreach (var setting in practiceList.practiceSettings)
            {
                // Matching is by exact string, so settings saved with any other mode text never
                // show. SaveSetting stores modeText.text, which OnClickAddPractice fills with the
                // same three labels GetModeString returns.
                if (setting.mode == modeString)
                {
                    filteredList.Add(setting);
                }
            }
        }

        int total = filteredList.Count;
        // Pages count only the filtered entries; for example, 12 matches give 2 pages.
        int pageCount = Mathf.Max(1, Mathf.CeilToInt(total / (float)perPageNum));

        // 限制页码在有效范围内
        pageIndex = Mathf.Clamp(pageIndex, 0, pageCount - 1);

        // 更新页码显示
        if (pageText != null)
        {
            pageText.text = $"{pageIndex + 1}/{pageCount}";
        }

        if (leftArrow != null)
        {
            leftArrow.interactable = pageIndex > 0;
        }
        if (rightArrow != null)
        {
            rightArrow.interactable = pageIndex < pageCount - 1;
        }

        // 删除原来的子物体
        for (int i = practiceContent.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(practiceContent.transform.GetChild(i).gameObject);
        }

        if (total == 0)
        {
            return;
        }

        if (modulePrefab == null)
        {
            return;
        }

        // 计算当前页要显示的数据范围
        int startIndex = pageIndex * perPageNum;
        int endIndex = Mathf.Min(startIndex + perPageNum, total);

        // 生成当前页的模块
        for (int i = startIndex; i < endIndex; i++)
        {
            // data is a per-iteration local, so the delete and start handlers each keep their own
            // setting.
            PracticeSettings data = filteredList[i];

            // 实例化模块并挂到 Content 下
            GameObject obj = Instantiate(modulePrefab, practiceContent.transform);
            ModuleInformation moduleInfo = obj.GetComponent<ModuleInformation>();

            if (moduleInfo != null)
            {
                if (moduleInfo.idText != null)
                    moduleInfo.idText.text = (i + 1).ToString();      //序号从1开始
                if (moduleInfo.modeText != null)
                    moduleInfo.modeText.text = data.mode;
                // Stored time is whole seconds; for example, 195 shows as 03:15.
                if (moduleInfo.timeText != null)
                    moduleInfo.timeText.text = FormatTime(data.time);      //格式化时间
                if (moduleInfo.taskText != null)
                    moduleInfo.taskText.text = data.task;
                if (moduleInfo.trackNameText != null)
                    moduleInfo.trackNameText.text = data.trackName;

                // 绑定删除按钮
                if (moduleInfo.deleteButton != null)
                {
                    // Sends only the id of this row's setting.
                    moduleInfo.deleteButton.onClick.AddListener(() => Delete(data.id));
                }

                // 绑定开始按钮
                if (moduleInfo.startButton != null)
                {
                    moduleInfo.startButton.onClick.AddListener(() =>
                    {
                         // The chosen row becomes the setting that OpenSoft writes to
                         // currentPracticeSetting.json.
                         currentPracticeSetting=data;

                        OpenSoft();
                    }); // 传递 setting 数据
                }
            }
        }
    }

    /// <summary>
    /// 根据模式索引获取对应字符串
    /// </summary>
    private string GetModeString(int modeIndex)
    {
        // Maps mode indices to the stored mode labels; any other index falls back to the first
        // label.
        switch (modeIndex)
        {
            case 0: return "普通";
            case 1: return "中等";
            case 2: return "困难";
            default: return "普通";
        }
    }

    /// <summary>
    /// Builds a setting with only the id set and sends it; the list is not redrawn here.
    /// </summary>
    public void Delete(long id)
    {
        print(id);
        PracticeSettings practiceSettings = new PracticeSettings
        {
            id = id
        };
        print(practiceSettings + "---" + Address.DeleteSettingslist);
        StartCoroutine(ceShi.Get(Address.DeleteSettingslist, JsonUtility.ToJson(practiceSettings)));
    }

    /// <summary>
    /// Switches from the practice list to the settings form and refreshes the mode label, mode
    /// visuals, track options and track sprite for the current mode.
    /// </summary>
    public void OnClickAddPractice()
    {
        //练习界面关闭，设置界面打开
        practicePanel.SetActive(false);
        settingPanel.SetActive(true);
        // Any mode other than 0 or 1 gets the third label; the three labels match GetModeString
        // for 0 to 2.
        if (mode == 0)
        {
            modeText.text = "普通";
        }
        else if (mode == 1)
        {
            modeText.text = "中等";
        }
        else
        {
            modeText.text = "困难";
        }

        //更新模式文本和图片
        UpdateModeDisplay();

        // 更新赛道下拉框选项
        UpdateTrackDropdownOptions();

        // 初始化赛道示意图
        UpdateTrackImage();
    }

    public void OnClickReturnPractice()
    {
        practicePanel.SetActive(false);
        modePanel.SetActive(true);
    }

    public void OnClickReturnSetting()
    {
        practicePanel.SetActive(true);
        settingPanel.SetActive(false);
    }

    /// <summary>
    /// 点击进入按钮
    /// </summary>
    private void OnClickSelectDrive()
    {
        // Choosing to drive shows the task and track choice; SaveSetting reads
        // unSelectDrivePanel's active state to decide whether to use the dropdowns.
        if (unSelectDrivePanel != null)
        {
            unSelectDrivePanel.SetActive(false);
        }
        if (selectDrivePanel != null)
        {
            selectDrivePanel.SetActive(true);
        }
    }

    /// <summary>
    /// 点击不进入按钮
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
        // The dash marks a setting with no task; CheckAndLoadScene skips loading StartMenu2D when
        // the saved task is this dash.
        uploadPracticeSetting.task = "-";
        uploadPracticeSetting.trackName = "-";
    }

    /// <summary>
    /// Fills uploadPracticeSetting from the form and sends it. For example, 3 minutes and 15
    /// seconds store 195, and an empty minute box counts as 1 minute.
    /// </summary>
    public void SaveSetting()
    {
        //根据用户输入构建练习设置对象并保存

        uploadPracticeSetting.account = NetCeShi.UserName;
        // The mode label set by OnClickAddPractice is stored as the mode, and UpdateSettingList
        // later filters on that text.
        uploadPracticeSetting.mode = modeText.text;

        // 计算总秒数（分钟 * 60 + 秒）
        int minutes = ValidateMinute(minuteInputField.text);
        // Both boxes are validated again here, since onEndEdit may not have run for the latest
        // text.
        int seconds = ValidateSecond(secondInputField.text);
        uploadPracticeSetting.time = minutes * 60 + seconds;


        // 根据是否隐藏提示框设置任务和赛道
        if (unSelectDrivePanel != null && unSelectDrivePanel.activeSelf)
        {
            // 隐藏提示框，设置为 "-"
            uploadPracticeSetting.task = "-";
            uploadPracticeSetting.trackName = "-";
        }
        else
        {
            // 显示提示框，从下拉框获取选中的值
            uploadPracticeSetting.task = taskDropdown != null && taskDropdown.options.Count > 0
                ? taskDropdown.options[taskDropdown.value].text
                : string.Empty;
            // The track comes from whichever dropdown GetActiveTrackDropdown picks for the current
            // task; a dropdown with no options yields an empty name.
            Dropdown activeTrackDropdown = GetActiveTrackDropdown();
            uploadPracticeSetting.trackName = activeTrackDropdown != null && activeTrackDropdown.options.Count > 0
                ? activeTrackDropdown.options[activeTrackDropdown.value].text
                : string.Empty;
        }

        // 保存时更新示意图，确保图片与下拉框选中项一致
        UpdateTrackImage();

        // JsonUtility.ToJson runs before the coroutine starts, so later edits to
        // uploadPracticeSetting do not change this payload.
        StartCoroutine(ceShi.Get(Address.AddSettingslist, JsonUtility.ToJson(uploadPracticeSetting)));
    }

    /// <summary>
    /// 保存设置并开始
    /// </summary>
    public void SaveSettingAndStart()
    {
        SaveSetting();               //保存设置列表
        // Both fields now point at one object, so the next SaveSetting also changes
        // currentPracticeSetting.
        currentPracticeSetting = uploadPracticeSetting;  //把当前的练习设置更新成保存的设置，确保后续使用最新的设置信息
        OpenSoft();                  //打开软件开始练习
    }

    /// <summary>
    /// 分钟输入框结束编辑回调
    /// </summary>
    private void OnMinuteEndEdit(string value)
    {
        // Writes the clamped value back, so the box shows what SaveSetting will use; for example,
        // typing 200 shows 120.
        int validValue = ValidateMinute(value);
        minuteInputField.text = validValue.ToString();
    }

    /// <summary>
    /// 秒输入框结束编辑回调
    /// </summary>
    private void OnSecondEndEdit(string value)
    {
        // For example, typing 75 shows 59, and a blank box shows 0.
        int validValue = ValidateSecond(value);
        secondInputField.text = validValue.ToString();
    }

    /// <summary>
    /// 验证分钟输入值 (1-120)
    /// </summary>
    private int ValidateMinute(string value)
    {
        int result;
        if (!int.TryParse(value, out result))
        {
            // Unparsable text, including an empty box, becomes 1 before the clamp to 1..120.
            result = 1;
        }
        return Mathf.Clamp(result, 1, 120);
    }

    /// <summary>
    /// 验证秒输入值 (0-59)
    /// </summary>
    private int ValidateSecond(string value)
    {
        int result;
        if (!int.TryParse(value, out result))
        {
            // Unparsable text becomes 0, and the clamp then keeps the result in 0..59.
            result = 0;
        }
        return Mathf.Clamp(result, 0, 59);
    }

    /// <summary>
    /// 任务下拉框值改变回调
    /// </summary>
    private void OnTaskChanged(int taskIndex)
    {
        // Task index 0 uses trackDropdown and any other index uses trackDropdown1, the same split
        // GetActiveTrackDropdown makes.
        bool isYellow = (taskIndex == 0);
        if (trackDropdown != null)
        {
            trackDropdown.gameObject.SetActive(isYellow);
        }
        if (trackDropdown1 != null)
        {
            trackDropdown1.gameObject.SetActive(!isYellow);
        }
        // Options are refilled before the sprite is chosen, since UpdateTrackImage reads the
        // active dropdown's options.
        UpdateTrackDropdownOptions();
        UpdateTrackImage();
    }

    /// <summary>
    /// 根据任务和模式更新赛道下拉框选项
    /// </summary>
    private void UpdateTrackDropdownOptions()
    {
        // Both dropdowns are refilled for the current mode regardless of task, so switching task
        // later needs no refill.
        List<string> taskOptionsList = GetTrackOptionsForMode(0);
        List<string> task1OptionsList = GetTrackOptionsForMode(1);

        if (trackDropdown != null)
        {
            trackDropdown.ClearOptions();
            trackDropdown.AddOptions(taskOptionsList);
        }

        if (trackDropdown1 != null)
        {
            trackDropdown1.ClearOptions();
            trackDropdown1.AddOptions(task1OptionsList);
        }
    }

    /// <summary>
    /// 根据任务与模式获取赛道选项列表
    /// </summary>
    private List<string> GetTrackOptionsForMode(int taskIndex)
    {
        // Selects a list by task group and mode; a mode outside 0..2 leaves this fresh empty list.
        List<string> optionsList = new List<string>();

        if (taskIndex == 0)
        {
            switch (mode)
            {
                case 0: optionsList = normalOptionsList; break;
                case 1: optionsList = mediumOptionsList; break;
                case 2: optionsList = difficultOptionsList; break;
            }
        }
        else
        {
            switch (mode)
            {
                case 0: optionsList = normalOptions1List; break;
                case 1: optionsList = mediumOptions1List; break;
                case 2: optionsList = difficultOptions1List; break;
            }
        }

        // The ?? covers a list field set to null; otherwise the field itself is returned, so
        // AddOptions reads that same list.
        return optionsList ?? new List<string>();
    }

    /// <summary>
    /// 切换页面
    /// </summary>
    private void ChangePage(int delta)
    {
        // The index may go out of range here; UpdateSettingList clamps it once it runs.
        pageIndex += delta;
        DownLoadSettingList();
    }

    /// <summary>
    /// 格式化秒数为 mm:ss 格式（用于显示）
    /// </summary>
    private string FormatTime(int totalSeconds)
    {
        // Negative totals show as 00:00 and minutes are not capped; for example, 7265 gives
        // 121:05.
        totalSeconds = Mathf.Max(0, totalSeconds);
        int minutes = totalSeconds / 60;
        int seconds = totalSeconds % 60;
        return $"{minutes:D2}:{seconds:D2}";
    }

    private string FormatTimeToHHMMSSSS(string timeString)
    {
        // Null or empty gives zero time, and text that is not a number is returned unchanged.
        if (string.IsNullOrEmpty(timeString))
        {
            return "00:00.00";
        }
        float totalSeconds = 0f;
        if (float.TryParse(timeString, out totalSeconds))
        {
            totalSeconds = Mathf.Max(0, totalSeconds);
            // For example, 125.5 splits into 2 minutes and 5.5 seconds, printed as 02:05.50.
            int minutes = Mathf.FloorToInt(totalSeconds / 60f);
            float seconds = totalSeconds % 60f;
            return $"{minutes:D2}:{seconds:00.00}";
        }
        return timeString;
    }

    /// <summary>
    /// 获取当前激活赛道下拉框
    /// </summary>
    private Dropdown GetActiveTrackDropdown()
    {
        // Task 0 means trackDropdown; any other task, or a missing task dropdown, means
        // trackDropdown1.
        if (taskDropdown != null && taskDropdown.value == 0)
        {
            return trackDropdown;
        }
        return trackDropdown1;
    }

    /// <summary>
    /// 更新赛道示意图
    /// </summary>
    private void UpdateTrackImage()
    {
        // Picks the sprite for task, mode and track from one flat list, then sizes the image to a
        // fixed width while keeping the sprite's aspect ratio.
        if (trackImage == null || trackSprites == null)
        {
            return;
        }

        int taskIndex = taskDropdown != null ? taskDropdown.value : 0;
        Dropdown activeTrackDropdown = GetActiveTrackDropdown();
        int trackIndex = 0;
        if (activeTrackDropdown != null && activeTrackDropdown.options.Count > 0)
        {
            // Clamped so the selection maps inside the current option count.
            trackIndex = Mathf.Clamp(activeTrackDropdown.value, 0, activeTrackDropdown.options.Count - 1);
        }

        // Thirty slots per task and ten per mode; for example, task 1, mode 2, track 4 gives 30 +
        // 20 + 4 = 54, so each mode holds at most ten tracks.
        int imageIndex = taskIndex * 3 * 10 + mode * 10 + trackIndex;

        // An index outside trackSprites hides the image instead of throwing.
        if (imageIndex >= 0 && imageIndex < trackSprites.Count)
        {
            Sprite sprite = trackSprites[imageIndex];
            trackImage.sprite = sprite;
            trackImage.enabled = true;

            if (sprite != null)
            {
                RectTransform rectTransform = trackImage.GetComponent<RectTransform>();
                if (rectTransform != null)
                {
                    // Width is fixed at 960 and height follows the texture; for example, a 1920 by
                    // 1080 texture gives 960 by 540.
                    float targetWidth = 960f;
                    float aspectRatio = (float)sprite.texture.width / sprite.texture.height;
                    float targetHeight = targetWidth / aspectRatio;

                    rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, targetWidth);
                    rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, targetHeight);
                }
            }
        }
        else
        {
            trackImage.enabled = false;
        }
    }

    /// <summary>
    /// Sets the static mode, which is shared by every RaceManage and outlives this component. It
    /// also resets paging, shows the practice panel and requests the settings list.
    /// </summary>
    public void SelectMode(int index)
    {
        //重置索引
        pageIndex = 0;

        //设置训练模式
        mode = index;
        modePanel.SetActive(false);
        practicePanel.SetActive(true);

        // 更新UI显示
        UpdateModeDisplay();
        DownLoadSettingList();
    }


    /// <summary>
    /// 更新模式显示（文本和图片）
    /// </summary>
    private void UpdateModeDisplay()
    {
        // 更新示意图
        if (modeImage != null && modeImageSpriteList != null 
            && mode >= 0 && mode < modeImageSpriteList.Count)
        {
            // Indexing is guarded, so a mode without a sprite keeps the previous image.
            modeImage.sprite = modeImageSpriteList[mode];
        }

        // 显示对应的子物体
        if (modeShowList != null)
        {
            for (int i = 0; i < modeShowList.Count; i++)
            {
                //如果为空，显示空
                if (modeShowList[i] != null)
                {
                    // Only the entry at the mode index stays active, and null entries are skipped.
                    modeShowList[i].SetActive(i == mode);
                }
            }
        }
    }
    #endregion
    #endregion

    #region 目标版块 不做修改 预期在游戏开始前进行管理  

    // 软件是否打开
    bool isOpen;
    // 软件计时器
    float timer;
    // 当打开软件时，获取软件进程Process
    private System.Diagnostics.Process softProcess;

    // 主要是用来上传以及打开练习文件
    void Update()
    {
        // While the external program runs, polls about every two seconds instead of every frame.
        if (isOpen)
        {
            timer += Time.deltaTime;
            if (timer > 2)
            {
                // Any time past 2 seconds is discarded when the timer resets.
                timer = 0;
                bool x = ExamSoft("AircraftContest");
                // True once the process is gone; polling stops and Recover runs a second later.
                if (x)
                {
                    // Recover is found by name, so renaming it breaks the return path.
                    Invoke("Recover", 1);
                    isOpen = false;
                }
            }
        }
    }

    public CanvasGroup canvasGroup;

    /// <summary>
    /// Shown by OpenSoft while the program runs and hidden by Recover.
    /// </summary>
    public GameObject securityMask;//软件运行时显示页面

    /// <summary>
    /// 监测软件进程是否结束
    /// </summary>
    /// <param name="name">监测的进程名称</param>
    /// <returns>返回是否关闭</returns>
    public bool ExamSoft(string name)
    {
        // Defaults to closed: with no process started, an exited one, or one whose name differs
        // from name, this reports true.
        bool b = true;
        if (softProcess!=null&&!softProcess.HasExited && softProcess.ProcessName == name)
        {
            b = false;
        }
        //返回bool值，如果进程没有退出则返回false，否则返回true。
        return b;
    }
    
    /// <summary>
    /// Runs from Update's Invoke after the program closes; it hides the mask and then decides
    /// whether to change scene.
    /// </summary>
    public void Recover()
    {
        securityMask.SetActive(false);
        //确认是正常退出还是异常退出
        CheckAndLoadScene();
    }

    /// <summary>
    /// 检查文件并加载场景
    /// </summary>
    private void CheckAndLoadScene()
    {
        // Loads StartMenu2D only when the program left both currentAircraft.json and
        // aircraftGrade.json; OpenSoft deletes them before each launch, so their presence reflects
        // the latest run.
        string targetFolder = Application.dataPath + "/PATH/AircraftContest/AircraftContest_Data/StreamingAssets";
        string aircraftInfo0 = Path.Combine(targetFolder, "currentAircraft.json");
        string gradeInfo1 = Path.Combine(targetFolder, "aircraftGrade.json");
        string practiceSettingInfo = Path.Combine(targetFolder, "currentPracticeSetting.json");

        // 检查文件是否存在
        if (File.Exists(aircraftInfo0) && File.Exists(gradeInfo1))
        {
            // 条件中加入对currentPracticeSetting.json的判断，task是否是-
            // 为-的情况下不进入场景
            // 读取currentPracticeSetting.json文件
            if (File.Exists(practiceSettingInfo))
            {
                // A missing currentPracticeSetting.json does not block the load. A readable file
                // whose task is the dash does, and so does a read or parse error.
                try
                {
                    string practiceSettingStr = File.ReadAllText(practiceSettingInfo);
                    PracticeSettings settings = JsonUtility.FromJson<PracticeSettings>(practiceSettingStr);

                    // 如果task等于"-"，则不进入场景，阻止切换
                    if (settings != null && settings.task == "-")
                    {
                        return; // 阻止切换到StartMenu2D场景
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError("读取 currentPracticeSetting.json 失败: " + e.Message);
                    return; // 读取失败时也阻止切换
                }
            }

            loadSceneManage.loadingScene("StartMenu2D");
        }
    }

    /// <summary>
    /// 打开练习操作
    /// </summary>
    public void OpenSoft()
    {
        // Old result files are removed first so CheckAndLoadScene cannot act on an earlier run,
        // and the login and setting files are written before the program starts.
        DeleteAircraftFiles();
        WriteNewuuId(2);
        // 启动外部exe VR飞行练习器
        softProcess = System.Diagnostics.Process.Start(Application.dataPath + "/PATH/AircraftContest/AircraftContest.exe");
        securityMask.SetActive(true);
        isOpen = true;
    }

    /// <summary>
    /// 删除 currentAircraft.json 和 aircraftGrade.json 文件
    /// </summary>
    private void DeleteAircraftFiles()
    {
        // Clears the two result files and every file in AircraftTexture; a missing file or folder
        // is skipped.
        string targetFolder = Application.dataPath + "/PATH/AircraftContest/AircraftContest_Data/StreamingAssets";
        string aircraftInfoPath = Path.Combine(targetFolder, "currentAircraft.json");
        string gradeInfoPath = Path.Combine(targetFolder, "aircraftGrade.json");

        // 删除 currentAircraft.json 文件
        if (File.Exists(aircraftInfoPath))
        {
            File.Delete(aircraftInfoPath);
        }

        // 删除 aircraftGrade.json 文件
        if (File.Exists(gradeInfoPath))
        {
            File.Delete(gradeInfoPath);
        }

        // 删除 StreamingAssets/AircraftTexture 文件夹下的所有图片
        string aircraftTextureFolder = Application.dataPath + "/PATH/AircraftContest/AircraftContest_Data/StreamingAssets/AircraftTexture";
        if (Directory.Exists(aircraftTextureFolder))
        {
            string[] files = Directory.GetFiles(aircraftTextureFolder);
            foreach (string file in files)
            {
                // Each texture is deleted separately, so one locked file only logs a warning and
                // the rest are still removed.
                try
                {
                    File.Delete(file);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("删除文件失败: " + file + ", 错误: " + e.Message);
                }
            }
        }
    }

    /// <summary>
    /// Serializable so JsonUtility can write it; holds a list of UUID1 entries.
    /// </summary>
    [System.Serializable]
    public class UUIDObj1
    {
        public List<UUID1> uuIdlist = new List<UUID1>();
    }

    /// <summary>
    /// Login record written to uuId.json by WriteNewuuId; JsonUtility writes every public field
    /// here, and any field left unassigned is written with its default.
    /// </summary>
    [System.Serializable]
    public class UUID1
    {
        public string username;
        public string password;
        public string uuId;
        public string token;
        public string phone;
        public bool isVR;
    }

    /// <summary>
    /// Writes the current login to uuId.json and currentPracticeSetting to
    /// currentPracticeSetting.json in the external program's StreamingAssets folder, overwriting
    /// earlier copies.
    /// </summary>
    public void WriteNewuuId(int index)
    {
        UUID1 uuId = new UUID1();
        uuId.username = NetCeShi.loginuser.userName;
        uuId.uuId = NetCeShi.uuid;
        uuId.token = NetCeShi.token;
        uuId.phone = NetCeShi.logindata.userPhone;
        UUIDObj1 uuIdObj = new UUIDObj1();

        uuIdObj.uuIdlist.Add(uuId);

        Debug.Log(uuId.uuId);
        // The file holds one UUID1 object with its fields at the top level.
        string data = JsonUtility.ToJson(uuId);
        File.WriteAllText(Application.dataPath + "/PATH/AircraftContest/AircraftContest_Data/StreamingAssets/uuId.json", data);

        // currentPracticeSetting must be set beforehand, by a row's start button or by
        // SaveSettingAndStart.
        string data1 = JsonUtility.ToJson(currentPracticeSetting);
        File.WriteAllText(Application.dataPath + "/PATH/AircraftContest/AircraftContest_Data/StreamingAssets/currentPracticeSetting.json", data1);
    }

    #endregion
}
