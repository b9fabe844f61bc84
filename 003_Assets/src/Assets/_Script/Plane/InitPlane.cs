/*
 * Builds a flyable aircraft from saved part choices. It loads PlaneData either from
 * PlaneDataManager or from planeDataJson, shows the chosen body, wing and tail prototypes, and
 * wires their AeroSurface children into fixed AircraftPhysics slots. CheckAndAujustData then
 * applies the saved transforms, derives aspect ratio, chord and area figures from fitted colliders
 * and mesh bounds, and starts AujustPoles. AujustPoles waits for physics steps, aligns joints,
 * mirrors transforms onto the inner prototype set and enables wing clipping. Textures come from
 * StreamingAssets files or from a one-at-a-time download queue that Update pumps, and static
 * fields carry stall flags, areas and aspect ratios to other scripts.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using RuntimeHandle;

/// <summary>
/// A prototype's list index is both its module index in PlaneData and the texture slot it is
/// painted with. Start and the download path index slots 0 to 3 directly, so scene setups need at
/// least four entries in planeProtoTypes and in TexturesList.
/// </summary>
public class InitPlane : MonoBehaviour
{
    //檔是组装场景
    public bool isScene = false;
    /// <summary>
    /// Awake assigns InitPlane1 here. When several instances exist, callers reach the instance that
    /// woke last.
    /// </summary>
    public static callback initMethod;
    public Rigidbody rigidbody;
    public AircraftPhysics aircraftPhysics;
    public AirplaneController airplaneController;

    //存储机体资源
    public List<PlaneProtoType> planeProtoTypes = new List<PlaneProtoType>();
    //存储机体资源
    public List<PlaneProtoType> planeProtoTypes_inner = new List<PlaneProtoType>();
    /// <summary>
    /// Root object whose Rigidbody and AircraftPhysics receive mass and thrust in scene mode. Start
    /// captures its starting position and yaw.
    /// </summary>
    public GameObject airCraft;
    /// <summary>
    /// These are the outer parts currently shown. ShowPlanePart reassigns each one when its module
    /// index is 0 or more; otherwise the field keeps whatever it referenced before. The physics
    /// wiring, CheckAndAujustData and AujustPoles all read through these fields.
    /// </summary>
    public GameObject PlaneBody, LeftWing, RightWing, Tail_H_L, Tail_H_R, Tail_V;
    public RawImage rp;
    public PlaneData _PlaneData;

    /// <summary>
    /// When non-empty, this JSON is the PlaneData source for InitPlane1 and DelayCoroutine, and it
    /// takes priority over PlaneDataManager.
    /// </summary>
    public string planeDataJson;
    /// <summary>
    /// Slot i is painted onto planeProtoTypes[i], and in scene mode also onto
    /// planeProtoTypes_inner[i] when that slot exists.
    /// </summary>
    public List<Texture2D> TexturesList = new List<Texture2D>();
    //进行背面构件赋值
    GameObject PlaneBodyIn;
    /// <summary>
    /// The inner counterparts, including the tail fields beside them, are set by ShowPlanePart only
    /// when planeProtoTypes_inner is non-empty. AujustPoles copies positions and saved rotation and
    /// scale onto them.
    /// </summary>
    public GameObject LeftWingIn, RightWingIn;
    GameObject Tail_H_LIn, Tail_H_RIn, Tail_VIn;




    /// <summary>
    /// Start sets these from the aircraft's starting y and x, but only in scene mode. Update
    /// measures flightLevel against the stand height.
    /// </summary>
    float airCraftStandHighPoint, airCraftStartLine;
    //爬升时间
    float climbTime;
    /// <summary>
    /// Divisor that turns a part's scaled collider depth into the chord given to AeroSurface. For
    /// example, a depth of 1.0 gives 1.0 / 1.2 = 0.83 after rounding to two decimals.
    /// </summary>
    public float chordFact = 1.2f;
    //爬升速度
    float climbSpeed;
    bool culaClimb;
    float flyDistance;
    string enginePower;
    bool getflyDistanceOnce, startCTime;
    float totalTime, countDownTime;
    bool upplaneOnce = true;
    AirPlaneState _airPlaneState;
    float flightLevel;
    Vector3 planestartpoint, planestartuppoint;
    bool runPauseOnce = false;
    float landingTime, landingSpeed;
    bool culaLanding;
    bool culaLandingImpactOnce = true;
    bool getRunDistanceOnce;
    float orignalAngle, runningDistance, runningAngle;
    float ClimbingTime, climbingAngle;
    //水平匀速飞行角度
    float flyingAngle, flyingRoll;
    float landingAngle, landingImpact, landingGvalue;
    /// <summary>
    /// Optional. When set, DelayStart is called on it after DelayCoroutine builds the aircraft and
    /// again after the inner parts are aligned.
    /// </summary>
    public ResurePosition resurePosition;

    /// <summary>
    /// Each wing side has its own clipping controllers. AujustPoles enables them and points their
    /// first plane at the limits entry selected by the body module index.
    /// </summary>
    public List<MultiPlaneClippingController> leftWingmultiPlaneClippingControllers = new List<MultiPlaneClippingController>();
    public List<GameObject> leftWinglimits = new List<GameObject>();

    public List<MultiPlaneClippingController> rightWingmultiPlaneClippingControllers = new List<MultiPlaneClippingController>();
    public List<GameObject> rightWinglimits = new List<GameObject>();

    public List<MultiPlaneClippingController> InnerleftWingmultiPlaneClippingControllers = new List<MultiPlaneClippingController>();
    public List<GameObject> InnerleftWinglimits = new List<GameObject>();

    public List<MultiPlaneClippingController> InnerrightWingmultiPlaneClippingControllers = new List<MultiPlaneClippingController>();
    public List<GameObject> InnerrightWinglimits = new List<GameObject>();

    /// <summary>
    /// These statics are shared with other scripts. In scene mode isCanNotFlying is copied from
    /// PlaneData during physics wiring.
    /// </summary>
    public static bool isGOGI;
    public static bool isCanNotFlying;
    /// <summary>
    /// Awake resets these four flags to false, but only in scene mode.
    /// </summary>
    public static bool isStall_L, isStall_R, isStall_L1, isStall_R1;
    public static float tailCoef = 2;
    /// <summary>
    /// These defaults hold until CheckAndAujustData replaces each one with the selected wing's
    /// aileron plus flap aspect ratio.
    /// </summary>
    public static float totalAspectRatioL = 2.1f;
    public static float totalAspectRatioR = 2.1f;

    public float pitchAngle;
    public float dirctionAngle;
    public float planeArea; //两侧机翼总面积
    /// <summary>
    /// CheckAndAujustData fills the side areas from the selected index. InitAircraftPhysicsConnects
    /// then adds wing and tail per side into the AircraftPhysics statics.
    /// </summary>
    public float planeAreaL;//左机翼面积
    public float planeAreaR;//右机翼面积
    public float planeTailAreaL;//左机尾翼面积
    public float planeTailAreaR;//右机尾翼面积
    #region 下载的贴图处理
    /// <summary>
    /// True while a queued download is running. checkDownloadquene starts the next action only when
    /// this is false, and StartLoadTexture clears it when its request ends.
    /// </summary>
    bool isDownLoad = false;
    //加入下载队列管理
    List<Action> _downLoadAction = new List<Action>();
    #endregion
    #region 系统api


    /// <summary>
    /// Runs before any Start, so initMethod already points at this instance's InitPlane1 by the
    /// first frame.
    /// </summary>
    private void Awake()
    {
        if (isScene)
        {
            isStall_L = false; isStall_R = false; isStall_L1 = false; isStall_R1 = false;
        }
        initMethod = InitPlane1;
    }
    // Start is called before the first frame update
    void Start()
    {
        if (isScene)
        {
            // Scene mode resets per-run flags and timers and captures the aircraft's starting
            // pose. orignalAngle stores its starting yaw.
            isDownLoad = false;
            _downLoadAction = new List<Action>();
            orignalAngle = airCraft.transform.eulerAngles.y;
            getRunDistanceOnce = false;
            culaLandingImpactOnce = true;
            planestartpoint = airCraft.transform.position;
            upplaneOnce = true;
            _airPlaneState = AirPlaneState.ready_to_go;
            runPauseOnce = false;
            startCTime = false; totalTime = 0f; countDownTime = 3f;
            enginePower = "";
            getflyDistanceOnce = false;
            airCraftStandHighPoint = airCraft.transform.position.y;
            airCraftStartLine = airCraft.transform.position.x;
            flightLevel = 0;
            culaClimb = false;
            climbTime = 0;
            landingTime = 0;
            landingSpeed = 0;
            culaLanding = false;
                print("PlaneDataManager.Instance:" + PlaneDataManager.Instance);
            // With a manager present, each manager texture is copied into a fresh 2048×2048 ARGB32
            // texture. SetPixels needs a pixel array of matching length, so the manager textures
            // must also be 2048×2048. TexturesList and planeProtoTypes must already hold four
            // entries for these indexed writes.
            if (PlaneDataManager.Instance != null)
            {
                TexturesList[0] = new UnityEngine.Texture2D(2048, 2048, TextureFormat.ARGB32, false);
                TexturesList[1] = new UnityEngine.Texture2D(2048, 2048, TextureFormat.ARGB32, false);
                TexturesList[2] = new UnityEngine.Texture2D(2048, 2048, TextureFormat.ARGB32, false);
                TexturesList[3] = new UnityEngine.Texture2D(2048, 2048, TextureFormat.ARGB32, false);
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
            // Every prototype body loses its own Rigidbody and its first child's, and Destroy
            // takes effect at the end of the frame. The body's capsule colliders are switched on.
            for (int i = 0; i < planeProtoTypes.Count; i++)
            {
                Destroy(planeProtoTypes[i].PlaneBody.GetComponent<Rigidbody>());
                Destroy(planeProtoTypes[i].PlaneBody.GetChild(0).GetComponent<Rigidbody>());
                foreach (var item in planeProtoTypes[i].PlaneBody.transform.GetComponents<CapsuleCollider>())
                {
                    item.enabled = true;
                }
            }
        }

    }




    // Update is called once per frame
    void Update()
    {
        // Runs only outside scene mode and when none of the four StaticHolder flags is set. Each
        // frame then starts at most one queued download and refreshes flightLevel as height above
        // airCraftStandHighPoint. CheckAirPlaneState has an empty body.
        if (!isScene)
        {
            if (!StaticHolder.IsInSimulation && !StaticHolder.isEditorToFly && !StaticHolder.isFromHanger && !StaticHolder.isFromNewHanger)
            {
                checkDownloadquene();
                flightLevel = airCraft.transform.position.y - airCraftStandHighPoint;
                CheckAirPlaneState();
            }
        }
    }
    /// <summary>
    /// Hides every prototype's six parts and the six named children under proto_type_root. Find
    /// returns null for a missing name, so each prototype must have all six children or SetActive
    /// throws.
    /// </summary>
    void ClearShowPart()
    {
        for (int i = 0; i < planeProtoTypes.Count; i++)
        {
            planeProtoTypes[i].PlaneBody.gameObject.SetActive(false);
            planeProtoTypes[i].LeftWing.gameObject.SetActive(false);
            planeProtoTypes[i].RightWing.gameObject.SetActive(false);
            planeProtoTypes[i].Tail_H_L.gameObject.SetActive(false);
            planeProtoTypes[i].Tail_H_R.gameObject.SetActive(false);
            planeProtoTypes[i].Tail_V.gameObject.SetActive(false);

            planeProtoTypes[i].proto_type_root.Find("起落架_前").gameObject.SetActive(false);
            planeProtoTypes[i].proto_type_root.Find("起落架_左").gameObject.SetActive(false);
            planeProtoTypes[i].proto_type_root.Find("起落架_右").gameObject.SetActive(false);
            planeProtoTypes[i].proto_type_root.Find("前轮").gameObject.SetActive(false);
            planeProtoTypes[i].proto_type_root.Find("左轮").gameObject.SetActive(false);
            planeProtoTypes[i].proto_type_root.Find("右轮").gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Parts are shown first so the part fields point at the selected prototypes before their
    /// AeroSurface children are looked up. A BodyIndex of -1 skips display entirely, wings and
    /// tails included. An exception during display is logged and the method carries on with
    /// whatever fields are already set.
    /// </summary>
    public void InitAircraftPhysicsConnects()
    {
        try
        {
            if (_PlaneData.moduleIndex.BodyIndex > -1)
            {
                ClearShowPart();
                ShowPlanePart(_PlaneData.moduleIndex.BodyIndex, PlaneUnitType.PlaneBody);
                ShowPlanePart(_PlaneData.moduleIndex.LeftWingIndex, PlaneUnitType.LeftWing);
                ShowPlanePart(_PlaneData.moduleIndex.RightWingIndex, PlaneUnitType.RightWing);
                ShowPlanePart(_PlaneData.moduleIndex.TailHLIndex, PlaneUnitType.TailHL);
                ShowPlanePart(_PlaneData.moduleIndex.TailHRIndex, PlaneUnitType.TailHR);
                ShowPlanePart(_PlaneData.moduleIndex.TailVIndex, PlaneUnitType.TailV);
            }

        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
        }

        // Slot layout: aerodynamicSurfaces 0/1 are the ailerons, 2/3 the horizontal tails, 4 the
        // vertical tail, 5/6 the body pieces and 7/8 the flaps. controlSurfaces 0/1 are the
        // ailerons, 2/3 the horizontal tails, 4 the vertical tail and 5/6 the flaps. A part with
        // index -1 leaves its slots untouched. These lookups sit outside the try block, so a
        // missing named child throws.
        if (_PlaneData.moduleIndex.BodyIndex > -1)
        {
            aircraftPhysics.aerodynamicSurfaces[5] = PlaneBody.transform.Find("Body_1").GetComponent<AeroSurface>();
            aircraftPhysics.aerodynamicSurfaces[6] = PlaneBody.transform.Find("Body_2").GetComponent<AeroSurface>();

        }
        if (_PlaneData.moduleIndex.LeftWingIndex > -1)
        {
            aircraftPhysics.aerodynamicSurfaces[0] = LeftWing.transform.Find("Aileron_L").GetComponent<AeroSurface>();
            aircraftPhysics.aerodynamicSurfaces[7] = LeftWing.transform.Find("Flap_L").GetComponent<AeroSurface>();
            aircraftPhysics.controlSurfaces[0].surface = LeftWing.transform.Find("Aileron_L").GetComponent<AeroSurface>();
            aircraftPhysics.controlSurfaces[5].surface = LeftWing.transform.Find("Flap_L").GetComponent<AeroSurface>();
        }
        if (_PlaneData.moduleIndex.RightWingIndex > -1)
        {
            aircraftPhysics.aerodynamicSurfaces[1] = RightWing.transform.Find("Aileron_R").GetComponent<AeroSurface>();
            aircraftPhysics.aerodynamicSurfaces[8] = RightWing.transform.Find("Flap_R").GetComponent<AeroSurface>();
            aircraftPhysics.controlSurfaces[1].surface = RightWing.transform.Find("Aileron_R").GetComponent<AeroSurface>();
            aircraftPhysics.controlSurfaces[6].surface = RightWing.transform.Find("Flap_R").GetComponent<AeroSurface>();
        }
        if (_PlaneData.moduleIndex.TailHLIndex > -1)
        {
            aircraftPhysics.aerodynamicSurfaces[2] = Tail_H_L.transform.Find("Tail_H_L").GetComponent<AeroSurface>();
            aircraftPhysics.controlSurfaces[2].surface = Tail_H_L.transform.Find("Tail_H_L").GetComponent<AeroSurface>();
        }
        if (_PlaneData.moduleIndex.TailHRIndex > -1)
        {
            aircraftPhysics.aerodynamicSurfaces[3] = Tail_H_R.transform.Find("Tail_H_R").GetComponent<AeroSurface>();
            aircraftPhysics.controlSurfaces[3].surface = Tail_H_R.transform.Find("Tail_H_R").GetComponent<AeroSurface>();
        }
        if (_PlaneData.moduleIndex.TailVIndex > -1)
        {
            aircraftPhysics.aerodynamicSurfaces[4] = Tail_V.transform.Find("Tail_V").GetComponent<AeroSurface>();
            aircraftPhysics.controlSurfaces[4].surface = Tail_V.transform.Find("Tail_V").GetComponent<AeroSurface>();
        }
        if (isScene)
        {
            // Scene mode only. Mass comes from totalWeight. thrustType 0, 1 and 2 each map to a
            // fixed thrust, and any other value, negatives included, takes the largest.
            airCraft.GetComponent<Rigidbody>().mass = (float)_PlaneData.totalWeight;
            if (_PlaneData.thrustType == 0)
            {
                airCraft.GetComponent<AircraftPhysics>().thrust = 7000;
            }
            else if (_PlaneData.thrustType == 1)
            {
                airCraft.GetComponent<AircraftPhysics>().thrust = 12000;
            }
            else if (_PlaneData.thrustType == 2)
            {
                airCraft.GetComponent<AircraftPhysics>().thrust = 18000;
            }
            else
            {
                airCraft.GetComponent<AircraftPhysics>().thrust = 30000;
            }
            isCanNotFlying = _PlaneData.isCanNotFlying;

            // Body indices 0 to 3 all set pitch sensitivity to 0.2. Any other index keeps the
            // controller's current value.
            if (_PlaneData.moduleIndex.BodyIndex == 0)
            {
                airplaneController.pitchControlSensitivity = 0.2f;
            }
            else if (_PlaneData.moduleIndex.BodyIndex == 1)
            {
                airplaneController.pitchControlSensitivity = 0.2f;
            }
            else if (_PlaneData.moduleIndex.BodyIndex == 2)
            {
                airplaneController.pitchControlSensitivity = 0.2f;
            }
            else if (_PlaneData.moduleIndex.BodyIndex == 3)
            {
                airplaneController.pitchControlSensitivity = 0.2f;
            }
        }
        // CheckAndAujustData fills the wing and tail areas before returning, so the sums below use
        // this build's values. Only its joint adjustment is deferred.
        CheckAndAujustData();

        
        
        // Example: a left wing area of 4 and a left tail area of 1 give AircraftPhysics.planeAreaL
        // = 5.
        AircraftPhysics.planeAreaL = planeAreaL + planeTailAreaL;
        AircraftPhysics.planeAreaR = planeAreaR + planeTailAreaR;
    }
    void CheckAirPlaneState()
    {
    }
    void FixedUpdate()
    {
    }

    /// <summary>
    /// Reloads the scene at build index 0.
    /// </summary>
    void ReturnPlayAgain()
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
    }
    #endregion
    private void OnEnable()
    {
    }
    /// <summary>
    /// Uses the same data choice as InitPlane1, but always loads local textures, and only after
    /// waiting for the end of the frame. After building it re-runs position correction, then
    /// invokes UIManage's callback in simulation or SelectMenuManage's otherwise. The
    /// null-conditional calls skip unset delegates.
    /// </summary>
    public IEnumerator DelayCoroutine()
    {

        // Manager data is used only when a manager exists and planeDataJson is empty. In every
        // other case the JSON is deserialized, so a leftover planeDataJson overrides the manager.
        if (PlaneDataManager.Instance != null && string.IsNullOrEmpty(planeDataJson))
        {
            _PlaneData = PlaneDataManager.Instance._PlaneData;
        }
        else
        {
            Debug.Log("Enable");
            _PlaneData = JsonConvert.DeserializeObject<PlaneData>(planeDataJson);
                print(_PlaneData.planeTexture01);
        }
        yield return new WaitForEndOfFrame();
        LoadLocalTextures();
        InitAircraftPhysicsConnects();
        if (resurePosition != null)
        {

            resurePosition.DelayStart();
        }
        if (StaticHolder.IsInSimulation)
        {
            UIManage.someVoid?.Invoke();
        }
        else
        {
 
            SelectMenuManage.someVoid?.Invoke();
        }

    }
    /// <summary>
    /// Remote textures are only queued here, and Update applies them later. The physics wiring at
    /// the end therefore runs with whatever textures the prototypes already carry.
    /// </summary>
    public void InitPlane1()
    {
        if (PlaneDataManager.Instance != null && string.IsNullOrEmpty(planeDataJson))
        {
            _PlaneData = PlaneDataManager.Instance._PlaneData;
        }
        else
        {
            _PlaneData = JsonConvert.DeserializeObject<PlaneData>(planeDataJson);
        }

        if (!isScene)
        {
            if (!StaticHolder.IsInSimulation && !StaticHolder.isEditorToFly && !StaticHolder.isFromHanger && !StaticHolder.isFromNewHanger)
            {
                // The base path depends on SelectMenuManage.clientType: 1 selects one server and
                // any other value the other. The PlaneData texture paths are appended exactly as
                // stored.
                string serverpath = "";
                if (SelectMenuManage.clientType == 1)
                {
                    serverpath = "https://studio.example/dev-api";
                }
                else
                {
                    serverpath = "https://service.example/dev-api";
                }
                print(serverpath + "serverpath");
                // LoadTexture drops empty paths, so a missing texture path in PlaneData leaves
                // that slot as it is.
                LoadTexture(serverpath + _PlaneData.planeTexture01, 0);
                LoadTexture(serverpath + _PlaneData.planeTexture02, 1);
                LoadTexture(serverpath + _PlaneData.planeTexture03, 2);
                LoadTexture(serverpath + _PlaneData.planeTexture04, 3);
            }
            else
            {
                LoadLocalTextures();
            }
        }
        else
        {
            LoadLocalTextures();
        }

        InitAircraftPhysicsConnects();
    }
    /// <summary>
    /// Loads color01 to color04 from StreamingAssets/AircraftTexture, trying .png, .jpg, .jpeg and
    /// then the bare name, in that order. The first file that decodes wins. For example, if
    /// color02.png is absent and color02.jpg exists, slot 1 gets the jpg. A file that exists but
    /// fails to decode or throws is logged, and the next extension is tried.
    /// </summary>
    private void LoadLocalTextures()
    {
        // 构建本地路径 - 确保路径正确
        string texturePath = "";
        // 检查路径是否正确
        texturePath = Application.streamingAssetsPath + "/AircraftTexture/";
        print("texturePath:" + texturePath); // 确保这个路径有效

        // 加载4张贴图的本地文件
        string[] textureNames = { "color01", "color02", "color03", "color04" };

        // 支持的图片扩展名
        string[] extensions = { ".png", ".jpg", ".jpeg", "" };

        // The loop stops at the smaller of four and TexturesList.Count. planeProtoTypes[i] is
        // indexed without a check, so it needs at least as many entries.
        for (int i = 0; i < textureNames.Length && i < TexturesList.Count; i++)
        {
            bool loaded = false;

            // 尝试所有可能的扩展名
            foreach (string ext in extensions)
            {
                string filePath = texturePath + textureNames[i] + ext;
                if (System.IO.File.Exists(filePath))
                {
                    Debug.Log("开始加载本地贴图: " + filePath);

                    try
                    {
                        // 直接读取文件字节
                        byte[] fileData = System.IO.File.ReadAllBytes(filePath);
                        // The 2×2 size is only a starting size; LoadImage resizes the texture to
                        // the decoded image's dimensions.
                        Texture2D tex = new Texture2D(2, 2);

                        // 加载图片数据到纹理
                        if (ImageConversion.LoadImage(tex, fileData))
                        {
                            // 正确赋值到列表
                            TexturesList[i] = tex;
                            SetMeshTexture(planeProtoTypes[i], TexturesList[i]);
                            // Inner prototypes are painted only in scene mode, and only when slot
                            // i exists in the inner list.
                            if (isScene)
                            {
                                if (planeProtoTypes_inner.Count > i)
                                {
                                    SetMeshTexture(planeProtoTypes_inner[i], TexturesList[i]);
                                }
                            }
                            loaded = true;
                            Debug.Log("成功加载本地贴图: " + filePath);
                            break;
                        }
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogWarning("加载贴图失败: " + filePath + ", 错误: " + e.Message);
                    }
                }
            }

            // Reached when no extension produced a decoded image. The slot keeps its previous
            // texture.
            if (!loaded)
            {
                Debug.LogWarning("找不到贴图文件: " + textureNames[i] + " (尝试了多种扩展名)");
            }
        }
    }
    /// <summary>
    /// Applies saved local transforms to the shown parts. Then, for every prototype rather than
    /// just the selected one, it fits BoxColliders and writes AeroSurface aspect ratio and chord.
    /// Areas and the static aspect-ratio totals come only from the selected indices.
    /// </summary>
    void CheckAndAujustData()
    {
        // offset is added to each saved y. At 0 the saved position passes through unchanged.
        float offset = 0;
        if (_PlaneData.moduleIndex.BodyIndex > -1)
        {
            PlaneBody.transform.localPosition = new Vector3(_PlaneData.PlaneBody.localPosition.x, _PlaneData.PlaneBody.localPosition.y + offset, _PlaneData.PlaneBody.localPosition.z);
            PlaneBody.transform.localRotation = _PlaneData.PlaneBody.localRotation;
            PlaneBody.transform.localScale = _PlaneData.PlaneBody.localScale;
        }
        if (_PlaneData.moduleIndex.LeftWingIndex > -1)
        {
            LeftWing.transform.localPosition = new Vector3(_PlaneData.LeftWing.localPosition.x, _PlaneData.LeftWing.localPosition.y + offset, _PlaneData.LeftWing.localPosition.z);
            LeftWing.transform.localRotation = _PlaneData.LeftWing.localRotation;
            LeftWing.transform.localScale = _PlaneData.LeftWing.localScale;
        }
        if (_PlaneData.moduleIndex.RightWingIndex > -1)
        {
            RightWing.transform.localPosition = new Vector3(_PlaneData.RightWing.localPosition.x, _PlaneData.RightWing.localPosition.y + offset, _PlaneData.RightWing.localPosition.z);
            RightWing.transform.localRotation = _PlaneData.RightWing.localRotation;
            RightWing.transform.localScale = _PlaneData.RightWing.localScale;
        }
        if (_PlaneData.moduleIndex.TailHLIndex > -1)
        {
            Tail_H_L.transform.localPosition = new Vector3(_PlaneData.Tail_H_L.localPosition.x, _PlaneData.Tail_H_L.localPosition.y + offset, _PlaneData.Tail_H_L.localPosition.z);
            Tail_H_L.transform.localRotation = _PlaneData.Tail_H_L.localRotation;
            Tail_H_L.transform.localScale = _PlaneData.Tail_H_L.localScale;


        }
        if (_PlaneData.moduleIndex.TailHRIndex > -1)
        {
            Tail_H_R.transform.localPosition = new Vector3(_PlaneData.Tail_H_R.localPosition.x, _PlaneData.Tail_H_R.localPosition.y + offset, _PlaneData.Tail_H_R.localPosition.z);
            Tail_H_R.transform.localRotation = _PlaneData.Tail_H_R.localRotation;
            Tail_H_R.transform.localScale = _PlaneData.Tail_H_R.localScale;

        }

        if (_PlaneData.moduleIndex.TailVIndex > -1)
        {
            Tail_V.transform.localPosition = new Vector3(_PlaneData.Tail_V.localPosition.x, _PlaneData.Tail_V.localPosition.y + offset, _PlaneData.Tail_V.localPosition.z);
            Tail_V.transform.localRotation = _PlaneData.Tail_V.localRotation;
            Tail_V.transform.localScale = _PlaneData.Tail_V.localScale;
        }
        for (int i = 0; i < planeProtoTypes.Count; i++)
        {
            // Hides the body's first child and re-enables its capsule colliders for every
            // prototype, the hidden ones included.
            planeProtoTypes[i].PlaneBody.GetChild(0).gameObject.SetActive(false);
            foreach (var item in planeProtoTypes[i].PlaneBody.transform.GetComponents<CapsuleCollider>())
            {
                item.enabled = true;
            }


            // AddComponent<BoxCollider> on an object with a MeshFilter sizes the box to the mesh
            // bounds, which are then rounded to three decimals. The aileron aspect ratio is x size
            // × x scale / z size / 2.1 × 1.1 / z scale; the flap uses × 1.0. Example with sizes 4
            // and 1 and scales of 1: aileron 2.095 rounds to 2.10, flap 1.90, chord 1 / 1.2 rounds
            // to 0.83.
            BoxCollider boxCollider1 = planeProtoTypes[i].LeftWing.gameObject.AddComponent<BoxCollider>();
            boxCollider1.center = RoundVector3(boxCollider1.center);
            boxCollider1.size = RoundVector3(boxCollider1.size);
            planeProtoTypes[i].LeftWing.transform.Find("Aileron_L").GetComponent<AeroSurface>().Config.aspectRatio =
            (float)Math.Round(boxCollider1.size.x * planeProtoTypes[i].LeftWing.transform.localScale.x / boxCollider1.size.z / 2.1f * 1.1f / planeProtoTypes[i].LeftWing.transform.localScale.z, 2);
            planeProtoTypes[i].LeftWing.transform.Find("Aileron_L").GetComponent<AeroSurface>().Config.chord =
            (float)Math.Round(boxCollider1.size.z * planeProtoTypes[i].LeftWing.transform.localScale.z / chordFact, 2);
            planeProtoTypes[i].LeftWing.transform.Find("Flap_L").GetComponent<AeroSurface>().Config.aspectRatio =
            (float)Math.Round(boxCollider1.size.x * planeProtoTypes[i].LeftWing.transform.localScale.x / boxCollider1.size.z / 2.1f * 1.0f / planeProtoTypes[i].LeftWing.transform.localScale.z, 2);
            planeProtoTypes[i].LeftWing.transform.Find("Flap_L").GetComponent<AeroSurface>().Config.chord =
            (float)Math.Round(boxCollider1.size.z * planeProtoTypes[i].LeftWing.transform.localScale.z / chordFact, 2);
            // Only the selected left wing sets the static total. In the example above, 2.10 + 1.90
            // = 4.00.
            if (_PlaneData.moduleIndex.LeftWingIndex == i) totalAspectRatioL = planeProtoTypes[i].LeftWing.transform.Find("Aileron_L").GetComponent<AeroSurface>().Config.aspectRatio + planeProtoTypes[i].LeftWing.transform.Find("Flap_L").GetComponent<AeroSurface>().Config.aspectRatio;

            // The right wing mirrors the left-wing arithmetic and feeds totalAspectRatioR.
            BoxCollider boxCollider2 = planeProtoTypes[i].RightWing.gameObject.AddComponent<BoxCollider>();
            boxCollider2.center = RoundVector3(boxCollider2.center);
            boxCollider2.size = RoundVector3(boxCollider2.size);
            planeProtoTypes[i].RightWing.transform.Find("Aileron_R").GetComponent<AeroSurface>().Config.aspectRatio =
            (float)Math.Round(boxCollider2.size.x * planeProtoTypes[i].RightWing.transform.localScale.x / boxCollider2.size.z / 2.1f * 1.1f / planeProtoTypes[i].RightWing.transform.localScale.z, 2);
            planeProtoTypes[i].RightWing.transform.Find("Aileron_R").GetComponent<AeroSurface>().Config.chord =
            (float)Math.Round(boxCollider2.size.z * planeProtoTypes[i].RightWing.transform.localScale.z / chordFact, 2);
            planeProtoTypes[i].RightWing.transform.Find("Flap_R").GetComponent<AeroSurface>().Config.aspectRatio =
            (float)Math.Round(boxCollider2.size.x * planeProtoTypes[i].RightWing.transform.localScale.x / boxCollider2.size.z / 2.1f * 1.0f / planeProtoTypes[i].RightWing.transform.localScale.z, 2);
            planeProtoTypes[i].RightWing.transform.Find("Flap_R").GetComponent<AeroSurface>().Config.chord =
            (float)Math.Round(boxCollider2.size.z * planeProtoTypes[i].RightWing.transform.localScale.z / chordFact, 2);
            if (_PlaneData.moduleIndex.RightWingIndex == i) totalAspectRatioR = planeProtoTypes[i].RightWing.transform.Find("Aileron_R").GetComponent<AeroSurface>().Config.aspectRatio + planeProtoTypes[i].RightWing.transform.Find("Flap_R").GetComponent<AeroSurface>().Config.aspectRatio;


            // The horizontal tail aspect ratio is scaled span over scaled depth, without the 2.1
            // and 1.1 factors. Example: x 2, z 0.5 and scales of 1 give 4.00, with chord 0.5 / 1.2
            // rounding to 0.42.
            BoxCollider boxCollider3 = planeProtoTypes[i].Tail_H_L.gameObject.AddComponent<BoxCollider>();
            boxCollider3.center = RoundVector3(boxCollider3.center);
            boxCollider3.size = RoundVector3(boxCollider3.size);
            planeProtoTypes[i].Tail_H_L.transform.Find("Tail_H_L").GetComponent<AeroSurface>().Config.aspectRatio =
                (float)Math.Round(boxCollider3.size.x * planeProtoTypes[i].Tail_H_L.transform.localScale.x /
                (boxCollider3.size.z * planeProtoTypes[i].Tail_H_L.localScale.z), 2);
            planeProtoTypes[i].Tail_H_L.transform.Find("Tail_H_L").GetComponent<AeroSurface>().Config.chord =
            (float)Math.Round(boxCollider3.size.z * planeProtoTypes[i].Tail_H_L.localScale.z / chordFact, 2);

            if (_PlaneData.moduleIndex.TailHLIndex == i)
            {
                // Tail area = root mesh width × lossy x × child(1).child(0) mesh depth × lossy z,
                // so lossyScale brings in parent scaling. Example: 2 × 1 × 0.5 × 1 = 1.
                planeTailAreaL = planeProtoTypes[i].Tail_H_L.GetComponent<MeshFilter>().mesh.bounds.size.x * planeProtoTypes[i].Tail_H_L.transform.lossyScale.x *
                planeProtoTypes[i].Tail_H_L.transform.GetChild(1).GetChild(0).GetComponent<MeshFilter>().mesh.bounds.size.z * planeProtoTypes[i].Tail_H_L.transform.lossyScale.z;
                print("planeTailAreaL:" + planeTailAreaL);
            }
            BoxCollider boxCollider4 = planeProtoTypes[i].Tail_H_R.gameObject.AddComponent<BoxCollider>();
            boxCollider4.center = RoundVector3(boxCollider4.center);
            boxCollider4.size = RoundVector3(boxCollider4.size);
            planeProtoTypes[i].Tail_H_R.transform.Find("Tail_H_R").GetComponent<AeroSurface>().Config.aspectRatio =
                (float)Math.Round(boxCollider4.size.x * planeProtoTypes[i].Tail_H_R.transform.localScale.x /
                (boxCollider4.size.z * planeProtoTypes[i].Tail_H_R.transform.localScale.z), 2);
            planeProtoTypes[i].Tail_H_R.transform.Find("Tail_H_R").GetComponent<AeroSurface>().Config.chord =
            (float)Math.Round(boxCollider4.size.z * planeProtoTypes[i].Tail_H_R.transform.localScale.z / chordFact, 2);
            // The vertical tail gets a fitted, rounded collider but no aspect ratio or chord here.
            BoxCollider boxCollider5 = planeProtoTypes[i].Tail_V.gameObject.AddComponent<BoxCollider>();
            boxCollider5.center = RoundVector3(boxCollider5.center);
            boxCollider5.size = RoundVector3(boxCollider5.size);



            if (_PlaneData.moduleIndex.TailHRIndex == i)
            {
                planeTailAreaR = planeProtoTypes[i].Tail_H_R.GetComponent<MeshFilter>().mesh.bounds.size.x * planeProtoTypes[i].Tail_H_R.transform.lossyScale.x *
                planeProtoTypes[i].Tail_H_R.transform.GetChild(1).GetChild(0).GetComponent<MeshFilter>().mesh.bounds.size.z * planeProtoTypes[i].Tail_H_R.transform.lossyScale.z;
            }
            if (_PlaneData.moduleIndex.LeftWingIndex == i)
            {
                // Wing area uses the same width × depth product as the tails, taken from the
                // selected index only.
                planeAreaL = planeProtoTypes[i].LeftWing.GetComponent<MeshFilter>().mesh.bounds.size.x *
                planeProtoTypes[i].LeftWing.transform.lossyScale.x * planeProtoTypes[i].LeftWing.transform.GetChild(1).GetChild(0).GetComponent<MeshFilter>().mesh.bounds.size.z *
                planeProtoTypes[i].LeftWing.transform.lossyScale.z;
            }
            if (_PlaneData.moduleIndex.RightWingIndex == i)
            {
                planeAreaR = planeProtoTypes[i].RightWing.GetComponent<MeshFilter>().mesh.bounds.size.x * planeProtoTypes[i].RightWing.transform.lossyScale.x * planeProtoTypes[i].RightWing.transform.GetChild(1).GetChild(0).GetComponent<MeshFilter>().mesh.bounds.size.z *
            planeProtoTypes[i].RightWing.transform.lossyScale.z;
            }


        }
        // The coroutine runs its first step only after the next physics step, which is after this
        // method has returned.
        StartCoroutine(AujustPoles());
        float m1 = 0, m2, m3, mAll;
        // zhanxianbi = (body width + left width + right width)² / (left width × depth + right
        // width × depth). Example: widths 1, 4 and 4 with depths of 1 give 81 / 8 = 10.125. It
        // reads the current part fields, so those must reference objects even when an index is -1.
        m1 = GetSize(PlaneBody.transform).x;
        m2 = GetSize(LeftWing.transform).x;
        m3 = GetSize(RightWing.transform).x;
        mAll = m1 + m2 + m3;
        float area1 = LeftWing.transform.lossyScale.z * LeftWing.transform.GetChild(1).GetChild(0).GetComponent<MeshFilter>().mesh.bounds.size.z;
        float area2 = RightWing.transform.lossyScale.z * RightWing.transform.GetChild(1).GetChild(0).GetComponent<MeshFilter>().mesh.bounds.size.z;
        float meanArea = (area1 + area2) / 2;
        float wideArea = GetSize(LeftWing.transform).x * GetSize(LeftWing.transform).z + GetSize(RightWing.transform).x * GetSize(RightWing.transform).z;
        AircraftPhysics.zhanxianbi = mAll * mAll / wideArea;
        print("zhanxianbi:" + AircraftPhysics.zhanxianbi);

    }
    /// <summary>
    /// Returns world size as mesh bounds × lossyScale. For the four wing and tail names checked
    /// here, y and z instead come from the mesh at child(1).child(0), while x stays from the root
    /// mesh.
    /// </summary>
    public Vector3 GetSize(Transform tr)
    {
        // 计算物体本身尺寸
        Vector3 size1 = tr.GetComponent<MeshFilter>().mesh.bounds.size;
        float x = size1.x * tr.lossyScale.x;
        float y = size1.y * tr.lossyScale.y;
        float z = size1.z * tr.lossyScale.z;
        if (tr.name.Equals("左机翼") || tr.name.Equals("右机翼") || tr.name.Equals("左尾翼") || tr.name.Equals("右尾翼"))
        {
            if (tr.GetChild(1) != null)
            {
                Vector3 size = tr.GetChild(1).GetChild(0).GetComponent<MeshFilter>().mesh.bounds.size;
                y = size.y * tr.lossyScale.y;
                z = size.z * tr.lossyScale.z;
            }
        }
        // 返回世界尺寸（已考虑缩放）
        return new Vector3(x, y, z);
    }

    private void LateUpdate()
    {
    }



    #region 后续需增加修正接点的方法
    /// <summary>
    /// 部分模型存在模型大于移动点 需加入该方法
    /// </summary>
    public IEnumerator AujustPoles()
    {
        // Waits one physics step so the colliders and transforms set by CheckAndAujustData are in
        // place. CheckTouchDistance.AujustPole then runs on each active outer body and wing.
        print("AujustPoles");
        yield return new WaitForFixedUpdate();
        if (PlaneBody != null && PlaneBody.activeInHierarchy)
            PlaneBody.transform.Find("CubeJ").GetComponent<CheckTouchDistance>().AujustPole();
        if (LeftWing != null && LeftWing.activeInHierarchy)
            LeftWing.transform.Find("CubeJ").GetComponent<CheckTouchDistance>().AujustPole();
        if (RightWing != null && RightWing.activeInHierarchy)
            RightWing.transform.Find("CubeJ").GetComponent<CheckTouchDistance>().AujustPole();
        //前括
        if (planeProtoTypes_inner.Count > 0)
        {
            // The inner body, wings and vertical tail copy the outer part's current local
            // position, so they follow the adjustment just made. The horizontal tails take the
            // saved position. Rotation and scale always come from PlaneData. PlaneBodyIn is used
            // without a null check, so a non-empty inner list needs a shown body.
            PlaneBodyIn.transform.localPosition = PlaneBody.transform.localPosition;
            print(PlaneBodyIn.transform.localPosition.ToString() + "----" + PlaneBody.transform.localPosition.ToString());
            PlaneBodyIn.transform.localRotation = _PlaneData.PlaneBody.localRotation;
            PlaneBodyIn.transform.localScale = _PlaneData.PlaneBody.localScale;
        }
        if (planeProtoTypes_inner.Count > 0)
        {
            try
            {
                LeftWingIn.transform.localPosition = LeftWing.transform.localPosition;
                LeftWingIn.transform.localRotation = _PlaneData.LeftWing.localRotation;
                LeftWingIn.transform.localScale = _PlaneData.LeftWing.localScale;
                // Each wing copy sits in its own try block, so a missing inner wing or named child
                // skips only that wing. On the inner wing, the named child under Cube is hidden.
                LeftWingIn.transform.Find("Cube").Find("左机翼_2").gameObject.SetActive(false);
            }
            catch { }

        }
        if (planeProtoTypes_inner.Count > 0)
        {
            try
            {
                RightWingIn.transform.localPosition = RightWing.transform.localPosition;
                RightWingIn.transform.localRotation = _PlaneData.RightWing.localRotation;
                RightWingIn.transform.localScale = _PlaneData.RightWing.localScale;
                RightWingIn.transform.Find("Cube").Find("右机翼_2").gameObject.SetActive(false);
            }
            catch
            {

            }
        }
        if (planeProtoTypes_inner.Count > 0)
        {
            if (Tail_H_LIn != null)
            {
                Tail_H_LIn.transform.localPosition = _PlaneData.Tail_H_L.localPosition;
                Tail_H_LIn.transform.localRotation = _PlaneData.Tail_H_L.localRotation;
                Tail_H_LIn.transform.localScale = _PlaneData.Tail_H_L.localScale;
            }
        }
        if (planeProtoTypes_inner.Count > 0)
        {
            if (Tail_H_RIn != null)
            {
                Tail_H_RIn.transform.localPosition = _PlaneData.Tail_H_R.localPosition;
                Tail_H_RIn.transform.localRotation = _PlaneData.Tail_H_R.localRotation;
                Tail_H_RIn.transform.localScale = _PlaneData.Tail_H_R.localScale;
            }
        }
        if (planeProtoTypes_inner.Count > 0)
        {
            if (Tail_VIn != null)
            {
                Tail_VIn.transform.localPosition = Tail_V.transform.localPosition;
                Tail_VIn.transform.localRotation = _PlaneData.Tail_V.localRotation;
                Tail_VIn.transform.localScale = _PlaneData.Tail_V.localScale;
            }
        }
        // Inner parts get the same pole adjustment after they are aligned, then position
        // correction runs again.
        if (PlaneBodyIn != null && PlaneBodyIn.activeInHierarchy)
            PlaneBodyIn.transform.Find("CubeJ").GetComponent<CheckTouchDistance>().AujustPole();
        if (LeftWingIn != null && LeftWingIn.activeInHierarchy)
            LeftWingIn.transform.Find("CubeJ").GetComponent<CheckTouchDistance>().AujustPole();
        if (RightWingIn != null && RightWingIn.activeInHierarchy)
            RightWingIn.transform.Find("CubeJ").GetComponent<CheckTouchDistance>().AujustPole();
        if (resurePosition != null)
        {

            resurePosition.DelayStart();
        }
        // A second physics step passes before clipping is switched on. Each controller's first
        // clipping plane is the limits entry at BodyIndex, so every limits list must be longer
        // than the largest body index used.
        yield return new WaitForFixedUpdate();
        //前扩，后括
        if (leftWingmultiPlaneClippingControllers.Count > 0)
        {
            for (int i = 0; i < leftWingmultiPlaneClippingControllers.Count; i++)
            {
                leftWingmultiPlaneClippingControllers[i].enabled = true;
                leftWingmultiPlaneClippingControllers[i].clippingPlanes[0].planeTransform = leftWinglimits[_PlaneData.moduleIndex.BodyIndex].transform;
            }
        }
        if (rightWingmultiPlaneClippingControllers.Count > 0)
        {
            for (int i = 0; i < rightWingmultiPlaneClippingControllers.Count; i++)
            {
                rightWingmultiPlaneClippingControllers[i].enabled = true;
                rightWingmultiPlaneClippingControllers[i].clippingPlanes[0].planeTransform = rightWinglimits[_PlaneData.moduleIndex.BodyIndex].transform;
            }
        }
        if (InnerleftWingmultiPlaneClippingControllers.Count > 0)
        {
            for (int i = 0; i < InnerleftWingmultiPlaneClippingControllers.Count; i++)
            {
                InnerleftWingmultiPlaneClippingControllers[i].enabled = true;
                InnerleftWingmultiPlaneClippingControllers[i].clippingPlanes[0].planeTransform = InnerleftWinglimits[_PlaneData.moduleIndex.BodyIndex].transform;
            }
        }
        if (InnerrightWingmultiPlaneClippingControllers.Count > 0)
        {
            for (int i = 0; i < InnerrightWingmultiPlaneClippingControllers.Count; i++)
            {
                InnerrightWingmultiPlaneClippingControllers[i].enabled = true;
                InnerrightWingmultiPlaneClippingControllers[i].clippingPlanes[0].planeTransform = InnerrightWinglimits[_PlaneData.moduleIndex.BodyIndex].transform;
            }
        }
    }
    #endregion
    #region 显示机体对于位置
    /// <summary>
    /// Activates one part of the prototype at index and makes it the current part. The body also
    /// shows the front gear children, and each wing shows its side's gear and wheel. Non-body parts
    /// return on a negative index, but the body relies on its caller's check. Values outside the
    /// six parts, such as Thrust, match no branch and do nothing.
    /// </summary>
    void ShowPlanePart(int index, PlaneUnitType put)
    {
        if (put == PlaneUnitType.PlaneBody)
        {
            planeProtoTypes[index].PlaneBody.gameObject.SetActive(true);
            PlaneBody = planeProtoTypes[index].PlaneBody.gameObject;
            planeProtoTypes[index].proto_type_root.Find("起落架_前").gameObject.SetActive(true);
            planeProtoTypes[index].proto_type_root.Find("前轮").gameObject.SetActive(true);
            if (planeProtoTypes_inner.Count > 0)
            {
                planeProtoTypes_inner[index].PlaneBody.gameObject.SetActive(true);
                PlaneBodyIn = planeProtoTypes_inner[index].PlaneBody.gameObject;
            }
        }
        else if (put == PlaneUnitType.LeftWing)
        {
            if (index < 0)
            {
                return;
            }
            planeProtoTypes[index].LeftWing.gameObject.SetActive(true);
            LeftWing = planeProtoTypes[index].LeftWing.gameObject;
            planeProtoTypes[index].proto_type_root.Find("起落架_左").gameObject.SetActive(true);
            planeProtoTypes[index].proto_type_root.Find("左轮").gameObject.SetActive(true);
            if (planeProtoTypes_inner.Count > 0)
            {
                planeProtoTypes_inner[index].LeftWing.gameObject.SetActive(true);
                LeftWingIn = planeProtoTypes_inner[index].LeftWing.gameObject;
            }
        }
        else if (put == PlaneUnitType.RightWing)
        {
            if (index < 0)
            {
                return;
            }
            planeProtoTypes[index].RightWing.gameObject.SetActive(true);
            RightWing = planeProtoTypes[index].RightWing.gameObject;
            planeProtoTypes[index].proto_type_root.Find("起落架_右").gameObject.SetActive(true);
            planeProtoTypes[index].proto_type_root.Find("右轮").gameObject.SetActive(true);
            if (planeProtoTypes_inner.Count > 0)
            {
                planeProtoTypes_inner[index].RightWing.gameObject.SetActive(true);
                RightWingIn = planeProtoTypes_inner[index].RightWing.gameObject;
            }
        }
        else if (put == PlaneUnitType.TailHL)
        {
            if (index < 0)
            {
                return;
            }
            planeProtoTypes[index].Tail_H_L.gameObject.SetActive(true);
            Tail_H_L = planeProtoTypes[index].Tail_H_L.gameObject;
            if (planeProtoTypes_inner.Count > 0)
            {
                planeProtoTypes_inner[index].Tail_H_L.gameObject.SetActive(true);
                Tail_H_LIn = planeProtoTypes_inner[index].Tail_H_L.gameObject;
            }
        }
        else if (put == PlaneUnitType.TailHR)
        {
            if (index < 0)
            {
                return;
            }
            planeProtoTypes[index].Tail_H_R.gameObject.SetActive(true);
            Tail_H_R = planeProtoTypes[index].Tail_H_R.gameObject;
            if (planeProtoTypes_inner.Count > 0)
            {
                planeProtoTypes_inner[index].Tail_H_R.gameObject.SetActive(true);
                Tail_H_RIn = planeProtoTypes_inner[index].Tail_H_R.gameObject;
            }
        }
        else if (put == PlaneUnitType.TailV)
        {
            if (index < 0)
            {
                return;
            }
            planeProtoTypes[index].Tail_V.gameObject.SetActive(true);
            Tail_V = planeProtoTypes[index].Tail_V.gameObject;
            if (planeProtoTypes_inner.Count > 0)
            {
                planeProtoTypes_inner[index].Tail_V.gameObject.SetActive(true);
                Tail_VIn = planeProtoTypes_inner[index].Tail_V.gameObject;
            }
        }
    }
    #endregion
    #region 与绘画数据关联
    void AddPaintTexture()
    {
        // Copies the body's shared material array into its material array. Nothing happens when
        // the body has no Renderer.
        Renderer renderer = PlaneBody.GetComponent<Renderer>();
        if (renderer != null)
        {
            var materials = renderer.sharedMaterials;
            renderer.materials = materials;
        }
    }
    #endregion
    /// <summary>
    /// 对飞机材质进行赋值
    /// </summary>

    private void SetMeshTexture(PlaneProtoType _ProtoTypeRoot, Texture2D texture2D)
    {

        // Reading .material gives each renderer its own material instance, so the texture change
        // affects only this prototype. Every listed child must exist with a MeshRenderer. On the
        // vertical tail, the renderer sits on the second child itself rather than on its
        // grandchild.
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

    private void OnGoBackToEditor()
    {
        // Needs PlaneDataManager.Instance to exist when called.
        PlaneDataManager.Instance.isBackToEditor = true;
    }
    /// <summary>
    /// Returns the largest component; for example, (1, 5, 3) gives 5.
    /// </summary>
    float getMaxVectorValue(Vector3 v)
    {
        float x = v.x;
        if (x < v.y)
        {
            x = v.y;
        }
        if (x < v.z)
        {
            x = v.z;
        }
        return x;
    }


    #region 加载网络贴图
    /// <summary>
    /// Queues the request instead of starting it, so requests run one at a time in the order they
    /// were added. Empty urls are dropped. The closure captures url and pathIndex.
    /// </summary>
    public void LoadTexture(string url, int pathIndex)
    {
        if (string.IsNullOrEmpty(url))
        {
            return;
        }
        _downLoadAction.Add(() =>
        {
            StartCoroutine(StartLoadTexture(url, pathIndex));
        });
    }
    /// <summary>
    /// Only one request runs at a time, so the queue head is always this request's action. An HTTP
    /// or network error logs, removes the head and clears the flag. On success, slots 0 to 3
    /// receive the texture, while other indices apply nothing but still advance the queue. Scene
    /// mode also paints planeProtoTypes_inner, which must contain that slot.
    /// </summary>
    IEnumerator StartLoadTexture(string url, int pathIndex)
    {
        using (UnityWebRequest request = UnityWebRequestTexture.GetTexture(url))
        {
            yield return request.SendWebRequest();
            if (request.isHttpError || request.isNetworkError)
            {
                Debug.Log(request.error);
                _downLoadAction.RemoveAt(0);
                isDownLoad = false;
            }
            else
            {
                try
                {
                    Texture2D texture = DownloadHandlerTexture.GetContent(request);
                    if (pathIndex == 0)
                    {
                        TexturesList[0] = texture;
                        SetMeshTexture(planeProtoTypes[0], TexturesList[0]);
                        if (isScene)
                        {
                            SetMeshTexture(planeProtoTypes_inner[0], TexturesList[0]);
                        }
                    }
                    else if (pathIndex == 1)
                    {
                        TexturesList[1] = texture;
                        SetMeshTexture(planeProtoTypes[1], TexturesList[1]);
                        if (isScene)
                        {
                            SetMeshTexture(planeProtoTypes_inner[1], TexturesList[1]);
                        }
                    }
                    else if (pathIndex == 2)
                    {
                        TexturesList[2] = texture;
                        SetMeshTexture(planeProtoTypes[2], TexturesList[2]);
                        if (isScene)
                        {
                            SetMeshTexture(planeProtoTypes_inner[2], TexturesList[2]);
                        }
                    }
                    else if (pathIndex == 3)
                    {
                        TexturesList[3] = texture;
                        SetMeshTexture(planeProtoTypes[3], TexturesList[3]);
                        if (isScene)
                        {
                            SetMeshTexture(planeProtoTypes_inner[3], TexturesList[3]);
                        }
                    }
                    // Frees assets that are no longer referenced, which can include the texture
                    // this slot held before.
                    Resources.UnloadUnusedAssets();
                    _downLoadAction.RemoveAt(0);
                    isDownLoad = false;
                }
                catch (Exception)
                {

                }
            }
        }
    }
    #endregion

    /// <summary>
    /// Rounds each component to three decimals by formatting and parsing again. Example: 1.23456
    /// becomes "1.235" and then 1.235.
    /// </summary>
    private Vector3 RoundVector3(Vector3 vec)
    {
        float x = float.Parse(vec.x.ToString("0.000"));
        float y = float.Parse(vec.y.ToString("0.000"));
        float z = float.Parse(vec.z.ToString("0.000"));
        return new Vector3(x, y, z);
    }

    /// <summary>
    /// Runs the head action without removing it. StartLoadTexture removes it when the request
    /// finishes, so the head stays in place while isDownLoad is true.
    /// </summary>
    void checkDownloadquene()
    {
        if (isDownLoad)
        {
            return;
        }
        if (_downLoadAction.Count > 0)
        {
            isDownLoad = true;
            _downLoadAction[0]();
        }
    }
}
/// <summary>
/// Many names share a value, so converting a number back gives one of several names. Value
/// comparisons, such as those in ShowPlanePart, work with any alias. Thrust is 6, past the six part
/// values.
/// </summary>
public enum PlaneUnitType
{
    PlaneBody,
    LeftWing,
    RightWing,
    TailHL,
    TailHR,
    TailV,
    // 其他脚本中的写法（同值别名）
    Body = PlaneBody, Tail_H_L = TailHL, Tail_H_R = TailHR, Tail_V = TailV,
    TypeBody = PlaneBody, typeLeftWing = LeftWing, typeRightWing = RightWing, TypeTailH_L = TailHL, typeTailH_R = TailHR, TypeTailV = TailV,
    LeftTail = TailHL, RightTail = TailHR, VerticalTail = TailV,
    BODY = PlaneBody, LWING = LeftWing, RWING = RightWing, LTAIL = TailHL, RTAIL = TailHR, VTAIL = TailV, Tail = TailV,
    机身 = PlaneBody, 左翼 = LeftWing, 右翼 = RightWing, 尾翼 = TailHL, 右垂尾 = TailHR, 尾垂 = TailV,
    Thrust = 6, thrust = Thrust, 发动机 = Thrust
}
