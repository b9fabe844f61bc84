/*
 * Plain data holders for downloadable content. DLCItem pairs a Texture with a name, a key and
 * status strings, while the other classes model request bodies built from dlc codes and an
 * snNumber, plus replies shaped as code, msg and data. None has methods, and every class is
 * [Serializable], so Unity's serializer and JsonUtility can handle their public fields.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
[Serializable]
public class DLCItem
{
    public string softName;
    public string dlcKey;//dlcKey
    public string dlcName;
    /// <summary>
    /// 贴图
    /// </summary>
    public Texture texture;
    /// <summary>
    /// 判断状态
    /// </summary>
    public string dlcStatus;
    /// <summary>
    /// Key激活状态
    /// </summary>
    public string keyStatus;
    /// <summary>
    /// 解锁状态
    /// </summary>
    public string expireDate = "";
}
[Serializable]
public class GetDlcUser
{
    public int code;
    public string msg;

    /// <summary>
    /// Initialized, so a newly constructed reply exposes an empty list rather than null.
    /// </summary>
    public List<GetDlcUserData> data = new List<GetDlcUserData>();

}
[Serializable]
public class GetDlcUserData
{
    public string dlcCode;
    public string dlcName;
    public string statusValue;
    public string sourceValue;
}
[Serializable]
public class ActiveDlc
{
    public string dlcCode;
    public string keyCode;
    public string snNumber;
}
[Serializable]
public class DlcCode
{
    public string dlcCode;
    public string snNumber;
}
[Serializable]
public class DlcCodes
{
    /// <summary>
    /// Holds several codes in one array next to a single snNumber, where DlcCode holds just one.
    /// </summary>
    public string[] dlcCodes;
    public string snNumber;
}
[Serializable]
public class StatusValue
{
    public int code;
    public string msg;
    /// <summary>
    /// Unlike the list in GetDlcUser, this field has no initializer, so it is null in a new
    /// StatusValue until assigned.
    /// </summary>
    public StatusValueData data;

}
[Serializable]
public class StatusValueData
{
    public string statusValue;
}
[Serializable]
public class UUIDObj1
{
    public List<UUID1> uuIdlist = new List<UUID1>();
}
