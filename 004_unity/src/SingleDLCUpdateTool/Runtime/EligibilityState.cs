namespace SingleDLCUpdateTool
{
    /// <summary>
    /// 更新资格判定结果（UpdatePermission 解析判定接口的 isUpdate）
    /// </summary>
    public enum EligibilityState
    {
        Eligible,       // isUpdate == "1"
        Ineligible,     // isUpdate == "0"
        RequestFailed   // 请求失败 / 响应无法识别
    }
}
