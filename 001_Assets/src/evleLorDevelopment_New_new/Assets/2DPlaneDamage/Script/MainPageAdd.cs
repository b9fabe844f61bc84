using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 主页面的附加内容切换：主内容与搭建内容二选一显示。
/// MainPageScript 按返回来源调用（从搭建返回显示搭建内容，其余显示主内容），界面上的切换 Toggle 也调用它。
/// </summary>
public class MainPageAdd : MonoBehaviour
{
    public GameObject mainContent;//主内容
    public GameObject buildContent;//搭建内容
    public Toggle contentToggle;//切换开关：isOn 为主内容

    /// <summary>
    /// 切换显示内容
    /// </summary>
    /// <param name="showMain">true 显示主内容，false 显示搭建内容</param>
    public void ToggleContent(bool showMain)
    {
        if (mainContent != null)
        {
            mainContent.SetActive(showMain);
        }
        if (buildContent != null)
        {
            buildContent.SetActive(!showMain);
        }
        if (contentToggle != null && contentToggle.isOn != showMain)
        {
            contentToggle.SetIsOnWithoutNotify(showMain);
        }
    }
}
