/*
 * Runs a timed hoop-flying course in which each hoop comes with a math question. Init picks the
 * track and spawn point from the Information indices, lists the track's child hoops in order, adds
 * a circle prefab and shows the answer panel that match the mode, and leaves only the first hoop
 * visible. Start resets the scores and freezes time. Update waits for a key press, then unfreezes
 * time, shows the HUD and asks the first question. FixedUpdate counts flight time, refreshes the
 * HUD, checks for stalls, crashes and the time limit, and loads the result scene once isEnd is
 * set. The hoop-pass methods award points, move trackIndex on to the next hoop and question, and
 * set isEnd after the last hoop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using LitJson;
using Rewired;

public class DualTaskManage : MonoBehaviour
{
    /// <summary>
    /// Set by the first valid key press in Update and cleared when the run ends. FixedUpdate's game
    /// logic runs only while it is true.
    /// </summary>
    bool isStartGame;

    /// <summary>
    /// Set when the end of a run is handled, so the end coroutine starts only once.
    /// </summary>
    public bool isComplete;

    public GameObject track;
    public GameObject circle2Prefab;
    public GameObject circle3Prefab;
    public GameObject circle4Prefab;
    /// <summary>
    /// Copied from Information.mode in Init. The values 0, 1 and 2 select the 2-, 3- or 4-option
    /// prefab and panel. Any other value adds no prefab and leaves no panel assigned, so no
    /// question is shown.
    /// </summary>
    public int mode;
    public GameObject circle2Panel;
    public GameObject circle3Panel;
    public GameObject circle4Panel;
    /// <summary>
    /// Indexed by Information.trackIndex, in parallel with spawns.
    /// </summary>
    public List<GameObject> _circleTrackList = new List<GameObject>();
    public List<GameObject> trackList = new List<GameObject>();
    /// <summary>
    /// Init indexes trackList up to this count, so it must not exceed the number of hoops in the
    /// chosen track.
    /// </summary>
    public int trackCount = 10;
    public int trackIndex;

    public GameObject perUI;
    public Text perScoreText;
    public LoadSceneManage loadSceneManage;
    public GameObject throughAudio;

    public List<GameObject> markList = new List<GameObject>();

    /// <summary>
    /// These fields are static, so they keep their values between scene loads. StartGame resets
    /// them at the start of each run.
    /// </summary>
    public static float FlightTime;
    public static float Point;
    public static bool isEnd;
    public static bool isfail;
    /// <summary>
    /// Holds one entry per hoop passed: 10 for a correct hoop, 0 for a wrong one.
    /// </summary>
    public static List<float> PerPointList = new List<float>();


    private QuestionGenerator questionGenerator;
    private MathQuestion currentQuestion;
    /// <summary>
    /// Holds the correctIndex of each generated question, in the order the questions were asked.
    /// </summary>
    public List<int> correctAnswerList = new List<int>();
    private HoopColor currentCorrectColor;
    private bool questionAnswered = false;

    public List<GameObject> spawns = new List<GameObject>();

    public GameObject aircraft;
    public Text circleText;
    public Text FlightTimeText;
    public Text PointText;
    public Text SpeedText;

    public GameObject powerObj;
    public Image PowerValue;
    public Text PowerValueText;

    public Text loseSpeedText;

    public bool isJudgeStatll;
    public GameObject canvas2D;
    /// <summary>
    /// Picks the aircraft's JSON entry before Start runs. The slot index comes from UIManage when
    /// in simulation and from SelectMenuManage otherwise.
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

    // Start is called before the first frame update
    void Start()
    {
        Init();
        StartGame();
        // Time.timeScale is still 1 here, so this call fires 0.1 s later and freezes the scene
        // until Update sees the start key.
        Invoke("DelayStart", 0.1f);
    }

    public void DelayStart()
    {
        // With timeScale at 0, physics and FixedUpdate stop, but Update keeps polling input.
        Time.timeScale = 0;
    }

    private float loadTime;
    private bool isFinishInitiate;
    public GameObject anyKey;
    public GameObject _arrow;

    public AircraftControl aircraftControl;
    public AirplaneController airplaneController;
    public InitPlane initPlane;

    private Player player;

    private void FixedUpdate()
    {
        if (!isComplete && isStartGame)
        {
            // Adds one fixed step per call. Past 300 s (five minutes) the time is clamped to 300
            // and the run is marked failed.
            FlightTime += Time.fixedDeltaTime;

            if (FlightTime > 300)
            {
                debugText.text = "失败,飞行时间超过5分钟";
                FlightTime = 300;
                isfail = true;
                isEnd = true;
            }

            circleText.text = ColoredText("钻圈进度:", Color.white) + ColoredText(
                trackIndex.ToString(), new Color((float)0.9, (float)0.7, (float)0.2, 1)) + "/" + ColoredText(
                trackCount.ToString(), Color.white);
            // Formats the time as minutes and seconds. For example, 75.5 s gives FloorToInt(1.258
            // % 60) = 1, shown as "01", and 75.5 % 60 = 15.5, shown as "15.50", so the text reads
            // "01:15.50".
            FlightTimeText.text = ColoredText("飞行时长:", Color.white) + Mathf.FloorToInt(FlightTime / 60 % 60).ToString("00") + ":" +
                                  (FlightTime % 60).ToString("00.00");
            PointText.text = ColoredText("钻圈得分:", Color.white) + Point.ToString("0.00");
            // Takes the forward (local z) part of the velocity and multiplies it by 1.94 to turn
            // metres per second into knots. For example, 50 m/s shows as 97 knots. Anything below
            // 1 knot, including flying backwards, shows as 0.
            if (aircraft.GetComponent<Rigidbody>().transform
                .InverseTransformDirection(
                    aircraft.GetComponent<Rigidbody>().GetPointVelocity(aircraft.GetComponent<Rigidbody>().transform.position))
                .z * 1.94f >= 1)
            {
                SpeedText.text = ColoredText("飞行速度:", Color.white) + (aircraft.GetComponent<Rigidbody>().transform
                    .InverseTransformDirection(
                        aircraft.GetComponent<Rigidbody>().GetPointVelocity(
                            aircraft.GetComponent<Rigidbody>().transform.position)).z * 1.94f).ToString("0") + "节";
            }
            else
            {
                SpeedText.text = ColoredText("飞行速度:", Color.white) + "0节";
            }

            // Moves the gauge toward thrustPercent by a fraction of the gap equal to
            // fixedDeltaTime. For example, with a 0.02 step, fill 0 and full thrust, the gauge
            // reads 0.02 after one step.
            PowerValue.fillAmount = Mathf.Lerp(PowerValue.fillAmount, airplaneController.thrustPercent, Time.fixedDeltaTime);
            PowerValueText.text = (PowerValue.fillAmount * 100).ToString("0.0") + "%";

            // After the last hoop, trackIndex equals trackList.Count, so this guard stops the
            // arrow lookup from going out of range.
            if (trackIndex < trackList.Count)
            {
                _arrow.transform.LookAt(trackList[trackIndex].transform);
            }

            // The stall banner is shown while flying with any wing flag stalled. isJudgeStatll
            // makes the log line print only when a stall starts.
            if (AircraftPhysics.isFlying &&
                (InitPlane.isStall_L || InitPlane.isStall_R || InitPlane.isStall_L1 || InitPlane.isStall_R1))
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

            // Crash checks are skipped for the first second of flight. Because && binds tighter
            // than ||, the test reads (trigger and acceleration > 3) or fall or the indexed part
            // trigger or a touched part.
            if (!isfail && FlightTime > 1)
            {
                if (aircraftControl.objAction.isTrigger == true && aircraftControl.GetAcceleration() > 3
                    || aircraftControl.objAction.isFall || aircraftControl.objAction1[aircraftControl.aircraftIndex].isTrigger
                    || aircraftControl.isTouchPart)
                {
                    Debug.Log("飞机加速度:" + aircraftControl.GetAcceleration());
                    aircraftControl.Explosion();
                    aircraftControl.CloseAllAudio();
                    isfail = true;
                    isEnd = true;
                }
                else
                {
                    // Clears a contact that was too soft to count, so it cannot combine with a
                    // later acceleration spike.
                    aircraftControl.objAction.isTrigger = false;
                }
            }

            for (int i = 0; i < markList.Count; i++)
            {
                if (markList[i].gameObject.activeInHierarchy)
                {
                    // Turns each visible marker to face the aircraft horizontally. The target
                    // keeps the marker's own y, so markers only rotate about the vertical axis.
                    markList[i].transform.LookAt(new Vector3(aircraft.transform.position.x + 0f, markList[i].transform.position.y,
                        aircraft.transform.position.z + 0f));
                }
            }

            // isEnd can be set by the time limit, a crash or EndGame. Clearing it together with
            // isStartGame makes this branch run once.
            if (isEnd)
            {
                if (isfail)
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

        // The T key moves the aircraft onto the current hoop. It runs even outside the game state
        // and needs trackIndex to be less than trackList.Count.
        if (Input.GetKeyDown(KeyCode.T))
        {
            aircraft.transform.position = trackList[trackIndex].transform.position;
        }
    }


    /// <summary>
    /// Checks mouse buttons 0 to 6, then every other KeyCode value, which includes the joystick
    /// buttons. It returns true on the first press it finds.
    /// </summary>
    private bool GetAnyKeyOrMouseOrJoystickButtonDown()
    {
        for (int i = 0; i <= 6; i++)
        {
            if (Input.GetMouseButtonDown(i))
            {
                return true;
            }
        }

        foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
        {
            if (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6)
            {
                continue;
            }

            if (Input.GetKeyDown(key))
            {
                return true;
            }
        }

        return false;
    }

    // Update is called once per frame
    void Update()
    {
        // Grows by a fixed 0.02 per frame, so the 0.2 threshold passes after about ten frames,
        // whatever the timeScale.
        loadTime += 0.02f;
        // Presses of the Rewired Calibrate and Look actions are excluded, so those inputs cannot
        // start the run.
        if (anyKey.activeInHierarchy && loadTime > 0.2f && GetAnyKeyOrMouseOrJoystickButtonDown() && !isStartGame &&
            !player.GetButtonDown("Calibrate") && !player.GetButtonDown("LookHorizontal") && !player.GetButtonDown("LookVertical"))
        {
            anyKey.SetActive(false);
            isStartGame = true;
            isFinishInitiate = true;
        }

        // Runs once: it asks the first question, unfreezes time, shows the HUD panels and turns on
        // the aircraft audio.
        if (isFinishInitiate)
        {
            GenerateNextQuestion();
            Time.timeScale = 1;
            circleText.transform.parent.gameObject.SetActive(true);
            PointText.transform.parent.gameObject.SetActive(true);
            FlightTimeText.transform.parent.gameObject.SetActive(true);
            SpeedText.transform.parent.gameObject.SetActive(true);
            powerObj.SetActive(true);
            isFinishInitiate = false;
            aircraftControl.OpenAllAudio();
        }

        if (player.GetButtonDown("MainMenu"))
        {
            Quict();
        }
    }

    /// <summary>
    /// Freezes all rigidbody motion so the aircraft stays put during loading, then returns to the
    /// start menu in simulation or to the select menu otherwise.
    /// </summary>
    public void Quict()
    {
        aircraftControl.CloseAllAudio();
        aircraft.GetComponent<Rigidbody>().constraints =
            RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezePositionX |
            RigidbodyConstraints.FreezePositionY;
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

        // Sets the loading screen's first child image to saidaos[0].
        loadSceneManage.loadingImage.transform.GetChild(0).GetComponent<Image>().sprite = loadSceneManage.saidaos[0];
    }

    /// <summary>
    /// Runs after a failure. It waits 1 s, freezes the aircraft, waits another second and loads the
    /// result scene. The waits use scaled time, which is 1 while a run is active.
    /// </summary>
    IEnumerator LoadEnd()
    {
        aircraftControl.CloseAllAudio();
        Debug.Log("挑战失败");
        yield return new WaitForSeconds(1f);
        aircraft.GetComponent<Rigidbody>().constraints =
            RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezePositionX |
            RigidbodyConstraints.FreezePositionY;
        yield return new WaitForSeconds(1f);
        if (StaticHolder.IsInSimulation)
        {
            if (UIManage.isVR)
            {
                loadSceneManage.loadingScene("DualTaskScoreDisplay2D");
            }
            else
            {
                canvas2D.gameObject.SetActive(false);
                loadSceneManage.loadingScene("DualTaskScoreDisplay2D");
            }
        }
        else
        {
            loadSceneManage.loadingScene("DualTaskScoreDisplay2D");
            canvas2D.gameObject.SetActive(false);
        }

        loadSceneManage.loadingImage.transform.GetChild(0).GetComponent<Image>().sprite = loadSceneManage.saidaos[0];
    }

    /// <summary>
    /// Runs after success and mirrors LoadEnd. Both branches load the same result scene, which
    /// reads the static score fields.
    /// </summary>
    IEnumerator LoadScore()
    {
        aircraftControl.CloseAllAudio();
        Debug.Log("挑战成功");
        yield return new WaitForSeconds(1f);
        aircraft.GetComponent<Rigidbody>().constraints =
            RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezePositionX |
            RigidbodyConstraints.FreezePositionY;
        yield return new WaitForSeconds(1f);
        if (StaticHolder.IsInSimulation)
        {
            if (UIManage.isVR)
            {
                loadSceneManage.loadingScene("DualTaskScoreDisplay2D");
            }
            else
            {
                canvas2D.gameObject.SetActive(false);
                loadSceneManage.loadingScene("DualTaskScoreDisplay2D");
            }
        }
        else
        {
            canvas2D.gameObject.SetActive(false);
            loadSceneManage.loadingScene("DualTaskScoreDisplay2D");
        }

        loadSceneManage.loadingImage.transform.GetChild(0).GetComponent<Image>().sprite = loadSceneManage.saidaos[0];
    }

    /// <summary>
    /// Wraps text in a Unity rich-text color tag. For example, Color.white gives
    /// "&lt;color=#FFFFFF&gt;text&lt;/color&gt;".
    /// </summary>
    public static string ColoredText(string text, Color color)
    {
        // 将颜色转换为 HTML 格式
        string colorHex = UnityEngine.ColorUtility.ToHtmlStringRGB(color);
        return $"<color=#{colorHex}>{text}</color>";
    }

    /// <summary>
    /// Needs the inspector lists (_circleTrackList, spawns) and the Information indices to be set
    /// first. It must run before StartGame and before any question is asked.
    /// </summary>
    void Init()
    {
        player = ReInput.players.GetPlayer(0);
        mode = Information.mode;

        if (StaticHolder.IsInSimulation)
        {
            // The track and spawn are chosen only when sceneIndex is 7 in simulation or 6
            // otherwise. In any other case, track keeps its inspector value.
            if (Information.sceneIndex == 7)
            {
                track = _circleTrackList[Information.trackIndex];
                aircraft.transform.position = spawns[Information.trackIndex].transform.position;
                aircraft.transform.rotation = spawns[Information.trackIndex].transform.rotation;
                track.gameObject.SetActive(true);
            }
        }
        else
        {
            if (Information.sceneIndex == 6)
            {
                track = _circleTrackList[Information.trackIndex];
                aircraft.transform.position = spawns[Information.trackIndex].transform.position;
                aircraft.transform.rotation = spawns[Information.trackIndex].transform.rotation;
                track.gameObject.SetActive(true);
            }
        }


        trackList.Clear();
        // The order of the track's children sets the order in which the hoops must be flown.
        for (int i = 0; i < track.transform.childCount; i++)
        {
            trackList.Add(track.transform.GetChild(i).gameObject);
        }

        foreach (GameObject go in trackList)
        {
            go.SetActive(false);
        }

        for (int i = 0; i < trackList.Count; i++)
        {
            // Each hoop's second child holds a nested Text, labelled here with the 1-based hoop
            // number. The same child is later added to markList.
            Text text = trackList[i].transform.GetChild(1).GetChild(0).GetChild(0).GetComponent<Text>();
            text.text = (i + 1).ToString();
            // The panel switches repeat for every hoop, but they end in the same state as doing
            // them once.
            switch (mode)
            {
                case 0:
                    Instantiate(circle2Prefab, trackList[i].transform.position, Quaternion.identity, trackList[i].transform)
                        .transform.localEulerAngles = Vector3.zero;
                    circle2Panel.SetActive(true);
                    circle3Panel.SetActive(false);
                    circle4Panel.SetActive(false);
                    break;
                case 1:
                    Instantiate(circle3Prefab, trackList[i].transform.position, Quaternion.identity, trackList[i].transform)
                        .transform.localEulerAngles = Vector3.zero;
                    circle2Panel.SetActive(false);
                    circle3Panel.SetActive(true);
                    circle4Panel.SetActive(false);
                    break;
                case 2:
                    Instantiate(circle4Prefab, trackList[i].transform.position, Quaternion.identity, trackList[i].transform)
                        .transform.localEulerAngles = Vector3.zero;
                    circle2Panel.SetActive(false);
                    circle3Panel.SetActive(false);
                    circle4Panel.SetActive(true);
                    break;
            }
        }

        if (trackList.Count > 0)
        {
            trackList[0].SetActive(true);
        }

        // The question generator is added at runtime rather than assigned in the inspector.
        questionGenerator = gameObject.AddComponent<QuestionGenerator>();

        // Loops to trackCount rather than trackList.Count, so only the first trackCount markers
        // are collected.
        for (int i = 0; i < trackCount; i++)
        {
            if (i == 0)
            {
                trackList[i].gameObject.SetActive(true);
            }
            else
            {
                trackList[i].gameObject.SetActive(false);
            }


            markList.Add(trackList[i].transform.GetChild(1).gameObject);
        }
    }

    /// <summary>
    /// The score fields are static, so they must be reset here or a previous run's totals would
    /// carry over.
    /// </summary>
    public void StartGame()
    {
        FlightTime = 0.0f;
        Point = 0.0f;
        trackIndex = 0;
        isEnd = false;
        isfail = false;
        correctAnswerList.Clear();
        PerPointList.Clear();
        questionAnswered = false;
    }

    /// <summary>
    /// If no hoop is left, ends the game. Otherwise it makes a question for the current mode,
    /// records its correct index and shows it.
    /// </summary>
    private void GenerateNextQuestion()
    {

        if (trackIndex >= trackList.Count)
        {
            EndGame();
            return;
        }

        MathQuestion q = questionGenerator.GenerateQuestion(mode);
        currentQuestion = q;
        correctAnswerList.Add(currentQuestion.correctIndex);

        DisplayQuestionOnPanel(q);

    }
    
    /// <summary>
    /// Looks up the panel's children by name: "que" for the question and "number1", "number2" and
    /// so on for the options. Any child that is missing is skipped.
    /// </summary>
    private void DisplayQuestionOnPanel(MathQuestion q)
    {
        // 根据当前模式，找到对应的Panel
        GameObject currentPanel = null;
        switch (mode)
        {
            case 0: currentPanel = circle2Panel; break;
            case 1: currentPanel = circle3Panel; break;
            case 2: currentPanel = circle4Panel; break;
            default: break;
        }

        if (currentPanel != null)
        {
            
            // 显示问题文本
            Text questionTextUI = currentPanel.transform.Find("que")?.GetComponent<Text>();
            if (questionTextUI != null)
            {
                // For example, trackIndex 0 gives the prefix "1、".
                questionTextUI.text = (trackIndex + 1) + "、" + q.questionText;
            }

            // 显示选项值
            for (int i = 0; i < q.options.Count; i++)
            {
                string optionFieldName = "number" + (i + 1); 
                Text numberText = currentPanel.transform.Find(optionFieldName)?.GetComponent<Text>();
                if (numberText != null)
                {
                    numberText.text = q.options[i].value.ToString();
                }
            }
        }
    }

    /// <summary>
    /// Shows the points for the hoop just passed, and ClearPerScore hides them 3 seconds later.
    /// </summary>
    public void ShowPerScore(string perScore)
    {
        perUI.SetActive(true);
        perScoreText.text = "本圈得分:" + perScore;
        Invoke("ClearPerScore", 3);
    }

    public void ClearPerScore()
    {
        if (perScoreText != null)
        {
            perUI.SetActive(false);
            perScoreText.text = "";
        }
    }

    public void PlayThroughAudio()
    {
        if (throughAudio != null)
        {
            throughAudio.GetComponent<AudioSource>().Play();
            throughAudio.GetComponent<AudioSource>().volume = UIManage.audioEffect;
        }
    }

    /// <summary>
    /// Sets only the flags. On its next step, FixedUpdate sees isEnd with isfail false and starts
    /// LoadScore.
    /// </summary>
    private void EndGame()
    {
        isEnd = true;
        isfail = false;
        Debug.Log($"游戏结束！总得分: {(object)Point} | 总时间: {(object)FlightTime:F2}s");
    }
    /// <summary>
    /// Adds 10 points and moves to the next hoop. For example, with 10 hoops, the tenth pass makes
    /// trackIndex 10, which hides hoop 9 and calls EndGame instead of asking another question.
    /// </summary>
    public void OnCorrectHoopPassed()
    {
        if (questionAnswered)
            return;

        float perPoint = 10f;
        Point += perPoint;
        PerPointList.Add(perPoint);
        trackIndex++;
        PlayThroughAudio();
        
        if (trackIndex < trackList.Count) 
        {
            // Hides the hoop just passed and shows the next one before the new question appears.
            trackList[trackIndex - 1].SetActive(false);
            trackList[trackIndex].SetActive(true);
            GenerateNextQuestion();
            ShowPerScore(perPoint.ToString("0.00"));
        }
        else
        {
            trackList[trackIndex - 1].SetActive(false);
            ShowPerScore(perPoint.ToString("0.00"));
            EndGame();
        }

    }

    /// <summary>
    /// Mirrors OnCorrectHoopPassed but awards 0 points, so a wrong hoop still moves the course on
    /// and counts toward the end.
    /// </summary>
    public void OnWrongHoopPassed()
    {
        if (questionAnswered)
            return;

        float perPoint = 0;
        Point += perPoint;
        PerPointList.Add(perPoint);
        trackIndex++;
        PlayThroughAudio();

        if (trackIndex < trackList.Count)
        {
            trackList[trackIndex - 1].SetActive(false);
            trackList[trackIndex].SetActive(true);
            GenerateNextQuestion();
            ShowPerScore(perPoint.ToString("0.00"));
        }
        else
        {
            trackList[trackIndex - 1].SetActive(false);
            ShowPerScore(perPoint.ToString("0.00"));
            EndGame();
        }
    }
    
    /// <summary>
    /// Used to show the time-limit failure message.
    /// </summary>
    public Text debugText;


}
