/*
 * Declares data-only message classes with public fields and no behaviour; their constructors only
 * copy arguments or keep field defaults.
 */
using Best.HTTP;
using UnityEngine;

public class  StartLoadSceneEvent
{
    public string SceneName;
    /// <summary>
    /// Both flags default to true whether the object is built with the parameterless constructor or
    /// without passing them.
    /// </summary>
    public bool ShowLoadingUI = true;
    public bool AllowSceneActivation = true;
    
    /// <summary>
    /// Leaves SceneName null and both flags true, for setting fields by initializer.
    /// </summary>
    public StartLoadSceneEvent() { }
    
    public StartLoadSceneEvent(string sceneName, bool showLoadingUI = true, bool allowSceneActivation = true)
    {
        SceneName = sceneName;
        ShowLoadingUI = showLoadingUI;
        AllowSceneActivation = allowSceneActivation;
    }
}
public class SceneLoadProgressEvent 
{
    public string SceneName;
    public float Progress;   // 0~1 的进度
    public bool IsComplete;  // 是否完成

    public SceneLoadProgressEvent() { } 
    
    public SceneLoadProgressEvent(string sceneName, float progress, bool isComplete = false)
    {
        SceneName = sceneName;
        Progress = progress;
        IsComplete = isComplete;
    }
}
public class GetRaceGroupEvent
{
    /// <summary>
    /// Null unless the sender assigns it.
    /// </summary>
    public string RaceName;
}

public class InitRaceGroupEvent
{   
    public System.Collections.Generic.List<string>  RaceGroups;

    public InitRaceGroupEvent()
    {
        // Starts as an empty list rather than null, so receivers can add or enumerate without a
        // null check.
        RaceGroups =new System.Collections.Generic.List<string>(); 
    }
}

public class LoginRaceEvent  
{
    public string username;
    public string groupName;

    /// <summary>
    /// No parameterless constructor exists, so both values must be supplied.
    /// </summary>
    public LoginRaceEvent(string username,string groupname)
    {
        this.username = username;
        groupName = groupname;
    }
}

public class ReturnLoginResultEvent
{
    public string msg;
    /// <summary>
    /// Not set by the constructor, so it stays true unless changed afterwards.
    /// </summary>
    public bool  needActiveBtn=true;

    public ReturnLoginResultEvent(string msg)
    {
        this.msg = msg;
    }
}
