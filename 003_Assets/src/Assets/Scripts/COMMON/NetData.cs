/*
 * Holds star ratings and playback download data; StarsInputWrap lists StarsInput pairs, and
 * BasicStarsGet and AdvanceStarsGet share one shape of user id, course id and starNum.
 */
using System.Collections.Generic;
using UnityEngine;


public class StarsInputWrap
{
    public List<StarsInput> StarList = new List<StarsInput>();
}


public class StarsInput
{
    /// <summary>
    /// The only constructor takes sceneIndex then starLevel, so new StarsInput(3, 2) sets
    /// sceneIndex 3 and starLevel 2.
    /// </summary>
    public StarsInput(int a, int b)
    {
        sceneIndex = a;
        starLevel = b;
    }

    public int sceneIndex;
    public int starLevel;
}



public class BasicStarsGet
{
    public int u_basicCourseId;
    public int userId;
    public int basicCourseId;
    public int starNum;
}
public class AdvanceStarsGet
{
    public int u_advanceCourseId;
    public int userId;
    public int advanceCourseId;
    public int starNum;
}
public class DownloadPlayback
{
    public int trainingVideoId;
    public string trainingVideoDesc;
    public string trainingVideoTime;
    public int trainingFlyType;
    public string realPath;
    public int userId;
    public string answerOrder;
}
