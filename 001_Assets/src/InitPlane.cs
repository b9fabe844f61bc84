/*
 * Builds a player-assembled model aircraft from saved part data, flies it automatically through
 * take-off, climb, level flight and landing, and records the angles, distances and times used for
 * scoring. OnEnable starts DelayCoroutine, which loads and rounds the plane description, waits one
 * frame, then has ShowPlanePart activate the chosen prototype parts and CheckAndAujustData place,
 * scale and measure them. Start textures the four prototypes, either by copying pixels from
 * PlaneDataManager or by queuing downloads that checkDownloadquene runs one at a time.
 * CheckAirPlaneState is a state machine over _airPlaneState: it steers airplaneController.pitch
 * from pitchAngle and flightLevel, and it fills the scoring fields at each state change.
 * SavePlaneToHanger and UploadPlaneMessage send the score sheet and the plane data through
 * netManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Best.HTTP.JSON;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Newtonsoft.Json;
using TMPro;
using LitJson;
using static InitPlaneOld;
using UnityEngine.SceneManagement;
using Common;
using UnityEngine.SocialPlatforms.Impl;
using RuntimeHandle;
using BlueNoah.Math.FixedPoint;

public class InitPlane : MonoBehaviour
{
    /// <summary>
    /// Velocity source for GetAcceleration, GetspeedAcc and the speed thresholds in
    /// CheckAirPlaneState.
    /// </summary>
    public Rigidbody rigidbody;
    // 飞行器控制器
    public AircraftPhysics aircraftPhysics;
    /// <summary>
    /// Receives every pitch, thrust, propeller and brake command issued by CheckAirPlaneState and
    /// MissionFailure.
    /// </summary>
    public AirplaneController airplaneController;

    /// <summary>
    /// Root whose transform supplies pitch (euler x), heading (euler y) and roll (euler z), and
    /// whose position is used for the horizontal distance measurements.
    /// </summary>
    public GameObject airCraft;
    /// <summary>
    /// ShowPlanePart replaces this field and the five part fields below it with the active part
    /// from the chosen prototype, so after InitAircraftPhysicsConnects they point into
    /// planeProtoTypes. A part whose module index is negative keeps its Inspector reference.
    /// </summary>
    public GameObject PlaneBody; // 机身
    public GameObject LeftWing;// 左机翼
    public GameObject RightWing;   // 右机翼
    public GameObject Tail_H_L; //左尾翼 
    public GameObject Tail_H_R; // 右尾翼
    public GameObject Tail_V;   // 垂直尾翼

    public GameObject TotalTime;
    public GameObject countDownPanel;
    public GameObject completePanel;
    public GameObject failurePanel;

    public RawImage rp;

    public GameObject confirmExitPanel;
    public Button CloseButton;
    public Button StartButton;

    public GameObject FXCamera;
    public GameObject boom;

    //飞机原型
    public List<PlaneProtoType> planeProtoTypes;
    /// <summary>
    /// Overwritten in DelayCoroutine, either from PlaneDataManager or by deserializing
    /// planeDataJson.
    /// </summary>
    public PlaneData _PlaneData;
    /// <summary>
    /// Fallback JSON that is deserialized only when no PlaneDataManager instance exists.
    /// </summary>
    public string planeDataJson;
    /// <summary>
    /// Start writes slots 0–3 directly, so the list must already hold four entries. Those entries
    /// are replaced rather than appended to.
    /// </summary>
    public List<Texture2D> TexturesList;  // 4个飞机图片



    //飞行参数
    public float flyHighmins = 200f;   // 线高度
    private float airCraftStandHighPoint; // 机头
    private float airCraftStartLine;  // 机后沿

    /// <summary>
    /// Accumulates Time.deltaTime while culaClimb is set. It is copied into ClimbingTime when the
    /// climb ends at flightLevel 200.
    /// </summary>
    private float climbTime;  // 爬升时间
    private float climbSpeed;  //爬升速度
    public float flyTotalTime = 600f;  //总飞行时间
    /// <summary>
    /// Set at lift-off and cleared when level flight begins. While it is false, a slow aircraft
    /// gets a small fixed nose-up command during take-off.
    /// </summary>
    private bool culaClimb;



    private float flyDistance;        // 起飞距离
    private string enginePower;          // 发动机功率


    private bool getflyDistanceOnce;

    private bool startCTime;
    private float totalTime;
    private float countDownTime;
    private bool upplaneOnce;

    /// <summary>
    /// Drives CheckAirPlaneState. The flow runs taking_off → level_flight → landing →
    /// end_of_flight, and each of these transitions is made inside CheckAirPlaneState. While the
    /// value is initialization, only pitchAngle and the timers update.
    /// </summary>
    private AirPlaneState _airPlaneState;
    private float flightLevel;

    /// <summary>
    /// Ground-plane origin for runningDistance. Its y component is ignored when measuring.
    /// </summary>
    private Vector3 planestartpoint;
    /// <summary>
    /// Captured when level flight begins. Descent starts once the aircraft is 1000 units from here
    /// horizontally.
    /// </summary>
    private Vector3 planestartuppoint;

    /// <summary>
    /// Guards the Invoke of PauseGame so it is scheduled only once per flight.
    /// </summary>
    private bool runPauseOnce;

    /// <summary>
    /// Accumulates while culaLanding is set. It is the divisor in the landingGvalue formula.
    /// </summary>
    private float landingTime;
    private float landingSpeed;
    private bool culaLanding;
    private bool culaLandingImpactOnce;
    /// <summary>
    /// Makes the lift-off measurement happen once, on the first call where flightLevel exceeds 0.2.
    /// </summary>
    private bool getRunDistanceOnce;
    /// <summary>
    /// Reference heading. Every deviation angle below is the current euler y minus this value.
    /// </summary>
    private float orignalAngle;




    //飞行评分参数
    public FixedPoint64 runningDistance;         //滑跑距离
    /// <summary>
    /// Deviation angles are folded so that results of 180 or more become negative. For example, a
    /// heading of 350 against an original of 0 gives 350, which becomes -10.
    /// </summary>
    public FixedPoint64 runningAngle;            //滑跑偏离角度
    public FixedPoint64 ClimbingTime;           //爬升时间
    public FixedPoint64 climbingAngle;         //爬升偏离角度
    public bool isSafeLanding;              // 安全着陆
    public bool isSafeEnding;               // 安全结束
    public FixedPoint64 pitchAngle;             // 飞行状态角度
    public FixedPoint64 dirctionAngle;          // 航迹偏离角度
    public FixedPoint64 flyingRoll;             // 飞行姿态滚转角度
    public FixedPoint64 flyingRoll01;
    public FixedPoint64 flyingTime;             // 飞行时间
    public FixedPoint64 planeAngle;             // 飞机状态角度
    public FixedPoint64 landingAngle;          // 降落航迹偏离角度
    /// <summary>
    /// Set at touchdown to the speed magnitude multiplied by 0.3048.
    /// </summary>
    public FixedPoint64 landingImpact;         // 飞机接地率
    public FixedPoint64 landingGvalue;         // 飞机过载值
    public FixedPoint64 landingdistance;            //降落距离
    public FixedPoint64 LandingS1Time;                //1段机翼静止时间
    public FixedPoint64 endLandingAngle;              //终止位置偏离角度


    //地面站
    public Text SpeedText;
    public Text distanceText;
    public Text HeightText;
    public Text climbText;
    public Text rollText;
    public Text angleText;
    public Text directText;
    public Text forceText;

    public NetworkManager netManager;

    public Transform UIRoot;


    public string chartletName;
    public List<GameObject> _Effects;
    public AudioSource _Audio;
    public List<AudioClip> AudioClips;

    public int selectSlotIndex;



    #region 跑道机制
    private bool PauseGameRunOnce;  // 避免多次调用

    private bool dontCheckRunboom;
    private bool isTimeOut;

    public GameObject CheckFloor;  

    #endregion


    #region 飞机受力分析

    /// <summary>
    /// SavePlaneToHanger reads scoreDatas indices 0 through 16, so the list needs at least 17
    /// entries.
    /// </summary>
    public UpdateScore _updateScore;  //分数更新


    /// <summary>
    /// Previous-call state for GetAcceleration. currentVelocity holds the latest vertical velocity.
    /// </summary>
    float currentVelocity;
    float lastFrameVelocity;


    /// <summary>
    /// Speed magnitude from the previous GetspeedAcc call.
    /// </summary>
    private float speedlast;
    private float currentSpeed;



    #endregion


    /// <summary>
    /// Optional target. When it is set, CheckAndAujustData copies each placed part's transform onto
    /// a matching child of printObj.
    /// </summary>
    public GameObject printObj; // 外部直接赋值

    /// <summary>
    /// Unity runs OnEnable before Start, and DelayCoroutine assigns _PlaneData before its first
    /// yield. The else branch therefore sees the loaded plane data, not just an Inspector value.
    /// </summary>
    void Start()
    {
        TexturesList[0] = new Texture2D(2048, 2048, TextureFormat.ARGB32, false);
        TexturesList[1] = new Texture2D(2048, 2048, TextureFormat.ARGB32, false);
        TexturesList[2] = new Texture2D(2048, 2048, TextureFormat.ARGB32, false);
        TexturesList[3] = new Texture2D(2048, 2048, TextureFormat.ARGB32, false);

        if (PlaneDataManager.Instance != null)
        {

            print("PlaneDataManager.Instance != null");

            // The whole pixel array of each source texture is written into a 2048×2048 target, so
            // the sources are expected to have that same size. Apply uploads the pixels to the GPU
            // before the texture is bound to materials.
            TexturesList[0].SetPixels(PlaneDataManager.Instance.planeTexture01.GetPixels());
            TexturesList[0].Apply();
            TexturesList[1].SetPixels(PlaneDataManager.Instance.planeTexture02.GetPixels());
            TexturesList[1].Apply();
            TexturesList[2].SetPixels(PlaneDataManager.Instance.planeTexture03.GetPixels());
            TexturesList[2].Apply();
            TexturesList[3].SetPixels(PlaneDataManager.Instance.planeTexture04.GetPixels());
            TexturesList[3].Apply();

            SetMeshTexture(planeProtoTypes[0], TexturesList[0]);
            SetMeshTexture(planeProtoTypes[1], TexturesList[1]);
            SetMeshTexture(planeProtoTypes[2], TexturesList[2]);
            SetMeshTexture(planeProtoTypes[3], TexturesList[3]);
        }
        else
        {
            if (_PlaneData != null)
            {
                string serverpath = netManager.serverpath;
                print("serverpath:" + serverpath);

                // LoadTexture only queues each request. Nothing downloads until checkDownloadquene
                // takes the head of the queue. Each path is the server base path concatenated with
                // the stored texture path.
                LoadTexture(serverpath + _PlaneData.planeTexture01, 0);
                LoadTexture(serverpath + _PlaneData.planeTexture02, 1);
                LoadTexture(serverpath + _PlaneData.planeTexture03, 2);
                LoadTexture(serverpath + _PlaneData.planeTexture04, 3);
            }
        }
    }

    void ClearTempData()
    {
        // WriteAllText creates tempdata.txt if it is absent, or truncates it to empty. Each of the
        // four tempcolor files is deleted only if it exists, so a missing file is not an error.
        string path01 = Application.streamingAssetsPath + "/tempdata.txt";
        File.WriteAllText(path01, "");

        string path02 = Application.streamingAssetsPath + "/tempcolor01";

        if (File.Exists(path02))
        {
            File.Delete(path02);
        }

        string path03 = Application.streamingAssetsPath + "/tempcolor02";
        if (File.Exists(path03))
        {
            File.Delete(path03);
        }


        string path04 = Application.streamingAssetsPath + "/tempcolor03";
        if (File.Exists(path04))
        {
            File.Delete(path04);
        }

        string path05 = Application.streamingAssetsPath + "/tempcolor04";
        if (File.Exists(path05))
        {
            File.Delete(path05);
        }
    }

    void ClearSelectSlotBtnColor()
    {
        // Resets the five slot buttons Btn01–Btn05 to white. Each is found by name under UIRoot,
        // so renaming the hierarchy breaks these lookups.
        UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn01").GetComponent<Image>().color = Color.white;
        UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn02").GetComponent<Image>().color = Color.white;
        UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn03").GetComponent<Image>().color = Color.white;
        UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn04").GetComponent<Image>().color = Color.white;
        UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn05").GetComponent<Image>().color = Color.white;
    }

    void InitThumbnailItem()
    {
        // Thumbnails use this fixed base path, not netManager.serverpath as Start does.
        string serverpath = "https://plane-api.example/dev-api";
        print("serverpath:" + serverpath);
        for (int i = 0; i < PlaneDataManager.Instance.HangerDatas.Count; i++)
        {
            // With the "0" format, entry i maps to button Btn01, Btn02 and so on. HangerDatas must
            // not have more entries than there are Btn0N buttons, because GameObject.Find only
            // sees active objects and a missing button would be null here.
            GameObject bg = GameObject.Find("SelectSlotPanelbg").transform.Find("SelectSlotPanel").transform.Find("Btn0" + (i + 1).ToString("0")).gameObject;

            Debug.Log(bg.name);

            // An empty thumbnailPath skips both the download and the name label. A path starting
            // with "0" skips only the download and still sets the name.
            if (!PlaneDataManager.Instance.HangerDatas[i].thumbnailPath.Equals(""))
            {
                if (!PlaneDataManager.Instance.HangerDatas[i].thumbnailPath.StartsWith("0"))
                {
                    Debug.Log("开始下载缩略图" + PlaneDataManager.Instance.HangerDatas[i].thumbnailPath);
                    // bg is declared inside the loop, so each callback keeps its own button. The
                    // texture is assigned whenever that download finishes, in any order.
                    StartCoroutine(netManager.StartLoadTexture(serverpath + PlaneDataManager.Instance.HangerDatas[i].thumbnailPath, (t) =>
                     {
                         bg.GetComponentInChildren<RawImage>().texture = t;
                     }));
                }
                // planeNames is indexed in step with HangerDatas, so it needs at least as many
                // entries.
                bg.GetComponentInChildren<Text>().text = PlaneDataManager.Instance.planeNames[i];
            }
        }
    }

    /// <summary>
    /// Reads Transform's non-public rotationOrder property and GetLocalEulerAngles method by
    /// reflection to get the Euler angles the Inspector shows. It then parses the Vector3's "(x, y,
    /// z)" text: it strips the first and last characters and splits on commas. Both the formatting
    /// and float.Parse use the current culture, so this works where '.' is the decimal separator.
    /// The result carries only the digits ToString printed.
    /// </summary>
    public UnityEngine.Vector3 GetInspectorRotationValueMethod(Transform transform)
    {
        Type type = transform.GetType();
        object euler = type.GetProperty("rotationOrder", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(transform, null);
        string vec3Str = type.GetMethod("GetLocalEulerAngles", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(transform, new object[] { euler }).ToString().Remove(0, 1);
        //移除开头第一个和结尾处最后一个字符
        vec3Str = vec3Str.Remove(vec3Str.Length - 1, 1);


        string[] vec3s = vec3Str.Split(',');
        return new UnityEngine.Vector3(float.Parse(vec3s[0]), float.Parse(vec3s[1]), float.Parse(vec3s[2]));
    }

    //飞机加速度计算
    public float GetAcceleration()
    {
        // Returns the vertical load in g as 1 + Δvy / (Δt·g). For example, vy rising from 0 to
        // 0.981 over 0.1 s with g = 9.81 gives 1 + 0.981/0.981 = 2. The first call compares
        // against 0. A second call in the same frame sees a Δvy of 0.
        currentVelocity = rigidbody.velocity.y; // 面法线朝上为正
        float a = 1 + (currentVelocity - lastFrameVelocity) / (Time.deltaTime * Physics.gravity.magnitude);
        lastFrameVelocity = currentVelocity;
        return a;

    }

    private float GetspeedAcc()
    {
        // Returns the change in speed magnitude since the previous call, not divided by time. For
        // example, going from 20 to 20.5 returns 0.5. The result is also stored in currentSpeed.
        currentSpeed = rigidbody.velocity.magnitude - speedlast;
        speedlast = rigidbody.velocity.magnitude;
        return currentSpeed;
    }
    void InitAircraftPhysicsConnects()
    {
        // ShowPlanePart must rebind the part fields before CheckAndAujustData positions them and
        // measures their sizes. Swapping the order would place and measure the Inspector parts
        // instead.
        ShowPlanePart(_PlaneData.moduleIndex.BodyIndex, PlaneUnitType.Body);
        ShowPlanePart(_PlaneData.moduleIndex.LeftWingIndex, PlaneUnitType.LeftWing);
        ShowPlanePart(_PlaneData.moduleIndex.RightWingIndex, PlaneUnitType.RightWing);
        ShowPlanePart(_PlaneData.moduleIndex.TailHLIndex, PlaneUnitType.LeftTail);
        ShowPlanePart(_PlaneData.moduleIndex.TailHRIndex, PlaneUnitType.RightTail);
        ShowPlanePart(_PlaneData.moduleIndex.TailVIndex, PlaneUnitType.VerticalTail);

        CheckAndAujustData();
    }

    private void CheckAirPlaneState()
    {
        // Unity's euler x is positive when the nose is down, so this flips it to make nose-up
        // positive, then folds it to (-180, 180]. Euler 10 gives 350, which folds to -10. Euler
        // 350 gives 10. Euler 0 gives 360, which folds to 0.
        pitchAngle = 360f - airCraft.transform.eulerAngles.x % 360f;
        if (pitchAngle > 180)
        {
            pitchAngle -= 360;
        }



        // Each call adds one frame's Time.deltaTime to the active timers, so the recorded times
        // are correct only when this runs once per frame.
        if (culaClimb)
        {
            climbTime += Time.deltaTime;
        }

        if (culaLanding)
        {
            landingTime += Time.deltaTime;
        }
        var currentFlyMagnitude = rigidbody.velocity.magnitude;

        if (_airPlaneState != AirPlaneState.initialization)
        {
            // Take-off phase. Below speed 45 and before lift-off, pitch is held at a fixed -0.05
            // so the aircraft starts to rotate during the ground run.
            if (_airPlaneState == AirPlaneState.taking_off)
            {
                //计算滑跑距离

                if (currentFlyMagnitude <= 45 && (!culaClimb))
                {
                    // 爬升速度未达到指定速度
                    airplaneController.pitch = -0.05f;
                }

                // Lift-off happens on the first call with flightLevel above 0.2. It records the
                // ground-plane distance from planestartpoint and the heading deviation, disables
                // the three wheel colliders, and starts the climb timer. For example, a start of
                // (0,0,0) and a position of (120,0.3,5) give √(14400+25) ≈ 120.10.
                if (flightLevel > 0.2f&&!getRunDistanceOnce)
                {

                    getRunDistanceOnce = true;
                    var runDistance = Vector3.Distance(new Vector3(planestartpoint.x, 0, planestartpoint.z), new Vector3(airCraft.transform.position.x, 0, airCraft.transform.position.z));
                    runningDistance =  runDistance ;
                    runningAngle = (airCraft.transform.eulerAngles.y - orignalAngle);

                    if (runningAngle >= 180)
                    {
                        runningAngle -= 360;
                    }

                    LeftWing.transform.Find("CubeJ").GetComponent<CheckTouchDistance>().wheel.GetComponent<SphereCollider>().enabled = false;
                    RightWing.transform.Find("CubeJ").GetComponent<CheckTouchDistance>().wheel.GetComponent<SphereCollider>().enabled = false;
                    PlaneBody.transform.Find("CubeJ").GetComponent<CheckTouchDistance>().wheel.GetComponent<SphereCollider>().enabled = false;
                    Debug.LogFormat("滑跑距离为{0},滑跑偏离角度为{1}",runningDistance, runningAngle);

                    culaClimb = true;
                }

                // Climb control above speed 45. Below height 100 the target band is 30–45°; from
                // 100 to 200 it is 10–25°. p is negated and scaled by pitchControlSensitivity, so
                // a nose that is too low (p 0.6) gives a controller pitch of -0.6×sensitivity. A
                // pitch exactly on a band edge matches no branch and leaves p at 0.
                if (currentFlyMagnitude > 45)
                {
                    if (flightLevel < 100)
                    {
                        var climb01 = 45;
                        var climb02 = 30;
                        var p = 0.0f;

                        if (pitchAngle > climb01)
                        {
                            p = -0.1f;
                        }
                        else if (pitchAngle < climb01 && pitchAngle > climb02)
                        {
                            p = 0.5f;
                        }
                        else if (pitchAngle < climb02)
                        {
                            p = 0.6f;
                        }
                        airplaneController.pitch = airplaneController.pitchControlSensitivity * (-1.0f * p);
                        return;
                    }
                    else if (flightLevel >= 100 && flightLevel < 200)
                    {
                        var climb01 = 25;
                        var climb02 = 10;
                        var p = 0.0f;

                        if (pitchAngle > climb01)
                        {
                            p = -0.1f;
                        }
                        else if (pitchAngle < climb01 && pitchAngle > climb02)
                        {
                            p = 0.5f;
                        }
                        else if (pitchAngle < climb02)
                        {
                            p = 0.6f;
                        }
                        airplaneController.pitch = airplaneController.pitchControlSensitivity * (-1.0f * p);
                        return;
                    }
                    else if (flightLevel >= 200)
                    {

                        // The climb ends at height 200. It records the level-flight start point,
                        // ClimbingTime and the folded heading deviation. This branch is reachable
                        // only while speed is above 45.
                        _airPlaneState = AirPlaneState.level_flight;
                        planestartuppoint = airCraft.transform.position;
                        culaClimb = false;

                        ClimbingTime = (climbTime);

                        climbingAngle = (airCraft.transform.eulerAngles.y - orignalAngle);


                        if (climbingAngle >= 180)
                        {
                            climbingAngle -= 360;
                        }

                        Debug.LogFormat("爬升时间为{0}, 爬升偏离角度为{1}", ClimbingTime, climbingAngle);
                        return;

                    }

                }
            }
            else if (_airPlaneState == AirPlaneState.level_flight)
            {
                // Level flight. Above 210 the nose is pushed down toward -5 to -15° to lose
                // height. Otherwise pitch is held between 0 and -5°. For example, at height 205
                // with pitch 3 the code sets p to -0.1, giving a controller pitch of
                // +0.1×sensitivity.
                if (flightLevel > 210)
                {
                    var flight01 = -5f;
                    var flight02 = -15;
                    var p = 0.0f;

                    if (pitchAngle > flight01)
                    {
                        p = -0.3f;
                    }
                    else if (pitchAngle < flight01 && pitchAngle > flight02)
                    {
                        p = -0.2f;
                    }
                    else if (pitchAngle < flight02)
                    {
                        p = 0.0f;
                    }

                    airplaneController.pitch = airplaneController.pitchControlSensitivity * (-1.0f * p);

                }
                else
                {
                    var flight01 = 0f;
                    var flight02 = -5f;
                    var p = 0.0f;

                    if (pitchAngle > flight01)
                    {
                        p = -0.1f;
                    }
                    else if (pitchAngle < flight01 && pitchAngle > flight02)
                    {
                        p = 0.0f;
                    }
                    else if (pitchAngle < flight02)
                    {
                        p = 0.1f;
                    }

                    airplaneController.pitch = airplaneController.pitchControlSensitivity * (-1.0f * p);
                }

                //开始下降距离
                var descentDis = 1000f;
                // After 1000 horizontal units from planestartuppoint the state switches to
                // landing. It records the roll (euler z, folded) and the heading deviation.
                if (Vector3.Distance(new Vector3(planestartuppoint.x, 0, planestartuppoint.z), new Vector3(airCraft.transform.position.x, 0, airCraft.transform.position.z)) >= descentDis)
                {
                    _airPlaneState = AirPlaneState.landing;


                    flyingRoll = airCraft.transform.eulerAngles.z;
                    if (flyingRoll >= 180)
                    {
                        flyingRoll -= 360;
                    }

                    dirctionAngle = (airCraft.transform.eulerAngles.y - orignalAngle);

                    if (dirctionAngle >= 180)
                    {
                        dirctionAngle -= 360;
                    }

                    Debug.LogFormat("航迹偏离角度为{0},飞行姿态滚转角度为{1}", dirctionAngle, flyingRoll);
                    return;
                }
            }
            else if (_airPlaneState == AirPlaneState.landing)
            {
                // Every landing call first zeroes pitch, sets propeller speed to 1 and
                // thrustPercent to -0.65. The height band below then overwrites pitch.
                airplaneController.pitch = 0;
                airplaneController.propeller.speed = 1;
                airplaneController.thrustPercent = -0.65f;

                // Above 150 the nose is driven down until it is more than 25° below level.
                if (flightLevel > 150)
                {
                    var land01 = 0f;
                    var land02 = -25f;
                    var p = 0.0f;

                    if (pitchAngle > land01)
                    {
                        p = -1f;
                    }
                    else if (pitchAngle < land01 && pitchAngle > land02)
                    {
                        p = -0.5f;
                    }
                    else if (pitchAngle < land02)
                    {
                        p = 0.0f;
                    }

                    airplaneController.pitch = airplaneController.pitchControlSensitivity * (-1.0f * p);

                }
                else if (flightLevel <= 150 && flightLevel > 50)
                {
                    // Between 50 and 150 the code aims for a shallow nose-down attitude of roughly
                    // -0.1° to -5.5°.
                    var land01 = -0.1f;
                    var land02 = -5.5f;
                    var p = 0.0f;

                    if (pitchAngle > land01)
                    {
                        p = -0.5f;
                    }
                    else if (pitchAngle < land01 && pitchAngle > land02)
                    {
                        p = -0.2f;
                    }
                    else if (pitchAngle < land02)
                    {
                        p = -0.05f;
                    }

                    airplaneController.pitch = airplaneController.pitchControlSensitivity * (-1.0f * p);

                }
                else if (flightLevel <= 50 && flightLevel > 10)
                {
                    // Between 10 and 50 the landing timer starts; it counts from the next call,
                    // because time is added at the top of the method. The target here is a 0–2°
                    // nose-up attitude.
                    culaLanding = true;
                    var land01 = 2f;
                    var land02 = 0f;

                    var p = 0.0f;

                    if (pitchAngle > land01)
                    {
                        p = -0.35f;
                    }
                    else if (pitchAngle < land01 && pitchAngle > land02)
                    {
                        p = 0f;
                    }
                    else if (pitchAngle < land02)
                    {
                        p = 0.12f;
                    }

                    airplaneController.pitch = airplaneController.pitchControlSensitivity * (-1.0f * p);

                }
                else if (flightLevel <= 10 && flightLevel > 5)
                {
                    // Between 5 and 10, p starts at -0.1, but every branch except an exact band
                    // edge replaces it. The target is 0–3.5° nose-up.
                    var land01 = 3.5f;
                    var land02 = 0f;

                    var p = -0.1f;

                    if (pitchAngle > land01)
                    {
                        p = -1f;
                    }
                    else if (pitchAngle < land01 && pitchAngle > land02)
                    {
                        p = 0;
                    }
                    else if (pitchAngle < land02)
                    {
                        p = 0.5f;
                    }



                    airplaneController.pitch = airplaneController.pitchControlSensitivity * (-1.0f * p);

                }
                else if (flightLevel < 5)
                {

                    // Below 5 the wheel colliders are re-enabled for touchdown and the target is
                    // 0–0.5°. A flightLevel of exactly 5 matches none of these height bands.
                    LeftWing.transform.Find("CubeJ").GetComponent<CheckTouchDistance>().wheel.GetComponent<SphereCollider>().enabled = true;
                    RightWing.transform.Find("CubeJ").GetComponent<CheckTouchDistance>().wheel.GetComponent<SphereCollider>().enabled = true;
                    PlaneBody.transform.Find("CubeJ").GetComponent<CheckTouchDistance>().wheel.GetComponent<SphereCollider>().enabled = true;
                    var land01 = 0.5f;
                    var land02 = 0;
                    var p = 0.0f;

                    if (pitchAngle > land01)
                    {
                        p = -1;
                    }
                    else if (pitchAngle < land01 && pitchAngle > land02)
                    {
                        p = 0;
                    }
                    else if (pitchAngle < land02)
                    {
                        p = 1f;
                    }

                    airplaneController.pitch = airplaneController.pitchControlSensitivity * (-1.0f * p);

                }


                // Below 3 the flight ends. landingImpact is the speed times 0.3048. landingGvalue
                // is 47.5 / landingTime / 9.8, so a landingTime of 5 gives about 0.969. If
                // landingTime is still 0, the float division produces infinity before the
                // conversion.
                if (flightLevel < 3f)
                {
                    culaLanding = false;
                    _airPlaneState = AirPlaneState.end_of_flight;
                    landingAngle = airCraft.transform.eulerAngles.y - orignalAngle;

                    if (landingAngle >= 180)
                    {
                        landingAngle -= 360;
                    }

                    landingImpact = (FixedPoint64)(currentFlyMagnitude * 0.3048f);
                    landingGvalue = (FixedPoint64)((54 - 6.5f) / landingTime / 9.8f);
                    Debug.LogFormat("降落航迹偏离角度为{0},飞机接地率为{1},飞机过载值为{2}\"", landingAngle, landingImpact, landingGvalue);

                    return;
                }
            }
            else if (_airPlaneState == AirPlaneState.end_of_flight)
            {
                // After landing, pitch is zeroed on every call. PauseGame is invoked by name three
                // seconds later, once, so a method with exactly that name must exist on this
                // component.
                airplaneController.pitch = 0;

                if (!runPauseOnce)
                {
                    runPauseOnce = true;
                    Invoke("PauseGame", 3);
                }
            }
        }



    }
    private float RoundFloat(float number)
    {
        // Truncates toward zero to two decimals by way of an int cast and a string round-trip.
        // 1.239 becomes 123.9, then 123, then 1.23; -1.239 becomes -1.23. The value times 100 must
        // fit in an int, and float.Parse follows the current culture.
        number *= 100;
        return float.Parse((((int)number) * 0.01f).ToString("0.00"));
    }
    private Vector3 AlignV3Float(Vector3 v)
    {
        // Applies the same two-decimal truncation to each component independently.
        float x = RoundFloat(v.x);
        float y = RoundFloat(v.y);
        float z = RoundFloat(v.z);
        return new Vector3(x, y, z);
    }
    void MissionFailure()
    {
        // Cuts thrust and engages the brake. It does not change _airPlaneState.
        airplaneController.SetThrust(0.0f);
        airplaneController.brake = true;
    }

    void ReturnPlayAgain()
    {
        // Loads the scene at build index 0.
        SceneManager.LoadScene(0);
    }

    void showButtonEditor()
    {
        // showButtonEditor and hideButtonEditor switch between two button pairs on the complete
        // panel. Exit stays hidden in both.
        completePanel.transform.Find("SaveToHanger").gameObject.SetActive(true);
        completePanel.transform.Find("BackToEditor").gameObject.SetActive(true);
        completePanel.transform.Find("BackToEditor_1").gameObject.SetActive(false);
        completePanel.transform.Find("BackToHanger_1").gameObject.SetActive(false);
        completePanel.transform.Find("Exit").gameObject.SetActive(false);
    }

    void hideButtonEditor()
    {
        completePanel.transform.Find("SaveToHanger").gameObject.SetActive(false);
        completePanel.transform.Find("BackToEditor").gameObject.SetActive(false);
        completePanel.transform.Find("BackToEditor_1").gameObject.SetActive(true);
        completePanel.transform.Find("BackToHanger_1").gameObject.SetActive(true);
        completePanel.transform.Find("Exit").gameObject.SetActive(false);
    }

    /// <summary>
    /// 保存当前飞机到机库
    /// </summary>
    void SavePlaneToHanger()
    {
        // Hides the first six effects, so _Effects needs at least six entries. The plane name is
        // read before the slot panel opens.
        _Effects[0].SetActive(false);
        _Effects[1].SetActive(false);
        _Effects[2].SetActive(false);
        _Effects[3].SetActive(false);
        _Effects[4].SetActive(false);
        _Effects[5].SetActive(false);

        // The typed name is kept in chartletName for the score upload below and for later use.
        chartletName = UIRoot.Find("PlaneNamePanelbg").Find("PlaneNamePanel").transform.Find("InputField").GetComponent<InputField>().text;

        showHanegerPlanes();

        UploadScore score = new UploadScore();
        score.account = netManager.userAccount;
        score.name = chartletName;
        // Entries 0–12 of scoreDatas map to grading_item1–13. Entry 13 is the score, 14 the trial
        // time, 15 the time penalty and 16 the total time.
        score.grading_item1 = _updateScore.scoreDatas[0].value;
        score.grading_item2 = _updateScore.scoreDatas[1].value;
        score.grading_item3 = _updateScore.scoreDatas[2].value;
        score.grading_item4 = _updateScore.scoreDatas[3].value;
        score.grading_item5 = _updateScore.scoreDatas[4].value;
        score.grading_item6 = _updateScore.scoreDatas[5].value;
        score.grading_item7 = _updateScore.scoreDatas[6].value;
        score.grading_item8 = _updateScore.scoreDatas[7].value;
        score.grading_item9 = _updateScore.scoreDatas[8].value;
        score.grading_item10 = _updateScore.scoreDatas[9].value;
        score.grading_item11 = _updateScore.scoreDatas[10].value;
        score.grading_item12 = _updateScore.scoreDatas[11].value;
        score.grading_item13 = _updateScore.scoreDatas[12].value;
        score.score = _updateScore.scoreDatas[13].value;
        score.trial_time = _updateScore.scoreDatas[14].value;
        score.time_penalty = _updateScore.scoreDatas[15].value;
        score.total_time = _updateScore.scoreDatas[16].value;

        // The score JSON goes out as a coroutine with no completion handling here, so the method
        // returns before the request finishes.
        StartCoroutine(netManager.Get(Adress.upLoadScore, JsonUtility.ToJson(score)));
    }

    /// <summary>
    /// Shows the slot-selection panel first, so that InitThumbnailItem's GameObject.Find calls can
    /// see its buttons.
    /// </summary>
    void showHanegerPlanes()
    {
        UIRoot.Find("SelectSlotPanelbg").gameObject.SetActive(true);
        //展示个人飞机
        InitThumbnailItem();


    }
    /// <summary>
    /// 上传当前机库信息
    /// </summary>
    void UploadPlaneMessage(string _chartletName,int _slot)
    {
        // The plane data is serialized with Newtonsoft and a UnityTypeConverter into a string,
        // which becomes one field of PlaneInfoData. That object is then serialized with
        // JsonUtility, so planeInfo travels as a JSON string inside JSON.
        // PlaneDataManager.Instance must not be null.
        var serverData = JsonConvert.SerializeObject(PlaneDataManager.Instance._PlaneData, new UnityTypeConverter());
        Debug.Log(serverData);

        PlaneInfoData infoData = new PlaneInfoData();
        infoData.uuid = netManager.UUID;
        infoData.chartlet = PlaneDataManager.Instance.thumbnailPath;
        infoData.chartletName = _chartletName;
        infoData.planeInfo = serverData;
        infoData.slot = _slot;

        Debug.Log(JsonUtility.ToJson(infoData));

        // A netManager.version of 0 selects the professional endpoint; any other value selects the
        // personal one. Both reload the editor scene only in the completion callback.
        if (netManager.version == 0)
        {
            StartCoroutine(netManager.PostPlaneData(Adress.EEditorProfessional_upload_planeInfo, JsonUtility.ToJson(infoData), 0, () =>
            {
                SceneManager.LoadScene((int)Common.SceneIndex.Scene01_Editor);
            }));
        }
        else
        {
            StartCoroutine(netManager.PostPlaneData(Adress.EditorPersonal_upload_planeInfo, JsonUtility.ToJson(infoData), 0, () =>
            {
                Debug.Log("EditorPersonal_upload_planeInfo");
                SceneManager.LoadScene((int)Common.SceneIndex.Scene01_Editor);
            }));
        }
    }

    /// <summary>
    /// JsonUtility serializes only [Serializable] types and their public fields. Each field name
    /// becomes a JSON key, so renaming a field changes the uploaded payload.
    /// </summary>
    [Serializable]
    public class UploadScore
    {
        public string account;
        public string name;
        public string score;
        public string trial_time;
        public string time_penalty;
        public string total_time;

        public string grading_item1;
        public string grading_item2;
        public string grading_item3;
        public string grading_item4;
        public string grading_item5;
        public string grading_item6;
        public string grading_item7;
        public string grading_item8;
        public string grading_item9;
        public string grading_item10;
        public string grading_item11;
        public string grading_item12;
        public string grading_item13;
    }

    /// <summary>
    /// Shows the result panel with distance to three decimals and speed to two. For example, a
    /// distance of 12.3456 is shown as "12.346".
    /// </summary>
    void ShowMissionComplete(float distan, string ep, float speed, int powerscore, int flyscore, int totalscore)
    {

        completePanel.SetActive(true);
        completePanel.transform.Find("Score").GetComponent<Text>().text = string.Format("起飞距离：{0}\n发动机功率：{1}\n爬升速度：{2}米/秒\n功率得分：{3}\n起飞得分：{4}\n总分：{5}"
                , distan.ToString("0.000"),ep, speed.ToString("0.00"), powerscore,flyscore,totalscore);


    }

    private void OnEnable()
    {
        // A new coroutine starts on every enable, so re-enabling the component reloads, re-rounds
        // and re-applies the plane data.
        StartCoroutine(DelayCoroutine());
    }

    IEnumerator DelayCoroutine()
    {
        // RoundPlaneData is applied on both paths, so the placement code always works from rounded
        // values.
        if (PlaneDataManager.Instance != null)
        {
            _PlaneData = PlaneDataManager.Instance._PlaneData;
            PlaneDataManager.RoundPlaneData(_PlaneData);
        }
        else
        {
            _PlaneData = JsonConvert.DeserializeObject<PlaneData>(planeDataJson);
            PlaneDataManager.RoundPlaneData(_PlaneData);
        }

        // Activating and placing the parts waits until the end of the current frame.
        yield return new WaitForEndOfFrame();


        if (_PlaneData != null)
        {
            InitAircraftPhysicsConnects();

        }
    }



    private void CountDown()
    {

        // The "0" format rounds to whole seconds, so 2.6 shows as "3". The panel hides once the
        // time drops below 1, but countDownTime keeps decreasing on each call.
        countDownTime -= Time.deltaTime;
        countDownPanel.GetComponent<Text>().text = countDownTime.ToString("0");

        if (countDownTime < 1)
        {
            countDownPanel.SetActive(false);
        }

    }

    private void StartFly()
    {

    }

    private void CheckAndAujustData()
    {

        // The body's saved x and z are negated and added to every part's x and z. This puts the
        // body at local x = 0 and z = 0 while the other parts keep their offsets relative to it.
        // For example, a body x of 1.2 and a wing x of 3.5 give a wing x of 2.3. y is left
        // unshifted.
        var bodyDefault = -_PlaneData.PlaneBody.localPosition.x;
        var planeBodyDefaultY = -_PlaneData.PlaneBody.localPosition.z;




        // A module index of -1 leaves that part's transform as it was. Positions round to two
        // decimals and scales to four; rotations are copied unrounded.
        if (_PlaneData.moduleIndex.BodyIndex > -1)
        {
            PlaneBody.transform.localPosition = new Vector3((float)Math.Round(_PlaneData.PlaneBody.localPosition.x + bodyDefault, 2), (float)Math.Round(_PlaneData.PlaneBody.localPosition.y, 2), (float)Math.Round(_PlaneData.PlaneBody.localPosition.z + planeBodyDefaultY, 2));
            PlaneBody.transform.localRotation = _PlaneData.PlaneBody.localRotation;
            PlaneBody.transform.localScale = new Vector3((float)Math.Round(_PlaneData.PlaneBody.localScale.x, 4), (float)Math.Round(_PlaneData.PlaneBody.localScale.y, 4), (float)Math.Round(_PlaneData.PlaneBody.localScale.z, 4));

            // The printObj child at the module index, then its child slot for the part type,
            // receives a copy of the part's transform. The slots are 0 for body, 1 for left wing,
            // 2 for right wing, 3 for left tail, 4 for right tail and 5 for vertical tail.
            if (printObj != null)
            {
                printObj.transform.GetChild(_PlaneData.moduleIndex.BodyIndex).GetChild(0).gameObject.SetActive(true);
                printObj.transform.GetChild(_PlaneData.moduleIndex.BodyIndex).GetChild(0).gameObject.transform.localPosition = PlaneBody.transform.localPosition;
                printObj.transform.GetChild(_PlaneData.moduleIndex.BodyIndex).GetChild(0).gameObject.transform.localRotation = PlaneBody.transform.localRotation;
                printObj.transform.GetChild(_PlaneData.moduleIndex.BodyIndex).GetChild(0).gameObject.transform.localScale = PlaneBody.transform.localScale;
            }
        }

        if (_PlaneData.moduleIndex.LeftWingIndex > -1)
        {
            LeftWing.transform.localPosition = new Vector3((float)Math.Round(_PlaneData.LeftWing.localPosition.x + bodyDefault, 2), (float)Math.Round(_PlaneData.LeftWing.localPosition.y, 2), (float)Math.Round(_PlaneData.LeftWing.localPosition.z + planeBodyDefaultY, 2));
            LeftWing.transform.localRotation = _PlaneData.LeftWing.localRotation;
            LeftWing.transform.localScale = new Vector3((float)Math.Round(_PlaneData.LeftWing.localScale.x, 4), (float)Math.Round(_PlaneData.LeftWing.localScale.y, 4), (float)Math.Round(_PlaneData.LeftWing.localScale.z, 4));


            if (printObj != null)
            {
                printObj.transform.GetChild(_PlaneData.moduleIndex.LeftWingIndex).GetChild(1).gameObject.SetActive(true);
                printObj.transform.GetChild(_PlaneData.moduleIndex.LeftWingIndex).GetChild(1).gameObject.transform.localPosition = LeftWing.transform.localPosition;
                printObj.transform.GetChild(_PlaneData.moduleIndex.LeftWingIndex).GetChild(1).gameObject.transform.localRotation = LeftWing.transform.localRotation;
                printObj.transform.GetChild(_PlaneData.moduleIndex.LeftWingIndex).GetChild(1).gameObject.transform.localScale = LeftWing.transform.localScale;
            }
        }

        if (_PlaneData.moduleIndex.RightWingIndex > -1)
        {
            RightWing.transform.localPosition = new Vector3((float)Math.Round(_PlaneData.RightWing.localPosition.x + bodyDefault, 2), (float)Math.Round(_PlaneData.RightWing.localPosition.y, 2), (float)Math.Round(_PlaneData.RightWing.localPosition.z + planeBodyDefaultY, 2));
            RightWing.transform.localRotation = _PlaneData.RightWing.localRotation;
            RightWing.transform.localScale = new Vector3((float)Math.Round(_PlaneData.RightWing.localScale.x, 4), (float)Math.Round(_PlaneData.RightWing.localScale.y, 4), (float)Math.Round(_PlaneData.RightWing.localScale.z, 4));

            if (printObj != null)
            {
                printObj.transform.GetChild(_PlaneData.moduleIndex.RightWingIndex).GetChild(2).gameObject.SetActive(true);
                printObj.transform.GetChild(_PlaneData.moduleIndex.RightWingIndex).GetChild(2).gameObject.transform.localPosition = RightWing.transform.localPosition;
                printObj.transform.GetChild(_PlaneData.moduleIndex.RightWingIndex).GetChild(2).gameObject.transform.localRotation = RightWing.transform.localRotation;
                printObj.transform.GetChild(_PlaneData.moduleIndex.RightWingIndex).GetChild(2).gameObject.transform.localScale = RightWing.transform.localScale;
            }
        }
        if (_PlaneData.moduleIndex.TailHLIndex > -1)
        {
            Tail_H_L.transform.localPosition = new Vector3((float)Math.Round(_PlaneData.Tail_H_L.localPosition.x + bodyDefault, 2), (float)Math.Round(_PlaneData.Tail_H_L.localPosition.y, 2), (float)Math.Round(_PlaneData.Tail_H_L.localPosition.z + planeBodyDefaultY, 2));
            Tail_H_L.transform.localRotation = _PlaneData.Tail_H_L.localRotation;
            Tail_H_L.transform.localScale = new Vector3((float)Math.Round(_PlaneData.Tail_H_L.localScale.x, 4), (float)Math.Round(_PlaneData.Tail_H_L.localScale.y, 4), (float)Math.Round(_PlaneData.Tail_H_L.localScale.z, 4));

            if (printObj != null)
            {

                printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.SetActive(true);
                printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localPosition = Tail_H_L.transform.localPosition;
                printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localRotation = Tail_H_L.transform.localRotation;
                printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale = Tail_H_L.transform.localScale;


                // After copying, the print copy's y scale is raised to a minimum: 1.5 for module 2
                // and 1 for every other index. For example, 0.8 becomes 1.5 for module 2. Only the
                // copy changes; the flying part keeps the smaller scale.
                if (_PlaneData.moduleIndex.TailHLIndex == 0)
                {
                    if (printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale.y < 1)
                    {
                        printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale = new Vector3(printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale.x, 1, printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale.z);
                    }
                }
                else if (_PlaneData.moduleIndex.TailHLIndex == 1)
                {
                    if (printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale.y < 1)
                    {
                        printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale = new Vector3(printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale.x, 1, printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale.z);
                    }
                }
                else if (_PlaneData.moduleIndex.TailHLIndex == 2)
                {
                    if (printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale.y < 1.5f)
                    {
                        printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale = new Vector3(printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale.x, 1.5f, printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale.z);
                    }
                }
                else
                {
                    if (printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale.y < 1)
                    {
                        printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale = new Vector3(printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale.x, 1, printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale.z);
                    }
                }


            }
        }
        if (_PlaneData.moduleIndex.TailHRIndex > -1)
        {
            Tail_H_R.transform.localPosition = new Vector3((float)Math.Round(_PlaneData.Tail_H_R.localPosition.x + bodyDefault, 2), (float)Math.Round(_PlaneData.Tail_H_R.localPosition.y, 2), (float)Math.Round(_PlaneData.Tail_H_R.localPosition.z + planeBodyDefaultY, 2));
            Tail_H_R.transform.localRotation = _PlaneData.Tail_H_R.localRotation;
            Tail_H_R.transform.localScale = new Vector3((float)Math.Round(_PlaneData.Tail_H_R.localScale.x, 4), (float)Math.Round(_PlaneData.Tail_H_R.localScale.y, 4), (float)Math.Round(_PlaneData.Tail_H_R.localScale.z, 4));


            if (printObj != null)
            {
                printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.SetActive(true);
                printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localPosition = Tail_H_R.transform.localPosition;
                printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localRotation = Tail_H_R.transform.localRotation;
                printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale = Tail_H_R.transform.localScale;

                // The same minimum y scale rule for the right tail's print copy: 1.5 for module 2
                // and 1 otherwise.
                if (_PlaneData.moduleIndex.TailHRIndex == 0)
                {
                    if (printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale.y < 1)
                    {
                        printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale = new Vector3(printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale.x, 1, printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale.z);
                    }
                }
                else if (_PlaneData.moduleIndex.TailHRIndex == 1)
                {
                    if (printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale.y < 1)
                    {
                        printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale = new Vector3(printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale.x, 1, printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale.z);
                    }
                }
                else if (_PlaneData.moduleIndex.TailHRIndex == 2)
                {
                    if (printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale.y < 1.5f)
                    {
                        printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale = new Vector3(printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale.x, 1.5f, printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale.z);
                    }

                }
                else
                {
                    if (printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale.y < 1)
                    {
                        printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale = new Vector3(printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale.x, 1, printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale.z);
                    }
                }



            }


        }
        if (_PlaneData.moduleIndex.TailVIndex > -1)
        {
            Tail_V.transform.localPosition = new Vector3((float)Math.Round(_PlaneData.Tail_V.localPosition.x + bodyDefault, 2), (float)Math.Round(_PlaneData.Tail_V.localPosition.y, 2), (float)Math.Round(_PlaneData.Tail_V.localPosition.z + planeBodyDefaultY, 2));
            Tail_V.transform.localRotation = _PlaneData.Tail_V.localRotation;
            Tail_V.transform.localScale = new Vector3((float)Math.Round(_PlaneData.Tail_V.localScale.x, 4), (float)Math.Round(_PlaneData.Tail_V.localScale.y, 4), (float)Math.Round(_PlaneData.Tail_V.localScale.z, 4));


            if (printObj != null)
            {
                printObj.transform.GetChild(_PlaneData.moduleIndex.TailVIndex).GetChild(5).gameObject.SetActive(true);
                printObj.transform.GetChild(_PlaneData.moduleIndex.TailVIndex).GetChild(5).gameObject.transform.localPosition = Tail_V.transform.localPosition;
                printObj.transform.GetChild(_PlaneData.moduleIndex.TailVIndex).GetChild(5).gameObject.transform.localRotation = Tail_V.transform.localRotation;
                printObj.transform.GetChild(_PlaneData.moduleIndex.TailVIndex).GetChild(5).gameObject.transform.localScale = Tail_V.transform.localScale;


                // For the vertical tail's print copy, the minimum y scale is 1 for every module
                // index.
                if (_PlaneData.moduleIndex.TailVIndex == 0)
                {
                    if (printObj.transform.GetChild(_PlaneData.moduleIndex.TailVIndex).GetChild(5).gameObject.transform.localScale.y < 1)
                    {
                        printObj.transform.GetChild(_PlaneData.moduleIndex.TailVIndex).GetChild(5).gameObject.transform.localScale = new Vector3(printObj.transform.GetChild(_PlaneData.moduleIndex.TailVIndex).GetChild(5).gameObject.transform.localScale.x, 1, printObj.transform.GetChild(_PlaneData.moduleIndex.TailVIndex).GetChild(5).gameObject.transform.localScale.z);
                    }
                }
                else if (_PlaneData.moduleIndex.TailVIndex == 1)
                {
                    if (printObj.transform.GetChild(_PlaneData.moduleIndex.TailVIndex).GetChild(5).gameObject.transform.localScale.y < 1)
                    {
                        printObj.transform.GetChild(_PlaneData.moduleIndex.TailVIndex).GetChild(5).gameObject.transform.localScale = new Vector3(printObj.transform.GetChild(_PlaneData.moduleIndex.TailVIndex).GetChild(5).gameObject.transform.localScale.x, 1, printObj.transform.GetChild(_PlaneData.moduleIndex.TailVIndex).GetChild(5).gameObject.transform.localScale.z);
                    }
                }
                else if (_PlaneData.moduleIndex.TailVIndex == 2)
                {
                    if (printObj.transform.GetChild(_PlaneData.moduleIndex.TailVIndex).GetChild(5).gameObject.transform.localScale.y < 1)
                    {
                        printObj.transform.GetChild(_PlaneData.moduleIndex.TailVIndex).GetChild(5).gameObject.transform.localScale = new Vector3(printObj.transform.GetChild(_PlaneData.moduleIndex.TailVIndex).GetChild(5).gameObject.transform.localScale.x, 1, printObj.transform.GetChild(_PlaneData.moduleIndex.TailVIndex).GetChild(5).gameObject.transform.localScale.z);
                    }
                }
                else
                {
                    if (printObj.transform.GetChild(_PlaneData.moduleIndex.TailVIndex).GetChild(5).gameObject.transform.localScale.y < 1)
                    {
                        printObj.transform.GetChild(_PlaneData.moduleIndex.TailVIndex).GetChild(5).gameObject.transform.localScale = new Vector3(printObj.transform.GetChild(_PlaneData.moduleIndex.TailVIndex).GetChild(5).gameObject.transform.localScale.x, 1, printObj.transform.GetChild(_PlaneData.moduleIndex.TailVIndex).GetChild(5).gameObject.transform.localScale.z);
                    }
                }


            }

        }

        // Aspect ratio is span² / wing area. Span is the sum of the body, left wing and right wing
        // x sizes; area is the sum of each wing's x×z. For example, 0.4 + 1 + 1 = 2.4, and areas
        // of 0.3 + 0.3 give 5.76 / 0.6 = 9.6. zhanxianbi is static, so it is shared by every
        // AircraftPhysics user. Zero-size wings make the area 0.
        var bodysizey = GetSize(PlaneBody.transform).x;
        var lefsizex = GetSize(LeftWing.transform).x;
        var rigsizex = GetSize(RightWing.transform).x;

        var zhanxian = bodysizey + lefsizex + rigsizex;
        //展弦比= 翼展宽的平方 /机翼投影面积；
        //翼展 = 机身宽度+左机翼宽度+右机翼宽度； 米（宽）
        var leftwing = LeftWing.transform.lossyScale;
        var lefSz = LeftWing.transform.GetChild(1).GetChild(0).GetComponent<MeshFilter>().mesh.bounds.size;
        var zhou1 = leftwing.z * lefSz.z;
        var rightWing = RightWing.transform.lossyScale;
        var rigSz = RightWing.transform.GetChild(1).GetChild(0).GetComponent<MeshFilter>().mesh.bounds.size;

        var zhou2 = rightWing.z * rigSz.z;

        var zhou = (zhou1 + zhou2) / 2;
        //机翼投影面积 = 左机翼宽计算尾翼宽 + 右机翼宽计算尾翼宽；
        //左机翼宽计算尾翼宽 = 左机翼X轴方向的长 * 左机翼Z轴方向的长；
        //右机翼宽计算尾翼宽 = 右机翼X轴方向的长 * 右机翼Z轴方向的长；（米（长））

        var leftwingarea = GetSize(LeftWing.transform).x * GetSize(LeftWing.transform).z;
        var rightwingarea = GetSize(RightWing.transform).x * GetSize(RightWing.transform).z;

        var mianji = leftwingarea + rightwingarea;

        AircraftPhysics.zhanxianbi = zhanxian * zhanxian / mianji;
    }

    private void ShowPlanePart(int index, PlaneUnitType put)
    {
        // A negative index means the part is not used. The field keeps its current reference and
        // nothing is activated.
        if (index < 0)
        {
            return;

        }

        if (put == PlaneUnitType.Body)
        {


            // Activates the chosen prototype's part and rebinds the field to it. The index must be
            // below planeProtoTypes.Count.
            planeProtoTypes[index].PlaneBody.gameObject.SetActive(true);
            PlaneBody = planeProtoTypes[index].PlaneBody.gameObject;


        }
        else if (put == PlaneUnitType.LeftWing)
        {



            planeProtoTypes[index].LeftWing.gameObject.SetActive(true);
            LeftWing = planeProtoTypes[index].LeftWing.gameObject;
        }
        else if (put == PlaneUnitType.RightWing)
        {

            planeProtoTypes[index].RightWing.gameObject.SetActive(true);
            RightWing = planeProtoTypes[index].RightWing.gameObject;
        }
        else if (put == PlaneUnitType.LeftTail)
        {

            planeProtoTypes[index].Tail_H_L.gameObject.SetActive(true);
            Tail_H_L = planeProtoTypes[index].Tail_H_L.gameObject;
        }
        else if (put == PlaneUnitType.RightTail)
        {

            planeProtoTypes[index].Tail_H_R.gameObject.SetActive(true);
            Tail_H_R = planeProtoTypes[index].Tail_H_R.gameObject;
        }
        else if (put == PlaneUnitType.VerticalTail)
        {

            planeProtoTypes[index].Tail_V.gameObject.SetActive(true);
            Tail_V = planeProtoTypes[index].Tail_V.gameObject;

        }




    }
    void SetMeshTexture(PlaneProtoType _ProtoTypeRoot, Texture2D texture2D)
    {
        // Reading .material gives each renderer its own material instance before the texture is
        // set. The child paths fixed here must match the prototype hierarchy: wings and horizontal
        // tails use child 0 and child 1's child 0, and the vertical tail uses children 0 and 1.
        _ProtoTypeRoot.PlaneBody.GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        _ProtoTypeRoot.LeftWing.GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        _ProtoTypeRoot.LeftWing.GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        _ProtoTypeRoot.LeftWing.GetChild(1).GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        _ProtoTypeRoot.RightWing.GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        _ProtoTypeRoot.RightWing.GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        _ProtoTypeRoot.RightWing.GetChild(1).GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        _ProtoTypeRoot.Tail_H_L.GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        _ProtoTypeRoot.Tail_H_R.GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        _ProtoTypeRoot.Tail_H_L.GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        _ProtoTypeRoot.Tail_H_L.GetChild(1).GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        _ProtoTypeRoot.Tail_H_R.GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        _ProtoTypeRoot.Tail_H_R.GetChild(1).GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        _ProtoTypeRoot.Tail_V.GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        _ProtoTypeRoot.Tail_V.GetChild(0).GetComponent<MeshRenderer>().material.mainTexture = texture2D;
        _ProtoTypeRoot.Tail_V.GetChild(1).GetComponent<MeshRenderer>().material.mainTexture = texture2D;
    }

    void OnGoBackToEditor()
    {


    }



    private float getMaxVectorValue(Vector3 v)
    {
        // Returns the largest component. For example, (1, 5, 3) gives 5; ties keep the earlier
        // component.
        float r = v.x;

        if (r < v.y)
        {
            r = v.y;
        }
        if (r < v.z)
        {
            r = v.z;
        }

        return r;
    }
    public void LoadTexture(string url, int pathIndex)
    {
        // A null or empty url is skipped. Otherwise a closure is appended to the queue, and the
        // coroutine starts only when checkDownloadquene reaches it.
        if (string.IsNullOrEmpty(url))
        {
            return;
        }
        _downLoadAction.Add(() =>
        {
            StartCoroutine(StartLoadTexture(url, pathIndex));
        });
    }

    IEnumerator StartLoadTexture(string url, int pathIndex)
    {
        UnityWebRequest www = UnityWebRequestTexture.GetTexture(url);
        yield return www.SendWebRequest();
        // On a network or HTTP error, the head of the queue is dropped and isDownLoad cleared, so
        // the next download can start.
        if (www.isHttpError || www.isNetworkError)
        {
            Debug.Log(www.error);
            // RemoveAt(0) assumes this download is the head of the queue. That holds because
            // checkDownloadquene starts only one download at a time, always the head.
            _downLoadAction.RemoveAt(0);
            isDownLoad = false;
        }
        else
        {
            try
            {

                    Texture2D t = DownloadHandlerTexture.GetContent(www);
                    // pathIndex 0–3 stores the texture and applies it to the matching prototype.
                    // Any other index stores nothing but still unloads and advances the queue.
                    if (pathIndex == 0)
                    {
                        TexturesList[0] = t;
                        SetMeshTexture(planeProtoTypes[0], TexturesList[0]);
                    }
                    else if (pathIndex == 1)
                    {
                        TexturesList[1] = t;
                        SetMeshTexture(planeProtoTypes[1], TexturesList[1]);
                    }
                    else if (pathIndex == 2)
                    {
                        TexturesList[2] = t;
                        SetMeshTexture(planeProtoTypes[2], TexturesList[2]);
                    }
                    else if (pathIndex == 3)
                    {
                        TexturesList[3] = t;
                        SetMeshTexture(planeProtoTypes[3], TexturesList[3]);
                    }
                    // Can release textures that are no longer referenced, such as the blank
                    // texture a replaced slot held.
                    Resources.UnloadUnusedAssets();

                    _downLoadAction.RemoveAt(0);
                    isDownLoad = false;
              

            }
            catch (Exception)
            {
            }
        }

        // Runs after either branch, so the request is disposed whether or not the download
        // succeeded.
        www.Dispose();
        www = null;
    }
    /// <summary>
    /// True while a queued download is running. It blocks checkDownloadquene from starting another.
    /// </summary>
    private bool isDownLoad;
    /// <summary>
    /// FIFO of pending texture downloads. Entries are removed by StartLoadTexture when each
    /// download finishes, not when it starts.
    /// </summary>
    private List<Action> _downLoadAction = new List<Action>();

    private void checkDownloadquene()
    {
        // Starts the head action only when idle. It does not remove the action, so it must be
        // called repeatedly to work through the queue.
        if (isDownLoad == false)
        {
            if (_downLoadAction.Count != 0)
            {
                isDownLoad = true;
                _downLoadAction[0]();
            }
        }
    }





    public void ShowTotalParameter()
    {
        // Each size stays 0 when its part field is null. Body length, width and height are the x,
        // y and z of its scaled bounds.
        float bodysizex = 0;
        float leftsizex = 0;
        float rigsizex = 0;
        float taisizex = 0;
        float bodysizey = 0;
        float bodysizez = 0;
        if (PlaneBody != null)
        {
            //机身
            //机身长
            var bodytransform = GetSize(PlaneBody.transform);
            bodysizex = bodytransform.x;
            //机身宽
            bodysizey = bodytransform.y;
            //机身高
            bodysizez = bodytransform.z;
        }
        if (LeftWing != null)
        {
            //左机翼
            //左机翼翼展
            var lefttransform01 = GetSize(LeftWing.transform);
            leftsizex = lefttransform01.x;
        }
        if (RightWing != null)
        {
            //右机翼
            //右机翼翼展;
            var righttransform01 = GetSize(RightWing.transform);
            rigsizex = righttransform01.x;
        }
        if (Tail_V != null)
        {
            //垂直尾翼
            //垂直尾翼翼展
            taisizex = GetSize(Tail_V.transform).y;
        }
    }
    private float ShowTotalWeight()
    {
        // Sums the six part weights and the three pole weights. A null part contributes 0.
        float bodyweigth = 0;
        float leftweight = 0;
        float rigweight = 0;
        float tailleftweight = 0;
        float tailrigweight = 0;
        float taivweight = 0;


        float bodyrigging = 0;
        float leftrigging = 0;
        float rigrigging = 0;
        if (PlaneBody != null)
        {
            //机身重量
            bodyweigth = GetWeight(PlaneBody.transform);
        }
        if (LeftWing != null)
        {
            leftweight = GetWeight(LeftWing.transform);
        }
        if (RightWing != null)
        {
            rigweight = GetWeight(RightWing.transform);
        }
        if (Tail_H_L != null)
        {
            tailleftweight = GetWeight(Tail_H_L.transform);
        }
        if (Tail_H_R != null)
        {
            tailrigweight = GetWeight(Tail_H_R.transform);
        }
        if (Tail_V != null)
        {
            taivweight = GetWeight(Tail_V.transform);
        }
        if (PlaneBody != null)
        {
            //机身支杆重量
            bodyrigging = GetPoleWeight(PlaneBody.transform);
        }
        if (LeftWing != null)
        {
            leftrigging = GetPoleWeight(LeftWing.transform);
        }
        if (RightWing != null)
        {
            rigrigging = GetPoleWeight(RightWing.transform);
        }

        //总重量
        var _the_total_weight = bodyweigth + leftweight + rigweight + tailleftweight + tailrigweight + taivweight + bodyrigging + leftrigging + rigrigging;
        return _the_total_weight;
    }
    private float ShowPolesWeight()
    {
        // Sums only the body and wing pole weights, the same three terms that ShowTotalWeight
        // includes.
        float ricktotal = 0f, bodyrigging = 0f, leftrigging = 0f, rigrigging = 0f;
        if (PlaneBody != null)
        {
            //机身支杆重量
            bodyrigging = GetPoleWeight(PlaneBody.transform);
        }
        if (LeftWing != null)
        {
            leftrigging = GetPoleWeight(LeftWing.transform);
        }
        if (RightWing != null)
        {
            rigrigging = GetPoleWeight(RightWing.transform);
        }
        ricktotal = bodyrigging + leftrigging + rigrigging;

        return ricktotal;
    }



    private float GetPoleWeight(Transform tr)
    {
        if (tr == null)
        {
            return 0;
        }
        // The pole is found through the CubeJ child's CheckTouchDistance component, so that child
        // must exist even though tr itself was null-checked.
        tr = tr.Find("CubeJ").GetComponent<CheckTouchDistance>().pole;
        var size = tr.GetComponent<MeshFilter>().mesh.bounds.size;

        float px = size.x * tr.lossyScale.x;
        float py = size.y * tr.lossyScale.y;
        float pz = size.z * tr.lossyScale.z;

        // The pole volume times 900. For example, 0.02×0.02×1 = 0.0004, which gives 0.36.
        float cost = (px * py * pz) * 900;

        return cost;
    }

    private float GetWeight(Transform tr)
    {
        if (tr == null)
        {
            return 0;
        }
        // 密度 = 质量（重量）/ 体积（大小）；  kg / m的三次方；
        //机身重量 = （机身长度×机身宽度×机身高度）×机身材料密度；
        //左机翼重量 = （左机翼长度×左机翼宽度×左机翼高度）×左机翼材料密度；
        //右机翼重量 = （右机翼长度×右机翼宽度×右机翼高度）×右机翼材料密度；
        //左尾翼重量 = （左尾翼长度×左尾翼宽度×左尾翼高度）×左尾翼材料密度；
        //右尾翼重量 = （右尾翼长度×右尾翼宽度×右尾翼高度）×右尾翼材料密度；
        //垂直尾翼重量 = （垂直尾翼长度×垂直尾翼宽度×垂直尾翼高度）×垂直尾翼材料密度；

        var size = tr.GetComponent<MeshFilter>().mesh.bounds.size;

        // Volume comes from the mesh bounds multiplied by lossyScale per axis, so the result
        // follows world scale.
        float x = size.x * tr.lossyScale.x;
        float y = size.y * tr.lossyScale.y;
        float z = size.z * tr.lossyScale.z;
        // For the four wing and horizontal tail names, y and z come from the mesh of child 1's
        // child 0. Child 1 must exist, because GetChild throws for an out-of-range index.
        if (tr.name.Equals("左机翼") || tr.name.Equals("右机翼") || tr.name.Equals("左尾翼") || tr.name.Equals("右尾翼"))
        {
            if (tr.GetChild(1) != null)
            {
                var size01 = tr.GetChild(1).GetChild(0).GetComponent<MeshFilter>().mesh.bounds.size;
                y = size01.y * tr.lossyScale.y;
                z = size01.z * tr.lossyScale.z;
            }
        }

        float cost = 0f;
        // Density is chosen by the transform's name: 65 for the body, densityCoef for the three
        // tail names, and 50 for everything else. For example, a 1×0.1×0.1 body gives 0.01×65 =
        // 0.65.
        if (tr.name.Equals("机身"))
        {
            cost = (x * y * z) * 65;
        }
        else if (tr.name.Equals("左尾翼") || tr.name.Equals("右尾翼") || tr.name.Equals("垂直尾翼"))
        {
            cost = (x * y * z) * densityCoef;
        }
        else
        {
            cost = (x * y * z) * 50;
        }

        return cost;
    }

    public UnityEngine.Vector3 GetSize(Transform tr)
    {
        // Returns the mesh bounds multiplied by lossyScale per axis. For example, a bounds x of 2
        // with a scale of 0.5 gives 1. For the four wing and horizontal tail names, y and z come
        // from child 1's child 0 mesh while x stays from the root mesh.
        var size = tr.GetComponent<MeshFilter>().mesh.bounds.size;
        float x = size.x * tr.lossyScale.x;
        float y = size.y * tr.lossyScale.y;
        float z = size.z * tr.lossyScale.z;
        if (tr.name.Equals("左机翼") || tr.name.Equals("右机翼") || tr.name.Equals("左尾翼") || tr.name.Equals("右尾翼"))
        {
            if (tr.GetChild(1) != null)
            {
                var size01 = tr.GetChild(1).GetChild(0).GetComponent<MeshFilter>().mesh.bounds.size;
                y = size01.y * tr.lossyScale.y;
                z = size01.z * tr.lossyScale.z;
            }
        }
        return new Vector3(x, y, z);
    }
}
