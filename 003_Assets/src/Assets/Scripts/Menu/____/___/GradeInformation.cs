using UnityEngine;
using UnityEngine.UI;

// 成绩表 - 考核成绩信息Item
public class GradeInformation : MonoBehaviour
{
    public Text idText; // 飞行员账号
    public Text dateText;   // 考试日期
    public Text modeText;       // 考核模式
    public Text propertyTotalTimeText; // 资质考核总时长
    public Text propertyTotalScoreText; // 资质考核总分

    // 第一阶段
    public Text phase1Text;    // 第一阶段成绩

    // 第二阶段
    public Text phase2Text;     // 第二阶段成绩

    // 第三阶段
    public Text phase3Text;    // 第三阶段成绩

    // 未知
    public Text taskText;    // 任务场景
    public Text trackNameText;    // 航线名称
    public Text trialFlightTimeText;    // 试飞时间
    public Text pilotTotalTimeText;    // 飞行员总时长
    public Text pilotTotalScoreText;    // 飞行员总分

    public Image modeImage;       // 考核模式图标
    public Image flyModeImage;    // 第一次飞行难度图标
    public Text flyModeText;      // 第一次飞行难度（无难度时显示"-"）
    public Image flyTwice;        // 同一航线飞两次的标记
    public Text groupText;        // 组别
    // 第二次飞行
    public Image flyModeImage2;
    public Text flyModeText2;
    public Text taskText2;
    public Text pilotTotalTimeText2;
    public Text pilotTotalScoreText2;
    public Text totalScore;       // 总分
    public Text totalTime;        // 总时长

    public Button detailButton;    // 查看详细成绩按钮
    public Button deleteButton;    // 删除按钮
}
