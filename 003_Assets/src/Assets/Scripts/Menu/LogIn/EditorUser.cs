/// <summary>
/// Holds login fields that EditorLog and AutoLog fill and serialize with JsonUtility.ToJson; code
/// and uuid are not set there.
/// </summary>
[System.Serializable]
public class EditorUser
{
    public string code;
    public string password;
    public string username;
    public string uuid;
    public string snCode;
}
