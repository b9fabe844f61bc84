/*
 * Shows the results screen after a dual-task flight and, in simulation, builds and submits the
 * grade for that flight. ShowScore fills per-point rows, the total score, the flight time and the
 * user's name from DualTaskManage and StaticHolder. In simulation, LoadGradeData and FillGradeData
 * build an AircraftGrade from aircraftGrade.json and currentPracticeSetting.json. Outside
 * simulation, Start wires a hangar-save flow: name panel, slot picker, confirmation, thumbnail
 * upload, then a plane-info post. Grade submission branches on CurrentDriveIndex and
 * FlyTwiceThisTime, posts JSON through the Get coroutines, and DataChange turns the response into
 * the next scene load.
 */
using Best.HTTP.JSON.LitJson;
using DG.Tweening;
using Newtonsoft.Json;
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
using UnityEngine.XR;

/// <summary>
/// Every public reference below is dereferenced in Start without null checks, so each must be
/// assigned in the scene for the screen to initialise.
/// </summary>
public class DualTaskScoreDisplay : MonoBehaviour
{
    public Text titleText;
    public Text _flightTimeText;
    public Text _scoreText;
    public GameObject spot;
    public int playerId;
    public List<GameObject> indexObjList = new List<GameObject>();
    public List<GameObject> pointObjList = new List<GameObject>();
    public List<GameObject> modeImageList = new List<GameObject>();
    private Player player;
    /// <summary>
    /// GetWay reads the transform name of this hit to choose between restart and quit.
    /// </summary>
    private RaycastHit hit;

    public Sprite[] ButtonSprits;
    public LoadSceneManage _loadSceneManage;

    /// <summary>
    /// ShowScore walks indexObj's children and indexes pointObj's children with the same i, so
    /// pointObj needs at least as many children as indexObj.
    /// </summary>
    public GameObject indexObj;
    public GameObject pointObj;

    //新增
    public Button submitGradeButton;
    /// <summary>
    /// LoadGradeData always leaves this non-null, FillGradeData writes task, track, time and score
    /// into it, and OnClickSubmitGrade serialises it.
    /// </summary>
    public AircraftGrade currentGrade;

    //返回编辑器按钮（仅编辑器模式显示）
    public Button BackToEditor;
    //保存到机库按钮
    public Button SavePlane;
    //保存机型界面
    public GameObject PlaneNamePanelBG;
    public InputField InputField_Name;//机型名称
                                      //保存槽位选择界面
    public GameObject SelectSlotPanel;

    /// <summary>
    /// Slot number 1 to 5 passed to the plane-info upload; it starts at 1 and is changed only by
    /// the Btn01 to Btn05 listeners.
    /// </summary>
    private int selectSlotIndex = 1;

    /// <summary>
    /// Gathers task, track name, contest id, time and score for the UploadResultEvent; on a second
    /// flight of a two-flight run its time and score become the submitted values.
    /// </summary>
    public PlaneUploadData planeUploadData = new PlaneUploadData();

    /// <summary>
    /// Receives task and track name instead of planeUploadData when UIManage.isVR is set.
    /// </summary>
    public PlaneUploadDataVR planeUploadDataVR = new PlaneUploadDataVR();

