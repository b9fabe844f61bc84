/*
 * Plain data holders with no behavior of their own. limits and selbevelLists carry parallel
 * numeric and text fields under different prefixes, and RankS pairs code and message with a
 * personal value, a personalTop number and a list of selbevelLists. limitList and bests each wrap
 * a List<limits>, VerifyUserName holds a single userName, and every class here except RankS is
 * marked [Serializable].
 */
using System;
using System.Collections.Generic;
using UnityEngine;
[Serializable]
public class VerifyUserName
{
    public string userName;
}

[Serializable]
public class limits
{
    public int selbevelCheckPoint;
    public int selbevelGrade;
    public int selbevelTimeAll;
    public int selbevelTimePenalty;
    public string createTime;
    public int selbevelUserId;
    public string createUser;
    public int selbevelId;
    public int updateTime;
    public int selbevelTopFlightTime;
    public string selbevelProjectName;
    public int selbevelFlightTime;
}

[Serializable]
public class selbevelLists
{
    public string createTime;
    public string createUser;
    public int selbevelTopCheckPoint;
    public int selbevelTopFlightTime;
    public int selbevelTopGrade;
    public int selbevelTopId;
    public int selbevelTopUserId;
    public string selbevelTopProjectName;
    public int selbevelTopTimeAll;
    public int selbevelTopTimePenalty;
    public string updateTime;
}

public class RankS
{
    public int code;
    public string message;
    public string personal;
    public int personalTop;
    public List<selbevelLists> selbevelList = new List<selbevelLists>();
}

[Serializable]
public class limitList
{
    public List<limits> limit = new List<limits>();
}
[Serializable]
public class bests
{
    public List<limits> best = new List<limits>();
}
