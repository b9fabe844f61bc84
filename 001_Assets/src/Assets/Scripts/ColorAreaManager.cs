using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 涂装：进入涂装模式（enabled）后，点击飞机零件，把点中的色块（PlaneAttribute 的像素分组）涂成当前颜色 color，
/// 每一步记入 RecordColor 以便撤销、重做。
/// </summary>
public class ColorAreaManager : MonoBehaviour
{
    public Color color = Color.white;  //当前涂装颜色

    void Update()
    {
        if (!Input.GetMouseButtonDown(0)) return;
        if (EventSystem.current != null && EventSystem.current.IsPointerOverGameObject()) return;
        if (Camera.main == null) return;

        RaycastHit hit;
        if (!Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 1000.0f)) return;

        PlaneAttribute planeAttribute = hit.transform.GetComponentInParent<PlaneAttribute>();
        Texture2D texture = GetTexture(hit.transform);
        if (planeAttribute == null || planeAttribute._pixelsLists == null || texture == null) return;

        int x = (int)(hit.textureCoord.x * texture.width);
        int y = (int)(hit.textureCoord.y * texture.height);
        int areaIndex = FindArea(planeAttribute._pixelsLists, x, y);
        if (areaIndex < 0) return;

        Color oldColor = texture.GetPixel(x, y);
        RecordColor recordColor = GetComponent<RecordColor>();
        if (recordColor != null)
        {
            recordColor.AddNewColorStep(hit.transform, areaIndex, oldColor, color);
            recordColor.isRedo = false;
        }
        ToColor(areaIndex, planeAttribute._pixelsLists, hit.transform);
    }

    /// <summary>
    /// 用当前颜色涂一个色块
    /// </summary>
    public void ToColor(int areaIndex, List<PixelsList> pixelsLists, Transform obj)
    {
        ToColor(areaIndex, pixelsLists, obj, color);
    }

    /// <summary>
    /// 把零件贴图上第 areaIndex 个色块的所有像素涂成 areaColor
    /// </summary>
    public void ToColor(int areaIndex, List<PixelsList> pixelsLists, Transform obj, Color areaColor)
    {
        if (pixelsLists == null || areaIndex < 0 || areaIndex >= pixelsLists.Count) return;
        Texture2D texture = GetTexture(obj);
        if (texture == null) return;

        foreach (Vector2Int pixel in pixelsLists[areaIndex]._pixel32s)
        {
            texture.SetPixel(pixel.x, pixel.y, areaColor);
        }
        texture.Apply();
    }

    //零件所用的贴图（同一机型的零件共用一张）
    private static Texture2D GetTexture(Transform obj)
    {
        if (obj == null) return null;
        Renderer render = obj.GetComponent<Renderer>();
        if (render == null) render = obj.GetComponentInChildren<Renderer>();
        if (render == null || render.material == null) return null;
        return render.material.mainTexture as Texture2D;
    }

    //像素 (x, y) 所在的色块
    private static int FindArea(List<PixelsList> pixelsLists, int x, int y)
    {
        for (int i = 0; i < pixelsLists.Count; i++)
        {
            if (pixelsLists[i] != null && pixelsLists[i]._pixel32s != null && pixelsLists[i]._pixel32s.Contains(new Vector2Int(x, y)))
            {
                return i;
            }
        }
        return -1;
    }
}
