/// <summary>
/// 部门平台登录返回的信息
/// </summary>
public class EditorLoginDataDepartment
{
    public int code;
    public string msg;
    public string token;
    public string uuId;
    public string userPhone;
    public string realName;
}
