using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 组别按钮：GroupSelectUI/Layout 下的一项，显示一个比赛组别的名称，点击时把该组别回传给 RaceManage
/// </summary>
public class GroupItem : MonoBehaviour
{
    public Image background;//按钮背景（RaceManage 按序号换图）

    private BuildPublisher.RaceGroupInfo group;
    private Action<BuildPublisher.RaceGroupInfo> onClick;
    private Button button;

    /// <summary>
    /// 绑定组别数据和点击回调
    /// </summary>
    public void Bind(BuildPublisher.RaceGroupInfo group, Action<BuildPublisher.RaceGroupInfo> onClick)
    {
        this.group = group;
        this.onClick = onClick;
        if (background == null)
        {
            background = GetComponent<Image>();
        }
        //显示组别名称（模板按钮里可能是 Text 也可能是 TMP）
        string groupName = group != null ? group.name : "";
        Text text = GetComponentInChildren<Text>(true);
        if (text != null)
        {
            text.text = groupName;
        }
        TMP_Text tmpText = GetComponentInChildren<TMP_Text>(true);
        if (tmpText != null)
        {
            tmpText.text = groupName;
        }
        if (button == null)
        {
            button = GetComponent<Button>();
            if (button == null)
            {
                button = gameObject.AddComponent<Button>();
            }
        }
        //克隆来的按钮可能带着模板的监听，先清掉
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        if (onClick != null)
        {
            onClick(group);
        }
    }
}
