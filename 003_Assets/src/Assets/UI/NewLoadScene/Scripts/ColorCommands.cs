using System.Collections.Generic;

/// <summary>
/// 涂色命令记录：AppMain 保存、撤销、清空的涂色步骤列表（SaveColorCommand 写入 ColorCommands.txt）
/// </summary>
public class ColorCommands
{
    public List<ColorCommand> Commands = new List<ColorCommand>();
}
