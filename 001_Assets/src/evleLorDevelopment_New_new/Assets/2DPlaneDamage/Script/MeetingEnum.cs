/// <summary>
/// NetworkManager.Get 的请求类别（作为 numbers 传给 DataChange）
/// </summary>
public enum MeetingEnum
{
    Get
}
