/// <summary>
/// 一步涂色命令（AppMain.AddColorCommand 记入 ColorCommands；调用方不读取其成员）
/// </summary>
public class ColorCommand
{
}
