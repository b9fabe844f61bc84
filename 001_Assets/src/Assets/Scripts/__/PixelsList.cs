using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 涂装色块：贴图上同一颜色的所有像素坐标（PlaneAttribute 按颜色分组后存为 StreamingAssets/机型名.txt）
/// </summary>
[Serializable]
public class PixelsList
{
    /// <summary>
    /// 该色块的像素坐标 (x = 列, y = 行)
    /// </summary>
    public List<Vector2Int> _pixel32s = new List<Vector2Int>();

    /// <summary>
    /// 该色块在原贴图上的颜色（按 Color32 逐通道比较分组）
    /// </summary>
    public Color32 pixelsColor;
}
