/// <summary>
/// 编辑步骤的操作类型（RecordEditor 撤销/重做用）
/// </summary>
public enum OptType
{
    hiddenObject,   // 隐藏（回收）零件
    showObject,     // 显示（放置）零件
    SwitchObject    // 换零件：隐藏上一个，显示当前的
}
