/*
 * Judges which answer hoop the player's body passes through and reports it to the DualTaskManage
 * on the "Manage" object. One second after Start, Initiate gathers the hoops from the parent's
 * third child and reads the correct index for this track. OnTriggerEnter then measures each hoop
 * against the entering collider and reports the first close one as a right or wrong pass.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using Best.HTTP;
using UnityEngine;
using UnityEngine.SceneManagement;
using Rewired;

public class DualThroughRing : MonoBehaviour
{
    public List<GameObject> _circleList = new List<GameObject>();
    private DualTaskManage dualTaskManage;

    private int mode = 2; // 0:Easy,1:Normal,2:Hard
  
    private int Penaltytime = 0; // (如果需要懲罰時間再用)
    public float circleDistance;
    public bool isThrough = false;
    private int correctOptionIndex;  // 目前題目正確答案對應的孔環索引

    /// <summary>
    /// 增加延遲初始化，確保父物件Layout完成後再收集孔環
    /// </summary>
    void Start()
    {
        // 延遲1秒初始化
        Invoke(nameof(Initiate), 1f);
    }

    void Initiate()
    {
        // --- (1) 收集孔環 ---
        _circleList.Clear();
        dualTaskManage = GameObject.Find("Manage").GetComponent<DualTaskManage>();
        // Hoop order follows child order under GetChild(2), so list index i must line up with the
        // answer index stored in correctAnswerList.
        for (int i = 0; i < transform.parent.GetChild(2).childCount; i++)
        {
            _circleList.Add(transform.parent.GetChild(2).GetChild(i).gameObject);
        }

        // When trackIndex runs past the answer list, hoop 0 is treated as correct.
        if (dualTaskManage.trackIndex < dualTaskManage.correctAnswerList.Count)
           correctOptionIndex = dualTaskManage.correctAnswerList[dualTaskManage.trackIndex];        
        else
           correctOptionIndex = 0;
    }
    // Update is called once per frame
    void Update()
    {
       
    }

    void OnTriggerEnter(Collider other)
    {
        print(other.name);
        if (other.tag == "MeshBody")
        {
            isThrough = false;
            for (int i = 0; i < _circleList.Count; i++)
            {
                // Distance from a hoop's centre to the nearest point on the body collider. A value
                // of 40 or less means the body reached that hoop.
                circleDistance = Vector3.Distance(other.ClosestPoint(_circleList[i].transform.position), _circleList[i].transform.position);
                print(i + ":" + circleDistance);
                if (circleDistance <= 40)
                {
                    isThrough = true;
                    if (i == correctOptionIndex)
                        dualTaskManage.OnCorrectHoopPassed();
                    else
                        dualTaskManage.OnWrongHoopPassed();
                    // Returning here reports at most one hoop per trigger entry: the first one in
                    // list order that is within range.
                    return;
                }  
            }
        }
    }
}
