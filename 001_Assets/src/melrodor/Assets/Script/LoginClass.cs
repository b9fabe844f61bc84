/*
 * Field-only shapes for account traffic: login replies, registration and profile-edit forms, user
 * records, verification-code replies and a plan URL lookup. Most replies share a layout of an int
 * code, a msg or message text and sometimes a data payload, and requests are flat string forms. No
 * class has methods, so the code that fills these objects decides which fields get values.
 */
using UnityEngine;
using System;
using System.Security.Principal;



//登录返回的信息
public class LoginData
{
    /// <summary>
    /// An int here, while GetUserInfo.flightTime is a float, so copying that value into this field
    /// needs an explicit cast, which drops any fraction.
    /// </summary>
    public int userFlightTime;
    public int userIntegral;
    public string userAvatar;
    public string userPhone;
    /// <summary>
    /// message and msg are independent fields; nothing here copies one into the other, so a reader
    /// must check whichever one was filled.
    /// </summary>
    public string message;
    public string msg;
    public int code;
    public string userName;
    public string token;
    public string loginStatus;
    public string account;
}
//新增用户信息
public class EditorLoginData
{
    public string msg;
    public int code;
    public string token;
    public string login;
}
//新增用户信息填入对象
[Serializable]
public class EditorPersonalRegister
{
    public string code;

    public string oldPassword;

    public string oldUserName;

    public string password;

    public string repeatPassword;

    public string userName;

    public string nickName;

    public string userPhone;
}
//删除用户信息填入对象
[Serializable]
public class Del
{
    public string del;
}
//获取UUID信息
[Serializable]
public class UserID
{
    /// <summary>
    /// userId is an int, while customInfo is free text.
    /// </summary>
    public int userId;
    public string customInfo;
}
//  获取验证码
public class VerificationCode
{
    public string Verification;
}

[Serializable]
public class EditorUser
{
    public string code;

    public string password;

    public string username;

    public string uuid;

    public string snCode;
}

[SerializeField]
public class User
{
    public int userId;

    public string userName;

    public string userPhone;

    public string password;

    public int flightTime;

    public string userPhoto;

    public string code;

    public string userPetName;

    public string userSex;//性别

    public string userEmail;//邮箱

    public int userIntegral;//积分

    public string oldPassword;

    public string confirmPassword;

    public string unit;
}

#region 游客登录时返回的参数
[Serializable]
public class Getyzm
{
    public int code;
    public string message;
    public string msg;

}
#endregion
#region 游客登录时返回的参数2
[Serializable]
public class Getyzm2
{
    public int code;
    public string message;
    public string msg;

    /// <summary>
    /// Differs from Getyzm only by this data string.
    /// </summary>
    public string data;
}
#endregion

[Serializable]
public class PlanUrl
{
    public int code;
    /// <summary>
    /// Has no initializer, so data is null in a new PlanUrl until assigned and must be checked
    /// before reading account or planUrl.
    /// </summary>
    public PlanUrlData data;
    public string msg;

}
[Serializable]
public class PlanUrlData
{
    public string account;
    public string planUrl;
}
