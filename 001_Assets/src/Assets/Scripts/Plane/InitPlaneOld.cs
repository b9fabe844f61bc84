/*
 * Builds the aircraft report record airInfo from the assembled model and from values recorded
 * during a flight. GetAirInfo1 measures the six parts (body, two wings, two horizontal tails,
 * vertical tail) through GetTramsformParameter, which rounds positions, sizes and inspector
 * rotations to two decimals. From these it sets symmetry flags, thrust-to-mass, wing and tail
 * areas, aspect ratio, chord lengths and lift-point distances. GetAirInfo2 turns accumulated
 * per-phase totals and phase time markers (takeoff, climb, level-off, cruise, descent, approach)
 * into rounded averages and distances. Where a phase's end marker is earlier than its start, it
 * substitutes totalTime. GetImageIndexBySceneIndex maps a scene index to an image slot.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;


public partial class InitPlaneOld : MonoBehaviour
{
    /// <summary>
    /// GetAirInfo1 reads its mass and centerOfMass for thrust-to-mass, mass-to-area and both
    /// lift-point distances, and uses its transform as the frame the wing reference points are
    /// converted into.
    /// </summary>
    public Rigidbody rigidbody;
    public Text UserNameText;
    public AircraftPhysics aircraftPhysics;
    public AirplaneController airplaneController;
    public GameObject airCraft;
    /// <summary>
    /// These are the parts GetAirInfo1 measures. Every part except PlaneBody is measured relative
    /// to PlaneBody's rounded local x. LeftWing and RightWing also need a second child whose first
    /// child carries the MeshFilter used for chord depth.
    /// </summary>
    public GameObject PlaneBody, LeftWing, RightWing, Tail_H_L, Tail_H_R, Tail_V;
    public GameObject TotalTime;
    public GameObject countDownPanel, completePanel, failurePanel, ContestTimerPanel;
    public Text ContestTimerText;
    public Button ContestSubmitBtn;
    public Image ContestTimerImage;
    public RawImage rp;
    public GameObject confirmExitPanel;
    public Button CloseButton, StartButton;
    public GameObject FXCamera;
    public GameObject boom;
    public int boomStatus;
    /// <summary>
    /// GetAirInfo1 uses moduleIndex to pick prototype entries and set the same-module flags, and
    /// thrustType to choose the power coefficient.
    /// </summary>
    public PlaneData _PlaneData;
    public string planeDataJson;
    public List<Texture2D> TexturesList;

    public GameObject agentAirCraft; //模拟器的飞机镜像

    public GameObject PlaneBodyCopy, LeftWingCopy, RightWingCopy, Tail_H_LCopy, Tail_H_RCopy, Tail_VCopy;
    private float airCraftStandHighPoint;
    private float airCraftStartLine;

    private float climbTime;
    private float climbingDistance;
    private float climbSpeed; //爬升率
    private bool culaClimb;
    private float flyDistance;
    private string enginePower;
    private bool getflyDistanceOnce;
    private bool startCTime;
    /// <summary>
    /// GetAirInfo2 uses this as the end time of any phase whose end marker is earlier than its
    /// start marker.
    /// </summary>
    private float totalTime;
    private float countDownTime;
    private bool upplaneOnce; //飞机离地一次
    private AirPlaneState _airPlaneState; //飞机运动状态
    public float flightLevel; //飞机的飞行高度
    private Vector3 planestartpoint, planestartuppoint; //开始的点
    private bool runPauseOnce; //奔跑阶段停止一次

    #region  降落参数

    private float landingImpact; //着陆垂直冲击数值
    private float landingSpeed; //着陆水平速度
    public int landingState;
    private bool culaLanding;
    private bool culaLandingImpactOnce;
    private bool PauseGameRunOnce;

    #endregion

    #region 油门参数

    public Text PowerText;
    public Image PowerValue;
    public Text PowerValueText;

    #endregion

    private bool getRunDistanceOnce;
    private float orignalAngle; //初始姿态角
    private float orignalAngleDynamic; //飞行姿态角

    private float runningDistance; //奔跑距离
    private float runningAngle; //奔跑角度
    /// <summary>
    /// GetAirInfo2 divides the climb vertical speed, climb ground speed and both climb ratio totals
    /// by this value.
    /// </summary>
    private float climbingTime; //爬升耗时
    private float climbingAngle; //爬升角度
    private float pitchAngle; //俯仰角
    public float climbAngleCoef; //爬升角度系数
    public int climbAngleTimes; //爬升角度次数
    private bool isCalculateAngle;
    private Vector3 lastAircraftPos, currentAircraftPos; //保存飞机的位置

    #region 机翼翻转参数

    private float directionAngle; //方向角
    private float flyingRoll; //翻转角
    private float flyingRoll1;
    private float flyingRoll2;
    private float showflyingRoll;
    private float flyingTime; //翻转记录时间
    private float flyHighmins;

    #endregion

    #region 总里程结算参数

    private float landingTime; //着陆下降时间
    private float landingAngle; //着陆倾斜角
    private float landingGvalue; //水平g值
    private float endLandingAngle; //降落结束倾斜角
    public float planeAngle;

    #endregion

    #region 高度计结算参数

    private float landingDistance; //降落距离
    private float runningBeforeDistance; //离地前滑跑距离
    private float runningBehindDistance; //离地最大加速度
    private float runningAveSpeed; //平均加速
    private float pitchManeuverability; //起飞俯仰机动性
    private float takeOffAveLiftToMass; //起飞加速距离内的平均升力
    private float levelOffDuration; //平飞时间
    private bool isLeaveBefore; //是否离地

    private float recordClimbDistance; //爬升距离
    private float recordlevelOffDistance; //平飞距离
    /// <summary>
    /// These running sums are turned into per-step means in GetAirInfo2. Dividing by climbingTime
    /// and multiplying by Time.fixedDeltaTime is the same as dividing by the number of fixed steps
    /// in the climb.
    /// </summary>
    private float totalAvgClimbLiftWeightRatio; //爬升上升力比值
    private float totalAvgClimbLiftDragRatio; //爬升升阻比

    private float recordCuriseDistance; //巡航开始时离开机位面积
    private float totalAvgCruiseLiftWeightRatio; //巡航上升力比值
    private float totalAvgCruiseLiftDragRatio; //巡航升阻比

    private float recordDescentHeight; //下降开始前5秒内最大高度
    private float recordDescentDistance1; //下降高度为下降开始前5秒内最大高度的90%时离开机位直线距离
    private float recordDescentDistance2; //15m高度时离开机位直线距离
    private float recordDescentVelocity; //进入下降时速度
    private bool isUpTime11;
    /// <summary>
    /// GetAirInfo2 divides the descent totals by upTime12 - upTime11 and the approach totals by
    /// upTime13 - upTime12. That makes upTime12 both the end of one window and the start of the
    /// next.
    /// </summary>
    private float upTime11; //开始下降时当前时间
    private bool isUpTime12;
    private float upTime12; //触地时当前时间

    private float totalAvgDescentLiftWeightRatio; //下降上升力比值
    private float totalAvgDescentLiftDragRatio; //下降升阻比

    private float totalAvgLandingLiftWeightRatio; //进近上升力比值
    private bool isUpTime13;
    private float upTime13; //滑跑单独测时时，开始进近时当前时间
    private bool isUpTime14;
    private float upTime14; //滑跑单独测时时，触地时当前时间

    /// <summary>
    /// GetAirInfo2 subtracts recordDescentDistance2 from this to get the 15 m to touchdown
    /// distance.
    /// </summary>
    private float landingDistance20mToTouchdown; //考虑模式15米高度到触地条件下高度计结算的降落距离（离开机位的直线距离之差）
    private float landingDistanceRollout; //本模式滑跑距离（计算方式为高度计的"降落距离"-"20m高度到触地距离"）
    private float touchdownWeightSpeedRatio; //触地速度/重量之比
    private float approach15mSpeed; //15米处的速度
    private float totalAvgLandingLiftDragRatio; //进近上升力比值
    private float maxLiftForce; //最大上升力

    #endregion


    #region 总里程参数

    private bool culFlying;

    public int planeState; //飞机状态
    private float fHins; //高度计结算时的fH
    private bool isOnceRecordfHins;
    private float fHmax; //高度计结算时的fH最大值
    private bool isOnceRecordfHmax;
    public float landingorignalAngle;
    public bool unNormalStop;
    private bool isSafeLanding;
    private bool isSafeEnding;
    private Vector3 landingStartPosition;

    private float curHigh;
    public float flyTotalTime; //飞行总时间
    private bool isOnceRecordStartTakeOff;
    private bool isOnceRecord30HeightLanding; //只记录一次

    private bool isOnceRecordStartisLanding;
    private bool isOnceRecordisLanding;
    public bool isLandingUnNormalStop;

    #endregion



    #region UI参数

    public Text SpeedText, distanceText, HeightText, climbText, rollText, angleText, directText, forceText, StatuText;
    public Image StatuBg, StatuBg1;
    public Text StallText, MassToWingDistance1, MassToTailDistance2, zhanxianbiText, zhanxianbiCoefText;

    /// <summary>
    /// GetAirInfo2 copies its userAccount into the report.
    /// </summary>
    public NetworkManager netManager;

    public Transform UIRoot;

    #endregion

    #region 飞机状态

    public string chartletName;
    public List<GameObject> _Effects;
    public AudioSource _Audio;
    private bool dontCheckRunboom; //开始起飞不检测地面
    public bool boomonce;
    private bool isTimeOut;
    public bool culaTotalTime;
    private float flapTime;
    private bool isFlap;
    public float planeArea;
    public float planeAreaL;
    public float planeAreaR;
    public float planeTailAreaV;
    public float planeTailAreaL;
    public float planeTailAreaR;
    public float planeTailAreaTotal;
    public float thrustTime;
    public bool isUseThrust;
    public Text leftTailText, rightTailText;

    #endregion


    #region 失速参数

    public GameObject printObj;
    /// <summary>
    /// Static, so one value is shared by every InitPlaneOld instance rather than held per aircraft.
    /// </summary>
    public static bool isStall_L = false;
    public static bool isStall_R = false;

    public static bool isStall_L1 = false;
    public static bool isStall_R1 = false;

    public bool isJudgeStatll;
    public int isStallTimes; //失速次数
    public int isStallTotalTimes;
    public GameObject CheckFloor;

    private float stallCountTakeoffClimb; //起飞到爬升开始失速计数
    private float stallCountLevelOff; //爬升到平飞开始失速计数
    private float stallCountCruise; //巡航失速计数
    private float stallCountDescentPreparation; //下降预备失速计数
    private float stallCountApproach; //进近失速计数

    #endregion


    #region 音效参数

    public AudioSource _audio01;
    public AudioSource _audio02;
    public AudioClip[] Clips;
    private float audioVolume01;
    private float audioVolume02;

    #endregion


    #region 参数

    public Vector3 lastV, currentV;
    private bool ismore30;
    public Text takeOff30DisText;

    #region 平均垂直速度

    private float totalVS;
    public Text aveVSText;

    #endregion

    #region 最大垂直速度

    private float maxVS;
    private float timerV;
    public Text maxVSText;

    #endregion

    #region 最大速度

    public Text maxSpeedText;
    private float maxSpeed;

    #endregion

    #region 巡航速度

    private float maxCruiseSpeed;
    private float maxCruiseLiftWeightRatio;
    private float maxCruiseLiftDragRatio;

    #endregion

    #region 降落速度

    public Text landSpeedText;
    public Text landVSpeedText; //进近段垂直速度
    public Text massToSpeeedText; //触地速度/重量之比
    public Text land20SpeedText; //20米高度时的速度
    public Text land20TimeText; //20米高度时的时间
    public Text landheightText; //触地前垂直高度
    public Text land20To0TimeText; //20米到触底用的时间

    #endregion

    #region 最大降落垂直速度

    private float landingVS;
    private float landingtimerV;
    private float minLandingVS;
    public Text landingVSText; //最大降落垂直速度
    public Text minLandingVSText;

    #endregion

    #region 数据测时

    public Text upTimeText;
    private float upTime1;
    private float upTime2;
    private float upTime7;
    private float upTime8;
    private float upTime9;
    private float upTime10;
    private float upTime20;

    public bool isUpTime1;
    public bool isUpTime2;
    public bool isUpTime7;
    public bool isUpTime8;
    public bool isUpTime9;
    public bool isUpTime10;
    public bool isOpenTime20;
    public bool isUpTime20;

    public Text landingClimbVSText;
    public Text upTimeText1;
    private float upTime3;
    private float upTime4;
    public bool isUpTime3;
    public bool isUpTime4;

    public Text upTimeText2;
    private float upTime5;
    private float upTime6;
    public bool isUpTime5;
    public bool isUpTime6;
    private float precent;

    /// <summary>
    /// These are static like the stall flags, so every instance reads and writes the same values.
    /// </summary>
    public static bool isInUpTime;
    public static bool isApplyCoef, isApplyCoef1;

    public PerformanceMonitor performanceMonitor;

    #endregion

    #endregion


    #region AI按钮

    public Button AiButton;
    public GameObject chatRoot;

    #endregion


    #region  动态输入机体信息图片截图

    public GameObject RenderCanvas;
    public Button airInfoButton;
    public GameObject airInfoSureObj;
    public Button airInfoSureButton;
    public InputField userNameInputField, airNameInputField;
    public Camera[] shotCameras;
    public RawImage[] rawImages;
    public Camera uiCamera;

    private RenderTexture[] renderTextures;

    #endregion


    //扫码界面
    public GameObject zxingObj;

    #region 智能体分数

    public Button zhinengTiFenButton;
    public Button zhinengTiFenButtonB;

    #endregion


    #region 点显示

    public Text massCenterPointText;
    public Text leftWingPointText;
    public Text rightWingPointText;

    #endregion


    public GameObject starObj;

    ///  着陆脚
    public bool isGearDown;
    public Vector3 airDrag;
    public float leftAirDrag;
    public float rightAirDrag;
    public GameObject frontWheel, leftWheel, rightWheel;

    //着陆画面需要的数值
    public float landingY; //飞机着陆点Y
    public bool isGetLandingY;
    public bool isEndJudgeStall;
    /// <summary>
    /// GetAirInfo1 fills aircraftParameters and GetAirInfo2 fills flightData, the account and the
    /// date. The symmetry flags are only ever set to true in this code, so a flag that fails its
    /// check keeps whatever value it already had.
    /// </summary>
    public AirInfo airInfo;

    public GameObject treeObj, stoneObj, lanGan, T1, T2, ground, city, sea, sea1, paodao;

    //起飞的时间和离地的时间
    private float startButtonTime;
    private bool isStartButton;

    private Vector3 aircraftRawPos;
    private float currentVelocity;
    private float lastFrameVelocity;

    private Texture2D screenshot;
    private RenderTexture uiRT;
    public Camera shotCamera;

#region 飞行记录分享（开启/关闭不会影响已有飞机调参数据 —— 只动这一段代码）

    /// <summary>
    /// 分享服务组件。留空 = 运行时自动在当前物体上查找/添加。
    /// ⚠️ 想自己设计分享界面（布局/按钮/位置）：先在本物体上 Add Component → AircraftArchiveShareService，
    /// 再把你自己搭好的控件拖进它的「自定义 UI」字段；填了就用你的，没填的仍用代码生成。
    /// </summary>
    [Tooltip("分享服务组件。留空 = 运行时自动在当前物体上查找/添加。\n⚠️ 想自己设计分享界面（布局/按钮/位置）：先在本物体上 Add Component → AircraftArchiveShareService，\n再把你自己搭好的控件拖进它的「自定义 UI」字段；填了就用你的，没填的仍用代码生成。")]
    public AircraftArchiveShareService shareService;

#endregion    
    private Vector3 acceleration; // 当前帧的 加速度
    private Vector3 previousVelocity; // 上一帧的速度
    // 一个固定时间
    public float fixedTime = 0.1f; // 0.1 秒（每 0.1s 计算一次）
    Vector3 temp;
    bool isDeleteFixed;
    float speedlast;
    private float currentSpeed;

    //速度清零
    public Text loseSpeedText;
    public float showTime;
    private bool stallTimerActive; // 标记时间是否开始计算
    // 暂停时间
    public bool isPause;
    public float pauseTime;
    //滑跑单独测试截止时间
    public float stopTime;
    //当前飞机已经存在提示信息
    public GameObject AlreadyExist;
    //上升阶段的倾角加速度
    public bool isStartFly;
    private float startFlyTime;
    //飞机机翼是否平衡
    public bool isWingBalace = false;
    //主摄像机  20250507新增   用于机身移动资源下载好前的展示
    public Camera mainCamera;
    // 标记是否进行过下载飞机模型的操作
    bool isDownLoad = false;
    //下载飞机模型之后执行的操作列表
    List<Action> _downLoadAction;


    /// <summary>
    /// Scene indices 0 and 1 share slot 0, 3 and 5 share slot 2, 2 maps to 1 and 4 maps to 3. Any
    /// other index, including negatives, falls back to 0; for example, scene 5 gives 2.
    /// </summary>
    private int GetImageIndexBySceneIndex(int sceneIndex)
    {
        if (sceneIndex == 0 || sceneIndex == 1)
        {
            return 0;
        }
        else if (sceneIndex == 2)
        {
            return 1;
        }
        else if (sceneIndex == 3 || sceneIndex == 5)
        {
            return 2;
        }
        else if (sceneIndex == 4)
        {
            return 3;
        }
        return 0;
    }

    //获取飞机的参数信息
    public void GetAirInfo1()
    {
        // The body is measured with a zero offset, so bodyPos.x is its rounded local x. Every
        // later part passes that value so its x position is expressed relative to the body.
        GetTramsformParameter(PlaneBody.transform, out Vector3 bodyPos, out Vector3 bodyRot, out Vector3 bodySize,
            0);
        GetTramsformParameter(LeftWing.transform, out Vector3 leftWingPos, out Vector3 leftWingRot,
            out Vector3 leftWingSize, bodyPos.x);
        GetTramsformParameter(RightWing.transform, out Vector3 rightWingPos, out Vector3 rightWingRot,
            out Vector3 rightWingSize, bodyPos.x);
        GetTramsformParameter(Tail_H_L.transform, out Vector3 lefthTailPos, out Vector3 lefthTailRot,
            out Vector3 lefthTailSize, bodyPos.x);
        GetTramsformParameter(Tail_H_R.transform, out Vector3 righthTailPos, out Vector3 righthTailRot,
            out Vector3 righthTailSize, bodyPos.x);
        GetTramsformParameter(Tail_V.transform, out Vector3 vTailPos, out Vector3 vTailRot, out Vector3 vTailSize,
            bodyPos.x);

        //左右对称参数一致
        airInfo.aircraftParameters.leftWingRotX = leftWingRot.x; //左翼内反角-外反角
        // GetTramsformParameter returns the negated inspector Z angle in x and the negated
        // inspector X angle in z. So each RotX copied here is the part's Z rotation and each RotZ
        // is its X rotation.
        airInfo.aircraftParameters.leftWingRotY = leftWingRot.y; //左翼下反角-上反角
        airInfo.aircraftParameters.leftWingRotZ = leftWingRot.z; //左翼后掠角-前掠角

        airInfo.aircraftParameters.rightWingRotX = rightWingRot.x; //右翼外反角-内反角
        airInfo.aircraftParameters.rightWingRotY = rightWingRot.y; //右翼上反角-下反角
        airInfo.aircraftParameters.rightWingRotZ = rightWingRot.z; //右翼前掠角-后掠角

        airInfo.aircraftParameters.lefthTailRotX = lefthTailRot.x; //左尾翼外反角-内反角
        airInfo.aircraftParameters.lefthTailRotY = lefthTailRot.y; //左尾翼下反角-上反角
        airInfo.aircraftParameters.lefthTailRotZ = lefthTailRot.z; //左尾翼前掠角-后掠角

        airInfo.aircraftParameters.righthTailRotX = righthTailRot.x; //右尾翼外反角-内反角
        airInfo.aircraftParameters.righthTailRotY = righthTailRot.y; //右尾翼上反角-下反角
        airInfo.aircraftParameters.righthTailRotZ = righthTailRot.z; //右尾翼前掠角-后掠角

        airInfo.aircraftParameters.vTailRotX = vTailRot.x; //垂尾前掠角-后掠角
        airInfo.aircraftParameters.vTailRotY = vTailRot.y; //垂尾右反角-左反角
        airInfo.aircraftParameters.vTailRotZ = vTailRot.z; //垂尾内反角-外反角

        // Exact float equality works because every compared value has already been rounded to two
        // decimals. Mirrored quantities (x position, x and y rotation) are compared against the
        // negated opposite side, and the rest directly. For example, left wing x -0.50 and right
        // wing x 0.50 pass.
        if (leftWingPos.x == -rightWingPos.x)
        {
            airInfo.aircraftParameters.isBalancedPosX_wing = true;
        }

        if (leftWingPos.y == rightWingPos.y)
        {
            airInfo.aircraftParameters.isBalancedPosY_wing = true;
        }

        if (leftWingPos.z == rightWingPos.z)
        {
            airInfo.aircraftParameters.isBalancedPosZ_wing = true;
        }

        if (leftWingRot.x == -rightWingRot.x)
        {
            airInfo.aircraftParameters.isBalancedRotX_wing = true;
        }

        if (leftWingRot.y == -rightWingRot.y)
        {
            airInfo.aircraftParameters.isBalancedRotY_wing = true;
        }

        if (leftWingRot.z == rightWingRot.z)
        {
            airInfo.aircraftParameters.isBalancedRotZ_wing = true;
        }

        if (leftWingSize.x == rightWingSize.x && leftWingSize.y == rightWingSize.y &&
            leftWingSize.z == rightWingSize.z)
        {
            airInfo.aircraftParameters.isSameScale_wing = true;
        }

        // This compares which prototype module was chosen for each side, independent of where the
        // parts were placed.
        if(_PlaneData.moduleIndex.LeftWingIndex == _PlaneData.moduleIndex.RightWingIndex)
        {
            airInfo.aircraftParameters.isSame_wing = true;
        }
        
        if(_PlaneData.moduleIndex.TailHLIndex == _PlaneData.moduleIndex.TailHRIndex)
        {
            airInfo.aircraftParameters.isSame_hTail = true;
        }

        if (lefthTailPos.x == -righthTailPos.x)
        {
            airInfo.aircraftParameters.isBalancedPosX_hTail = true;
        }

        if (lefthTailPos.y == righthTailPos.y)
        {
            airInfo.aircraftParameters.isBalancedPosY_hTail = true;
        }

        if (lefthTailPos.z == righthTailPos.z)
        {
            airInfo.aircraftParameters.isBalancedPosZ_hTail = true;
        }

        if (lefthTailRot.x == -righthTailRot.x)
        {
            airInfo.aircraftParameters.isBalancedRotX_hTail = true;
        }

        if (lefthTailRot.y == -righthTailRot.y)
        {
            airInfo.aircraftParameters.isBalancedRotY_hTail = true;
        }

        if (lefthTailRot.z == righthTailRot.z)
        {
            airInfo.aircraftParameters.isBalancedRotZ_hTail = true;
        }

        if (lefthTailSize.x == righthTailSize.x && lefthTailSize.y == righthTailSize.y &&
            lefthTailSize.z == righthTailSize.z)
        {
            airInfo.aircraftParameters.isSameScale_hTail = true;
        }

        // The vertical tail counts as centred when its x offset from the body rounds to 0.
        // isAgreedRotX and isAgreedRotY require zero rotation in the swapped x and y slots.
        if (vTailPos.x == 0)
        {
            airInfo.aircraftParameters.isBalancedPosX_vTail = true;
        }

        if (vTailRot.x == 0)
        {
            airInfo.aircraftParameters.isAgreedRotX = true;
        }

        if (vTailRot.y == 0)
        {
            airInfo.aircraftParameters.isAgreedRotY = true;
        }

        // isBalanced repeats every wing, horizontal-tail and vertical-tail geometry check above
        // and needs all of them at once. It does not include the same-module index checks.
        if (leftWingPos.x == -rightWingPos.x && leftWingPos.y == rightWingPos.y &&
            leftWingPos.z == rightWingPos.z && leftWingRot.x == -rightWingRot.x &&
            leftWingRot.y == -rightWingRot.y && leftWingRot.z == rightWingRot.z &&
            leftWingSize.x == rightWingSize.x && leftWingSize.y == rightWingSize.y &&
            leftWingSize.z == rightWingSize.z && lefthTailPos.x == -righthTailPos.x &&
            lefthTailPos.y == righthTailPos.y && lefthTailPos.z == righthTailPos.z &&
            lefthTailRot.x == -righthTailRot.x && lefthTailRot.y == -righthTailRot.y &&
            lefthTailRot.z == righthTailRot.z && lefthTailSize.x == righthTailSize.x &&
            lefthTailSize.y == righthTailSize.y && lefthTailSize.z == righthTailSize.z &&
            vTailPos.x == 0 && vTailRot.x == 0 && vTailRot.y == 0)
        {
            airInfo.aircraftParameters.isBalanced = true;
            print("对称");
        }

        //飞机参数
        float power;

        // thrustType 0, 1 and 2 pick the low, medium and high coefficients. Any other value,
        // negative ones included, picks the highest.
        if (_PlaneData.thrustType == 0)
        {
            power = lowPowerCoef;
        }
        else if (_PlaneData.thrustType == 1)
        {
            power = mediumPowerCoef;
        }
        else if (_PlaneData.thrustType == 2)
        {
            power = highPowerCoef;
        }
        else
        {
            power = highestPowerCoef;
        }

        float mass = rigidbody.mass;
        airInfo.aircraftParameters.power = power;
        airInfo.aircraftParameters.mass = mass;
        // The ratio is rounded through a two-decimal string; for example, power 20 and mass 8 give
        // 2.50.
        airInfo.aircraftParameters.thrustToMass = float.Parse((power / mass).ToString("0.00"));
        // The stored module indices are zero-based; the report gets them one-based, so index 0 is
        // stored as 1.
        airInfo.aircraftParameters.BodyIndex = _PlaneData.moduleIndex.BodyIndex + 1;
        
        airInfo.aircraftParameters.LeftWingIndex = _PlaneData.moduleIndex.LeftWingIndex + 1;
        airInfo.aircraftParameters.RightWingIndex = _PlaneData.moduleIndex.RightWingIndex + 1;
        // This is the plain mean of both sides' swapped z rotation; for example, 10 and 12 give
        // 11.
        airInfo.aircraftParameters.rotZ_wing = (leftWingRot.z + rightWingRot.z) / 2;
        airInfo.aircraftParameters.rotZ_tail = (lefthTailRot.z + righthTailRot.z) / 2;

        // This moves the "point" child of the chosen prototype wings, not of LeftWing and
        // RightWing themselves. Its x and y are copied from the live wing's CubeJ, and its z is a
        // quarter of the chord mesh depth. For example, a depth of 0.4 gives z = 0.1.
        planeProtoTypes[_PlaneData.moduleIndex.LeftWingIndex].LeftWing.Find("point").transform.localPosition =
            new Vector3(LeftWing.transform.Find("CubeJ").localPosition.x,
                LeftWing.transform.Find("CubeJ").localPosition.y,
                LeftWing.transform.GetChild(1).GetChild(0).GetComponent<MeshFilter>().mesh.bounds.size.z * 1 / 4);
        planeProtoTypes[_PlaneData.moduleIndex.RightWingIndex].RightWing.Find("point").transform.localPosition =
            new Vector3(RightWing.transform.Find("CubeJ").localPosition.x,
                RightWing.transform.Find("CubeJ").localPosition.y,
                RightWing.transform.GetChild(1).GetChild(0).GetComponent<MeshFilter>().mesh.bounds.size.z * 1 / 4);
        // Both CubeJ world positions are converted into the rigidbody's local frame, the same
        // frame as centerOfMass, before the distance from the mass centre to the line through them
        // is taken.
        float lPoint2Mass = GetPointToLineDistance(rigidbody.centerOfMass,
            rigidbody.transform.InverseTransformPoint(planeProtoTypes[_PlaneData.moduleIndex.LeftWingIndex].LeftWing
                .transform.Find("CubeJ").transform.position),
            rigidbody.transform.InverseTransformPoint(planeProtoTypes[_PlaneData.moduleIndex.RightWingIndex]
                .RightWing.transform.Find("CubeJ").transform.position));
        // Unlike the wing call, the tail points are world-space offsets from the rigidbody
        // position, not converted into its local frame. They go to the separate helper
        // GetPointToLineDistance1.
        float lPoint2Tail = GetPointToLineDistance1(rigidbody.centerOfMass,
            planeProtoTypes[_PlaneData.moduleIndex.TailHLIndex].Tail_H_L.transform.position -
            rigidbody.transform.position,
            planeProtoTypes[_PlaneData.moduleIndex.TailHRIndex].Tail_H_R.transform.position -
            rigidbody.transform.position);
        print("旋转:" + rigidbody.transform.rotation.x + "---" + rigidbody.transform.rotation.y + "---" +
              rigidbody.transform.rotation.z);
        //升力点
        airInfo.aircraftParameters.liftPointDisMCenter_wing = lPoint2Mass;
        // Each tail's area is its width times its depth, summed and rounded; for example,
        // 0.30×0.10 + 0.30×0.10 gives 0.06.
        airInfo.aircraftParameters.area_h =
            float.Parse(((GetSize(Tail_H_L.transform).x * GetSize(Tail_H_L.transform).z) +
                         (GetSize(Tail_H_R.transform).x * GetSize(Tail_H_R.transform).z)).ToString("0.00"));
        airInfo.aircraftParameters.area_wing =
            float.Parse(((GetSize(LeftWing.transform).x * GetSize(LeftWing.transform).z) +
                         (GetSize(RightWing.transform).x * GetSize(RightWing.transform).z)).ToString("0.00"));
        // Mass per wing area, for example mass 8 over area 0.60 gives 13.33. It uses the already
        // rounded area_wing.
        airInfo.aircraftParameters.massToArea =
            float.Parse((mass / airInfo.aircraftParameters.area_wing).ToString("0.00"));

        // The span is body width plus both wing widths. For example, 0.2 + 1.0 + 1.0 = 2.2. With
        // area 0.60, the aspect ratio is 4.84 / 0.60 = 8.07.
        float planeWidth1 = GetSize(PlaneBody.transform).x;
        float planeWidth2 = GetSize(LeftWing.transform).x;
        float planeWidth3 = GetSize(RightWing.transform).x;
        float planeWidth = planeWidth1 + planeWidth2 + planeWidth3;
        airInfo.aircraftParameters.aspectRatio =
            float.Parse(((planeWidth * planeWidth) / airInfo.aircraftParameters.area_wing).ToString("0.00"));
        // Each wing's depth is rounded before averaging and the average is rounded again; for
        // example, 0.304 and 0.296 both become 0.30, giving 0.30.
        airInfo.aircraftParameters.chordLength_wing = float.Parse(
            ((float.Parse(GetSize(LeftWing.transform).z.ToString("0.00")) +
              float.Parse(GetSize(RightWing.transform).z.ToString("0.00"))) / 2).ToString("0.00"));
        airInfo.aircraftParameters.chordLength_body =
            float.Parse(GetSize(PlaneBody.transform).z.ToString("0.00"));

        //水平尾翼升力点到飞机质心距离
        airInfo.aircraftParameters.liftPointDisMCenter_tail = lPoint2Tail;
        // This is not rounded. For example, tail area 0.1, tail distance 0.5, wing area 0.6 and
        // left wing depth 0.3 give 0.05 / 0.6 / 0.3 ≈ 0.278.
        airInfo.aircraftParameters.capacity_hTail = ((airInfo.aircraftParameters.area_h *
                                                      lPoint2Tail) / airInfo.aircraftParameters.area_wing /
                                                     GetSize(LeftWing.transform).z);
    }

    //获取飞机运动阶段信息
    public void GetAirInfo2()
    {
        // This reads recorded fields and writes airInfo. It also overwrites upTime4, upTime10,
        // upTime12 or upTime13 with totalTime when they are earlier than their start markers, and
        // those replacements stay in the fields. In the custom date format, "/" is the culture's
        // date separator.
        airInfo.userAccount = netManager.userAccount;
        airInfo.dateTime = string.Format("{0:yyyy/MM/dd}", DateTime.Now);
        airInfo.flightData.isLeaveBefore = isLeaveBefore; //是否离地
        // Distances are rounded to whole numbers before subtracting. For example, 40.4 and 12.6
        // become 40 and 13, so the post-liftoff run is 27. The average acceleration below is 60 /
        // upTime3, so upTime3 = 4 gives 15.00.
        airInfo.flightData.runningBeforeDistance = float.Parse(runningBeforeDistance.ToString("0")); //离地前滑跑距离
        //离地最大加速阶段滑跑距离
        airInfo.flightData.runningBehindDistance =
            float.Parse(runningDistance.ToString("0")) - float.Parse(runningBeforeDistance.ToString("0"));
        //离地前的平均加速度
        airInfo.flightData.runningAveAcceleratedSpeed = float.Parse((60 / upTime3).ToString("0.00"));
        //pullValue 滑跑期间拉杆值>=30%的帧的平均值
        airInfo.flightData.pitchManeuverability = float.Parse(pitchManeuverability.ToString("0.00"));
        // The takeoff window runs from upTime3 to upTime4. Its lift total divided by the window
        // length and multiplied by Time.fixedDeltaTime gives a per-step mean; 100 over 2 s at 0.02
        // gives 1.00. The climb values that follow divide by climbingTime. Climb ground speed
        // excludes the runway run: (recordClimbDistance - runningDistance) / climbingTime.
        if (upTime4 < upTime3)
        {
            upTime4 = totalTime;
        }

        //起飞的平均上升力
        airInfo.flightData.takeOffAveLiftToMass =
            float.Parse(((takeOffAveLiftToMass / (upTime4 - upTime3)) * Time.fixedDeltaTime).ToString("0.00"));
        //爬升垂直速度
        airInfo.flightData.aveVsSpeed = float.Parse((heightCoef2 / climbingTime).ToString("0.00"));
        //爬升 距离
        airInfo.flightData.climbingDistance = float.Parse(climbingDistance.ToString("0"));
        //爬升 速度 （爬升距离- 滑跑距离)/爬升时间
        airInfo.flightData.avepeed =
            float.Parse(((recordClimbDistance - runningDistance) / climbingTime).ToString("0.00"));
        //爬升阶段的平均上升力
        airInfo.flightData.avgClimbLiftWeightRatio =
            float.Parse(((totalAvgClimbLiftWeightRatio / climbingTime) * Time.fixedDeltaTime).ToString("0.00"));
        //爬升 升阻比
        airInfo.flightData.avgClimbLiftDragRatio =
            float.Parse(((totalAvgClimbLiftDragRatio / climbingTime) * Time.fixedDeltaTime).ToString("0.00"));
        //各阶段失速次数
        airInfo.flightData.stallCountTakeoffClimb = float.Parse(stallCountTakeoffClimb.ToString("0"));
        // Stall counters are held as floats and only rounded to whole numbers for the report.
        airInfo.flightData.stallCountCruise = float.Parse(stallCountCruise.ToString("0"));
        airInfo.flightData.stallCountDescentPreparation = float.Parse(stallCountDescentPreparation.ToString("0"));
        airInfo.flightData.stallCountLevelOff = float.Parse(stallCountLevelOff.ToString("0"));
        airInfo.flightData.stallCountApproach = float.Parse(stallCountApproach.ToString("0"));
        // Level-off distance is the straight-line distance at the end of level flight minus the
        // one at the end of the climb; for example, 500 - 320 gives 180.
        airInfo.flightData.levelOffDistance =
            float.Parse((recordlevelOffDistance - recordClimbDistance).ToString("0"));
        airInfo.flightData.levelOffDuration = float.Parse(levelOffDuration.ToString("0.00"));
        //巡航阶段结束时间计算
        if (upTime10 <= upTime9)
        {
            upTime10 = totalTime; //一直巡航到最后
        }

        // The cruise maxima are copied rounded to two decimals. The upTime10 fallback above only
        // updates the field and feeds nothing else in this method.
        airInfo.flightData.maxCruiseSpeed = float.Parse(maxCruiseSpeed.ToString("0.00"));
        airInfo.flightData.maxCruiseLiftWeightRatio = float.Parse(maxCruiseLiftWeightRatio.ToString("0.00"));
        airInfo.flightData.maxCruiseLiftDragRatio = float.Parse(maxCruiseLiftDragRatio.ToString("0.00"));
        // This closes the descent window at the current total time when touchdown was not recorded
        // after descent start.
        if (upTime12 < upTime11)
        {
            upTime12 = totalTime;
        }

        // This is the distance from the 90% height point to the 15 m height point; for example,
        // 300 - 180 gives 120.
        airInfo.flightData.descentDistance =
            float.Parse((recordDescentDistance2 - recordDescentDistance1).ToString("0"));
        airInfo.flightData.startDescentSpeed = float.Parse(recordDescentVelocity.ToString("0.00"));
        // The descent lift-to-weight and lift-to-drag totals become per-step means over the window
        // upTime11 to upTime12, in the same way as the takeoff average.
        airInfo.flightData.avgDescentLiftWeightRatio = float.Parse(((totalAvgDescentLiftWeightRatio /
                                                                     (upTime12 - upTime11)) * Time.fixedDeltaTime)
            .ToString("0.00"));
        airInfo.flightData.avgDescentLiftDragRatio =
            float.Parse(((totalAvgDescentLiftDragRatio / (upTime12 - upTime11)) * Time.fixedDeltaTime).ToString(
                "0.00"));


        //未记录进近结束时间时，取当前总时间
        if (upTime13 < upTime12)
        {
            upTime13 = totalTime;
        }

        // The approach window runs from upTime12 to upTime13. upTime13 falls back to totalTime
        // when it is earlier than upTime12.
        airInfo.flightData.avgLandingLiftWeightRatio = float.Parse(((totalAvgLandingLiftWeightRatio /
                                                                     (upTime13 - upTime12)) * Time.fixedDeltaTime)
            .ToString("0.00"));
        airInfo.flightData.avgLandingLiftDragRatio = float.Parse(((totalAvgLandingLiftDragRatio /
                                                                   (upTime13 - upTime12)) * Time.fixedDeltaTime)
            .ToString("0.00"));
        //15米高度到触地的距离
        airInfo.flightData.landingDistance15mToTouchdown =
            float.Parse((landingDistance20mToTouchdown - recordDescentDistance2).ToString("0"));
        //滑跑距离 = 总里程中高度计距离- 15米高度到触地的距离
        airInfo.flightData.landingDistanceRollout = airInfo.flightData.landingDistance -
                                                    airInfo.flightData.landingDistance15mToTouchdown;
        // The 15 m to touchdown distance is landingDistance20mToTouchdown minus
        // recordDescentDistance2, rounded. The rollout subtracts it from the landingDistance
        // already in airInfo.flightData, and a negative result is clamped to 0. For example, 120 -
        // 150 = -30 becomes 0.
        if (airInfo.flightData.landingDistanceRollout < 0)
        {
            airInfo.flightData.landingDistanceRollout = 0;
        }

        // Both landing values are rounded to two decimals before storing.
        airInfo.flightData.touchdownWeightSpeedRatio = float.Parse(touchdownWeightSpeedRatio.ToString("0.00"));
        airInfo.flightData.approach15mSpeed = float.Parse(approach15mSpeed.ToString("0.00"));
    }

    //获取变化参数
    public void GetTramsformParameter(Transform tr, out Vector3 pos, out Vector3 rot, out Vector3 size,
        float bodyPosX)
    {
        //坐标
        pos = tr.localPosition;
        // Each component is rounded through a two-decimal string, for example 0.456 becomes 0.46.
        // Then x is shifted by bodyPosX, so a wing at 0.75 on a body at 0.25 reports 0.50.
        float posZ = pos.z;
        float posY = pos.y;
        float posX = pos.x;
        pos = new Vector3(float.Parse(posX.ToString("0.00")), float.Parse(posY.ToString("0.00")),
            float.Parse(posZ.ToString("0.00")));
        pos = new Vector3(pos.x - bodyPosX, pos.y, pos.z);
        //旋转角度
        rot = GetInspectorRotationValueMethod(tr);
        // Each inspector angle is negated, and only results above 180 are wrapped down by 360. For
        // example, -200 becomes 200 and then -160, and 30 becomes -30. Results below -180 are left
        // unchanged.
        float rotX = -rot.x;
        if (rotX > 180)
        {
            rotX -= 360;
        }

        float rotY = -rot.y;
        if (rotY > 180)
        {
            rotY -= 360;
        }

        float rotZ = -rot.z;
        if (rotZ > 180)
        {
            rotZ -= 360;
        }

        // The returned vector swaps the order: x holds the processed Z angle and z holds the
        // processed X angle, while y stays in place.
        rot = new Vector3(float.Parse(rotZ.ToString("0.00")), float.Parse(rotY.ToString("0.00")),
            float.Parse(rotX.ToString("0.00")));
        //缩放角度
        size = new Vector3();
        // Size is the mesh's local bounds scaled by the transform's lossyScale. For example,
        // bounds 1×0.1×0.5 with scale 2×1×0.6 give 2×0.1×0.3.
        size = tr.GetComponent<MeshFilter>().mesh.bounds.size;
        var scale = tr.lossyScale;
        float sizeX = size.x * scale.x;
        float sizeY = size.y * scale.y;
        float sizeZ = size.z * scale.z;
        // For the four parts named left wing, right wing, left tail and right tail, y and z come
        // from the mesh under the second child's first child. They are still multiplied by this
        // transform's lossyScale, and x keeps the part's own mesh width.
        if (tr.name.Equals("左机翼") || tr.name.Equals("右机翼") || tr.name.Equals("左尾翼") ||
            tr.name.Equals("右尾翼"))
        {
            if (tr.GetChild(1) != null)
            {
                Vector3 childSize = tr.GetChild(1).GetChild(0).GetComponent<MeshFilter>().mesh.bounds.size;
                sizeY = childSize.y * scale.y;
                sizeZ = childSize.z * scale.z;
            }
        }

        size = new Vector3(float.Parse(sizeX.ToString("0.00")), float.Parse(sizeY.ToString("0.00")),
            float.Parse(sizeZ.ToString("0.00")));
    }

    /// <summary>
    /// This reads the Transform's non-public rotationOrder and passes it to the non-public
    /// GetLocalEulerAngles through reflection. That yields the Euler angles the Unity inspector
    /// shows, which, unlike localEulerAngles, are not normalised to 0–360.
    /// </summary>
    public Vector3 GetInspectorRotationValueMethod(Transform transform)
    {
        Type transformType = transform.GetType();
        PropertyInfo m_propertyInfo_rotationOrder = transformType.GetProperty("rotationOrder",
            BindingFlags.Instance | BindingFlags.NonPublic);
        object m_OldRotationOrder = m_propertyInfo_rotationOrder.GetValue(transform, null);
        MethodInfo m_methodInfo_GetLocalEulerAngles = transformType.GetMethod("GetLocalEulerAngles",
            BindingFlags.Instance | BindingFlags.NonPublic);
        object value = m_methodInfo_GetLocalEulerAngles.Invoke(transform, new object[] { m_OldRotationOrder });
        // The boxed Vector3 is turned into text such as "(1.00, 2.00, 3.00)". The first Remove
        // drops "(", and the second removes the index that is now the last character, ")". The
        // commas then split the three numbers, so precision is limited to the digits
        // Vector3.ToString prints.
        string[] temp = value.ToString().Remove(0, 1).Remove(value.ToString().Length - 2, 1).Split(',');
        Vector3 v3 = new Vector3(float.Parse(temp[0]), float.Parse(temp[1]), float.Parse(temp[2]));
        return v3;
    }
}
