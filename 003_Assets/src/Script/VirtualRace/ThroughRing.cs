/*
 * Scores one pass through a ring for ThroughRingManage. When a collider tagged MeshBody enters,
 * its distance to the ring centre (the first child of this object's parent) decides the outcome.
 * Under 100, the current ring is hidden, its score is recorded, and the next ring is shown or the
 * round ends.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ThroughRing : MonoBehaviour
{
    ThroughRingManage _throughRingManage;//钻圈管理脚本
    GameObject _circle;//圈
    int Penaltytime = 0;//特技时间
    public float circleDistance = 0;//距离中心
    int mode = 2;//模式
    void Start()
    {
        Initiate();
    }
    void Initiate()
    {
        _throughRingManage = GameObject.Find("Manage").GetComponent<ThroughRingManage>();
        _circle = transform.parent.GetChild(0).gameObject;
    }
    void Update()
    {
        
    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "MeshBody")
        {
           
               
                // Measured from the nearest point of the entering collider rather than its origin,
                // so passing through the centre gives 0.
                circleDistance = Vector3.Distance(other.ClosestPoint(_circle.transform.position),_circle.transform.position);
                if (circleDistance  < 100)
            {
                    _throughRingManage._trackList[_throughRingManage._trackIndex].SetActive(false);
                    float perScore = 0;
                // The score falls linearly to 0 at distance 100, with a maximum of 10 in mode 0, 5
                // in mode 1 and 4 otherwise, rounded to two decimals. For example, distance 20
                // gives 8.00, 4.00 and 3.20.
                if (Information.mode == 0)//高
                {
                        perScore = Mathf.RoundToInt((5 - circleDistance * 0.05f) * 2*100)/100f;
                }
                   else if (Information.mode == 1)//中
                {
                        perScore = (Mathf.RoundToInt((5 - circleDistance * 0.05f) * 1*100))/ 100f;
                }
                   else//低
                {
                        perScore = Mathf.RoundToInt((4 - circleDistance * 0.04f) * 1 * 100) / 100f;
                }
                ThroughRingManage.PerPointList.Add(perScore);
                ThroughRingManage.Point += float.Parse(perScore.ToString("0.00"));//四舍五入保留两位小数
                    _throughRingManage._trackIndex += 1;
                    _throughRingManage.aircraftControl.PlayThroughAudio();
                    // _trackIndex has already been advanced, so this tests whether another ring
                    // exists. After the last one, isEnd with IsFall false makes the manager load
                    // the score scene.
                    if (_throughRingManage._trackIndex < _throughRingManage._trackList.Count)
                    {
                        _throughRingManage._trackList[_throughRingManage._trackIndex].SetActive(true);

                        _throughRingManage.ShowPerScore(perScore.ToString("0.00"), (Mathf.RoundToInt(circleDistance * 100) / 100f).ToString("0.00"));
                    }
                    else
                    {
                        _throughRingManage.ShowPerScore(perScore.ToString("0.00"), (Mathf.RoundToInt(circleDistance * 100) / 100f).ToString("0.00"));
                        ThroughRingManage.isEnd = true;
                        ThroughRingManage.IsFall = false;
                    }
            }
                else
                {
                    Debug.Log("失败");
                }
                
            

        }
    }
}
