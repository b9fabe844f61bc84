/// <summary>
/// 当前构建的产品版本；与 StaticHolder.projectEnum 为同一个值
/// </summary>
public static class ProjectSettingInit
{
    public static ProjectEnum projectEnum
    {
        get { return StaticHolder.projectEnum; }
        set { StaticHolder.projectEnum = value; }
    }
}
