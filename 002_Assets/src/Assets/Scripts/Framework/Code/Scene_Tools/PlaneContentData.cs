/*
 * Plain serializable data holders: one record describes a plane entry by id, display name,
 * registration and JSON parameters, and two upload records carry task, track, score and time as
 * strings, the second set for VR.
 */
using UnityEngine;
[System.Serializable]
public class PlaneInfoData
{
    public string uuid;        //飞机的编号，一般都是过程生成
    public string name;        //飞机的名字，用于显示
    public string chartlet;    //飞机的注册号
    public string chartletName;//贴图的名字
    public string planeInfo;   //飞机参数JSON数据
    public int slot;           //服务器那边
}

public class PlaneUploadData
{
    public long id;//第几层
    public string task;
    public string trackName;
    public string drivingScore;
    public string drivingTime;
}
public class PlaneUploadDataVR
{
    public long id;//第几层
    public string taskVR;
    public string trackNameVR;
    public string drivingScoreVr;
    public string drivingTimeVr;
}
