using System;

/// <summary>
/// 按 DLC 查询练习配置/成绩列表时提交的请求体（dlcCode 为空表示不区分 DLC）
/// </summary>
[Serializable]
public class DLCInfo
{
    public string dlcCode;
}
