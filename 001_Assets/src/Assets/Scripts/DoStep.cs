using System;
using UnityEngine;

/// <summary>
/// 一步编辑记录：操作的零件与当时的位置、旋转、缩放
/// </summary>
[Serializable]
public class DoStep
{
    public Transform optObject;
    public bool isChangeActive;     // 这一步是否改变了零件的显示状态
    public Vector3 stepPostion;
    public Quaternion stepRotation;
    public Vector3 stepScale;
}
