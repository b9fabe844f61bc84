using LitJson;

/// <summary>
/// Fields stay public so Unity and LitJson can serialize them.
/// </summary>
[System.Serializable]
public class TotalSetting
{
    /// <summary>
    /// 音量
    /// </summary>
    public float volume;
    /// <summary>
    /// 画面设置
    /// 0:低配模式
    /// 1:高配模式
    /// 2:监控画面
    /// </summary>
    public int quality;

}
