/*
 * Holds one competition stage: name, ticket count, track, item, entry and end times, with stageId
 * defaulting to -1 and promotionLimit to 0.
 */
using UnityEngine;

/// <summary>
/// 当赛事阶段是航线飞行的时候，将会出现临时航线ID。
/// </summary>
public class Stage 
{
    public string stageName;
    public int ticketNum;
    public int trackId;
    public int stageId = -1;
    public int competitionItem;
    /// <summary>
    /// 新购买赛事的名称
    /// </summary>
    public string competitionName;
    public int entryTime;
    public int endTime;
    public int promotionLimit = 0;

    
}
