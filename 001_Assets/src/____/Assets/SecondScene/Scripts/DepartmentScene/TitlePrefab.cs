using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 生成出来的一个标题按钮：子物体0是高亮底图，子物体1是普通底图（带锁图），子物体2放该标题的模块
/// </summary>
public class TitlePrefab
{
    public GameObject titlePrefab;//标题实例
    public GameObject titleModule;//模块的父物体
    public Image highLightImage;
    public Image normalImage;
    public Image lockImage;
    public Text highLightText;
    public Text normalText;
    public List<GameObject> moduleList = new List<GameObject>();//模块实例
    public int modulePageCount;//模块总页数
    public int modulePageIndex;//模块当前页

    private bool isLock;
    private bool isHighLight;

    /// <summary>
    /// 是否锁定（补位用的空标题）：显示锁图，不能高亮
    /// </summary>
    public bool IsLock
    {
        get { return isLock; }
        set
        {
            isLock = value;
            if (lockImage != null)
            {
                lockImage.gameObject.SetActive(isLock);
            }
            if (isLock)
            {
                IsHighLight = false;
            }
        }
    }

    /// <summary>
    /// 是否高亮（当前选中的标题）：高亮底图和普通底图二选一，选中的标题才显示它的模块
    /// </summary>
    public bool IsHighLight
    {
        get { return isHighLight; }
        set
        {
            isHighLight = value && !isLock;
            if (highLightImage != null)
            {
                highLightImage.gameObject.SetActive(isHighLight);
            }
            if (normalImage != null)
            {
                normalImage.gameObject.SetActive(!isHighLight);
            }
            if (titleModule != null)
            {
                titleModule.SetActive(isHighLight);
            }
        }
    }
}
