/// <summary>
/// 比赛成绩上传事件：成绩生成处发布，RaceVersionAPIManager 订阅并上传到 /system/flyingScore
/// </summary>
public class UploadResultEvent
{
    public PlaneUploadData Data;

    public UploadResultEvent(PlaneUploadData data)
    {
        Data = data;
    }
}
