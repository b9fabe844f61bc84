/*
 * Serializable holder for one UI row's mask, two button objects and two integer state flags.
 */
using System;
using UnityEngine;

[Serializable]
public class UIStyle
{
    //遮罩
    public GameObject mask;
    //限时训练按钮
    public GameObject limitObj;
    //跑车训练按钮
    public GameObject vipObj;
    //限时信息后面的状态
    public int state;
    //时间行和会跑车行是否已结束
    public int rowState;
}
