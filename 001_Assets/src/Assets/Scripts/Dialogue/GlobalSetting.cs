using System.Text.RegularExpressions;

/// <summary>
/// AI 助手界面的全局设置：发送锁、聊天气泡尺寸，以及把大模型回复（Markdown + LaTeX）整理成 TEXDraw 能显示的文本。
/// </summary>
public static class GlobalSetting
{
    public static bool Locked;                          // 等待回复期间锁住发送
    public static float NewMSGWidth;                    // 大面板消息区比设计宽度（1382）窄出的宽度，运行时由 DialogueManager 算出
    public static float messageBoxWidth = 1382f;        // 大面板回复气泡宽度上限
    public static float MinBigChatPanelContentY = 800f; // 大面板消息区最小高度

    static readonly Regex Heading = new Regex(@"(?m)^[ \t]*#{1,6}[ \t]*");
    static readonly Regex MathDelimiter = new Regex(@"\\\(|\\\)|\\\[|\\\]|\$\$|\$");
    static readonly Regex ExtraBlankLines = new Regex(@"\n{3,}");

    /// <summary>
    /// 预处理（打字机逐字显示时反复调用，结果再处理一遍不变）：统一换行，去掉 Markdown 标题 # 与粗体 **，
    /// 去掉 LaTeX 的 \( \) \[ \] $ 定界符（TEXDraw 直接按 TeX 排版公式）。
    /// </summary>
    public static string FormatPre(string msg)
    {
        if (string.IsNullOrEmpty(msg)) return "";
        string s = msg.Replace("\r\n", "\n").Replace('\r', '\n');
        s = Heading.Replace(s, "");
        s = s.Replace("**", "");
        s = MathDelimiter.Replace(s, "");
        return s;
    }

    /// <summary>定稿：预处理后合并多余空行、去掉首尾空白。也用于重新加载历史消息。</summary>
    public static string FormatMsg(string msg)
    {
        string s = FormatPre(msg);
        s = ExtraBlankLines.Replace(s, "\n\n");
        return s.Trim();
    }
}
