using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 自定义颜色面板的取色器：红、绿、蓝三个滑条调出颜色，当前选中的颜色显示在面板的“color”图片上（添加、替换自定义颜色时从那里读取）
/// </summary>
public class ColorPick : MonoBehaviour
{
    public Image color;  //当前颜色预览
    public Slider r, g, b;  //红、绿、蓝滑条（0~1）：拖动时改变当前颜色

    void Start()
    {
        if (color == null)
        {
            Transform t = transform.Find("color");
            if (t != null) color = t.GetComponent<Image>();
        }
        if (color != null) SetColor(color.color);
        r.onValueChanged.AddListener(v => SetColor(new Color(v, color.color.g, color.color.b)));
        g.onValueChanged.AddListener(v => SetColor(new Color(color.color.r, v, color.color.b)));
        b.onValueChanged.AddListener(v => SetColor(new Color(color.color.r, color.color.g, v)));
    }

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
            r.SetValueWithoutNotify(c.r);
            g.SetValueWithoutNotify(c.g);
            b.SetValueWithoutNotify(c.b);
        }
    }
}
