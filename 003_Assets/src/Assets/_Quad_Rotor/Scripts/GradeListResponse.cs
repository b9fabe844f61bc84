/*
 * Plain serializable data holders. GradeListResponse is an envelope that bundles a msg string, an
 * int code and a list of AircraftGrade records. AircraftGrade keeps most of its values as strings,
 * including those named for times, angles and scores, so any arithmetic on them needs parsing
 * first. Only id (long) and trackFlyTwice (int) are numeric.
 */
using System.Collections.Generic;
using LitJson;

[System.Serializable]
public class GradeListResponse
{
    public string msg;
    public int code;
    /// <summary>
    /// Left null unless assigned, since the field has no initializer.
    /// </summary>
    public List<AircraftGrade> data;
    
}

[System.Serializable]
public class AircraftGrade
{
    public long id;
    public string account;
    public string mode;
    public string date;
    public string flyMode;
    public string phase1;
    public string runningDistance;
    public string runningAngle;
    public string climbingTime;
    public string climbingAngle;
    public string phase2;
    public string directionAngle;
    public string flyingRoll;
    public string flyingTime;
    public string flyHighmins;
    public string phase3;
    public string landingTime;
    public string landingAngle;
    public string landingGvalue;
    public string endLandingAngle;
    public string landingDistance;
    public string trialFlightTime;
    public string propertyTotalTime;
    public string propertyTotalScore;
    public string task;
    public string trackName;
    public string pilotTotalTime;
    public string pilotTotalScore;
    public string dlcCode;
    public int trackFlyTwice;
    public string groupName;
    public string flyMode2;
    public string task2;
    public string trackName2;
    public string pilotTotalTime2;
    public string pilotTotalScore2;
}

/// <summary>
/// Repeats id, groupName and the five 2-suffixed fields of AircraftGrade, and unlike the other
/// classes here carries no Serializable attribute.
/// </summary>
public class SecondGrade
{
    public long id;
    public string flyMode2;
    public string task2;
    public string trackName2;
    public string pilotTotalTime2;
    public string pilotTotalScore2;
    public string groupName;
}
