using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 自定义颜色面板的取色器：当前选中的颜色显示在面板的“color”图片上（添加、替换自定义颜色时从那里读取）
/// </summary>
public class ColorPick : MonoBehaviour
{
    public Image color;  //当前颜色预览

    /// <summary>
    /// 把取色器设为某个颜色（替换自定义颜色时先显示原来的颜色）
    /// </summary>
    public void SetColor(Color c)
    {
        if (color == null)
        {
            Transform t = transform.Find("color");
            if (t != null) color = t.GetComponent<Image>();
        }
        if (color != null)
        {
            color.color = c;
        }
    }
}
