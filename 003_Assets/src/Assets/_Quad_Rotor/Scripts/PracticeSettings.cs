/*
 * Serializable record with a long id, int time and trackFlyTwice, and strings, including
 * 2-suffixed copies of flyMode, task and trackName.
 */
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
    public string dlcCode;
    public string flyMode;
    public string flyMode2;
    public string task2;
    public string trackName2;
    public int trackFlyTwice;
}
