/*
 * Logs a user in against a web API, keeps the session alive with a heartbeat, compares the
 * installed version with the server's, and builds a paged menu of titles and modules from a JSON
 * settings file in StreamingAssets. Start schedules StartRun, which reads the settings and
 * config.ini, restores remembered credentials and may log in automatically. Login chains into a
 * device upload and then a version query through the two Get coroutines, which tell responses
 * apart by comparing the request address with the endpoint fields. The menu is built once, by
 * FixedUpdate calling InitUI after taskCount reaches 3. Clicking a module either loads a scene or
 * starts an external process, after which the UI is dimmed and, while isServer is false, polled
 * until that process ends.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using System;
using System.Text.RegularExpressions;
using System.Text;
using UnityEngine.UI;
using UnityEngine.Networking;
using System.Diagnostics;

/// <summary>
/// The GameObject holding this component must also carry a CanvasGroup, because RecoverUI fetches
/// one with GetComponent.
/// </summary>
public class DeparmentManage : MonoBehaviour
{
    /// <summary>
    /// 是否开始执行代码
    /// </summary>
    public bool isStartRun;
    public Toggle rememberPasswordToggle;//记住密码选择框
    public Toggle autoLoginToggle;//自动登录选择框
    public InputField phoneText;//登录账户输入框
    public InputField passwordText;//登录密码输入框

    /// <summary>
    /// Filled by LoginGetUserPhone from the account field or by AutoLog from PlayerPrefs, and used
    /// as the login username, the heartbeat account and the fallback display name.
    /// </summary>
    public string userName;
    public string password;
    public string realName;
    /// <summary>
    /// Seconds accumulated since the last heartbeat; FixedUpdate resets it after each request and
    /// keeps it at 0 whenever isEnter is false.
    /// </summary>
    public float requireTime;//10秒一次心跳包
    /// <summary>
    /// Becomes true only after a successful device upload and is cleared on account switch and on
    /// quit; it gates both the heartbeat and the logout sent on quit.
    /// </summary>
    public bool isEnter;
    public string returnInfo;
    /// <summary>
    /// Setting this makes FixedUpdate show returnInfo in the tip panel for about two seconds and
    /// then clear the flag.
    /// </summary>
    public bool showTip;
    /// <summary>
    /// Taken from the login response and sent as the Authorization header on every request except
    /// the login itself.
    /// </summary>
    public string token;
    public string uuid;
    public string userPhone;
    public GameObject tip;
    float tipTimer;
    public GameObject mainUI;
    public GameObject logUI;
    public Text UserNameText; //登录用户名
    public GameObject accountSecurity;
    public GameObject newUI;
    public GameObject refreshUI;
    /// <summary>
    /// Read from the second line of config.ini by ReadJson and compared as a plain string with the
    /// server's versionName.
    /// </summary>
    public string version;
    /// <summary>
    /// Filled in Start with the device identifier and sent as the snNumber of the device upload; an
    /// empty value blocks the upload.
    /// </summary>
    public static string physicAddress;
    /// <summary>
    /// Static base for every endpoint; because StartRun rebuilds all five addresses from it, a
    /// change made before StartRun runs still reaches every request.
    /// </summary>
    public static string IpAddress = "https://train.example/dev-api/";
    /// <summary>
    /// The response handlers identify a request by comparing its address with these fields, so the
    /// endpoint strings must stay distinct from one another.
    /// </summary>
    public string Signin = IpAddress + "professional/login";
    public string GetVersion = IpAddress + "system/version/getVersion";
    public string UploadDevice = IpAddress + "system/device/editByClientVersionAndClientName";
    public string RequireUserOnline = IpAddress + "userOnline/detect";
    public string Signout = IpAddress + "/logout";

    public string downLoadAddress;//下载地址
    public Text currentVersionText;//当前版本文本
    public Text newestVersionText;//最新版本文本

    /// <summary>
    /// Start sets this to true; process polling in FixedUpdate and process killing on quit run only
    /// while it is false.
    /// </summary>
    public static bool isServer;
    /// <summary>
    /// Static, so it survives scene loads; when it is set, Start opens straight onto the main UI
    /// instead of the login panel.
    /// </summary>
    public static bool isReset;//是否需要从vr端回到首页

    //创建title数组
    [HideInInspector]
    public DepartmentTitle[] _departmentTitles;
    [HideInInspector]
    public DepartmentUI _departmentUI;
    /// <summary>
    /// These three images receive the sprites loaded from the settings' title image paths, and
    /// InitUI copies those sprites into every real title.
    /// </summary>
    public Image _normalImage;
    public Image _highLightImage;
    public Image _lockImage;
    //创建title数量（从数组中获取出来）
    public int titleCount;//titile的总数量显示
    //创建页数量
    public int pageCount;//pagecount总的页数
    //创建空余title数量
    public int remainTitleCount;//remain剩下多少的title
    //页索引
    public int pageIndex;
    //创建title预制体
    public GameObject titlePrefab;
    //创建title父字体
    public Transform titlePrefabParent;
    //创建title预制体集合
    public List<TitlePrefab> titlePrefabsList = new List<TitlePrefab>();
    //任务计数器
    private int taskCount;
    public Dictionary<string, bool> initUICoroutines = new Dictionary<string, bool>();
    //标题模块固
    public List<GameObject> titleModulesList = new List<GameObject>();
    //启动模块程序对象
    Process _process;
    //启动模块程序名字
    public List<string> _processName = new List<string>();
    //是否开始初始化UI
    bool isStartInitUI = false;
    //左翻标题按钮
    public Button leftTitleArrow;
    //右翻标题按钮
    public Button rightTitleArrow;
    //标题模块预制体
    public GameObject titleModulePrefab;
    //标题模块预制体父字体
    public Transform titleModulePrefabParent;
    //模块预制体
    public GameObject modulePrefab;
    //标题索引
    public int titleIndex;
    //标题模块页索引
    public int titlePageIndex;
    //左翻模块按钮
    public Button leftModuleArrow;
    //右翻模块按钮
    public Button rightModuleArrow;
    //全部ui界面
    public CanvasGroup _canvasGroup;
    //是否打开第三方程序
    public bool isOpenSoft;
    //检查第三方程序的时间
    float checkSoftTime;
    /// <summary>
    /// Session identity written by WriteNewuuId for modules that need it; every field except
    /// password is copied from the current login.
    /// </summary>
    [System.Serializable]
    public class UUID1
    {
        public string username;
        public string password;
        public string uuId;
        public string token;
        public string phone;
    }
    [System.Serializable]
    public class UUIDObj1
    {
        public List<UUID1> uuIdlist = new List<UUID1>();
    }
    //第三方程序的界面锁
    public GameObject securityMask;
    //开始
    void Start()
    {
        // isReset is static, so a value set before this scene was loaded decides which panel is
        // shown first.
        if (isReset)
        {
            logUI.SetActive(false);
            mainUI.SetActive(true);
        }
        isServer = true;
        physicAddress = SystemInfo.deviceUniqueIdentifier;
        // The 0.2 second delay defers reading files and restoring toggles until the scene's other
        // objects have started.
        Invoke("StartRun", 0.2f);
    }
    public void StartRun()
    {
        //读取json文件
        ReadJson();

        // Rebuilds the endpoints from IpAddress, replacing the field initializers, which were
        // evaluated earlier.
        Signin = IpAddress + "professional/login";
        GetVersion = IpAddress + "system/version/getVersion";
        UploadDevice = IpAddress + "system/device/editByClientVersionAndClientName";
        RequireUserOnline = IpAddress + "userOnline/detect";
        Signout = IpAddress + "logout";

        // Auto-login is restored only under remember-password; for example RememberPassWord 0 with
        // AutoLogin 1 leaves the auto-login toggle untouched and skips AutoLog below.
        if (PlayerPrefs.GetInt("RememberPassWord") == 1)
        {
            rememberPasswordToggle.isOn = true;
            if (PlayerPrefs.GetInt("AutoLogin") == 1)
            {
                autoLoginToggle.isOn = true;
            }
            else
            {
                autoLoginToggle.isOn = false;
            }
        }
        else
        {
            rememberPasswordToggle.isOn = false;
        }
        if (rememberPasswordToggle.isOn)
        {
            phoneText.text = PlayerPrefs.GetString("userPhone") + "";
            passwordText.text = PlayerPrefs.GetString("userpassword") + "";
        }
        // Both stored flags must be 1; AutoLog then sends the stored credentials without the
        // password format check that Log applies.
        if (PlayerPrefs.GetInt("RememberPassWord") == 1 && PlayerPrefs.GetInt("AutoLogin") == 1)
        {
            AutoLog();
        }
        isStartRun = true;
    }
    /// <summary>
    /// 心跳包10秒保持与服务器的连接
    /// </summary>
    private void FixedUpdate()
    {
        if (isStartRun)
        {
            if (!isStartInitUI)
            {
                // Three increments correspond to the normal, highlight and lock title images, each
                // either loaded or absent.
                if (taskCount >= 3)
                {
                    //此函数开始初始化UI
                    isStartInitUI = true;
                    InitUI();
                }

            }

            //检查是否退出第三方程序
            if (!isServer)
            {
                if (isOpenSoft)
                {
                    checkSoftTime += Time.fixedDeltaTime;
                    // With every name checked, isExit stays true unless the held process is still
                    // running under one of the listed names; an empty name list counts as exited
                    // straight away.
                    if (checkSoftTime > 2)
                    {
                        checkSoftTime = 0;
                        bool isExit = true;
                        for (int i = 0; i < _processName.Count; i++)
                        {
                            if (!ExamSoft(_processName[i]))
                            {
                                isExit = false;
                                break;
                            }
                        }
                        //如果检索不到第三方程序了
                        if (isExit)
                        {
                            // The 1.5 second delay holds the mask and dimmed UI briefly after the
                            // module is gone before RecoverUI restores them.
                            Invoke("RecoverUI", 1.5f);
                            isOpenSoft = false;
                        }
                    }
                }
            }
            if (showTip)
            {
                tipTimer += Time.fixedDeltaTime;
                // ShowTip is called on every fixed step for the first two seconds; once tipTimer
                // passes 2 it is reset, the panel hides and the flag clears.
                if (tipTimer < 2)
                {
                    ShowTip();
                }
                else
                {
                    tipTimer = 0;
                    DisShowTip();
                    showTip = false;
                }
            }
        }

        //心跳包
        if (isEnter)
        {
            requireTime += Time.fixedDeltaTime;
            if (requireTime > 10)//10秒一次心跳包
            {
                requireTime = 0;
                // The heartbeat goes to the online-detect endpoint through RequireLogout; its
                // response matches no branch in Get, so it is only printed.
                RequireLogout(RequireUserOnline);
            }
        }
        else
        {
            requireTime = 0;
        }
    }

    /// <summary>
    /// Posts the account as a form through the WWWForm overload of Get, which attaches the token
    /// because the address is not Signin.
    /// </summary>
    public void RequireLogout(string adress)
    {
        WWWForm _form = new WWWForm();
        _form.AddField("account", userName);
        StartCoroutine(Get(adress, _form, 0));
    }
    public void Log()
    {
        // Accepts 8 to 20 letters, digits, underscores or dots: "pass_word.1" (11 characters)
        // passes, while "my pass" fails on both the space and the length.
        string pattern = "^[a-zA-Z0-9_.]{8,20}$";
        Regex reg = new Regex(pattern);
        if (reg.IsMatch(password))
        {
            DepartMentUser departMentUser = new DepartMentUser();
            departMentUser.username = userName;
            departMentUser.password = password;
            print(departMentUser.username);
            StartCoroutine(Get(Signin, JsonUtility.ToJson(departMentUser), 0));
        }
        else
        {
            returnInfo = "密码由8-20位字符组成，不能有空格！";
            showTip = true;
        }

    }

    public void ShowTip()
    {
        tip.transform.GetChild(0).GetComponent<Text>().text = returnInfo;
        tip.SetActive(true);
    }

    void DisShowTip()
    {
        tip.SetActive(false);
    }

    /// <summary>
    /// Posts a JSON body and reacts by address: a login response triggers the device upload, and a
    /// device upload response opens the main UI and queries the version. The numbers parameter is
    /// not read.
    /// </summary>
    public IEnumerator Get(string adress, string form, int numbers)
    {
        UnityWebRequest www = UnityWebRequest.Post(adress, form);
        // The login request carries no token, since none exists yet; every other request sends the
        // stored one.
        if (adress != Signin)
        {
            www.SetRequestHeader("Authorization", token);
        }
        DownloadHandler downloadHandlerBuffer = new DownloadHandlerBuffer();
        www.downloadHandler = downloadHandlerBuffer;
        www.SetRequestHeader("userType", "client_professional");
        www.SetRequestHeader("content-type", "application/json;charset=UTF-8");
        // The raw upload handler replaces the body that UnityWebRequest.Post built from the
        // string, so the server receives exactly the UTF-8 JSON bytes with the JSON content type
        // set above.
        byte[] bytes = Encoding.UTF8.GetBytes(form);
        www.uploadHandler = (UploadHandler)new UploadHandlerRaw(bytes);
        yield return www.SendWebRequest();
        // Any transport or HTTP error shows the same connection message, whichever endpoint
        // failed.
        if (www.isNetworkError || www.isHttpError)
        {
            print(www.error);
            showTip = true;
            returnInfo = "连接失败，请检查网络设置是否正确连接";
        }
        else
        {
            if (adress != Signin)
            {
                print(www.downloadHandler.text);
            }
            string log = www.downloadHandler.text;
            if (adress == Signin)
            {
                EditorLoginDataDepartment editorLoginData = LitJson.JsonMapper.ToObject<EditorLoginDataDepartment>(log);
                // On code 200 the session values are stored before the device upload, because that
                // upload and every later request send this.token in the Authorization header.
                if (editorLoginData.code == 200)
                {
                    if (editorLoginData != null)
                    {
                        EditorDevice editorDevice = new EditorDevice();
                        editorDevice.clientName = "航空科创平台";
                        editorDevice.clientVersion = version;
                        editorDevice.snNumber = physicAddress;
                        print(physicAddress);
                        // The first-login flag is read from DeviceOnlyNum1 here, before LogInvoke
                        // may change it after this upload succeeds.
                        editorDevice.isFirstLogin = DeviceOnlyNum1.isFirstLogin;
                        editorDevice.userName = userName;
                        this.token = editorLoginData.token;
                        this.uuid = editorLoginData.uuId;
                        this.userPhone = editorLoginData.userPhone;
                        this.realName = editorLoginData.realName;
                        print(JsonUtility.ToJson(editorDevice));
                        // An empty device identifier stops the chain here, showing a tip instead
                        // of uploading.
                        if (!string.IsNullOrEmpty(editorDevice.snNumber))
                        {
                            StartCoroutine(Get(UploadDevice, JsonUtility.ToJson(editorDevice), 0));
                        }
                        else
                        {
                            showTip = true;
                            returnInfo = "设备号不能为空";
                        }
                    }
                }
                else
                {
                    showTip = true;
                    returnInfo = editorLoginData.msg;
                }
            }
            else if (adress == UploadDevice)
            {
                UpLoadSN upLoadSN = LitJson.JsonMapper.ToObject<UpLoadSN>(log);
                // A 200 here completes login: the main panel opens, the heartbeat starts through
                // isEnter, preferences are saved and the version query follows.
                if (upLoadSN.code == 200)
                {

                    mainUI.SetActive(true);
                    logUI.SetActive(false);
                    isEnter = true;

                    LogInvoke();
                    WWWForm versionForm = new WWWForm();
                    StartCoroutine(Get(GetVersion, versionForm, 0));

                }
                else
                {
                    showTip = true;
                    returnInfo = upLoadSN.msg;
                }
            }
        }
    }
    /// <summary>
    /// Form-based overload used for the heartbeat and version queries; only a GetVersion response
    /// is parsed, and errors are printed without showing a tip. The numbers parameter is not read.
    /// </summary>
    public IEnumerator Get(string adress, WWWForm form, int numbers)
    {
        UnityWebRequest webRequest = UnityWebRequest.Post(adress, form);
        if (adress != Signin)
        {
            webRequest.SetRequestHeader("Authorization", token);
        }
        webRequest.SetRequestHeader("userType", "client_professional");
        yield return webRequest.SendWebRequest();
        if (webRequest.isHttpError || webRequest.isNetworkError)
        {
            print("错误地址：" + adress + "错误信息：" + webRequest.error);

        }
        else
        {
            string log = webRequest.downloadHandler.text.ToString();
            print(adress + "----" + log);
            if (adress == GetVersion)
            {
                GetNewVerison1 getNewVerison = LitJson.JsonMapper.ToObject<GetNewVerison1>(log);
                print(getNewVerison.data.versionName);
                // Strips the last path segment of the data folder to reach the install folder, for
                // example "C:/App/Game_Data" becomes "C:/App".
                int startSub = Application.dataPath.LastIndexOf('/');
                string ins = Application.dataPath.Substring(0, startSub);

                // A marker file left in the install folder means an update download is unfinished,
                // so the update prompt is shown whatever the server version is.
                if (File.Exists(ins + "/isLoading.txt"))
                {
                    refreshUI.gameObject.SetActive(true);
                    newestVersionText.text = "该版本未完全下载完成，请继续更新";
                }
                else
                {
                    newestVersionText.text = "最新版本:" + getNewVerison.data.versionName;
                    // Any difference between the strings, not only a higher server version, shows
                    // the update prompt.
                    if (version != getNewVerison.data.versionName)
                    {
                        refreshUI.gameObject.SetActive(true);
                    }
                    else
                    {
                        refreshUI.gameObject.SetActive(false);
                    }
                }
                // Stored for StartDownLoad, which hands it to the updater.
                downLoadAddress = getNewVerison.data.address;
            }

        }
    }
    /// <summary>
    /// Writes the preference immediately when the toggle changes; LogInvoke writes it again after
    /// each successful login.
    /// </summary>
    public void IfRemember(bool remember)
    {
        if (remember)
        {
            PlayerPrefs.SetInt("RememberPassWord", 1);
        }
        else
        {
            PlayerPrefs.SetInt("RememberPassWord", 0);
        }
    }
    public void IfAuTologin(bool autoLogin)
    {
        if (autoLogin)
        {
            PlayerPrefs.SetInt("AutoLogin", 1);
        }
        else
        {
            PlayerPrefs.SetInt("AutoLogin", 0);
        }
    }
    /// <summary>
    /// Also copies the stored credentials into userName and password so the heartbeat and LogInvoke
    /// see the same values as the login request.
    /// </summary>
    public void AutoLog()
    {

        DepartMentUser departMentUser = new DepartMentUser();
        departMentUser.username = userName = PlayerPrefs.GetString("userPhone");
        departMentUser.password = password = PlayerPrefs.GetString("userpassword");
        print(departMentUser.username);
        StartCoroutine(Get(Signin, JsonUtility.ToJson(departMentUser), 0));

    }
    public void LoginGetUserPhone(string phone)
    {
        this.userName = phone;
    }
    public void LoginGetUserPassword(string Password)
    {
        this.password = Password;
    }
    /// <summary>
    /// Reverses the mask and dimming that StartModule applies, working on this GameObject's own
    /// CanvasGroup.
    /// </summary>
    public void RecoverUI()
    {
        securityMask.SetActive(false);
        GetComponent<CanvasGroup>().interactable = true;
        GetComponent<CanvasGroup>().alpha = 1;
    }
    /// <summary>
    /// 所有题目的界面和模块写入json文件中
    /// </summary>
    public void WriteJson()
    {
        DepartmentUI departmentUI = new DepartmentUI();
        departmentUI.lockTitlesImagePath = "/CommonImage/LockTitleImage.png";
        departmentUI.lockModulesImagePath = "/CommonImage/LockModulesImage.png";
        departmentUI.normalTitleImagePath = "/CommonImage/TitleNormalImage.png";
        departmentUI.highLightTitleImagePath = "/CommonImage/TitleHighLightImage.png";
        departmentUI.departmentTitles = new DepartmentTitle[] {
                new DepartmentTitle(){ TitleText = "标题1"},
            new DepartmentTitle(){ TitleText = "标题2"},
            new DepartmentTitle(){ TitleText = "标题3"},
            new DepartmentTitle(){ TitleText = "标题4"},
             new DepartmentTitle(){ TitleText = "标题5"},
            new DepartmentTitle(){ TitleText = "标题6"}
        };
        departmentUI.departmentTitles[0].departmentModules = new DepartmentModule[] {
            new DepartmentModule(){ ModuleText = "教学平台" ,ImagePath = "/ModuleImage1/image1.png", StartPath="" },
            new DepartmentModule(){ ModuleText = "VR飞行工坊" , ImagePath = "/ModuleImage1/image2.png",
                StartPath="/PATH/蔚蓝穿越-VR飞行工坊/蔚蓝穿越-VR飞行工坊.exe"}
        };
        departmentUI.departmentTitles[1].departmentModules = new DepartmentModule[] {
            new DepartmentModule(){ ModuleText = "教学平台2" ,ImagePath = "/ModuleImage1/image1.png", StartPath="" },
        };
        departmentUI.departmentTitles[2].departmentModules = new DepartmentModule[] {
            new DepartmentModule(){ ModuleText = "教学平台3" ,ImagePath = "/ModuleImage1/image1.png", StartPath="" },
            new DepartmentModule(){ ModuleText = "VR飞行工坊2" , ImagePath = "/ModuleImage1/image2.png",
                StartPath="/PATH/蔚蓝穿越-VR飞行工坊/蔚蓝穿越-VR飞行工坊.exe"},
            new DepartmentModule(){ ModuleText = "VR飞行工坊3" , ImagePath = "/ModuleImage1/image2.png",
                StartPath=""}
        };
        departmentUI.departmentTitles[5].departmentModules = new DepartmentModule[] {
            new DepartmentModule(){ ModuleText = "教学平台6" ,ImagePath = "/ModuleImage1/image1.png", StartPath="" }
        };
        string str = JsonUtility.ToJson(departmentUI);
        File.WriteAllText(Application.streamingAssetsPath + "/DepartmentSetting.txt", str);
    }
    /// <summary>
    /// 部门程序自动读取机制，只需读取json文件，生成所有题目和模块
    /// </summary>
    public void ReadJson()
    {
        // The settings file must exist under StreamingAssets; File.ReadAllText throws otherwise.
        DepartmentUI departmentUI = JsonUtility.FromJson<DepartmentUI>(File.ReadAllText(Application.streamingAssetsPath + "/DepartmentSetting.txt"));
        _departmentUI = departmentUI;
        _departmentTitles = departmentUI.departmentTitles;

        _departmentTitles[0].departmentModules = departmentUI.departmentTitles[0].departmentModules;

        for (int i = 0; i < _departmentTitles.Length; i++)
        {
            print(_departmentTitles[i].TitleText + "--" + _departmentUI.normalTitleImagePath + "--" + _departmentUI.highLightTitleImagePath);
        }
        // Each of the three title-image paths yields exactly one increment of taskCount, either
        // when its load finishes or immediately when the path is absent.
        if (_departmentUI.normalTitleImagePath != null)
        {
            StartCoroutine(LoadLocalImage(_departmentUI.normalTitleImagePath, _normalImage));
        }
        else
        {
            taskCount++;
        }
        if (_departmentUI.highLightTitleImagePath != null)
        {
            StartCoroutine(LoadLocalImage(_departmentUI.highLightTitleImagePath, _highLightImage));
        }
        else
        {
            taskCount++;
        }
        if (_departmentUI.lockTitlesImagePath != null)
        {
            StartCoroutine(LoadLocalImage(_departmentUI.lockTitlesImagePath, _lockImage));
        }
        else
        {
            taskCount++;
        }
        int insSub = Application.dataPath.LastIndexOf('/');
        string ins = Application.dataPath.Substring(0, insSub);
        // config.ini sits beside the data folder and is read outside the try block, so a missing
        // file throws here.
        string[] config_file_lines = File.ReadAllLines(ins + "/config.ini");
        try
        {
            if (config_file_lines.Length > 1)
            {
                int lineLength = config_file_lines[1].LastIndexOf("=");

                // Takes the text after the last '=' on the second line and trims it: "Version =
                // 1.2.3" gives "1.2.3". With fewer than two lines, version keeps its previous
                // value.
                version = config_file_lines[1].Substring(lineLength + 1, config_file_lines[1].Length - 1 - lineLength).Trim();

                currentVersionText.text = "当前版本:" + version;
                print(version);
            }
        }
        catch (Exception)
        {
        }
    }
    /// <summary>
    /// 当任务计数器数量达到规定标准时，开始执行Main形式ui具体初始化
    /// </summary>
    public void InitUI()
    {
        titleCount = _departmentTitles.Length;
        print("titleCount:" + titleCount);
        // Pads the title count up to a multiple of 5: 6 titles give (5 - 1) % 5 = 4 padding slots
        // and 10 slots in all, while 5 titles give 0; pageCount for 6 is (6 - 1) / 5 + 1 = 2.
        remainTitleCount = (5 - (titleCount % 5)) % 5;//求出剩余title数量
        pageCount = (titleCount - 1) / 5 + 1;//求出总页数
        if (titleCount > 5)
        {
            leftTitleArrow.gameObject.SetActive(true);
            rightTitleArrow.gameObject.SetActive(true);
        }
        else
        {
            leftTitleArrow.gameObject.SetActive(false);
            rightTitleArrow.gameObject.SetActive(false);
        }
        // Creating padding slots keeps the list length a multiple of 5, which the title arrows
        // rely on when they toggle five slots per page.
        for (int i = 0; i < titleCount + remainTitleCount; i++)
        {
            titlePrefabsList.Add(new TitlePrefab());
            GameObject titlePrefabIns = Instantiate(titlePrefab, titlePrefabParent);
            titlePrefabsList[i].titlePrefab = titlePrefabIns;
            // The title prefab must have child 0 as highlight image with text, child 1 as normal
            // image with text and lock image, and child 2 as the module container.
            titlePrefabsList[i].highLightImage = titlePrefabIns.transform.GetChild(0).GetComponent<Image>();
            titlePrefabsList[i].highLightText = titlePrefabIns.transform.GetChild(0).GetChild(0).GetComponent<Text>();
            titlePrefabsList[i].normalImage = titlePrefabIns.transform.GetChild(1).GetComponent<Image>();
            titlePrefabsList[i].normalText = titlePrefabIns.transform.GetChild(1).GetChild(0).GetComponent<Text>();
            titlePrefabsList[i].lockImage = titlePrefabIns.transform.GetChild(1).GetChild(1).GetComponent<Image>();
            titlePrefabsList[i].titleModule = titlePrefabIns.transform.GetChild(2).gameObject;
            // Shifts each title's module container left by 360 units per column on its page;
            // column 3 moves it by -1080.
            titlePrefabsList[i].titleModule.transform.localPosition -= new Vector3(((i % 5) * 360), 0, 0);

            if (i >= 5)
            {
                titlePrefabsList[i].titlePrefab.SetActive(false);
            }
            //激活第一页的5个标题
            else
            {
                titlePrefabsList[i].titlePrefab.SetActive(true);
            }
            //判断是否是补充的模块
            if (i >= titleCount)
            {
                titlePrefabsList[i].IsLock = true;
            }
            else
            {
                if (_highLightImage != null)
                {
                    titlePrefabsList[i].highLightImage.sprite = _highLightImage.sprite;
                }
                if (_normalImage != null)
                {
                    titlePrefabsList[i].normalImage.sprite = _normalImage.sprite;
                }
                if (_lockImage != null)
                {
                    titlePrefabsList[i].lockImage.sprite = _lockImage.sprite;
                }
                if (_departmentTitles[i].TitleText != null)
                {
                    titlePrefabsList[i].normalText.text = _departmentTitles[i].TitleText;
                    titlePrefabsList[i].highLightText.text = _departmentTitles[i].TitleText;
                }
                if (i == 0)
                {
                    titlePrefabsList[i].IsHighLight = true;
                }
                else
                {
                    titlePrefabsList[i].IsHighLight = false;
                }
            }

            //标题的模块赋值
            if (i < _departmentTitles.Length && _departmentTitles[i].departmentModules != null)
            {
                for (int j = 0; j < _departmentTitles[i].departmentModules.Length; j++)
                {
                    GameObject modulePrefabIns = Instantiate(modulePrefab, titlePrefabsList[i].titlePrefab.transform.GetChild(2));
                    titlePrefabsList[i].moduleList.Add(modulePrefabIns);


                    // Modules are shown two per page, so only the first two start active.
                    if (j < 2)
                    {
                        modulePrefabIns.gameObject.SetActive(true);
                    }
                    else
                    {
                        modulePrefabIns.gameObject.SetActive(false);
                    }
                    StartCoroutine(LoadLocalImage(_departmentTitles[i].departmentModules[j].ImagePath,
                    titlePrefabsList[i].moduleList[j].transform.GetChild(1).GetChild(0).GetComponent<Image>()));
                    titlePrefabsList[i].moduleList[j].transform.GetChild(1).GetChild(0).GetChild(0).GetComponent<Text>().text = _departmentTitles[i].departmentModules[j].ModuleText;
                    // A module with an empty start path gets no click listener and does nothing
                    // when pressed.
                    if (_departmentTitles[i].departmentModules[j].StartPath != "")
                    {
                        print(_departmentTitles[i].departmentModules[j].StartPath);
                        // For an executable path the process name is the file name between the
                        // last '/' and ".exe": "/PATH/Tool/Tool.exe" gives "Tool". Such paths must
                        // contain ".exe" after the last slash for the Substring arguments to be
                        // valid.
                        if (!_departmentTitles[i].departmentModules[j].StartPath.Contains("Scene:"))
                        {
                            int startIndex = _departmentTitles[i].departmentModules[j].StartPath.LastIndexOf("/");
                            int endIndex = _departmentTitles[i].departmentModules[j].StartPath.LastIndexOf(".exe");
                            _processName.Add(_departmentTitles[i].departmentModules[j].StartPath.Substring(startIndex + 1, endIndex - startIndex - 1));
                        }
                        
                        // Copying the loop variables gives each listener its own indices;
                        // capturing i and j directly would share the loop's final values.
                        int titleIndex = i;
                        int moduleIndex = j;

                        titlePrefabsList[i].moduleList[j].GetComponent<Button>().onClick.AddListener(() =>
                        {
                            StartModule(titleIndex, moduleIndex);
                        });
                    }
                }
                // An odd module count gets a blank filler entry so every page holds two; 3 modules
                // give 4 entries. The filler is visible only when it shares page 0 with a single
                // module.
                if (_departmentTitles[i].departmentModules.Length % 2 == 1)
                {
                    GameObject modulePrefabIns = Instantiate(modulePrefab, titlePrefabsList[i].titlePrefab.transform.GetChild(2));
                    titlePrefabsList[i].moduleList.Add(modulePrefabIns);
                    if (_departmentTitles[i].departmentModules.Length < 2)
                    {
                        modulePrefabIns.gameObject.SetActive(true);
                    }
                    else
                    {
                        modulePrefabIns.gameObject.SetActive(false);
                    }
                }
            }
            if (!titlePrefabsList[i].IsLock)
            {
                int index = i;
                titlePrefabsList[i].titlePrefab.GetComponent<Button>().onClick.AddListener(() =>
                {
                    OnClickTitle(index);
                });
            }

            //根据集合数量判断模块页数，给该预制体的浏览页数赋值
            titlePrefabsList[i].modulePageCount = (titlePrefabsList[i].moduleList.Count - 1) / 2 + 1;
        }
        OnClickTitle(0);
    }
    /// <summary>
    /// A start path of the form "Scene:Name" loads the scene named after the first colon; any other
    /// non-empty path is started as a process relative to the data folder.
    /// </summary>
    public void StartModule(int titleIndex, int moduleIndex)
    {
        if (_departmentTitles[titleIndex].departmentModules[moduleIndex].StartPath != "")
        {
            if (_departmentTitles[titleIndex].departmentModules[moduleIndex].StartPath.Contains("Scene:"))
            {

                UnityEngine.SceneManagement.SceneManager.LoadScene(_departmentTitles[titleIndex].departmentModules[moduleIndex].StartPath.Substring
                    (_departmentTitles[titleIndex].departmentModules[moduleIndex].StartPath.IndexOf(":") + 1));

            }
            else
            {
                //当启动模块需要UUID的时候，将UUID信息进行保存，然后带着路径启动模块
                if (_departmentTitles[titleIndex].departmentModules[moduleIndex].isNeedUUID)
                {
                    // The identity file is written before the process starts, at a path relative
                    // to the data folder.
                    WriteNewuuId(Application.dataPath + _departmentTitles[titleIndex].departmentModules[moduleIndex].UUIDPath);
                }
                _process = Process.Start(Application.dataPath + _departmentTitles[titleIndex].departmentModules[moduleIndex].StartPath);

                // Dims and masks the menu; FixedUpdate restores it through RecoverUI once polling
                // sees the process gone, which happens only while isServer is false.
                _canvasGroup.alpha = 0.7f;
                _canvasGroup.interactable = false;
                securityMask.SetActive(true);
                isOpenSoft = true;
            }
        }
    }
    /// <summary>
    /// The path only decides whether the identity file is written to StreamingAssets/uuId.json;
    /// scene index 2 is loaded in every case.
    /// </summary>
    public void StartModule(string path)
    {
        if (path == "/PATH/AircraftBuilding/AircraftBuilding.exe")
        {
            WriteNewuuId(Application.streamingAssetsPath + "/uuId.json");
        }
        UnityEngine.SceneManagement.SceneManager.LoadScene(2);
    }
    /// <summary>
    /// 写入uuid
    /// </summary>
    /// <param name="uuidPath"></param>
    public void WriteNewuuId(string uuidPath)
    {
        UUID1 newUUID = new UUID1();
        newUUID.username = userName;
        newUUID.uuId = uuid;
        newUUID.token = token;
        newUUID.phone = userPhone;
        UUIDObj1 uUIDObj = new UUIDObj1();
        uUIDObj.uuIdlist.Add(newUUID);
        print(newUUID.uuId);
        string str = JsonUtility.ToJson(newUUID);
        print(uuidPath);
        File.WriteAllText(uuidPath, str);
    }
    /// <summary>
    /// 加载本地图片
    /// </summary>
    /// <param name="url"></param>
    /// <param name="image"></param>
    /// <returns></returns>
    private IEnumerator LoadLocalImage(string url, Image image)
    {
        string path = Application.streamingAssetsPath + url;
        WWW www = new WWW(path);
        yield return www;
        Texture2D t = www.texture;
        Sprite f = Sprite.Create(t, new Rect(0, 0, t.width, t.height), new Vector2(0, 0));
        image.sprite = f;
        taskCount++;
    }
    /// <summary>
    /// 题目按钮的监听
    /// </summary>
    /// <param name="index"></param>
    public void OnClickTitle(int index)
    {
        titleIndex = index;
        for (int i = 0; i < titlePrefabsList.Count; i++)
        {

            titlePrefabsList[i].IsHighLight = false;
        }
        titlePrefabsList[titleIndex].IsHighLight = true;
        if (titlePrefabsList[titleIndex].modulePageCount < 2)
        {
            leftModuleArrow.gameObject.SetActive(false);
            rightModuleArrow.gameObject.SetActive(false);
        }
        else
        {
            leftModuleArrow.gameObject.SetActive(true);
            rightModuleArrow.gameObject.SetActive(true);
        }
        ShowModule();
    }
    /// <summary>
    /// 题目箭头翻页的左翻
    /// </summary>
    public void OnClickTitleLeftArrow()
    {
        if (pageIndex > 0)
        {
            for (int i = pageIndex * 5; i < pageIndex * 5 + 5; i++)
            {
                titlePrefabsList[i].titlePrefab.gameObject.SetActive(false);
            }
            pageIndex--;
            for (int i = pageIndex * 5; i < pageIndex * 5 + 5; i++)
            {
                titlePrefabsList[i].titlePrefab.gameObject.SetActive(true);
            }
            OnClickTitle(pageIndex * 5);
        }
    }
    /// <summary>
    /// 题目箭头翻页的右翻
    /// </summary>
    public void OnClickTitleRightArrow()
    {
        print("pageCount" + pageCount);
        if (pageIndex < pageCount - 1)
        {
            for (int i = pageIndex * 5; i < pageIndex * 5 + 5; i++)
            {
                titlePrefabsList[i].titlePrefab.SetActive(false);
            }
            pageIndex++;
            for (int i = pageIndex * 5; i < pageIndex * 5 + 5; i++)
            {
                titlePrefabsList[i].titlePrefab.SetActive(true);
            }

            OnClickTitle(pageIndex * 5);
        }
    }
    /// <summary>
    /// 模块左翻页
    /// </summary>
    public void OnClickModuleLeftArrow()
    {
        if (titlePrefabsList[titleIndex].modulePageIndex > 0)
        {
            for (int i = titlePrefabsList[titleIndex].modulePageIndex * 2; i <
                titlePrefabsList[titleIndex].modulePageIndex * 2 + 2; i++)
            {
                titlePrefabsList[titleIndex].moduleList[i].SetActive(false);
            }
            titlePrefabsList[titleIndex].modulePageIndex--;
            for (int i = titlePrefabsList[titleIndex].modulePageIndex * 2; i <
                titlePrefabsList[titleIndex].modulePageIndex * 2 + 2; i++)
            {
                titlePrefabsList[titleIndex].moduleList[i].SetActive(true);
            }
        }
    }
    /// <summary>
    /// 模块的右翻页
    /// </summary>
    public void OnClickModuleRightArrow()
    {
        //判断是否是最后一页
        if (titlePrefabsList[titleIndex].modulePageIndex < titlePrefabsList[titleIndex].modulePageCount - 1)
        {
            print(titlePrefabsList[titleIndex].modulePageIndex + "titlePrefabsList[titleIndex].modulePageCount:"
                + titlePrefabsList[titleIndex].modulePageCount);

            for (int i = titlePrefabsList[titleIndex].modulePageIndex * 2; i <
                titlePrefabsList[titleIndex].modulePageIndex * 2 + 2; i++)
            {
                titlePrefabsList[titleIndex].moduleList[i].SetActive(false);
            }
            titlePrefabsList[titleIndex].modulePageIndex++;
            for (int i = titlePrefabsList[titleIndex].modulePageIndex * 2; i <
                titlePrefabsList[titleIndex].modulePageIndex * 2 + 2; i++)
            {
                titlePrefabsList[titleIndex].moduleList[i].SetActive(true);
            }

        }
    }
    /// <summary>
    /// 展示模块
    /// </summary>
    public void ShowModule()
    {
        for (int i = 0; i < titlePrefabsList[titleIndex].moduleList.Count; i++)
        {
            if (i >= titlePrefabsList[titleIndex].modulePageIndex * 2 && i <
                titlePrefabsList[titleIndex].modulePageIndex * 2 + 2)
            {
                titlePrefabsList[titleIndex].moduleList[i].SetActive(true);
            }
            else
            {
                titlePrefabsList[titleIndex].moduleList[i].SetActive(false);
            }

        }
    }
    /// <summary>
    /// 打开账号设置通过直接设置激活状态
    /// </summary>
    public void OpenAccountSecurity()
    {
        accountSecurity.gameObject.SetActive(true);
    }
    /// <summary>
    /// 关闭账号设置通过直接设置禁用状态
    /// </summary>
    public void CloseAccountSecurity()
    {
        accountSecurity.gameObject.SetActive(false);
    }
    /// <summary>
    /// 账号设置切换账号
    /// </summary>
    public void ChangeAccountSecurity()
    {
        mainUI.SetActive(false);
        logUI.SetActive(true);

        accountSecurity.gameObject.SetActive(false);
        isEnter = false;
        LogOut(Signout);
        if (!rememberPasswordToggle.isOn)
        {
            phoneText.text = "";
            passwordText.text = "";
        }
    }
    /// <summary>
    /// 退出
    /// </summary>
    public void Exit()
    {
        Application.Quit();
    }
    /// <summary>
    /// 打开更新
    /// </summary>
    public void OpenRefreshUI()
    {
        WWWForm form = new WWWForm();
        StartCoroutine(Get(GetVersion, form, 0));
        newUI.SetActive(true);
    }
    /// <summary>
    /// 关闭更新
    /// </summary>
    public void CloseRefreshUI()
    {
        newUI.SetActive(false);
    }
    /// <summary>
    /// 开始下载
    /// </summary>
    public void StartDownLoad()
    {
        int startSub = Application.dataPath.LastIndexOf('/');
        string ins = Application.dataPath.Substring(0, startSub);

        print(ins);
        File.WriteAllText(ins + "/Address.txt", downLoadAddress);
        Process.Start(ins + "/SlicenUpdata.exe");
    }
    /// <summary>
    /// 检测第三方程序是否关闭
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    public bool ExamSoft(string name)
    {
        bool isExit = true;
        if (_process != null)
        {
            if (!_process.HasExited)
            {
                if (_process.ProcessName == name)
                {
                    isExit = false;
                }
            }
        }
        return isExit;
    }
    /// <summary>
    /// 游戏关闭
    /// </summary>
    public void OnApplicationQuit()
    {
        if (isEnter)
        {
            UnityEngine.Debug.Log("退出");
            isEnter = false;
            LogOut(Signout);
        }

        if (!isServer)
        {
            for (int i = 0; i < _processName.Count; i++)
            {
                if (ExamSoft(_processName[i]) == false)
                {
                    for (int j = 0; j < _processName.Count; j++)
                    {
                        if (_process != null)
                        {
                            _process.Kill();
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Runs after a successful device upload and saves the toggle states and, under
    /// remember-password, the credentials that StartRun restores next time.
    /// </summary>
    public void LogInvoke()
    {
        if (rememberPasswordToggle.isOn)
        {
            PlayerPrefs.SetInt("RememberPassWord", 1);
            if (autoLoginToggle.isOn)
                PlayerPrefs.SetInt("AutoLogin", 1);
            else
                PlayerPrefs.SetInt("AutoLogin", 0);
        }
        else
        {
            PlayerPrefs.SetInt("RememberPassWord", 0);
        }
        if (rememberPasswordToggle.isOn)
        {
            PlayerPrefs.SetString("userPhone", this.userName);
            PlayerPrefs.SetString("userpassword", this.password);
        }
        // An empty real name falls back to the account name.
        if (this.realName != "")
        {
            UserNameText.text = this.realName;
        }
        else
        {
            UserNameText.text = this.userName;
        }

        // When the flag is 0 and the s.txt marker exists, the flag becomes 1 and the marker is
        // deleted, so later device uploads in this run send 1.
        if (DeviceOnlyNum1.isFirstLogin == 0)
        {
            string nnn = Application.streamingAssetsPath + "/s.txt";
            if (File.Exists(nnn))
            {
                DeviceOnlyNum1.isFirstLogin = 1;
                File.Delete(nnn);
            }
        }

    }
    /// <summary>
    /// Sends a GET with the token and shows the connection tip on failure; a successful response is
    /// only printed.
    /// </summary>
    public IEnumerator GetAdress(string adress)
    {

        UnityWebRequest webRequest = UnityWebRequest.Get(adress);
        webRequest.SetRequestHeader("Authorization", token);
        webRequest.SetRequestHeader("userType", "client_professional");
        yield return webRequest.SendWebRequest();
        if (webRequest.isHttpError || webRequest.isNetworkError)
        {
            print("错误地址：" + adress + "错误信息：" + webRequest.error);
            showTip = true;
            returnInfo = "连接失败，请检查网络设置是否正确连接";
        }
        else
        {
            string log = webRequest.downloadHandler.text.ToString();
            print(adress + "----" + log);
        }
    }
    public void LogOut(string adress)
    {
        StartCoroutine(GetAdress(adress));

    }
}
