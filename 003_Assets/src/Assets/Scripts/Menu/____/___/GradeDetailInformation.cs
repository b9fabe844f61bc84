using UnityEngine;
using UnityEngine.UI;

public class GradeDetailInformation : MonoBehaviour
{
    public Text accountText; // 飞行员账号
    public Text modeText;
    public Text dateText;   // 考试日期
    public Text propertyTotalTimeText; // 资质考核总时长
    public Text propertyTotalScoreText; // 资质考核总分

    // 第一阶段
    public Text phase1Text;    // 第一阶段成绩
    public Text runningDistanceText; //跑道距离
    public Text runningAngleText;  // 跑道角度
    public Text climbingTimeText;  // 起飞时间
    public Text climbingAngleText; // 起飞仰角

    // 第二阶段
    public Text phase2Text;     // 第二阶段成绩
    public Text directionAngleText;    // 飞行航向
    public Text flyingRollText;    // 飞行滚转
    public Text flyingTimeText;    // 空中时间
    public Text flyHighminsText;    //是否两次低于50米

    // 第三阶段
    public Text phase3Text;    // 第三阶段成绩
    public Text landingTimeText;    // 着陆时间
    public Text landingAngleText;    // 接地航向
    public Text landingGvalueText;    // 着陆载荷
    public Text endLandingAngleText;    // 最终着陆航向

    public Text landingDistanceText;    // 着陆距离
    public Text trialFlightTimeText;    // 试飞时间

    // 未知
    public Text taskText;    // 任务场景
    public Text trackNameText;    // 航线名称
    public Text pilotTotalTimeText;    // 飞行员总时长
    public Text pilotTotalScoreText;    // 飞行员总分

    public Text groupNameText;    // 组别
    // 第二次飞行
    public Image Task2BG;
    public Text taskText2;
    public Text trackNameText2;
    public Text pilotTotalTimeText2;
    public Text pilotTotalScoreText2;
    public Text totalScore;       // 总分
    public Text totalTime;        // 总时长


    void Start()
    {

    }


    void Update()
    {

    }
}
