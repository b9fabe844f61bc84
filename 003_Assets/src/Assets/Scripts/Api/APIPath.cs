/*
 * Holds server endpoint URLs as static strings, each built once by joining a base address and a
 * route. Three base fields feed most of the rest: IpAddress for the user, competition, payment and
 * bulletin routes, Editor_IpAddress for the personal editor routes, and Editor_IpAddressPro for
 * the professional editor and settings routes; the final upload URL is written out in full. Static
 * initializers run in declaration order, so the bases must stay above every field that reads them.
 * Because these are plain mutable statics, reassigning a base at runtime leaves the URLs already
 * built from it unchanged.
 */
using UnityEngine;

[SerializeField]
public static class Address
{
    /// <summary>
    /// 阿里云服务器
    /// </summary>
    public static string IpAddress = "https://api.flightsim.example/dev-api/vue/";
    
    /// <summary>
    /// 获取机库信息pro服务器
    /// </summary>
    public static string GetHangarListPro = IpAddress + "user/getHangarList";
    
    /// <summary>
    /// 自由飞
    /// </summary>
    public static string Flyingfriendscompetition = IpAddress + "user/freeFlight";
    /// <summary>
    /// 自由飞
    /// </summary>
    public static string FlyingfriendscompetitionPro = IpAddress + "user/freeFlight";
    
    /// <summary>
    /// 编辑器服务器
    /// </summary>
    public static string Editor_IpAddress = "https://editor.flightsim.example/dev-api";
    
    /// <summary>
    /// 编辑器服务器
    /// </summary>
    public static string Editor_IpAddressPro = "https://api.flightsim.example/dev-api";

    #region//地址拼接

    //登录
    public static string Signin = IpAddress + "user/login";

    //登出
    public static string Signout = Editor_IpAddress + "/logout";
    /// <summary>
    /// Same route as Signout, but on the Editor_IpAddressPro base. Both editor bases end without a
    /// slash, which is why their routes start with one; IpAddress ends with a slash, so its routes
    /// do not. Joining "/logout" to the Pro base therefore gives exactly one separator between base
    /// and route.
    /// </summary>
    public static string SignoutPro = Editor_IpAddressPro + "/logout";

    //请求登出
    public static string RequireLogout = Editor_IpAddress + "/userOnline/detect";
    /// <summary>
    /// Pro twin of RequireLogout, pointing at userOnline/detect on the professional editor base.
    /// Nothing in this class chooses between a field and its Pro twin, so whichever one the reading
    /// code uses decides the server.
    /// </summary>
    public static string RequireLogoutPro = Editor_IpAddressPro + "/userOnline/detect";
    
    //获取验证码
    public static string Getverificationcode = IpAddress + "user/register/send";

    //用户注册
    public static string Userregistration = IpAddress + "user/register";

    //最近10次成绩
    public static string Nearly10scores = IpAddress + "user/selbevel";

    //上传图片
    public static string updateImage = IpAddress + "user/avatar";

    //星级成绩获取
    public static string starspath = IpAddress + "user/getStarList";

    //头像存放的路径
    public static string Touxiang = IpAddress + "icon";

    //发送验证码
    public static string updateUsersend = IpAddress + "user/updateUser/send";

    //修改旧密码
    public static string updateUserByOldPwd = IpAddress + "user/updateUserByOldPwd";

    //修改密码
    public static string ChangePross = IpAddress + "user/updateUser";
    /// <summary>
    /// The username change route sits beside the password routes. It is built on IpAddress, whose
    /// value already ends in a slash, so its path is appended without a leading one.
    /// </summary>
    public static string ChangeUserName = IpAddress + "user/updateUserName";

    //获取项目类型
    public static string GetItem = IpAddress + "user/selbevelTop";

    //奖牌
    public static string getmedal = IpAddress + "user/getMedal";

    //忘记密码发送验证码
    public static string Forgotpassword = IpAddress + "user/forget/send";

    //忘记密码提交验证注册
    public static string forget = IpAddress + "user/forget";

    //视频奖励积分
    public static string addVedio = IpAddress + "user/integral/video";

    /// <summary>
    /// Competition cover route. It and the next two fields share the IpAddress base under the
    /// competition prefix.
    /// </summary>
    public static string Eventcover = IpAddress + "competition/getCompetitionCover";

    /// <summary>
    /// The field name does not match the route: it resolves to competition/ifApplyCompetition.
    /// Search by path rather than by name when tracing this request.
    /// </summary>
    public static string Competition = IpAddress + "competition/ifApplyCompetition";

    /// <summary>
    /// Resolves to competition/getItem. It is unrelated to the GetItem field above, which resolves
    /// to user/selbevelTop despite the similar name.
    /// </summary>
    public static string Eventinformation = IpAddress + "competition/getItem";
    //赛事验证码
    public static string Eventverificationcode = IpAddress + "competition/register/send";

