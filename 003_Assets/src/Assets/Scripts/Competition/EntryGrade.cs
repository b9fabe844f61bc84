/*
 * Holds one stage result: stage and competition identifiers, a time and a rank.
 */
using UnityEngine;
public class EntryGrade 
{
    public int stageId;
    public string stageName;
    public int trackId;
    public int competitionItem;
    public string competitionName;
    public double time;
    public int rank;
}
