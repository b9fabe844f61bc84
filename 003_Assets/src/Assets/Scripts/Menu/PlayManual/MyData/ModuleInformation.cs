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
    public Button startButton;    // 查看详细成绩按钮
    public Button deleteButton;    // 删除按钮
    void Start()
    {

    }


    void Update()
    {

    }
}
