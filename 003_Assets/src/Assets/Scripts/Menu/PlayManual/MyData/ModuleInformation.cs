using UnityEngine;
using UnityEngine.UI;

//模块自测 -- 模块自测信息Item
public class ModuleInformation : MonoBehaviour
{

    public Text idText;         // 他人账号和

    public Text modeText;       // 自测模式
    public Text timeText;       // 飞行时长
    public Text taskText;       // 任务场景
    public Text trackNameText;  // 航线名称
    public Image modeImage;         // 自测模式图标
    public Image flyModeImage;      // 第一次飞行难度图标
    public Text flyModeText;        // 第一次飞行难度（无难度时显示"-"）
    public Image trackFlyTwiceIcon; // 同一航线飞两次的标记
    public Image flyModeImage2;     // 第二次飞行难度图标
    public Text flyModeText2;
    public Text taskText2;          // 第二次飞行任务场景
    public Text trackNameText2;     // 第二次飞行航线名称
    public Button startButton;    // 查看详细成绩按钮
    public Button deleteButton;    // 删除按钮
    void Start()
    {

    }


    void Update()
    {

    }
}
