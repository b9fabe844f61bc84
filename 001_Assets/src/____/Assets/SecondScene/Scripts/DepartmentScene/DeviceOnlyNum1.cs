/// <summary>
/// 本机设备登记信息：是否首次登录（0 否，1 是；StreamingAssets/s.txt 存在表示首次，登录后删除）
/// </summary>
public static class DeviceOnlyNum1
{
    public static int isFirstLogin;
}
