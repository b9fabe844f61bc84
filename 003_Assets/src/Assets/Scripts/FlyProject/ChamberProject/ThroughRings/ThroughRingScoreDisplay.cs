/*
 * Shows the ring-course result screen after a flight. It fills the per-ring point tables, the
 * pilot name, the total time and the score from the static results in ThroughRingManage, then
 * decides which buttons appear. In simulation runs it loads a grade record from
 * aircraftGrade.json, completes it from currentPracticeSetting.json and the on-screen values, and
 * submits it as JSON through a coroutine whose reply handler picks the next scene. A run flown
 * twice in one session spans two visits to this screen: the first flight's upload data and
 * per-ring scores are parked in StaticHolder, so the second visit can compare both flights and
 * keep the better one. Outside simulation the screen offers a return to the editor and, when
 * entered from plane editing, a save flow that uploads a screenshot and then the current aircraft
 * JSON into one of five hangar slots.
 */
using Best.HTTP.JSON.LitJson;
using Rewired;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ThroughRingScoreDisplay : MonoBehaviour
{
    [SerializeField] public Text titleText;
    /// <summary>
    /// ShowScore writes this as mm:ss.ff and FillGradeData parses it back into total seconds, so
    /// both places must keep the same format.
    /// </summary>
    public Text _flightTimeText;
    /// <summary>
    /// Holds the total score as two-decimal text; FillGradeData copies it into the grade record as
    /// it stands whenever it is not empty.
    /// </summary>
    public Text _scoreText;
    [SerializeField] public GameObject spot;
    public int playerId;                 // The Rewired player id of this character  

    private Player player;
    RaycastHit hit;
    public Sprite[] ButtonSprits;
    /// <summary>
    /// Every scene change on this screen goes through this loader, including the loading image swap
    /// in OnClickQuit.
    /// </summary>
    public LoadSceneManage _loadSceneManage;

    /// <summary>
    /// Containers whose children are the ring-number labels and the per-ring point labels. When the
    /// lists below hold more than one entry, ShowScore swaps these for the entries picked by
    /// Information.mode, so pointObj needs at least as many children as indexObj.
    /// </summary>
    public GameObject indexObj;
    public GameObject pointObj;
    public List<GameObject> indexObjList = new List<GameObject>();
    public List<GameObject> pointObjList = new List<GameObject>();
    public List<GameObject> modeImageList = new List<GameObject>();
    public Button submitGradeButton;
    /// <summary>
    /// Grade record sent to the server. LoadGradeData replaces it in simulation runs, FillGradeData
    /// fills task, track, time and score, and OnClickSubmitGrade adds group, DLC code and the
    /// fly-twice flag before serializing it.
    /// </summary>
    public AircraftGrade currentGrade;
    public Button BackToEditor;
    public Button SavePlane;
    public GameObject PlaneNamePanelBG;
    public InputField InputField_Name;
    public GameObject SelectSlotPanel;
    /// <summary>
    /// Slot chosen in the save panel, 1 to 5. The five slot buttons set it, and UploadPlaneMessage
    /// receives it as the storage slot.
    /// </summary>
    private int selectSlotIndex = 1; // 默认选中槽位1

    // 数据对象，用于VR分析采集
    public PlaneUploadData planeUploadData = new PlaneUploadData();
    /// <summary>
    /// Only one of these two is filled per run: the VR record when UIManage.isVR is set, otherwise
    /// the 2D one. SwitchByFlyCount may replace either with the copy stored after the first of two
    /// flights.
    /// </summary>
    public PlaneUploadDataVR planeUploadDataVR = new PlaneUploadDataVR();

    [Space(20)]
    [Header("两次成绩对比界面")]
    public GameObject RecordPanel;

    // 第一次成绩
    public Transform FirstBox;
    /// <summary>
    /// Parent for the first flight's ring rows, which are built from ItemPrefab whenever
    /// SwitchByFlyCount runs its second-flight branch.
    /// </summary>
    public Transform FirstTableBody;
    /// <summary>
    /// Score badge of the first flight; SetStyle swaps its sprite and the colors of its Text and
    /// value children to mark winner or loser.
    /// </summary>
    public Transform FirstPoint;
    public GameObject FirstBestLogo;
    public Text ScoreFirst;
    public Text FlyTimeFirst;

    // 第二次成绩
    public Transform SecondBox;
    public Transform SecondTableBody;
    public Transform SecondPoint;
    public GameObject SecondBestLogo;
    public Text ScoreSecond;
    public Text FlyTimeSecond;

    /// <summary>
    /// Row prefab for the comparison tables; it needs children named key and value that carry Text
    /// components.
    /// </summary>
    public GameObject ItemPrefab;

    /// <summary>
    /// Badge sprites: PointRed marks the better flight, PointGrey the other one.
    /// </summary>
    public Sprite PointRed;
    public Sprite PointGrey;

    public Button Back;

    /// <summary>
    /// The order here matters. Grade data is loaded before FillGradeData writes into it, and
    /// ShowScore runs before FillGradeData because FillGradeData reads back the time and score
    /// texts that ShowScore writes. SwitchByFlyCount runs after that fill, since its second-flight
    /// comparison reads the drivingScore and drivingTime just stored in the upload data.
    /// </summary>
    void Start()
    {
        if (StaticHolder.IsInSimulation)
        {
            LoadGradeData();
        }
        ShowScore();
        //填充成绩数据
        if (StaticHolder.IsInSimulation)
        {
            FillGradeData();
        }
        // Get the Rewired Player object for this player.  
        player = ReInput.players.GetPlayer(playerId);

        // 在模拟环境中显示提交成绩按钮
        if (StaticHolder.IsInSimulation)
        {
            // Simulation runs only offer submission; the editor and save buttons stay hidden.
            submitGradeButton.gameObject.SetActive(true);
            BackToEditor.gameObject.SetActive(false);
            SavePlane.gameObject.SetActive(false);
        }
        else
        {
            submitGradeButton.gameObject.SetActive(false);
            BackToEditor.gameObject.SetActive(true);
            // Outside simulation, submission is hidden and the back button gets the return label.
            BackToEditor.transform.Find("Text").GetComponent<Text>().text = "返回";
            // 在普通编辑环境中根据返回目标决定是否显示保存按钮
            if (PersistentSingleton<SceneRecorder>.Instance.GetSelect2DGOBackTarget() == SceneEnum.EditPlane)
            {
                // 只有从飞机编辑界面进入时才显示保存按钮
                // 但专注于训练的场合不显示保存按钮
                if (StaticHolder.projectEnum == ProjectEnum.Train)
                {
                    // Training runs never offer saving. With save hidden, the back button is moved
                    // to x = 0 so it sits alone in the middle, keeping its y and z.
                    SavePlane.gameObject.SetActive(false);
                    //需要调整返回按钮位置一起居中
                    BackToEditor.transform.localPosition = new Vector3(0, BackToEditor.transform.localPosition.y, BackToEditor.transform.localPosition.z);
                }
                else
                {
                    SavePlane.gameObject.SetActive(true);
                }
            }
            else
            {
                // Any entry point other than plane editing also hides save and centres the back
                // button the same way.
                SavePlane.gameObject.SetActive(false);
                BackToEditor.transform.localPosition = new Vector3(0, BackToEditor.transform.localPosition.y, BackToEditor.transform.localPosition.z);
            }
        }

        // These two listeners are removed again in OnDestroy.
        BackToEditor.onClick.AddListener(OnClickBackToEditor);
        SavePlane.onClick.AddListener(SavePlaneToHanger);
        submitGradeButton.onClick.AddListener(OnClickSubmitGrade);
        // Save in the name panel opens the hangar slot list; close only hides the name panel and
        // keeps the typed name.
        PlaneNamePanelBG.transform.Find("PlaneNamePanel/Save").GetComponent<Button>().onClick.AddListener(() => { showHanegerPlanes(); });
        PlaneNamePanelBG.transform.Find("PlaneNamePanel/close").GetComponent<Button>().onClick.AddListener(() => { PlaneNamePanelBG.SetActive(false); });
        // Pressing Save in the slot panel shows the AgreeSavebg confirmation and disables Save and
        // all five slot buttons, so the slot cannot change while the confirmation is open. The
        // close handler below reverses both steps.
        SelectSlotPanel.transform.Find("Save").GetComponent<Button>().onClick.AddListener(() =>
        {
            SelectSlotPanel.transform.Find("AgreeSavebg").gameObject.SetActive(true);
            SelectSlotPanel.transform.Find("Save").GetComponent<Button>().enabled = false;
            SelectSlotPanel.transform.Find("Btn01").GetComponent<Button>().enabled = false;
            SelectSlotPanel.transform.Find("Btn02").GetComponent<Button>().enabled = false;
            SelectSlotPanel.transform.Find("Btn03").GetComponent<Button>().enabled = false;
            SelectSlotPanel.transform.Find("Btn04").GetComponent<Button>().enabled = false;
            SelectSlotPanel.transform.Find("Btn05").GetComponent<Button>().enabled = false;
        });
        SelectSlotPanel.transform.Find("close").GetComponent<Button>().onClick.AddListener(() =>
        {
            SelectSlotPanel.transform.Find("AgreeSavebg").gameObject.SetActive(false);
            SelectSlotPanel.transform.Find("Save").GetComponent<Button>().enabled = true;
            SelectSlotPanel.transform.Find("Btn01").GetComponent<Button>().enabled = true;
            SelectSlotPanel.transform.Find("Btn02").GetComponent<Button>().enabled = true;
            SelectSlotPanel.transform.Find("Btn03").GetComponent<Button>().enabled = true;
            SelectSlotPanel.transform.Find("Btn04").GetComponent<Button>().enabled = true;
            SelectSlotPanel.transform.Find("Btn05").GetComponent<Button>().enabled = true;
        });
        // Confirming starts a two-step upload: the screenshot goes first, and then
        // UploadTextureCallback sends the plane data for the chosen slot.
        SelectSlotPanel.transform.Find("AgreeSavebg/AgreeSave").GetComponent<Button>().onClick.AddListener(() =>
        {
            // 480x270 is only the starting size; LoadImage replaces the texture with the decoded
            // PNG at that image's own dimensions.
            Texture2D texture = new Texture2D(480, 270);
            texture.LoadImage(File.ReadAllBytes(Path.Combine(Application.streamingAssetsPath, "Screenshot.png")));
            texture.Apply();
            //调用截图接口传输png
            StaticHolder.isEditorToFly = false; //发送后置为false
            StaticHolder.ClearTempData();       //上传飞机后清除临时数据
            // The callback reads the typed name and selectSlotIndex when it runs, not when this
            // button was pressed.
            PersistentSingleton<FunctionCenter>.Instance.uploadTexture(texture, 4, UploadTextureCallback);
        });
        //五个按钮点击事件
        SelectSlotPanel.transform.Find("Btn01").GetComponent<Button>().onClick.AddListener(() =>
        {
            // Each of the five slot handlers stores its own number, tints its own image blue and
            // tints the other four white, so the highlighted button matches selectSlotIndex.
            selectSlotIndex = 1;
            SelectSlotPanel.transform.Find("Btn01").GetComponent<Image>().color = Color.blue;
            SelectSlotPanel.transform.Find("Btn02").GetComponent<Image>().color = Color.white;
            SelectSlotPanel.transform.Find("Btn03").GetComponent<Image>().color = Color.white;
            SelectSlotPanel.transform.Find("Btn04").GetComponent<Image>().color = Color.white;
            SelectSlotPanel.transform.Find("Btn05").GetComponent<Image>().color = Color.white;
        });
        SelectSlotPanel.transform.Find("Btn02").GetComponent<Button>().onClick.AddListener(() =>
        {
            selectSlotIndex = 2;
            SelectSlotPanel.transform.Find("Btn01").GetComponent<Image>().color = Color.white;
            SelectSlotPanel.transform.Find("Btn02").GetComponent<Image>().color = Color.blue;
            SelectSlotPanel.transform.Find("Btn03").GetComponent<Image>().color = Color.white;
            SelectSlotPanel.transform.Find("Btn04").GetComponent<Image>().color = Color.white;
            SelectSlotPanel.transform.Find("Btn05").GetComponent<Image>().color = Color.white;
        });
        SelectSlotPanel.transform.Find("Btn03").GetComponent<Button>().onClick.AddListener(() =>
        {
            selectSlotIndex = 3;
            SelectSlotPanel.transform.Find("Btn01").GetComponent<Image>().color = Color.white;
            SelectSlotPanel.transform.Find("Btn02").GetComponent<Image>().color = Color.white;
            SelectSlotPanel.transform.Find("Btn03").GetComponent<Image>().color = Color.blue;
            SelectSlotPanel.transform.Find("Btn04").GetComponent<Image>().color = Color.white;
            SelectSlotPanel.transform.Find("Btn05").GetComponent<Image>().color = Color.white;
        });
        SelectSlotPanel.transform.Find("Btn04").GetComponent<Button>().onClick.AddListener(() =>
        {
            selectSlotIndex = 4;
            SelectSlotPanel.transform.Find("Btn01").GetComponent<Image>().color = Color.white;
            SelectSlotPanel.transform.Find("Btn02").GetComponent<Image>().color = Color.white;
            SelectSlotPanel.transform.Find("Btn03").GetComponent<Image>().color = Color.white;
            SelectSlotPanel.transform.Find("Btn04").GetComponent<Image>().color = Color.blue;
            SelectSlotPanel.transform.Find("Btn05").GetComponent<Image>().color = Color.white;
        });
        SelectSlotPanel.transform.Find("Btn05").GetComponent<Button>().onClick.AddListener(() =>
        {
            selectSlotIndex = 5;
            SelectSlotPanel.transform.Find("Btn01").GetComponent<Image>().color = Color.white;
            SelectSlotPanel.transform.Find("Btn02").GetComponent<Image>().color = Color.white;
            SelectSlotPanel.transform.Find("Btn03").GetComponent<Image>().color = Color.white;
            SelectSlotPanel.transform.Find("Btn04").GetComponent<Image>().color = Color.white;
            SelectSlotPanel.transform.Find("Btn05").GetComponent<Image>().color = Color.blue;
        });

        // Does nothing unless FlyTwiceThisTime is set and CurrentDriveIndex is 1 or 2.
        SwitchByFlyCount();

        // Back always loads the main page, whether the run was a simulation or started from the
        // editor.
        Back.onClick.AddListener(() => { _loadSceneManage.loadingScene(SceneEnum.MainPage); });
    }

    /// <summary>
    /// 根据飞行次数不同，成绩显示形式不同，第一次飞行与后续飞行区分
    /// 按照游戏内第几次飞，而不是成绩模块记录值来
    /// </summary>
    private void SwitchByFlyCount()
    {
        // 在 SwitchByFlyCount() 方法处理之前，确保数据已经初始化
        {
            // 第一次环穿
            if (StaticHolder.CurrentDriveIndex == 1 && StaticHolder.FlyTwiceThisTime)
            {
                //次数文本
                submitGradeButton.transform.Find("Text").GetComponent<Text>().text = "再飞一次";
                //只飞一次的话这里会有脏数据需要进行清除，
                {
                    // First flight of two: the upload data just filled is parked in StaticHolder
                    // so that the second visit can compare against it.
                    if (UIManage.isVR)
                    {
                        StaticHolder.planeUploadDataVR_1 = planeUploadDataVR;
                    }
                    else
                    {
                        StaticHolder.planeUploadData_1 = planeUploadData;
                    }
                    // Ring count per mode: 0 gives 10, 1 gives 20 and 2 gives 25. Any other mode
                    // leaves 0, which makes the copy below and the second-flight tables empty.
                    StaticHolder.RingCount = 0;
                    switch (Information.mode)
                    {
                        case 0:
                            StaticHolder.RingCount = 10;
                            break;
                        case 1:
                            StaticHolder.RingCount = 20;
                            break;
                        case 2:
                            StaticHolder.RingCount = 25;
                            break;
                    }
                    //保存成绩
                    StaticHolder.firstFlyScoreList.Clear();
                    // Copies exactly RingCount scores as two-decimal strings and pads with 0.00
                    // when fewer rings were scored. For example, mode 1 with 17 scored rings
                    // stores 17 values followed by three 0.00 entries.
                    for (int i = 0; i < StaticHolder.RingCount; i++)
                    {
                        // 添加空值检查，避免索引越界
                        if (i < ThroughRingManage.PerPointList.Count)
                        {
                            StaticHolder.firstFlyScoreList.Add(ThroughRingManage.PerPointList[i].ToString("0.00"));
                        }
                        else
                        {
                            StaticHolder.firstFlyScoreList.Add("0.00");
                        }
                    }
                }

            }

            // 第二次环穿
            else if (StaticHolder.CurrentDriveIndex == 2 && StaticHolder.FlyTwiceThisTime)
            {
                submitGradeButton.transform.Find("Text").GetComponent<Text>().text = "提交完成";
                {
                    // 比较数据
                    float oldScore;
                    float oldTime;
                    float newScore;
                    float newTime;

                    // Both upload records store score and time as strings, so they are parsed back
                    // to float for the comparison; the texts shown are re-formatted from those
                    // floats.
                    if (UIManage.isVR)
                    {
                        newScore = (float)Convert.ToDouble(planeUploadDataVR.drivingScoreVr);
                        oldScore = (float)Convert.ToDouble(StaticHolder.planeUploadDataVR_1.drivingScoreVr);
                        newTime = (float)Convert.ToDouble(planeUploadDataVR.drivingTimeVr);
                        oldTime = (float)Convert.ToDouble(StaticHolder.planeUploadDataVR_1.drivingTimeVr);
                        ScoreFirst.text = oldScore.ToString("0.00");
                        FlyTimeFirst.text = FormatTime(oldTime);
                        ScoreSecond.text = newScore.ToString("0.00");
                        FlyTimeSecond.text = FormatTime(newTime);
                    }
                    else
                    {
                        newScore = (float)Convert.ToDouble(planeUploadData.drivingScore);
                        oldScore = (float)Convert.ToDouble(StaticHolder.planeUploadData_1.drivingScore);
                        newTime = (float)Convert.ToDouble(planeUploadData.drivingTime);
                        oldTime = (float)Convert.ToDouble(StaticHolder.planeUploadData_1.drivingTime);
                        ScoreFirst.text = oldScore.ToString("0.00");
                        FlyTimeFirst.text = FormatTime(oldTime);
                        ScoreSecond.text = newScore.ToString("0.00");
                        FlyTimeSecond.text = FormatTime(newTime);
                    }

                    // The second flight wins unless the check below finds it worse. Example: old
                    // 80.00 in 60 s and new 80.00 in 65 s tie on score, but the new time is
                    // longer, so the first flight's data replaces the current record and its badge
                    // is highlighted.
                    bool SecondDriveIsBest = true;
                    // 第二次成绩低于第一次成绩，或成绩相同而第二次时间更长时，沿用第一次的数据
                    if (newScore < oldScore || (newScore == oldScore && newTime > oldTime))
                    {
                        if (UIManage.isVR)
                        {
                            // Swapping in the stored first-flight record means OnClickSubmitGrade
                            // later submits the better flight's score and time.
                            planeUploadDataVR = StaticHolder.planeUploadDataVR_1;
                        }
                        else
                        {
                            planeUploadData = StaticHolder.planeUploadData_1;
                        }
                        SecondDriveIsBest = false;
                    }

                    // 填充成绩
                    for (int i = 0; i < StaticHolder.RingCount; i++)
                    {
                        // 第一次成绩
                        GameObject firstItem = Instantiate(ItemPrefab, FirstTableBody);
                        if (i < StaticHolder.firstFlyScoreList.Count)
                        {
                            firstItem.transform.Find("value").GetComponent<Text>().text = StaticHolder.firstFlyScoreList[i];
                        }
                        firstItem.transform.Find("key").GetComponent<Text>().text = (i + 1).ToString();

                        // 第二次成绩
                        GameObject secondItem = Instantiate(ItemPrefab, SecondTableBody);
                        // 添加安全检查
                        if (i < ThroughRingManage.PerPointList.Count)
                        {
                            secondItem.transform.Find("value").GetComponent<Text>().text = ThroughRingManage.PerPointList[i].ToString("0.00");
                        }
                        else
                        {
                            secondItem.transform.Find("value").GetComponent<Text>().text = "0.00";
                        }
                        secondItem.transform.Find("key").GetComponent<Text>().text = (i + 1).ToString();
                    }

                    SetStyle(SecondDriveIsBest);
                }
            }
        }
    }


    /// <summary>
    /// 设置样式，谁最好突出谁，绿色为好，红色为差，自己成绩突出显示
    /// </summary>
    ///  <param name="secondIsBetter"> true 第二次成绩更好;false 第一次成绩更好;</param>
    private void SetStyle(bool secondIsBetter)
    {
        // The winning side shows its best logo, the PointRed badge and 255,216,151 text. The other
        // side hides its logo and uses PointGrey with 169,162,151 text on both its Text and value
        // children.
        if (secondIsBetter)
        {
            FirstBestLogo.SetActive(false);
            SecondBestLogo.SetActive(true);

            SecondPoint.GetComponent<Image>().sprite = PointRed;
            SecondPoint.Find("Text").GetComponent<Text>().color = (Color32)new Color32(255, 216, 151, 255);
            SecondPoint.Find("value").GetComponent<Text>().color = (Color32)new Color32(255, 216, 151, 255);

            //第一次丧失优势
            FirstPoint.GetComponent<Image>().sprite = PointGrey;
            FirstPoint.Find("Text").GetComponent<Text>().color = (Color32)new Color32((byte)169, (byte)162, (byte)151, 255);
            FirstPoint.Find("value").GetComponent<Text>().color = (Color32)new Color32((byte)169, (byte)162, (byte)151, 255);
        }
        else
        {
            FirstBestLogo.SetActive(true);
            SecondBestLogo.SetActive(false);

            //第二次丧失优势
            SecondPoint.GetComponent<Image>().sprite = PointGrey;
            SecondPoint.Find("Text").GetComponent<Text>().color = (Color32)new Color32((byte)169, (byte)162, (byte)151, 255);
            SecondPoint.Find("value").GetComponent<Text>().color = (Color32)new Color32((byte)169, (byte)162, (byte)151, 255);

            FirstPoint.GetComponent<Image>().sprite = PointRed;
            FirstPoint.Find("Text").GetComponent<Text>().color = (Color32)new Color32(255, 216, 151, 255);
            FirstPoint.Find("value").GetComponent<Text>().color = (Color32)new Color32(255, 216, 151, 255);
        }
    }

    /// <summary>
    /// Formats seconds as mm:ss.ff. For 125.5, the minutes 2.09 floor to 02 and the remainder 5.5
    /// becomes 05.50, giving 02:05.50. Minutes are taken modulo 60, so 3725 seconds shows 02:05.00.
    /// </summary>
    private string FormatTime(float time)
    {
        int m = Mathf.FloorToInt(time / 60F % 60);
        return m.ToString("00") + ":" + (time % 60).ToString("00.00");
    }

    /// <summary>
    /// Only opens the name panel; that panel's Save button continues the flow in showHanegerPlanes.
    /// </summary>
    private void SavePlaneToHanger()
    {
        PlaneNamePanelBG.gameObject.SetActive(true);
    }

    /// <summary>点击保存按钮之后显示存储按钮(点击打开机库飞机列表)</summary>
    private void showHanegerPlanes()
    {
        // Activates the slot panel's parent, then lets FunctionCenter fill the panel with hangar
        // thumbnails.
        SelectSlotPanel.transform.parent.gameObject.SetActive(true);
        PersistentSingleton<FunctionCenter>.Instance.initThumbnailItem(SelectSlotPanel);
    }

    /// <summary>用于保存当前飞机截图上传回调之后,上传飞机信息</summary>
    private void UploadTextureCallback()
    {
        // Runs after the screenshot upload returns; the typed name serves as both the plane name
        // and the picture name.
        UploadPlaneMessage(InputField_Name.text, selectSlotIndex);
    }


    /// <summary>改任意一个可保存参数则会上传，选择相同槽位则会覆盖掉旧的存储信息和图片后上传新的飞机</summary>
    /// <param name="_chartletName">要保存的图片名字</param>
    /// <param name="_slot">当前选中存储位置索引</param>
    private void UploadPlaneMessage(string _chartletName, int _slot)
    {
        //保存三个文件名在一个文件，保存你的飞机中绝对相对路径和飞机名
        string currentAircraftInfo = File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "currentAircraft.json"));
        // The full text of currentAircraft.json goes into planeInfo as a single string, together
        // with the UUID, the thumbnail path from StaticHolder, the name and the slot.
        PlaneInfoData info = new PlaneInfoData();

        info.uuid = StaticHolder.UUID;
        info.planeInfo = currentAircraftInfo;
        info.chartlet = StaticHolder.thumbnailPath;//截图计算出来的相对地址
        info.chartletName = _chartletName;
        info.name = _chartletName;
        info.slot = _slot;

        // Only the two contest project types post this data, each to its own address. For any
        // other project type nothing is sent and no scene change follows.
        Debug.Log(JsonUtility.ToJson(info));
        //上传飞机信息
        if (StaticHolder.projectEnum == ProjectEnum.ContestProfessional)
        {
            PersistentSingleton<FunctionCenter>.Instance.postPlaneData(Adress.EEditorProfessional_upload_planeInfo, JsonUtility.ToJson(info), 0,
            () =>
            {
                // The callback handed to postPlaneData loads the main page.
                _loadSceneManage.loadingScene(SceneEnum.MainPage);
            });
        }
        else if (StaticHolder.projectEnum == ProjectEnum.ContestPersonal)
        {
            PersistentSingleton<FunctionCenter>.Instance.postPlaneData(Adress.EditorPersonal_upload_planeInfo, JsonUtility.ToJson(info), 0,
            () =>
            {
                _loadSceneManage.loadingScene(SceneEnum.MainPage);
            });
        }

    }

    private void Update()
    {
    }

    /// <summary>
    /// Loads the scene SceneRecorder names as the back target; a null or empty target loads
    /// nothing.
    /// </summary>
    private void OnClickBackToEditor()
    {
        {
            // 从训练场合返回编辑器时，设置标志位
            if (StaticHolder.isEditorToFly)
            {
                // When the flight came from the editor, the return flag is raised and the outgoing
                // flag cleared before any scene loads.
                StaticHolder.isBackToEditor = true;
                StaticHolder.isEditorToFly = false;
            }

            // 根据SceneRecorder中的返回目标加载相应场景
            string backTarget = PersistentSingleton<SceneRecorder>.Instance.GetSelect2DGOBackTarget();
            if (!string.IsNullOrEmpty(backTarget))
            {
                // 如果返回目标是主页，则加载选择菜单场景以保持一致性
                if (backTarget == SceneEnum.MainPage)
                {
                    backTarget = SceneEnum.SelectMenu2D;
                }
                if (backTarget == SceneEnum.EditPlane)
                {
                    // A plane-editing target always raises isBackToEditor, even when isEditorToFly
                    // was already false.
                    StaticHolder.isBackToEditor = true;
                }
                _loadSceneManage.loadingScene(backTarget);
            }
        }
    }

    /// <summary>
    /// 加载成绩单信息
    /// </summary>
    private void LoadGradeData()
    {
        // 优先从StreamingAssets目录加载成绩单信息
        string gradeFilePath = Application.streamingAssetsPath + "/aircraftGrade.json";

        // A missing file, a read or parse exception, or JSON that deserializes to null all end
        // with a fresh AircraftGrade, so currentGrade is never null afterwards.
        if (File.Exists(gradeFilePath))
        {
            try
            {
                string jsonContent = File.ReadAllText(gradeFilePath);
                currentGrade = Newtonsoft.Json.JsonConvert.DeserializeObject<AircraftGrade>(jsonContent);
                if (currentGrade == null)
                {
                    currentGrade = new AircraftGrade();
                }
                Debug.Log("成功加载 aircraftGrade.json");
            }
            catch (System.Exception e)
            {
                Debug.LogError("读取 aircraftGrade.json 失败: " + e.Message);
                currentGrade = new AircraftGrade();
            }
        }
        else
        {
            Debug.LogWarning("找不到 aircraftGrade.json 文件: " + gradeFilePath);
            currentGrade = new AircraftGrade();
        }
    }

    /// <summary>
    /// 填充成绩数据
    /// </summary>
    private void FillGradeData()
    {
        // 从currentPracticeSetting.json获取飞行任务和航线名称
        string practiceFilePath = Application.streamingAssetsPath + "/currentPracticeSetting.json";
        // Without currentPracticeSetting.json, the task, track and flyMode fields keep whatever
        // LoadGradeData produced.
        if (File.Exists(practiceFilePath))
        {
            var practiceData = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(practiceFilePath));

            // && binds tighter than ||, so this reads as the first drive, or the second drive of a
            // twice-flown run. Both cases use the plain task and trackName keys.
            if (StaticHolder.CurrentDriveIndex == 1 || StaticHolder.CurrentDriveIndex == 2 && StaticHolder.FlyTwiceThisTime)//第一次飞行只能获取第一次的数据
            {
                // 获取飞行任务
                if (practiceData.ContainsKey("task"))
                {
                    currentGrade.task = practiceData["task"].ToString();
                    if (UIManage.isVR)
                    {
                        planeUploadDataVR.taskVR = practiceData["task"].ToString();
                    }
                    else
                    {
                        planeUploadData.task = practiceData["task"].ToString();
                    }
                }

                // 获取航线名称
                if (practiceData.ContainsKey("trackName"))
                {
                    currentGrade.trackName = practiceData["trackName"].ToString();
                    if (UIManage.isVR)
                    {
                        planeUploadDataVR.trackNameVR = practiceData["trackName"].ToString();
                    }
                    else
                    {
                        planeUploadData.trackName = practiceData["trackName"].ToString();
                    }
                }
                print("planeUploadData.trackName:" + planeUploadData.trackName + "---planeUploadData.task:" + planeUploadData.task);
            }
            else if (StaticHolder.CurrentDriveIndex == 2 && StaticHolder.FlyTwiceThisTime == false)
            {
                // A separate second drive instead reads the keys ending in 2 and also sets flyMode
                // from flyMode2. Any other drive index takes nothing from the file.
                if (practiceData.ContainsKey("flyMode2"))
                {
                    currentGrade.flyMode = practiceData["flyMode2"].ToString();
                }
                // 获取飞行任务
                if (practiceData.ContainsKey("task2"))
                {
                    currentGrade.task = practiceData["task2"].ToString();
                    if (UIManage.isVR)
                    {
                        planeUploadDataVR.taskVR = practiceData["task2"].ToString();
                    }
                    else
                    {
                        planeUploadData.task = practiceData["task2"].ToString();
                    }
                }

                // 获取航线名称
                if (practiceData.ContainsKey("trackName2"))
                {
                    currentGrade.trackName = practiceData["trackName2"].ToString();
                    if (UIManage.isVR)
                    {
                        planeUploadDataVR.trackNameVR = practiceData["trackName2"].ToString();
                    }
                    else
                    {
                        planeUploadData.trackName = practiceData["trackName2"].ToString();
                    }
                }
                print("planeUploadData.trackName:" + planeUploadData.trackName + "---planeUploadData.task:" + planeUploadData.task);
            }

        }

        // 获取当前成绩信息
        // 从飞行时间文本框获取飞行时间
        if (_flightTimeText != null && !string.IsNullOrEmpty(_flightTimeText.text))
        {
            try
            {
                // 尝试从文本中提取分钟和秒数
                string[] timeParts = _flightTimeText.text.Split(':');
                if (timeParts.Length == 2)
                {
                    int minutes = int.Parse(timeParts[0]);
                    float seconds = float.Parse(timeParts[1]);
                    float totalSeconds = minutes * 60 + seconds;
                    currentGrade.pilotTotalTime = totalSeconds.ToString("F2");
                }
            }
            catch (System.Exception e)
            {
                Debug.LogError("解析飞行时间失败: " + e.Message);
                currentGrade.pilotTotalTime = "0.00";
            }
        }
        else if (ThroughRingManage.FlightTime > 0)
        {
            // 如果文本框没有内容但有静态值，则使用静态值
            currentGrade.pilotTotalTime = ThroughRingManage.FlightTime.ToString("F2");
        }
        else
        {
            currentGrade.pilotTotalTime = "0.00";
        }

        // 从分数文本框获取分数
        if (_scoreText != null && !string.IsNullOrEmpty(_scoreText.text))
        {
            currentGrade.pilotTotalScore = _scoreText.text;
        }
        else
        {
            // An empty score text falls back to ThroughRingManage.Point with two decimals.
            currentGrade.pilotTotalScore = ThroughRingManage.Point.ToString("F2");
        }


        // The upload records take the raw static time and score, not the texts above. Only the 2D
        // branch publishes an UploadResultEvent, and the ?. skips that when no EventManager
        // instance exists.
        if (UIManage.isVR)
        {
            planeUploadDataVR.id = NetCeShi.contestId;
            planeUploadDataVR.drivingScoreVr = ThroughRingManage.Point.ToString("F2");
            planeUploadDataVR.drivingTimeVr = ThroughRingManage.FlightTime.ToString("F2");
        }
        else
        {
            planeUploadData.id = NetCeShi.contestId;
            planeUploadData.drivingScore = ThroughRingManage.Point.ToString("F2");
            planeUploadData.drivingTime = ThroughRingManage.FlightTime.ToString("F2");
            EventManager.Instance?.GetBroker<UploadResultEvent>().Publish(new UploadResultEvent(planeUploadData));
        }

        Debug.Log($"填充成绩数据: task={currentGrade.task}, trackName={currentGrade.trackName}, pilotTotalTime={currentGrade.pilotTotalTime}, pilotTotalScore={currentGrade.pilotTotalScore}");
    }

    /// <summary>处理提交成绩单按钮点击</summary>
    public void OnClickSubmitGrade()
    {
        // Disabled at once so the grade cannot be submitted twice. Only a failed request in Get
        // turns it back on; the successful paths end in a scene change or the comparison panel.
        submitGradeButton.interactable = false;

        print("提交");
        //1.上传成绩
        //2.专业版需求上传第二次
        if (StaticHolder.projectEnum == ProjectEnum.ChalleageProfessional || StaticHolder.projectEnum == ProjectEnum.ChalleagePersonal)
        {
            // Only the two challenge project types send StaticHolder.dlcCode; every other type
            // sends an empty code.
            currentGrade.dlcCode = StaticHolder.dlcCode;
        }
        else
        {
            currentGrade.dlcCode = "";
        }
        currentGrade.groupName = StaticHolder.CurrentGroupName;

        //第一次
        if (StaticHolder.CurrentDriveIndex == 1)
        {
            // First drive: when FlyTwiceThisTime is set, nothing is sent yet. The index moves to 2
            // and the start menu loads so the second flight can be flown, and the grade goes out
            // only after that flight.
            currentGrade.trackFlyTwice = 0;
            //再飞一次
            if (StaticHolder.FlyTwiceThisTime)
            {
                StaticHolder.CurrentDriveIndex = 2;
                _loadSceneManage.loadingScene(SceneEnum.StartMenu2D);
                return;
            }

            //提交成绩
            StartCoroutine(Get(Adress.AddGradelist, JsonUtility.ToJson(currentGrade), 0));
        }
        else
        {
            //同一次连飞两次
            if (StaticHolder.FlyTwiceThisTime)
            {
                // Second visit of a twice-flown run. The grade is marked as a two-flight result,
                // and its time and score come from the upload record, which SwitchByFlyCount may
                // have replaced with the first flight's values, so the better flight is sent.
                currentGrade.trackFlyTwice = 1;
                currentGrade.pilotTotalTime = UIManage.isVR ? planeUploadDataVR.drivingTimeVr : planeUploadData.drivingTime;
                currentGrade.pilotTotalScore = UIManage.isVR ? planeUploadDataVR.drivingScoreVr : planeUploadData.drivingScore;
                //提交成绩，按钮事件
                StartCoroutine(Get(Adress.AddGradelist, JsonUtility.ToJson(currentGrade), 0));
            }
            //第二次
            else
            {
                //提交第二次
                SecondGrade grade = new SecondGrade();
                // A separate second drive is sent as a SecondGrade to its own address. It is tied
                // to the first submission by the id that DataChange stored from that reply's data
                // field.
                grade.flyMode2 = currentGrade.flyMode;
                grade.task2 = currentGrade.task;
                grade.trackName2 = currentGrade.trackName;
                grade.pilotTotalTime2 = currentGrade.pilotTotalTime;
                grade.pilotTotalScore2 = currentGrade.pilotTotalScore;
                grade.groupName = StaticHolder.CurrentGroupName;
                grade.id = StaticHolder.id;
                StartCoroutine(Get(Adress.AddSecondGrade, JsonUtility.ToJson(grade), 0));
            }
        }

    }

    /// <summary>
    /// Sends form as a raw UTF-8 JSON body with a Bearer token and userType client; the login and
    /// codePay addresses go without a token. A successful reply is passed to DataChange with 0.
    /// </summary>
    public IEnumerator Get(string adress, string form)
    {
        UnityWebRequest www = UnityWebRequest.Post(adress, form);
        if (adress != Address.EditorProfessional_login && adress != Address.EditorPersonal_login && adress != Address.codePay)
        {
            www.SetRequestHeader("Authorization", "Bearer " + NetCeShi.token);
        }
        DownloadHandler DH = new DownloadHandlerBuffer();
        www.downloadHandler = DH;

        www.SetRequestHeader("userType", "client");
        www.SetRequestHeader("content-type", "application/json;charset=UTF-8");

        byte[] data = Encoding.UTF8.GetBytes(form);

        // This handler replaces the form-encoded body that UnityWebRequest.Post builds from a
        // string, so the server receives the JSON text as it is.
        www.uploadHandler = new UploadHandlerRaw(data);

        yield return www.SendWebRequest();
        // A network or HTTP error re-enables the submit button so the player can retry; DataChange
        // runs only on success.
        if (www.isNetworkError || www.isHttpError)
        {
            print(www.error + adress);
            submitGradeButton.interactable = true;
        }
        else
        {
            print(www.downloadHandler.text);
            DataChange(adress, www.downloadHandler.text.ToString(), 0);
        }
    }

    /// <summary>
    /// 重载Get方法
    /// </summary>
    /// <param name="adress"></param>
    /// <param name="form"></param>
    /// <param name="numbers">用于标记重载</param>
    /// <returns></returns>
    public IEnumerator Get(string adress, string form,int numbers)
    {
        // Same request as the two-argument Get, except the token is sent without the Bearer
        // prefix, userType is client_professional and numbers is passed on to DataChange. Every
        // grade submission in this class goes through this version.
        UnityWebRequest www = UnityWebRequest.Post(adress, form);
        if (adress != Address.EditorProfessional_login && adress != Address.EditorPersonal_login && adress != Address.codePay)
        {
            www.SetRequestHeader("Authorization", NetCeShi.token);
        }
        DownloadHandler DH = new DownloadHandlerBuffer();
        www.downloadHandler = DH;

        www.SetRequestHeader("userType", "client_professional");
        www.SetRequestHeader("content-type", "application/json;charset=UTF-8");

        byte[] data = Encoding.UTF8.GetBytes(form);

        www.uploadHandler = new UploadHandlerRaw(data);

        yield return www.SendWebRequest();
        if (www.isNetworkError || www.isHttpError)
        {
            print(www.error + adress);
            submitGradeButton.interactable = true;
        }
        else
        {
            print(www.downloadHandler.text);
            DataChange(adress, www.downloadHandler.text.ToString(), numbers);
        }
    }

    public void DataChange(string adress, string s, int numbers)
    {
        if (adress == Adress.AddGradelist)
        {
            // Single-flight runs: on the first drive of a two-drive session, the server's data
            // field is kept as StaticHolder.id, the drive index advances and the start menu loads.
            // Every other single-flight case goes to the main page.
            if (!StaticHolder.FlyTwiceThisTime)
            {
                if (StaticHolder.CurrentDriveIndex == 1 && StaticHolder.TotalDriveCount == 2)
                {
                    StaticHolder.CurrentDriveIndex++;
                    StaticHolder.id = Convert.ToInt32(JsonMapper.ToObject<JsonData>(s)["data"].ToString());
                    _loadSceneManage.loadingScene(SceneEnum.StartMenu2D);
                    return;
                }
                _loadSceneManage.loadingScene("MainPage");
                return;
            }

            // Twice-flown runs stay on this screen and show the comparison panel instead.
            RecordPanel.gameObject.SetActive(true);
            return;
        }
        if (adress == Adress.AddSecondGrade)
        {
            _loadSceneManage.loadingScene("MainPage");
        }
    }

    /// <summary>
    /// Posts a WWWForm with the UIManage token and userType client_professional. Only connection
    /// and data-processing errors are logged as errors, so a reply with an HTTP error status
    /// reaches the else branch and has its body printed.
    /// </summary>
    public IEnumerator Uploaddata(string IpAddress, WWWForm aaaa)
    {
        UnityWebRequest uwr = UnityWebRequest.Post(IpAddress, aaaa);//创建发送请求的格式
        uwr.SetRequestHeader("Authorization", UIManage.token);
        uwr.SetRequestHeader("userType", "client_professional");
        yield return uwr.SendWebRequest();
        if (uwr.result == UnityWebRequest.Result.ConnectionError || uwr.result == UnityWebRequest.Result.DataProcessingError)
        {
            Debug.Log("错误地址：" + IpAddress + "错误信息：" + uwr.error); //如果网络连接失败返回错误信息
        }

        else
        {
            print(uwr.downloadHandler.text.ToString());

        }
    }

    private void OnDestroy()
    {
        // Removes the listeners that Start added to BackToEditor and SavePlane.
        BackToEditor.onClick.RemoveListener(OnClickBackToEditor);
        SavePlane.onClick.RemoveListener(SavePlaneToHanger);
    }

    public void GetWay()
    {
        if (hit.transform.name == "Restart")
        {
            OnClickRestart();
        }
        else if (hit.transform.name == "Signout")
        {
            OnClickQuit();
        }
    }

    /// <summary>
    /// Fills the per-ring table and the header values from the static results; Start runs it before
    /// FillGradeData.
    /// </summary>
    public void ShowScore()
    {
        // With more than one container per list, the pair for Information.mode is chosen and only
        // that mode's image stays active, so mode must be a valid index into all three lists.
        if (indexObjList.Count > 1 && pointObjList.Count > 1)
        {
            indexObj = indexObjList[Information.mode];
            pointObj = pointObjList[Information.mode];
            for (int i = 0; i < modeImageList.Count; i++)
            {
                modeImageList[i].SetActive(false);
            }
            modeImageList[Information.mode].SetActive(true);

        }
        // Rows beyond the mode's ring count of 10, 20 or 25 are blanked. Within that count, scored
        // rings show two decimals and unscored ones show 0. For example, mode 0 with 7 scores and
        // 12 children shows 7 values, three 0 entries and two blank rows.
        for (int i = 0; i < indexObj.transform.childCount; i++)
        {
            if (Information.mode == 0)
            {
                if (i < 10)
                {
                    indexObj.transform.GetChild(i).GetComponent<Text>().text = (i + 1).ToString();
                }
                else
                {
                    indexObj.transform.GetChild(i).GetComponent<Text>().text = "";
                }
                if (i < ThroughRingManage.PerPointList.Count)
                {
                    pointObj.transform.GetChild(i).GetComponent<Text>().text = ThroughRingManage.PerPointList[i].ToString("0.00");
                }
                else if (i < 10)
                {
                    pointObj.transform.GetChild(i).GetComponent<Text>().text = 0.ToString();
                }
                else
                {
                    pointObj.transform.GetChild(i).GetComponent<Text>().text = "";
                }
            }
            else if (Information.mode == 1)
            {
                if (i < 20)
                {
                    indexObj.transform.GetChild(i).GetComponent<Text>().text = (i + 1).ToString();
                }
                else
                {
                    indexObj.transform.GetChild(i).GetComponent<Text>().text = "";
                }
                if (i < ThroughRingManage.PerPointList.Count)
                {
                    pointObj.transform.GetChild(i).GetComponent<Text>().text = ThroughRingManage.PerPointList[i].ToString("0.00");
                }
                else if (i < 20)
                {
                    pointObj.transform.GetChild(i).GetComponent<Text>().text = 0.ToString();
                }
                else
                {
                    pointObj.transform.GetChild(i).GetComponent<Text>().text = "";
                }
            }
            else
            {
                // Any mode other than 0 or 1 is treated as the 25-ring layout.
                if (i < 25)
                {
                    indexObj.transform.GetChild(i).GetComponent<Text>().text = (i + 1).ToString();
                }
                else
                {
                    indexObj.transform.GetChild(i).GetComponent<Text>().text = "";
                }
                if (i < ThroughRingManage.PerPointList.Count)
                {
                    pointObj.transform.GetChild(i).GetComponent<Text>().text = ThroughRingManage.PerPointList[i].ToString("0.00");
                }
                else if (i < 25)
                {
                    pointObj.transform.GetChild(i).GetComponent<Text>().text = 0.ToString();
                }
                else
                {
                    pointObj.transform.GetChild(i).GetComponent<Text>().text = "";
                }
            }

        }


        // The real name takes precedence; the user name appears only when the real name is null or
        // empty.
        if (string.IsNullOrEmpty(StaticHolder.realName))
        {
            titleText.text = StaticHolder.userName;
        }
        else
        {
            titleText.text = StaticHolder.realName;
        }




        // Uses the same mm:ss.ff format as FormatTime, which FillGradeData relies on when it
        // parses this text back.
        _flightTimeText.text = Mathf.FloorToInt(ThroughRingManage.FlightTime / 60F % 60).ToString("00") + ":" + (ThroughRingManage.FlightTime % 60).ToString("00.00");
        _scoreText.text = ThroughRingManage.Point.ToString("0.00");

    }

    public void OnClickQuit()
    {
        // VR and 2D both load StartMenu2D; the loading screen's first child image is then set to
        // the first sprite in saidaos.
        if (UIManage.isVR)
        {
            _loadSceneManage.loadingScene("StartMenu2D");
        }
        else
        {
            _loadSceneManage.loadingScene("StartMenu2D");
        }
        _loadSceneManage.loadingImage.transform.GetChild(0).GetComponent<Image>().sprite = _loadSceneManage.saidaos[0];
    }
    public void OnClickRestart()
    {
        // Picks the restart scene from Information.sceneIndex 0, 1 or 2 together with the VR flag;
        // any other index loads nothing.
        if (Information.sceneIndex == 0)
        {
            if (UIManage.isVR)
            {
                _loadSceneManage.loadingScene("XueShanVR");
            }
            else
            {
                _loadSceneManage.loadingScene("XueShan2D");

            }
        }
        else if (Information.sceneIndex == 1)

        {
            if (UIManage.isVR)

            {
                _loadSceneManage.loadingScene("TejidaoVR");
            }
            else
            {
                _loadSceneManage.loadingScene("Tejidao2D");

            }
        }
        else if (Information.sceneIndex == 2)
        {
            if (UIManage.isVR)

            {
                _loadSceneManage.loadingScene("HaiDaoJiDiVR");
            }
            else
            {
                _loadSceneManage.loadingScene("HaiDaoJiDi2D");

            }
        }
    }
}
