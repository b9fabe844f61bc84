/// <summary>
/// Central table of server endpoint strings. Three base strings, IpAddress, Editor_IpAddress and
/// Editor_IpAddressPro, are joined with path suffixes in static field initializers. Those
/// initializers run in textual order when the class is first used, so each base must be declared
/// above every field built from it. The fields are mutable, but changing a base at run time does
/// not update URLs already built from it.
/// </summary>
public class Adress
{
    /// <summary>
    /// It has no initializer, so it starts false.
    /// </summary>
    public static bool isFirst;
    /// <summary>
    /// This base ends with a slash, so the suffixes joined to it below start without one; IpAddress
    /// + "user/login" gives the base followed directly by user/login.
    /// </summary>
    public static string IpAddress = "https://pro-api.example/dev-api/vue/";
    public static string Signin = IpAddress + "user/login";
    public static string Signout = IpAddress + "user/logout";
    /// <summary>
    /// Unlike IpAddress, this base and Editor_IpAddressPro have no trailing slash, so their
    /// suffixes begin with one; mixing the two styles would drop or double the slash.
    /// </summary>
    public static string Editor_IpAddress = "https://editor-api.example/dev-api";
    public static string RequireLogout = Editor_IpAddress + "/userOnline/detect";
    public static string Getverificationcode = IpAddress + "user/register/send";
    public static string updateUsersend = IpAddress + "user/updateUser/send";
    public static string ChangePross = IpAddress + "user/updateUser";
    public static string ChangeUserName = IpAddress + "user/updateUserName";
    public static string Forgotpassword = IpAddress + "user/forget/send";
    public static string forget = IpAddress + "user/forget";
    public static string getUserInfo = IpAddress + "user/getUserInfo";
    public static string updateUserByOldPwd = IpAddress + "user/updateUserByOldPwd";
    public static string TimeofRegistration = IpAddress + "user/front/TimeofRegistration";
    /// <summary>
    /// It is declared before every field that uses it, as the static initialization order requires.
    /// </summary>
    public static string Editor_IpAddressPro = "https://pro-api.example/dev-api";
    public static string EditorProfessional_login = Editor_IpAddressPro + "/professional/login";
    public static string EditorProfessional_editPassword = Editor_IpAddressPro + "/professional/editPassword";
    public static string EditorProfessional_sendCode = Editor_IpAddressPro + "/professional/send/code";
    public static string EEditorProfessional_getInfo = Editor_IpAddressPro + "/professional/getInfo";
    public static string EEditorProfessional_SentImportPlanes = Editor_IpAddressPro + "/system/plane/importPlane";

    public static string EEditorProfessional_getHangarByUUID = Editor_IpAddressPro + "/professional/service/getHangarByUUID";
    public static string EEditorProfessional_upload_planeInfo = Editor_IpAddressPro + "/professional/service/upload/planeInfo";
    public static string EEditorProfessional_delete_planeInfo = Editor_IpAddressPro + "/professional/service/delhangar";
    public static string EEditorProfessional_upload_chartlet = Editor_IpAddressPro + "/professional/service/upload/chartlet";
    public static string EditorProfessional_verifyUserName = Editor_IpAddressPro + "/professional/verify/userName";
    public static string EditorProfessional_customInfo = Editor_IpAddressPro + "/customInfo/getOrUpdateCustomInfo";

    /// <summary>
    /// These are personal-mode endpoints built on Editor_IpAddress instead of the professional
    /// base.
    /// </summary>
    public static string EditorPersonal_customInfo = Editor_IpAddress + "/customInfo/getOrUpdateCustomInfo";
    public static string EditorPersonal_login = Editor_IpAddress + "/personal/login";
    public static string EditorPersonal_editPassword = Editor_IpAddress + "/personal/editPassword";
    public static string EditorPersonal_sendCode = Editor_IpAddress + "/personal/send/code";
    public static string EditorPersonal_getInfo = Editor_IpAddress + "/personal/getInfo";
    public static string EditorPersonal_verifyUserName = Editor_IpAddress + "/personal/verify/userName";

    public static string EditorPersonal_getHangarByUUID = Editor_IpAddress + "/personal/service/getHangarByUUID";
    public static string EditorPersonal_delete_planeInfo = Editor_IpAddress + "/professional/service/delhangar";
    public static string EditorPersonal_upload_planeInfo = Editor_IpAddress + "/personal/service/upload/planeInfo";
    public static string EditorPersonal_upload_chartlet = Editor_IpAddress + "/personal/service/upload/chartlet";
    public static string upload_planPath = Editor_IpAddress + "/system/file/planPath";
    public static string getPlanPathByAccount = Editor_IpAddress + "/system/file/getPlanPathByAccount";

    /// <summary>
    /// The same device path is built on both editor bases.
    /// </summary>
    public static string Editor_device = Editor_IpAddress + "/system/device/editByClientVersionAndClientName";
    public static string Editor_devicePro = Editor_IpAddressPro + "/system/device/editByClientVersionAndClientName";

    /// <summary>
    /// The payment paths are built on IpAddress, while the coupon verify and product list paths use
    /// Editor_IpAddress.
    /// </summary>
    public static string updateCouponStatus = IpAddress + "wx-pay/updateCouponStatus";
    public static string codePay = IpAddress + "wx-pay/native";
    public static string byOrderNo = IpAddress + "wx-pay/byOrderNo";
    public static string verifyCode = Editor_IpAddress + "/system/coupon/verifyCode";
    public static string getProductsByName = Editor_IpAddress + "/system/products/listClient";
    #region 2025-8-7
    /// <summary>
    /// From here on, URLs are built with string interpolation instead of +, and the result is the
    /// same concatenation.
    /// </summary>
    public static string upLoadScore = $"{Editor_IpAddressPro}/system/plane/addPlane";
    //上传飞行记录，方便后台大佬后续对数据进行训练优化
    public static string aiInfo = $"https://train-api.example/dev-api/system/aiInfo/add";
    public static string verifyAccount = $"{Editor_IpAddressPro}/professional/verifyAccount";
    #endregion

    //2025-8-27
    public static string GetSettingslist = $"{Editor_IpAddressPro}/system/settings/list";
    /// <summary>
    /// Add and list share the settings prefix and differ only by the trailing list segment.
    /// </summary>
    public static string AddSettingslist = $"{Editor_IpAddressPro}/system/settings";
    public static string DeleteSettingslist = $"{Editor_IpAddressPro}/system/settings/delPracticeSettings";
    public static string AddGradelist = $"{Editor_IpAddressPro}/system/grade";
    public static string AddSecondGrade = $"{Editor_IpAddressPro}/system/grade/editGrade";
    public static string GetGradelist = $"{Editor_IpAddressPro}/system/grade/list";
    public static string DeleteGradelist = $"{Editor_IpAddressPro}/system/grade/del";

    public static string GetLocalHangarlist = $"{Editor_IpAddressPro}/system/plane/listPlan";

    #region 2025-10-21添加获取用户英文姓名接口    
    public static string GetUserName = $"{Editor_IpAddress}/system/device/getUserName";
    #endregion

    #region 2025-10-24
    /// <summary>
    /// All three DLC paths sit under the same client prefix on Editor_IpAddressPro.
    /// </summary>
    public static string ClientDlcIsActive = $"{Editor_IpAddressPro}/client/dcl/isActive";
    public static string ClientActiveDlc = $"{Editor_IpAddressPro}/client/dcl/activeDlc";
    public static string GetDlcUser = $"{Editor_IpAddressPro}/client/dcl/getDlcUser";
    #endregion
}
