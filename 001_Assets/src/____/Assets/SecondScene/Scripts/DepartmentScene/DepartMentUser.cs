using System;

/// <summary>
/// 部门平台登录请求体
/// </summary>
[Serializable]
public class DepartMentUser
{
    public string username;
    public string password;
}
