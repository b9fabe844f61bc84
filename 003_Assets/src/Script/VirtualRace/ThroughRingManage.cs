/*
 * Runs a ring-threading flight round. It loads the chosen plane, builds the ring list for the
 * selected track and difficulty, and keeps the game paused until a start key is pressed. Each
 * physics step then advances the timer, refreshes the HUD and checks crash flags. ThroughRing adds
 * ring scores to the static Point and PerPointList and advances _trackIndex. Passing the last
 * ring, a crash or 300 seconds sets isEnd, and FixedUpdate then starts a coroutine that freezes
 * the aircraft and loads the score scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using Random = UnityEngine.Random;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Rewired;
public class ThroughRingManage : MonoBehaviour
{
    public List<GameObject> aircraftList = new List<GameObject>();//无人机列表

    bool isStartGame = false;//开始游戏
    public bool isComplete = false;//结束游戏 
    /// <summary>
    /// Static and shared with ThroughRing. True sends the ending through LoadEnd instead of
    /// LoadScore.
    /// </summary>
    public static bool IsFall = false;//是否坠机

    public List<GameObject> _circleTrackList = new List<GameObject>();//圈列表
    /// <summary>
    /// Rebuilt by Init from one difficulty group of the active track. _trackIndex is the ring to
    /// pass next, and only that ring is active.
    /// </summary>
    public List<GameObject> _trackList = new List<GameObject>();//圈终点列表
    public List<GameObject> markList = new List<GameObject>();//指示器列表

    public int _trackIndex = 0;//圈列表索引
    /// <summary>
    /// Fixed-step seconds since the start key, clamped to 300 on timeout.
    /// </summary>
    public static float FlightTime = 0;//飞行时间
    public static float Point = 0 ;//总得分

    public static GameObject _aircraft;//飞机
    public GameObject _arrow;//指示牌
    public GameObject _nose;//轨迹位置
    public GameObject _track;//圈

    int trackCount;
    public LoadSceneManage loadSceneManage;
    Player player;
    //-------------开始游戏-------------------
    float _startTime;//计时 读出
    /// <summary>
    /// Grows by 0.02 per rendered frame whatever the timeScale, so the start key is accepted only
    /// after about ten frames.
    /// </summary>
    float loadTime;
    public Text Textdjs;
    public GameObject anyKey;
    bool isFinishInitiate = false;//初始化完成，游戏开始
    //------------显示UI--------------------
    public Text debugText;
    public Text circleText;
    public Text FlightTimeText;
    public Text PointText;
    public Text SpeedText;

    public GameObject powerObj;
    public Image PowerValue;
    public Text PowerValueText;

    /// <summary>
    /// One entry per ring passed, in order. Being static, it keeps its values across scene loads.
    /// </summary>
    public static List<float> PerPointList = new List<float>() ;
    /// <summary>
    /// Set by ThroughRing, by the timeout or by a crash. FixedUpdate acts on it once and clears it.
    /// </summary>
    public static bool isEnd = false;//结束游戏
    public AircraftControl aircraftControl;
    public AirplaneController airplaneController;
    public InitPlane initPlane;

    public GameObject perUI;
    public Text perDistanceText;
    public Text perScoreText;

    public GameObject canvas2D;
    public Text loseSpeedText;
    /// <summary>
    /// True while any stall flag is set, so the stall is logged only on the step it begins.
    /// </summary>
    public  bool isJudgeStatll;//是否失速正在判断
    /// <summary>
    /// Picks plane data by the UIManage slot in simulation and by the SelectMenuManage slot
    /// otherwise. InitPlane then builds the plane in a coroutine. With an empty planeJsonList, the
    /// current planeDataJson is kept.
    /// </summary>
    private void Awake()
    {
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
    

        StartCoroutine(initPlane.DelayCoroutine());
    }
    void Start()
    {
        Init();
        
        // Init runs with timeScale still 1. The pause follows 0.1 s later, and time stays frozen
        // until Update accepts a start key.
        Invoke("DelayStart", 0.1f);
    }
    //开始游戏
    public void DelayStart()
    {
        // Stops physics and scaled time. Update sets it back to 1 when the round starts.
        Time.timeScale = 0;
    }
    void Init()
    {
        
       player = ReInput.players.GetPlayer(0);

        // The first aircraftList entry is the flown aircraft. Its nose is picked by the body index
        // stored for the chosen slot, using the same simulation switch as Awake.
        _aircraft = aircraftList[0].gameObject;
        if (StaticHolder.IsInSimulation)
        {
            _nose = _aircraft.GetComponent<AircraftControl>().nose[AircraftInformation.bodyIndexList[UIManage.slotIndex]];
        }
        else
        {
            _nose = _aircraft.GetComponent<AircraftControl>().nose[AircraftInformation.bodyIndexList[SelectMenuManage.slotIndex]];
        }
        
        aircraftControl = _aircraft.GetComponent<AircraftControl>();
        airplaneController = _aircraft.GetComponent<AirplaneController>();
        
        _trackList.Clear();
        //关闭所有赛道
        for (int i = 0; i < _circleTrackList.Count; i ++)
        {
            if (_circleTrackList[i] != null)
            {
                _circleTrackList[i].SetActive(false);
            }
            
        }
        if (StaticHolder.IsInSimulation)
        {
            
            if (Information.mode == 0)
            {
                _track = _circleTrackList[Information.trackIndex];
            }
            else
            {
                // In simulation with a mode other than 0, track indices 10 and 11 shift up by one.
                // For example, trackIndex 10 uses _circleTrackList[11]; every other index maps
                // directly.
                if (Information.trackIndex == 10 || Information.trackIndex == 11)
                {
                    _track = _circleTrackList[Information.trackIndex+1];
                }
                else
                {
                    _track = _circleTrackList[Information.trackIndex];
                }
            }
        }
        else
        {
            _track = _circleTrackList[Information.trackIndex];
        }
        _track.SetActive(true);
        // Each track's first three children are ring groups, one per difficulty. Mode 0 takes 10
        // rings from child 0, mode 1 takes 20 from child 1, and other modes take 25 from child 2.
        // The group must have at least that many children, and only that group is left active.
        if (Information.mode == 0)//高
        {
            trackCount = 10;
            for (int i = 0; i < trackCount; i++)
            {            
                _trackList.Add(_track.transform.GetChild(0).transform.GetChild(i).gameObject);
                
            }
            _track.transform.GetChild(0).gameObject.SetActive(true);
            _track.transform.GetChild(1).gameObject.SetActive(false);
            _track.transform.GetChild(2).gameObject.SetActive(false);
        }
        else if (Information.mode == 1)//中
        {
            trackCount = 20;
            for (int i = 0; i < trackCount; i++)
            {
               
                _trackList.Add(_track.transform.GetChild(1).transform.GetChild(i).gameObject);
            }
            _track.transform.GetChild(0).gameObject.SetActive(false);
            _track.transform.GetChild(1).gameObject.SetActive(true);
            _track.transform.GetChild(2).gameObject.SetActive(false);
        }
        else//低
        {
           trackCount = 25;
           _track.transform.GetChild(0).gameObject.SetActive(false);
           _track.transform.GetChild(1).gameObject.SetActive(false);
            _track.transform.GetChild(2).gameObject.SetActive(true);
            for (int i = 0; i < trackCount; i++)
            {
                _trackList.Add(_track.transform.GetChild(2).transform.GetChild(i).gameObject);
            }
        }
        //开启首个圈
        for (int i = 0; i < trackCount; i++)
        {
            if (i != 0)
            {
                _trackList[i].gameObject.SetActive(false);
            }
            else
            {
                _trackList[i].gameObject.SetActive(true);
            }
            
            // Child 2 of each ring is its marker, and its nested Text gets the 1-based ring
            // number.
            markList.Add(_trackList[i].transform.GetChild(2).gameObject);
            _trackList[i].transform.GetChild(2).GetChild(0).GetChild(0).GetComponent<Text>().text = (i + 1).ToString();

           
        }

        // Statics outlive the previous scene, so time, score and fall state are reset here.
        ClearStaticData();
    }
    //清空静态值
    public void ClearStaticData()
    {
        FlightTime = 0;
        Point = 0;
        IsFall = false;
        PerPointList.Clear();
    }

    #region 单圈得分信息显示
    /// <summary>
    /// 显示单圈得分信息
    /// </summary>
    public void ShowPerScore(string perScore, string perDistance)
    {
        perUI.SetActive(true);
        perDistanceText.text = "中心距离:" + perDistance + "米";
        perScoreText.text = "本圈得分:" + perScore;
        // Scheduled in scaled time, so the panel hides 3 s after the score is shown.
        Invoke("ClearPerScore", 3f);
    }
    //清空单圈得分
    public void ClearPerScore()
    {
        if (perDistanceText != null)
        {
            perUI.SetActive(false);
            perDistanceText.text = "";
            perScoreText.text = "";
        }
        
    }
    #endregion

    #region 改变字体样式彩色
    /// <summary>
    /// 颜色转16进制
    /// </summary>
    /// <param name="color"></param>
    /// <returns></returns>
    public static string ColorToHex(Color color)
    {
        // Gives six hex digits RRGGBB with no alpha and no #, e.g. Color.white gives FFFFFF.
        return ColorUtility.ToHtmlStringRGB(color);
    }

    /// <summary>
    /// 给文字添加颜色方法
    /// </summary>
    /// <param name="text">被添加文字</param>
    /// <param name="color">颜色</param>
    public static string ColoredText(string text, Color color)
    {
        string hexColor = ColorToHex(color);
        // Wraps the text in a rich-text colour tag, e.g. "1" in white becomes
        // <color=#FFFFFF>1</color>.
        return "<color=#" + hexColor + ">" + text+ "</color>";
    }
    #endregion
    private void FixedUpdate()
    {
        // Once the ending has been handled, isComplete stays true and the whole step is skipped
        // from then on.
        if (!isComplete)
        {
            if (isStartGame)
            {
                FlightTime += Time.fixedDeltaTime;
                //5分钟时间，超时
                if (FlightTime > 300)
                {
                    debugText.text = "失败,飞行时间超过5分钟";
                    ThroughRingManage.FlightTime = 300;
                    ThroughRingManage.IsFall = true;
                    ThroughRingManage.isEnd = true;
                }
                circleText.text = ThroughRingManage.ColoredText("钻圈进度:", Color.white)
                                    + ThroughRingManage.ColoredText(_trackIndex.ToString(), new Color(0.9f, 0.7f, 0.2f))
                                    + "/" + ThroughRingManage.ColoredText(trackCount.ToString(), Color.white);

                // Minutes wrap at 60 and seconds keep two decimals, e.g. 125.5 s shows 02:05.50.
                FlightTimeText.text = ThroughRingManage.ColoredText("飞行时长:", Color.white)
                                    + Mathf.FloorToInt(FlightTime / 60 % 60).ToString("00") + ":" + (FlightTime % 60).ToString("00.00");

                PointText.text = ThroughRingManage.ColoredText("钻圈得分:", Color.white) + Point.ToString("0.00");
                // Speed is the local forward (z) part of the body's velocity at its own position,
                // scaled by 1.94. Values under 1 show 0, so reversing never shows a negative
                // number.
                if ((_aircraft.GetComponent<Rigidbody>().transform.InverseTransformDirection(_aircraft.GetComponent<Rigidbody>().GetPointVelocity(_aircraft.GetComponent<Rigidbody>().transform.position))).z * 1.94f>=1f)
                {
                        SpeedText.text = ThroughRingManage.ColoredText("飞行速度:", Color.white) + ((_aircraft.GetComponent<Rigidbody>().transform.InverseTransformDirection(_aircraft.GetComponent<Rigidbody>().GetPointVelocity(_aircraft.GetComponent<Rigidbody>().transform.position))).z * 1.94f).ToString("0") + "节";
                }
                else
                {
                    SpeedText.text = ThroughRingManage.ColoredText("飞行速度:", Color.white) +"0节";
                }
                //油量
                PowerValue.fillAmount = Mathf.Lerp(PowerValue.fillAmount, airplaneController.thrustPercent, Time.fixedDeltaTime);
                PowerValueText.text = (PowerValue.fillAmount*100).ToString("0.0") + "%";
                //指向圈
                if (_trackIndex < _trackList.Count)
                {
                    // After the last ring, _trackIndex equals the count, and the arrow keeps its
                    // last direction.
                    _arrow.transform.LookAt(_trackList[_trackIndex].transform);
                }
            }

            //失速
            if (AircraftPhysics.isFlying && (InitPlane.isStall_L || InitPlane.isStall_R || InitPlane.isStall_L1 || InitPlane.isStall_R1))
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

            //碰撞事件
            if (!IsFall && FlightTime>1)
            {                 
                //虚拟检测碰撞
                if (aircraftControl.objAction.isTrigger && (aircraftControl.GetAcceleration()>3f)
                     ||aircraftControl.objAction.isFall||aircraftControl.objAction1[aircraftControl.aircraftIndex].isTrigger||aircraftControl.isTouchPart)
                {
                    Debug.Log("飞机加速度:"+ aircraftControl.GetAcceleration());
                    aircraftControl.Explosion();
                    aircraftControl.CloseAllAudio();
                    IsFall = true;//坠机 不计分
                    isEnd = true;
                }
                else
                {
                    // A contact whose acceleration is at or below 3 on the step it is seen is
                    // dropped, so it cannot count later.
                    aircraftControl.objAction.isTrigger = false;  
                }
            }

            //指示器跟随
            for (int i = 0; i < markList.Count; i++)
            {
                if (markList[i].gameObject.activeInHierarchy)
                {
                   // The target keeps the marker's own height, so markers turn only about the
                   // vertical axis to face the aircraft.
                   markList[i].transform.LookAt(new Vector3(_aircraft.transform.position.x, markList[i].transform.position.y, _aircraft.transform.position.z));

                }
    
            }

            // IsFall chooses the failure or score coroutine. Setting isComplete and clearing isEnd
            // make this run only once.
            if (isEnd)
            {
                isJudgeStatll = false;
                loseSpeedText.transform.parent.gameObject.SetActive(false);
                if (IsFall)
                {             
                    StartCoroutine(LoadEnd());
                }
                else
                {
                    StartCoroutine(LoadScore());
                }
                isComplete = true;
                isEnd = false;
                isStartGame = false;
            }
        }
    }

    //任意键或鼠标
    private bool GetAnyKeyOrMouseOrJoystickButtonDown()
    {
        for (int i = 0; i <= 6; i++)
        {
            if (Input.GetMouseButtonDown(i))
            {
                return true;
            }
        }
        foreach (KeyCode item in System.Enum.GetValues(typeof(KeyCode)))
        {
            // Skips KeyCode values 323 to 329, Unity's Mouse0 to Mouse6, which the mouse loop
            // covers. Joystick button codes are still included, so controller buttons count as any
            // key.
            if ((int)item < 323 || (int)item > 329)
            {
                if (Input.GetKeyDown(item))
                {
                    return true;
                }
            }
        }

        return false;
    }
    void Update()
    {
        //算时间
        loadTime += 0.02f;
        // The press must come while the prompt is shown and after the short delay. It must not be
        // the Rewired Calibrate, LookHorizontal or LookVertical actions, so those inputs never
        // start the round.
        if (anyKey.activeInHierarchy && loadTime>0.2f && GetAnyKeyOrMouseOrJoystickButtonDown() && !isStartGame
            && !player.GetButtonDown("Calibrate")
            && !player.GetButtonDown("LookHorizontal")
            && !player.GetButtonDown("LookVertical"))
        {
            anyKey.SetActive(false);
            isStartGame = true;
            isFinishInitiate = true;
        }

        // Runs on the same frame as the start press and clears itself, switching time, HUD panels
        // and audio on once.
        if (isFinishInitiate)
        {
            Time.timeScale = 1;
            circleText.transform.parent.gameObject.SetActive(true);
            PointText.transform.parent.gameObject.SetActive(true);
            FlightTimeText.transform.parent.gameObject.SetActive(true);
            SpeedText.transform.parent.gameObject.SetActive(true);
            powerObj.SetActive(true);
            isFinishInitiate = false;
            Textdjs.text = "";
            aircraftControl.OpenAllAudio();
        }
        //结束游戏
        if (player.GetButtonDown("MainMenu"))
        {
            Quict();
        }
    }
    //离开场景
   IEnumerator LoadEnd()
    {
        aircraftControl.CloseAllAudio();
        Debug.Log("挑战失败");
        // Both waits use scaled time. The aircraft moves for one more second, is frozen, and the
        // scene loads a second later.
        yield return new WaitForSeconds(1);


        _aircraft.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;

        yield return new WaitForSeconds(1);
        // In simulation with VR the 2D canvas stays active; otherwise it is hidden.
        if (StaticHolder.IsInSimulation)
        {
            if (UIManage.isVR)
            {
                loadSceneManage.loadingScene("RingScoreDisplay2D");
            }
            else
            {
                canvas2D.gameObject.SetActive(false);
                loadSceneManage.loadingScene("RingScoreDisplay2D");
            }
        }
        else
        {
            loadSceneManage.loadingScene("RingScoreDisplay2D");
            canvas2D.gameObject.SetActive(false);
        }
        // Sets the loading screen picture to the first saidaos sprite after loading is requested.
        loadSceneManage.loadingImage.transform.GetChild(0).GetComponent<Image>().sprite = loadSceneManage.saidaos[0];
    }
    
    /// <summary>
    /// Same steps as LoadEnd and the same scene. The static IsFall, Point and PerPointList carry
    /// the result.
    /// </summary>
    IEnumerator LoadScore()
    {
        aircraftControl.CloseAllAudio();
        Debug.Log("挑战成功");
        yield return new WaitForSeconds(1);
        _aircraft.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;

        yield return new WaitForSeconds(1);
        if (StaticHolder.IsInSimulation)
        {
            if (UIManage.isVR)
            {
                loadSceneManage.loadingScene("RingScoreDisplay2D");
            }
            else
            {
                canvas2D.gameObject.SetActive(false);
                loadSceneManage.loadingScene("RingScoreDisplay2D");
            }
        }
        else
        {
            canvas2D.gameObject.SetActive(false);
            loadSceneManage.loadingScene("RingScoreDisplay2D");
        }
        loadSceneManage.loadingImage.transform.GetChild(0).GetComponent<Image>().sprite = loadSceneManage.saidaos[0];
    }

    /// <summary>
    /// Leaves at once with no delay and no score scene. It goes to the start menu in simulation and
    /// to the select menu otherwise.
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
        loadSceneManage.loadingImage.transform.GetChild(0).GetComponent<Image>().sprite = loadSceneManage.saidaos[0];
    }
}
