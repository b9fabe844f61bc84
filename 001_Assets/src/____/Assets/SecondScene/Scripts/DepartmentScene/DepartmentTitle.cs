using System;

/// <summary>
/// 部门平台的一个标题（分类），下面挂若干模块
/// </summary>
[Serializable]
public class DepartmentTitle
{
    public string TitleText;
    public DepartmentModule[] departmentModules;
}
