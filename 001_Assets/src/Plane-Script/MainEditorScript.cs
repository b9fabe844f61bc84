/*
 * Sets up the aircraft editor screen: it holds Inspector references to part buttons, part
 * transforms, colour panels, textures and audio, and prepares them when the scene loads. In the
 * "EditPlane" scene, Awake first moves each of four models' "AddWeight" child along z to a stored
 * value. It then wires the AI button to the chat panel and resets the run-once flags. When the
 * PlaneDataManager singleton exists, Awake either restores a plane handed back to the editor, with
 * its four textures, or starts a fresh PlaneData. It then requests hangar data and custom colours
 * for the active network version. OnEnable restores time scale and volume.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Newtonsoft.Json;
using RuntimeHandle;
using DG.Tweening;
using System;
using UnityEngine.SceneManagement;
using System.Linq;
using com.Tivadar.Best.HTTP;
using TMPro;
using ZXing;
using ZXing.Common;
using UnityEngine.Video;


public partial class MainEditorScript : MonoBehaviour
{
    
    //UI 在飞行中显示界面的Text
    public Text UserTextName;
    public GameObject thumbnailCamera;
    //UI物体的节点
    public Transform UIroot;
    //各个零件
    //机身
    public Button PlaneBodyBtn;
    //左翅膀
    public Button LeftWingBtn;
    //右翅膀
    public Button RightWinBtn;
    //左尾翼
    public Button Tail_H_LBtn;
    //右尾翼
    public Button Tail_H_RBtn;
    //垂直尾翼
    public Button Tail_VBtn;
    //推进器
    public Button ThrustBtn;
    //推进器
    public Button ThrustBtn1;
    //螺旋桨转速
    public Dropdown dpdn;
    //移动零件
    public Button MoveBtn;
    //旋转零件
    public Button RotateBtn;
    //缩放零件
    public Button ScaleBtn;
    //所有零件归位
    public Button ToZeroBtn;
    public Button FinishBtn;
    //显示或隐藏零件
    public Button ShowDemoBtn;
    public Button ShowPlaneBodyBtn;
    public Button ShowLeftWingBtn;
    public Button ShowRightWinBtn;
    public Button ShowTail_H_LBtn;
    public Button ShowTail_H_RBtn;
    public Button ShowTail_VBtn;
    //编辑状态的存储恢复操作，撤销按钮
    public Button UndoButton;
    //编辑状态的存储恢复操作，恢复按钮
    public Button RedoButton;
    //编辑状态的存储恢复操作，清空所有记录
    public Button ClearStepsButton;
    //撤销涂色
    public Button UndoColorButton;
    //恢复涂色
    public Button RedoColorButton;
    //清除所有
    public Button ClearColorButton;
    //绘制的按钮
    public Button DrawModelBtn;
    //绘制的隐藏物体
    public GameObject aircraftPart;
    //回到正常绘制的按钮
    public Button NormalModelBtn;
    //右上角关闭按钮
    public Button CloseButton;
    //回到样式设计界面的按钮
    public Button ReturnButton1;
    //回到航空模型库选择界面的按钮
    public Button ReturnButton2;

    public GameObject WarningTitle;
    //页面左上角的零件文字显示
    public Text titleText;
    [SerializeField] public bool isPBinited;
    [SerializeField] public bool isLWinited;
    [SerializeField] public bool isRWinited;
    [SerializeField] public bool isTHLinited;
    [SerializeField] public bool isTHRinited;
    [SerializeField] public bool isTVinited;
    //换色面板
    public GameObject ColorPanel;
    public GameObject TipsPanel;
    public GameObject SelectPowerPanel;
    public GameObject ParameterPanel;
    //比赛计时显示面板
    public GameObject ContestTimerPanel;
    //比赛倒计时显示文本
    public Text ContestTimerText;
    //比赛时间到了提示窗口
    public GameObject ContestTimeUpPanel;
    public Button ContestTimeUpConfirmBtn;

    // 在Inspector面板中添加一个公共变量来引用Image组件
    public Image ContestTimerImage;

    public RuntimeTransformHandle rth;
    public bool isHaveConnectError;
    public bool isHaveAngleError;
    public bool isHaveRedError;
    public GameObject PlanesObject;
    public GameObject sphere;
    public GameObject floorBox;
    public GameObject TriPlane;
    /// <summary>
    /// Awake reads and writes indices 0 to 3 of this list and of TexturesList as pairs, so both
    /// lists need at least four entries.
    /// </summary>
    public List<PlaneProtoType> planeProtoTypes;
    public List<Texture2D> TexturesList;
    public List<Texture2D> ColorRestoreTexturesList;
    public ModuleIndex moduleIndex;
    public Transform PlaneBody;
    public Transform LeftWing;
    public Transform RightWing;
    public Transform Tail_H_L;
    public Transform Tail_H_R;
    public Transform Tail_V;
    //添加螺旋桨的根节点
    public Transform ThrustObj;
    public RawImage rr;
    
    public ColorAreaManager _ColorAreaManager;

    /// <summary>
    /// 自定义颜色容器
    /// </summary>
    public List<Color> CustomColorList=new List<Color>();

    public Texture2D MoveCursor;
    public Texture2D RotateCursor;
    public Texture2D ScaleCursor;

    bool isReplaceColor;

    public NetworkManager netManager;

    public AudioSource _AudioSource;

    public List<AudioClip> AudioClips;

    public string take_back_part_name;

    /// <summary>
    /// Awake starts the connected, connection-error and angle-error flags at false and the
    /// disconnected flag at true.
    /// </summary>
    bool OnPartConnectedRunOnceCheck;
    bool OnPartConnectedErrorRunOnceCheck;
    bool OnPartDisconnectedRunOnceCheck;
    bool OnPartAngleErrorRunOnceCheck;
    public bool CheckToCloseFloorRunOnceCheck;
    Vector3 showpostion;
    public bool createStandPart = false;

    public Button returnBt;

    public Button AiButton;
    public GameObject chatRoot;

    /// <summary>
    /// Static, so the value is shared by every instance and is not reset when the scene reloads;
    /// Awake sets it to true in contest mode.
    /// </summary>
    public static bool isRemind=false;
    public Toggle remindToggle;

    /// <summary>
    /// Nullable so that "not set" can be told apart from a real index of 0 or a zero scale.
    /// </summary>
    int? randomBodyIndex;
    Vector3? randomBodyScale;
    public bool isFinish = false;
    public bool isExitlwPartCollision;
    public bool isExitrwPartCollision;
    public bool isExitltPartCollision;
    public bool isExitrtPartCollision;
    public bool isExitvtPartCollision;

    public bool isExitleftDistanceNear;
    public bool isExitrightDistanceNear;
    
    
    private bool isTimerExpired = false;
    
    /// <summary>
    /// Maps a scene index to an image index: 0 and 1 give 0, 2 gives 1, 3 and 5 give 2, and 4 gives
    /// 3. Any other value, such as 6 or -1, falls back to 0.
    /// </summary>
    private int GetImageIndexBySceneIndex(int sceneIndex)
    {
        if (sceneIndex == 0 || sceneIndex == 1)
        {
            return 0;
        }

        if (sceneIndex == 2)
        {
            return 1;
        }
        
        if (sceneIndex == 3 || sceneIndex == 5)
        {
            return 2;
        }
        
        if (sceneIndex == 4)
        {
            return 3;
        }
        
        return 0;
    }
    
    private void Awake()
    {
        // Each model keeps its AddWeight x and y and takes its z from the matching InitPlaneOld
        // value. GameObject.Find only returns active objects with exactly these names, so a
        // missing or inactive model makes the chained lookup throw.
        if (SceneManager.GetActiveScene().name == "EditPlane")
        {
            GameObject.Find("CJ-6").transform.Find("机身").transform.Find("AddWeight").localPosition = new Vector3(GameObject.Find("CJ-6").transform.Find("机身").transform.Find("AddWeight").localPosition.x, GameObject.Find("CJ-6").transform.Find("机身").transform.Find("AddWeight").localPosition.y, InitPlaneOld.a1Addweight);
        }
        if (SceneManager.GetActiveScene().name == "EditPlane")
        {
            GameObject.Find("P51").transform.Find("机身").transform.Find("AddWeight").localPosition = new Vector3(GameObject.Find("P51").transform.Find("机身").transform.Find("AddWeight").localPosition.x, GameObject.Find("P51").transform.Find("机身").transform.Find("AddWeight").localPosition.y, InitPlaneOld.a2Addweight);
        }
        if (SceneManager.GetActiveScene().name == "EditPlane")
        {
            GameObject.Find("BF109").transform.Find("机身").transform.Find("AddWeight").localPosition = new Vector3(GameObject.Find("BF109").transform.Find("机身").transform.Find("AddWeight").localPosition.x, GameObject.Find("BF109").transform.Find("机身").transform.Find("AddWeight").localPosition.y, InitPlaneOld.a3Addweight);
        }
        if (SceneManager.GetActiveScene().name == "EditPlane")
        {
            GameObject.Find("Huixing").transform.Find("机身").transform.Find("AddWeight").localPosition = new Vector3(GameObject.Find("Huixing").transform.Find("机身").transform.Find("AddWeight").localPosition.x, GameObject.Find("Huixing").transform.Find("机身").transform.Find("AddWeight").localPosition.y, InitPlaneOld.a4Addweight);
        }
        
        // These lookups run on every click. The chat canvas is shown, both controllers are
        // re-initialised, and the panel's toggle is switched on.
        AiButton.onClick.AddListener(() =>
        {
            chatRoot.transform.Find("Canvas-Chat").gameObject.SetActive(true);
            chatRoot.transform.Find("LogicAdd").GetComponent<DialogueSmallChatPanelController>().Init();
            chatRoot.transform.Find("LogicAdd").GetComponent<DialogueUIController>().Init();
            chatRoot.transform.Find("Canvas-Chat").Find("SmallChatPanel").Find("Root").Find("Toggle").GetComponent<Toggle>().isOn = true;
        });

        // Gives the run-once checks a known starting state each time this component wakes.
        OnPartConnectedRunOnceCheck = false;
        OnPartConnectedErrorRunOnceCheck = false;
        OnPartDisconnectedRunOnceCheck = true;
        OnPartAngleErrorRunOnceCheck = false;
        CheckToCloseFloorRunOnceCheck = false;

        // The colouring component stays off until another part of the editor turns it on.
        _ColorAreaManager.enabled = false;

        // Everything below needs the PlaneDataManager singleton. Without it, the user name, return
        // buttons, texture restore and network requests are all skipped.
        if(PlaneDataManager.Instance!=null)
        {
            netManager = FindObjectOfType<NetworkManager>();
            // Shows the real name when one is set and falls back to the user name when it is null
            // or empty.
            if (String.IsNullOrEmpty(netManager.realname))
            {
                UserTextName.text = netManager.username;
            }
            else
            {
                UserTextName.text = netManager.realname;
            }

            PlaneDataManager.Instance.isFromEditor = true;

            // Coming from either hangar shows the return button in place of the close button, so
            // only one of the two is visible.
            if (PlaneDataManager.Instance.isFromHanger ||
                PlaneDataManager.Instance.isFromnNewHanger)
            {
                returnBt.gameObject.SetActive(true);
                CloseButton.gameObject.SetActive(false);
            }
            else
            {
                returnBt.gameObject.SetActive(false);
                CloseButton.gameObject.SetActive(true);
            }
            
            // A plane handed back to the editor is rebuilt from the stored PlaneData. The flag is
            // then cleared so that the next load starts fresh unless it is set again.
            if (PlaneDataManager.Instance.isBackToEditor)
            {
                InitModuleIndex();
                InitReEditorPlane(PlaneDataManager.Instance._PlaneData);
                PlaneDataManager.Instance.isBackToEditor = false;
                // New textures are made here and the stored pixels are copied into them, so
                // painting changes these copies. SetPixels needs an array of exactly 2048×2048
                // colours, so each stored texture must have that size.
                TexturesList[0] = new Texture2D(2048, 2048, TextureFormat.ARGB32, false);
                TexturesList[1] = new Texture2D(2048, 2048, TextureFormat.ARGB32, false);
                TexturesList[2] = new Texture2D(2048, 2048, TextureFormat.ARGB32, false);
                TexturesList[3] = new Texture2D(2048, 2048, TextureFormat.ARGB32, false);
                TexturesList[0].SetPixels(PlaneDataManager.Instance.planeTexture01.GetPixels());
                TexturesList[0].Apply();
                TexturesList[1].SetPixels(PlaneDataManager.Instance.planeTexture02.GetPixels());
                TexturesList[1].Apply();
                TexturesList[2].SetPixels(PlaneDataManager.Instance.planeTexture03.GetPixels());
                TexturesList[2].Apply();
                TexturesList[3].SetPixels(PlaneDataManager.Instance.planeTexture04.GetPixels());
                TexturesList[3].Apply();
                print("111");
                // Texture i goes on prototype i, so the order of planeProtoTypes must match the
                // order of the stored textures.
                SetMeshTexture(planeProtoTypes[0], TexturesList[0]);
                SetMeshTexture(planeProtoTypes[1], TexturesList[1]);
                SetMeshTexture(planeProtoTypes[2], TexturesList[2]);
                SetMeshTexture(planeProtoTypes[3], TexturesList[3]);
                // Outside the hangar flows and outside contests, SetTempData runs by name after 5
                // seconds and then every 10 seconds; renaming that method stops it silently.
                if (!PlaneDataManager.Instance.isFromHanger&&!PlaneDataManager.Instance.isFromnNewHanger&&!NetworkManager.isContest)
                {
                    InvokeRepeating("SetTempData", 5, 10);
                }
            }
            else
            {
                print("222");
                // Outside contests, saved temporary data is checked first. A contest skips that
                // check and only sets isRemind.
                if (!NetworkManager.isContest)
                {
                    CheckTempData();
                }
                else
                {
                    isRemind = true;
                }
                InitColorTexture();
                InitModuleIndex();
                // Gives later editing steps an empty PlaneData to fill in place of stale data from
                // an earlier session.
                PlaneDataManager.Instance._PlaneData = new PlaneData();
            }

            // Version 0 requests hangar data and custom colours from the professional addresses.
            // Version 3 requests only the custom colours. Any other version uses the personal
            // addresses for both.
            if (netManager.version == 0)
            {
                StartCoroutine(netManager.GetHangarByUUID(Adress.EEditorProfessional_getHangarByUUID, () => {}));
                StartCoroutine(netManager.GetUsrInfo(Adress.EditorProfessional_customInfo, (str) => {
                    CustomColorList = new List<Color>();
                    print("CustomColorList:"+CustomColorList.Count);
                    // If the response deserialises to null, for example the JSON literal null, the
                    // empty list made above stays in place.
                    if (JsonConvert.DeserializeObject<List<Color>>(str) != null)
                    {
                        CustomColorList = JsonConvert.DeserializeObject<List<Color>>(str);
                    }
                }));
            }
            else if (netManager.version == 3)
            {
                StartCoroutine(netManager.GetUsrInfo(Adress.EditorProfessional_customInfo, (str) => {
                    print("str:"+str);
                    CustomColorList = new List<Color>();
                    print("CustomColorList:" + CustomColorList.Count);
                    if (JsonConvert.DeserializeObject<List<Color>>(str) != null)
                    {
                        CustomColorList = JsonConvert.DeserializeObject<List<Color>>(str);
                    }
                }));
            }
            else
            {
                StartCoroutine(netManager.GetHangarByUUID(Adress.EditorPersonal_getHangarByUUID, () => {}));
                StartCoroutine(netManager.GetUsrInfo(Adress.EditorPersonal_customInfo, (str) => {
                    CustomColorList = new List<Color>();
                    // Same fallback as the other branches, written with ??, so a null result keeps
                    // the empty list.
                    CustomColorList = JsonConvert.DeserializeObject<List<Color>>(str) ?? CustomColorList;
                }));
            }
        }
    }
    /// <summary>
    /// Each time the component is enabled, time runs at normal speed again and the volume is taken
    /// from PlaneDataManager. Unlike Awake, this reads the singleton without a null check, so
    /// PlaneDataManager.Instance must already exist.
    /// </summary>
    private void OnEnable()
    {
        Time.timeScale = 1;
        _AudioSource.volume = PlaneDataManager.Instance.volume;
    }
}
