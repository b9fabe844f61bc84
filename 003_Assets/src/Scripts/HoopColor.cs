/// <summary>
/// 双重任务答案圈的颜色，依次为第 1~4 个圈
/// </summary>
public enum HoopColor
{
    Red,
    Blue,
    Yellow,
    Green
}
