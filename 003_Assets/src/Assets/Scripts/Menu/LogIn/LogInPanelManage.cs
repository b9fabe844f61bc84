/*
 * Runs a login screen with register and forgot-password panels: it validates typed input locally,
 * then hands each request to the shared NetCeShi instance by starting its Get as a coroutine.
 * Small setter methods store typed values in NetCeShi.loginuser, netManager.registeruser and
 * netManager.fogotPassworduser, and the button methods read those objects back to build requests.
 * Validation failures write a message to netManager.returnInfo and set showTip; LogInvoke and
 * ForgotGotitInvoke proceed only when returnInfo holds an exact success string. PlayerPrefs keys
 * RememberPassWord, AutoLogin, userPhone and userpassword carry the remember and auto-login
 * choices between runs.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LogInPanelManage : MonoBehaviour
{
    /// <summary>
    /// Replaced in Start by FindObjectOfType, so any Inspector value is overwritten; every request
    /// and validation method dereferences it.
    /// </summary>
    public NetCeShi netManager;
    float awaitTime;
    // 记住密码 ToggleButton
    public Toggle rememberPasswordToggle;
    //自动登录Toggle
    public Toggle autoLoginToggle;
    /// <summary>
    /// Filled from the saved userPhone in Start when remembering is on, and with the new account
    /// name in GotitInvoke.
    /// </summary>
    public InputField phoneText;                        // 登录界面输入账号
    public InputField passwordText;                        // 登录界面输入密码
    public InputField[] RegisterIF;                        // 注册界面输入框
    public InputField[] FogotPasswordIF;                        // 忘记账号

    //记住密码
    
    public void IfRemember(bool remember)
    {
        // Writes the preference at once on every call, whether or not a login follows; LogInvoke
        // writes the same key again from the toggle after a successful login.
        if (remember == true)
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
        // Same immediate write as IfRemember, for the AutoLogin key.
        if (autoLogin == true)
        {
            PlayerPrefs.SetInt("AutoLogin", 1);
        }
        else
        {
            PlayerPrefs.SetInt("AutoLogin", 0);
        }
    }
    private void Start()
    {
        // Must be found before AutoLog below, which reads netManager.version and starts its
        // coroutine on this component.
        netManager = FindObjectOfType<NetCeShi>();

            // Both keys must be 1; on a first run neither key exists, GetInt returns 0 and no
            // automatic login starts.
            if (PlayerPrefs.GetInt("RememberPassWord") == 1 && PlayerPrefs.GetInt("AutoLogin") == 1)
            {
                AutoLog();
            }
        // The toggles mirror the stored keys; AutoLogin is only applied to its toggle when
        // RememberPassWord is 1.
        if (PlayerPrefs.GetInt("RememberPassWord") == 1)
        {
            rememberPasswordToggle.isOn = true;

            // 记住密码状态下自动登录Toggle的状态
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

        // 如果记住密码Toggle为勾选状态
        // 账号和密码显示本地保存数据
        if (rememberPasswordToggle.isOn) 
        {
            // Fields are prefilled from PlayerPrefs only when the remember toggle ended up on.
            phoneText.text = PlayerPrefs.GetString("userPhone").ToString();
            passwordText.text = PlayerPrefs.GetString("userpassword").ToString();
        }

        netManager = FindObjectOfType<NetCeShi>();
        // Initial runs after any AutoLog call, so the login panels are shown while that request
        // may still be in progress.
        Initial();
    }

    /// <summary>
    /// 跳转到登录界面
    /// </summary>
    public void Initial()
    {
        // Children 0 to 3 are used by index throughout this class, so reordering them in the
        // hierarchy changes which panel each method shows.
        transform.GetChild(0).gameObject.SetActive(true);
        transform.GetChild(1).gameObject.SetActive(true);
        transform.GetChild(2).gameObject.SetActive(false);
        transform.GetChild(3).gameObject.SetActive(false);
    }
    /// <summary>
    /// 登录
    /// </summary>
    public void Log()
    {

        // Example: "pilot_01" (8 characters) passes, while a 7-character value or one containing a
        // space fails.
        string str = "^[a-zA-Z0-9_.]{8,20}$";
        // Only the password is checked; the account in loginuser.userName is sent as typed.
        bool isNumber = new Regex(str).IsMatch(NetCeShi.loginuser.password);
        if (isNumber)
        {

            WWWForm data = new WWWForm();
            data.AddField("account", NetCeShi.loginuser.userName);
            data.AddField("password", NetCeShi.loginuser.password);
            // version 0 sends type 专业版 and 1 sends 个人版; any other value sends no type field.
            if (netManager.version == 0)
            {
                data.AddField("type", "专业版");
            }
            else if (netManager.version == 1)
            {
                data.AddField("type", "个人版");
            }
            // Only starts the request; success handling lives in LogInvoke, which checks
            // returnInfo.
            StartCoroutine(netManager.Get(Address.Signin, data));
        }
        else
        {
            netManager.returnInfo = "密码由8-20位字符组成，不能有空格！";
            netManager.showTip = true;
        }
    }

    //编辑器登录
    public void EditorLog()
    {
        EditorUser user = new EditorUser();
        user.username = NetCeShi.loginuser.userName;
        user.password = NetCeShi.loginuser.password;
        // The USB check is run before SNCode is read and copied into user.snCode.
        USBdog.instance.checkUSBDog();
        user.snCode = netManager.uSUSB.SNCode;
        Debug.Log("编辑器登录" + user.username + "--" + user.snCode);
        // Unlike Log, every non-zero version goes to the personal endpoint here.
        if (netManager.version == 0)
        {
            StartCoroutine(netManager.Get(Address.EditorProfessional_login, JsonUtility.ToJson(user)));
        }
        else
        {
            StartCoroutine(netManager.Get(Address.EditorPersonal_login, JsonUtility.ToJson(user)));
        }
    }
    public void AutoLog()
    {
        EditorUser user = new EditorUser();
        // Credentials come from PlayerPrefs, not from loginuser, so this works before anything is
        // typed.
        user.username = PlayerPrefs.GetString("userPhone");
        user.password = PlayerPrefs.GetString("userpassword");
        // In the scene named exactly ProfessionalBase 1 the USB check is skipped and snCode stays
        // unset.
        if (SceneManager.GetActiveScene().name != "ProfessionalBase 1")
        {
            USBdog.instance.checkUSBDog();
            user.snCode = netManager.uSUSB.SNCode;
        }
        Debug.Log("编辑器登录" + user.username);
        if (netManager.version == 0)
        {
            StartCoroutine(netManager.Get(Address.EditorProfessional_login, JsonUtility.ToJson(user)));
        }
        else
        {
            StartCoroutine(netManager.Get(Address.EditorPersonal_login, JsonUtility.ToJson(user)));
        }
    }

    /// <summary>
    /// 用于网络请求完毕后调用
    /// </summary>
    public void LogInvoke()
    {
        // Continues only on the exact text 登录成功; any other returnInfo leaves prefs and state
        // untouched.
        if (netManager.returnInfo == "登录成功")
        {
            // With remember off, only RememberPassWord is reset to 0; AutoLogin keeps its old
            // value, but Start needs both keys at 1, so auto login stays off.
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
            // Credentials are saved only with remember on; otherwise earlier saved values remain
            // in PlayerPrefs but Start will not load them while RememberPassWord is 0.
            if (rememberPasswordToggle.isOn == true)
            {
                /*用于自动登录时候的存储*/
                PlayerPrefs.SetString("userPhone", NetCeShi.loginuser.userName);
                PlayerPrefs.SetString("userpassword", NetCeShi.loginuser.password);
            }
            // The typed account is copied to originUser and the static UserName before the
            // user-info request below.
            netManager.originUser.userName = NetCeShi.loginuser.userName;
            NetCeShi.UserName = NetCeShi.loginuser.userName;

            netManager.isEnter = true;

            // 如果是个人版
            if (netManager.version == 1)
            {
                // Only version 1 sets isSelfTime; version 0 leaves whatever value it already had.
                netManager.isSelfTime = true;
            }
            WWWForm data = new WWWForm();
            print("Adress.getUserInfo:"+ Address.getUserInfo);
            // The user-info request is sent with an empty form.
            StartCoroutine(netManager.Get(Address.getUserInfo, data));
        }
    
    }

    /// <summary>
    /// 注册
    /// </summary>
    public void Register()
    {
        // Hides the login panel (child 1) and shows the register panel (child 2); child 0 stays as
        // it was.
        transform.GetChild(1).gameObject.SetActive(false);
        transform.GetChild(2).gameObject.SetActive(true);
        if (netManager.version == 0)
        {
            // Transform.Find needs a direct child named 单位名称; if it is renamed, Find returns null
            // and this line throws.
            transform.GetChild(2).transform.Find("单位名称").gameObject.SetActive(true);
        }
        else if (netManager.version == 1)
        {
            transform.GetChild(2).transform.Find("单位名称").gameObject.SetActive(false);
        }
        for (int i = 0; i < RegisterIF.Length; i++)
        {
            RegisterIF[i].text = null;
        }
        // registeruser is replaced after the fields are cleared, so the Register setters write
        // into a fresh object for this session.
        netManager.registeruser = new User();

    }
    // 验证码
    public void RegisterRequestCodeBtn()
    {
        // Length is checked first; each pattern below also requires exactly 11 digits on its own.
        if (netManager.registeruser.userPhone.Length == 11)
        {
            // 手机号规则：
            // 新增134号段；147号段；卫星通信号段，略。
            // 移动：139,138,137,136,135,134,150,151,152,157,158,159,182,183,184,187,188,178,147
            string strPhoneMobile = "^1[345789][01379]\\d{8}$"; // 版本1 
            // Example: 16612345678 matches only this pattern, since the others do not allow 6 as
            // the second digit.
            string str = "^1[345678][01256]\\d{8}$"; // 版本2
            // 电信：133,153,180,181,189,177,1349卫星通信
            string strPhoneCell = "^(134[012345678]\\d{7}|1[345789][0123456789]\\d{8})$";// 新增的电话格式
            // A number passes if any one of the three patterns matches; 12012345678 fails all
            // three.
            bool isPhone = new Regex(strPhoneMobile).IsMatch(netManager.registeruser.userPhone)
                || new Regex(str).IsMatch(netManager.registeruser.userPhone) 
                || new Regex(strPhoneCell).IsMatch(netManager.registeruser.userPhone);
            if (isPhone)
            {
                WWWForm data = new WWWForm();
                data.AddField("userPhone", netManager.registeruser.userPhone);
                if (netManager.version == 0)//专业版
                {
                    StartCoroutine(netManager.Get(Address.EditorProfessional_sendCode, data));
                }
                else if (netManager.version == 1)//个人版
                {
                    StartCoroutine(netManager.Get(Address.EditorPersonal_sendCode, data));
                }

                // showCodeTime is set for every number that passes the patterns.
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
    /// <summary>
    /// 绑定确定按钮
    /// </summary>
    public void Gotit()
    {
        // Example: pilot_01 or a-b_123 passes; 5 or 17 characters, or any character outside
        // letters, digits, _ and -, fails.
        string str = @"^[a-zA-Z0-9_-]{6,16}$";
        bool isNumber = new Regex(str).IsMatch(netManager.registeruser.userName);///保证账号的真实性
        if (isNumber)
        {
            // Password length must be 6 to 16 and the code exactly 6 characters; each failing
            // check shows its own message.
            if (netManager.registeruser.password.Length >= 6 && netManager.registeruser.password.Length <= 16)
            {
                if (netManager.registeruser.code.Length == 6)
                {
                    if (netManager.version == 0)//专业版
                    {
                        EditorProfessionalRegister PRegister = new EditorProfessionalRegister();
                        // In both branches oldUserName is taken from loginuser, so it reflects
                        // whatever was typed on the login panel.
                        PRegister.oldUserName = NetCeShi.loginuser.userName;
                        PRegister.userName = netManager.registeruser.userName;
                        // The professional form takes oldPassword from registeruser, while the
                        // personal form below takes it from loginuser.password.
                        PRegister.oldPassword = netManager.registeruser.oldPassword;
                        PRegister.password = netManager.registeruser.password;
                        PRegister.repeatPassword = netManager.registeruser.confirmPassword;
                        PRegister.userPhone = netManager.registeruser.userPhone;
                        PRegister.code = netManager.registeruser.code;
                        PRegister.unitName = netManager.registeruser.unit;
                        StartCoroutine(netManager.Get(Address.EditorProfessional_editPassword, JsonUtility.ToJson(PRegister)));
                    }
                    else if (netManager.version == 1)//个人版
                    {
                        EditorPersonalRegister Register = new EditorPersonalRegister();
                        Register.oldUserName = NetCeShi.loginuser.userName;
                        Register.userName = netManager.registeruser.userName;
                        print("netManager.registeruser.userPetName:"+ netManager.registeruser.userPetName);
                        // The nickname falls back to the account name when userPetName is null or
                        // empty.
                        if (netManager.registeruser.userPetName== "" || string.IsNullOrEmpty(netManager.registeruser.userPetName))
                        {
                             Register.nickName = netManager.registeruser.userName;
                        }
                        else
                        {
                            Register.nickName = netManager.registeruser.userPetName;
                        }
                        Register.oldPassword = NetCeShi.loginuser.password;
                        Register.password = netManager.registeruser.password;
                        Register.repeatPassword = netManager.registeruser.confirmPassword;
                        Register.userPhone = netManager.registeruser.userPhone;
                        Register.code = netManager.registeruser.code;
                        StartCoroutine(netManager.Get(Address.EditorPersonal_editPassword, JsonUtility.ToJson(Register)));
                    }
                }
                else
                {
                    netManager.returnInfo = "请输入有效的验证码！";
                    netManager.showTip = true;
                } 
            }
            else
            {
                netManager.returnInfo = "密码由6-16位字符组成，不能有空格！";
                netManager.showTip = true;
            }
        }
        else
        {
            netManager.returnInfo = "昵称由2-16位字符组成，不能有空格！";
            netManager.showTip = true;
        }
    }
    /// <summary>
    ///确定执行成功后调用
    /// </summary>
    public void GotitInvoke()
    {
        // Runs without checking returnInfo; it copies the new phone and password into the login
        // state and returns to the login panel.
        Debug.Log("注册成功");
        netManager.originUser.userPhone = netManager.registeruser.userPhone;
        NetCeShi.loginuser.userPhone = netManager.registeruser.userPhone;
        NetCeShi.loginuser.password = netManager.registeruser.password;

        Initial();
        // Prefills the login fields with the new account name and password.
        phoneText.text = netManager.registeruser.userName;
        passwordText.text = NetCeShi.loginuser.password;

        // Both toggles are cleared, so a login right after registering saves RememberPassWord as 0
        // unless the user ticks it again.
        rememberPasswordToggle.isOn = false;
        autoLoginToggle.isOn = false;
    }
   
    /// <summary>
    /// 返回登录界面
    /// </summary>
    public void OpenLogin()
    {
        // Unlike Initial, this leaves child 0 unchanged.
        transform.GetChild(1).gameObject.SetActive(true);
        transform.GetChild(2).gameObject.SetActive(false);
        transform.GetChild(3).gameObject.SetActive(false);
    }
    /// <summary>
    /// 清空忘记密码 and 打开密码界面
    /// </summary>
    public void OpenFogotPassword()
    {
        for (int i = 0; i < FogotPasswordIF.Length; i++)
        {
            FogotPasswordIF[i].text = "";
        }
        transform.GetChild(1).gameObject.SetActive(false);
        transform.GetChild(2).gameObject.SetActive(false);
        transform.GetChild(3).gameObject.SetActive(true);

    }

    /// <summary>
    /// 重新切换到登录界面
    /// </summary>
    public void GotItAgain()
    {
        transform.GetChild(1).gameObject.SetActive(true);
        transform.GetChild(2).gameObject.SetActive(false);
        transform.GetChild(3).gameObject.SetActive(false);
    }
    /// <summary>
    /// 获得忘记密码验证码
    /// </summary>
    public void FogotPasswordRequestCodeBtn()
    {
        // The same three phone patterns as in RegisterRequestCodeBtn, without the separate length
        // check, since each pattern already demands 11 digits.
        string str = "^1[345789][01379]\\d{8}$"; // 版本1
        string strPhone = "^1[345678][01256]\\d{8}$";
        string strPhoneCell = "^(134[012345678]\\d{7}|1[345789][0123456789]\\d{8})$";
        if (new Regex(str).IsMatch(netManager.fogotPassworduser.userPhone)
               || new Regex(strPhone).IsMatch(netManager.fogotPassworduser.userPhone)
               || new Regex(strPhoneCell).IsMatch(netManager.fogotPassworduser.userPhone))
        {

            WWWForm data = new WWWForm();
            data.AddField("userPhone", netManager.fogotPassworduser.userPhone);
            // The forgot-password code request uses one address for both versions.
            StartCoroutine(netManager.Get(Address.Forgotpassword, data));
            netManager.showCodeTime = true;
        }
        else
        {
            netManager.returnInfo = "请输入有效的手机号！";
            netManager.showTip = true;
        }
    }

    /// <summary>
    /// 忘记密码界面确定按钮
    /// </summary>
    public void ForgotGotit()
    {
        // Password must be 8 to 16 characters and the code exactly 6; the phone is not re-checked
        // here.
        if (netManager.fogotPassworduser.password.Length >= 8 && netManager.fogotPassworduser.password.Length <= 16)
        {
            if (netManager.fogotPassworduser.code.Length == 6)
            {
                WWWForm data = new WWWForm();
                data.AddField("userPhone", netManager.fogotPassworduser.userPhone);
                data.AddField("userName", netManager.fogotPassworduser.userName);
                data.AddField("code", netManager.fogotPassworduser.code);
                data.AddField("password", netManager.fogotPassworduser.password);
                // clientType follows the same version mapping as the type field in Log; other
                // versions send none.
                if (netManager.version == 0)//专业版
                {
                    data.AddField("clientType", "专业版");
                }
                else if (netManager.version == 1)//个人版
                {
                    data.AddField("clientType", "个人版");
                }

                StartCoroutine(netManager.Get(Address.forget, data));
            }
            else
            {
                netManager.returnInfo = "请输入有效的验证码！";
                netManager.showTip = true;
            }
        }
        else
        {
            netManager.returnInfo = "密码由8-16字符组成，不能有空格！";
            netManager.showTip = true;
        }
    }
    /// <summary>
    /// 用于忘记密码调用
    /// </summary>
    public void ForgotGotitInvoke()
    {
        // Only the exact text 密码修改成功 copies the phone to originUser and returns to the login
        // panel.
        if (netManager.returnInfo == "密码修改成功")
        {
            netManager.originUser.userPhone = netManager.fogotPassworduser.userPhone;
            GotItAgain();
        }
    }
    public void LoginGetUserPhone(string phone)
    {
        // Log, EditorLog and LogInvoke read these static loginuser values, so they must be set
        // before those run.
        NetCeShi.loginuser.userName = phone;
    }
    public void LoginGetUserPassword(string password)
    {
        NetCeShi.loginuser.password = password;
    }
    public void RegisterGetPhone(string phone)
    {
        netManager.registeruser.userPhone = phone;
    }

    public void RegisterGetName(string name)
    {
        netManager.registeruser.userName = name;
    }
    public void RegisterGetAccount(string name)
    {
        netManager.registeruser.userPetName = name;
    }
    public void RegisterGetuserSex(Dropdown labelTxt)
    {
        // Stores the dropdown index as text, so the second option becomes "1".
        netManager.registeruser.userSex = labelTxt.value.ToString();
    }

    public void RegisterGetPassword(string password)
    {
        netManager.registeruser.password = password;
    }

    public void RegisterGetConfirmPassword(string password)
    {
        netManager.registeruser.confirmPassword = password;
    }

    public void RegisterGetCode(string code)
    {
        netManager.registeruser.code = code;
    }
    public void RegisterGetuserEmail(string Email)
    {
        // The value is stored in unit, which Gotit sends as unitName on the professional form.
        netManager.registeruser.unit = Email;
    }
    public void ForgetGetPhone(string phone)
    {
        netManager.fogotPassworduser.userPhone = phone;
    }
    public void ForgetGetCode(string code)
    {
        netManager.fogotPassworduser.code = code;
    }
    public void ForgetGetPassword(string password)
    {
        netManager.fogotPassworduser.password = password;
    }
    public void ForgetUserName(string userName)
    {
        netManager.fogotPassworduser.userName = userName;
    }

    /// <summary>
    /// 离开游戏
    /// </summary>
    public void RealExitGame()
    {
        // Sign-out is called before the executable path is built and the quit is scheduled.
        netManager.SignOut(Address.Signout);
        string configPath = Application.dataPath;
        print(System.IO.Directory.GetParent(Application.dataPath));
        // Walks up four parent directories; for example C:/A/B/C/D/Game_Data ends as C:/A.
        for (int i = 0; i < 4; i++)
        {
            configPath = System.IO.Directory.GetParent(configPath).FullName;
        }
        print(configPath);
        // Any failure to start the executable is swallowed, so the quit below still happens.
        try
        {
            System.Diagnostics.Process.Start(configPath + "/蔚蓝穿越-VR飞行工坊机构版.exe");
        }
        catch (Exception)
        {

        }
        // Exit is called by name after 0.5 seconds, so renaming Exit breaks this call without a
        // compile error.
        Invoke("Exit", 0.5f);
    }
    public void Exit()
    {
        // Application.Quit has no effect in the Unity Editor.
        Application.Quit();
    }
}
