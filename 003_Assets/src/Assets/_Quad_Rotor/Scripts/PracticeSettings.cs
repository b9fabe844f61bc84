using LitJson;

[System.Serializable]
public class PracticeSettings
{
    public long id;
    public string mode;
    public int time;
    public string task;
    public string trackName;
    public string account;
}
