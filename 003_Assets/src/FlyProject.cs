/*
 * Holds state shared across the program: static fields keep the chosen aircraft, mode, scene and
 * track, and static lists describe aircraft entries. The serializable classes give field layouts
 * for messages, tokens, user records and hangar entries.
 */
using System.Collections.Generic;

//参数传递类 储存存档信息
public class Information
{
    /// <summary>
    /// Static, so one value is shared process-wide; each starts at 0 until assigned.
    /// </summary>
    public static int aircraftIndex;//储存所选飞机编号
    public static int mode;//储存所选飞机mode
    public static int sceneIndex;//储存所选场景编号
    public static int trackIndex;//储存所选赛道编号
}

//飞机信息
public class AircraftInformation
{
    /// <summary>
    /// The lists start empty. Entries line up by index only if callers add to all four together.
    /// </summary>
    public static List<string> planeJsonList = new List<string>();//飞机文件名列表
    public static List<int> bodyIndexList = new List<int>();//飞机包体体号列表
    public static List<string> textureList = new List<string>();//飞机涂装路径列表
    public static List<string> nameList = new List<string>();//飞机名称列表
}

/// <summary>
/// Serializable with public fields, so serializers that handle such types can read and write every
/// field.
/// </summary>
[System.Serializable]
public class Message
{
    public int code;
    public string data;
}

[System.Serializable]
public class UUIDObj
{
    /// <summary>
    /// Initialized empty, so a new instance never holds a null list.
    /// </summary>
    public List<UUID> uuIdlist = new List<UUID>();
}


[System.Serializable]
public class UUID1
{
    public string username;
    public string password;
    public string uuId;
    public string token;
    public string phone;
    public bool isVR;
    public long id;
}

//远端服务器返回的token
[System.Serializable]
public class Token
{
    public string token;
    public int IsBISAI;
    public int clientType;
}

[System.Serializable]
public class GetHangarList
{
    /// <summary>
    /// 机库预设编号
    /// </summary>
    public long id;
    /// <summary>
    /// 机库FIFO编号
    /// </summary>
    public int slot;
    /// <summary>
    /// 用户id
    /// </summary>
    public string uuid;
    /// <summary>
    /// JSON文本
    /// </summary>
    public string planeInfo;
    /// <summary>
    /// 贴花
    /// </summary>
    public string charlet;
    /// <summary>
    /// 贴花命名
    /// </summary>
    public string chartletName;
}

[System.Serializable]
public class GetHangarListObj
{
    /// <summary>
    /// Initialized empty, so a new instance never holds a null list.
    /// </summary>
    public List<GetHangarList> getHangarLists = new List<GetHangarList>();
}

