using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 新机库系统：记下当前选中飞机的缩略图；「驾驶」按钮把选中飞机存为待飞飞机后进入自由飞行选图界面。
/// 与 MyHangerScript 挂在同一物体上。
/// </summary>
public class MyHangerScriptAdd : MonoBehaviour
{
    public Button DriveBtn;                 // 驾驶按钮（机库里有飞机时才可点，由 MyHangerScript 控制）

    public Texture2D CurrentThumb { get; set; }   // 当前选中飞机的缩略图

    private void Start()
    {
        if (DriveBtn != null) DriveBtn.onClick.AddListener(OnDriveClicked);
    }

    private void OnDriveClicked()
    {
        MyHangerScript hanger = GetComponent<MyHangerScript>();
        if (hanger == null) return;
        // 保存当前选中飞机（PlaneData + 4 张贴图）到 StreamingAssets，供飞行场景读取
        hanger.JumpToDrive();
        StaticHolder.isClearRaceInformation = true;
        SceneLoader.Instance.LoadScene(SceneEnum.SelectMenu2D, 0);
    }
}
