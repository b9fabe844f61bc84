/*
 * Acts as the long-lived network and session hub of the client. At start-up it chooses the build
 * mode and server endpoints, then sends login, account, payment, hangar, DLC and upload requests
 * through UnityWebRequest coroutines. The Get coroutines pass each successful reply first to
 * MedalDataChange, which picks the tip text, and then to DataChange, which updates session fields
 * and the scene objects it finds by type. Session values such as version, token, UUID and the user
 * names are kept in StaticHolder behind properties, so they outlive the scenes this object also
 * survives. FixedUpdate drives the timed work: a serial upload queue and a serial download queue,
 * ten-second presence and account-status polls, the verification-code countdown and a two-second
 * tip. The object also applies solver and timestep settings from a text file on Awake and on every
 * scene load, and lists locally installed DLC folders.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using static NetworkManager;

/// <summary>
/// Start makes the newest started component the static Instance and destroys the game object of the
/// one before it, so other code reaches this object through Instance.
/// </summary>
public class NetworkManager : MonoBehaviour
{
    public static NetworkManager Instance { get; private set; }

    #region 本地机库

    //判断是否是个人版
    public static bool isPersonal = false;
    //判断是否是企业版
    public static bool isDepartmentMode = false;

    /// <summary>
    /// Set to true only by the MiracleFactoryDLC case in Start. Start then points the settings,
    /// grade and hangar-list endpoints at the professional server before calling InitAdress.
    /// </summary>
    public static bool isProDLC = false;
    //判断是否是第三方远程管理端
    public static bool isManageMode = false;
    //判断是否是服务器
    public static bool isServer = false;
    //判断是否是测试版
    public static bool isTest = false;
    //判断是否是离线专用安装包
    public static bool isLocal = false;
    //画质设置
    public static int quality = 2;
    //主界面是否是机库界面
    public static bool isLocalHangar = true;
    //联网状态登陆成功的版本
    public int version
    {
        // Backed by StaticHolder, so the value outlives this component. Start sets it to 1 for
        // personal, 2 for department and 3 for server mode, and to 0 for every other project kind.
        // Most reply handlers branch on this number.
        get { return StaticHolder.version; }
        set { StaticHolder.version = value; }
    }
    public static string versionName
    {
        get { return StaticHolder.versionName; }
        set { StaticHolder.versionName = value; }
    }
    /// <summary>
    /// Ticket sent as the Authorization header by the older endpoints in the Get overloads and by
    /// GetAdress. It is set from login replies and, in server mode, by OnUsbLogin.
    /// </summary>
    public static string token // login状态返回记录 登陆状态check
    {
        get { return StaticHolder.token; }
        set { StaticHolder.token = value; }
    }
    /// <summary>
    /// Filled by GetUserInfo from the nested personalUser object. GetHangarByUUID and DeleteHangar
    /// send it as uuId. Outside server mode, UpLoadCustomInfo treats the value "1" as having no
    /// account and queues nothing.
    /// </summary>
    public string UUID
    {
        get { return StaticHolder.UUID; }
        set { StaticHolder.UUID = value; }
    }

    /// <summary>
    /// Ticket for the editor endpoints. It starts as "1" and is replaced whenever a JSON reply
    /// handled by the JSON Get variant carries a non-null token. Most hangar, upload and
    /// custom-info requests send it as Authorization.
    /// </summary>
    public string editor_Token = "1";

    /// <summary>
    /// RequireLogout sends nothing while this is empty. The status poll sends it as the username
    /// field, and the login handlers overwrite it with names taken from the form or from the reply.
    /// </summary>
    public string username
    {
        get { return StaticHolder.userName; }
        set { StaticHolder.userName = value; }
    }
    public string realname
    {
        get { return StaticHolder.realName; }
        set { StaticHolder.realName = value; }
    }
    public static bool isInnerOpenSoft
    {
        get { return StaticHolder.isInnerOpenSoft; }
        set { StaticHolder.isInnerOpenSoft = value; }
    }

    public static bool isContest
    {
        get { return StaticHolder.IsInSimulation; }
        set { StaticHolder.IsInSimulation = value; }
    }


    public PracticeSettings practiceSettings;
    public AircraftGrade aircraftGrade;

    //机库飞机贴图加载计数
    public int totalPlaneTexturesToLoad;
    /// <summary>
    /// Counts finished texture downloads, failed ones included. StartLoadTexture fires
    /// onAllPlaneTexturesLoaded once this count reaches totalPlaneTexturesToLoad.
    /// </summary>
    public int loadedPlaneTexturesCount;
    /// <summary>
    /// One-shot callback: it is invoked and then set to null, so a caller must assign it again
    /// before each hangar load. When a load queues no texture at all, GetHangarByUUID invokes it
    /// straight away.
    /// </summary>
    public System.Action onAllPlaneTexturesLoaded;
    #endregion






    #region 个人版

    /// <summary>
    /// Filled from getUserInfo by SyncWechatBindFromUserInfo. A non-empty value is what marks the
    /// account as bound.
    /// </summary>
    [HideInInspector]
    public string wechatOpenid = "";

    [HideInInspector]
    public string wechatUnionid = "";

    /// <summary>
    /// Holds what the user typed at login. Its userName goes into the device record of the personal
    /// login, and it is sent as userId when a used coupon is invalidated after payment.
    /// </summary>
    [HideInInspector]
    public User loginuser = new User();

    [SerializeField]//新增头像字段
    public User registeruser = new User();

    [HideInInspector]
    public User fogotPassworduser = new User();

    [HideInInspector]
    public User alterPassworduser = new User();

    [HideInInspector]
    public User searchMyInfo = new User();

    //返回的登陆信息和token
    public LoginData logindata;
    //返回的验证码
    public VerificationCode verificationcode;
    /// <summary>
    /// Set and cleared only by SyncWechatBindFromUserInfo, after each getUserInfo reply.
    /// </summary>
    [HideInInspector]
    public bool isWechatBound = false;
    //验证码时间记录
    [HideInInspector]
    public bool showCodeTime;
    /// <summary>
    /// Seconds since a verification code was requested. While showCodeTime is on, FixedUpdate locks
    /// the code buttons and shows 60 minus the whole seconds, then unlocks them once this reaches
    /// 60.
    /// </summary>
    float codeTime;

    //获取验证码按钮
    [SerializeField]
    public GameObject[] allCodeBtn;

    //返回的字符提示 Error rate limit exceeded
    [SerializeField]
    public GameObject tip;
    /// <summary>
    /// Raised by the reply handlers. While a tip object is assigned, FixedUpdate shows returnInfo
    /// for two seconds of fixed time, then hides the tip and lowers this flag again.
    /// </summary>
    [HideInInspector]
    public bool showTip;
    /// <summary>
    /// Time the current tip has been shown. It is reset only when the tip is hidden.
    /// </summary>
    float tipTimer;

    //判断是否登陆成功
    public LogInPanelManage logManager;
    //返回的字符数据
    public string returnInfo;

    #endregion


    #region 云端机库

    /// <summary>
    /// Busy flag of the download queue. It is true from the moment checkDownloadquene runs the head
    /// action until the callback-based StartLoadTexture clears it after a successful download.
    /// </summary>
    bool isDownLoad;
    [SerializeField]
    public class OnlinePlaneData
    {
        /// <summary>
        /// 飞机号
        /// </summary>
        public string number;
        /// <summary>
        /// 飞机名称
        /// </summary>
        public string name;
        /// <summary>
        /// 飞机备注信息
        /// </summary>
        public string remark;
        /// <summary>
        /// 飞机参数字符串,对应PlaneData
        /// </summary>
        public string planeInfo;

        /// <summary>
        /// 飞机贴图和封面URL
        /// </summary>
        public string chartlet;
    }
    /// <summary>
    /// Envelope of the hangar list reply. DataChange accepts it only when code is 200 and rows is
    /// present.
    /// </summary>
    [Serializable]
    [SerializeField]
    public class HangarListResponse
    {
        public int code;
        public string msg;

        public List<HangarRowData> rows;
        public int total;
    }

    /// <summary>
    /// DataChange reads planeAddresses at indexes 0 to 5 as texture one to four, cover image and
    /// data file. It reads planeEncryptMD5 in the same order, but only as far as that list's length
    /// reaches.
    /// </summary>
    [Serializable]
    public class HangarRowData
    {
        public long id;
        public string name;
        public string number;

        public List<string> planeAddresses;

        // 对应后端 planeEncryptMD5
        // 数组保持服务端发送的顺序：[tex0, tex1, tex2, tex3, screenShot, data]
        public List<string> planeEncryptMD5;
    }


    /// <summary>
    /// Set by GetUserInfo. getPlanPath sends it as the account field, so a user-info request has to
    /// finish before a plan path is asked for.
    /// </summary>
    public string userAccount;
    /// <summary>
    /// Serial download queue that checkDownloadquene runs one head at a time. It is created in
    /// Start.
    /// </summary>
    List<Action> _downLoadAction;

    //服务器路径前半段
    public string serverpath;

    /// <summary>
    /// Its SNCode goes into the device records built after login, and Start copies the chosen
    /// version number into it.
    /// </summary>
    public USBdog uSUSB;
    #endregion

    #region 上传修改项目信息

    //修改头像的数据包
    bool isUpLoad;
    /// <summary>
    /// Serial upload queue drained by checkUPloadquene. Only index 0 runs. The upload coroutines
    /// remove that entry and clear isUpLoad when they end, which lets the next fixed step start the
    /// next action.
    /// </summary>
    List<Action> _UploadAction;

    #endregion

    #region 版本到期提示相关
    public GameObject Exitprompt;

    public Text ExitPromptText;

    #endregion




    #region 商务版支付相关

    public bool isPayed = false;
    public bool isUseCutCode = false;
    /// <summary>
    /// Set from the registration-days check, where a value above 1 counts as valid, and for version
    /// 1 from freeStateDate. isTimeValid1 and isTimeValid2 follow the time-limit date and the VIP
    /// date, each counting as valid when above 0.
    /// </summary>
    public bool isTimeValid = false;
    public bool isTimeValid1 = false;
    public bool isTimeValid2 = false;
    /// <summary>
    /// Raised when a payment QR code is shown, and lowered once byOrderNo reports success.
    /// </summary>
    public bool isCheckPayCode = false;
    public float checkPayCodeTime = 3f;
    public float refreshCodeTime = 0f;

    /// <summary>
    /// Order number from the codePay reply, kept for the later byOrderNo query.
    /// </summary>
    public string orderNo = "";

    /// <summary>
    /// Coupon text captured when verifyCode succeeds. After payment it is sent to
    /// updateCouponStatus if isUseCutCode is set.
    /// </summary>
    public string cutCode = "";

    public TimeofRegistration timeofRegistration;

    int timeofRegistrationValue;
    public GetUserInfo getUserInfo;
    #endregion

    /// <summary>
    /// These product lists are parallel: the getProductsByName branch clears them all and refills
    /// them in one loop, so index i in each list describes the same product. Prices are the reply's
    /// integer amounts divided by 100.
    /// </summary>
    public List<float> price = new List<float>();
    public List<float> rowPrice = new List<float>();
    /// <summary>
    /// Holds 0 for each product when the list loads. verifyCode then writes the coupon price at the
    /// selected index, so the product list must be loaded before a coupon is checked.
    /// </summary>
    public List<float> cutPrice = new List<float>();
    public List<int> productId = new List<int>();
    public List<string> productName = new List<string>();
    public List<string> expirationDate = new List<string>();
    public List<string> expirationModel = new List<string>();
    public string phone;
    public bool isFirst;
    public int freeState;
    public int timelimitState;
    public int VIPState;
    /// <summary>
    /// Module dates copied from getUserInfo. For version 1, a date above 0 counts as valid.
    /// </summary>
    public double freeStateDate;
    public double timelimitStateDate;
    public double VIPStateDate;

    /// <summary>
    /// Cached by GetDLCButtonBuilder so the scene is searched only when no live builder is held.
    /// </summary>
    [HideInInspector] public DLCButtonBuilder dLCButtonBuilder;
    /// <summary>
    /// Replaced with a new list on each successful GetDlcUser reply, and left empty when that reply
    /// has no rows.
    /// </summary>
    [HideInInspector] public List<DLCItem> _DLCItemList = new List<DLCItem>();
    //TXT 存放路径
    string projectSettingPath = Application.streamingAssetsPath + "/ProjectSetting.txt";
    /// <summary>
    /// Builds each endpoint by appending a path to the current IpAddress, Editor_IpAddress or
    /// Editor_IpAddressPro. The base addresses must therefore be chosen before this runs, and any
    /// endpoint meant to differ must be overwritten after it. Start keeps that order for
    /// department, DLC, manage and personal modes.
    /// </summary>
    public void InitAdress()
    {
        Adress.Signin = Adress.IpAddress + "user/login";
        Adress.Signout = Adress.IpAddress + "user/logout";
        Adress.RequireLogout = Adress.Editor_IpAddress + "/userOnline/detect";
        Adress.Getverificationcode = Adress.IpAddress + "user/register/send";
        Adress.updateUsersend = Adress.IpAddress + "user/updateUser/send";
        Adress.ChangePross = Adress.IpAddress + "user/updateUser";
        Adress.ChangeUserName = Adress.IpAddress + "user/updateUserName";
        Adress.Forgotpassword = Adress.IpAddress + "user/forget/send";
        Adress.forget = Adress.IpAddress + "user/forget";
        //根据token获得用户信息
        Adress.getUserInfo = Adress.IpAddress + "user/getUserInfo";
        //修改密码
        Adress.updateUserByOldPwd = Adress.IpAddress + "user/updateUserByOldPwd";
        //获取团方用户是否到期
        Adress.TimeofRegistration = Adress.IpAddress + "user/front/TimeofRegistration";



        //实训专业版
        Adress.EditorProfessional_login = Adress.Editor_IpAddressPro + "/professional/login";
        Adress.EditorProfessional_editPassword = Adress.Editor_IpAddressPro + "/professional/editPassword";
        Adress.EditorProfessional_sendCode = Adress.Editor_IpAddressPro + "/professional/send/code";
        Adress.EEditorProfessional_getInfo = Adress.Editor_IpAddressPro + "/professional/getInfo";
        Adress.EEditorProfessional_getHangarByUUID = Adress.Editor_IpAddressPro + "/professional/service/getHangarByUUID";
        Adress.EEditorProfessional_upload_planeInfo = Adress.Editor_IpAddressPro + "/professional/service/upload/planeInfo";
        Adress.EEditorProfessional_delete_planeInfo = Adress.Editor_IpAddressPro + "/professional/service/delhangar";
        Adress.EEditorProfessional_upload_chartlet = Adress.Editor_IpAddressPro + "/professional/service/upload/chartlet";
        Adress.EditorProfessional_verifyUserName = Adress.Editor_IpAddressPro + "/professional/verify/userName";
        Adress.EditorProfessional_customInfo = Adress.Editor_IpAddressPro + "/customInfo/getOrUpdateCustomInfo";


        print("InitAdress");


        Adress.EditorPersonal_customInfo = Adress.Editor_IpAddress + "/customInfo/getOrUpdateCustomInfo";
        Adress.EditorPersonal_login = Adress.Editor_IpAddress + "/personal/login";
        Adress.EditorPersonal_editPassword = Adress.Editor_IpAddress + "/personal/editPassword";
        Adress.EditorPersonal_sendCode = Adress.Editor_IpAddress + "/personal/send/code";
        Adress.EditorPersonal_getInfo = Adress.Editor_IpAddress + "/personal/getInfo";
        Adress.EditorPersonal_verifyUserName = Adress.Editor_IpAddress + "/personal/verify/userName";
        Adress.EditorPersonal_getHangarByUUID = Adress.Editor_IpAddress + "/personal/service/getHangarByUUID";
        Adress.EditorPersonal_delete_planeInfo = Adress.Editor_IpAddress + "/professional/service/delhangar";
        Adress.EditorPersonal_upload_planeInfo = Adress.Editor_IpAddress + "/personal/service/upload/planeInfo";
        Adress.EditorPersonal_upload_chartlet = Adress.Editor_IpAddress + "/personal/service/upload/chartlet";
        // Start rebases these two endpoints onto Editor_IpAddressPro when projectEnum is None, and
        // sets them directly in server mode.
        Adress.upload_planPath = Adress.Editor_IpAddress + "/system/file/planPath";
        Adress.getPlanPathByAccount = Adress.Editor_IpAddress + "/system/file/getPlanPathByAccount";
        Adress.Editor_device = Adress.Editor_IpAddress + "/system/device/editByClientVersionAndClientName";
        Adress.Editor_devicePro = Adress.Editor_IpAddressPro + "/system/device/editByClientVersionAndClientName";






        //支付相关信息
        //把X秒前创建的优惠券修改为1（失效）
        Adress.updateCouponStatus = Adress.IpAddress + "wx-pay/updateCouponStatus";
        //生成支付二维码并保存订单 orderNo 商品id productId
        Adress.codePay = Adress.IpAddress + "wx-pay/native";
        //查询支付是否成功  orderNo
        Adress.byOrderNo = Adress.IpAddress + "wx-pay/byOrderNo";
        //验证优惠券  优惠券couponNo
        Adress.verifyCode = Adress.Editor_IpAddress + "/system/coupon/verifyCode";
        //获取服务列表
        Adress.getProductsByName = Adress.Editor_IpAddress + "/system/products/listClient";

        // The form-based Get leaves this endpoint without the old token. MedalDataChange and
        // DataChange both handle its reply.
        Adress.GetUserName = Adress.Editor_IpAddress + "/system/device/getUserName";

    }
    /// <summary>
    /// 连通网络
    /// </summary>
    /// <param name="adress"></param>
    /// <param name="form"></param>
    /// <returns></returns>
    public IEnumerator Get(string adress, string form)
    {

        // The text is sent as raw UTF-8 bytes: UnityWebRequest.Post builds the request, and its
        // upload handler is then replaced with these bytes.
        byte[] data = System.Text.Encoding.UTF8.GetBytes(form);
        using (UnityWebRequest webRequest = UnityWebRequest.Post(adress, form))
        {

            // Login, password recovery and the three editor-token endpoints skip the old token.
            // verifyUserName, verifyCode and upLoadScore get the editor token and a userType
            // header below instead, so each request gets at most one Authorization value.
            if (adress != Adress.Signin && adress != Adress.Forgotpassword && adress != Adress.forget && adress != Adress.EditorProfessional_verifyUserName && adress != Adress.verifyCode && adress != Adress.upLoadScore)
            {

                webRequest.SetRequestHeader("Authorization", token);//原票据
            }

            if (adress == Adress.EditorProfessional_verifyUserName || adress == Adress.verifyCode || adress == Adress.upLoadScore)
            {
                webRequest.SetRequestHeader("Authorization", editor_Token);//编辑器token
                webRequest.SetRequestHeader("userType", "client_professional");
            }
            webRequest.uploadHandler = (UploadHandler)new UploadHandlerRaw(data);
            yield return webRequest.SendWebRequest();//等待返回数据
            // On an HTTP or network error only the generic connection tip is shown, and neither
            // reply handler runs.
            if (webRequest.isHttpError || webRequest.isNetworkError)//返回数据有误
            {
                Debug.Log("错误地址：" + adress + "错误信息：" + webRequest.error);
                showTip = true;
                returnInfo = "连接失败，请检查网络设置是否正确连接";
            }
            else
            {
                string text = webRequest.downloadHandler.text.ToString();//返回数据
                Debug.Log(adress + "----" + text);
                // MedalDataChange runs first so that DataChange, which sets returnInfo in some
                // branches, has the last word on the tip text.
                MedalDataChange(adress, text);
                DataChange(adress, text, 0);
            }
        }
    }
    /// <summary>
    /// Form-encoded variant used by most account, list and payment calls. It always adds the
    /// userType header and chooses the Authorization value by endpoint.
    /// </summary>
    public IEnumerator Get(string adress, WWWForm form, int numbers)
    {

        using (UnityWebRequest webRequest = UnityWebRequest.Post(adress, form))
        {

            // getProductsByName and GetUserName are also left out of the old token here, unlike in
            // the raw-body variant above.
            if (adress != Adress.Signin && adress != Adress.Forgotpassword && adress != Adress.forget &&
                adress != Adress.EditorProfessional_verifyUserName && adress != Adress.verifyCode
                && adress != Adress.getProductsByName && adress != Adress.GetUserName)
            {
                print(adress);
                webRequest.SetRequestHeader("Authorization", token);//原票据
            }
            // These endpoints get the editor token. EditorPersonal_verifyUserName is not in the
            // exclusion list above, so the old token is also set for it first.
            if (adress == Adress.EditorProfessional_verifyUserName || adress == Adress.EditorPersonal_verifyUserName ||
                adress == Adress.verifyCode || adress == Adress.getProductsByName)
            {
                webRequest.SetRequestHeader("Authorization", editor_Token);//编辑器token
            }
            webRequest.SetRequestHeader("userType", "client_professional");
            yield return webRequest.SendWebRequest();//等待返回数据
            if (webRequest.isHttpError || webRequest.isNetworkError)//返回数据有误
            {
                Debug.Log("错误地址：" + adress + "错误信息：" + webRequest.error);
                showTip = true;
                returnInfo = "连接失败，请检查网络设置是否正确连接";
            }
            else
            {
                string text = webRequest.downloadHandler.text.ToString();//返回数据
                Debug.Log(adress + "----" + text);
                MedalDataChange(adress, text);

                DataChange(adress, text, numbers);
            }
        }
    }
    /// <summary>
    /// Convenience overloads: no number means 0, and a MeetingEnum is passed as its integer value.
    /// </summary>
    public IEnumerator Get(string adress, WWWForm form) { return Get(adress, form, 0); }
    public IEnumerator Get(string adress, WWWForm form, MeetingEnum meeting) { return Get(adress, form, (int)meeting); }
    /// <summary>
    /// Called with a string body, this reaches the JSON variant below, not the two-argument
    /// raw-body variant.
    /// </summary>
    public IEnumerator Get(string adress, string form, MeetingEnum meeting) { return Get(adress, form, (int)meeting); }
    //上传飞机数据的协程请求
    public IEnumerator Get(string adress, string form, int numbers)
    {

        // JSON variant. The body is sent with a JSON content type and the editor token, except to
        // the two editor login endpoints, which are called before any editor token exists.
        byte[] data = System.Text.Encoding.UTF8.GetBytes(form);
        using (UnityWebRequest www = new UnityWebRequest(adress, "POST"))
        {
            www.uploadHandler = (UploadHandler)new UploadHandlerRaw(data);
            // A DownloadHandlerBuffer has to be attached because a request built with the
            // constructor has none, and the reply text is read below.
            www.downloadHandler = new DownloadHandlerBuffer();
            if (adress != Adress.EditorProfessional_login && adress != Adress.EditorPersonal_login)
            {
                www.SetRequestHeader("Authorization", editor_Token);//编辑器token
            }
            print("adress:" + adress);
            www.SetRequestHeader("userType", "client_professional");
            www.SetRequestHeader("content-type", "application/json;charset=UTF-8");
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                showTip = true;
                returnInfo = "连接失败，请检查网络设置是否正确连接";
                Debug.LogError(www.error);
            }
            else
            {
                string getstring = www.downloadHandler.text;
                print(getstring);
                // Any reply with a non-null token replaces editor_Token here, not only login
                // replies. The reply is parsed again with JsonUtility each time a value is needed.
                if (JsonUtility.FromJson<EditorLoginData>(getstring).token != null)
                {
                    editor_Token = JsonUtility.FromJson<EditorLoginData>(getstring).token;
                    // Version 0 finishes the login in this block. Versions other than 0 and 2 load
                    // the main page instead, and version 2 does neither here.
                    if (version == 0)
                    {
                        EditorLoginData eeditorlodedata = JsonUtility.FromJson<EditorLoginData>(getstring);

                        // isFirst records whether the reply carries a login field.
                        if (eeditorlodedata.login != null)
                        {
                            isFirst = true;
                        }
                        else
                        {
                            isFirst = false;
                        }

                        if (eeditorlodedata.code == 200)
                        {
                            logindata = JsonConvert.DeserializeObject<LoginData>(getstring); //不是个人版独立开源版传入sn a+ 等
                            // A null loginStatus means the reply holds no user data. The fallback
                            // reads message instead, and opens registration only for the
                            // unregistered-user text.
                            if (logindata.loginStatus != null) //判断code避免 获取到null
                            {
                                EditorDevice ed = new EditorDevice();
                                // ThirdParty projects send the device record without an SN number.
                                if (StaticHolder.projectEnum != ProjectEnum.ThirdParty)
                                {
                                    ed.snNumber = uSUSB.SNCode;
                                    print(ed.snNumber);
                                }
                                ed.clientName = "蔚蓝穿越-飞机智造";
                                ed.clientVersion = versionName;
                                // The old token is taken from the login reply before the device
                                // record is sent, so later calls that use the old token carry it.
                                token = logindata.token;
                                ed.userName = username;
                                print("editorDevice.userName:" + ed.userName + "---" + version);
                                if (version == 0)
                                {
                                    StartCoroutine(Get(Adress.Editor_devicePro, JsonUtility.ToJson(ed), 0));
                                }
                                else if (version == 2)
                                {
                                    StartCoroutine(Get(Adress.Editor_device, JsonUtility.ToJson(ed), 0));
                                }
                            }
                            else
                            {
                                Getyzm getOut = JsonConvert.DeserializeObject<Getyzm>(getstring);
                                if (getOut.message == "用户未注册")
                                {
                                    //跳转注册页面(编辑器）
                                    logManager.Register();
                                    Debug.Log("用户未注册");
                                }
                            }
                        }
                    }
                    else if (version != 2)
                    {

                        SceneManager.LoadScene(SceneEnum.MainPage);
                    }
                }
                // The same reply still goes through both shared handlers, so the login endpoints
                // also reach their DataChange branches.
                MedalDataChange(adress, www.downloadHandler.text.ToString());
                DataChange(adress, www.downloadHandler.text.ToString(), numbers);
            }
        }
    }
    /// <summary>
    /// 处理返回数据
    /// </summary>
    /// <param name="adress"></param>
    /// <param name="text"></param>
    /// <param name="numbers"></param>
    public void DataChange(string adress, string s, int numbers)
    {


        // Older login: on success the device record is posted to the professional device endpoint
        // for version 0 and to the general one otherwise. The Editor_device branches below then
        // finish the login.
        if (adress == Adress.Signin)
        {
            logindata = JsonConvert.DeserializeObject<LoginData>(s); //不是个人版独立开源版传入sn a+ 等
            if (logindata.loginStatus != null) //判断code避免 获取到null
            {
                EditorDevice ed = new EditorDevice();
                ed.snNumber = uSUSB.SNCode;
                print(ed.snNumber);
                ed.clientName = "蔚蓝穿越-飞机智造";
                ed.clientVersion = versionName;
                token = logindata.token;
                ed.userName = username;
                print(ed);
                if (version == 0)
                {

                    StartCoroutine(Get(Adress.Editor_devicePro, JsonUtility.ToJson(ed), 0));
                }
                else
                {
                    {
                        StartCoroutine(Get(Adress.Editor_device, JsonUtility.ToJson(ed), 0));
                    }
                }
            }
            else
            {
                Getyzm getOut = JsonConvert.DeserializeObject<Getyzm>(s);
                if (getOut.message == "用户未注册")
                {
                    logManager.Register();
                    //跳转注册页面(编辑器）
                    Debug.Log("用户未注册");
                }
            }

        }
        else if (adress == Adress.getPlanPathByAccount)
        {
            PlanUrl json = JsonUtility.FromJson<PlanUrl>(s);
            if (json.code == 200)
            {
                // For versions 0 and 1 either script may be absent, so each is checked. Other
                // versions expect an InitPlaneOld to be in the scene.
                if (version == 1 || version == 0)
                {
                    MyHangerScript sss = FindObjectOfType<MyHangerScript>();
                    if (sss != null)
                    {
                        sss.zxingObj.GetComponent<BarcodeCam>().LastResult = json.data.planUrl;
                        sss.zxingObj.GetComponent<BarcodeCam>().Create2DTexture();
                        sss.airInfoSureObj.gameObject.SetActive(false);
                        sss.zxingObj.gameObject.SetActive(true);
                        sss.zxingObj.GetComponent<BarcodeCam>().enabled = true;
                    }
                    InitPlaneOld initPlaneOld = FindObjectOfType<InitPlaneOld>();
                    if (initPlaneOld != null)
                    {
                        initPlaneOld.airInfoSureObj.gameObject.SetActive(false);
                        initPlaneOld.zxingObj.GetComponent<BarcodeCam>().LastResult = json.data.planUrl;
                        initPlaneOld.zxingObj.GetComponent<BarcodeCam>().Create2DTexture();
                        initPlaneOld.zxingObj.gameObject.SetActive(true);
                        initPlaneOld.zxingObj.GetComponent<BarcodeCam>().enabled = true;

                    }
                }
                else
                {
                    InitPlaneOld intull = FindObjectOfType<InitPlaneOld>();
                    intull.airInfoSureObj.gameObject.SetActive(false);
                    intull.zxingObj.GetComponent<BarcodeCam>().LastResult = json.data.planUrl;
                    intull.zxingObj.GetComponent<BarcodeCam>().Create2DTexture();
                    intull.zxingObj.gameObject.SetActive(true);
                    intull.zxingObj.GetComponent<BarcodeCam>().enabled = true;
                }
            }

        }
        else if (adress == Adress.forget)
        {
            logManager.ForgotGotitInvoke();
        }

        else if (adress == Adress.Editor_device)
        {
            print("device" + adress);
            if (JsonUtility.FromJson<Getyzm>(s).code == 200)
            {
                print("Getyzmstring.code == 200");
                returnInfo = logindata.loginStatus;
                searchMyInfo.userName = logindata.userName;//添加头像
                searchMyInfo.userIntegral = logindata.userIntegral;
                searchMyInfo.flightTime = logindata.userFlightTime;
                searchMyInfo.userPhoto = logindata.userAvatar;
                // username takes the name typed in the login form, while realname takes the name
                // from the login reply.
                username = loginuser.userName;
                realname = logindata.userName;
                logManager.LogInvoke();
            }
            else
            {
                if (StaticHolder.projectEnum == ProjectEnum.ThirdParty)
                {
                    returnInfo = logindata.loginStatus;
                    searchMyInfo.userName = logindata.userName;//添加头像
                    searchMyInfo.userIntegral = logindata.userIntegral;
                    searchMyInfo.flightTime = logindata.userFlightTime;
                    searchMyInfo.userPhoto = logindata.userAvatar;
                    username = logindata.userName;
                    logManager.LogInvoke();
                }

            }
        }
        else if (adress == Adress.Editor_devicePro)
        {
            print("devicePro");
            if (JsonUtility.FromJson<Getyzm>(s).code == 200)
            {
                returnInfo = logindata.loginStatus;
                searchMyInfo.userName = logindata.userName;//添加头像
                searchMyInfo.userIntegral = logindata.userIntegral;
                searchMyInfo.flightTime = logindata.userFlightTime;
                searchMyInfo.userPhoto = logindata.userAvatar;
                username = logindata.userName;
                logManager.LogInvoke();
            }
            else
            {
                returnInfo = logindata.loginStatus;
                searchMyInfo.userName = logindata.userName;//添加头像
                searchMyInfo.userIntegral = logindata.userIntegral;
                searchMyInfo.flightTime = logindata.userFlightTime;
                searchMyInfo.userPhoto = logindata.userAvatar;
                username = logindata.userName;
                logManager.LogInvoke();
            }
        }
        else if (adress == Adress.EditorProfessional_editPassword) //找回密码
        {
            if (JsonConvert.DeserializeObject<Getyzm>(s).code == 200)
            {
                //显示设置新密码界面
                logManager.GotitInvoke();
            }
        }
        //判断账号重复
        else if (adress == Adress.EditorProfessional_verifyUserName)
        {
            int code = JsonUtility.FromJson<Getyzm>(s).code;
            Debug.Log(code);
            if (code == 200)
            {
                CheckInputField.isRepeatName = false;
            }
            else
            {
                CheckInputField.isRepeatName = true;
            }

        }
        else if (adress == Adress.codePay)
        {
            TitleManage titleMan = FindObjectOfType<TitleManage>();
            if (titleMan == null)
            {
                return;
            }
            PayReturn payReturn = JsonUtility.FromJson<PayReturn>(s);
            if (payReturn.code == 200 && payReturn.data.codeUrl != null)
            {
                print("payReturn.codeUrl" + payReturn.data.codeUrl);
                titleMan.barcodeCam.LastResult = payReturn.data.codeUrl;
                titleMan.barcodeCam.Create2DTexture();
                isCheckPayCode = true;
                orderNo = payReturn.data.orderNo;
            }
        }
        else if (adress == Adress.byOrderNo)
        {
            TitleManage titleMan = FindObjectOfType<TitleManage>();
            if (titleMan == null)
            {
                return;
            }
            if (JsonUtility.FromJson<Getyzm>(s).code == 200)
            {
                print("完成支付");
                isPayed = true;


                if (isUseCutCode)
                {
                    UpdateCouponStatus updateCouponStatus = new UpdateCouponStatus();
                    updateCouponStatus.couponNo = cutCode;
                    updateCouponStatus.userId = loginuser.userName;
                    // The body is a JSON string, so this goes through the JSON Get variant.
                    StartCoroutine(Get(Adress.updateCouponStatus, JsonUtility.ToJson(updateCouponStatus), 0));
                }

                titleMan.returnInfo = "支付成功";
                titleMan.showTip = true;
                isCheckPayCode = false;
                titleMan.ChangePayState(true);
                titleMan.ExitCodePay();
            }
        }
        else if (adress == Adress.verifyCode)
        {
            TitleManage titleMan = FindObjectOfType<TitleManage>();
            if (titleMan == null)
            {
                return;
            }
            Getyzm getyzm = JsonUtility.FromJson<Getyzm>(s);
            if (getyzm.code == 200)
            {
                print("校验成功");
                PayCode payCode = JsonUtility.FromJson<PayCode>(s);
                PayCodeData payCodeData = payCode.data;
                // The coupon price arrives as an integer and is divided by 100, so 990 becomes
                // 9.9. The index relies on cutPrice already holding an entry for the selected
                // product.
                cutPrice[titleMan.priceTypeIndex] = float.Parse((payCodeData.price).ToString()) / 100;
                titleMan.FinshVerifyCutCode();
                cutCode = titleMan.cutCodeInput.text;
                titleMan.returnInfo = "优惠券激活成功";
            }
            else
            {
                titleMan.returnInfo = getyzm.msg;

            }
            titleMan.showTip = true;
        }
        else if (adress == Adress.EditorProfessional_login)
        {
            Debug.Log("log1");
            EditorLoginData eeditorlodedata = JsonUtility.FromJson<EditorLoginData>(s);
            if (eeditorlodedata != null)
            {
                editor_Token = eeditorlodedata.token;
                if (eeditorlodedata.code == 200)
                {
                    WWWForm form = new WWWForm();
                    StartCoroutine(Get(Adress.getUserInfo, form, 0));
                }
            }
        }
        else if (adress == Adress.EditorPersonal_login)
        {
            EditorLoginData eeditorlodedata = LitJson.JsonMapper.ToObject<EditorLoginData>(s);
            if (eeditorlodedata != null)
            {
                editor_Token = eeditorlodedata.token;
                token = editor_Token;
                if (eeditorlodedata.code == 200)
                {
                    print("log");
                    //返回个人版登录信息，有loginStatus

                    logindata = LitJson.JsonMapper.ToObject<LoginData>(s);

                    //如果有个人信息
                    if (logindata.loginStatus != null)
                    {
                        print("logindata:" + s);
                        EditorDevice ed = new EditorDevice();
                        ed.snNumber = uSUSB.SNCode;
                        print(ed.snNumber);
                        ed.clientName = "蔚蓝穿越-VR飞行工坊（家庭版）";
                        ed.clientVersion = versionName;
                        print("loginuser.userName" + loginuser.userName + ed.clientName);
                        ed.userName = loginuser.userName;

                        print(ed);
                        StartCoroutine(Get(Adress.Editor_device, JsonUtility.ToJson(ed), 0));
                    }
                    //如果没有个人信息，跳转到注册页
                    else
                    {
                        Getyzm2 getOut = LitJson.JsonMapper.ToObject<Getyzm2>(s);
                        // For a first login, the reply's data field becomes both tokens, and only
                        // version 2 opens the registration page.
                        if (getOut.msg == "首次登录需完善信息")
                        {
                            editor_Token = getOut.data;
                            token = editor_Token;
                            if (version == 2) //是独立开源版，跳转注册页面(编辑器）
                            {
                                logManager.Register();
                                print("用户未注册");
                            }

                        }
                    }

                }
            }
        }
        else if (adress == Adress.EditorPersonal_editPassword) //找回密码
        {
            if (LitJson.JsonMapper.ToObject<Getyzm>(s).code == 200)
            {
                //显示设置新密码界面
                logManager.GotitInvoke();
            }
        }
        else if (adress == Adress.getProductsByName)
        {
            GetProductsByName getProductsByName = JsonUtility.FromJson<GetProductsByName>(s);
            if (getProductsByName.code == 200)
            {
                List<GetProductsByNameData> getProductsByNameData = JsonUtility.FromJson<GetProductsByName>(s).rows;
                rowPrice.Clear();
                price.Clear();
                productName.Clear();
                expirationDate.Clear();
                expirationModel.Clear();
                productId.Clear();
                cutPrice.Clear();
                for (int i = 0; i < getProductsByNameData.Count; i++)
                {
                    rowPrice.Add(float.Parse((getProductsByNameData[i].originalPrice).ToString()) / 100);
                    price.Add(float.Parse((getProductsByNameData[i].currentPrice).ToString()) / 100);
                    cutPrice.Add(0);
                    productName.Add(getProductsByNameData[i].productName);
                    productId.Add(getProductsByNameData[i].id);
                    expirationDate.Add(getProductsByNameData[i].expirationDate);
                    expirationModel.Add(getProductsByNameData[i].expirationModel);
                    print("获取产品信息:" + rowPrice[i] + "  " + price[i] + "  " + productName[i] + "  " + expirationDate[i] + "   " + expirationModel[i] + "   " + cutPrice[i]);
                }
            }
        }
        else if (adress == Adress.TimeofRegistration)
        {
            timeofRegistration = JsonUtility.FromJson<TimeofRegistration>(s);

            if (timeofRegistration.code == 200)
            {
                timeofRegistrationValue = timeofRegistration.data;
                print("timeofRegistrationValue" + timeofRegistrationValue);
                if (timeofRegistrationValue > 1)
                {
                    //在使用期限内
                    isTimeValid = true;
                }
                else
                {
                    isTimeValid = false;
                }
            }


        }

        else if (adress == Adress.getUserInfo)
        {
            if (version == 2)
            {
                getUserInfo = JsonUtility.FromJson<GetUserInfo>(s);
                MainPageScript sss = FindObjectOfType<MainPageScript>();
                if (sss != null)
                {
                    sss.MyHangerButton.interactable = true;
                    sss.EditorPlaneButton.interactable = true;
                }

            }
            else
            {


                getUserInfo = JsonUtility.FromJson<GetUserInfo>(s);
                Debug.Log("uuid:" + getUserInfo.uuId);
                freeState = getUserInfo.freeModule;
                timelimitState = getUserInfo.timeLimitModule;
                VIPState = getUserInfo.vipModule;

                freeStateDate = getUserInfo.oneModuleDate;
                timelimitStateDate = getUserInfo.twoModuleDate;
                VIPStateDate = getUserInfo.threeModuleDate;



                if (version == 1)
                {
                    if (VIPStateDate > 0) { isTimeValid2 = true; } else { isTimeValid2 = false; }
                    if (timelimitStateDate > 0) { isTimeValid1 = true; } else { isTimeValid1 = false; }
                    if (freeStateDate > 0) { isTimeValid = true; } else { isTimeValid = false; }
                    // For version 1 a TitleManage is expected to be in the scene.
                    TitleManage titleManage = FindObjectOfType<TitleManage>();
                    titleManage.ChangePayState(timelimitStateDate > 0);
                    titleManage.ChangePayUIState();

                    MainPageScript sss = FindObjectOfType<MainPageScript>();
                    if (sss != null)
                    {
                        sss.MyHangerButton.interactable = true;
                        sss.EditorPlaneButton.interactable = true;
                    }
                }
            }
            SyncWechatBindFromUserInfo();
        }
        else if (adress == Adress.GetSettingslist)
        {
            PracticeListResponse playData = JsonUtility.FromJson<PracticeListResponse>(s);
            if (playData != null && playData.data != null)
            {
                // 获取 RaceManage 单例
                RaceManage raceManage = FindObjectOfType<RaceManage>();
                // 替换原有的 practiceSettings 列表
                PracticeList a = new PracticeList();
                a.practiceSettings = playData.data;
                raceManage.practiceList = a;
                // 刷新 UI
                raceManage.UpdateSettingList();
            }
        }
        else if (adress == Adress.AddSettingslist)
        {
            RaceManage raceManage = FindObjectOfType<RaceManage>();
            raceManage.DownLoadSettingList();
            raceManage.OnClickReturnSetting();
        }
        else if (adress == Adress.DeleteSettingslist)
        {
            RaceManage raceManage = FindObjectOfType<RaceManage>();
            raceManage.DownLoadSettingList();
        }
        else if (adress == Adress.GetGradelist)
        {
            GradeListResponse playData = JsonUtility.FromJson<GradeListResponse>(s);
            if (playData != null && playData.data != null)
            {
                // 获取 RaceManage 单例
                RaceManage raceManage = FindObjectOfType<RaceManage>();
                // 替换原有的成绩列表
                raceManage.aircraftGradeList = playData.data; ;
                // 刷新 UI
                raceManage.UpdateRecordList();
            }
        }
        else if (adress == Adress.DeleteGradelist)
        {
            RaceManage raceManage = FindObjectOfType<RaceManage>();
            raceManage.DownLoadGradeList();
        }
        else if (adress == Adress.updateUserByOldPwd)
        {
            Getyzm2 getyzm2 = JsonUtility.FromJson<Getyzm2>(s);
            returnInfo = getyzm2.msg;
            TitleManage titleManage = FindObjectOfType<TitleManage>();
            titleManage.AlterPasswordNextInvoke();
        }
        else if (adress == Adress.GetLocalHangarlist)
        {


            Debug.Log("Get:" + Adress.GetLocalHangarlist);
            Debug.Log("s:" + s);

            var push = JsonConvert.DeserializeObject<HangarListResponse>(s);
            if (push == null || push.rows == null || push.code != 200)
            {
                Debug.LogError("获取机库列表失败: " + s);
                return;
            }

            // 清空旧的在线数据
            StaticHolder.onlinePlaneDataMD5s.Clear();

            // 遍历服务端返回的每一架飞机
            foreach (var row in push.rows)
            {
                // 创建本地 PlaneDataMD5 对象
                LocalPlaneDataMD5 localPlaneData = new LocalPlaneDataMD5();

                // 基本信息
                localPlaneData.id = row.id;
                localPlaneData.name = row.name;
                // A number that is not an integer, such as "A12", is stored as 0.
                localPlaneData.number = int.TryParse(row.number, out int num) ? num : 0;

                // 将数组形式的 MD5 映射到具体字段
                if (row.planeEncryptMD5 != null)
                {
                    // Each slot is filled only when the list is long enough. With four entries,
                    // the four texture hashes are set and the screenshot and data hashes keep
                    // their defaults.
                    if (row.planeEncryptMD5.Count > 0) localPlaneData.planeTexture01MD5 = row.planeEncryptMD5[0];
                    if (row.planeEncryptMD5.Count > 1) localPlaneData.planeTexture02MD5 = row.planeEncryptMD5[1];
                    if (row.planeEncryptMD5.Count > 2) localPlaneData.planeTexture03MD5 = row.planeEncryptMD5[2];
                    if (row.planeEncryptMD5.Count > 3) localPlaneData.planeTexture04MD5 = row.planeEncryptMD5[3];
                    if (row.planeEncryptMD5.Count > 4) localPlaneData.screenShotMD5 = row.planeEncryptMD5[4];
                    if (row.planeEncryptMD5.Count > 5) localPlaneData.planeDataMD5 = row.planeEncryptMD5[5];
                }

                // 文件路径（text01/text02/text03/text04/screenshot/data）
                localPlaneData.planeTexture01Path = row.planeAddresses[0];
                localPlaneData.planeTexture02Path = row.planeAddresses[1];
                localPlaneData.planeTexture03Path = row.planeAddresses[2];
                localPlaneData.planeTexture04Path = row.planeAddresses[3];
                // Index 4 is the cover image and is stored as chartlet, and index 5 is the plane
                // data file.
                localPlaneData.chartlet = row.planeAddresses[4];
                localPlaneData.planeDataPath = row.planeAddresses[5];

                // 添加到在线数据列表
                StaticHolder.onlinePlaneDataMD5s.Add(localPlaneData);
            }
            LocalPlaneDataMD5Loader.LoadAllLocalPlaneDataMD5();

            // isDownLoadedPlane is set only from the completion callback, so it stays as it was
            // until the coroutine calls back.
            StartCoroutine(LocalPlaneDataMD5Loader.CompareAndSync(() =>
            {
                StaticHolder.isDownLoadedPlane = true;
            }));
        }
        else if (adress == Adress.GetUserName)
        {
            // The account returned for this device fills the first field of the password-recovery
            // form.
            GetUserNameBySNCode getUserNameBySNCode = LitJson.JsonMapper.ToObject<GetUserNameBySNCode>(s);
            if (getUserNameBySNCode.code == 200)
            {
                //显示第一个账号输入框
                logManager.FogotPasswordIF[0].text = getUserNameBySNCode.data;
            }
        }
        else if (adress == Adress.ClientDlcIsActive)
        {

            // The status value goes to the DLC button builder found in the scene. Without a
            // builder nothing happens.
            var statusValue = JsonUtility.FromJson<StatusValue>(s);




            if (statusValue.code == 200 && statusValue.data != null)
            {
                print("statusValue.data.statusValue:" + statusValue.data.statusValue);
                DLCButtonBuilder dlcBuilder = GetDLCButtonBuilder();
                if (dlcBuilder != null)
                {
                    dlcBuilder.OnDLCButtonGet(statusValue.data.statusValue);
                }
            }
        }
        else if (adress == Adress.ClientActiveDlc)
        {
            // On failure the server message is shown here, because MedalDataChange skips the DLC
            // endpoints.
            var clientActiveDlc = JsonUtility.FromJson<Getyzm>(s);

            if (clientActiveDlc.code == 200)
            {
                DLCButtonBuilder dlcBuilder = GetDLCButtonBuilder();
                if (dlcBuilder != null)
                {
                    dlcBuilder.VerifyKeyWithServerSuccess();
                }
            }
            else
            {
                returnInfo = clientActiveDlc.msg;
                showTip = true;
                return;
            }
        }
        else if (adress == Adress.GetDlcUser)
        {
            //DLC状态查询返回
            var getDlcUser = JsonUtility.FromJson<GetDlcUser>(s);
            // Each row becomes a DLCItem, with statusValue used as the expiry text and sourceValue
            // as the status. The builder then rebuilds its buttons from _DLCItemList.
            if (getDlcUser.code == 200)
            {
                List<GetDlcUserData> rows = getDlcUser.data;

                _DLCItemList = new List<DLCItem>();
                if (rows != null)
                {
                    for (int i = 0; i < rows.Count; i++)
                    {
                        _DLCItemList.Add(new DLCItem
                        {
                            dlcKey = rows[i].dlcCode,
                            expireDate = rows[i].statusValue,
                            dlcName = rows[i].dlcName,
                            dlcStatus = rows[i].sourceValue
                        });
                    }

                }
                for (int i = 0; i < _DLCItemList.Count; i++)
                {
                    print("DLC状态 " + _DLCItemList[i].dlcKey + " : " + _DLCItemList[i].dlcStatus);
                }
                DLCButtonBuilder dlcBuilder = GetDLCButtonBuilder();
                if (dlcBuilder != null)
                {
                    dlcBuilder.CreateDLC();
                }
            }

        }
    }
    /// <summary>
    /// 处理独立开源显示信息
    /// </summary>
    /// <param name="adress"></param>
    /// <param name="s"></param>
    /// <param name="numbers"></param>
    public void MedalDataChange(string adress, string t)
    {
        //DLC激活按钮没有提示

        if (adress == Adress.ClientDlcIsActive || adress == Adress.GetDlcUser || adress == Adress.ClientActiveDlc)
        {
            // The DLC endpoints show no generic tip; DataChange handles their messages itself.
            return;
        }

        // These older endpoints report text in message rather than msg. Known success texts are
        // remapped or blanked, and blanked ones return before showTip, so no tip appears for them.
        if (adress == Adress.updateUsersend || adress == Adress.Signin || adress == Adress.Forgotpassword || adress == Adress.forget)
        {
            returnInfo = JsonUtility.FromJson<Getyzm>(t).message;//传入的字符数据例如Error rate limit exceeded
            if (returnInfo == "短信发送成功")
            {
                returnInfo = "获取验证码成功";
            }
            if (returnInfo == "true")
            {
                returnInfo = "进入比赛";
            }
            if (returnInfo == "可以报名")
            {
                returnInfo = "";
                return;
            }
            if (returnInfo == "查询成功" || string.IsNullOrEmpty(returnInfo))
            {
                returnInfo = "";
                return;
            }

            // The flag is raised only when a tip object is assigned, because ShowTip and
            // FixedUpdate both need it.
            if (tip != null)
            {
                showTip = true;//提醒字符开关打开
            }

        }

        else if (adress == Adress.EditorProfessional_verifyUserName || adress == Adress.EditorPersonal_verifyUserName)//主界面注册和不让比赛
        {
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
        //邮箱是否在系统中存在
        else if (adress == Adress.GetUserName)
        {
            // Only a failure raises a tip, using its msg. Success is handled in DataChange.
            GetUserNameBySNCode getOut = JsonUtility.FromJson<GetUserNameBySNCode>(t);
            if (getOut.code == 200)
            {

            }
            else
            {
                returnInfo = JsonUtility.FromJson<GetUserNameBySNCode>(t).msg;//传入的字符数据
                showTip = true;
            }
        }
        else
        {
            // Default for all other endpoints: msg is shown unless it is empty or one of the three
            // texts listed below, which are blanked.
            returnInfo = JsonUtility.FromJson<Getyzm>(t).msg;//传入的字符数据例如Error rate limit exceeded
            print("returnInfo:" + returnInfo);
            if (returnInfo == "查询成功" || string.IsNullOrEmpty(returnInfo) || returnInfo == "SN码不存在" || returnInfo == "操作成功")
            {
                returnInfo = "";
                return;
            }
            if (tip != null)
            {
                print("showTip = true:" + returnInfo);
                showTip = true;//提醒字符开关打开
            }
        }
    }

    #region 云端机库传输

    /// <summary>
    /// 发送飞机数据
    /// </summary>
    /// <param name="adress"></param>
    /// <param name="form"></param>
    /// <param name="numbers"></param>
    /// <returns></returns>
    public IEnumerator PostAIPlaneData(string adress, string form, int numbers)
    {
        // Sends a JSON body with the editor token and only logs the reply. No reply handler runs
        // and no callback is taken.
        byte[] data = System.Text.Encoding.UTF8.GetBytes(form);
        using (UnityWebRequest www = new UnityWebRequest(adress, "POST"))
        {
            if (adress != Adress.EditorProfessional_login && adress != Adress.EditorPersonal_login)
            {
                www.SetRequestHeader("Authorization", editor_Token);//编辑器token
            }
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("userType", "client_professional");
            www.SetRequestHeader("content-type", "application/json;charset=UTF-8");
            www.uploadHandler = (UploadHandler)new UploadHandlerRaw(data);
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                showTip = true;
                returnInfo = "连接失败，请检查网络设置是否正确连接";
                Debug.LogError(www.error);
            }
            else
            {
                Debug.Log(www.downloadHandler.text);

            }
        }
    }
    //查询状态并显示提示
    public IEnumerator CheckVersionState(string adress, string form, int numbers)
    {
        // Status poll started by FixedUpdate every ten seconds while StaticHolder.isOpenCheckState
        // is set. On a 200 reply the three status strings are stored. The prompt opens for an
        // account status of "1", a service status of "1" with versionState 0, or an advanced
        // status of "1" with versionState 1. Failures are only logged, and the next interval asks
        // again.
        print("adress:" + adress);
        byte[] data = System.Text.Encoding.UTF8.GetBytes(form);
        using (UnityWebRequest www = new UnityWebRequest(adress, "POST"))
        {
            www.SetRequestHeader("Authorization", editor_Token);//编辑器token
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("userType", "client_professional");
            www.SetRequestHeader("content-type", "application/json;charset=UTF-8");
            www.uploadHandler = (UploadHandler)new UploadHandlerRaw(data);
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.LogError(www.error);
            }
            else
            {
                string getstring = www.downloadHandler.text;
                Debug.Log(getstring);
                StatusVersion statusVersion = JsonConvert.DeserializeObject<StatusVersion>(getstring);//不是个人版独立开源版传入sn a+ 等
                if (statusVersion.code == 200)
                {
                    StaticHolder.status = statusVersion.data.status;
                    StaticHolder.serviceStatus = statusVersion.data.serviceStatus;
                    StaticHolder.advancedStatus = statusVersion.data.advancedStatus;
                    if (StaticHolder.status == "1" || (StaticHolder.serviceStatus == "1" && StaticHolder.versionState == 0) || (StaticHolder.advancedStatus == "1" && StaticHolder.versionState == 1))
                    {
                        OpenPrompt();
                    }

                }
            }

        }
    }
    /// <summary>
    /// These wrappers are registered on FunctionCenter in Start so other scenes can post plane
    /// data, upload textures and fill thumbnails through this object. OnDestroy removes them.
    /// </summary>
    public void PostPlaneDataForDelegateCenter(string adress, string form, int numbers, System.Action cb)
    {
        StartCoroutine(PostPlaneData(adress, form, numbers, cb));
    }
    public void UpLoadTextureForDelegateCenter(Texture2D tex, int pathIndex, UnityAction action = null)
    {
        UpLoadTexture(tex, pathIndex, action);
    }
    /// <summary>
    /// Fills the panel's buttons from PlaneDataManager.tempHangerDatas by position. A thumbnail is
    /// downloaded from a fixed base joined with its path, unless the path is empty or starts with
    /// "0". The name label is set whenever the path is not empty.
    /// </summary>
    void InitThumbnailItemForDelegateCenter(GameObject panel)
    {
        string adress = "https://hub-two.example/dev-api";
        print(PlaneDataManager.Instance.tempHangerDatas.Count + "---" + PlaneDataManager.Instance.tempPlaneNames.Count);
        for (int i = 0; i < PlaneDataManager.Instance.tempHangerDatas.Count; i++)
        {
            // Position 0 looks up the child Btn01, and position 1 looks up Btn02.
            GameObject btn = panel.transform.Find("Btn0" + (i + 1).ToString("0")).gameObject;
            Debug.Log(btn.name);
            if (!PlaneDataManager.Instance.tempHangerDatas[i].thumbnailPath.Equals(""))
            {
                if (!(PlaneDataManager.Instance.tempHangerDatas[i].thumbnailPath.StartsWith("0")))
                {
                    Debug.Log("开始下载缩略图" + PlaneDataManager.Instance.tempHangerDatas[i].thumbnailPath);
                    StartCoroutine(StartLoadTexture(adress + PlaneDataManager.Instance.tempHangerDatas[i].thumbnailPath, (Texture t) =>
                    {
                        btn.GetComponentInChildren<RawImage>().texture = t;
                    }));
                }
                btn.GetComponentInChildren<Text>().text = PlaneDataManager.Instance.tempPlaneNames[i];
            }

        }
    }
    /// <summary>
    /// Unlike PostAIPlaneData, the callback runs after both success and failure, so callers
    /// continue even when the post failed.
    /// </summary>
    public IEnumerator PostPlaneData(string adress, string form, int numbers, System.Action cb)
    {
        byte[] data = System.Text.Encoding.UTF8.GetBytes(form);
        using (UnityWebRequest www = new UnityWebRequest(adress, "POST"))
        {
            if (adress != Adress.EditorProfessional_login && adress != Adress.EditorPersonal_login)
            {
                www.SetRequestHeader("Authorization", editor_Token);//编辑器token
            }
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("userType", "client_professional");
            www.SetRequestHeader("content-type", "application/json;charset=UTF-8");
            www.uploadHandler = (UploadHandler)new UploadHandlerRaw(data);
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                showTip = true;
                returnInfo = "连接失败，请检查网络设置是否正确连接";
                Debug.LogError(www.error);
            }
            else
            {
                Debug.Log(www.downloadHandler.text);
            }
            cb?.Invoke();
        }

    }




    /// <summary>
    /// 发送飞机贴图
    /// </summary>
    /// <param name="adress">上传图片的地址</param>
    /// <param name="form">数据</param>
    public IEnumerator PostPlaneTexture(string adress, WWWForm form, int numbers)
    {

        // Form upload with the editor token. A numbers value of 1 requests the plan path half a
        // second after a successful reply.
        using (UnityWebRequest www = UnityWebRequest.Post(adress, form))
        {
            if (adress != Adress.EditorProfessional_login && adress != Adress.EditorPersonal_login)
            {
                www.SetRequestHeader("Authorization", editor_Token);//编辑器token
            }
            print("adress:" + adress);
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("userType", "client_professional");
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                showTip = true;
                returnInfo = "连接失败，请检查网络设置是否正确连接";
                Debug.LogError(www.error);
            }
            else
            {
                Debug.Log(www.downloadHandler.text);

                if (numbers == 1)
                {
                    // Invoke finds getPlanPath by its name string, so renaming that method breaks
                    // this call unless the string is changed too.
                    Invoke("getPlanPath", 0.5f);
                }

            }
        }
    }

    /// <summary>
    /// 查看小机库路径
    /// </summary>
    public void getPlanPath()
    {

        // Sends userAccount, which GetUserInfo sets. The getPlanPathByAccount branch of DataChange
        // handles the reply.
        WWWForm form = new WWWForm();
        form.AddField("account", userAccount);
        StartCoroutine(Get(Adress.getPlanPathByAccount, form, 0));

    }

    /// <summary>
    /// A non-empty openid from getUserInfo is stored and marks the account as bound. An empty one
    /// clears the flag only when no openid is stored yet, so a stored openid keeps the flag as it
    /// was.
    /// </summary>
    private void SyncWechatBindFromUserInfo()
    {
        if (getUserInfo == null)
        {
            return;
        }

        string openId = getUserInfo.wechatOpenid;
        if (!string.IsNullOrEmpty(openId))
        {
            if (wechatOpenid != openId)
            {
                Debug.Log("[Wechat] 微信绑定状态：已绑定（来源 user/getUserInfo）");
            }
            wechatOpenid = openId;
            isWechatBound = true;
        }
        else if (string.IsNullOrEmpty(wechatOpenid))
        {
            isWechatBound = false;
        }
    }

    /// <summary>
    /// 获取账户信息
    /// </summary>
    /// <param name="adress"></param>
    /// <param name="cb"></param>
    /// <returns></returns>
    public IEnumerator GetUserInfo(string adress, System.Action cb)
    {
        // GET request whose reply nests JSON inside strings. The top-level field holds an object
        // that is written back to text and parsed again, and its personalUser field is parsed a
        // third time to reach uuId, userAccount and userName. Versions 1 and 2 read
        // loginPersonalUser, and all other versions read loginProfessionalUser.
        using (UnityWebRequest www = UnityWebRequest.Get(adress))
        {
            if (adress != Adress.EditorProfessional_login && adress != Adress.EditorPersonal_login)
            {
                www.SetRequestHeader("Authorization", editor_Token);//编辑器token
            }
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("userType", "client_professional");
            www.SetRequestHeader("content-type", "application/json;charset=UTF-8");
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                showTip = true;
                returnInfo = "连接失败，请检查网络设置是否正确连接";
                Debug.LogError(adress + "---" + www.error);
            }
            else
            {
                string getstring = www.downloadHandler.text;
                Debug.Log(www.downloadHandler.text);
                Dictionary<string, object> getstringdata = JsonConvert.DeserializeObject<Dictionary<string, object>>(getstring);
                //专业版token
                if (version == 0)
                {
                    // Version 0 leaves username unchanged. The other branches also set it to the
                    // account.
                    Dictionary<string, object> data1 = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.DeserializeObject<Dictionary<string, object>>(getstringdata["loginProfessionalUser"].ToString())["personalUser"].ToString());
                    UUID = data1["uuId"].ToString();
                    userAccount = data1["userAccount"].ToString();
                    realname = data1["userName"].ToString();
                    // The callback runs only after the fields are set, and not at all when the
                    // request fails.
                    cb?.Invoke();
                }
                //个人版token
                else if (version == 1 || version == 2)
                {
                    Dictionary<string, object> data1 = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.DeserializeObject<Dictionary<string, object>>(getstringdata["loginPersonalUser"].ToString())["personalUser"].ToString());
                    Debug.Log(data1["uuId"]);
                    UUID = data1["uuId"].ToString();
                    userAccount = data1["userAccount"].ToString();
                    username = data1["userAccount"].ToString();
                    realname = data1["userName"].ToString();
                    cb?.Invoke();
                }
                else
                {
                    Dictionary<string, object> data1 = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.DeserializeObject<Dictionary<string, object>>(getstringdata["loginProfessionalUser"].ToString())["personalUser"].ToString());
                    Debug.Log(data1["uuId"]);
                    UUID = data1["uuId"].ToString();
                    userAccount = data1["userAccount"].ToString();
                    username = data1["userAccount"].ToString();
                    realname = data1["userName"].ToString();
                    print(userAccount + "--" + username);
                    cb?.Invoke();
                }


            }
        }
    }
    /// <summary>
    /// Posts the ids text as one form field, and runs the callback only on success.
    /// </summary>
    public IEnumerator SentSelectHangar(string adress, string ids, System.Action cb)
    {
        WWWForm form = new WWWForm();
        form.AddField("ids", ids);
        UnityWebRequest www = UnityWebRequest.Post(adress, form);
        www.SetRequestHeader("Authorization", editor_Token);//编辑器token
        www.SetRequestHeader("userType", "client_professional");
        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError)
        {
            showTip = true;
            returnInfo = "连接失败，请检查网络设置是否正确连接";
            Debug.LogError(www.error);
        }
        else
        {
            Debug.Log(www.downloadHandler.text);
            cb?.Invoke();
        }
    }
    /// <summary>
    /// 获得机库信息
    /// </summary>
    /// <returns></returns>
    public IEnumerator GetHangarByUUID(string adress, System.Action cb)
    {
        // Asks for the hangar of UUID and rebuilds the hangar lists from the reply's data array.
        // With a MainScript object, entries go to MyHangerScript and PlaneDataManager. They come
        // from local folders when isLocal or a new hangar is set, and from the reply otherwise.
        // With a MainPageScript object, reply entries go to PlaneDataManager and its temp lists
        // and their textures are downloaded. The callback runs after both.
        WWWForm form = new WWWForm();
        form.AddField("uuId", UUID);
        print("uuId:" + UUID);
        using (UnityWebRequest www = UnityWebRequest.Post(adress, form))
        {
            www.SetRequestHeader("Authorization", editor_Token);//编辑器token
            www.SetRequestHeader("userType", "client_professional");
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                showTip = true;
                returnInfo = "连接失败，请检查网络设置是否正确连接";
                Debug.LogError(www.error);
            }
            else
            {
                string s = www.downloadHandler.text;
                Debug.Log("adress:" + adress);
                Dictionary<string, object> getstringdata = JsonConvert.DeserializeObject<Dictionary<string, object>>(s);
                // data is written back to text and parsed as a list. Its count is stored as
                // planedataCount even when the local folders are used below.
                List<object> dataList = JsonConvert.DeserializeObject<List<object>>(getstringdata["data"].ToString());
                int planeCount = dataList.Count;
                Debug.Log(planeCount + ":" + getstringdata["data"].ToString());
                //存储飞机数量
                if (PlaneDataManager.Instance != null)
                {
                    PlaneDataManager.Instance.planedataCount = dataList.Count;
                }

                if (GameObject.Find("MainScript") != null)
                {
                    MyHangerScript myHanger = GameObject.Find("MainScript").GetComponent<MyHangerScript>();
                    if (myHanger != null)
                    {

                        if (isLocal || PlaneDataManager.Instance.isFromnNewHanger)
                        {
                            // 定义机库根目录: StreamingAssets/LocalAircraftInfo/
                            string hangarRootPath = Path.Combine(Application.streamingAssetsPath, "LocalAircraftInfo");

                            // 排序文件：用来记录本地机号的顺序
                            string sortFile = Path.Combine(hangarRootPath, "sort.txt");

                            // 存储本地机号
                            List<long> localAircraftIds = new List<long>();

                            // 优先级 1：有了排序文件，就严格按 sort.txt 里的顺序读取
                            if (File.Exists(sortFile))
                            {
                                // Example: "1001, 5,,99" gives 1001, 5 and 99. Empty parts are
                                // dropped and parts that are not numbers are skipped.
                                string[] sortIds = File.ReadAllText(sortFile).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

                                foreach (string idStr in sortIds)
                                {
                                    if (long.TryParse(idStr.Trim(), out long id))
                                    {
                                        localAircraftIds.Add(id);
                                    }
                                }
                            }
                            // 优先级 2：如果没有排序文件，回退到默认的自然排序（1, 2, 3...）
                            else
                            {
                                // 获取文件夹下有几架飞机
                                string[] subDirs = Directory.GetDirectories(hangarRootPath);
                                foreach (string dir in subDirs)
                                {
                                    string folderName = Path.GetFileName(dir);
                                    // Folders whose names are not numbers are ignored.
                                    if (long.TryParse(folderName, out long id))
                                    {
                                        localAircraftIds.Add(id);
                                    }
                                }

                                // 兜底执行一次自然增序排序
                                localAircraftIds.Sort();
                            }

                            for (int i = 0; i < localAircraftIds.Count; i++)
                            {
                                long aircraftFolderId = localAircraftIds[i];
                                string aircraftPath = Path.Combine(hangarRootPath, aircraftFolderId.ToString());

                                HangerData hangerData = new HangerData();
                                // 注意：这里的 id 仅仅是排列顺序，而不是真实的数据库 ID。
                                // 例如，如果 sort.txt 是 "1001, 5, 99"，那么：
                                // 序号 0 就对应文件夹1001。
                                // 序号 1 就对应文件夹 5。
                                // 序号 2 就对应文件夹 99。
                                if (isManageMode || PlaneDataManager.Instance.isFromnNewHanger)
                                {
                                    // Only manage mode and new hangars get an id here, with the
                                    // first plane selected by default.
                                    hangerData.id = i;
                                    hangerData.isSelected = (i == 0);
                                }
                                hangerData.slot = i; // 在这里，槽位等于显示顺序
                                hangerData.localTextureFolder = aircraftPath; // 当前飞机的数据文件都在这个路径下

                                // 获取截图的路径   直接拼接
                                string screenshotPath = Path.Combine(aircraftPath, "Screenshot.png");
                                // Without a Screenshot.png, thumbnailPath keeps its default value.
                                if (File.Exists(screenshotPath))
                                {
                                    hangerData.thumbnailPath = screenshotPath; // 让机库大厅左侧的缩略图加载本地图片
                                }

                                // 直接读取该文件夹下的所有 .txt 文件，并取第一个识别到的文件作为飞机数据。
                                string[] txtFiles = Directory.GetFiles(aircraftPath, "*.txt");
                                // With several .txt files the first name returned is used, and
                                // Directory.GetFiles does not promise any order.
                                if (txtFiles.Length > 0)
                                {
                                    string firstTxtContent = File.ReadAllText(txtFiles[0]);
                                    // A file that fails to parse still yields an entry with null
                                    // data, named after the file. planeNames and HangerDatas
                                    // therefore gain exactly one item per folder.
                                    try
                                    {
                                        Dictionary<string, object> getstringdata1 = JsonConvert.DeserializeObject<Dictionary<string, object>>(firstTxtContent);
                                        if (getstringdata1 != null && getstringdata1.ContainsKey("planeInfo"))
                                        {
                                            // 从 planeInfo 字段中获取飞机数据
                                            string getstring1 = getstringdata1["planeInfo"].ToString();
                                            hangerData.planedata = JsonConvert.DeserializeObject<PlaneData>(getstring1);
                                            PlaneDataManager.RoundPlaneData(hangerData.planedata);
                                            // 获取飞机名称
                                            string aircraftName = getstringdata1.ContainsKey("name")
                                                ? getstringdata1["name"].ToString()
                                                : Path.GetFileNameWithoutExtension(txtFiles[0]);
                                            PlaneDataManager.Instance.planeNames.Add(aircraftName);
                                        }
                                        else
                                        {
                                            // 兼容旧版：直接用 JSON 对象作为飞机数据
                                            hangerData.planedata = JsonConvert.DeserializeObject<PlaneData>(firstTxtContent);
                                            PlaneDataManager.RoundPlaneData(hangerData.planedata);
                                            PlaneDataManager.Instance.planeNames.Add(Path.GetFileNameWithoutExtension(txtFiles[0]));
                                        }
                                    }
                                    catch (System.Exception e)
                                    {
                                        Debug.LogError("解析飞机数据失败: " + txtFiles[0] + ", 错误: " + e.Message);
                                        hangerData.planedata = null;
                                        PlaneDataManager.Instance.planeNames.Add(Path.GetFileNameWithoutExtension(txtFiles[0]));
                                    }
                                }
                                else
                                {
                                    hangerData.planedata = null;
                                    // The folder at position 0 gets the default name ending in 1,
                                    // position 1 the name ending in 2.
                                    PlaneDataManager.Instance.planeNames.Add("飞机" + (i + 1).ToString());
                                }

                                myHanger.HangerDatas.Add(hangerData);
                                PlaneDataManager.Instance.HangerDatas.Add(hangerData);
                            }
                        }
                        else
                        {
                            // Each reply entry gives a slot and a chartlet path. planeInfo is
                            // parsed only when it is present and not empty; otherwise the plane
                            // has no data.
                            for (int i = 0; i < dataList.Count; i++)
                            {
                                Dictionary<string, object> planeData = JsonConvert.DeserializeObject<Dictionary<string, object>>(dataList[i].ToString());

                                HangerData hangerData = new HangerData();
                                if (isManageMode)
                                {
                                    // In manage mode the server id is kept, and a plane counts as
                                    // selected when its number is not 0.
                                    hangerData.id = int.Parse(planeData["id"].ToString());
                                    hangerData.isSelected = false;
                                    if (int.Parse(planeData["number"].ToString()) != 0)
                                    {
                                        hangerData.isSelected = true;
                                    }
                                }

                                hangerData.slot = int.Parse(planeData["slot"].ToString());
                                hangerData.thumbnailPath = planeData["chartlet"].ToString();
                                //getstringdata["planeInfo"]  没有字段为null
                                if (!planeData.ContainsKey("planeInfo"))
                                {
                                    hangerData.planedata = null;
                                }
                                else if (!planeData["planeInfo"].Equals(""))
                                {
                                    hangerData.planedata = JsonConvert.DeserializeObject<PlaneData>(planeData["planeInfo"].ToString());
                                    PlaneDataManager.RoundPlaneData(hangerData.planedata);
                                }
                                else
                                {
                                    hangerData.planedata = null;
                                }
                                myHanger.HangerDatas.Add(hangerData);
                                if (PlaneDataManager.Instance != null)
                                {
                                    // Version 2 and manage mode name planes by name, all others by
                                    // chartletName.
                                    if (version == 2 || isManageMode)
                                    {
                                        PlaneDataManager.Instance.planeNames.Add(planeData["name"].ToString());
                                    }
                                    else
                                    {
                                        PlaneDataManager.Instance.planeNames.Add(planeData["chartletName"].ToString());
                                    }

                                    PlaneDataManager.Instance.HangerDatas.Add(hangerData);
                                }
                            }
                        }

                        // pageindex is static and survives reloads. When the new list is shorter,
                        // for example two planes with a pageindex of 3, it is reset to 0 before
                        // use.
                        if (MyHangerScript.pageindex >= myHanger.HangerDatas.Count)
                        {
                            MyHangerScript.pageindex = 0;
                        }
                        if (myHanger.HangerDatas.Count > 0 && myHanger.HangerDatas[MyHangerScript.pageindex].planedata != null)
                        {
                            print("MyHangerScript.pageindex:" + MyHangerScript.pageindex);
                            // Only the plane at pageindex is built, and only if it has data and a
                            // BodyIndex other than -1.
                            if (myHanger.HangerDatas[MyHangerScript.pageindex].planedata.moduleIndex.BodyIndex != -1)
                            {
                                myHanger.InitAircraftPhysicsConnects(MyHangerScript.pageindex);
                            }
                        }
                    }
                }


                if (GameObject.Find("MainPageScript") != null)
                {
                    // Both counters are reset before any download is queued, so results from a
                    // previous load do not count toward this one.
                    totalPlaneTexturesToLoad = 0;   // 初始化总数
                    loadedPlaneTexturesCount = 0;
                    Debug.Log(" PlaneDataManager.Instance.planeNames.Add" + planeCount);
                    for (int i = 0; i < dataList.Count; i++)
                    {
                        Dictionary<string, object> planeData = JsonConvert.DeserializeObject<Dictionary<string, object>>(dataList[i].ToString());
                        HangerData hangerData = new HangerData();

                        hangerData.slot = int.Parse(planeData["slot"].ToString());
                        hangerData.thumbnailPath = planeData["chartlet"].ToString();
                        if (planeData.ContainsKey("planeInfo"))
                        {
                            hangerData.planedata = JsonConvert.DeserializeObject<PlaneData>(planeData["planeInfo"].ToString());
                            PlaneDataManager.RoundPlaneData(hangerData.planedata);
                        }
                        if (PlaneDataManager.Instance != null)
                        {
                            // chartletName names are added only outside version 2 and manage mode.
                            if (version != 2 && !isManageMode)
                            {
                                PlaneDataManager.Instance.planeNames.Add(planeData["chartletName"].ToString());
                                PlaneDataManager.Instance.tempPlaneNames.Add(planeData["chartletName"].ToString());

                            }
                            PlaneDataManager.Instance.HangerDatas.Add(hangerData);
                            PlaneDataManager.Instance.tempHangerDatas.Add(hangerData);
                            //加载预制体
                            if (StaticHolder.projectEnum != ProjectEnum.PersonalFTD &&
                                StaticHolder.projectEnum != ProjectEnum.ProDepartment &&
                                StaticHolder.projectEnum != ProjectEnum.MiracleFactoryDLC && PlaneDataManager.Instance.HangerDatas[i] != null
                                && PlaneDataManager.Instance.HangerDatas[i].planedata != null)
                            {
                                // Each plane with data adds four to the expected total before its
                                // four downloads start, so three such planes expect twelve
                                // completions. The second argument picks the texture slot and i
                                // picks the plane slot in planeTexture4Array.
                                totalPlaneTexturesToLoad += 4;
                                StartCoroutine(StartLoadTexture(Adress.Editor_IpAddressPro + PlaneDataManager.Instance.HangerDatas[i].planedata.planeTexture01, 0, i));
                                StartCoroutine(StartLoadTexture(Adress.Editor_IpAddressPro + PlaneDataManager.Instance.HangerDatas[i].planedata.planeTexture02, 1, i));
                                StartCoroutine(StartLoadTexture(Adress.Editor_IpAddressPro + PlaneDataManager.Instance.HangerDatas[i].planedata.planeTexture03, 2, i));
                                StartCoroutine(StartLoadTexture(Adress.Editor_IpAddressPro + PlaneDataManager.Instance.HangerDatas[i].planedata.planeTexture04, 3, i));
                            }
                        }
                    }
                    // When nothing was queued, no download would ever reach the total, so the
                    // callback is fired here instead.
                    if (totalPlaneTexturesToLoad == 0 && onAllPlaneTexturesLoaded != null)
                    {
                        onAllPlaneTexturesLoaded.Invoke();
                        onAllPlaneTexturesLoaded = null;
                    }
                }

                // The callback runs after the lists are rebuilt, whether or not texture downloads
                // are still running.
                cb?.Invoke();
            }
        }
    }




    //获取飞机贴图和缩略图
    private IEnumerator StartLoadTexture(string url, int pathIndex, int textureIndex)
    {
        using UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(url);
        // Downloads one plane texture into
        // planeTexture4Array[textureIndex].planeTexture[pathIndex]. The checks below log and stop
        // before writing when the array or the slot is missing or out of range.
        yield return uwr.SendWebRequest();
        if (uwr.isHttpError || uwr.isNetworkError)
        {
            Debug.Log(uwr.error);
            // A failed download still counts as finished, so one bad URL does not hold back the
            // completion callback.
            loadedPlaneTexturesCount++;
            if (totalPlaneTexturesToLoad > 0 && loadedPlaneTexturesCount >= totalPlaneTexturesToLoad && onAllPlaneTexturesLoaded != null)
            {
                onAllPlaneTexturesLoaded.Invoke();
                onAllPlaneTexturesLoaded = null;
            }
        }
        else
        {
            Texture2D texture = DownloadHandlerTexture.GetContent(uwr);
            // 越界检查
            if (StaticHolder.planeTexture4Array == null)
            {
                Debug.LogError("planeTexture4Array == null");
                yield break;
            }
            if (textureIndex < 0 || textureIndex >= StaticHolder.planeTexture4Array.Length)
            {
                Debug.LogError($"textureIndex 越界: {textureIndex}, 长度: {StaticHolder.planeTexture4Array.Length}");
                yield break;
            }
            if (StaticHolder.planeTexture4Array[textureIndex] == null)
            {
                Debug.LogError($"planeTexture4Array[{textureIndex}] 为 null");
                yield break;
            }
            if (StaticHolder.planeTexture4Array[textureIndex].planeTexture == null)
            {
                Debug.LogError($"planeTexture4Array[{textureIndex}].planeTexture 为 null");
                yield break;
            }
            if (pathIndex < 0 || pathIndex >= StaticHolder.planeTexture4Array[textureIndex].planeTexture.Length)
            {
                Debug.LogError($"pathIndex 越界: {pathIndex}, 长度: {StaticHolder.planeTexture4Array[textureIndex].planeTexture.Length}");
                yield break;
            }
            StaticHolder.planeTexture4Array[textureIndex].planeTexture[pathIndex] = texture;
            // Frees loaded assets that nothing references any more.
            Resources.UnloadUnusedAssets();
            loadedPlaneTexturesCount++;

            // 机库飞机贴图加载完成
            if (totalPlaneTexturesToLoad > 0 && loadedPlaneTexturesCount >= totalPlaneTexturesToLoad)
            {
                Debug.Log("所有机库飞机贴图加载完成");
                if (onAllPlaneTexturesLoaded != null)
                {
                    onAllPlaneTexturesLoaded.Invoke();
                    onAllPlaneTexturesLoaded = null;
                }
            }
        }
    }

    public IEnumerator DeleteHangar(string adress, System.Action cb, int slot = -1)
    {
        // slot defaults to -1 when none is given and is sent as is. The callback runs only on
        // success.
        WWWForm form = new WWWForm();
        form.AddField("uuId", UUID);
        form.AddField("slot", slot);
        Debug.Log(adress + "/" + UUID + "/" + slot);
        using (UnityWebRequest www = UnityWebRequest.Post(adress, form))
        {
            www.SetRequestHeader("Authorization", editor_Token);//编辑器token
            www.SetRequestHeader("userType", "client_professional");
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                showTip = true;
                returnInfo = "连接失败，请检查网络设置是否正确连接";
                Debug.LogError(www.error);
                Debug.LogWarning(adress);
            }
            else
            {
                Debug.Log(www.downloadHandler.text);
                cb?.Invoke();
            }
        }
    }

    public IEnumerator DeletePlane(string adress,
                                       System.Action     cb,
                                       int               id,
                                       int               all)          // 0/1
    {
        // all is sent as 0 or 1, as the parameter note says. As with DeleteHangar, a failure only
        // shows the connection tip.
        WWWForm form = new WWWForm();
        form.AddField("id", id);
        form.AddField("all", all);

        Debug.Log($"{adress}/{id}/{all}");

        UnityWebRequest www = UnityWebRequest.Post(adress, form);
        www.SetRequestHeader("Authorization", editor_Token);   // 编辑器 token
        www.SetRequestHeader("userType", "client_professional");

        yield return www.SendWebRequest();

        if (www.isNetworkError || www.isHttpError)
        {
            showTip = true;
            returnInfo = "连接失败，请检查网络设置是否正确连接";
            Debug.LogError(www.error);
            Debug.LogWarning(adress);
        }
        else
        {
            Debug.Log(www.downloadHandler.text);
            cb?.Invoke();                                     // 成功后执行外部回调
        }
    }
    /// <summary>
    /// 上传贴图
    /// </summary>
    /// <param name="tex"></param>
    /// <param name="pathIndex">贴图序号 0-3，4为缩略图</param>
    /// <param name="action"></param>
    public void UpLoadTexture(Texture2D tex, int pathIndex, UnityAction action = null)
    {

        // Queues a PNG upload instead of sending it: the form is built now, and the request starts
        // when checkUPloadquene reaches it. Server mode, or an empty professional or personal
        // chartlet endpoint, returns without queuing. pathIndex 0 to 3 are texture slots and 4 is
        // the thumbnail, as StartUpLoadImage maps them.
        if (StaticHolder.projectEnum == ProjectEnum.Server)
        {
            return;
        }
        if (string.IsNullOrEmpty(Adress.EEditorProfessional_upload_chartlet))
        {
            return;
        }
        if (string.IsNullOrEmpty(Adress.EditorPersonal_upload_chartlet))
        {
            return;
        }

        //创建贴图上传的数据包
        WWWForm uploadpicform = new WWWForm();
        uploadpicform.AddField("folder", "upload/");
        // The image is encoded now, so the pixels as of this call are uploaded even if the texture
        // changes before the queue reaches it.
        uploadpicform.AddBinaryData("chartlet", tex.EncodeToPNG(), "image/png");

        // Version 0 uploads to the professional endpoint, all other versions to the personal one.
        if (version == 0)
        {
            _UploadAction.Add(() =>
            {
                StartCoroutine(StartUpLoadImage(Adress.EEditorProfessional_upload_chartlet, uploadpicform, pathIndex, action));
            });
        }
        else
        {
            _UploadAction.Add(() =>
            {
                StartCoroutine(StartUpLoadImage(Adress.EditorPersonal_upload_chartlet, uploadpicform, pathIndex, action));
            });
        }
    }

    //更新机库信息
    public void UpLoadCustomInfo(string cususrInfo)//传入自定义的头像
    {

        //专业版使用 设置自定义数据
        if (StaticHolder.projectEnum == ProjectEnum.Server)
        {
            // Server mode sends a JSON body with StaticHolder.userID straight away, without the
            // queue. Other modes skip a UUID of "1", and otherwise queue a form with UUID and
            // customInfo.
            UserID userID1 = new UserID();
            userID1.userId = StaticHolder.userID;
            userID1.customInfo = cususrInfo;
            StartCoroutine(UploadUsrInfo(Adress.EditorProfessional_customInfo, JsonUtility.ToJson(userID1)));
            return;
        }
        if (UUID.Equals("1"))
        {
            return;
        }

        WWWForm uploadinfoform = new WWWForm();
        uploadinfoform.AddField("UUID", UUID);
        uploadinfoform.AddField("customInfo", cususrInfo);
        _UploadAction.Add(() =>
        {

            // version is read when the queued action runs, not when it was queued.
            if (version == 0)
            {
                StartCoroutine(UploadUsrInfo(Adress.EditorProfessional_customInfo, uploadinfoform));
            }
            else
            {
                StartCoroutine(UploadUsrInfo(Adress.EditorPersonal_customInfo, uploadinfoform));
            }
        });
    }
    /// <summary>
    /// 上传机库自定义数据
    /// </summary>
    /// <param name="url"></param>
    /// <param name="form"></param>
    /// <returns></returns>
    private IEnumerator UploadUsrInfo(string url, string form)
    {
        // Raw-body variant used in server mode. After a successful reply it removes the queue head
        // and clears the busy flag, and the empty catch absorbs the error when the queue is empty.
        byte[] data = System.Text.Encoding.UTF8.GetBytes(form);
        using (UnityWebRequest www = new UnityWebRequest(url, "POST"))
        {
            print("form:" + form);
            www.SetRequestHeader("Authorization", editor_Token);//编辑器token
            www.uploadHandler = (UploadHandler)new UploadHandlerRaw(data);
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("userType", "client_professional");
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
            }
            else
            {
                Debug.Log(www.downloadHandler.text);
                try
                {
                    isUpLoad = false;//是否在上传
                    _UploadAction.RemoveAt(0);//移除动作
                }
                catch (Exception)
                {

                }
            }
        }
    }


    //更新机库信息
    private IEnumerator UploadUsrInfo(string url, WWWForm form)
    {

        // Both outcomes remove the queue head and clear the busy flag, so a failed custom-info
        // upload is dropped rather than retried.
        using (UnityWebRequest www = UnityWebRequest.Post(url, form))
        {
            www.SetRequestHeader("Authorization", editor_Token);//编辑器token
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("userType", "client_professional");
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                try
                {
                    isUpLoad = false;//是否在上传
                    _UploadAction.RemoveAt(0);//移除动作
                }
                catch (Exception)
                {

                }
            }
            else
            {
                Debug.Log(www.downloadHandler.text);
                try
                {
                    isUpLoad = false;//是否在上传
                    _UploadAction.RemoveAt(0);//移除动作
                }
                catch (Exception)
                {

                }
            }
        }
    }
    //实训专业版获取自定义星星数量
    public IEnumerator GetUsrInfo(string url, System.Action<string> cb)
    {

        // Reads the stored customInfo and passes it to cb. The reply's data field is parsed as a
        // second JSON object. Server mode asks with a JSON body holding userId; other modes post
        // UUID with an empty customInfo.
        if (StaticHolder.projectEnum == ProjectEnum.Server)
        {

            UserID userID1 = new UserID();
            userID1.userId = StaticHolder.userID;
            UnityEngine.MonoBehaviour.print(JsonUtility.ToJson(userID1));
            byte[] data = System.Text.Encoding.UTF8.GetBytes(JsonUtility.ToJson(userID1));
            using UnityWebRequest ww = new UnityWebRequest(url, "POST");
            ww.uploadHandler = (UploadHandler)new UploadHandlerRaw(data);
            ww.downloadHandler = new DownloadHandlerBuffer();
            ww.SetRequestHeader("Authorization", editor_Token);//编辑器token
            ww.SetRequestHeader("userType", "client_professional");
            yield return ww.SendWebRequest();
            if (ww.isNetworkError || ww.isHttpError)
            {
                Debug.Log(ww.error);
            }
            else
            {
                Debug.Log(url + "---customInfo:" + ww.downloadHandler.text);
                Dictionary<string, object> getstringdata1 = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.DeserializeObject<Dictionary<string, object>>(ww.downloadHandler.text)["data"].ToString());
                try
                {
                    MonoBehaviour.print("dataToString():" + getstringdata1["customInfo"].ToString());
                    cb?.Invoke(getstringdata1["customInfo"].ToString());

                    // After the callback, the upload-queue head is removed and isUpLoad cleared.
                    // An error from an empty queue is absorbed.
                    _UploadAction.RemoveAt(0);//移除动作
                    isUpLoad = false;//是否在上传
                }
                catch (Exception)
                {

                }
            }
            // Ends the coroutine so the form-based request below does not run in server mode.
            yield break;
        }
        WWWForm form = new WWWForm();
        form.AddField("UUID", UUID);
        form.AddField("customInfo", "");



        using (UnityWebRequest www = UnityWebRequest.Post(url, form))
        {
            www.SetRequestHeader("Authorization", editor_Token);//编辑器token
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("userType", "client_professional");
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
            }
            else
            {
                string ssss = www.downloadHandler.text;
                Debug.Log("customInfo:" + ssss);
                Dictionary<string, object> getstringdata1 = JsonConvert.DeserializeObject<Dictionary<string, object>>(JsonConvert.DeserializeObject<Dictionary<string, object>>(ssss)["data"].ToString());
                try
                {
                    cb?.Invoke(getstringdata1["customInfo"].ToString());
                    _UploadAction.RemoveAt(0);//移除动作
                    isUpLoad = false;//是否在上传
                }
                catch (Exception)
                {

                }
            }
        }
    }
    //上传图片
    private IEnumerator StartUpLoadImage(string url, WWWForm form, int pathIndex, UnityAction action = null)
    {
        // Stores the returned chartlet path in the plane-data slot chosen by pathIndex. Only the
        // thumbnail (4) invokes action, after thumbnailPath is set. Failures also remove the queue
        // head and clear the busy flag, so the queue moves on either way.
        using (UnityWebRequest www = UnityWebRequest.Post(url, form))
        {
            www.SetRequestHeader("Authorization", editor_Token);//编辑器token
            www.downloadHandler = new DownloadHandlerBuffer();
            www.SetRequestHeader("userType", "client_professional");
            yield return www.SendWebRequest();

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.Log(www.error);
                try
                {
                    _UploadAction.RemoveAt(0);//移除动作
                    isUpLoad = false;//是否在上传
                }
                catch (Exception)
                {

                }
            }
            else
            {
                Dictionary<string, object> getstringdata1 = JsonConvert.DeserializeObject<Dictionary<string, object>>(www.downloadHandler.text);
                if (pathIndex == 0)
                {
                    PlaneDataManager.Instance._PlaneData.planeTexture01 = getstringdata1["chartlet"].ToString();
                }
                else if (pathIndex == 1)
                {
                    PlaneDataManager.Instance._PlaneData.planeTexture02 = getstringdata1["chartlet"].ToString();
                }
                else if (pathIndex == 2)
                {
                    PlaneDataManager.Instance._PlaneData.planeTexture03 = getstringdata1["chartlet"].ToString();
                }
                else if (pathIndex == 3)
                {
                    PlaneDataManager.Instance._PlaneData.planeTexture04 = getstringdata1["chartlet"].ToString();
                }
                else if (pathIndex == 4)
                {
                    PlaneDataManager.Instance.thumbnailPath = getstringdata1["chartlet"].ToString();//位移有改变重新开始任务
                    action?.Invoke();
                }

                try
                {
                    _UploadAction.RemoveAt(0);//移除动作
                    isUpLoad = false;//是否在上传
                }
                catch (Exception)
                {

                }
            }
        }
    }
    //下载机库飞机缩略图
    public IEnumerator StartLoadTexture(string url, System.Action<Texture> cb)
    {
        // Thumbnail download with a callback. The texture reaches cb before the download-queue
        // head is removed, so a call made outside the queue still gets its texture, and the
        // removal error on an empty queue is absorbed.
        MonoBehaviour.print("缩略图:" + url);
        using (UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(url))
        {
            yield return uwr.SendWebRequest();
            if (uwr.isHttpError || uwr.isNetworkError)
            {
                Debug.Log(uwr.error);
            }
            else
            {
                try
                {
                    Debug.Log("下载了图片：" + url);
                    Texture2D texture = DownloadHandlerTexture.GetContent(uwr);
                    cb?.Invoke(texture);
                    Resources.UnloadUnusedAssets();
                    _downLoadAction.RemoveAt(0);//移除动作
                    isDownLoad = false;//是否在下载
                }
                catch (Exception)
                {

                }
            }

        }


    }

    #endregion
    #region 退出请求
    /// <summary>
    /// Personal builds return without calling the server, so the token stays valid there. Other
    /// builds send a GET with the old token through GetAdress, which only logs the reply.
    /// </summary>
    public void LogOut(string adress)
    {
        // 家庭版不调用服务器登出接口，保持 token 不失效
        if (isPersonal)
        {
            Debug.Log("[Logout] 家庭版模式：已按要求跳过登出接口 " + adress);
            return;
        }
        StartCoroutine(GetAdress(adress));
    }
    public IEnumerator GetAdress(string adress)
    {
        UnityWebRequest webRequest = UnityWebRequest.Get(adress);
        webRequest.SetRequestHeader("Authorization", token);//原票据
        webRequest.SetRequestHeader("userType", "client_professional");
        yield return webRequest.SendWebRequest();//等待返回数据
        if (webRequest.isHttpError || webRequest.isNetworkError)//返回数据有误
        {
            print("错误地址：" + adress + "错误信息：" + webRequest.error);
            showTip = true;
            returnInfo = "连接失败，请检查网络设置是否正确连接";
        }
        else
        {
            string text = webRequest.downloadHandler.text.ToString();//返回数据
            print(adress + "----" + text);
        }
    }
    public void RequireLogout(string adress)
    {
        // FixedUpdate calls this every ten seconds for version 1. It posts the account through the
        // form-based Get, so the reply passes through MedalDataChange, and it does nothing while
        // username or the address is empty.
        if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(adress))
        {
            return;
        }
        WWWForm form = new WWWForm();
        form.AddField("account", username);
        StartCoroutine(Get(adress, form, 0));
    }
    #endregion

    float checkTimer;
    public float requireTimer;
    /// <summary>
    /// Inside FixedUpdate, Time.deltaTime returns the fixed step, so every timer here advances by
    /// the physics step that LoadPhysicsConfig may change.
    /// </summary>
    void FixedUpdate()
    {
        requireTimer += Time.fixedDeltaTime;//退出时间 客户端原票据

        // The timer restarts every ten seconds for all versions, but only version 1 sends the
        // presence request.
        if (requireTimer > 10f)
        {
            requireTimer = 0;
            if (version == 1)
            {
                RequireLogout(Adress.RequireLogout);
            }
        }
        // Both queues are checked each fixed step, so at most one upload and one download start
        // per step, and none while the previous one is still marked busy.
        checkUPloadquene();//判断上传队列
        checkDownloadquene();//判断下载队列
        #region 状态查询
        if (StaticHolder.isOpenCheckState)
        {
            checkTimer += Time.fixedDeltaTime;
            if (checkTimer > 10f)
            {
                checkTimer = 0;
                SNUserName sn = new SNUserName();
                sn.username = username;
                StartCoroutine(CheckVersionState(Adress.verifyAccount, JsonUtility.ToJson(sn), 0));
            }
        }
        else
        {
            // The timer is reset while polling is off, so turning polling on waits a full ten
            // seconds before the first request.
            checkTimer = 0f;
        }

        #endregion
        if (showCodeTime)//获取验证码的提示
        {
            codeTime += Time.deltaTime;
            // Example: 12.4 seconds in, the buttons show 60 − 12 = 48.
            if (codeTime < 60)
            {
                for (int i = 0; i < allCodeBtn.Length; i++)
                {
                    if (allCodeBtn[i] != null)
                    {
                        allCodeBtn[i].GetComponent<Button>().interactable = false;
                        allCodeBtn[i].transform.GetChild(0).GetComponent<Text>().text = (60 - (int)codeTime).ToString();
                    }
                }
            }
            else
            {
                codeTime = 0;
                for (int i = 0; i < allCodeBtn.Length; i++)
                {
                    if (allCodeBtn[i] != null)
                    {
                        allCodeBtn[i].GetComponent<Button>().interactable = true;
                        allCodeBtn[i].transform.GetChild(0).GetComponent<Text>().text = "获取验证码";
                    }
                }
                showCodeTime = false;
            }
        }

        if (tip != null)
        {
            if (showTip)//提醒字符开关
            {
                tipTimer += Time.fixedDeltaTime;
                // tipTimer keeps running while showTip stays on, so a new tip raised during
                // display does not restart the two seconds, though ShowTip writes the latest
                // returnInfo on each step.
                if (tipTimer < 2f)
                {
                    ShowTip();
                }
                else
                {
                    tipTimer = 0f;
                    DisShowTip();
                    showTip = false;
                }
            }
        }
    }


    #region 状态查询提示

    /// <summary>
    /// Set by the base and advanced prompts, so statePromptSure returns to login even when no
    /// StaticHolder status is "1".
    /// </summary>
    public bool isOpenBasePrompt = false;
    public void OpenBasePrompt()//打开提示
    {
        Exitprompt.SetActive(true);

        isOpenBasePrompt = true;
        ExitPromptText.text = "基础版服务已到期\n点击确认退出";
    }
    public void OpenAdvancePrompt()//打开提示
    {
        Exitprompt.SetActive(true);

        isOpenBasePrompt = true;
        ExitPromptText.text = "进阶版服务已到期\n点击确认退出";
    }
    /// <summary>
    /// Picks the message with the same order of checks as CheckVersionState. When none matches, the
    /// prompt opens with its previous text.
    /// </summary>
    public void OpenPrompt()//打开提示
    {
        Exitprompt.SetActive(true);
        if (StaticHolder.status == "1")
        {
            ExitPromptText.text = "账号已到期\n点击确认退出";
        }
        else if (StaticHolder.serviceStatus == "1" && StaticHolder.versionState == 0)
        {
            ExitPromptText.text = "基础版服务已到期\n点击确认退出";
        }
        else if (StaticHolder.advancedStatus == "1" && StaticHolder.versionState == 1)
        {
            ExitPromptText.text = "进阶版服务已到期\n点击确认退出";
        }
    }
    public void statePromptSure()
    {
        // Returns to the login scene when any expiry condition or isOpenBasePrompt holds, and only
        // account expiry also turns polling off. versionState is then set to -1 and the prompt
        // hidden, so the service checks that need 0 or 1 stop matching.
        if (StaticHolder.status == "1")
        {
            StaticHolder.isOpenCheckState = false;
            SceneLoader.Instance.LoadScene(SceneEnum.Login);
        }
        else if (StaticHolder.serviceStatus == "1" && StaticHolder.versionState == 0)
        {
            SceneLoader.Instance.LoadScene(SceneEnum.Login);
        }
        else if (StaticHolder.advancedStatus == "1" && StaticHolder.versionState == 1)
        {
            SceneLoader.Instance.LoadScene(SceneEnum.Login);
        }
        else if (isOpenBasePrompt)
        {
            isOpenBasePrompt = false;
            SceneLoader.Instance.LoadScene(SceneEnum.Login);
        }

        StaticHolder.versionState = -1;
        Exitprompt.SetActive(false);
    }
    #endregion




    #region PhysicsConfig

    [Header("文件")]
    public string fileName = "physic.txt";
    [Header("默认值（文件缺失或解析失败时使用）")]
    public int defaultSolverIterations = 6;
    public int defaultSolverVelocityIterations = 1;
    [Tooltip("单位：秒。0.02 = 50Hz，0.0166667 = 60Hz")]
    public float defaultFixedTimestep = 0.02f;
    [Tooltip("是否把 FixedTimestep 写回 Time.fixedDeltaTime，关掉则只读不应用")]
    public bool applyFixedTimestep = true;

    [Header("行为")]
    [Tooltip("全局值不影响已创建的刚体，需逐个刷；若你在 Inspector 单独调过某些刚体，关掉它")]
    public bool applyToExistingRigidbodies = true;

    [Tooltip("运行中按此键热重载文件，不需要就设成 None")]
    public KeyCode reloadKey = KeyCode.F5;
    public bool loadOnStart = true;

    // 优先从 persistentDataPath 读（可写目录），方便出包后改配置
    [Tooltip("优先读 persistentDataPath 下的同名文件（可写），读不到再退回 StreamingAssets")]
    public bool preferPersistentDataPath = false;

    [SerializeField] private float currentFixedTimestep;
    [Header("运行时状态（只读）")]
    [SerializeField] private int currentSolverIterations;
    [SerializeField] private int currentSolverVelocityIterations;
    [SerializeField] private string loadedFromPath;

    /// <summary>
    /// Read-only views of the values applied by the last LoadPhysicsConfig.
    /// </summary>
    public float FixedTimestep => currentFixedTimestep;
    public int SolverIterations => currentSolverIterations;
    public int SolverVelocityIterations => currentSolverVelocityIterations;

    /// <summary>
    /// Starts from the inspector defaults, lets the config file override them, clamps the result
    /// and applies it to Physics. It can also write Time.fixedDeltaTime and update existing
    /// rigidbodies, then records what was applied. Awake runs it when loadOnStart is set, and every
    /// scene load runs it again.
    /// </summary>
    public void LoadPhysicsConfig()
    {
        int posIter = defaultSolverIterations;
        int velIter = defaultSolverVelocityIterations;
        float step = defaultFixedTimestep;

        string tempPath = null;

        // A persistent file, when present, is used alone. The StreamingAssets file is not read as
        // well, so keys missing from the persistent file keep their defaults.
        if (preferPersistentDataPath)
        {
            string p = Path.Combine(Application.persistentDataPath, fileName);
            if (File.Exists(p))
            {
                tempPath = p;
                ParseFile(p, ref posIter, ref velIter, ref step);  // 失败就保持默认值
            }
        }

        // tempPath holds the StreamingAssets path even when that file is missing, so
        // loadedFromPath shows where the method looked.
        if (tempPath == null)
        {
            string p = Path.Combine(Application.streamingAssetsPath, fileName);
            tempPath = p;
            if (File.Exists(p))
            {
                ParseFile(p, ref posIter, ref velIter, ref step);
            }
            else
            {
                Debug.LogWarning($"[PhysicsConfig] 未找到 {p}，使用默认值 {posIter}/{velIter}");
            }
        }
        // Iteration counts are kept within 1 to 255, so a file value of 0 becomes 1 and 300
        // becomes 255.
        posIter = Mathf.Clamp(posIter, 1, 255);
        velIter = Mathf.Clamp(velIter, 1, 255);

        Physics.defaultSolverIterations = posIter;
        Physics.defaultSolverVelocityIterations = velIter;
        // The step is kept within 0.0001 to 1 second, so 0 becomes 0.0001 and 2 becomes 1.
        step = Mathf.Clamp(step, 0.0001f, 1f);
        if (applyFixedTimestep)
        {
            Time.fixedDeltaTime = step;
            // The value is read back to catch a write that did not take. Approximately allows for
            // float rounding.
            if (!Mathf.Approximately(Time.fixedDeltaTime, step))
            {
                Debug.LogError($"[PhysicsConfig] 写入失败！期望 {step}，实际 {Time.fixedDeltaTime}，可能有其他脚本在覆盖");
            }
        }
        else
        {
            Debug.LogWarning("[PhysicsConfig] applyFixedTimestep=false，FixedTimestep 只读不应用");
        }

        // Physics defaults apply only to bodies created later, so existing ones are updated one by
        // one here.
        if (applyToExistingRigidbodies)
        {
            foreach (Rigidbody rb in FindObjectsOfType<Rigidbody>())
            {
                rb.solverIterations = posIter;
                rb.solverVelocityIterations = velIter;
            }
        }

        currentSolverIterations = posIter;
        currentSolverVelocityIterations = velIter;
        // When the step is applied, the value read back from Time is recorded instead of the
        // requested one.
        currentFixedTimestep = applyFixedTimestep ? Time.fixedDeltaTime : step;
        loadedFromPath = tempPath;

        Debug.Log($"[PhysicsConfig] {tempPath} -> SolverIterations={posIter}, SolverVelocityIterations={velIter}");
    }
    /// <summary>
    /// Reads key=value lines, skipping blank lines and lines that start with # or //. Only three
    /// keys are recognised, and a later line overrides an earlier one. A read failure logs a
    /// warning and leaves every value unchanged.
    /// </summary>
    private void ParseFile(string path, ref int posIter, ref int velIter, ref float fixedStep)
    {
        string[] lines;
        try { lines = File.ReadAllLines(path); }
        catch (Exception e)
        {
            Debug.LogWarning($"[PhysicsConfig] 读取失败 {path}: {e.Message}");
            return;
        }

        foreach (string raw in lines)
        {
            string line = raw.Trim();
            if (line.Length == 0) continue;
            if (line[0] == '#' || line.StartsWith("//")) continue;   // 兼容 # 和 //

            int eq = line.IndexOf('=');
            // Lines without '=' and lines that start with it, such as "=5", are skipped.
            if (eq <= 0) continue;                                    // 格式不对就跳过

            // Example: "Fixed_Timestep = 0.0166 # 60Hz" gives the key fixedtimestep and the value
            // "0.0166".
            string key = NormalizeKey(line.Substring(0, eq));
            string rawValue = StripComment(line.Substring(eq + 1));
            if (key.Length == 0 || rawValue.Length == 0) continue;

            if (key == "defaultsolveriterations")
            {
                TryParseInt(rawValue, defaultSolverIterations, ref posIter, key);
            }
            else if (key == "defaultsolvervelocityiterations")
            {
                TryParseInt(rawValue, defaultSolverVelocityIterations, ref velIter, key);
            }
            else if (key == "fixedtimestep")
            {
                TryParseFloat(rawValue, defaultFixedTimestep, ref fixedStep, key);
            }
        }
    }
    // 带回退值的 Parse：解析失败时打印警告，值保持不变（即回退到默认值）
    private static void TryParseFloat(string raw, float fallback, ref float target, string key)
    {
        // The invariant culture makes the dot the decimal separator, so "0.02" parses and "0,02"
        // does not. On failure target keeps its current value, which may come from an earlier line
        // rather than the default named in the warning.
        if (float.TryParse(raw, NumberStyles.Float, CultureInfo.InvariantCulture, out float v))
        {
            target = v;
        }
        else
        {
            Debug.LogWarning($"[PhysicsConfig] {key} 的值 \"{raw}\" 不是数字（请用英文小数点），回退为 {fallback}");
        }
    }

    private static void TryParseInt(string raw, int fallback, ref int target, string key)
    {
        // Same rules as TryParseFloat, for integers only. "6.5" is rejected and the current value
        // is kept.
        if (int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v))
        {
            target = v;
        }
        else
        {
            Debug.LogWarning($"[PhysicsConfig] {key} 的值 \"{raw}\" 不是整数，回退为 {fallback}");
        }
    }

    // 大小写 + 下划线/连字符不敏感，避免 physic.txt 里 key 大小写不一带来的匹配失败
    // 例如 "Default-Solver_Iterations" / "DEFAULTSOLVERITERATIONS" 都会变成 "defaultsolveriterations"
    private static string NormalizeKey(string key)
    {
        // Every character that is not a letter or digit is dropped, spaces included, so "fixed
        // timestep" also matches.
        var sb = new System.Text.StringBuilder(key.Length);
        foreach (char c in key)
        {
            if (char.IsLetterOrDigit(c)) sb.Append(char.ToLowerInvariant(c));
        }
        return sb.ToString();
    }

    private static string StripComment(string v)
    {
        // The value is cut at the first # and then at the first //, then trimmed, so "12 # note"
        // gives "12". A value that itself contains # is cut at that point.
        int hash = v.IndexOf('#');
        if (hash >= 0) v = v.Substring(0, hash);
        int dbl = v.IndexOf("//", StringComparison.Ordinal);
        if (dbl >= 0) v = v.Substring(0, dbl);
        return v.Trim();
    }
    #endregion

    private void Awake()
    {
        // The sceneLoaded handler reapplies the file after each load. When
        // applyToExistingRigidbodies is set, this also resets the new scene's rigidbodies to the
        // file's values.
        if (loadOnStart)
        {
            LoadPhysicsConfig();
        }

        SceneManager.sceneLoaded += (s, m) => LoadPhysicsConfig();
    }
    /// <summary>
    /// Sets the mode flags from ProjectSettingInit.projectEnum, maps them to a version, overrides
    /// base addresses and endpoints for the mode, makes this object the persistent Instance and
    /// then loads the Login scene. The address steps must keep their order: base addresses first,
    /// then InitAdress, then the endpoints that must differ from what InitAdress builds.
    /// </summary>
    void Start()
    {
        //项目为家用版或联网版或离线机库版

        switch (ProjectSettingInit.projectEnum)
        {
            // Each case sets all six flags, so nothing carries over between cases. A projectEnum
            // with no case leaves the flags as they were.
            case ProjectEnum.None:
                {
                    isPersonal = false;
                    isDepartmentMode = false;
                    isServer = false;
                    isManageMode = false;
                    isLocalHangar = true;
                    isProDLC = false;
                    break;
                }
            case ProjectEnum.PersonalFTD:
                {
                    isPersonal = true;
                    isDepartmentMode = false;
                    isServer = false;
                    isManageMode = false;
                    isLocalHangar = false;
                    isProDLC = false;
                    break;
                }
            case ProjectEnum.ProDepartment:
                {
                    isPersonal = false;
                    isDepartmentMode = true;
                    isServer = false;
                    isManageMode = false;
                    isLocalHangar = false;
                    isProDLC = false;
                    break;
                }
            case ProjectEnum.Server:
                {
                    isPersonal = false;
                    isDepartmentMode = false;
                    isServer = true;
                    isManageMode = false;
                    isLocalHangar = false;

                    isProDLC = false;
                    break;
                }
            case ProjectEnum.ThirdParty:
                {
                    isPersonal = false;
                    isDepartmentMode = false;
                    isServer = false;
                    isManageMode = true;
                    isLocalHangar = false;

                    isProDLC = false;
                    break;
                }
            case ProjectEnum.MiracleFactoryDLC:
                {
                    isPersonal = false;
                    isDepartmentMode = false;
                    isServer = false;
                    isManageMode = false;
                    isLocalHangar = false;
                    isProDLC = true;
                    break;
                }
        }
        // Checked in this order, so only personal, department and server get 1, 2 and 3. None,
        // ThirdParty and MiracleFactoryDLC all get 0.
        if (isPersonal)
        {
            uSUSB.version = 1;
            version = 1;
        }
        else if (isDepartmentMode)
        {
            uSUSB.version = 2;
            version = 2;
        }
        else if (isServer)
        {
            uSUSB.version = 3;
            version = 3;
        }
        else
        {
            uSUSB.version = 0;
            version = 0;
        }

        if (StaticHolder.projectEnum == ProjectEnum.None)//飞机智造
        {
            Adress.upload_planPath = Adress.Editor_IpAddressPro + "/system/file/planPath";
            Adress.getPlanPathByAccount = Adress.Editor_IpAddressPro + "/system/file/getPlanPathByAccount";
        }

        // IpAddress is replaced before InitAdress, so every endpoint built from it uses the new
        // base.
        if (isDepartmentMode)//旧版企业版
        {
            //实训专业版 登陆接口更新账户信息接口
            Adress.IpAddress = "https://hub-one.example/dev-api/vue/";
            Adress.GetSettingslist = Adress.Editor_IpAddress + "/system/settings/listPracticeSettings";
            Adress.AddSettingslist = Adress.Editor_IpAddress + "/system/settings";
            Adress.DeleteSettingslist = Adress.Editor_IpAddress + "/system/settings/delPracticeSettings";
            Adress.AddGradelist = Adress.Editor_IpAddress + "/system/grade";
            Adress.AddSecondGrade = Adress.Editor_IpAddress + "/system/grade/editGrade";
            Adress.GetGradelist = Adress.Editor_IpAddress + "/system/grade/listAircraftGrade";
            Adress.DeleteGradelist = Adress.Editor_IpAddress + "/system/grade/del";
            Adress.GetLocalHangarlist = Adress.Editor_IpAddress + "/system/plane/listPlan";

            InitAdress();
        }

        if (isProDLC)
        {
            Adress.Editor_IpAddressPro = "https://hub-two.example/dev-api";//专业版服务器
            Adress.GetSettingslist = Adress.Editor_IpAddressPro + "/system/settings/listPracticeSettings";
            Adress.AddSettingslist = Adress.Editor_IpAddressPro + "/system/settings";
            Adress.DeleteSettingslist = Adress.Editor_IpAddressPro + "/system/settings/delPracticeSettings";
            Adress.AddGradelist = Adress.Editor_IpAddressPro + "/system/grade";
            Adress.AddSecondGrade = Adress.Editor_IpAddressPro + "/system/grade/editGrade";
            Adress.GetGradelist = Adress.Editor_IpAddressPro + "/system/grade/listAircraftGrade";
            Adress.DeleteGradelist = Adress.Editor_IpAddressPro + "/system/grade/del";
            Adress.GetLocalHangarlist = Adress.Editor_IpAddressPro + "/system/plane/listPlan";

            InitAdress();
        }

        // The hangar endpoints are overwritten after InitAdress, which would otherwise set them
        // back to the service paths.
        if (isManageMode)
        {
            Adress.IpAddress = "https://hub-three.example/dev-api/vue/";
            Adress.Editor_IpAddress = "https://hub-three.example/dev-api";//个人版服务器
            Adress.Editor_IpAddressPro = "https://hub-three.example/dev-api";
            InitAdress();
            Adress.EEditorProfessional_getHangarByUUID = Adress.Editor_IpAddressPro + "/system/plane/listPlane";
            Adress.EEditorProfessional_upload_planeInfo = Adress.Editor_IpAddressPro + "/system/plane/addPlane";
            Adress.EEditorProfessional_delete_planeInfo = Adress.Editor_IpAddressPro + "/system/plane/delPlane";
            Adress.EditorPersonal_getHangarByUUID = Adress.Editor_IpAddress + "/system/plane/listPlane";
            Adress.EditorPersonal_upload_planeInfo = Adress.Editor_IpAddress + "/system/plane/addPlane";
            Adress.EEditorProfessional_SentImportPlanes = Adress.Editor_IpAddressPro + "/system/plane/importPlane";
        }

        // InitAdress is not called in server mode, so only the endpoints set in this block change.
        // Removing OnUsbLogin before adding it keeps it subscribed once even if Start runs again.
        if (isServer)
        {
            Adress.Editor_IpAddressPro = "https://hub-four.example/dev-api";//专业版服务器
            Adress.Editor_IpAddress = "https://hub-four.example/dev-api";//个人版服务器

            Adress.EditorProfessional_login = Adress.Editor_IpAddressPro + "/professional/login";      //登陆接口
            Adress.EEditorProfessional_getInfo = Adress.Editor_IpAddressPro + "/professional/getInfo"; //更新账户信息接口
            Adress.GetLocalHangarlist = Adress.Editor_IpAddressPro + "/system/plane/listPlan";

            Adress.EditorProfessional_customInfo = Adress.Editor_IpAddressPro + "/initial/account/updateCustomInfo";            // 获取星星数量接口
            Adress.verifyAccount = Adress.Editor_IpAddressPro + "/professional/verifyAccount";//注册账号
            Adress.upload_planPath = Adress.Editor_IpAddress + "/system/file/planPath";
            Adress.getPlanPathByAccount = Adress.Editor_IpAddress + "/system/file/getPlanPathByAccount";

            var functionCenter = PersistentSingleton<FunctionCenter>.Instance;
            functionCenter.OnUpdateUserInfo -= OnUsbLogin;
            functionCenter.OnUpdateUserInfo += OnUsbLogin;
        }
        if (isPersonal)
        {
            Adress.IpAddress = "https://hub-one.example/dev-api/vue/";//家用版接口 激活码系统
            InitAdress();
            // Signout is overwritten after InitAdress so that InitAdress does not replace it.
            Adress.Signout = Adress.Editor_IpAddress + "/logout"; //退出接口
        }
        // The earlier instance's game object is destroyed, so only one set of timers and queues
        // keeps running.
        if (Instance != null)//解决内存泄漏
        {
            Destroy(Instance.gameObject);
        }
        Instance = this;
        // Passing the component keeps its whole game object across scene loads.
        DontDestroyOnLoad(this);
        QualitySettings.SetQualityLevel(5, true);

        try
        {
            quality = PlayerPrefs.GetInt("Quality");
        }
        catch
        {
            PlayerPrefs.SetInt("Quality", 1);
            quality = 1;
        }

        //初始化日志
        bool iswrite = true;

        Logger.Initialize(iswrite);
        isUpLoad = false;//上传队列初始化
        // The queues are created here, so UpLoadTexture and UpLoadCustomInfo must not be called
        // before Start. The queue checks in FixedUpdate skip while the lists are null.
        _UploadAction = new List<Action>();
        isDownLoad = false;//下载队列初始化
        _downLoadAction = new List<Action>();
        //配置改修接口，使其他场景能执行相关操作        
        FunctionCenter.Instance.postPlaneData += PostPlaneDataForDelegateCenter;
        FunctionCenter.Instance.uploadTexture += UpLoadTextureForDelegateCenter;
        FunctionCenter.Instance.initThumbnailItem += InitThumbnailItemForDelegateCenter;

        // The Login scene is loaded last, after the flags, endpoints and queues are ready.
        SceneManager.LoadScene(SceneEnum.Login);
    }



    private void OnUsbLogin(string t, string r, string u)
    {
        // Server-mode login coming from FunctionCenter. The same ticket becomes both the old token
        // and the editor token before the main page loads.
        token = t;
        editor_Token = t;
        username = u;
        // 切换到主页
        SceneLoader.Instance.LoadScene(SceneEnum.MainPage);
    }
    /// <summary>
    /// 销毁时解除委托绑定，避免委托中仍然引用已经销毁的对象。
    /// </summary>
    void OnDestroy()
    {
        //移除之前绑定的方法
        try
        {
            // The empty catch lets destruction continue even if unsubscribing throws.
            FunctionCenter.Instance.postPlaneData -= PostPlaneDataForDelegateCenter;
            FunctionCenter.Instance.uploadTexture -= UpLoadTextureForDelegateCenter;
            FunctionCenter.Instance.initThumbnailItem -= InitThumbnailItemForDelegateCenter;
        }
        catch
        {

        }


    }
    public void OnApplicationQuit()
    {
    }

    public DLCButtonBuilder GetDLCButtonBuilder()
    {
        // Unity's == null also treats a destroyed builder as missing, so after a scene change the
        // new scene's builder is looked up again.
        if (dLCButtonBuilder == null)
        {
            dLCButtonBuilder = FindObjectOfType<DLCButtonBuilder>();
        }
        return dLCButtonBuilder;
    }

    public static List<DLCItem> GetDLCList()
    {

        // Scans the PATH folder under Application.dataPath.
        return GetDLCList(Application.dataPath + "/PATH");
    }

    public static List<DLCItem> GetDLCList(string pathDirPath)
    {
        // Expected layout: PATH/<folder containing
        // CompetitionSimulation>/<name>_Data/StreamingAssets/DLCInfo.txt with DLCKey: and DLCName:
        // lines, plus an optional DLCImage.png. Folders missing any part, or with an empty key or
        // name, are skipped, and an empty or missing PATH gives an empty list.
        List<DLCItem> tmplist = new List<DLCItem>();

        if (string.IsNullOrEmpty(pathDirPath)) return tmplist;

        DirectoryInfo dir = new DirectoryInfo(pathDirPath);
        if (dir == null || !dir.Exists)
        {
            Debug.LogWarning("未找到 PATH 目录：" + pathDirPath);
            return tmplist;
        }

        // 只处理 PATH 目录下直接的仿真子文件夹（通常命名为 CompetitionSimulation_*）
        DirectoryInfo[] simulationFolders = dir.GetDirectories();
        foreach (DirectoryInfo simulationFolder in simulationFolders)
        {
            if (!simulationFolder.Name.Contains("CompetitionSimulation"))
                continue;

            string softName = simulationFolder.Name;

            // 找到 <仿真名>/<某个>_Data/StreamingAssets 路径
            string[] dataDirs = Directory.GetDirectories(simulationFolder.FullName, "*_Data");
            // When several *_Data folders exist, only the first one returned is used.
            if (dataDirs.Length == 0)
                continue;

            string streamingPath = Path.Combine(dataDirs[0], "StreamingAssets");
            string dlcInfoPath = Path.Combine(streamingPath, "DLCInfo.txt");
            if (!File.Exists(dlcInfoPath))
                continue;

            string dlcKey = "";
            string dlcName = "";

            // 从 DLCInfo.txt 读取 Key / Name
            string[] lines = File.ReadAllLines(dlcInfoPath);
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                // Prefixes are matched regardless of case and later lines win, so "dlckey:  ABC "
                // gives ABC.
                if (line.StartsWith("DLCKey:", StringComparison.OrdinalIgnoreCase))
                {
                    dlcKey = line.Substring("DLCKey:".Length).Trim();
                }
                else if (line.StartsWith("DLCName:", StringComparison.OrdinalIgnoreCase))
                {
                    dlcName = line.Substring("DLCName:".Length).Trim();
                }
            }

            if (string.IsNullOrEmpty(dlcKey) || string.IsNullOrEmpty(dlcName))
                continue;

            // 读取 DLC 图标
            Texture2D dlcTexture = null;
            string texturePath = Path.Combine(streamingPath, "DLCImage.png");

            try
            {
                if (File.Exists(texturePath))
                {
                    byte[] fileData = File.ReadAllBytes(texturePath);
                    // LoadImage replaces the 2x2 size with the image's own size. A missing or
                    // unreadable image leaves the texture null, but the item is still added.
                    dlcTexture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                    dlcTexture.LoadImage(fileData);
                }
                else
                {
                    Debug.LogWarning("DLC 缺少图标文件：" + texturePath);
                }
            }
            catch (Exception ex)
            {
                Debug.LogWarning("DLC 图标读取失败：" + texturePath + " -> " + ex.Message);
            }

            // Local items get fixed texts for status, expiry and key state; the server's DLC data
            // is kept separately in _DLCItemList.
            tmplist.Add(new DLCItem
            {
                softName = softName,
                dlcKey = dlcKey,
                dlcName = dlcName,
                texture = dlcTexture,
                dlcStatus = "正常",
                expireDate = "永久有效",
                keyStatus = "未知"
            });
        }

        return tmplist;
    }



    //显示提示框
    public void ShowTip()
    {
        // Called every fixed step while the tip is on. Empty text and replies containing "One
        // record is expected" are skipped, so the tip stays hidden or keeps its previous text.
        if (string.IsNullOrEmpty(returnInfo))
        {
            return;
        }
        if (returnInfo.Contains("One record is expected"))
        {
            return;
        }
        tip.transform.GetChild(0).GetComponent<Text>().text = returnInfo;
        tip.SetActive(true);
    }
    //隐藏提示框
    void DisShowTip()
    {

        // Hides the tip. FixedUpdate lowers showTip at the same time.
        tip.SetActive(false);
    }
    //检查上传队列
    void checkUPloadquene()
    {
        // Runs the head action without removing it; the coroutine it starts removes index 0 when
        // it ends. isUpLoad stays true until then, so no second upload starts in the meantime.
        if (_UploadAction == null)
        {
            return;
        }
        if (!isUpLoad)
        {
            if (_UploadAction.Count == 0)//检查队列是否有任务
            {
                return;
            }
            else
            {
                isUpLoad = true;
                _UploadAction[0]();
            }
        }

    }
    //检查下载队列
    void checkDownloadquene()
    {
        // Same pattern as the upload queue. The callback-based StartLoadTexture removes the head
        // and clears isDownLoad after a successful download.
        if (_downLoadAction == null)
        {
            return;
        }

        if (!isDownLoad)
        {
            if (_downLoadAction.Count == 0)//检查队列是否有任务
            {
                return;
            }
            else
            {
                isDownLoad = true;
                _downLoadAction[0]();
            }
        }
    }


}
