/// <summary>
/// 比赛难度，数值即 Information.mode（"普通"=0，"中等"=1，"困难"=2）
/// </summary>
public enum Mode
{
    普通 = 0,
    中等 = 1,
    困难 = 2
}
