/// <summary>
/// 日志等级：由低到高，None 关闭全部日志（Logger.ShouldLog 按 >= 比较）
/// </summary>
public enum LogLevel
{
    Debug,
    Info,
    Warning,
    Error,
    Exception,
    None
}
