/// <summary>
/// 上传设备号（设备登记）返回的信息
/// </summary>
public class UpLoadSN
{
    public int code;
    public string msg;
}
