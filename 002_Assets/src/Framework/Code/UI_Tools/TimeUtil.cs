/*
 * Converts between a "minutes:seconds.fraction" string and a float number of seconds. Parsing uses
 * the invariant culture, so a dot is always the decimal mark.
 */
using System;
using System.Globalization;
using UnityEngine;

public static class TimeUtil
{
    /// <summary>
    /// 将字符串时间转换为秒数
    /// </summary>
    /// <param name="timeStr">格式为"mm:ss.ff"的时间字符串</param>
    /// <returns>对应的秒数（带毫秒）</returns>
    public static float TimeStringToSeconds(string timeStr)
    {
        if(string.IsNullOrEmpty(timeStr))
            return 0f;

        // 分割时间字符串
        string[] timeParts = timeStr.Split(':');
        // Input without a colon gives 0, and any parts after a second colon are ignored.
        if(timeParts.Length < 2)
            return 0f;

        // 转换分钟部分
        float minutes = float.Parse(timeParts[0], CultureInfo.InvariantCulture);

        // 分割秒和毫秒
        string[] secondParts = timeParts[1].Split('.');
        float seconds = float.Parse(secondParts[0], CultureInfo.InvariantCulture);

        // 处理毫秒部分
        if(secondParts.Length > 1)
        {
            float milliseconds = float.Parse(secondParts[1], CultureInfo.InvariantCulture);
            int digit = secondParts[1].Length;
            // Fraction digits are scaled by how many there are: "01:23.45" gives 45/100, for 60 +
            // 23 + 0.45 = 83.45, and "00:00.5" gives 0.5. Non-numeric parts make float.Parse
            // throw.
            seconds += milliseconds / Mathf.Pow(10, digit);
        }

        // 计算总秒数
        return minutes * 60 + seconds;
    }

    /// <summary>
    /// 将秒数转换为字符串时间格式 (mm:ss.ff)
    /// </summary>
    /// <param name="totalSeconds">总秒数（带小数）</param>
    /// <returns>格式为"mm:ss.ff"的时间字符串</returns>
    public static string SecondsToTimeString(float totalSeconds)
    {
        
        // 处理负数输入
        if(totalSeconds < 0)
            totalSeconds = 0;

        // 计算分钟和秒数
        int totalHundredths = Mathf.RoundToInt(totalSeconds * 100);
        // Rounding to hundredths before splitting carries upward: 59.999 becomes 6000 hundredths
        // and prints "01:00.00". Minutes are not capped, so 6000 seconds prints "100:00.00".
        int minutes = totalHundredths / 6000;
        int seconds = (totalHundredths / 100) % 60;

        // 计算毫秒部分（保留两位）
        int milliseconds = totalHundredths % 100;

        // 格式化输出
        return string.Format("{0:00}:{1:00}.{2:00}", minutes, seconds, milliseconds);
    }
}
