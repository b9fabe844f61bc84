/*
 * Acts as the client's network hub. It builds endpoint URLs, sends form or JSON POST requests and
 * token-bearing GETs through coroutines, and routes each successful reply from the POST overloads
 * and the sign-out GET first to MedalDataChange and then to DataChange. MedalDataChange turns
 * server messages into a short on-screen tip, while DataChange updates state and drives the UI,
 * chosen by the request address. Login has two phases: the login reply is parsed into the static
 * logindata, a device-binding request carrying the USBdog serial code is sent, and only the
 * binding reply commits the token and profile and calls the login panel. Update runs the
 * two-second tip and the sixty-second verification-code cooldown, and FixedUpdate refreshes
 * licence countdowns and a payment exit window while a user is entered. Routing compares addresses
 * against the Address fields, so InitAdress must run before any request.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System.IO;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using System;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.Events;

using System.Text;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;




public class NetCeShi : MonoBehaviour
{
    public static NetCeShi Instance { get; set; }



    public bool isRace = false;
    /// <summary>
    /// In code, 0 selects the Pro sign-out and device-binding endpoints and the two platform client
    /// names, and lets a failed binding still complete login. 1 sends an unregistered or first-time
    /// user to registration.
    /// </summary>
    public int version;   //1是家庭版  对应clientType  任务书中 0专业版  1个人版
    public string versionName;
    public string theNewestVersionName;
    public string theNewestDownLoadAddress;
    /// <summary>
    /// Copied from uSUSB.SNCode in Start.
    /// </summary>
    public string UseDogSNCode;


    public USBdog uSUSB;
    public Medaldata medaldata;

    public bool isCompetitionVersion;

    public double timeofRegistrationValue;
    public float requireTimer;
    public float requireTimer1;
    public bool isStartRequireLogout;
    public double selfTimeofRegistrationValue;
    public bool isSelfTime;
    int dayTime;
    public TimeofRegistration timeofRegistration;
    public bool isPayed;
    public bool isUseCutCode;
    public string orderNo = "";

    public string cutCode = "";

    /// <summary>
    /// For each tier, a state of 0 means permanent: the countdown shows the permanent label and the
    /// entry mask never appears. The matching Date field holds the remaining seconds, counted down
    /// by showCountDown.
    /// </summary>
    public int freeState;
    public int timelimitState;
    public int VIPState;
    public double freeStateDate;
    public double timelimitStateDate;



    public double VIPStateDate;
    /// <summary>
    /// Outside the editor the window is forced to 1920x1080 full screen before any Start runs.
    /// </summary>
    private void Awake()
    {
        if (!Application.isEditor)
        {
            Screen.SetResolution(1920, 1080, true);
        }

    }

    /// <summary>
    /// Fills the static Address URL fields by appending paths to the base addresses. The IpAddress
    /// paths carry no leading slash and the Editor_IpAddress paths do, so the two bases differ in
    /// whether they end with one. Get and DataChange identify replies by comparing against these
    /// strings, so a request sent before this runs matches the wrong branch or none.
    /// </summary>
    public void InitAdress()
    {
        #region android环境
        Address.Signin = Address.IpAddress + "user/login";
        Address.Signout = Address.Editor_IpAddress + "/logout";
        Address.SignoutPro = Address.Editor_IpAddressPro + "/logout";
        Address.RequireLogout = Address.Editor_IpAddress + "/userOnline/detect";
        Address.RequireLogoutPro = Address.Editor_IpAddressPro + "/userOnline/detect";
        Address.Getverificationcode = Address.IpAddress + "user/register/send";
        Address.Userregistration = Address.IpAddress + "user/register";
        Address.Nearly10scores = Address.IpAddress + "user/selbevel";
        Address.updateImage = Address.IpAddress + "user/avatar";

        Address.starspath = Address.IpAddress + "user/getStarList";
        Address.Touxiang = Address.IpAddress + "icon";
        Address.updateUsersend = Address.IpAddress + "user/updateUser/send";
        Address.updateUserByOldPwd = Address.IpAddress + "user/updateUserByOldPwd";
        Address.ChangePross = Address.IpAddress + "user/updateUser";
        Address.ChangeUserName = Address.IpAddress + "user/updateUserName";
        Address.GetItem = Address.IpAddress + "user/selbevelTop";
        Address.getmedal = Address.IpAddress + "user/getMedal";

        Address.Forgotpassword = Address.IpAddress + "user/forget/send"; //发送忘记密码验证码
        Address.forget = Address.IpAddress + "user/forget";  //忘记密码

        Address.addVedio = Address.IpAddress + "user/integral/video";

        Address.Eventcover = Address.IpAddress + "competition/getCompetitionCover";  //封面
        Address.Competition = Address.IpAddress + "competition/ifApplyCompetition"; //状态
        Address.Eventinformation = Address.IpAddress + "competition/getItem"; //赛事信息

        Address.Eventverificationcode = Address.IpAddress + "competition/register/send";  //发送验证码

        Address.Eventverificationregister = Address.IpAddress + "competition/register"; //赛事报名   


        Address.getCompetitionItem = Address.IpAddress + "competition/getTopCompetitionTime"; //进入选手赛道，获取成绩最高的那一次赛事成绩
        Address.ifApplyItem = Address.IpAddress + "competition/ifApplyItem"; //是否报名该项赛事
        Address.getRemaining = Address.IpAddress + "competition/getRemaining";  //报名人员剩余时间
        Address.getTopScore = Address.IpAddress + "competition/getTopScore";   //获取当前用户，当前比赛的最高得分
        Address.score = Address.IpAddress + "competition/score";   //上传分数

        Address.Numberofstars=Address.IpAddress+"user/getStar";
        Address.codePay = Address.IpAddress + "wx-pay/native";
        Address.byOrderNo = Address.IpAddress + "wx-pay/byOrderNo";

        Address.getUserInfo = Address.IpAddress + "user/getUserInfo";
        Address.GetHangarList = Address.IpAddress + "user/getHangarList";

        Address.bulletin = Address.IpAddress + "bulletin/list"; 
        Address.bulletinPro = Address.IpAddress + "bulletin/listPro";

        Address.TimeofRegistration = Address.IpAddress + "user/front/TimeofRegistration";
        Address.updateCouponStatus= Address.IpAddress + "wx-pay/updateCouponStatus"; //加时的请求


        #endregion

        #region 编辑器环境
        Address.EditorPersonal_VersionManage = Address.Editor_IpAddress + "/system/version/listVersion";



        //专业版路径地址
        Address.EditorProfessional_login = Address.Editor_IpAddressPro + "/professional/login";
        Address.EditorProfessional_editPassword = Address.Editor_IpAddressPro + "/professional/editPassword";
        Address.EditorProfessional_sendCode = Address.Editor_IpAddressPro + "/professional/send/code";

        Address.EditorProfessional_getInfo = Address.Editor_IpAddressPro + "/professional/getInfo";
        Address.EditorProfessional_verifyUserName = Address.Editor_IpAddressPro + "/professional/verify/userName";

        //个人版路径地址
        Address.EditorPersonal_login = Address.Editor_IpAddress + "/personal/login"; //登陆
        Address.EditorPersonal_editPassword = Address.Editor_IpAddress + "/personal/editPassword"; //编辑
        Address.EditorPersonal_sendCode = Address.Editor_IpAddress + "/personal/send/code";//发送验证码
        Address.EditorPersonal_getInfo = Address.Editor_IpAddress + "/personal/getInfo";//获取用户信息
        Address.EditorPersonal_verifyUserName = Address.Editor_IpAddress + "/personal/verify/userName";//检验用户名是否重复

        Address.Editor_device = Address.Editor_IpAddress + "/system/device/editByClientVersionAndClientName";//绑定token接口
        Address.Editor_devicePro = Address.Editor_IpAddressPro + "/system/device/editByClientVersionAndClientName";//绑定token接口
        Address.verifyCode = Address.Editor_IpAddress + "/system/coupon/verifyCode";//激活优惠券
        Address.getProductsByName = Address.Editor_IpAddress + "/system/products/listClient";
        Address.getProductsByNamePro = Address.Editor_IpAddressPro + "/system/products/getProductsByName";


        #endregion




    }

    #region 隔离
    /// <summary>
    /// Set from the getUserInfo reply and written to uuId.json by WriteuuId.
    /// </summary>
    public static string uuid = "";
    public List<EnterSoftButton> freeEnterSoftButtonList = new List<EnterSoftButton>();

    public List<EnterSoftButton> timeLimitEnterSoftButtonList = new List<EnterSoftButton>();
    public List<EnterSoftButton> VIPEnterSoftButtonList = new List<EnterSoftButton>();

    /// <summary>
    /// Holds the parsed login reply between the login response and the device-binding response. The
    /// binding branch of DataChange reads its token and profile fields, so it must be set before
    /// that reply arrives.
    /// </summary>
    public static LoginData logindata;

    /// <summary>
    /// token禁止修改
    /// </summary>
    public static string token
    {
        // Stored in StaticHolder rather than on this instance, so the value outlives this
        // component and any scene change.
        get => StaticHolder.token;
        set
        {
            StaticHolder.token = value;
        }
    }
    /// <summary>
    /// Starts as "1". It is replaced by the token from an editor login reply, or by the data field
    /// of a first-login reply. It is sent as Authorization on JSON posts and on the verify-name,
    /// binding, coupon and product form posts.
    /// </summary>
    public string editor_Token = "1";//动态token
    #endregion

    public VerificationCode verificationcode;
    public GetUserInfo getUserInfo;
    public GetHangarList getHangarList;
    public static bool isRecord = false;


    [HideInInspector]
    public bool showCodeTime = false;
    /// <summary>
    /// Seconds elapsed in the current verification-code cooldown; Update resets it at 60.
    /// </summary>
    float codeTime = 0;

    /// <summary>
    /// Runs only the licence countdown and the payment exit window. Both depend on isEnter, and
    /// leaving the entered state clears every timer flag.
    /// </summary>
    void FixedUpdate()
    {

        if (isEnter)
        {
            if(isSelfTime)
                showCountDown();
            // While the pay UI is open the exit window is held at zero, so its sixty seconds only
            // accumulate while that UI is closed.
            if (isEnterPayUI)
            {
                exitTime = 0;
                return;
            }

            // After 60 accumulated seconds, payment-code checking stops and the window closes.
            // With a 0.02 s fixed step this takes roughly 3000 steps.
            if (isOpenExitDelay)
            {
                exitTime += Time.fixedDeltaTime;
                if (exitTime > 60)
                {
                    isCheckPayCode = false;
                    isOpenExitDelay = false;
                    exitTime = 0;
                    return;
                }
            }


        }
        else
        {
            // Not entered: stop the countdown, stop payment checks, and zero both logout request
            // timers.
            isSelfTime = false;
            isCheckPayCode = false;
            requireTimer=0;
            requireTimer1 = 0;
        }
    }


    private void Update()
    {
        if (showTip)
        {
            tipTimer += Time.deltaTime;
            // The tip stays up for two seconds. ShowTip runs every frame, so a returnInfo change
            // during that time updates the visible text. Setting showTip again while it is already
            // true does not restart the timer.
            if (tipTimer < 2f)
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

        if (showCodeTime)
        {
            codeTime += Time.deltaTime;
            // Buttons are disabled and relabelled every frame during the cooldown, so anything
            // that re-enables them is overridden. Example: codeTime 12.4 truncates to 12, so the
            // label reads "48".
            if (codeTime < 60)
            {
                for (int i = 0; i < allCodeBtn.Length; i++)
                {
                    allCodeBtn[i].GetComponent<Button>().interactable = false;
                    allCodeBtn[i].transform.GetChild(0).GetComponent<Text>().text = (60 - (int)codeTime).ToString();
                }
            }
            else
            {
                // At 60 s the counter resets, and each button is re-enabled with its original
                // caption.
                codeTime = 0;
                for (int i = 0; i < allCodeBtn.Length; i++)
                {
                    allCodeBtn[i].GetComponent<Button>().interactable = true;
                    allCodeBtn[i].transform.GetChild(0).GetComponent<Text>().text = "获取验证码";
                }

                showCodeTime = false;
            }
        }
    }


    [SerializeField]
    private GameObject[] allCodeBtn;
    [SerializeField]
    private GameObject tip;



    /// <summary>
    /// Raising this after setting returnInfo shows the tip for two seconds.
    /// </summary>
    public bool showTip;
    private float tipTimer = 0;

    public LogInPanelManage logManager;

    private bool ifCanOpenLogpanel = false;
    public int canpad = 0;
    public int canpadMyRank = 0;
    public int canpadmyAllRank = 0;

    public string returnInfo = "";
    public bool isCloseRegister = false;
    public int ISsaishi = 0;



    [HideInInspector]
    public Color curColor = Color.green;

    [HideInInspector]
    public User originUser = new User();

    public List<U_medal> medalList = new List<U_medal>();


    public Button changeAccountButton;
    public List<DownloadPlayback> downloadPlaybackList = new List<DownloadPlayback>();

    /// <summary>
    /// Gates the FixedUpdate countdown and the sign-out request sent on quit.
    /// </summary>
    public bool isEnter = false;

    public bool isTimeValid = false;
    public bool isTimeValid1 = false;
    public bool isTimeValid2 = false;
    public bool isCheckPayCode = false;
    public float checkPayCodeTime = 0;
    public float refreshCodeTime = 0;
    public bool isFirst = false;


    public bool isStopRequireOut;

    public RaceManage raceManage;
    public static string UserName;
    public static long contestId;

    List<string> playBackPath = new List<string>();
    private void Start()
    {
        UseDogSNCode = uSUSB.SNCode;
        print("usedogsncode"+UseDogSNCode);
        playBackPath.Add(Application.dataPath + " ");
        playBackPath.Add(Application.dataPath + "/PATH/LightAircraft_UG/LightAircraft_UG_Data/StreamingAssets/");
        playBackPath.Add(Application.dataPath + "/PATH/Military_UG/Military_UG_Data/StreamingAssets/");
        playBackPath.Add(Application.dataPath + " ");
        playBackPath.Add(Application.dataPath + "/PATH/Stunt_UG/Stunt_UG_Data/StreamingAssets/");
        // isRecord is static, so it survives a scene reload. When set, the login panel is skipped:
        // the stored token becomes editor_Token and the race UI opens. The flag is then cleared,
        // so this happens once per setting.
        if (isRecord)
        {
            editor_Token = token;
            logManager.gameObject.SetActive(false);
            raceManage.gameObject.SetActive(true);
            isRecord = false;
        }

        

    }

    public void OnApplicationQuit()
    {
        if (isEnter)
        {
            Debug.Log("退出");
            // isEnter is cleared before signing out, so a repeated quit callback does not send a
            // second sign-out.
            isEnter = false;
            if (version == 0)
                SignOut(Address.SignoutPro);
            else
                SignOut(Address.Signout);
        }
    }

    /// <summary>
    /// 刷新各类软件的剩余时间及遮罩
    /// </summary>
    public void showCountDown()
    {
        // Each tier's remaining time is written back from the helper's return value before the
        // masks are refreshed, so the masks use the just-decremented value.
        freeStateDate = RefreshCountDownText(freeEnterSoftButtonList, freeState, freeStateDate);
        timelimitStateDate = RefreshCountDownText(timeLimitEnterSoftButtonList, timelimitState, timelimitStateDate);
        VIPStateDate = RefreshCountDownText(VIPEnterSoftButtonList, VIPState, VIPStateDate);

        RefreshEnterMask(freeEnterSoftButtonList, freeState, freeStateDate);
        RefreshEnterMask(timeLimitEnterSoftButtonList, timelimitState, timelimitStateDate);
        RefreshEnterMask(VIPEnterSoftButtonList, VIPState, VIPStateDate);
    }

    /// <summary>
    /// Counts remaining down by Time.deltaTime, which is the fixed step when called from
    /// FixedUpdate, and formats it as hours, minutes and seconds. Example: 3725 s gives 3725/3600 =
    /// 1 hour, 3725%3600 = 125 then 125/60 = 2 minutes, and 3725%60 = 5 seconds, so "1小时2分5秒".
    /// </summary>
    private double RefreshCountDownText(List<EnterSoftButton> buttons, int state, double remaining)
    {
        string text;
        // Decrementing stops once the value is 1 or less. From then on the label is the expired
        // text for a timed tier, and the permanent text for state 0.
        if (remaining > 1)
        {
            remaining -= Time.deltaTime;
            if (state == 0)
            {
                text = "永久";
            }
            else
            {
                text = Mathf.FloorToInt((float)(remaining / 3600)).ToString() + "小时"
                    + Mathf.FloorToInt((float)(remaining % 3600 / 60)).ToString() + "分"
                    + Mathf.FloorToInt((float)(remaining % 60)).ToString() + "秒";
            }
        }
        else
        {
            text = state == 0 ? "永久" : "已到期";
        }

        // Every button of the tier gets the same text; an empty list is simply skipped.
        for (int i = 0; i < buttons.Count; i++)
        {
            buttons[i].countDownText.text = text;
        }
        return remaining;
    }

    private void RefreshEnterMask(List<EnterSoftButton> buttons, int state, double remaining)
    {
        // The mask shows only when remaining is at or below 0 and the tier is not permanent. A
        // value between 0 and 1 shows the expired label but no mask.
        bool expired = remaining <= 0 && state != 0;
        for (int i = 0; i < buttons.Count; i++)
        {
            // Buttons with no mask assigned only get their countdown text.
            if (buttons[i].enterMaskButton != null)
            {
                buttons[i].enterMaskButton.gameObject.SetActive(expired);
            }
        }
    }

    /// <summary>
    /// The tip's first child must hold a Text; it shows the current returnInfo.
    /// </summary>
    public void ShowTip()
    {
        tip.transform.GetChild(0).GetComponent<Text>().text = returnInfo;
        tip.SetActive(true);
    }

    private void DisShowTip()
    {
        tip.SetActive(false);
    }

    /// <summary>
    /// Creates the parent directory by dropping the last five characters of path; for "dir/a.bin"
    /// that is "dir/". Any existing file is deleted, then the first length bytes of the buffer are
    /// written to a new one.
    /// </summary>
    private void CreateFile(string path, byte[] bytes, int length)
    {
        Directory.CreateDirectory(path.Remove(path.Length - 5, 5));
        FileInfo fileInfo = new FileInfo(path);
        if (fileInfo.Exists)
        {
            fileInfo.Delete();
        }
        Stream stream = fileInfo.Create();
        stream.Write(bytes, 0, length);
        stream.Close();
        stream.Dispose();
    }


    #region 专业版预留
    public GetNewVerison GetNewVerison;
    #endregion

    /// <summary>
    /// Counts failures on logout-detect and login requests made through the form overload. Any
    /// success in that overload resets it.
    /// </summary>
    float moreTimes = 0;
    /// <summary>
    /// isEnterPayUI and isOpenExitDelay drive the sixty-second exit window in FixedUpdate.
    /// </summary>
    public bool isEnterPayUI;
    public float exitTime;
    public bool isOpenExitDelay;



    /// <summary>
    /// 发送服务器
    /// </summary>
    /// <param name="adress">地址</param>
    /// <param name="form">表单信息</param>
    /// <returns></returns>
    public IEnumerator Get(string adress, WWWForm form, int numbers)
    {
        // Posts a WWWForm and picks headers from the address. On success the reply text goes to
        // MedalDataChange and then DataChange with numbers passed through.
        UnityWebRequest webRequest = UnityWebRequest.Post(adress, form);


        // Login, password-reset, verify, binding, coupon and product requests are sent without the
        // session token; every other address carries it.
        if (adress != Address.Signin && adress != Address.Forgotpassword && adress != Address.forget && adress != Address.EditorProfessional_verifyUserName
                  && adress != Address.EditorPersonal_verifyUserName && adress != Address.Editor_device && adress != Address.verifyCode && adress != Address.getProductsByName
                  && adress != Address.Editor_devicePro)
        {
            webRequest.SetRequestHeader("Authorization", token);
            print(adress + "token set");
        }
        webRequest.SetRequestHeader("userType", "client_professional");

        //个人验证用户是否重复以 及绑定token也需要使用专用的token
        if (adress == Address.EditorProfessional_verifyUserName || adress == Address.EditorPersonal_verifyUserName || adress == Address.Editor_device || adress == Address.Editor_devicePro
            || adress == Address.verifyCode || adress == Address.getProductsByName || adress == Address.getProductsByNamePro)
        {
            // These addresses are authorised with editor_Token. For the ones excluded above, this
            // is their only Authorization header.
            print("editor_Token set");
            webRequest.SetRequestHeader("Authorization", editor_Token);
        }
        // Only the device-binding endpoints declare a JSON content type on this overload.
        if (adress == Address.Editor_device || adress == Address.Editor_devicePro)
        {
            webRequest.SetRequestHeader("content-type", "application/json;charset=UTF-8");
        }

        yield return webRequest.SendWebRequest();
        if (webRequest.isHttpError || webRequest.isNetworkError)
        {
            print("错误地址：" + adress + "错误信息：" + webRequest.error);

            //判定链接失效
            if (adress == Address.RequireLogout || adress == Address.RequireLogoutPro||adress==Address.EditorPersonal_login
                ||adress==Address.EditorProfessional_login)
            {
                print(adress + "错误信息：" + webRequest.error);
                showTip = true;
                returnInfo = "连接失败，请检查网络设置是否正确连接";
                // Only logout-detect and login failures count here. On the sixth, DelayQuit runs
                // one second later and switches account.
                moreTimes++;
                if (moreTimes >= 6)
                {
                    print("断链接");
                    Invoke("DelayQuit",1);
                }

            }



        }
        else
        {
            //连接成功 次数清零
            moreTimes = 0;
            // MedalDataChange runs first and may set returnInfo and the tip. DataChange can then
            // overwrite returnInfo, as the binding branch does with loginStatus.
            string txt = webRequest.downloadHandler.text.ToString();
            print(adress + "----" + txt);
            MedalDataChange(adress, txt);
            DataChange(adress, txt, numbers);

        }
    }

    /// <summary>
    /// 发送服务器(重载函数只发json格式)
    /// </summary>
    /// <param name="adress">地址</param>
    /// <param name="form">表单信息</param>
    /// <returns></returns>
    public IEnumerator Get(string adress, string form, int numbers)
    {
        // JSON variant: the string is sent as the raw request body.
        UnityWebRequest www = UnityWebRequest.Post(adress, form);
        // Every address except the two editor logins and codePay carries editor_Token.
        if (adress != Address.EditorProfessional_login && adress != Address.EditorPersonal_login&&adress!=Address.codePay
             )
        {
            www.SetRequestHeader("Authorization", editor_Token);
        }
        // Post with a string body URL-encodes it. The handlers are replaced so the server receives
        // the exact UTF-8 JSON bytes and the reply is buffered for reading.
        DownloadHandler down = new DownloadHandlerBuffer();
        www.downloadHandler = down;
        www.SetRequestHeader("userType", "client_professional");
        www.SetRequestHeader("content-type", "application/json;charset=UTF-8");
        byte[] forms = Encoding.UTF8.GetBytes(form);
        www.uploadHandler = new UploadHandlerRaw(forms);
        yield return www.SendWebRequest();
        // Failures here show the connection tip but do not count toward moreTimes.
        if (www.isNetworkError || www.isHttpError)
        {
            print(www.error + adress);
            showTip = true;
            returnInfo = "连接失败，请检查网络设置是否正确连接";
        }
        else
        {
            print(www.downloadHandler.text);
            MedalDataChange(adress, www.downloadHandler.text.ToString());
            DataChange(adress, www.downloadHandler.text.ToString(), numbers);

        }
    }


    /// <summary>
    /// 个赛版数据转换
    /// </summary>
    /// <param name="adress"></param>
    /// <param name="s"></param>
    /// <param name="numbers">是第几次</param>
    public void DataChange(string adress, string s, int numbers)
    {
        // Routes a reply by its request address. Several branches start further requests whose
        // replies return here.
        if (adress == Address.Signin)
        {
            logindata = JsonMapper.ToObject<LoginData>(s);
            // A non-null loginStatus marks a successful login and starts device binding. Otherwise
            // the reply is re-read as a message so an unregistered user can be sent to
            // registration.
            if (logindata.loginStatus != null)
            {
                //激活token到该设备
                print("logindata received");
                EditorDevice editorDevice = new EditorDevice();
                editorDevice.snNumber = uSUSB.SNCode;
                print(editorDevice.snNumber);

                if (version == 0)
                {
                    // This branch needs an exact scene-name match, while the editor login branches
                    // accept any name containing it.
                    if (SceneManager.GetActiveScene().name == "Professional2024")
                    {
                        editorDevice.clientName = "蔚蓝穿越-VR飞行平台(旗舰版)";
                    }
                    else
                    {
                        editorDevice.clientName = "蔚蓝穿越-VR飞行平台(基础版)";
                    }

                    editorDevice.clientVersion = versionName;
                }
                else
                {
                    editorDevice.clientName = "蔚蓝穿越-VR飞行工坊";
                    editorDevice.clientVersion = versionName;

                }

                print("loginuser.userName" +loginuser.userName);
                // The user name comes from the static loginuser, not from the reply, so it must
                // already hold the name entered at login.
                editorDevice.userName = loginuser.userName;
                print(editorDevice);
                {
                    // Login completes only when the binding reply reaches the Editor_device branch
                    // below.
                    if (version == 0)
                    {
                        StartCoroutine(Get(Address.Editor_devicePro, JsonUtility.ToJson(editorDevice), 0));

                    }
                    else
                        StartCoroutine(Get(Address.Editor_device, JsonUtility.ToJson(editorDevice), 0));
                }

                
            }
            else
            {
                Getyzm yzm = JsonMapper.ToObject<Getyzm>(s);
                if (yzm.message == "用户未注册" && version == 1)
                {
                    logManager.Register();
                    print("用户未注册");
                }
            }
        }
        else if (adress == Address.Editor_device || adress == Address.Editor_devicePro)
        {
            // Binding reply: on code 200 the token saved in logindata becomes the session token,
            // the profile is copied into searchMyInfo, and the login panel is told to continue.
            Getyzm yzm = JsonUtility.FromJson<Getyzm>(s);
            if (yzm.code == 200)
            {
                token = logindata.token;
                returnInfo = logindata.loginStatus;
                searchMyInfo.userName = logindata.userName;
                searchMyInfo.userIntegral = logindata.userIntegral;
                searchMyInfo.flightTime = logindata.userFlightTime;
                searchMyInfo.userPhoto = logindata.userAvatar;
                logManager.LogInvoke();
            }
            else
            {
                // On a failed binding, version 0 still completes login the same way. Version 1
                // stays on the login screen, showing the message MedalDataChange already put in
                // the tip.
                if (version == 0)
                {
                    token = logindata.token;
                    returnInfo = logindata.loginStatus;
                    searchMyInfo.userName = logindata.userName;
                    searchMyInfo.userIntegral = logindata.userIntegral;
                    searchMyInfo.flightTime = logindata.userFlightTime;
                    searchMyInfo.userPhoto = logindata.userAvatar;
                    logManager.LogInvoke();
                }

            }

        }


        #region 暂时用不到的接口
        else if (adress == Address.getUserInfo)
        {
            // Stores the server uuid. Outside a race it is written to disk and the start menu
            // loads; in a race the race UI replaces the login panel.
            getUserInfo = JsonMapper.ToObject<GetUserInfo>(s);
            print("uuid:" + getUserInfo.uuId);
            NetCeShi.uuid = getUserInfo.uuId;
            logManager.gameObject.SetActive(false);
            if (isRace==false)
            {
                WriteuuId();
            }
            else
            {
                raceManage.gameObject.SetActive(true);
                logManager.gameObject.SetActive(false);
            }

        }

        else if (adress == Address.EditorPersonal_VersionManage)
        {
            print(s);
            // Records the newest version name and download address.
            GetNewVerison = JsonMapper.ToObject<GetNewVerison>(s);
            print(GetNewVerison.versionName + "---" + GetNewVerison.address);
            if (GetNewVerison != null)
            {
                theNewestDownLoadAddress = GetNewVerison.address;
                theNewestVersionName = GetNewVerison.versionName;
            }
        }
        else if (adress == Address.GetHangarList)
        {
            getHangarList = JsonMapper.ToObject<GetHangarList>(s);
            print(getHangarList.chartletName + "---" + getHangarList.id.ToString() + "---" + getHangarList.planeInfo + "---" + getHangarList.charlet);

        }


        else if (adress == Address.forget)
        {
            // A successful forgot-password reply tells the login panel to continue.
            logManager.ForgotGotitInvoke();
        }

        else if (adress == Address.EditorProfessional_login)
        {
            // The reply token becomes both editor_Token and the session token before any check.
            // isFirst is true when the reply carries a login field.
            EditorLoginData editorLoginData = JsonMapper.ToObject<EditorLoginData>(s);
            if (editorLoginData != null)
            {
                editor_Token = editorLoginData.token;
                token = editor_Token;
                if (editorLoginData.login != null)
                {
                    isFirst = true;
                }
                else
                {
                    isFirst = false;
                }
                print("isFirst:" + isFirst.ToString());

               // The same text is parsed again as LoginData so the shared binding flow can run
               // from it.
               logindata = JsonMapper.ToObject<LoginData>(s);
                if (logindata.loginStatus != null)
                {
                    //激活token到该设备
                    print("logindata received");
                    EditorDevice editorDevice = new EditorDevice();
                    editorDevice.snNumber = uSUSB.SNCode;
                    print(editorDevice.snNumber);

                    if (version == 0)
                    {
                        // Substring match, so any scene name containing "Professional2024" selects
                        // the flagship client name.
                        if (SceneManager.GetActiveScene().name.Contains("Professional2024"))
                        {
                            editorDevice.clientName = "蔚蓝穿越-VR飞行平台(旗舰版)";
                        }
                        else
                        {
                            editorDevice.clientName = "蔚蓝穿越-VR飞行平台(基础版)";
                        }

                        editorDevice.clientVersion = versionName;
                    }
                    else
                    {
                        editorDevice.clientName = "蔚蓝穿越-VR飞行工坊（家庭版）";
                        editorDevice.clientVersion = versionName;

                    }

                    print("loginuser.userName" + loginuser.userName + editorDevice.clientName);   
                    editorDevice.userName = loginuser.userName;
                    print(editorDevice);
                    {
                        if (version == 0)
                        {
                            StartCoroutine(Get(Address.Editor_devicePro, JsonUtility.ToJson(editorDevice), 0));

                        }
                        else
                            StartCoroutine(Get(Address.Editor_device, JsonUtility.ToJson(editorDevice), 0));
                    }


                }
            }


        }
        else if (adress == Address.EditorProfessional_editPassword)
        {
            Getyzm yzm = JsonMapper.ToObject<Getyzm>(s);
            if (yzm.code == 200)
            {

                logManager.GotitInvoke();
            }

        }

        else if (adress == Address.EditorPersonal_login)
        {
            print("log1");
            // The token is adopted before the code check. Binding starts only when code is 200 and
            // loginStatus is present.
            EditorLoginData editorLoginData = JsonMapper.ToObject<EditorLoginData>(s);
            if (editorLoginData != null)
            {
                editor_Token = editorLoginData.token;
                token = editor_Token;
                if (editorLoginData.code == 200)
                {
                    print("log");
                    logindata = JsonMapper.ToObject<LoginData>(s);
                    if (logindata.loginStatus != null)
                    {
                        //激活token到该设备
                        print("logindata received");
                        EditorDevice editorDevice = new EditorDevice();
                        editorDevice.snNumber = uSUSB.SNCode;
                        print(editorDevice.snNumber);
                        if (version == 0)
                        {
                            if (SceneManager.GetActiveScene().name.Contains("Professional2024"))
                            {
                                editorDevice.clientName = "蔚蓝穿越-VR飞行平台(旗舰版)";
                            }
                            else
                            {
                                editorDevice.clientName = "蔚蓝穿越-VR飞行平台(基础版)";
                            }

                            editorDevice.clientVersion = versionName;
                        }
                        else
                        {
                            editorDevice.clientName = "蔚蓝穿越-VR飞行工坊（家庭版）";
                            editorDevice.clientVersion = versionName;

                        }

                        print("loginuser.userName" + loginuser.userName + editorDevice.clientName);
                        editorDevice.userName = loginuser.userName;
                        print(editorDevice);
                        {
                            if (version == 0)
                            {
                                StartCoroutine(Get(Address.Editor_devicePro, JsonUtility.ToJson(editorDevice), 0));
                            }
                            else
                                StartCoroutine(Get(Address.Editor_device, JsonUtility.ToJson(editorDevice), 0));
                        }


                    }
                    else
                    {
                        // With no loginStatus, a first-login message is handled here. Its data
                        // field becomes the token, and version 1 opens registration.
                        Getyzm2 yzm = JsonMapper.ToObject<Getyzm2>(s);
                        if (yzm.msg == "首次登录需完善信息")
                        {
                            editor_Token = yzm.data;
                            token = editor_Token;
                            if (version == 1)
                            {
                                logManager.Register();
                                print("用户未注册");
                            }


                        }
                    }
                }
            }

        }
        else if (adress == Address.EditorPersonal_editPassword)
        {
            Getyzm yzm = JsonMapper.ToObject<Getyzm>(s);
            if (yzm.code == 200)
            {
                logManager.GotitInvoke();
            }

        }

        else if(adress==Address.TimeofRegistration)
        {
        }



        else if (adress == Address.getProductsByName)
        {
            // LitJson reads the code, and JsonUtility reads the rows. The seven product lists are
            // cleared and refilled together, so index i refers to the same product in each.
            GetProductsByName getProductsByName = JsonMapper.ToObject<GetProductsByName>(s);
            if (getProductsByName.code == 200)
            {
                List<GetProductsByNameData> getProductsByNameDatas = JsonUtility.FromJson<GetProductsByName>(s).rows;

                rowPrice.Clear();
                price.Clear();
                cutPrice.Clear();
                productName.Clear();
                expirationDate.Clear();
                expirationModel.Clear();
                productId.Clear();
                for (int i = 0; i < getProductsByNameDatas.Count; i++)
                {
                    // Prices arrive in hundredths and are divided by 100; 1990 becomes 19.9.
                    // cutPrice is always 0 at this point.
                    rowPrice.Add(float.Parse(getProductsByNameDatas[i].originalPrice.ToString()) / 100);
                    price.Add(float.Parse(getProductsByNameDatas[i].currentPrice.ToString()) / 100);
                    cutPrice.Add(0);
                    productName.Add(getProductsByNameDatas[i].productName);
                    productId.Add(getProductsByNameDatas[i].id);
                    expirationDate.Add(getProductsByNameDatas[i].expirationDate);
                    expirationModel.Add(getProductsByNameDatas[i].expirationModel);
                    print("获取产品信息:" + rowPrice[i].ToString() + "  " + price[i].ToString() + "  " +
                        productName[i] + "  " + expirationDate[i] + "   " + expirationModel[i] + "   " + cutPrice[i].ToString());
                }
            }
        }
        //getsriptinglist
        else if (adress == Address.GetSettingslist)
        {
            // Wraps the returned settings in a PracticeList and hands it to raceManage to redraw.
            var x = JsonUtility.FromJson<PracticeListResponse>(s);
            if (x != null && x.data != null)
            {
                var temp = new PracticeList();
                temp.practiceSettings = x.data;
                raceManage.practiceList = temp;
                raceManage.UpdateSettingList();
            }
        }
        else if (adress == Address.AddSettingslist)
        {
            // After adding a setting the list is downloaded again and the settings view is closed.
            raceManage.DownLoadSettingList();
            raceManage.OnClickReturnSetting();

        }
        else if (adress == Address.DeleteSettingslist)
        {
            // After deleting a setting the list is downloaded again.
            raceManage.DownLoadSettingList();

        }

        else if (adress == Address.GetGradelist)
        {
            // Replaces raceManage's grade list and redraws the records.
            var x = JsonUtility.FromJson<GradeListResponse>(s);
            if (x != null && x.data != null )
            {
                raceManage.aircraftGradeList = x.data;
                raceManage.UpdateRecordList();

            }

        }
        else if (adress == Adress.AddGradelist)
        {

            // A successful grade upload returns to the login scene.
            SceneManager.LoadScene("login");


        }
        else if (adress == Address.DeleteGradelist)
        {

            // After deleting a grade the list is downloaded again.
            raceManage.DownLoadGradeList();

        }
        #endregion

    }


    /// <summary>
    /// Turns server replies into the tip text in returnInfo, grouped by address. The message field
    /// wins over msg when both can be read.
    /// </summary>
    public void MedalDataChange(string adress, string t)
    {
        if (adress == Address.updateUsersend || adress == Address.Signin || adress == Address.Forgotpassword || adress == Address.forget || adress == Address.ChangePross || adress == Address.updateUserByOldPwd)
        {
            // The message field is used when present, otherwise msg.
            if (JsonUtility.FromJson<Getyzm>(t).message != null)
                returnInfo = JsonUtility.FromJson<Getyzm>(t).message;
            else
                returnInfo = JsonUtility.FromJson<Getyzm>(t).msg;

            if (returnInfo == "短信发送成功")
            {
                returnInfo = "获取验证码成功";
            }
            if (returnInfo == "true")
            {
                returnInfo = "进入比赛";
            }
            if (returnInfo == "用户未注册" && version == 1)
            {
                returnInfo = "首次登录需要填写完整信息";
            }

            // This reply raises no tip; returnInfo keeps the server text.
            if (returnInfo == "可以报名")
            {
                return;
            }
            print("returnInfo:" + returnInfo);
            // An empty message leaves the tip hidden.
            if (returnInfo != "")
            {
                showTip = true;
            }
        }

        else if (adress == Address.EditorProfessional_verifyUserName || adress == Address.EditorPersonal_verifyUserName)
        {
            // Code 200 means the name is free; any other code marks it as taken in
            // CheckInputField.
            int code = JsonUtility.FromJson<Getyzm>(t).code;
            print(code);
            if (code == 200)
            {

                CheckInputField.isRepeatName = false;
            }
            else
            {
                CheckInputField.isRepeatName = true;
            }
        }
        else if (adress == Address.EditorProfessional_login || adress == Address.EditorPersonal_login || adress == Address.EditorPersonal_editPassword
            || adress == Address.EditorProfessional_editPassword || adress == Address.Editor_device || adress == Address.Editor_devicePro)
        {
            // Editor login, password and binding replies always show their msg, even a null one.
            returnInfo = JsonUtility.FromJson<Getyzm1>(t).msg;
            print("returnInfo:" + returnInfo);
            showTip = true;
        }

        //使用优惠券加时
        else if (adress == Address.byOrderNo)
        {
            // The payment query raises a tip only on success; other codes stay silent.
            int code = JsonUtility.FromJson<Getyzm>(t).code;
            if (code == 200)
            {
                returnInfo = "支付成功";
                showTip = true;
            }
        }
        else if (adress == Address.verifyCode)
        {
            // Coupon activation always raises a tip: a fixed success text on 200, otherwise the
            // server msg.
            int code = JsonUtility.FromJson<PayCode>(t).code;
            print("verifyCode"+code);
            if (code == 200)
            {
             
                returnInfo = "优惠券激活成功";
            }
            else
            {
                returnInfo = JsonUtility.FromJson<PayCode>(t).msg;
            }

            showTip = true;
                print(returnInfo);
        }


        else if (t == "")
        {
            // An empty reply on an unlisted address is ignored.
            return;
        }
        else
        {
            try
            {
                // On any other address an invalid-token message expires the session and switches
                // account after one second. Sign-out replies are exempt, and unparsable text is
                // swallowed by the empty catch.
                if (JsonUtility.FromJson<Getyzm>(t).message == "无效的TOKEN" && adress != Address.Signout && adress != Address.SignoutPro)
                {
                    showTip = true;
                    returnInfo = "权限已过期,请重新登录";

                    Invoke("DelayQuit",1);

                }
            }
            catch
            {
            }
        }

    }
    /// <summary>
    /// Reached through Invoke by its string name, so renaming it silently stops both delayed calls.
    /// It fires the change-account button's click handlers.
    /// </summary>
    public void DelayQuit()
    {
        changeAccountButton.onClick.Invoke();
    }

    /// <summary>
    /// 登出连接
    /// </summary>
    /// <param name="adress"></param>
    public void SignOut(string adress)
    {
        // Starts the sign-out GET coroutine.
        StartCoroutine(GetAdress(adress));


    }


    //请求退出登录
    public void RequireLogout(string adress)
    {
        // Posts the current account name to the given logout-detect address through the form
        // overload, so its failures count toward moreTimes.
        WWWForm form = new WWWForm();
        form.AddField("account", loginuser.userName);
        StartCoroutine(Get(adress, form, 0));
    }

    /// <summary>
    ///  登出连接得回复线程
    /// </summary>
    /// <param name="adress"></param>
    /// <returns></returns>
    public IEnumerator GetAdress(string adress)
    {
        print("token set");
        // GET carrying the session token. Its reply is routed like the POST replies, with numbers
        // fixed at 0.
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
            string txt = webRequest.downloadHandler.text.ToString();
            print(adress + "----" + txt);

            MedalDataChange(adress, txt);
            DataChange(adress, txt, 0);

        }
    }
    public IEnumerator Get(string adressing)
    {
        // Plain GET with no headers; the reply is only logged, never routed.
        UnityWebRequest webRequest = UnityWebRequest.Get(adressing);
        yield return webRequest.SendWebRequest();
        if (webRequest.isHttpError || webRequest.isNetworkError)
        {
            print("错误地址：" + adressing + "错误信息：" + webRequest.error);
            showTip = true;
            returnInfo = "连接失败，请检查网络设置是否正确连接";
        }
        else
        {
            string txt = webRequest.downloadHandler.text.ToString();
            print(adressing + txt);
        }
    }

    public void WriteuuId()
    {
        // Writes token.json holding the session token, ISsaishi and version as clientType, using
        // LitJson.
        Token tokenn = new Token();
        tokenn.token = token;
        tokenn.IsBISAI = ISsaishi;
        tokenn.clientType = version;
        string s = JsonMapper.ToJson(tokenn);
        File.WriteAllText(Application.streamingAssetsPath + "/token.json", s);

        UUID uid = new UUID();
        uid.uuId = uuid;
        uid.isVR = false;
        UUIDObj obj = new UUIDObj();
        obj.uuIdlist.Add(uid);
        print(uid.uuId);
        // uuId.json holds a single UUID object with isVR false, serialized by JsonUtility.
        string ss = JsonUtility.ToJson(uid);
        print(ss);
        File.WriteAllText(Application.streamingAssetsPath + "/uuId.json", ss);

        
        // Both files are written synchronously before the start menu scene loads.
        SceneManager.LoadScene("StartMenu2D");

    }

   

    #region 数据
    /// <summary>
    /// 用户数据
    /// </summary>
    [HideInInspector]
    public static User loginuser = new User();

    public static int quality = 2;
    public static float volume = 0.5f;

    /// <summary>
    /// 产品价格信息
    /// </summary>
    public List<float> price = new List<float>();
    /// <summary>
    /// Parallel product lists refilled together by the product-list branch of DataChange.
    /// </summary>
    public List<float> rowPrice = new List<float>();
    public List<float> cutPrice = new List<float>();
    public List<int> productId = new List<int>();
    public List<string> productName = new List<string>();
    public List<string> expirationDate = new List<string>();
    public List<string> expirationModel = new List<string>();


    /// <summary>  
    /// 个人及基础得比赛用户用
    /// </summary>
    [HideInInspector]
    public Rankingg myrank = new Rankingg();

    public U_UserEnterCompetition mycouldOpenItem = new U_UserEnterCompetition();



    /// <summary>
    /// 用户注册信息
    /// </summary>
    [HideInInspector]
    public User registeruser = new User();
    /// <summary>
    /// 忘记密码
    /// </summary>
    [HideInInspector]
    public User fogotPassworduser = new User();
    /// <summary>
    /// 修改密码
    /// </summary>
    [HideInInspector]
    public User alterPassworduser = new User();
    /// <summary>
    /// 修改个人信息
    /// </summary>
    [HideInInspector]
    public User searchMyInfo = new User();
    /// <summary>
    /// 赛事名称列表（报名界面初始化得比赛列表）
    /// </summary>
    [HideInInspector]
    public List<Competition> raceNameList = new List<Competition>();
    /// <summary>
    /// 报名中的赛事列表（进入具体赛道前得比赛列表）
    /// </summary>
    [HideInInspector]
    public List<Competition> canRaceNameList = new List<Competition>();
    /// <summary>
    /// 比赛报名
    /// </summary>
    [HideInInspector]
    public SignUpRace signUpRaceuser = new SignUpRace();

    [HideInInspector]
    public SignUpRace joinRaceuser = new SignUpRace();

    /// <summary>
    /// 该比赛中得组信息
    /// </summary>
    [HideInInspector]
    public List<Stage> getEnterCompetition = new List<Stage>();

    [HideInInspector]
    public List<EntryGrade> getJoinCompetition = new List<EntryGrade>();

    #endregion

    #region raceManage 基础比赛数据存储

    public List<BasicStarsGet> basicstarsInput = new List<BasicStarsGet>();
    public List<AdvanceStarsGet> advancestarsInput = new List<AdvanceStarsGet>();



   /// <summary>
   /// One entry-button row per licence tier. showCountDown writes the tier's remaining time into
   /// countDownText and toggles enterMaskButton once a timed tier runs out.
   /// </summary>
   [Serializable]
    public class EnterSoftButton
    {
        public Button enterMaskButton;
        public Text countDownText;
    }
    #endregion
}
