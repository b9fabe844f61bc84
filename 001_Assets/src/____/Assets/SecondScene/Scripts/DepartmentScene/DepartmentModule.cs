using System;

/// <summary>
/// 部门平台的一个模块：显示文字、图片，启动路径（"Scene:场景名" 或相对 dataPath 的 exe），是否需要写入 UUID 及其路径
/// </summary>
[Serializable]
public class DepartmentModule
{
    public string ModuleText;
    public string ImagePath;
    public string StartPath;
    public bool isNeedUUID;
    public string UUIDPath;
}
