/*
 * Holds competition data: a per-user entry record, a competition definition, a sign-up form, a
 * ticket count and ranking rows. U_UserEnterCompetition, Competition and SignUpRace each carry
 * competitionItem1 to competitionItem5 side by side.
 */
using UnityEngine;

public class U_UserEnterCompetition
{
    public int u_competitionId;
    public int userId;
    public string competitionName;
    public int ifEntry;
    public int ifApply;
    public int competitionItem1;
    public int competitionItem2;
    public int competitionItem3;
    public int competitionItem4;
    public int competitionItem5;
    public string applyTime;
}
public class Competition
{
    public int competitionId;
    public string competitionName;
    public int ticketNum;
    public int ifNational;
    public int ifUse;
    public int competitionItem1;
    public int competitionItem2;
    public int competitionItem3;
    public int competitionItem4;
    public int competitionItem5;
    public string competitionPhoto;
    public int itemLimit;
}

public class SignUpRace
{
    public string realName;
    public string ID;
    public string userPhone;
    public string competitionName;
    public int competitionItem1;
    public int competitionItem2;
    public int competitionItem3;
    public int competitionItem4;
    public int competitionItem5;
    public string copetitionCode;
    public int competitionId;
    /// <summary>
    /// A new SignUpRace starts with eventUserType 1 and companyName "个人" until the caller
    /// overwrites them.
    /// </summary>
    public int eventUserType=1;
    public string companyName="个人";
}
public class Ticket
{
    public string competitionName;
    public string stageName;
    public int competitionItem;
    public int ticketNum;
}
public class Rankingg
{
    public string userName;
    public int rank;
    /// <summary>
    /// time starts at -1 rather than 0, so a row whose time was never assigned reads as -1, not as
    /// a zero time.
    /// </summary>
    public double time = -1;
}
public class RaceRanking
{
    public string userName;
    public string userPhone;
    public int rank;
    public int groupID;
    /// <summary>
    /// Same -1 default as Rankingg.time; RaceRanking adds userPhone and groupID.
    /// </summary>
    public double time = -1;
}
public class MyAllRank
{
    public int userId;
    public int flightTime;
}
