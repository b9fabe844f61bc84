/*
 * Runs one air-column flight challenge. On wake it picks the plane data and the gate route,
 * switches on the matching course in the scene and collects its gates. On start it labels the
 * first two gate marks and stops time after a short delay until a key is pressed. Once started,
 * FixedUpdate advances flight time, refreshes the HUD (penalty, time, speed, pitch, bank, thrust,
 * stall warning), turns marks toward the aircraft and ends the run on timeout, a third collision
 * or deviation, or a crash. Run results live in static fields that ClearStaticData resets. Ending
 * goes through isEnd, which starts the score-scene load once and sets isComplete.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;
using Rigidbody = UnityEngine.Rigidbody;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using Rewired;
using System.Collections;


public class StuntRace : MonoBehaviour
{
    /// <summary>
    /// Route order of gate passages. Each entry's absolute value is a 1-based index into
    /// _trackList, so 5 or -5 both mean _trackList[4]; the shown code reads only absolute values.
    /// GetTrackSort fills it, and the run counts Count - 1 passages, e.g. 10 for the 11-entry mode
    /// 0 route.
    /// </summary>
    public List<int> trackSortList = new List<int>();
    //加载赛道
    public int playerId;
    /// <summary>
    /// Fetched in Initiate from playerId; Update reads buttons from it, which works because Start
    /// always runs before the first Update.
    /// </summary>
    private Rewired.Player player;
    public int _trackIndex;

    private GameObject _track;
    /// <summary>
    /// Gate objects of the active course in child order, built by GetTrackSort; this order is what
    /// the numbers in trackSortList refer to. Mode 0 gives 6 entries, mode 1 gives 9 and mode 2
    /// gives 11, matching the largest absolute value in each standard route.
    /// </summary>
    public List<GameObject> _trackList = new List<GameObject>();
    /// <summary>
    /// Mark child of each gate whose name lacks "sky"; FixedUpdate turns the active ones toward the
    /// aircraft.
    /// </summary>
    public List<Transform> currentMark = new List<Transform>();



    public float _totalTime = 0;
    /// <summary>
    /// Public penalty parts not set in this class; FixedUpdate adds _punishTime2 through
    /// _punishTime5 into the static _punishTime while the run has not failed.
    /// </summary>
    public float _punishTime1;
    public float _punishTime2;
    public float _punishTime3;
    public float _punishTime4;
    public float _punishTime5;
    /// <summary>
    /// Collision count, and in _hitTimes1 deviation count; neither is raised in this class, and
    /// FixedUpdate fails the run once either exceeds 2, that is on the third event.
    /// </summary>
    public float _hitTimes = 0;
    public float _hitTimes1 = 0;
    public LoadSceneManage loadSceneManage;

    /// <summary>
    /// Run state is held in static fields so it outlives this scene; ClearStaticData resets every
    /// static field of the class in Awake before a new route is built.
    /// </summary>
    public static float FlightTime = 0;
    public static float _punishTime = 0;
    public static float _failTime = 0;
    public static bool isFail = false;
    /// <summary>
    /// One slot per passage, appended as zeros by GetTrackSort; Update reads
    /// PerPointList[pointIndex - 1], so pointIndex counts passages from 1.
    /// </summary>
    public static List<float> PerPointList = new List<float>();
    public static List<float> PerPointList1 = new List<float>();

    public static float totalScore;

    public GameObject _aircraft;
    /// <summary>
    /// Set once a crash is detected; from then FixedUpdate turns every step into a failure until
    /// the run completes.
    /// </summary>
    public bool isFall = false;   //是否坠地

    public List<GameObject> easyModeCloseList = new List<GameObject>();

    public List<GameObject> difficultModeCloseList = new List<GameObject>();



    private float currentVelocity;
    private float lastFrameVelocity;


    private float _startTime;
    public Text Textdjs;

    public GameObject Anykey;
    /// <summary>
    /// Grows by 0.02 per rendered frame, not by elapsed time, so it still advances while
    /// Time.timeScale is 0; it passes 0.2 after about ten frames.
    /// </summary>
    private float loadTime = 0;
    /// <summary>
    /// One-shot flag from the key-press handler to the HUD setup block in Update, which clears it
    /// after one pass.
    /// </summary>
    private bool isFinishInitiate = false;
    /// <summary>
    /// True from the start key press until the run ends; it gates flight-time counting and the HUD
    /// refresh in FixedUpdate and keeps the key-press check from firing again.
    /// </summary>
    private bool isStartGame = false;
    /// <summary>
    /// Request to finish the run; FixedUpdate consumes it once by starting LoadEnd and setting
    /// isComplete, which then blocks the rest of FixedUpdate except the score text.
    /// </summary>
    public bool isEnd = false;
    public bool isComplete = false;

    public string raceName;
    public Text _circleText;
    public Text _FlightText;
    public Text _PointText;
    public Text _debugText;
    public Text _debugText1;
    public Text _debugText2;
    public Text SpeedText;
    public GameObject powerObj;
    public Image PowerValue;
    public Text PowerValueText;
    public Text pitchAngleText;
    public Text bankAngleText;
    float angleX;
    float angleZ;
    public AircraftControl aircraftControl;
    public AirplaneController airplaneController;
    public InitPlane initPlane;

    public int pointIndex = 0;
    public int lastPointIndex = 0;
    /// <summary>
    /// Middle position of the route, (Count - 1) / 2, set in GetTrackSort.
    /// </summary>
    public static int skyIndex = 0;
    public string perOption;
    /// <summary>
    /// Not set in this class; while true, Update counts its frame-based timer to 0.5 and then shows
    /// the score of passage pointIndex.
    /// </summary>
    public static bool isRecoveryState = false;
    public static float _recoveryThroughTime = 0;

    public GameObject canvas2D;
    public Text loseSpeedText;
    /// <summary>
    /// Remembers that a stall was already seen, so the stall log prints only on the step the stall
    /// begins.
    /// </summary>
    public bool isJudgeStatll;

    void Awake()  //使用加载场景管理脚本  加载新的赛道
    {
        // The plane data slot comes from UIManage.slotIndex in simulation and from
        // SelectMenuManage.slotIndex otherwise; with an empty plane list initPlane keeps the data
        // it already has.
        if (StaticHolder.IsInSimulation)
        {
            if (AircraftInformation.planeJsonList.Count > 0)
            {
                initPlane.planeDataJson = AircraftInformation.planeJsonList[UIManage.slotIndex];
            }
        }
        else
        {
            if (AircraftInformation.planeJsonList.Count > 0)
            {
                initPlane.planeDataJson = AircraftInformation.planeJsonList[SelectMenuManage.slotIndex];
            }
        }
        airplaneController = _aircraft.GetComponent<AirplaneController>();

        // GetTrackSort has to finish here in Awake so that Initiate, called from Start, finds
        // _trackList and trackSortList already filled.
        ClearStaticData();
       StartCoroutine( initPlane.DelayCoroutine());

        GetTrackSort();
    }
    private void Start()
    {
        Initiate();
        // Time is stopped 0.1 s after start (Invoke counts scaled time, which still runs then) and
        // stays stopped until a key press sets Time.timeScale back to 1 in Update.
        Invoke("DelayStart", 0.1f);
    }

    public void DelayStart()
    {
        Time.timeScale = 0;
    }

    /// <summary>
    /// Splits _trackList into gates whose marks face the aircraft and sky gates whose marks only
    /// lose shadows, then labels and shows the marks of the first two passages; trackSortList needs
    /// at least two entries.
    /// </summary>
    private void Initiate()
    {
        player = ReInput.players.GetPlayer(playerId);
        for (int i = 0; i < _trackList.Count; i++)
        {
            if (!(_trackList[i].gameObject).name.Contains("sky"))
            {
                currentMark.Add(_trackList[i].transform.Find("Mark"));
            }
            else
            {
                _trackList[i].gameObject.transform.Find("Mark").GetComponent<MeshRenderer>().shadowCastingMode =
                    UnityEngine.Rendering.ShadowCastingMode.Off;
                _trackList[i].gameObject.transform.Find("Mark").GetComponent<MeshRenderer>().receiveShadows = false;
            }

        }
        Debug.Log(trackSortList.Count.ToString() + "      trackSortList.Count" + _trackList[Mathf.Abs(trackSortList[1]) - 1].name);
        // Labels read passage number over total, e.g. in mode 0 trackSortList starts 1, -2 and has
        // 11 entries, so _trackList[0] shows "1/10" and _trackList[1] shows "2/10".
        _trackList[Mathf.Abs(trackSortList[0]) - 1].transform.Find("Mark").transform.Find("Text").GetComponent<Text>().text = "1/" + (trackSortList.Count - 1).ToString();
        _trackList[Mathf.Abs(trackSortList[1]) - 1].transform.Find("Mark").transform.Find("Text").GetComponent<Text>().text = "2/" + (trackSortList.Count - 1).ToString();
        _trackList[Mathf.Abs(trackSortList[1]) - 1].transform.Find("Mark").gameObject.SetActive(true);
        _trackList[Mathf.Abs(trackSortList[0]) - 1].transform.Find("Mark").gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows a passage score and its option in the two debug texts and schedules a clear 1.2 s of
    /// scaled time later; each call schedules its own clear and earlier pending clears are not
    /// cancelled.
    /// </summary>
    public void ShowPerScore(string perScore, string perOption)
    {
        print(perScore + perOption + isRecoveryState.ToString());
        _debugText1.text = perScore;
        _debugText2.text = perOption;
        Invoke("ClearPerScore",1.2f);
    }

    /// <summary>
    /// Guarded on _debugText1 only; it also empties the perOption field, which ShowPerScore
    /// receives as a parameter but does not store.
    /// </summary>
    public void ClearPerScore()
    {
        if (_debugText1 != null)
        {
            _debugText1.text = "";
            _debugText2.text = "";
            perOption = "";
        }
    }

    /// <summary>
    /// Also resets ThroughEvents.isQuarter. It must run before GetTrackSort, because that method
    /// appends to PerPointList and PerPointList1 instead of replacing them, so slots from a
    /// previous run would otherwise remain.
    /// </summary>
    public void ClearStaticData()
    {
        FlightTime = 0;
        _punishTime = 0;
        _failTime = 0;
        isFail = false;
        PerPointList.Clear();
        PerPointList1.Clear();
        totalScore = 0;
        skyIndex = 0;
        isRecoveryState = false;
        _recoveryThroughTime = 0;
        ThroughEvents.isQuarter = false;
    }
    /// <summary>
    /// Mouse buttons 0 to 6 are polled first, and the KeyCode scan then skips Mouse0 to Mouse6 so
    /// they are not checked twice. The KeyCode enum also holds the joystick button codes, so pad
    /// buttons count too. Only presses that begin this frame count, since both checks use the Down
    /// variants.
    /// </summary>
    bool GetAnyKeyOrMouseOrJoystickButtonDown()
    {
        // 检测鼠标按键，包括左键、右键和中键
        for (int i = 0; i <= 6; i++)
        {
            if (Input.GetMouseButtonDown(i))
            {
                return true;
            }
        }

        // 检测键盘上的任意键
        foreach (KeyCode keyCode in System.Enum.GetValues(typeof(KeyCode)))
        {
            if (keyCode >= KeyCode.Mouse0 && keyCode <= KeyCode.Mouse6)
            {
                continue;
            }
            if (Input.GetKeyDown(keyCode))
            {
                return true;
            }
        }

        // 如果没有检测到任何按键、鼠标按键或摇杆按键按下，则返回false
        return false;
    }
    void Update()
    {
        loadTime += 0.02f;
        // Starts the run on the first fresh press after about ten frames. A press that is also
        // Rewired's Calibrate, LookHorizontal or LookVertical action does not start it, and
        // isStartGame makes this fire only once.
        if (Anykey.activeInHierarchy && loadTime > 0.2f && GetAnyKeyOrMouseOrJoystickButtonDown() && !isStartGame && !player.GetButtonDown("Calibrate") && !player.GetButtonDown("LookHorizontal") && !player.GetButtonDown("LookVertical")) //无这时间判断，第一次加载后不执行
        {
            isStartGame = true;
            Anykey.SetActive(false);
            isFinishInitiate = true;
        }

        // Frame-based timer: 0.02 per frame reaches 0.5 after about 25 frames. Then the score of
        // passage pointIndex is shown once, e.g. pointIndex 3 shows PerPointList[2], and
        // lastPointIndex catches up.
        if (isRecoveryState)
        {
            _recoveryThroughTime += 0.02f;
            if (_recoveryThroughTime>=0.5f)
            {
                _recoveryThroughTime = 0;
                lastPointIndex= pointIndex;
                ShowPerScore("气" + "柱" + pointIndex.ToString()+"     "+ PerPointList[pointIndex-1].ToString() + "分",perOption);
                isRecoveryState = false;
            }
        }
       
        // Runs once after the start key press: it reveals the HUD panels, restores the normal time
        // that DelayStart stopped, clears the countdown text and turns aircraft audio on.
        if (isFinishInitiate)
        {
            _circleText.transform.parent.gameObject.SetActive(true);
            _PointText.transform.parent.gameObject.SetActive(true);
            _FlightText.transform.parent.gameObject.SetActive(true);

            SpeedText.transform.parent.gameObject.SetActive(true);
            pitchAngleText.transform.parent.gameObject.SetActive(true);
            bankAngleText.transform.parent.gameObject.SetActive(true);
            powerObj.SetActive(true);
            Time.timeScale = 1.0f; ;
            isFinishInitiate = false;
            Textdjs.text = "";
            aircraftControl.OpenAllAudio();

        }

        // MainMenu is polled every frame, so the player can quit before, during or after the run.
        if (player.GetButtonDown("MainMenu"))
        {
            Quict();
        }

    }
    /// <summary>
    /// Six hex digits without "#" or alpha, e.g. Color.white gives "FFFFFF".
    /// </summary>
    public static string ColorToHex(Color color)
    {
        return ColorUtility.ToHtmlStringRGB(color);
    }

    /// <summary>
    /// Wraps text in a rich-text color tag, e.g. ("A", Color.white) gives
    /// "&lt;color=#FFFFFF&gt;A&lt;/color&gt;", which shows as color only where the Text has rich
    /// text on.
    /// </summary>
    public static string ColoredText(string text, Color color)
    {
        string hex = ColorUtility.ToHtmlStringRGB(color);
        return $"<color=#{hex}>{text}</color>";
    }
    void FixedUpdate()
    {

        // Everything inside stops once isComplete is set; only the score text at the end keeps
        // refreshing.
        if (!isComplete)
        {
            if (isStartGame)
            {
                // Counted in physics steps, so flight time does not grow while Time.timeScale is
                // 0.
                FlightTime += Time.fixedDeltaTime;
                // The limit grows with mode: 180 s in mode 0, 240 s in mode 1, 300 s in mode 2.
                // Flight time is clamped to it before failing, so the shown time never passes the
                // limit.
                if (FlightTime > 180 + Information.mode * 60)
                {
                    FlightTime = 180 + Information.mode * 60;
                    _debugText.text = "失败,飞行时间超过" + (3 + Information.mode).ToString() + "分钟";
                    isFail = true;
                    Fail();
                }

                // Skipped once failed, so the 200 set by Fail stays in _punishTime.
                if (!isFail) _punishTime = _punishTime2 + _punishTime3 + _punishTime4 + _punishTime5;
                // Shown as mm:ss.ss, e.g. 75.5 s gives "01:15.50"; the minutes wrap after 60.
                _circleText.text = ColoredText("气柱罚时:", Color.white) + Mathf.FloorToInt((_punishTime / 60f) % 60).ToString("00") + ":" + (_punishTime % 60).ToString("00.00");
                _FlightText.text = ColoredText("飞行时长:", Color.white) + Mathf.FloorToInt((FlightTime / 60f) % 60).ToString("00") + ":" + (FlightTime % 60).ToString("00.00");

                Rigidbody rb = _aircraft.GetComponent<Rigidbody>();
                // Velocity at the body's own position, turned into local axes so z is forward
                // speed; sideways motion does not add to it.
                Vector3 localVelocity = rb.transform.InverseTransformDirection(_aircraft.GetComponent<Rigidbody>().GetPointVelocity(rb.transform.position));
                // 1.94 turns m/s into knots: 50 m/s shows "97节". Forward speeds under about 0.52
                // m/s, and backward motion, show 0.
                if (localVelocity.z * 1.94f >= 1)
                {
                    SpeedText.text = ColoredText("飞行速度:", Color.white) + (localVelocity.z * 1.94f).ToString("0") + "节";

                }
                else
                {
                    SpeedText.text = ColoredText("飞行速度:", Color.white) + "0节";
                }

                // Unity gives euler angles in 0 to 360; negating and wrapping into -180 to 180
                // makes nose-up pitch positive, e.g. eulerAngles.x 350 becomes -350 and then 10.
                angleX = -_aircraft.transform.eulerAngles.x;
                while (angleX > 180f)
                    angleX -= 360f;
                while (angleX < -180f)
                    angleX += 360f;

                // Bank gets the same negate-and-wrap treatment from eulerAngles.z.
                angleZ = -_aircraft.transform.eulerAngles.z;
                while (angleZ > 180f)
                    angleZ -= 360f;
                while (angleZ < -180f)
                    angleZ += 360f;
                pitchAngleText.text = ColoredText("俯仰角度:", Color.white) + angleX.ToString("0.00") + "°";

                bankAngleText.text = ColoredText("滚转角度:", Color.white) + angleZ.ToString("0.00") + "°";

                // Lerp by fixedDeltaTime eases the gauge toward thrustPercent: with 0.02 s steps
                // it closes 2% of the gap per step, so a jump from 0 to 1 shows 0.02 after one
                // step.
                PowerValue.fillAmount = Mathf.Lerp(PowerValue.fillAmount, airplaneController.thrustPercent, Time.fixedDeltaTime);
                PowerValueText.text = (PowerValue.fillAmount * 100).ToString("0.0") + "%";

                // Several checks can call Fail in one step; each call only sets _punishTime to 200
                // and isEnd, so repeats change nothing more.
                if (_hitTimes > 2)
                {
                    print("失败,气柱碰撞达到三次");
                    _debugText.text = "失败,气柱碰撞达到三次";
                    isFail = true;
                    Fail();
                }

                if (_hitTimes1 > 2)
                {
                    print("失败,偏离气柱达到三次");
                    _debugText.text = "失败,偏离气柱达到三次";
                    isFail = true;
                    Fail();
                    
                }

                // The stall warning counts only while AircraftPhysics.isFlying; on the ground it
                // is cleared whatever the four stall flags say.
                if (AircraftPhysics.isFlying)
                {
                    if (InitPlane.isStall_L || InitPlane.isStall_R || InitPlane.isStall_L1 || InitPlane.isStall_R1)
                    {
                        if (!isJudgeStatll)
                        {
                            print("失速");
                        }
                        isJudgeStatll = true;
                      
                        loseSpeedText.transform.parent.gameObject.SetActive(true);
                    }
                    else
                    {
                        isJudgeStatll = false;
                        loseSpeedText.transform.parent.gameObject.SetActive(false);
                    }
                }
                else
                {
                    isJudgeStatll = false;
                    loseSpeedText.transform.parent.gameObject.SetActive(false);
                }

            }


            // Runs even before the start key press: each active mark yaws toward the aircraft, and
            // the target takes the mark's own height so the mark turns only about the vertical
            // axis.
            for (int i = 0; i < currentMark.Count; i++)
            {
                if (currentMark[i].gameObject.activeInHierarchy)
                {
                    currentMark[i].LookAt(new Vector3(_aircraft.transform.position.x, currentMark[i].transform.position.y, _aircraft.transform.position.z));
                }

            }

            // Crash checks wait for the first second of flight time. && binds tighter than ||, so
            // an objAction trigger counts only with acceleration above 3, while objAction.isFall,
            // the current aircraft's objAction1 trigger or isTouchPart count alone. A trigger with
            // low acceleration is reset, so it does not carry over to the next step.
            if (!isFall && FlightTime > 1)
            {
                if (aircraftControl.objAction.isTrigger == true && aircraftControl.GetAcceleration() > 3 || aircraftControl.objAction.isFall == true || aircraftControl.objAction1[aircraftControl.aircraftIndex].isTrigger == true
                    || aircraftControl.isTouchPart)
                {
                    Debug.Log("飞机加速度:" + aircraftControl.GetAcceleration().ToString());
                    aircraftControl.Explosion();
                    aircraftControl.CloseAllAudio();
                    isFall = true;
                    isEnd = true;
                }
                else
                {
                    aircraftControl.objAction.isTrigger = false;

                }
            }
            // A crash becomes a failure in the same step, so the isEnd block below ends the run at
            // once.
            if (isFall)
            {
                isFail = true;
                _debugText.text = "飞机已经坠毁";

                Fail();
            }

            // Consumes isEnd once: LoadEnd starts, and isComplete keeps this block and the checks
            // above from running again.
            if (isEnd)
            {
                isJudgeStatll = false;
                loseSpeedText.transform.parent.gameObject.SetActive(false);
                StartCoroutine(LoadEnd());
                isComplete = true;
                isEnd = false;
                isStartGame = false;
            }



        }
        // Refreshed even after completion, so later changes to totalScore still show.
        _PointText.text = ColoredText("气柱得分:", Color.white) + totalScore.ToString("0.00");
    }

    /// <summary>
    /// Builds the passage route, then finds the course in the scene and fills _trackList and the
    /// per-passage score lists. The common mode 0 list 1, -2, 3, 4, -5, 6, 5, -4, -3, 2, -1 visits
    /// gates 1 to 6 and comes back, 11 entries for 6 gates. Mode 1 gives 17 entries and mode 2
    /// gives 21. Tracks 10 and 11 use other orders, and tracks 12 and 13 have a list only for mode
    /// 0.
    /// </summary>
    private void GetTrackSort()
    {
        if (StaticHolder.IsInSimulation)
        {
            if (Information.trackIndex == 0)
            {
                if (Information.mode == 0)
                {
                    trackSortList = new List<int>() { 1, -2,3, 4, -5, 6, 5, -4, -3, 2, -1 };
                }
                else if (Information.mode == 1)
                {
                    trackSortList = new List<int>() {1,-2,3,4,-5,6,7,-8,9,8,-7,-6,5,-4,-3,2,-1};
                }
                else if (Information.mode == 2)
                {
                    trackSortList = new List<int>() { 1,-2,3,4,-5,6,7,-8,9,10,11,-10,-9,8,-7,-6, 5,-4,-3,2,-1 };
                }

            }
            else if (Information.trackIndex == 1)
            {
                if (Information.mode == 0)
                {
                    trackSortList = new List<int>() { 1, -2, 3, 4, -5, 6, 5, -4, -3, 2, -1 };
                }
                else if (Information.mode == 1)
                {
                    trackSortList = new List<int>() { 1, -2, 3, 4, -5, 6, 7, -8, 9, 8, -7, -6, 5, -4, -3, 2, -1 };
                }
                else if (Information.mode == 2)
                {
                    trackSortList = new List<int>() { 1, -2, 3, 4, -5, 6,7,-8,9,10,11,-10,-9,8, -7, -6, 5, -4, -3, 2, -1 };
                }

            }
            else if (Information.trackIndex == 2)
            {
                if (Information.mode == 0)
                {
                    trackSortList = new List<int>() { 1, -2,3, 4, -5, 6, 5, -4, -3, 2,-1 };
                }
                else if (Information.mode == 1)
                {
                    trackSortList = new List<int>() { 1, -2, 3, 4, -5, 6,7,-8,9,8,-7,-6, 5, -4, -3, 2, -1 };
                }
                else if (Information.mode == 2)
                {
                    trackSortList = new List<int>() { 1, -2, 3, 4, -5, 6,7,-8,9,10,11,-10,-9,8, -7, -6, 5, -4, -3, 2, -1 };
                }
            }
            else if (Information.trackIndex == 3)
            {
                if (Information.mode == 0)
                {
                    trackSortList = new List<int>() { 1, -2, 3, 4, -5, 6, 5, -4, -3, 2, -1 };
                }
                else if (Information.mode == 1)
                {
                    trackSortList = new List<int>() { 1, -2, 3, 4, -5, 6,7,-8,9,8,-7,-6, 5, -4, -3, 2, -1 };
                }
                else if (Information.mode == 2)
                {
                    trackSortList = new List<int>() { 1, -2, 3, 4, -5, 6,7,-8,9,10,11,-10,-9,8, -7, -6, 5, -4, -3, 2, -1 };
                }
            }
            else if (Information.trackIndex == 4)
            {
                if (Information.mode == 0)
                {
                    trackSortList = new List<int>() { 1, -2, 3, 4, -5, 6,5, -4, -3, 2, -1 };
                }
                else if (Information.mode == 1)
                {
                    trackSortList = new List<int>() { 1, -2, 3, 4, -5, 6, 7, -8, 9, 8, -7, -6, 5, -4, -3, 2, -1 };
                }
                else if (Information.mode == 2)
                {
                    trackSortList = new List<int>() { 1, -2, 3, 4, -5, 6,7,-8,9,10,11,-10,-9,8, -7, -6, 5, -4, -3, 2, -1 };
                }
            }
            else if (Information.trackIndex == 5)
            {
                if (Information.mode == 0)
                {
                    trackSortList = new List<int>() { 1, -2, 3, 4, -5, 6, 5, -4, -3, 2, -1 };
                }
                else if (Information.mode == 1)
                {
                    trackSortList = new List<int>() { 1, -2, 3, 4, -5, 6, 7, -8, 9, 8, -7, -6, 5, -4, -3, 2, -1 };
                }
                else if (Information.mode == 2)
                {
                    trackSortList = new List<int>() { 1, -2, 3, 4, -5, 6, 7, -8, 9, 10, 11, -10, -9, 8, -7, -6, 5, -4, -3, 2, -1 };
                }
            }
            else if (Information.trackIndex == 6)
            {
                if (Information.mode == 0)
                {
                    trackSortList = new List<int>() { 1, -2, 3, 4, -5, 6, 5, -4, -3, 2, -1 };
                }
                else if (Information.mode == 1)
                {
                    trackSortList = new List<int>() { 1, -2, 3, 4, -5, 6, 7, -8, 9, 8, -7, -6, 5, -4, -3, 2, -1 };
                }
                else if (Information.mode == 2)
                {
                    trackSortList = new List<int>() { 1, -2, 3, 4, -5, 6, 7, -8, 9, 10, 11, -10, -9, 8, -7, -6, 5, -4, -3, 2, -1 };
                }
            }
            else if (Information.trackIndex == 7)
            {
                if (Information.mode == 0)
                {
                    trackSortList = new List<int>() { 1, -2, 3, 4, -5, 6, 5, -4, -3, 2, -1 };
                }
                else if (Information.mode == 1)
                {
                    trackSortList = new List<int>() { 1, -2, 3, 4, -5, 6, 7, -8, 9, 8, -7, -6, 5, -4, -3, 2, -1 };
                }
                else if (Information.mode == 2)
                {
                    trackSortList = new List<int>() { 1, -2, 3, 4, -5, 6, 7, -8, 9, 10, 11, -10, -9, 8, -7, -6, 5, -4, -3, 2, -1 };
                }
            }
            else if (Information.trackIndex == 8)
            {
                if (Information.mode == 0)
                {
                    trackSortList = new List<int>() { 1, -2, 3, 4, -5, 6, 5, -4, -3, 2, -1 };
                }
                else if (Information.mode == 1)
                {
                    trackSortList = new List<int>() { 1, -2, 3, 4, -5, 6, 7, -8, 9, 8, -7, -6, 5, -4, -3, 2, -1 };
                }
                else if (Information.mode == 2)
                {
                    trackSortList = new List<int>() { 1, -2, 3, 4, -5, 6, 7, -8, 9, 10, 11, -10, -9, 8, -7, -6, 5, -4, -3, 2, -1 };
                }
            }
            else if (Information.trackIndex == 9)
            {
                if (Information.mode == 0)
                {
                    trackSortList = new List<int>() {1,-2,3,4,-5,6,5,-4,-3,2,-1 };
                }
                else if (Information.mode == 1)
                {
                    trackSortList = new List<int>() { 1, -2, 3, 4, -5, 6, 7, -8, 9, 8, -7, -6, 5, -4, -3, 2, -1 };
                }
                else if (Information.mode == 2)
                {
                    trackSortList = new List<int>() { 1, -2, 3, 4, -5, 6, 7, -8, 9, 10, 11, -10, -9, 8, -7, -6, 5, -4, -3, 2, -1 };
                }
            }
            else if (Information.trackIndex == 10)
            {
                if (Information.mode == 0)
                {
                    trackSortList = new List<int>() { 1, -2, -3, 4, 5, 6, -5, -4, 3, 2, -1 };
                }
                else if (Information.mode == 1)
                {
                    trackSortList = new List<int>() { 1,-2,6,3,4,-7,-5,-8,9,8,5,7,4,-3,-6,2,-1};
                }
                else if (Information.mode == 2)
                {
                    trackSortList = new List<int>() { 1, -2, 6, 3, 4, -7, -5, -8, 9, 10, 11, -10, -9, 8, 5, 7, 4, -3, -6, 2, -1 };
                }
            }
            else if (Information.trackIndex == 11)
            {
                if (Information.mode == 0)
                {
                    trackSortList = new List<int>() { 1, 2, -3, -4, 5, 6, -5, 4, 3, -2, -1 };
                }
                else if (Information.mode == 1)
                {
                    trackSortList = new List<int>() { 1, -2, 6, 3, 4, -7, -5, -8, 9, 8, 5, 7, 4, -3, -6, 2, -1 };
                }
                else if (Information.mode == 2)
                {
                    trackSortList = new List<int>() { 1, -2, 6, 3, 4, -7, -5, -8, 9, 10, 11, -10, -9, 8, 5, 7, 4, -3, -6, 2, -1 };
                }
            }
            else if (Information.trackIndex == 12)
            {
                if (Information.mode == 0)
                {
                    trackSortList = new List<int>() { 1, -2, 3, 4, -5, 6, 5, 4, -3, 2, -1 };
                }

            }
            else if (Information.trackIndex == 13)
            {
                if (Information.mode == 0)
                {
                    trackSortList = new List<int>() { 1, -2, 3, 4, -5, 6, 5, 4, -3, 2, -1 };
                }

            }

            else if (Information.mode == 0)
            {
                // Any other track index in simulation gets a list only in mode 0.
                trackSortList = new List<int>() { 1, -2, 3, 4, -5, 6, 5, -4, -3, 2, -1 };
            }
        }
        else if (Information.mode == 0)
        {
            // Outside simulation the route depends on the mode alone.
            trackSortList = new List<int>() { 1, -2, 3, 4, -5, 6, 5, -4, -3, 2, -1 };
        }
        else if (Information.mode == 1)
        {
            trackSortList = new List<int>() { 1, -2, 3, 4, -5, 6, 7, -8, 9, 8, -7, -6, 5, -4, -3, 2, -1 };
        }
        else if (Information.mode == 2)
        {
            trackSortList = new List<int>() { 1, -2, 3, 4, -5, 6, 7, -8, 9, 10, 11, -10, -9, 8, -7, -6, 5, -4, -3, 2, -1 };
        }


        // (11 - 1) / 2 = 5 in mode 0, 8 in mode 1 and 10 in mode 2; in the standard lists that
        // position holds the highest gate, 6, 9 or 11.
        skyIndex = (trackSortList.Count - 1) / 2;

        if (StaticHolder.IsInSimulation)
        {
            if (Information.mode == 0)
            {
                if (Information.sceneIndex == 5)
                {

                    // Each scene index maps to one root found by name, and the track index minus a
                    // per-scene offset picks its child; e.g. scene 4 with track index 5 uses child
                    // 2. GameObject.Find finds only active objects, so the root must be active.
                    _track = GameObject.Find("Japan_Air column").transform.GetChild(Information.trackIndex - 7).GetChild(0).GetChild(0).gameObject;

                }
                else if (Information.sceneIndex == 3)
                {
                    if (Information.trackIndex < 3)
                    {
                        _track = GameObject.Find("Hongkong_Air column").transform.GetChild(Information.trackIndex).GetChild(0).GetChild(0).gameObject;

                    }
                    else
                    {
                        // In mode 0 on scene 3, track indexes below 3 pick the child directly and
                        // larger ones drop 7.
                        _track = GameObject.Find("Hongkong_Air column").transform.GetChild(Information.trackIndex-7).GetChild(0).GetChild(0).gameObject;

                    }

                }
                else if (Information.sceneIndex == 4)
                {

                    _track = GameObject.Find("Singapore_Air column").transform.GetChild(Information.trackIndex - 3).GetChild(0).GetChild(0).gameObject;

                }
                else if (Information.sceneIndex == 6)
                {

                    _track = GameObject.Find("Little Kusai Lake_Air column").transform.GetChild(Information.trackIndex - 12).GetChild(0).GetChild(0).gameObject;

                }
            }
            else
            {


                if (Information.sceneIndex == 5)
                {

                    _track = GameObject.Find("Japan_Air column").transform.GetChild(Information.trackIndex - 7).GetChild(0).GetChild(0).gameObject;

                }
                else if (Information.sceneIndex == 3)
                {

                    _track = GameObject.Find("Hongkong_Air column").transform.GetChild(Information.trackIndex).GetChild(0).GetChild(0).gameObject;

                }
                else if (Information.sceneIndex == 4)
                {

                    _track = GameObject.Find("Singapore_Air column").transform.GetChild(Information.trackIndex - 3).GetChild(0).GetChild(0).gameObject;

                }
                else if (Information.sceneIndex == 6)
                {

                    // Outside mode 0 this scene drops 10 from the track index instead of 12.
                    _track = GameObject.Find("Little Kusai Lake_Air column").transform.GetChild(Information.trackIndex - 10).GetChild(0).GetChild(0).gameObject;

                }
            }
        }
        else
        {

            if (Information.sceneIndex == 5)
            {

                // Outside simulation each scene has one course under a "_2" root, at child 0.
                _track = GameObject.Find("Japan_Air column_2").transform.GetChild(0).GetChild(0).GetChild(0).gameObject;

            }
            else if (Information.sceneIndex == 3)
            {

                _track = GameObject.Find("Hongkong_Air column_2").transform.GetChild(0).GetChild(0).GetChild(0).gameObject;

            }
            else if (Information.sceneIndex == 4)
            {

                _track = GameObject.Find("Singapore_Air column_2").transform.GetChild(0).GetChild(0).GetChild(0).gameObject;

            }
        }

        // Activates the container two levels above _track, which is the child picked by index, so
        // the picked course becomes visible.
        _track.transform.parent.parent.gameObject.SetActive(true);


        print("Information.mode:" + Information.mode.ToString());
        // _track has three gate groups. Mode 0 uses group 0 with six gates; mode 1 hides group 0's
        // sixth gate and adds four from group 1; mode 2 also hides group 1's fourth gate and adds
        // three each from groups 1 and 2. Gates are added in child order, which fixes their
        // numbers in trackSortList.
        if (Information.mode == 0)
        {
            _track.transform.GetChild(0).gameObject.SetActive(true);
            _track.transform.GetChild(1).gameObject.SetActive(false);
            _track.transform.GetChild(2).gameObject.SetActive(false);
            for (int i = 0; i < 6; i++)
            {
                // activeInHierarchy also depends on _track and its parents; if any is inactive, no
                // gate is added.
                if (_track.transform.GetChild(0).gameObject.activeInHierarchy)
                {
                    _trackList.Add(_track.transform.GetChild(0).GetChild(i).gameObject);
                }
            }
        }
        else if (Information.mode == 1)
        {
            _track.transform.GetChild(0).gameObject.SetActive(true);
            _track.transform.GetChild(0).GetChild(5).gameObject.SetActive(false);
            _track.transform.GetChild(1).gameObject.SetActive(true);
            _track.transform.GetChild(2).gameObject.SetActive(false);
            for (int i = 0; i < 5; i++)
            {
                if (_track.transform.GetChild(0).gameObject.activeInHierarchy)
                {
                    _trackList.Add(_track.transform.GetChild(0).GetChild(i).gameObject);
                }
            }
            for (int i = 0; i < 4; i++)
            {
                if (_track.transform.GetChild(1).gameObject.activeInHierarchy)
                {
                    _trackList.Add(_track.transform.GetChild(1).GetChild(i).gameObject);
                }
            }


        }
        else
        {
            _track.transform.GetChild(0).gameObject.SetActive(true);
            _track.transform.GetChild(0).GetChild(5).gameObject.SetActive(false);
            _track.transform.GetChild(1).gameObject.SetActive(true);
            _track.transform.GetChild(1).GetChild(3).gameObject.SetActive(false);
            _track.transform.GetChild(2).gameObject.SetActive(true);
            for (int i = 0; i < 5; i++)
            {
                if (_track.transform.GetChild(0).gameObject.activeInHierarchy)
                {
                    _trackList.Add(_track.transform.GetChild(0).GetChild(i).gameObject);
                }
            }
            for (int i = 0; i < 3; i++)
            {
                if (_track.transform.GetChild(1).gameObject.activeInHierarchy)
                {
                    _trackList.Add(_track.transform.GetChild(1).GetChild(i).gameObject);
                }
            }
            for (int i = 0; i < 3; i++)
            {
                if (_track.transform.GetChild(2).gameObject.activeInHierarchy)
                {
                    _trackList.Add(_track.transform.GetChild(2).GetChild(i).gameObject);
                }
            }

        }
        // 赛道总共个数 = trackSortList.Count - 1
        for (int i = 0; i < trackSortList.Count - 1; i++)
        {
            // One zero slot per passage in each list, e.g. 10 slots in mode 0, read by passage
            // number minus 1.
            PerPointList.Add(0);
            PerPointList1.Add(0);
        }
    }

    /// <summary>
    /// Leaves the run: silences audio and freezes the aircraft's rigidbody, then loads the start
    /// menu in simulation or the selection menu otherwise. canvas2D is hidden except in simulation
    /// with VR.
    /// </summary>
    public void Quict()
    {
        aircraftControl.CloseAllAudio();

        _aircraft.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        if (StaticHolder.IsInSimulation)
        {
            if (UIManage.isVR)
            {
                loadSceneManage.loadingScene("StartMenu2D");
            }
            else
            {
                canvas2D.gameObject.SetActive(false);
                loadSceneManage.loadingScene("StartMenu2D");
            }
        }
        else
        {
            canvas2D.gameObject.SetActive(false);
            loadSceneManage.loadingScene(SceneEnum.SelectMenu2D);
        }

        // The loading picture is set after loadingScene has been called, using the first entry of
        // saidaos.
        loadSceneManage.loadingImage.transform.GetChild(0).GetComponent<Image>().sprite = loadSceneManage.saidaos[0];

    }

    /// <summary>
    /// Marks a failure with a fixed 200 penalty and requests the end. The callers here set isFail
    /// first, which keeps FixedUpdate from overwriting the 200 with the penalty sum.
    /// </summary>
    private void Fail()
    {
        _punishTime = 200;
        isEnd = true;
    }

    /// <summary>
    /// Waits 1 s, freezes the aircraft, waits another 1 s, then loads the score scene. Both waits
    /// use scaled time, so they would not finish while Time.timeScale is 0. canvas2D is hidden only
    /// outside VR.
    /// </summary>
    IEnumerator LoadEnd()
    {



        Debug.Log("挑战结束");
        yield return new WaitForSeconds(1f);
        _aircraft.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        yield return new WaitForSeconds(1f);
        if (UIManage.isVR)
        {
            loadSceneManage.loadingScene("StuntScoreDisplay2D");
        }
        else
        {
            canvas2D.gameObject.SetActive(false);
            loadSceneManage.loadingScene("StuntScoreDisplay2D");
        }

        loadSceneManage.loadingImage.transform.GetChild(0).GetComponent<Image>().sprite = loadSceneManage.saidaos[0];


    }

}
