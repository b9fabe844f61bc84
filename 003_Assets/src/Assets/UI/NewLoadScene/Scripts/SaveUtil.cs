using System.IO;
using UnityEngine;

/// <summary>
/// 存档工具：把文本写入应用的存档目录（persistentDataPath）
/// </summary>
public static class SaveUtil
{
    public static void WriteAllText(string fileName, string content)
    {
        File.WriteAllText(Path.Combine(Application.persistentDataPath, fileName), content);
    }
}
