/// <summary>
/// 试飞结束时的回调（UIManage.someVoid / SelectMenuManage.someVoid）
/// </summary>
public delegate void callback();