    //参赛验证注册
    public static string Eventverificationregister = IpAddress + "competition/register";

    /// <summary>
    /// 获取时间配置接口
    /// </summary>
    public static string getCompetitionItem= IpAddress + "competition/getTopCompetitionTime";
    
    /// <summary>
    /// 是否报名项目
    /// </summary>
    public static string ifApplyItem= IpAddress + "competition/ifApplyItem";

    /// <summary>
    /// 闯点计时接口
    /// </summary>
    public static string getRemaining= IpAddress + "competition/getRemaining";

    /// <summary>
    /// 查询历史最高成绩
    /// </summary>
    public static string getTopScore= IpAddress + "competition/getTopScore";

    /// <summary>
    /// 成绩上传
    /// </summary>
    public static string score= IpAddress + "competition/score";

    //奖牌
    public static string Numberofstars = IpAddress + "user/getStar";

    //微信支付
    public static string codePay = IpAddress + "wx-pay/native";

    //根据订单查询支付结果
    public static string byOrderNo = IpAddress + "wx-pay/byOrderNo";

    //获取用户信息
    public static string getUserInfo = IpAddress + "user/getUserInfo";
    
    //获取机库信息
    public static string GetHangarList = IpAddress + "user/getHangarList";
    
    //公告信息
    public static string bulletin = IpAddress + "bulletin/list";
    
    //公告信息pro服务器
    public static string bulletinPro = IpAddress + "bulletin/listPro";
    
    //查询比赛开始结束获取时间
    public static string TimeofRegistration = IpAddress + "user/front/TimeofRegistration";
    
    //使用优惠券
    public static string updateCouponStatus = IpAddress + "wx-pay/updateCouponStatus";

    #endregion

    //编辑器测试服务器版本管理
    public static string EditorPersonal_VersionManage = Editor_IpAddress + "/system/version/listVersion";

    //编辑器登录
    public static string EditorProfessional_login = Editor_IpAddressPro + "/professional/login";

    //编辑器修改密码
    public static string EditorProfessional_editPassword = Editor_IpAddressPro + "/professional/editPassword";

    //发送验证码
    public static string EditorProfessional_sendCode = Editor_IpAddressPro + "/professional/send/code";

    //获取个人信息
    public static string EditorProfessional_getInfo = Editor_IpAddressPro + "/professional/getInfo";

    //用户名校验
    public static string EditorProfessional_verifyUserName = Editor_IpAddressPro + "/professional/verify/userName";

    //编辑器登录
    public static string EditorPersonal_login = Editor_IpAddress + "/personal/login";

    //编辑器修改密码
    public static string EditorPersonal_editPassword = Editor_IpAddress + "/personal/editPassword";

    //发送验证码
    public static string EditorPersonal_sendCode = Editor_IpAddress + "/personal/send/code";

    //获取个人信息
    public static string EditorPersonal_getInfo = Editor_IpAddress + "/personal/getInfo";

    //用户名校验
    public static string EditorPersonal_verifyUserName = Editor_IpAddress + "/personal/verify/userName";

    //编辑器设备
    public static string Editor_device = Editor_IpAddress + "/system/device/editByClientVersionAndClientName";
    
    //编辑器设备pro服务器
    public static string Editor_devicePro = Editor_IpAddressPro + "/system/device/editByClientVersionAndClientName";

   
    /// <summary>
    /// Coupon code check on the personal editor base. Unlike getProductsByName and Editor_device,
    /// it has no Pro counterpart, so it always targets Editor_IpAddress.
    /// </summary>
    public static string verifyCode = Editor_IpAddress + "/system/coupon/verifyCode";
    
    //根据名称获取后台购买产品
    public static string getProductsByName = Editor_IpAddress + "/system/products/listClient";
    
    //根据名称获取后台购买产品pro
    public static string getProductsByNamePro = Editor_IpAddressPro + "/system/products/getProductsByName";
    
    //查询专业训练配置接口 GetSettingslist
    public static string GetSettingslist = Editor_IpAddressPro + "/system/settings/list";
    
    //增加专业训练配置接口 AddSettingslist
    public static string AddSettingslist = Editor_IpAddressPro + "/system/settings";
    
    //删除专业训练配置接口 DeleteSettingslist
    public static string DeleteSettingslist = Editor_IpAddressPro + "/system/settings/delPracticeSettings";
    
    //增加等级配置 AddGradelist
    public static string AddGradelist = Editor_IpAddressPro + "/system/grade";
    
    //获取等级配置 GetGradelist
    public static string GetGradelist = Editor_IpAddressPro + "/system/grade/list";
    
    //删除等级配置 DeleteGradelist
    public static string DeleteGradelist = Editor_IpAddressPro + "/system/grade/del";
    
    /// <summary>
    /// 结果上传路径
    /// </summary>
    public static string API_URL_UploadResult = "https://competition.flightsim.example/dev-api/system/flyingScore";
}
