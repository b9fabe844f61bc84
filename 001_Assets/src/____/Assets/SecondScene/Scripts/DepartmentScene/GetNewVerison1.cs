/// <summary>
/// 获取最新版本返回的信息（data 里是版本名和下载地址）
/// </summary>
public class GetNewVerison1
{
    public int code;
    public string msg;
    public GetNewVerison data;
}
