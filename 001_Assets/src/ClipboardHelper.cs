using UnityEngine;

/// <summary>
/// 剪贴板工具：把聊天内容复制到系统剪贴板
/// </summary>
public static class ClipboardHelper
{
    public static void CopyToClipboard(string text)
    {
        GUIUtility.systemCopyBuffer = text ?? "";
    }
}
