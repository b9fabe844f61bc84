/*
 * Two serializable wrappers around lists of PracticeSettings: a bare list, and a response that
 * adds msg and code.
 */
using System.Collections.Generic;
using LitJson;

[System.Serializable]
public class PracticeList
{
    public List<PracticeSettings> practiceSettings;
}

[System.Serializable]
public class PracticeListResponse
{
    public string msg;
    public int code;
    public List<PracticeSettings> data;
}
