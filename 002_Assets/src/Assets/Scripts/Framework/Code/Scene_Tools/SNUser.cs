/// <summary>
/// Small serializable request bodies: a username with a code, a username alone, and a DLC key with
/// its name.
/// </summary>
[System.Serializable]
public class SNUser
{
    public string username;
    public string code;
}

/// <summary>
/// 用于ClientActiveDLC创建一个username文件，不加code字段后端以及唯一
/// </summary>
[System.Serializable]
public class SNUserName
{

    public string username;

}
[System.Serializable]
public class DLCInfoSetting
{

    public string DLCKey;//对应DLC的钥匙
    public string DLCName;//对应DLC的名字

}