    // Start is called before the first frame update
    void Start()
    {
        // currentGrade must exist before FillGradeData writes into it, so the grade file is loaded
        // first.
        if (StaticHolder.IsInSimulation)
        {
            LoadGradeData();
        }
        // ShowScore runs before FillGradeData because FillGradeData parses the flight time and
        // score texts that ShowScore has just written.
        ShowScore();

        if (StaticHolder.IsInSimulation)
        {
            FillGradeData();//写入得分等数据
        }

        // Rewired player for the configured playerId.
        player = ReInput.players.GetPlayer(playerId);
        if (StaticHolder.IsInSimulation)
        {
            // In simulation only the submit button is visible; the editor and hangar buttons are
            // hidden.
            submitGradeButton.gameObject.SetActive(true);
            BackToEditor.gameObject.SetActive(false);
            SavePlane.gameObject.SetActive(false);
        }
        else
        {
            submitGradeButton.gameObject.SetActive(false);
            BackToEditor.gameObject.SetActive(true);
            BackToEditor.transform.Find("Text").GetComponent<Text>().text = "返回";

            // Saving to the hangar is offered only when the back target is the plane editor and
            // the project is not DesignReviewWorks. Whenever the save button is hidden, the back
            // button is moved to x = 0, keeping its y and z.
            if (SceneRecorder.Instance.GetSelect2DGOBackTarget() == SceneEnum.EditPlane)
            {
                if (StaticHolder.projectEnum == ProjectEnum.DesignReviewWorks)
                {
                    SavePlane.gameObject.SetActive(false);
                    BackToEditor.transform.localPosition = new Vector3(0, BackToEditor.transform.localPosition.y, BackToEditor.transform.localPosition.z);
                }
                else
                {
                    SavePlane.gameObject.SetActive(true);
                }
            }
            else
            {
                SavePlane.gameObject.SetActive(false);
                BackToEditor.transform.localPosition = new Vector3(0, BackToEditor.transform.localPosition.y, BackToEditor.transform.localPosition.z);
            }
        }
        //添加返回编辑器按钮点击事件
        BackToEditor.onClick.AddListener(OnClickBackToEditor);

        // These two listeners are added by method name so that OnDestroy can remove them again.
        SavePlane.onClick.AddListener(SavePlaneToHanger);

        //主页面添加事件
        submitGradeButton.onClick.AddListener(OnClickSubmitGrade);

        //保存到机库    内容输入界面
        PlaneNamePanelBG.transform.Find("PlaneNamePanel/Save").GetComponent<Button>().onClick.AddListener(() => {
            // Confirming a name in the name panel moves on to the slot picker.
            showHanegerPlanes();
        });
        PlaneNamePanelBG.transform.Find("PlaneNamePanel/close").GetComponent<Button>().onClick.AddListener(() => {
            PlaneNamePanelBG.SetActive(false);
        });

        //选择槽位界面
        SelectSlotPanel.transform.Find("Save").GetComponent<Button>().onClick.AddListener(() => {
            //选中保存槽位界面显示，其他界面隐藏、不可点击
            SelectSlotPanel.transform.Find("AgreeSavebg").gameObject.SetActive(true);
            // While the confirmation box is open, the Save button and all five slot buttons are
            // disabled so the selected slot cannot change; the close handler re-enables the same
            // six buttons.
            SelectSlotPanel.transform.Find("Save").GetComponent<Button>().enabled = false;
            SelectSlotPanel.transform.Find("Btn01").GetComponent<Button>().enabled = false;
            SelectSlotPanel.transform.Find("Btn02").GetComponent<Button>().enabled = false;
            SelectSlotPanel.transform.Find("Btn03").GetComponent<Button>().enabled = false;
            SelectSlotPanel.transform.Find("Btn04").GetComponent<Button>().enabled = false;
            SelectSlotPanel.transform.Find("Btn05").GetComponent<Button>().enabled = false;
        });
        //槽位关闭保存界面
        SelectSlotPanel.transform.Find("close").GetComponent<Button>().onClick.AddListener(() =>
        {
            //关闭保存槽位界面
            SelectSlotPanel.transform.Find("AgreeSavebg").gameObject.SetActive(false);
            SelectSlotPanel.transform.Find("Save").GetComponent<Button>().enabled = true;
            SelectSlotPanel.transform.Find("Btn01").GetComponent<Button>().enabled = true;
            SelectSlotPanel.transform.Find("Btn02").GetComponent<Button>().enabled = true;
            SelectSlotPanel.transform.Find("Btn03").GetComponent<Button>().enabled = true;
            SelectSlotPanel.transform.Find("Btn04").GetComponent<Button>().enabled = true;
            SelectSlotPanel.transform.Find("Btn05").GetComponent<Button>().enabled = true;
        });
        //同意保存
        SelectSlotPanel.transform.Find("AgreeSavebg").transform.Find("AgreeSave").GetComponent<Button>().onClick.AddListener(() => {
            //先屏幕截图，暂时用读取图片替代（截图可能中间有界面显示）
            Texture2D newTexture = new Texture2D(480, 270);
            // The thumbnail comes from Screenshot.png in StreamingAssets, not from a live capture.
            // LoadImage resizes the 480x270 texture to the file's own dimensions, and ReadAllBytes
            // throws if the file is missing.
            newTexture.LoadImage(System.IO.File.ReadAllBytes(Path.Combine(Application.streamingAssetsPath, "Screenshot.png")));
            newTexture.Apply();

            // The editor-to-fly flag and the temporary UI data are cleared before the upload
            // starts. UploadTextureCallback then posts the plane info.
            StaticHolder.isEditorToFly = false;//用户选择不上传
            StaticHolder.ClearTempData();//清除界面上记录的临时数据
            PersistentSingleton<FunctionCenter>.Instance.uploadTexture(newTexture, 4, UploadTextureCallback);
        });
        //各个槽位的点击事件
        SelectSlotPanel.transform.Find("Btn01").GetComponent<Button>().onClick.AddListener(() => {
            // Each slot button stores its number and tints itself blue and the other four white,
            // so exactly one slot is highlighted and it matches selectSlotIndex.
            selectSlotIndex = 1;
            SelectSlotPanel.transform.Find("Btn01").GetComponent<Image>().color = Color.blue;
            SelectSlotPanel.transform.Find("Btn02").GetComponent<Image>().color = Color.white;
            SelectSlotPanel.transform.Find("Btn03").GetComponent<Image>().color = Color.white;
            SelectSlotPanel.transform.Find("Btn04").GetComponent<Image>().color = Color.white;
            SelectSlotPanel.transform.Find("Btn05").GetComponent<Image>().color = Color.white;
        });
        SelectSlotPanel.transform.Find("Btn02").GetComponent<Button>().onClick.AddListener(() => {
            selectSlotIndex = 2;
            SelectSlotPanel.transform.Find("Btn01").GetComponent<Image>().color = Color.white;
            SelectSlotPanel.transform.Find("Btn02").GetComponent<Image>().color = Color.blue;
            SelectSlotPanel.transform.Find("Btn03").GetComponent<Image>().color = Color.white;
            SelectSlotPanel.transform.Find("Btn04").GetComponent<Image>().color = Color.white;
            SelectSlotPanel.transform.Find("Btn05").GetComponent<Image>().color = Color.white;
        });
        SelectSlotPanel.transform.Find("Btn03").GetComponent<Button>().onClick.AddListener(() => {
            selectSlotIndex = 3;
            SelectSlotPanel.transform.Find("Btn01").GetComponent<Image>().color = Color.white;
            SelectSlotPanel.transform.Find("Btn02").GetComponent<Image>().color = Color.white;
            SelectSlotPanel.transform.Find("Btn03").GetComponent<Image>().color = Color.blue;
            SelectSlotPanel.transform.Find("Btn04").GetComponent<Image>().color = Color.white;
            SelectSlotPanel.transform.Find("Btn05").GetComponent<Image>().color = Color.white;
        });
        SelectSlotPanel.transform.Find("Btn04").GetComponent<Button>().onClick.AddListener(() => {
            selectSlotIndex = 4;
            SelectSlotPanel.transform.Find("Btn01").GetComponent<Image>().color = Color.white;
            SelectSlotPanel.transform.Find("Btn02").GetComponent<Image>().color = Color.white;
            SelectSlotPanel.transform.Find("Btn03").GetComponent<Image>().color = Color.white;
            SelectSlotPanel.transform.Find("Btn04").GetComponent<Image>().color = Color.blue;
            SelectSlotPanel.transform.Find("Btn05").GetComponent<Image>().color = Color.white;
        });
        SelectSlotPanel.transform.Find("Btn05").GetComponent<Button>().onClick.AddListener(() => {
            selectSlotIndex = 5;
            SelectSlotPanel.transform.Find("Btn01").GetComponent<Image>().color = Color.white;
            SelectSlotPanel.transform.Find("Btn02").GetComponent<Image>().color = Color.white;
            SelectSlotPanel.transform.Find("Btn03").GetComponent<Image>().color = Color.white;
            SelectSlotPanel.transform.Find("Btn04").GetComponent<Image>().color = Color.white;
            SelectSlotPanel.transform.Find("Btn05").GetComponent<Image>().color = Color.blue;
        });
    }
    /// <summary>
    /// 打开保存机库界面
    /// </summary>
    private void SavePlaneToHanger()
    {
        PlaneNamePanelBG.gameObject.SetActive(true);
    }
    private void showHanegerPlanes()
    {
        // Shows the slot picker's parent container and lets FunctionCenter fill the slot
        // thumbnails.
        SelectSlotPanel.transform.parent.gameObject.SetActive(true);
        PersistentSingleton<FunctionCenter>.Instance.initThumbnailItem(SelectSlotPanel);
    }
    private void UploadTextureCallback()
    {
        // Runs after the thumbnail upload finishes, using the name typed in the input field and
        // the highlighted slot.
        UploadPlaneMessage(InputField_Name.text, selectSlotIndex);
    }
    private void UploadPlaneMessage(string _chartletName, int _slot)
    {
        // The aircraft definition is sent verbatim from currentAircraft.json, with the thumbnail
        // path from StaticHolder. The typed name is stored as both name and chartletName.
        string planeInfo = System.IO.File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "currentAircraft.json"));
        PlaneInfoData planeInfoData = new PlaneInfoData();
        planeInfoData.uuid = StaticHolder.UUID;
        planeInfoData.planeInfo = planeInfo;
        planeInfoData.chartlet = StaticHolder.thumbnailPath;
        planeInfoData.chartletName = _chartletName;
        planeInfoData.name = _chartletName;
        planeInfoData.slot = _slot;
        Debug.Log(JsonUtility.ToJson(planeInfoData));
        // Only the Competition and Entertainment projects post the data, each to its own endpoint;
        // for any other project type the method just logs and the scene stays.
        if (StaticHolder.projectEnum == ProjectEnum.Competition)
        {
            // After the post completes, the callback returns to the main page.
            PersistentSingleton<FunctionCenter>.Instance.postPlaneData(Adress.EEditorProfessional_upload_planeInfo, JsonUtility.ToJson(planeInfoData), 0, () => {
                _loadSceneManage.loadingScene(SceneEnum.MainPage);
            });
        }
        else if (StaticHolder.projectEnum == ProjectEnum.Entertainment)
        {
            PersistentSingleton<FunctionCenter>.Instance.postPlaneData(Adress.EditorPersonal_upload_planeInfo, JsonUtility.ToJson(planeInfoData), 0, () => {
                _loadSceneManage.loadingScene(SceneEnum.MainPage);
            });
        }
    }

    //新增 返回编辑器按钮 点击事件
    private void OnClickBackToEditor()
    {
        // Leaving a flight that was started from the editor turns the editor-to-fly flag into a
        // back-to-editor flag.
        if (StaticHolder.isEditorToFly)
        {
            StaticHolder.isBackToEditor = true;
            StaticHolder.isEditorToFly = false;
        }

        // If there is no recorded back target, the click does nothing.
        string targetScene = SceneRecorder.Instance.GetSelect2DGOBackTarget();
        if (!string.IsNullOrEmpty(targetScene))
        {
            // A MainPage target is redirected to SelectMenu2D.
            if (targetScene == SceneEnum.MainPage)
            {
                targetScene = SceneEnum.SelectMenu2D;
            }

            if (targetScene == SceneEnum.EditPlane)
            {
                StaticHolder.isBackToEditor = true;
            }
            _loadSceneManage.loadingScene(targetScene);
        }
    }

    /// <summary>
    /// 从JSON文件中读取aircraftGrade
    /// </summary>
    private void LoadGradeData()
    {
        // 构建JSON文件路径
        string filePath = Application.streamingAssetsPath + "/aircraftGrade.json";

        // 检查文件是否存在
        if (File.Exists(filePath))
        {
            // A missing file, a read or parse failure, or a null result each fall back to a fresh
            // AircraftGrade, so callers never see null.
            try
            {
                string jsonString = File.ReadAllText(filePath);
                currentGrade = JsonConvert.DeserializeObject<AircraftGrade>(jsonString);

                if (currentGrade == null)
                {
                    currentGrade = new AircraftGrade();
                }
                Debug.Log("成功加载 aircraftGrade.json");
            }
            catch (Exception e)
            {
                Debug.LogError("读取 aircraftGrade.json 失败: " + e.Message);
                currentGrade = new AircraftGrade();
            }
        }
        else
        {
            Debug.LogWarning("找不到 aircraftGrade.json 文件: " + filePath);
            currentGrade = new AircraftGrade();
        }
    }

    private void FillGradeData()
    {
        // 从currentPracticeSetting.json读取界面下拉框选中的值
        string settingFilePath = Application.streamingAssetsPath + "/currentPracticeSetting.json";

        // If the settings file is missing, task and track name keep whatever the loaded grade
        // held.
        if (File.Exists(settingFilePath))
        {
            string settingJson = File.ReadAllText(settingFilePath);
            var settingData = JsonConvert.DeserializeObject<Dictionary<string, object>>(settingJson);

            // The first flight, and every flight of a run that flies twice, uses the plain task
            // and trackName keys. A lone second flight uses the keys with the 2 suffix, and only
            // that branch also sets flyMode.
            if (StaticHolder.CurrentDriveIndex == 1 || StaticHolder.FlyTwiceThisTime)
            {
                //填充task字段（包含航线名）
                if (settingData.ContainsKey("task"))
                {
                    currentGrade.task = settingData["task"].ToString();
                    if (UIManage.isVR)
                    {
                        planeUploadDataVR.taskVR = settingData["task"].ToString();
                    }
                    else
                    {
                        planeUploadData.task = settingData["task"].ToString();
                    }
                }

                //填充航线名trackName字段
                if (settingData.ContainsKey("trackName"))
                {
                    currentGrade.trackName = settingData["trackName"].ToString();
                    if (UIManage.isVR)
                    {
                        planeUploadDataVR.trackNameVR = settingData["trackName"].ToString();
                    }
                    else
                    {
                        planeUploadData.trackName = settingData["trackName"].ToString();
                    }
                }
                print("planeUploadData.trackName:" + planeUploadData.trackName + "-" + "--planeUploadData.task:" + planeUploadData.task);
            }
            else
            {

                //填充飞行模式字段
                if (settingData.ContainsKey("flyMode2"))
                {
                    currentGrade.flyMode = settingData["flyMode2"].ToString();
                }

                //填充task字段（包含航线名）
                if (settingData.ContainsKey("task2"))
                {
                    currentGrade.task = settingData["task2"].ToString();
                    if (UIManage.isVR)
                    {
                        planeUploadDataVR.taskVR = settingData["task2"].ToString();
                    }
                    else
                    {
                        planeUploadData.task = settingData["task2"].ToString();
                    }
                }

                //填充航线名trackName字段
                if (settingData.ContainsKey("trackName2"))
                {
                    currentGrade.trackName = settingData["trackName2"].ToString();
                    if (UIManage.isVR)
                    {
                        planeUploadDataVR.trackNameVR = settingData["trackName2"].ToString();
                    }
                    else
                    {
                        planeUploadData.trackName = settingData["trackName2"].ToString();
                    }
                }
                print("planeUploadData.trackName:" + planeUploadData.trackName + "-" + "--planeUploadData.task:" + planeUploadData.task);
            }
        }

        //填充飞行时间
        if (_flightTimeText != null && !string.IsNullOrEmpty(_flightTimeText.text))
        {
            try
            {
                // 解析飞行时间，格式为"MM:SS.CC"
                string[] timeParts = _flightTimeText.text.Split(':');
                if (timeParts.Length == 2)
                {
                    int minutes = int.Parse(timeParts[0]);
                    float seconds = float.Parse(timeParts[1]);

                    // 转换为总秒数
                    float totalSeconds = minutes * 60 + seconds;
                    currentGrade.pilotTotalTime = totalSeconds.ToString("F2");
                }
            }
            catch (Exception e)
            {
                Debug.LogError("解析飞行时间失败: " + e.Message);
                currentGrade.pilotTotalTime = "0.00";
            }
        }
        else
        {
            // 如果_flightTimeText为空，尝试从DualTaskManage获取
            if (DualTaskManage.FlightTime > 0)
            {
                currentGrade.pilotTotalTime = DualTaskManage.FlightTime.ToString("F2");
            }
            else
            {
                currentGrade.pilotTotalTime = "0.00";
            }
        }

        //填充得分
        if (_scoreText != null && !string.IsNullOrEmpty(_scoreText.text))
        {
            // 直接使用_scoreText的内容作为得分
            currentGrade.pilotTotalScore = _scoreText.text;

        }
        else
        {
            // 如果_scoreText为空，尝试从DualTaskManage获取
            currentGrade.pilotTotalScore = DualTaskManage.Point.ToString("F2");

        }
        // The contest id, time and score are copied into planeUploadData and announced. The
        // null-conditional skips the publish when no EventManager instance exists.
        planeUploadData.id = NetCeShi.contestId;
        planeUploadData.drivingTime = currentGrade.pilotTotalTime;
        planeUploadData.drivingScore = currentGrade.pilotTotalScore;
        EventManager.Instance?.GetBroker<UploadResultEvent>().Publish(new UploadResultEvent(planeUploadData));

        Debug.Log("填充成绩数据: task=" + currentGrade.task + ", trackName=" + currentGrade.trackName +
            ", pilotTotalTime=" + currentGrade.pilotTotalTime + ", pilotTotalScore=" + currentGrade.pilotTotalScore);
    }

    /// <summary>
    /// 上传成绩按钮
    /// </summary>
    public void OnClickSubmitGrade()
    {
        // The button stays disabled until a request fails; only the failure branches of Get
        // re-enable it.
        submitGradeButton.interactable = false;//防止按钮重复点击
        print("提交");
        // Only the DLC project types send a DLC code; all others send an empty string.
        if (StaticHolder.projectEnum == ProjectEnum.CompetitionDlc ||
            StaticHolder.projectEnum == ProjectEnum.DesignReviewDlc)
        {
            currentGrade.dlcCode = StaticHolder.dlcCode;
        }
        else
        {
            currentGrade.dlcCode = "";
        }
        currentGrade.groupName = StaticHolder.CurrentGroupName;

        // There are four cases. First flight with FlyTwiceThisTime: the index becomes 2 and the
        // start menu reloads, with no upload. First flight alone: the grade is posted with
        // trackFlyTwice 0. Later flight with FlyTwiceThisTime: it is posted with trackFlyTwice 1.
        // Later flight without it: a SecondGrade is posted, keyed by the StaticHolder.id that
        // DataChange stored.
        if (StaticHolder.CurrentDriveIndex == 1)
        {
            //不管是什么模式，都先上传，trackFlyTwice都等于0
            currentGrade.trackFlyTwice = 0;

            if (StaticHolder.FlyTwiceThisTime)//需要飞两次
            {
                StaticHolder.CurrentDriveIndex = 2;//索引变为2
                _loadSceneManage.loadingScene(SceneEnum.StartMenu2D);//加载下一次飞行
            }
            else
            {
                StartCoroutine(Get(Adress.AddGradelist, JsonUtility.ToJson(currentGrade), 0));//否则结束，上传数据
            }
        }
        else
        {
            if (StaticHolder.FlyTwiceThisTime == true)
            {
                currentGrade.trackFlyTwice = 1;
                // Time and score come from planeUploadData, which FillGradeData filled from this
                // flight's labels.
                currentGrade.pilotTotalTime = planeUploadData.drivingTime;
                currentGrade.pilotTotalScore = planeUploadData.drivingScore;

                StartCoroutine(Get(Adress.AddGradelist, JsonUtility.ToJson(currentGrade), 0));
            }
            else
            {
                SecondGrade secondGrade = new SecondGrade();
                secondGrade.flyMode2 = currentGrade.flyMode;
                secondGrade.task2 = currentGrade.task;
                secondGrade.trackName2 = currentGrade.trackName;
                secondGrade.pilotTotalTime2 = currentGrade.pilotTotalTime;
                secondGrade.pilotTotalScore2 = currentGrade.pilotTotalScore;
                secondGrade.groupName = StaticHolder.CurrentGroupName;
                secondGrade.id = StaticHolder.id;

                StartCoroutine(Get(Adress.AddSecondGrade, JsonUtility.ToJson(secondGrade), 0));
            }
        }
    }


    //下面是上传数据的一些方法：
    public IEnumerator Get(string adress, string form)
    {
        // The form string is replaced by a raw UTF-8 upload handler, so the body is the JSON
        // exactly as given. This overload sends the token with a "Bearer " prefix and userType
        // "client", and passes 0 to DataChange.
        UnityWebRequest www = UnityWebRequest.Post(adress, form);

        // The login and code-pay addresses are sent without an Authorization header.
        if (adress != Address.EditorProfessional_login && adress != Address.EditorPersonal_login && adress != Address.codePay)
        {
            www.SetRequestHeader("Authorization", "Bearer " + NetCeShi.token);//给服务器添加登陆信息等
        }
        www.downloadHandler = new DownloadHandlerBuffer();
        www.SetRequestHeader("userType", "client");
        www.SetRequestHeader("content-type", "application/json;charset=UTF-8");
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(form);
        www.uploadHandler = new UploadHandlerRaw(bytes);
        yield return www.SendWebRequest();

        // On failure the submit button is re-enabled so the user can retry; on success the body is
        // routed by DataChange.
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
    /// Identical flow to the overload above, except that the token is sent without a prefix,
    /// userType is "client_professional", and numbers is forwarded to DataChange.
    /// </summary>
    public IEnumerator Get(string adress, string form, int numbers)
    {
        UnityWebRequest www = UnityWebRequest.Post(adress, form);
        if (adress != Address.EditorProfessional_login && adress != Address.EditorPersonal_login && adress != Address.codePay)
        {
            www.SetRequestHeader("Authorization", NetCeShi.token);//给服务器添加登陆信息等
        }

        www.downloadHandler = new DownloadHandlerBuffer();
        www.SetRequestHeader("userType", "client_professional");
        www.SetRequestHeader("content-type", "application/json;charset=UTF-8");
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(form);
        www.uploadHandler = new UploadHandlerRaw(bytes);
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
            // The first of two flights reads the new record id from the response's "data" field;
            // for example {"data": 42} sets StaticHolder.id to 42, which the later SecondGrade
            // post uses. It then advances the drive index and reloads the start menu. Any other
            // grade upload returns to the main page.
            if (StaticHolder.CurrentDriveIndex == 1 && StaticHolder.TotalDriveCount == 2)
            {
                //第一次飞行完成，准备第二次
                StaticHolder.CurrentDriveIndex++;
                JsonData json = JsonMapper.ToObject<JsonData>(s);
                StaticHolder.id = Convert.ToInt32(json["data"].ToString());
                _loadSceneManage.loadingScene(SceneEnum.StartMenu2D);
            }
            else
            {
                //全部飞行完成，返回主页
                _loadSceneManage.loadingScene("MainPage");
            }
        }
        else if (adress == Adress.AddSecondGrade)
        {
            //第二次上传成功，回到主页
            _loadSceneManage.loadingScene("MainPage");
        }
    }
    /// <summary>
    /// Posts a WWWForm with UIManage.token and the professional user type, and only logs the
    /// outcome without routing to any scene.
    /// </summary>
    public IEnumerator Uploaddata(string IpAddress, WWWForm aaaa)
    {
        UnityWebRequest uwr = UnityWebRequest.Post(IpAddress, aaaa);
        uwr.SetRequestHeader("Authorization", UIManage.token);//给服务器添加登陆信息等
        uwr.SetRequestHeader("userType", "client_professional");
        yield return uwr.SendWebRequest();
        // Connection and data-processing errors are logged with the address; any other result
        // prints the response body.
        if (uwr.result == UnityWebRequest.Result.ConnectionError || uwr.result == UnityWebRequest.Result.DataProcessingError)
        {
            Debug.Log("错误地址：" + IpAddress + "错误信息：" + uwr.error);
        }
        else
        {
            print(uwr.downloadHandler.text.ToString());
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    private void OnDestroy()
    {
        // Only the two method-group listeners are removed; the lambda listeners on the panel
        // buttons are left in place.
        BackToEditor.onClick.RemoveListener(OnClickBackToEditor);
        SavePlane.onClick.RemoveListener(SavePlaneToHanger);
    }

    public void GetWay()
    {
        // A hit named Restart restarts and one named Signout quits; any other name does nothing.
        if (hit.transform.name == "Restart")
        {
            OnClickRestart();
        }
        else if (hit.transform.name == "Signout")
        {
            OnClickQuit();
        }
    }

    public void ShowScore()
    {
        // Rows 1 to 10 are numbered and later rows are left blank. Points come from PerPointList
        // while it has entries; missing entries among the first ten rows show "0", and later rows
        // are blank. For example, with {8.5, 9} and 12 children, the rows read 8.50, 9.00, then
        // eight "0" values, then two blanks.
        for (int i = 0; i < indexObj.transform.childCount; i++)
        {
            if (i < 10)
                indexObj.transform.GetChild(i).GetComponent<Text>().text = (i + 1).ToString();
            else
                indexObj.transform.GetChild(i).GetComponent<Text>().text = "";
            if (i < DualTaskManage.PerPointList.Count)
                pointObj.transform.GetChild(i).GetComponent<Text>().text = DualTaskManage.PerPointList[i].ToString("0.00");
            else if (i < 10)
                pointObj.transform.GetChild(i).GetComponent<Text>().text = 0.ToString();
            else
                pointObj.transform.GetChild(i).GetComponent<Text>().text = "";
        }

        // The real name is shown when present, otherwise the user name.
        if (string.IsNullOrEmpty(StaticHolder.realName))
        {
            titleText.text = StaticHolder.userName;
        }
        else
        {
            titleText.text = StaticHolder.realName;
        }

        // For example, 83.456 seconds gives floor(83.456 / 60) % 60 = 1, shown as "01", and 83.456
        // % 60 = 23.456, shown as "23.46", so the label reads "01:23.46". Minutes wrap at 60.
        _flightTimeText.text = Mathf.FloorToInt((DualTaskManage.FlightTime / 60) % 60).ToString("00") + ":" + (DualTaskManage.FlightTime % 60).ToString("00.00");
        _scoreText.text = DualTaskManage.Point.ToString("0.00");
    }

    public void OnClickQuit()
    {
        // Both branches load StartMenu2D. After the load starts, the first child image of the
        // loading screen is given the first saidaos sprite.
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
        // ShaMo is reloaded only when sceneIndex is 7 in simulation or 6 outside it; any other
        // index leaves the scene unchanged.
        if (StaticHolder.IsInSimulation)
        {
            if (Information.sceneIndex == 7)
            {
                if (UIManage.isVR)
                {
                    _loadSceneManage.loadingScene("ShaMo");
                }
                else
                {
                    _loadSceneManage.loadingScene("ShaMo");
                }
            }
        }
        else if (Information.sceneIndex == 6)
        {
            if (UIManage.isVR)
            {
                _loadSceneManage.loadingScene("ShaMo");
            }
            else
            {
                _loadSceneManage.loadingScene("ShaMo");
            }
        }
    }
}
