/*
 * Penalises the aircraft for touching this object during a StuntRace round. A hit from a collider
 * tagged MeshBody or MeshBody1 counts once, and further hits are ignored until FixedUpdate has
 * counted more than 3 seconds. Each counted hit raises _hitTimes, adds 3 to _punishTime2 and plays
 * the hit sound. It also takes 10, 6.25 or 5 points (mode 0, 1 or other) from one PerPointList
 * entry. Which entry is reduced, and whether the total and display are refreshed, depends on the
 * static StuntRace.isRecoveryState and on lastPointIndex versus pointIndex.
 */
using UnityEngine;

public class TriggerEvent : MonoBehaviour
{
    StuntRace _StuntRace;
    float _recoveryTime;
    /// <summary>
    /// A cooldown for this object alone, separate from the static StuntRace.isRecoveryState.
    /// </summary>
    bool isRecoveryState=false;
    int mode;
    void Start()
    {
        Initiate();   
    }
  
    private void FixedUpdate()
    {  
        if (isRecoveryState)
        {
            _recoveryTime += Time.fixedDeltaTime;
            // The cooldown ends after more than 3 s of fixed steps, about 150 steps at 0.02 s.
            if (_recoveryTime > 3.0f)
            {
                _recoveryTime = 0;
                isRecoveryState = false;          
            }
        }
    }
    void Initiate()
    {
        // Passing true also finds a StuntRace on an inactive object.
        _StuntRace = FindObjectOfType<StuntRace>(true);
    }
    private void OnTriggerEnter(Collider other)
    {
        if (!isRecoveryState)
        {
            if (other.tag == "MeshBody"||other.tag=="MeshBody1")
            {    
                // The cooldown starts before scoring, so one pass through this object counts once.
                isRecoveryState = true;
                _recoveryTime = 0.0f;
                _StuntRace._hitTimes++;
                _StuntRace._punishTime2 += 3;
                _StuntRace.aircraftControl.PlayHitAudio();
                // This branch reduces the entry at pointIndex - 1, so pointIndex must be at least
                // 1 here.
                if (StuntRace.isRecoveryState)
                {
                        //第几个气柱
                        print("撞上了气柱1" + other.name);
                        if (Information.mode == 0)//高
                        {
                            StuntRace.PerPointList[_StuntRace.pointIndex - 1]-=10;
                        }
                        else if (Information.mode == 1)//中
                        {
                            StuntRace.PerPointList[_StuntRace.pointIndex - 1]-=6.25f;
                        }
                        else//低
                        {
                        StuntRace.PerPointList[_StuntRace.pointIndex - 1] -= 5f;
                        }
                      
                        if (Information.mode == 0)//高
                        {
                        // The penalty line is added to perOption only once, while the deduction
                        // repeats on every counted hit.
                        if (!_StuntRace.perOption.Contains("撞气柱"))
                        {
                            _StuntRace.perOption += "撞气柱" + "   " + (-10).ToString() + "\n";
                        }
                        }
                        else if (Information.mode == 1)//中
                        {
                        if (!_StuntRace.perOption.Contains("撞气柱"))
                        {
                            _StuntRace.perOption += "撞气柱" + "   "+ (-6.25f).ToString() + "\n";
                        }
                        }
                        else//低
                        {
                        if (!_StuntRace.perOption.Contains("撞气柱"))
                        {
                            _StuntRace.perOption += "撞气柱" + "   " + (-5f).ToString() + "\n";
                        }
                        }
                       
                        // Clamped at 0, e.g. an entry of 3 hit in mode 0 gives -7 and becomes 0.
                        // totalScore is then rebuilt as the sum of all entries and the new score
                        // is shown.
                        if (StuntRace.PerPointList[_StuntRace.pointIndex - 1] <= 0)
                        {
                            StuntRace.PerPointList[_StuntRace.pointIndex - 1] = 0;
                        }
                        StuntRace.totalScore = 0;
                        for (int i = 0; i < StuntRace.PerPointList.Count; i++)
                        {
                            StuntRace.totalScore += StuntRace.PerPointList[i];
                        }
                        _StuntRace.ShowPerScore("气柱" + _StuntRace.pointIndex + "     " + StuntRace.PerPointList[_StuntRace.pointIndex - 1] + "分", _StuntRace.perOption);
                }
                else
                {
                    print("撞上了else"+_StuntRace.lastPointIndex+"---"+_StuntRace.pointIndex);
                    // When lastPointIndex equals pointIndex, the entry at pointIndex itself is
                    // reduced (20 becomes 13.75 in mode 1). This path has no clamp, no perOption
                    // line, no new total and no display.
                    if (_StuntRace.lastPointIndex == _StuntRace.pointIndex)
                    {
                        if (Information.mode == 0)//高
                        {
                            StuntRace.PerPointList[_StuntRace.pointIndex] -= 10;
                        }
                        else if (Information.mode == 1)//中
                        {
                            StuntRace.PerPointList[_StuntRace.pointIndex] -= 6.25f ;
                        }
                        else//低
                        {
                            StuntRace.PerPointList[_StuntRace.pointIndex] -= 5;
                        }
                        print("撞上了气柱2" + other.name+StuntRace.isRecoveryState);
                    }
                    else
                    {
                        // Otherwise the pointIndex - 1 entry is reduced and the perOption line is
                        // added once, but nothing is clamped, totalled or shown.
                        if (Information.mode == 0)//高
                        {
                            StuntRace.PerPointList[_StuntRace.pointIndex-1] -= 10;
                        }
                        else if (Information.mode == 1)//中
                        {
                            StuntRace.PerPointList[_StuntRace.pointIndex-1] -= 6.25f;
                        }
                        else//低
                        {
                            StuntRace.PerPointList[_StuntRace.pointIndex-1] -= 5;
                        }

                        if (!_StuntRace.perOption.Contains("撞气柱"))
                        {
                            if (Information.mode == 0)//高
                            {
                                _StuntRace.perOption += "撞气柱" + "   " + (-10).ToString() + "\n";
                            }
                            else if (Information.mode == 1)//中
                            {
                                _StuntRace.perOption += "撞气柱" + "   " + (-6.25f).ToString() + "\n";
                            }
                            else//低
                            {
                                _StuntRace.perOption += "撞气柱" + "   " + (-5).ToString() + "\n";
                            }
                        }
                        print("撞上了气柱3" + other.name + StuntRace.isRecoveryState);
                    }
                    
                }
            }
            
        }
          
    }
}
