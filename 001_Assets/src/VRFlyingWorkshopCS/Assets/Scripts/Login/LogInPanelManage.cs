/*
 * Drives the login panel. For the project kinds that sign in automatically, it reads a cached
 * uuId.json and jumps to the main page; otherwise it shows the login form. Sign-in, registration,
 * verification-code and password-reset requests go through NetworkManager coroutines. Start finds
 * NetworkManager if needed, then calls Initial, which hides the first three child panels and runs
 * GetInfo; for versions 0 and 2 it then applies the remember-password and auto-login preferences
 * from PlayerPrefs. Small setter methods copy input into netManager's loginuser, registeruser and
 * fogotPassworduser objects. The action methods validate those values and send requests, and the
 * ...Invoke methods compare netManager.returnInfo with an exact success message. A validation
 * failure puts a message in returnInfo and sets showTip.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Text.RegularExpressions;
using DG.Tweening;
using UnityEngine.Android;
using System;

/// <summary>
/// Shape of uuId.json as read by JsonUtility. Field names must match the JSON keys; keys missing
/// from the file leave fields at their defaults (null strings, false).
/// </summary>
[Serializable]
public class UUID
{
    public string username;
    public string password;
    public string uuId;
    public string token;
    public string phone;
    public bool isWechatBound;
    public string wechatOpenid;
    public string wechatUnionid;
    public bool isVR;
}

[Serializable]
public class AutoLoginData
{
    public string userAccount;
    public string password;
}
public class LogInPanelManage : MonoBehaviour
{
    public string uuId;
    public string token;
    public GameObject loginPanel;
    /// <summary>
    /// Static, so it survives scene reloads; once true, Start skips its auto-login branch for the
    /// rest of the process.
    /// </summary>
    public static bool isLog = false;
    public GameObject[] allCodeBtn;
    public NetworkManager netManager;
    float awaitTime = 0.0f;
    public string uuidPath = "";
    public string tokenPath = "";
    public Toggle rememberPasswordToggle;
    public Toggle autoLoginToggle;
    public InputField phoneText;
    public InputField passwordText;
    public InputField[] RegisterIF;
    public InputField[] FogotPasswordIF;
    /// <summary>
    /// Filled by GetInfo from uuId.json. EditorLog and AutoLog build their own local EditorUser
    /// instead of using this one.
    /// </summary>
    public EditorUser editorUser = new EditorUser();
    public GameObject securityMask;
    public GameObject tip;
    public void GetInfo()
    {
        // uuidPath is set for every project kind, though only the kinds listed below read the
        // file.
        uuidPath = Application.streamingAssetsPath + "/uuId.json"; //UUid 
        if (StaticHolder.projectEnum == ProjectEnum.IHMI||StaticHolder.projectEnum==ProjectEnum.RRYLSIM||StaticHolder.projectEnum==ProjectEnum.NetworkTraining)
        {
            netManager.serverpath = Adress.Editor_IpAddress;
            print("netManager.serverpath:" + netManager.serverpath);
            // Any failure in this block, such as a missing file or unparsable JSON, is logged and
            // no scene change happens, so the panels stay as Initial left them.
            try
            {
                UUID uuidWrap = new UUID();
                uuidWrap = JsonUtility.FromJson<UUID>(File.ReadAllText(uuidPath));
                uuId = uuidWrap.uuId;
                netManager.editor_Token = uuidWrap.token;
                editorUser.username = uuidWrap.username;
                editorUser.password = uuidWrap.password;

                netManager.uSUSB.checkUSBDog();
                editorUser.snCode = netManager.uSUSB.SNCode;
                netManager.username = uuidWrap.username;
                netManager.phone = uuidWrap.phone;
                // The openid is read first because the bound flag depends on it: a file with
                // isWechatBound true but an empty or missing openid gives isWechatBound false.
                netManager.wechatOpenid = uuidWrap.wechatOpenid ?? "";
                // 自动登录时严格按 openid 同步，不能只依赖本地 json 的旧缓存。
                netManager.isWechatBound = uuidWrap.isWechatBound && !string.IsNullOrEmpty(netManager.wechatOpenid);
                netManager.wechatUnionid = uuidWrap.wechatUnionid ?? "";
                Debug.Log("[Login] 微信绑定状态：" + (netManager.isWechatBound ? "已绑定" : "未绑定"));
    
            // The token is stored both on the instance (editor_Token) and in the static
            // NetworkManager.token before the scene load is requested.
            NetworkManager.token = uuidWrap.token;
                //界面跳转
                SceneLoader.Instance.LoadScene(SceneEnum.MainPage, GetImageIndexBySceneIndex(1));
                print("getuser");
                WWWForm form = new WWWForm();
                form.AddField("userPhone", netManager.phone);
            }
            catch (Exception e)
            {
                Debug.LogError("[Login] 读取/解析 uuId.json 失败，无法自动登录：" + e.Message + " | 路径=" + uuidPath);
            }
        }
        else
        {
            // Other project kinds use the other server address and wait for a manual login.
            netManager.serverpath = Adress.Editor_IpAddressPro;
            loginPanel.SetActive(true);
        }
    }
    private void Awake()
    {
        StaticHolder.isDownLoadedPlane=false;
    }
    /// <summary>
    /// Maps a scene index to a loading-image index: 0 or 1 gives 0, 2 gives 1, 3 or 5 gives 2, 4
    /// gives 3, and anything else gives 0. Both callers pass 1, so they get 0.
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
        return 0;
    }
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
        // Only project kinds outside the automatic uuId.json login store the auto-login preference
        // here.
        if(StaticHolder.projectEnum != ProjectEnum.IHMI && StaticHolder.projectEnum != ProjectEnum.RRYLSIM && StaticHolder.projectEnum != ProjectEnum.NetworkTraining)
        {
            if (autoLogin)
            {
                print("autoLogin");
                // Setting isLog when the toggle is enabled makes Start skip its auto-login branch
                // for the rest of this process.
                isLog = true;
                PlayerPrefs.SetInt("AutoLogin", 1);
            }
            else
            {
                PlayerPrefs.SetInt("AutoLogin", 0);
            }
        }
      
    }
    void Start()
    {
        if (netManager == null)
        {
            // The lookup by GameObject name runs only when no NetworkManager was assigned in the
            // inspector, and the links back to this panel and the tip are set only in that case.
            netManager = GameObject.Find("NetworkManager").GetComponent<NetworkManager>();
            netManager.logManager = this;
            netManager.tip = tip;
            if (StaticHolder.projectEnum == ProjectEnum.IHMI||StaticHolder.projectEnum==ProjectEnum.NetworkTraining)
            {
                netManager.allCodeBtn = allCodeBtn;

            }
        }
        // Initial runs before the preference handling, so for the automatic project kinds GetInfo
        // has already requested the main-page load by this point.
        Initial();
        if (netManager.version == 0 || netManager.version == 2)
        {
            print("RememberPassWord");
            //读取缓存
            if (PlayerPrefs.GetInt("RememberPassWord") == 1 && PlayerPrefs.GetInt("AutoLogin") == 1 && !isLog)
            {
                isLog = true;
                uuidPath = Application.streamingAssetsPath + "/uuId.json"; //UUid 
                AutoLog();
            }
            //读取账户缓存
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
            // The stored account is copied into the fields only when remember-password is on;
            // otherwise both fields are blanked.
            if (rememberPasswordToggle.isOn)
            {
                phoneText.text = PlayerPrefs.GetString("userPhone").ToString();
                passwordText.text = PlayerPrefs.GetString("userpassword").ToString();
            }
            else
            {
                phoneText.text = ""; passwordText.text = "";
            }
        }
    }
    public void Initial()
    {
        //界面跳转
        transform.GetChild(0).gameObject.SetActive(false); transform.GetChild(1).gameObject.SetActive(false); transform.GetChild(2).gameObject.SetActive(false);

        //获取客户端信息
        GetInfo();
    }
    public void Log()
    {
        //判断密码是否符合规则
        Regex pattern = new Regex("^[a-zA-Z0-9_.]{8,20}$");
        if (pattern.IsMatch(passwordText.text))
        {
            WWWForm form = new WWWForm();
            form.AddField("account", phoneText.text);
            form.AddField("password", passwordText.text);
            netManager.username = phoneText.text;
            // Version 0 sends the professional type and versions 1 and 2 the personal type; any
            // other version sends no type field.
            if (netManager.version == 0)
            {
                form.AddField("type", "专业版");
            }
            else if (netManager.version == 1 || netManager.version == 2)
            {
                form.AddField("type", "个人版");
            }
            print("登录");
            StartCoroutine(netManager.Get(Adress.Signin, form, 0));
        }
        else
        {
            netManager.returnInfo = "密码由8-20位字符组成，不能有空格！";
            netManager.showTip = true;
        }
    }
    //教育版登录
    public void EditorLog()
    {
        EditorUser editorUser = new EditorUser();
        editorUser.username = phoneText.text;
        editorUser.password = passwordText.text;
        netManager.username = phoneText.text;
        // The USB dongle SN code is attached only outside manage mode.
        if (!NetworkManager.isManageMode)
        {
            netManager.uSUSB.checkUSBDog();
            editorUser.snCode = netManager.uSUSB.SNCode;
        }

        // Every version other than 0, including 1, uses the personal login endpoint.
        if (netManager.version == 0)
        {
            StartCoroutine(netManager.Get(Adress.EditorProfessional_login, JsonUtility.ToJson(editorUser), 0));
        }
        else
        {
            StartCoroutine(netManager.Get(Adress.EditorPersonal_login, JsonUtility.ToJson(editorUser), 0));
        }
    }
    //退出应用程序
    public void ExitApplication()
    {
        if (StaticHolder.projectEnum == ProjectEnum.IHMI||StaticHolder.projectEnum==ProjectEnum.NetworkTraining)
        {
            netManager.LogOut(Adress.Signout);

            string path = Application.dataPath;
            print(Directory.GetParent(Application.dataPath));
            // Climbs four directory levels above the data folder. For a data path A/B/C/D/E_Data
            // the loop yields D, C, B and finally A, where the executable is started.
            for (int i = 0; i < 4; i++)
            {
                path = Directory.GetParent(path).FullName;
            }

            print(path);
            // 启动器启动失败时也照常退出。
            try { System.Diagnostics.Process.Start(path + "/VRFlyingWorkshopCS.exe"); }
            catch { }
            // Quit is delayed half a second through Invoke, which finds Exit by name, so renaming
            // Exit stops the quit.
            Invoke("Exit", 0.5f);
        }
        else
        {
            Application.Quit();
        }
        
    }
    public void Exit() { Application.Quit(); }

    //自动登录
    public void AutoLog()
    {
        // Uses the credentials LogInvoke saved in PlayerPrefs. Version 1 matches neither branch,
        // so nothing is sent.
        EditorUser editorUser = new EditorUser();
        editorUser.username = PlayerPrefs.GetString("userPhone");
        editorUser.password = PlayerPrefs.GetString("userpassword");
        netManager.username = editorUser.username;
        if (netManager.version == 0)
        {
            if (!NetworkManager.isManageMode)
            {
                netManager.uSUSB.checkUSBDog();
                editorUser.snCode = netManager.uSUSB.SNCode;
            }
            StartCoroutine(netManager.Get(Adress.EditorProfessional_login, JsonUtility.ToJson(editorUser), 0));
        }
        else if (netManager.version == 2)
        {
            if (!NetworkManager.isManageMode)
            {
                netManager.uSUSB.checkUSBDog();
                editorUser.snCode = netManager.uSUSB.SNCode;
            }
            StartCoroutine(netManager.Get(Adress.EditorPersonal_login, JsonUtility.ToJson(editorUser), 0));
        }
    }
    public void LogInvoke()
    {
        // Acts only on this exact success text; any other returnInfo leaves the panel and
        // preferences unchanged.
        if (netManager.returnInfo == "登录成功")
        {
            if (NetworkManager.isLocalHangar)
            {
                // 登录成功后才删除自动登录文件。
                string autoPath = Application.streamingAssetsPath + "/autoLogin.json";
                // Delete errors are swallowed, so a file that cannot be removed never blocks the
                // scene change that follows.
                if (System.IO.File.Exists(autoPath))
                {
                    try
                    {
                        System.IO.File.Delete(autoPath);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            if (DeparmentManage.isServer) {
                // Server departments load build index 3 directly instead of going through
                // SceneLoader.
                SceneManager.LoadScene(3);
            }
            else
            {
                SceneLoader.Instance.LoadScene(SceneEnum.MainPage, GetImageIndexBySceneIndex(1));
            }
            if (rememberPasswordToggle.isOn)
            {               
                PlayerPrefs.SetInt("RememberPassWord", 1);
                if (autoLoginToggle.isOn)
                {
                    PlayerPrefs.SetInt("AutoLogin", 1);
                }
                else
                {
                    PlayerPrefs.SetInt("AutoLogin", 0);
                }
            }
            else
            {
                PlayerPrefs.SetInt("RememberPassWord", 0);
            }
            // Credentials are saved only when remember-password is on, the username is not empty
            // and the password is not null. Turning remember off does not erase values saved
            // earlier.
            if (rememberPasswordToggle.isOn && netManager.loginuser.userName!=""&&netManager.loginuser.password!=null)
            {
                PlayerPrefs.SetString("userPhone", netManager.loginuser.userName);
                PlayerPrefs.SetString("userpassword", netManager.loginuser.password);
            }
            if (StaticHolder.projectEnum != ProjectEnum.IHMI&& StaticHolder.projectEnum != ProjectEnum.NetworkTraining)
            {
                // Activates the first child of this panel's parent for every project kind except
                // IHMI and NetworkTraining.
                transform.parent.transform.GetChild(0).gameObject.SetActive(true);
            }
        }
    }

    public void Register()
    {
        transform.GetChild(1).gameObject.SetActive(false);
        transform.GetChild(2).gameObject.SetActive(true);
        //判断显示单位名称
        if (netManager.version == 0)
        {
            transform.GetChild(2).transform.Find("单位名称").gameObject.SetActive(true);
        }
        else if (netManager.version == 1 || netManager.version == 2)
        {
            transform.GetChild(2).transform.Find("单位名称").gameObject.SetActive(false);
        }

        // The fields are emptied and registeruser is replaced with a fresh User, so values from an
        // earlier attempt do not carry over.
        for (int i = 0; i < RegisterIF.Length; i++) { RegisterIF[i].text = null; }
        netManager.registeruser = new User();

    }
    public void RegisterRequestCodeBtn()
    {
        // Length is checked before the patterns. The third pattern accepts any 11-digit number
        // starting 13, 14, 15, 17, 18 or 19, such as 13912345678, which covers everything the
        // first pattern matches; the second pattern adds numbers starting 16.
        if (netManager.registeruser.userPhone.Length == 11)
        {
            Regex pattern = new Regex("^1[345789][01379]\\d{8}$");
            Regex patte = new Regex("^1[345678][01256]\\d{8}$");
            Regex patt = new Regex(@"^(134[012345678]\d{7}|1[345789][0123456789]\d{8})$");
            bool bo = pattern.IsMatch(netManager.registeruser.userPhone);//优先级高
            bool bo1 = patte.IsMatch(netManager.registeruser.userPhone);
            bool bo2 = patt.IsMatch(netManager.registeruser.userPhone);
            if (bo || bo1 || bo2)
            {
                WWWForm form = new WWWForm();
                form.AddField("userPhone", netManager.registeruser.userPhone);
                if (netManager.version == 0)
                {
                    StartCoroutine(netManager.Get(Adress.EditorProfessional_sendCode, form, 0));
                }
                else if (netManager.version == 1 || netManager.version == 2)
                {
                    StartCoroutine(netManager.Get(Adress.EditorPersonal_sendCode, form, 0));
                }
                // The code countdown starts as soon as the request starts, not when a reply
                // arrives.
                netManager.showCodeTime = true;
            }
            else
            {
                netManager.returnInfo = "请输入有效的手机号！";
                netManager.showTip = true;
            }
        }
        else
        {
            netManager.returnInfo = "请输入有效的手机号！";
            netManager.showTip = true;
        }

    }

    public void Gotit()
    {
        //用户名
        Regex pattern = new Regex("^[a-zA-Z0-9_-]{8,20}$");
        Regex pattern1 = new Regex("^[0-9]{8,20}$");
        if (pattern.IsMatch(netManager.registeruser.userName) && !pattern1.IsMatch(netManager.registeruser.userName))
        {
            // Only the password's length is checked here, not its characters.
            if (netManager.registeruser.password.Length >= 8 && netManager.registeruser.password.Length <= 20)
            {
                if (netManager.registeruser.code.Length == 6)
                {
                    EditorPersonalRegister editorUser = new EditorPersonalRegister();
                    editorUser.oldUserName = netManager.loginuser.userName;
                    editorUser.userName = netManager.registeruser.userName;
                    print("netManager.registeruser.userPetName:"+ netManager.registeruser.userPetName);
                    // The nickname falls back to the account name when none was entered.
                    if (netManager.registeruser.userPetName== "" || string.IsNullOrEmpty(netManager.registeruser.userPetName))
                    {
                        editorUser.nickName = netManager.registeruser.userName;
                    }
                    else
                    {
                        editorUser.nickName = netManager.registeruser.userPetName;
                    }
                    editorUser.oldPassword = netManager.loginuser.password;
                    editorUser.password = netManager.registeruser.password;
                    
                    editorUser.repeatPassword = netManager.registeruser.confirmPassword;
                    editorUser.userPhone = netManager.registeruser.userPhone;
                    editorUser.code = netManager.registeruser.code;
                    // This request always goes to the personal edit-password endpoint, whatever
                    // the version.
                    StartCoroutine(netManager.Get(Adress.EditorPersonal_editPassword, JsonUtility.ToJson(editorUser), 0));
                }
                else
                {
                    netManager.returnInfo = "请输入有效的验证码！";
                    netManager.showTip = true;
                }
            }
            else
            {
                netManager.returnInfo = "密码由8-20位英文字母或数字组成，不能有空格！";
                netManager.showTip = true;
            }
        }
        else
        {
            netManager.returnInfo = "账户名由8-20位英文字母或数字组成，不能纯数字或空格！";
            netManager.showTip = true;
        }
        
    }
    public void GotitInvoke()
    {
        // Copies the new phone and password into loginuser. Initial then hides the panels and runs
        // GetInfo again before the fields are filled with the new account.
        netManager.loginuser.userPhone = netManager.registeruser.userPhone;
        netManager.loginuser.password = netManager.registeruser.password;
        Initial();
        phoneText.text = netManager.registeruser.userName;
        passwordText.text = netManager.loginuser.password;
        // Both toggles are turned off, so the new credentials are not treated as remembered.
        rememberPasswordToggle.isOn = false;
        autoLoginToggle.isOn = false;
    }

    public void OpenLogin()
    {
        transform.GetChild(1).gameObject.SetActive(true);
        transform.GetChild(2).gameObject.SetActive(false);
        transform.GetChild(3).gameObject.SetActive(false);
    }
    public void OpenFogotPassword()
    {
        // Clears the reset fields, then requests the user name bound to the dongle SN code that
        // uSUSB currently holds.
        for (int i = 0; i < FogotPasswordIF.Length; i++) { FogotPasswordIF[i].text = ""; }
        transform.GetChild(1).gameObject.SetActive(false);
        transform.GetChild(2).gameObject.SetActive(false);
        transform.GetChild(3).gameObject.SetActive(true);

        WWWForm form = new WWWForm();
        form.AddField("snNumber", netManager.uSUSB.SNCode);
        StartCoroutine(netManager.Get(Adress.GetUserName, form, 0));
    }
    public void GotItAgain()
    {
        transform.GetChild(1).gameObject.SetActive(true);
        transform.GetChild(2).gameObject.SetActive(false);
        transform.GetChild(3).gameObject.SetActive(false);
    }
    public void FogotPasswordRequestCodeBtn()
    {
        // No separate length check is needed: every alternative in these anchored patterns matches
        // exactly 11 digits.
        Regex pattern = new Regex("^1[345789][01379]\\d{8}$");
        Regex patte = new Regex("^1[345678][01256]\\d{8}$");
        Regex patt = new Regex(@"^(134[012345678]\d{7}|1[345789][0123456789]\d{8})$");
        bool bo = pattern.IsMatch(netManager.fogotPassworduser.userPhone);//优先级高
        bool bo1 = patte.IsMatch(netManager.fogotPassworduser.userPhone);
        bool bo2 = patt.IsMatch(netManager.fogotPassworduser.userPhone);
        if (bo || bo1 || bo2)
        {
            WWWForm form = new WWWForm();
            form.AddField("userPhone", netManager.fogotPassworduser.userPhone);
            StartCoroutine(netManager.Get(Adress.Forgotpassword, form, 0));
            netManager.showCodeTime = true;
        }
        else
        {
            netManager.returnInfo = "请输入有效的手机号！";
            netManager.showTip = true;
        }
    }


    public void ForgotGotit()
    {
        // The password must be 8 to 20 characters and the code exactly 6; only then is the reset
        // form sent.
        if (netManager.fogotPassworduser.password.Length >= 8 && netManager.fogotPassworduser.password.Length <= 20)
        {
            if (netManager.fogotPassworduser.code.Length == 6)
            {
                WWWForm form = new WWWForm();
                form.AddField("userPhone", netManager.fogotPassworduser.userPhone);
                form.AddField("userName", netManager.fogotPassworduser.userName);
                form.AddField("code", netManager.fogotPassworduser.code);
                form.AddField("password", netManager.fogotPassworduser.password);
                if (netManager.version == 0)
                {
                    form.AddField("clientType", "专业版");
                }
                else if (netManager.version == 1||netManager.version==2)
                {
                    form.AddField("clientType", "个人版");
                }
                StartCoroutine(netManager.Get(Adress.forget, form, 0));
            }
            else
            {
                netManager.returnInfo = "请输入有效的验证码！";
                netManager.showTip = true;
            }
        }
        else
        {
            netManager.returnInfo = "密码由8-20英文字母或数字组成，不能有空格！";
            netManager.showTip = true;
        }
    }
    public void ForgotGotitInvoke()
    {
        // Returns to the login panel only on this exact success text.
        if (netManager.returnInfo == "密码修改成功")
        {
            GotItAgain();
        }
    }


    /// <summary>
    /// Login-field callbacks store the typed account and password in netManager.loginuser, which
    /// LogInvoke later saves to PlayerPrefs.
    /// </summary>
    public void LoginGetUserPhone(string phone) { netManager.loginuser.userName = phone; }
    public void LoginGetUserPassword(string password) { netManager.loginuser.password = password; }

    public void RegisterGetPhone(string phone) { netManager.registeruser.userPhone = phone; }
    public void RegisterGetName(string name) { netManager.registeruser.userName = name; }
    /// <summary>
    /// Writes into oldPassword, and RegisterGetuserEmail below writes into unit. The sex callback
    /// stores the dropdown's selected index as a string, such as "0".
    /// </summary>
    public void RegisterGetAccount(string name) { netManager.registeruser.oldPassword = name; }
    public void RegisterGetuserSex(Dropdown labelTxt) { netManager.registeruser.userSex = labelTxt.value.ToString(); }
    public void RegisterGetPassword(string password) { netManager.registeruser.password = password; }
    public void RegisterGetConfirmPassword(string password) { netManager.registeruser.confirmPassword = password; }
    public void RegisterGetCode(string code) { netManager.registeruser.code = code; }
    public void RegisterGetuserEmail(string Email) { netManager.registeruser.unit = Email; }

    /// <summary>
    /// Reset-form callbacks fill netManager.fogotPassworduser, which FogotPasswordRequestCodeBtn
    /// and ForgotGotit read.
    /// </summary>
    public void ForgetGetPhone(string phone) { netManager.fogotPassworduser.userPhone = phone; }
    public void ForgetGetCode(string code) { netManager.fogotPassworduser.code = code; }
    public void ForgetGetPassword(string password) { netManager.fogotPassworduser.password = password; }
    public void ForgetUserName(string userName) { netManager.fogotPassworduser.userName = userName; }

}
