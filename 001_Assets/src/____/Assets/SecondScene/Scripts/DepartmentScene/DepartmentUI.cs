using System;

/// <summary>
/// 部门平台界面配置（StreamingAssets/DepartmentSetting.txt）：标题的三种底图路径和全部标题
/// </summary>
[Serializable]
public class DepartmentUI
{
    public string lockTitlesImagePath;//锁定标题图片
    public string lockModulesImagePath;//锁定模块图片
    public string normalTitleImagePath;//普通标题图片
    public string highLightTitleImagePath;//高亮标题图片
    public DepartmentTitle[] departmentTitles;
}
