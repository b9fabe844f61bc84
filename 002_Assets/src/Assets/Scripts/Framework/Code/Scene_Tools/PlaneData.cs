/*
 * Serializable model of an edited plane: per-part index choices, texture paths, per-part weights
 * and local transforms, flags and a centre-of-gravity point. PlaneData sits at the centre.
 * ManagerModelLocalData and LocalPlaneDataMD5 each embed one next to their display name,
 * registration and texture fields. StaticHolder keeps one shared PlaneData and lists of
 * LocalPlaneDataMD5 records for local and server planes.
 */
using System;
using UnityEngine;
using System.Security.Cryptography;

/// <summary>
/// 飞机的四张贴图
/// </summary>
[Serializable]
public class PlaneTexture4
{
    /// <summary>
    /// The array is allocated with four slots, so indexes 0 to 3 are valid at once, but each
    /// Texture2D in it starts null until assigned.
    /// </summary>
    public Texture2D[] planeTexture = new Texture2D[4];
}

/// <summary>
/// 编辑器对所有物品的修改情况
/// </summary>
[Serializable]
public class ModifyTransData
{
    public Vector3 localPosition;
    public Quaternion localRotation;
    public Vector3 localScale;
}

/// <summary>
/// 飞机的Index
/// </summary>
[Serializable]
public class ModuleIndex
{
    public int BodyIndex;
    public int LeftWingIndex;
    public int RightWingIndex;
    public int TailHLIndex;
    public int TailHRIndex;
    public int TailVIndex;
    public int ThrustObjIndex;
}

[System.Serializable]
public class PlaneData
{
    /// <summary>
    /// Unlike the per-part ModifyTransData fields below, this has no initializer.
    /// </summary>
    public ModuleIndex moduleIndex;//总索引
    public string planeTexture01;//主贴图和路径
    public string planeTexture02;
    public string planeTexture03;
    public string planeTexture04;
    public float thrust;//升力大小
    public int thrustType;//引擎数量
    public float totalWeight;//飞机总重量
    public float PolesWeight;
    public float BodyWeight;
    public float LwingWeight;
    public float RwingWeight;
    public float LtailWeight;
    public float RtailWeight;
    public float VtailWeight;
    public bool isToCloseFloor;//上分辨率关掉地面，只在本软件中用
    public bool isCanNotFlying;//自动生成的为true，手动改的都为false，用于检测飞机型号是否正确，手动编辑的飞机型号很容易出错
    public bool isCOGI;//重心点计算是否正确， 有可能自动生成的矩阵无法拟合，和手动编辑的一样为true，通过人类识别，探测是否飞机有问题
    /// <summary>
    /// Each part's transform record is created with the object, so a fresh PlaneData has zeroed
    /// records rather than nulls; the default Quaternion is all zeros, not identity.
    /// </summary>
    public ModifyTransData PlaneBody = new ModifyTransData();
    public ModifyTransData LeftWing = new ModifyTransData();
    public ModifyTransData RightWing = new ModifyTransData();
    public ModifyTransData Tail_H_L = new ModifyTransData();
    public ModifyTransData Tail_H_R = new ModifyTransData();
    public ModifyTransData Tail_V = new ModifyTransData();
    public Vector3 Gpos;//飞机重心点，由所有模块的SeaPosition*重量/总质量
}

[System.Serializable]
public class ManagerModelLocalData
{
    public string number;//飞机的型号
    public string name;//飞机的名字，用于显示
    public string chartlet;//飞机的注册号
    public PlaneData planeInfo;//飞机参数,从json数据中变过来
    public int id;//vs主键id
    public string planeTexture01;
    public string planeTexture02;
    public string planeTexture03;
    public string planeTexture04;
}
#region 方便加密MD5，释放整个目录
/// <summary>
/// One record describes a whole saved plane: a hash-named string and a path for each texture and
/// the plane data, a screenshot hash, and the full PlaneData embedded, so it can be stored or
/// compared as a unit.
/// </summary>
[Serializable]
public class LocalPlaneDataMD5
{
    public long id;//uuid
    public int number;//slot
    public string name;//飞机的名字，用于显示
    public string planeTexture01MD5;
    public string planeTexture02MD5;
    public string planeTexture03MD5;
    public string planeTexture04MD5;
    public string screenShotMD5;
    public string planeDataMD5;
    public string planeTexture01Path;
    public string planeTexture02Path;
    public string planeTexture03Path;
    public string planeTexture04Path;
    public string chartlet;//飞机的注册号
    public string planeDataPath;
    public PlaneData planeData;
}
#endregion
