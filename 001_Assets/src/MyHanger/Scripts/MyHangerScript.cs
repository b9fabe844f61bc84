using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using System.IO;
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine.Networking;

public class MyHangerScript : MonoBehaviour
{
    /// <summary>
    /// Index of the selected plane into HangerDatas, planeNames and the children of itemsParent. It
    /// is static, so it survives scene loads and a return to the hangar starts on the last plane.
    /// LoadLocalPlanesForManageMode resets it to 0, and InitButton and RenumberItemsAfterDelete
    /// pull it back into range.
    /// </summary>
    public static int pageindex;
    public Button LeftButton;//前一页
    public Button RightButton;//后一页
    public Button FinishButton;//完成挑选
    public Button ExportButton;//导出图片（机库图片）
    public Button EditorButton;//继续创作按钮
    public Button BackButton;//返回
    public Button ManageHangerButton;
    public Button ClearHangerButton;
    public Button HelpButton;
    public Button CloseHelpButton;
    public HangerData data;
    /// <summary>
    /// FinishButton reads the caption text of this dropdown to choose the thrust force.
    /// </summary>
    public Dropdown dpdn;//下拉列表
    public GameObject itemPrefab;//下方item
    public Transform itemsParent;//下方item放置位置
    public Text username;//用户名称
    public Text planename;//飞机名称
    public NetworkManager netManager;

    //存储飞机的GameObject和结构字段
    public GameObject PlaneBody;
    public GameObject LeftWing;
    public GameObject RightWing;
    public GameObject Tail_H_L;
    public GameObject Tail_H_R;
    public GameObject Tail_V;
    public GameObject ParameterPanel;//飞机文字参数面板
    public GameObject ClearAllPlanePanel;//清空所有飞机面板
    public GameObject ClearOnePlanePanel;//清空一架飞机面板
    /// <summary>
    /// Prototype part sets, indexed two ways: by the module indices in PlaneData.moduleIndex when
    /// parts are shown, and by texture slot 0 to 3 when SetMeshTexture paints them. So it needs at
    /// least four entries and one entry per module index in use.
    /// </summary>
    public List<PlaneProtoType> planeProtoTypes;
    /// <summary>
    /// Local plane list read by display code. The version 3 and manage-mode loaders add the same
    /// HangerData object to this list and to PlaneDataManager.Instance.HangerDatas and add one name
    /// to planeNames, so index i means the same plane in all three.
    /// </summary>
    public List<HangerData> HangerDatas;//合计几架飞机
    /// <summary>
    /// The selected plane's four paint textures by slot. A null slot means not loaded, and readers
    /// then fall back to BaseTexturesList at the same slot.
    /// </summary>
    public List<Texture2D> TexturesList;
    /// <summary>
    /// Fallback textures for slots 0 to 3, used when a plane has no texture URL or its slot has not
    /// loaded yet.
    /// </summary>
    public List<Texture2D> BaseTexturesList = new List<Texture2D>();
    /// <summary>
    /// Plane index to a four-slot array of loaded textures. RemoveLocalPlaneByIndex moves keys down
    /// after a delete, and TrimPlaneTextureCache evicts entries to keep memory bounded.
    /// </summary>
    public Dictionary<int, Texture2D[]> localTextureCache = new Dictionary<int, Texture2D[]>();//飞机索引 -> 4张贴图
    /// <summary>
    /// True while the head of _downLoadAction is running. Update keeps the selection and launch
    /// buttons locked while it is set.
    /// </summary>
    private bool isDownLoad;//协程开关
    /// <summary>
    /// Queue of texture-load starters. The head stays in the list while it runs, and the loader
    /// removes index 0 when it finishes or gives up, so only one texture loads at a time.
    /// </summary>
    private List<Action> _downLoadAction;
    public GameObject RenderCanvas;
    public Button airInfoButton;
    /// <summary>
    /// Nullable so that the first Update sees a value that differs from both true and false and
    /// writes the button state once.
    /// </summary>
    private bool? airInfoInteractableApplied; // 飞机档案按钮交互态缓存（结果变化时才写 interactable）
    public GameObject airInfoSureObj;
    public Button airInfoSureButton;
    public InputField userNameInputField;
    public InputField airNameInputField;
    /// <summary>
    /// Paired by index with renderTextures and rawImages: camera i renders into renderTextures[i],
    /// and rawImages[i] shows the result.
    /// </summary>
    public Camera[] shotCameras;
    public RawImage[] rawImages;
    public Camera uiCamera;
    [Tooltip("分享服务组件。留空 = 运行时自动在当前物体上查找/添加。\n⚠️ 想自己设计分享界面（布局/按钮/位置）：先在本物体上 Add Component → AircraftArchiveShareService，\n再把你自己搭好的控件拖进它的「自定义 UI」字段；填了就用你的，没填的仍用代码生成。")]
    public AircraftArchiveShareService shareService;

    /// <summary>
    /// Created in Start only for versions 0 and 1 when not coming from the new hangar. While it is
    /// null, RenderShotViews returns and ApplyCaptureFraming uses a 16:9 aspect.
    /// </summary>
    private RenderTexture[] renderTextures;
    public int screenshotWidth = 256;
    public int screenshotHeight = 256;
    public List<Text> aircraftInfoTextList = new List<Text>();//档案数据界面中飞机信息文本内容
    /// <summary>
    /// Starts at -1 so that the first fill of the name field counts as a plane change.
    /// </summary>
    private int lastAutoAirNameIndex = -1; // 上次按机库飞机名自动填充时的 pageindex，用于在切换飞机时刷新默认命名
    private string lastAutoAirName; // 上次自动填入命名框的飞机名
    /// <summary>
    /// Set while RefreshViewsWhenTexturesReady waits, so repeated RefreshArchiveViews calls start
    /// only one waiting coroutine.
    /// </summary>
    private bool isWaitingTextureRefresh;

    public Button AiButton;
    public GameObject chatRoot;
    public GameObject zxingObj;

    public List<Button> buttonsList = new List<Button>();//下方item按钮
    /// <summary>
    /// Remembered by RemovePlaneByIndex until the confirm button is pressed. Its meaning depends on
    /// the path: the item index in manage mode, the item's ItemID for other new-hangar items, and
    /// the item index plus one in the master hangar.
    /// </summary>
    private int deletePlaneIndex = -1;//待删除飞机索引
    /// <summary>
    /// Makes the strip scroll in CheckItems happen once per script instance.
    /// </summary>
    private bool isOnce;
    /// <summary>
    /// Copy of the plane for printing. Its children are indexed by module index, and each has six
    /// part children in the order body, left wing, right wing, left tail, right tail, vertical
    /// tail, which ShowPlanePart and CheckAndAujustData mirror from the shown parts.
    /// </summary>
    public GameObject printObj;//打印用飞机

    /// <summary>
    /// New-hangar downloads try a URL up to this many times, waiting DownloadRetryDelay seconds
    /// between tries, so three failures cost two waits of two seconds before the queue moves on.
    /// </summary>
    private const int MaxDownloadRetryTimes = 3;
    private const float DownloadRetryDelay = 2f;
    /// <summary>
    /// Upper limit for files kept in ImageCache when CleanupImageCache runs at Start.
    /// </summary>
    private const int ImageCacheMaxFiles = 200;
    /// <summary>
    /// Upper limit for planes kept in localTextureCache; TrimPlaneTextureCache enforces it after
    /// each insert.
    /// </summary>
    private const int MaxCachedPlaneTextureSets = 3;
    /// <summary>
    /// Static list of cache file names whose download has been queued; being static, it lasts
    /// across scene loads.
    /// </summary>
    private static List<string> files;

    /// <summary>
    /// Maps a scene number to a loading image index for SceneLoader: 0 and 1 give 0, 2 gives 1, 3
    /// and 5 give 2, 4 gives 3, and any other value gives 0. For example, the editor button passes
    /// 2 and gets 1.
    /// </summary>
    private int GetImageIndexBySceneIndex(int sceneIndex)
    {
        if (sceneIndex == 0 || sceneIndex == 1)
        return 0;
        else if (sceneIndex == 2)
        return 1;
        else if (sceneIndex == 3 || sceneIndex == 5)
        return 2;
        else if (sceneIndex == 4)
        return 3;
        else
        return 0;
    }
    //截图相关
    private Texture2D screenshot;
    /// <summary>
    /// Allocated on each CreateUI call at the current screen size; OnDestroy destroys the latest
    /// one.
    /// </summary>
    private RenderTexture uiRT;
    public GameObject loadingBg;

    /// <summary>
    /// Reports only the running flag. The queue can still hold work while this is false, between
    /// one loader ending and the next Update; IsPlaneTextureReady checks both.
    /// </summary>
    public bool IsDownloading
    {
        get { return isDownLoad; }
    }

    /// <summary>
    /// Order matters: the cache folder and flags come first, the archive capture setup runs for
    /// versions 0 and 1, hangar data is then loaded per version, and the button listeners are
    /// attached last.
    /// </summary>
    void Start()
    {
        // A local network setup cannot manage the hangar, so the manage button is disabled.
        if (NetworkManager.isLocal)
        {
            ManageHangerButton.interactable = false;
        }

        // The chat objects are found by name under chatRoot, so renaming them in the hierarchy
        // stops this button from working.
        AiButton.onClick.AddListener(() =>
        {
            chatRoot.transform.Find("Canvas-Chat").gameObject.SetActive(true);
            chatRoot.transform.Find("LogicAdd").GetComponent<DialogueSmallChatPanelController>().Init();
            chatRoot.transform.Find("LogicAdd").GetComponent<DialogueUIController>().Init();
            chatRoot.transform.Find("Canvas-Chat/SmallChatPanel/Root/Toggle").GetComponent<Toggle>().isOn = true;
        });
        //缓存文件夹创建
        if (!Directory.Exists(Application.streamingAssetsPath + "/ImageCache/"))
        {
            // Texture downloads write PNG files into this folder through path, so it has to exist
            // before the first loader runs.
            Directory.CreateDirectory(Application.streamingAssetsPath + "/ImageCache/");
        }
        // 清理缓存：保留最新 ImageCacheMaxFiles 个，超出的按修改时间从旧删起。
        CleanupImageCache(Application.streamingAssetsPath + "/ImageCache/");
        // Clears the flags that tell later scenes where the plane came from;
        // TransferAirplaneParameter and the editor button set them again.
        PlaneDataManager.Instance.isFromHanger = false;
        PlaneDataManager.Instance.isBackToEditor = false;
        isDownLoad = false;
        // The queue must exist before the first Update, because checkDownloadquene reads its
        // Count; Start runs before that first Update.
        _downLoadAction = new List<Action>();
        HangerDatas = new List<HangerData>();
        // Looked up at runtime, replacing any Inspector value; the rest of Start needs a
        // NetworkManager in the scene.
        netManager = FindObjectOfType<NetworkManager>();
        // Fresh singleton lists so that planes from an earlier visit do not mix with the ones
        // loaded now.
        PlaneDataManager.Instance.HangerDatas = new List<HangerData>();
        PlaneDataManager.Instance.planeNames = new List<string>();
        // 「档案」按钮文字随环境切换（个人版为「飞机分享」，其它为「飞机档案」）。
        ApplyArchiveButtonLabel();
        // Archive capture exists only in versions 0 and 1, and not when arriving from the new
        // hangar.
        if (netManager.version == 1 || netManager.version == 0)
        {
            if (!StaticHolder.isFromNewHanger)
            {
                airInfoButton.gameObject.SetActive(true);
                
                RenderCanvas.gameObject.SetActive(true);
                // One RenderTexture with a 24-bit depth buffer per shot camera, sized by the
                // camera's position in the array.
                renderTextures = new RenderTexture[shotCameras.Length];
                for (int i = 0; i < shotCameras.Length; i++)
                {
                    // 飞机档案分享图：每个视角用自己的图幅比例。
                    //   第一个视角 4:3 → 1600×1200
                    //   第二个视角 16:9 → 1600×900
                    //   其余视角 2:1 → 1800×900
                    if (i == 0)
                        renderTextures[i] = new RenderTexture(1600, 1200, 24);
                    else if (i == 1)
                        renderTextures[i] = new RenderTexture(1600, 900, 24);
                    else
                        renderTextures[i] = new RenderTexture(1800, 900, 24);
                    // Four samples per pixel on each capture target.
                    renderTextures[i].antiAliasing = 4; // 抗锯齿
                }
                // Opening the archive panel fills the pilot name, proposes a plane name and starts
                // the view capture in the background. The pilot name is netManager.username when
                // StaticHolder.realName is empty and netManager.realname otherwise.
                airInfoButton.onClick.AddListener(() =>
                {   
                    airInfoSureObj.gameObject.SetActive(true);
                    //写入用户名
                    if (string.IsNullOrEmpty(StaticHolder.realName))
                        userNameInputField.text = netManager.username;
                    else
                        userNameInputField.text = netManager.realname;
                    // Only overwrites the name field when the plane changed or the player has not
                    // edited it.
                    FillAirNameInputFromHanger();
                    ///截图
                    StartCoroutine(CaptureAllViews());
                });
                // Version 1 hands the confirm step to the share service; version 0 keeps the
                // panel's own confirm button.
                if (netManager.version == 1)
                {
                    airInfoSureButton.onClick.RemoveAllListeners();   // 卸掉 Inspector 里残留的按钮绑定
                    airInfoSureButton.gameObject.SetActive(false);    // 个人版不用原来面板上的按钮
                    SetupArchiveShare();   // 新分享系统
                }
                else if (netManager.version == 0)
                {
                    // Uses the assigned service, else one on this object, else adds one, then
                    // hides its two entry buttons because version 0 confirms through
                    // airInfoSureButton. The service must have uiShareEntryButton and
                    // uiMomentsEntryButton set.
                    AircraftArchiveShareService svc =
                        shareService != null ? shareService : GetComponent<AircraftArchiveShareService>();
                    if (svc == null) svc = gameObject.AddComponent<AircraftArchiveShareService>();
                    shareService = svc;
                    shareService.uiShareEntryButton.gameObject.SetActive(false);
                    shareService.uiMomentsEntryButton.gameObject.SetActive(false);
                    airInfoSureButton.gameObject.SetActive(true);
                    // Copies the pilot into text slot 0 and the plane name into slot 12, captures
                    // the UI camera into screenshot and uploads it. CreateUI must run before
                    // OnClickAirInfoButton, because the upload sends the screenshot field.
                    airInfoSureButton.onClick.AddListener(() =>
                    {
                        //写入用户名
                        aircraftInfoTextList[0].text = userNameInputField.text;
                        // 飞机名称随命名框写入
                        aircraftInfoTextList[12].text = airNameInputField.text;

                        ///截图
                        CreateUI();

                        ////弹窗消失，生成图片
                        OnClickAirInfoButton();
                    });
                }
            }
        }


        //机库数据获取
        if (netManager.version == 0)
        {
            // Version 0 loads from the server unless the project is Experiment. Experiment reads
            // the manage-mode folder only if it exists, otherwise the hangar stays empty.
            if (StaticHolder.projectEnum != ProjectEnum.Experiment)
            {//远程机库
                // The thumbnail strip is built in the callback, after the request completes.
                StartCoroutine(netManager.GetHangarByUUID(Adress.EEditorProfessional_getHangarByUUID, () => {
                    InitThumbnailItem();//生成下方的item
                }));
            }
            else
            {//本地机库
                string managerFolder = System.IO.Path.Combine(Application.streamingAssetsPath, "ManagerModeLocalAircraftInfo");
                if (System.IO.Directory.Exists(managerFolder))
                {
                    LoadLocalPlanesForManageMode();
                }
            }
        }
        else if (netManager.version == 1)
        {
            // Same server path as version 0, using the version 1 address.
            StartCoroutine(netManager.GetHangarByUUID(Adress.EditorPersonal_getHangarByUUID, () =>
            {
                Debug.LogFormat("pageindex is {0}", pageindex);
                InitThumbnailItem();
            }));
        }
        else if (netManager.version == 3)
        {
            // Version 3 reads planes from LocalAircraftInfo, one subfolder per plane, with the
            // folder named by a number.
            string root = System.IO.Path.Combine(Application.streamingAssetsPath, "LocalAircraftInfo");

            // 解决机库重命名后点击机库键 飞机的次序不变问题
            // 记住用户在管理页拖拽出来的飞机次序；第一次还没有记录时，
            // 才退回原来的文件夹名排序。
            string orderFile = Path.Combine(root, "sort.txt");
            // Order comes from sort.txt when it exists. For example, the text "12, 3,,7,x" gives
            // [12, 3, 7]: empty pieces are dropped, spaces are trimmed and non-numbers are
            // skipped, and listed ids are used as given.
            var validPlaneFolders = new List<long>();
            if (File.Exists(orderFile))
            {
                string[] pieces = File.ReadAllText(orderFile).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string piece in pieces)
                {
                    if (long.TryParse(piece.Trim(), out long id))
                        validPlaneFolders.Add(id);
                }
            }
            else
            {
                // Without sort.txt, only folders whose names parse as numbers take part.
                string[] allDirs = Directory.GetDirectories(root);
                foreach (var dir in allDirs)
                {
                    string dirName = Path.GetFileName(dir);
                    if (long.TryParse(dirName, out long dirId))
                    {
                        validPlaneFolders.Add(dirId);
                    }
                }
                // Numeric sort, so folders 10 and 2 come out as 2 then 10, not in text order.
                validPlaneFolders.Sort();
            }

            for (int i = 0; i < validPlaneFolders.Count; i++)
            {
                long planeFolderId = validPlaneFolders[i];
                string planeDir = Path.Combine(root, planeFolderId.ToString());

                HangerData hd = new HangerData();
                // Only the new hangar assigns ids here, and it preselects the first plane.
                if (PlaneDataManager.Instance.isFromnNewHanger)
                {
                    hd.id = i;
                    hd.isSelected = (i == 0);
                }
                // slot is the position in the final list, so it follows the sort.txt order.
                hd.slot = i;
                hd.localTextureFolder = planeDir;

                // The thumbnail is set only when Screenshot.png exists in the plane folder.
                string thumbPath = Path.Combine(planeDir, "Screenshot.png");
                if (File.Exists(thumbPath)) hd.thumbnailPath = thumbPath;
                // The first .txt file found is taken as the data file, so a folder with several
                // .txt files depends on GetFiles order.
                string[] txtFiles = Directory.GetFiles(planeDir, "*.txt");
                if (txtFiles.Length > 0)
                {
                    string json = File.ReadAllText(txtFiles[0]);
                    try
                    {
                        // Two formats are accepted: a wrapper whose planeInfo holds the PlaneData,
                        // with an optional name, or a bare PlaneData document. ToString on
                        // planeInfo gives JSON text whether it was stored as an object or as a
                        // string.
                        var root2 = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
                        if (root2 != null && root2.ContainsKey("planeInfo"))
                        {
                            string planeInfoJson = root2["planeInfo"].ToString();
                            hd.planedata = JsonConvert.DeserializeObject<PlaneData>(planeInfoJson);
                            PlaneDataManager.RoundPlaneData(hd.planedata);
                            // 优先用保存时的名称（root2["name"]），没有时才用txt文件名。
                            string dispName = root2.ContainsKey("name") ? root2["name"].ToString() : Path.GetFileNameWithoutExtension(txtFiles[0]);
                            // Each branch adds exactly one name, which keeps planeNames parallel
                            // to HangerDatas.
                            PlaneDataManager.Instance.planeNames.Add(dispName);
                        }
                        else
                        {
                            hd.planedata = JsonConvert.DeserializeObject<PlaneData>(json);
                            PlaneDataManager.RoundPlaneData(hd.planedata);
                            PlaneDataManager.Instance.planeNames.Add(Path.GetFileNameWithoutExtension(txtFiles[0]));
                        }
                    }
                    catch (Exception ex)
                    {
                        // A file that fails to parse still becomes a plane, with null planedata.
                        // InitAircraftPhysicsConnects shows nothing for it, and HasAnyPlane skips
                        // it.
                        Debug.LogError("解析飞机数据失败: " + txtFiles[0] + ", 错误: " + ex.Message);
                        hd.planedata = null;
                        PlaneDataManager.Instance.planeNames.Add(Path.GetFileNameWithoutExtension(txtFiles[0]));
                    }
                }
                else
                {
                    hd.planedata = null;
                    // A folder without a data file gets a numbered placeholder name; the third
                    // folder gets 飞机3.
                    PlaneDataManager.Instance.planeNames.Add($"飞机{i + 1}");
                }

                // The same object goes into both lists, so later edits to slot or id show in both.
                HangerDatas.Add(hd);
                PlaneDataManager.Instance.HangerDatas.Add(hd);
            }
            // Shows the remembered plane before the strip exists; InitButton reselects and marks
            // the item a frame later.
            InitAircraftPhysicsConnects(pageindex);
            print("MyHangerScript.pageindex:" + pageindex);
            InitThumbnailItem();
        }
        // The manage button is hidden for versions 2 and 3.
        if (netManager.version == 2|| netManager.version == 3)
        {
            ManageHangerButton.gameObject.SetActive(false);
        }
        //用户名显示
        if (string.IsNullOrEmpty(netManager.realname))
            username.text = netManager.username;
        else
            username.text = netManager.realname;
        // The help panel is the parent of CloseHelpButton, so this button and the close button
        // show and hide the same object.
        HelpButton.onClick.AddListener(() =>
        {
            CloseHelpButton.transform.parent.gameObject.SetActive(true);
        });
        CloseHelpButton.onClick.AddListener(() =>
            {
                CloseHelpButton.transform.parent.gameObject.SetActive(false);
            });
        LeftButton.onClick.AddListener(() =>
        {
            toLeft();
        });
        RightButton.onClick.AddListener(() =>
        {
            toRight();
        });
        // The panel state comes from whether ClearHangerButton is active. The first click shows
        // the remove buttons and relabels the button to 完成; the second click, in manage mode,
        // sends the ticked plane ids and then hides them again.
        ManageHangerButton.onClick.AddListener(() =>
        {
            if (!ClearHangerButton.gameObject.activeInHierarchy)//未打开管理窗口
            {
                OpenRemoveBtn();
                ManageHangerButton.transform.Find("Text").GetComponent<Text>().text = "完成";
                ClearHangerButton.gameObject.SetActive(true);
            }
                
            else//已打开管理窗口
            {
                if (NetworkManager.isManageMode)
                {
                    // Serializing gives a JSON array such as "[1,4,7]", and the Substring strips
                    // the brackets to "1,4,7" for UploadPlaneMessage.
                    var mark_planes = GetMarkPlanes();
                    string ids = JsonConvert.SerializeObject(mark_planes);
                    ids = ids.Substring(1, ids.Length - 2);
                    Debug.Log(ids);
                    UploadPlaneMessage(ids);
                }
                CloseRemoveBtn();
                ManageHangerButton.transform.Find("Text").GetComponent<Text>().text = "管理机库";
                ClearHangerButton.gameObject.SetActive(false);
            }
                
        });
        // Clearing goes through a confirm panel; RemoveAllPlane runs only from its OK button.
        ClearHangerButton.onClick.AddListener(() =>
        {
            ClearAllPlanePanel.SetActive(true);
        });
        //清空飞机
        ClearAllPlanePanel.transform.Find("OKButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            RemoveAllPlane();
        });
        ClearAllPlanePanel.transform.Find("CancelButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            ClearAllPlanePanel.SetActive(false);
        });
        
        //清空选中飞机
        if (NetworkManager.isManageMode)
        {
            ClearOnePlanePanel.transform.Find("OKButton").GetComponent<Button>().onClick.AddListener(() =>
            {
                // 本地机库：直接从本地数据结构中删除
                RemoveLocalPlaneByIndex(deletePlaneIndex);
                ClearOnePlanePanel.SetActive(false);
            });
        }
        else
        {
            ClearOnePlanePanel.transform.Find("OKButton").GetComponent<Button>().onClick.AddListener(() =>
            {
                // Version 1 uses the personal endpoints and every other version the professional
                // ones. After the delete, ClearItems empties everything, and the hangar and strip
                // are rebuilt from a fresh request.
                if (netManager.version == 1)
                    StartCoroutine(netManager.DeleteHangar(Adress.EditorPersonal_delete_planeInfo, () =>
                    {
                        ClearItems();
                        ClearOnePlanePanel.SetActive(false);
                        StartCoroutine(netManager.GetHangarByUUID(Adress.EditorPersonal_getHangarByUUID, () =>
                        {
                            InitThumbnailItem();
                        }));
                    }, deletePlaneIndex));
                else
                    StartCoroutine(netManager.DeleteHangar(Adress.EEditorProfessional_delete_planeInfo, () =>
                    {
                        ClearItems();
                        ClearOnePlanePanel.SetActive(false);
                        StartCoroutine(netManager.GetHangarByUUID(Adress.EEditorProfessional_getHangarByUUID, () =>
                        {
                            InitThumbnailItem();
                        }));//重开了整个机库
                    }, deletePlaneIndex));
            });
        }
        ClearOnePlanePanel.transform.Find("CancelButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            ClearOnePlanePanel.SetActive(false);
        });
        
        
        // Export and Finish start disabled. InitAircraftPhysicsConnects enables them, and Update
        // then sets Finish every frame.
        ExportButton.interactable = false;
        // Copies the selected plane and its textures into PlaneDataManager, marks the return to
        // the editor, then loads the editor with loading image 1.
        EditorButton.onClick.AddListener(() =>
        {
            TransferAirplaneParameter(pageindex);
            PlaneDataManager.Instance.isBackToEditor = true;
            SceneLoader.Instance.LoadScene(SceneEnum.EditPlane, GetImageIndexBySceneIndex(2));
        });
        FinishButton.interactable = false;
        // The thrust force is chosen by exact caption text, from 3000N to 15000N; any other
        // caption leaves PlaneDataManager.thurstForce unchanged.
        FinishButton.onClick.AddListener(() =>
        {
            if (dpdn.captionText.text.Equals("3000N"))
            {
                PlaneDataManager.Instance.thurstForce = 3000;
            }
            else if (dpdn.captionText.text.Equals("5000N"))
            {
                PlaneDataManager.Instance.thurstForce = 5000;
            }
            else if (dpdn.captionText.text.Equals("6000N"))
            {
                PlaneDataManager.Instance.thurstForce = 6000;
            }
            else if (dpdn.captionText.text.Equals("7000N"))
            {
                PlaneDataManager.Instance.thurstForce = 7000;
            }
            else if (dpdn.captionText.text.Equals("8000N"))
            {
                PlaneDataManager.Instance.thurstForce = 8000;
            }
            else if (dpdn.captionText.text.Equals("10000N"))
            {
                PlaneDataManager.Instance.thurstForce = 10000;
            }
            else if (dpdn.captionText.text.Equals("12000N"))
            {
                PlaneDataManager.Instance.thurstForce = 12000;
            }
            else if (dpdn.captionText.text.Equals("15000N"))
            {
                PlaneDataManager.Instance.thurstForce = 15000;
            }
            TransferAirplaneParameter(pageindex);
            SceneLoader.Instance.LoadScene(SceneEnum.PlaneTestMenu, GetImageIndexBySceneIndex(4));
        });
        // In hangar-only mode Back quits the application; otherwise it loads the main page with
        // loading image 0.
        BackButton.onClick.AddListener(() =>
        {
            if (PlaneDataManager.Instance.isHangerMode)
            {
                Application.Quit();
            }
            else
            {
                SceneLoader.Instance.LoadScene(SceneEnum.MainPage, GetImageIndexBySceneIndex(1));
            }
        });

    }
    
    /// <summary>
    /// Deletes a manage-mode plane by item index: the folder named by planeNames[index], its cached
    /// textures, its list entries and its item. The remaining planes are then renumbered to match
    /// their new positions.
    /// </summary>
    private void RemoveLocalPlaneByIndex(int index)
    {
        // Ignores an index outside planeNames, including the initial -1.
        if (index < 0 || index >= PlaneDataManager.Instance.planeNames.Count)
        {
            return;
        }

        // 1. 删除磁盘数据
        string deletePlaneFolderName = PlaneDataManager.Instance.planeNames[index];
        string dir = System.IO.Path.Combine(Application.streamingAssetsPath, "ManagerModeLocalAircraftInfo", deletePlaneFolderName);
        if (System.IO.Directory.Exists(dir))
        {
            // Recursive delete, so every texture and screenshot in that plane folder goes with it.
            System.IO.Directory.Delete(dir, true);
        }
        // 释放被删飞机已加载的贴图，避免贴图持续占用显存。
        DestroyCachedPlaneTextures(index);

        // 1.1 缓存 key 按飞机索引存，删除后需要整体前移，保证 localTextureCache[i] 仍对应同一架飞机
        int cacheCount = PlaneDataManager.Instance.planeNames.Count;
        // Moves cache keys down so that each key still names the same plane. For example, deleting
        // plane 1 of 4 with keys {0, 2, 3} leaves {0, 1, 2}. cacheCount is read before the
        // RemoveAt calls, so the loop covers the old length.
        for (int i = index + 1; i < cacheCount; i++)
        {
            if (localTextureCache.ContainsKey(i))
            {
                localTextureCache[i - 1] = localTextureCache[i];
                localTextureCache.Remove(i);
            }
        }

        // 2. 同步删除运行时列表数据结构
        HangerDatas.RemoveAt(index);
        PlaneDataManager.Instance.HangerDatas.RemoveAt(index);
        PlaneDataManager.Instance.planeNames.RemoveAt(index);

        // 3. 重新给剩余元素编号
        for (int i = 0; i < HangerDatas.Count; i++)
        {
            // slot and id are reset to the new positions; both lists hold the same objects here,
            // so the second pair of writes only repeats the first.
            HangerDatas[i].slot = i;
            HangerDatas[i].id = i;
            PlaneDataManager.Instance.HangerDatas[i].slot = i;
            PlaneDataManager.Instance.HangerDatas[i].id = i;
        }

        // 4. 立即删UI item，再重新编号
        if (index < itemsParent.childCount)
        {
            // Destroy takes effect at the end of the frame, so the removed item still counts in
            // childCount until RenumberItemsAfterDelete runs a frame later.
            UnityEngine.Object.Destroy(itemsParent.GetChild(index).gameObject);
        }
        // Renames and renumbers the remaining items after the destroyed one is gone.
        StartCoroutine(RenumberItemsAfterDelete(index));
    }
    // 已完成游戏，准备跳转
    public void JumpToDrive()
    {

        // Copies the selected plane into PlaneDataManager, then saves its PlaneData as JSON, using
        // UnityTypeConverter, together with four PNGs for the next scene. Each PNG comes from the
        // loaded texture in that slot, or from the base texture when the slot is null.
        TransferAirplaneParameter(pageindex);
        // 保存当前机库选中飞机（PlaneData + 4张PNG贴图），方便下一页读取
        PlaneDataSaveForFly.SaveToCurrentAircraft(JsonConvert.SerializeObject(PlaneDataManager.Instance._PlaneData, new UnityTypeConverter()));

        // One-byte placeholders; the branches below replace every one.
        byte[] texture1Bytes = new byte[1];
        byte[] texture2Bytes = new byte[1];
        byte[] texture3Bytes = new byte[1];
        byte[] texture4Bytes = new byte[1];
        if(TexturesList[0] != null)
        {
            texture1Bytes = TexturesList[0].EncodeToPNG();
        }
        else{
            texture1Bytes = BaseTexturesList[0].EncodeToPNG();
        }
         if(TexturesList[1] != null)
        {
            texture2Bytes = TexturesList[1].EncodeToPNG();
        }
        else{
            texture2Bytes = BaseTexturesList[1].EncodeToPNG();
        }
         if(TexturesList[2] != null)
        {
            texture3Bytes = TexturesList[2].EncodeToPNG();
        }
        else{
            texture3Bytes = BaseTexturesList[2].EncodeToPNG();
        }
         if(TexturesList[3] != null)
        {
            texture4Bytes = TexturesList[3].EncodeToPNG();
        }
        else{
            texture4Bytes = BaseTexturesList[3].EncodeToPNG();
        }
        
            // The PNGs are passed in slot order 0 to 3.
            PlaneDataSaveForFly.SaveToAircraftTexture(
                texture1Bytes, texture2Bytes, texture3Bytes, texture4Bytes);
    }
    /// <summary>
    /// Returns the ItemID of each item whose Toggle is on, in strip order. The list is empty when
    /// none are ticked, and the result is null when the strip has no items.
    /// </summary>
    private List<int> GetMarkPlanes()
    {
        //获取标记飞机ID
        if (itemsParent.childCount>0)
        {
            var list = new List<int>() ;
            for (int i = 0; i < itemsParent.childCount; i++)
            {
                // GetComponentInChildren takes the first Toggle found under the item.
                if (itemsParent.GetChild(i).gameObject.GetComponentInChildren<Toggle>().isOn)
                {
                    list.Add(itemsParent.GetChild(i).gameObject.GetComponent<ItemID>().ID);
                }
            }
            return list;
        }
        else
        {
            return null;
        }
    }
    // 解析选中飞机的参数，并应用到数据显示表格中
    public void UpdateAircraftInfo(int index)
    {
        // Fills archive text slots 1 to 11 by measuring the prototype parts chosen by this plane's
        // module indices. The plane needs non-null planedata, and the parts should already be
        // posed, because sizes use their current lossy scale; InitAircraftPhysicsConnects calls
        // this after CheckAndAujustData.
        if (index < 0) return;

        // 更新档案建档日期
        aircraftInfoTextList[1].text = string.Format("{0:yyyy/MM/dd}", DateTime.Now);

        // Wings and body are looked up in the prototypes by module index, not from the fields set
        // by ShowPlanePart.
        Transform tagLW = planeProtoTypes[HangerDatas[index].planedata.moduleIndex.LeftWingIndex].LeftWing;
        Transform tagRW = planeProtoTypes[HangerDatas[index].planedata.moduleIndex.RightWingIndex].RightWing;
        Vector3 lwMarkPos = tagLW.transform.Find("Left").position;
        Vector3 rwMarkPos = tagRW.transform.Find("Right").position;
        Transform tagBD = planeProtoTypes[HangerDatas[index].planedata.moduleIndex.BodyIndex].PlaneBody;

        // Span is the body's x size plus the x size of each wing; for example 1.20 + 2.00 + 2.00
        // gives 5.20m.
        float bodyLength = GetSize(tagBD.transform).x;
        float lwLength = GetSize(tagLW.transform).x;//单翼1
        float rwLength = GetSize(tagRW.transform).x;//单翼2

        // 计算后的翼展
        float dim = bodyLength + lwLength + rwLength;
        aircraftInfoTextList[2].text = dim.ToString("0.00") + "m";

        //翼弦
        float lwCenterHeight = tagLW.lossyScale.z * tagLW.GetChild(1).GetChild(0).GetComponent<MeshFilter>().mesh.bounds.size.z;
        float rwCenterHeight = tagRW.lossyScale.z * tagRW.GetChild(1).GetChild(0).GetComponent<MeshFilter>().mesh.bounds.size.z;
        float dimH = (lwCenterHeight + rwCenterHeight) / 2;
        aircraftInfoTextList[3].text = dimH.ToString("0.00") + "m";
        //展弦比
        float lwSideLength = GetSize(tagLW).x * GetSize(tagLW).z;
        float rwSideLength = GetSize(tagRW).x * GetSize(tagRW).z;
        float dimArea = lwSideLength + rwSideLength;
        aircraftInfoTextList[4].text = ((dim * dim) / dimArea).ToString("0.00");
        //总机翼面积
        aircraftInfoTextList[5].text = dimArea.ToString("0.00") + "㎡";
        
        // Slots 6, 7 and 8 are the body's z, x and y sizes. Slot 9 shows
        // PlaneDataManager.totalWeight, which ShowTotalWeight sets, and CheckAndAujustData calls
        // ShowTotalWeight earlier in the same sequence through ShowTotalParameter.
        Transform tagFS = planeProtoTypes[HangerDatas[index].planedata.moduleIndex.BodyIndex].PlaneBody;//读取机身，显示机身各项参数
        aircraftInfoTextList[6].text = GetSize(tagFS).z.ToString("0.00") + "m";
        aircraftInfoTextList[7].text = GetSize(tagFS).x.ToString("0.00") + "m";
        aircraftInfoTextList[8].text = GetSize(tagFS).y.ToString("0.00") + "m";
        aircraftInfoTextList[9].text = PlaneDataManager.Instance.totalWeight.ToString("0.00") + "kg";
        Transform tagTail0 = planeProtoTypes[HangerDatas[index].planedata.moduleIndex.TailHLIndex].Tail_H_L;
        Transform tagTail1 = planeProtoTypes[HangerDatas[index].planedata.moduleIndex.TailHRIndex].Tail_H_R;
        // Each horizontal tail's area is x times z, and the two are summed; the vertical tail's
        // area below uses y times z.
        float dim0 = GetSize(tagTail0).x * GetSize(tagTail0).z;
        float dim1 = GetSize(tagTail1).x * GetSize(tagTail1).z;//获取两个尾翼的面积
        float dimTotal = dim0 + dim1;//计算总面积  
        aircraftInfoTextList[10].text = dimTotal.ToString("0.00") + "㎡";
        Transform tagTail2 = planeProtoTypes[HangerDatas[index].planedata.moduleIndex.TailVIndex].Tail_V;
        float dim2 = GetSize(tagTail2).y * GetSize(tagTail2).z;//垂直
        aircraftInfoTextList[11].text = dim2.ToString("0.00") + "㎡";
    }

    /// <summary>
    /// Uploads the screenshot that CreateUI captured, so CreateUI has to run first.
    /// </summary>
    public void OnClickAirInfoButton()
    {
        // 保存截图
        SaveTexture();
    }

    /// <summary>
    /// 机库里至少有一架「真实飞机」：有 planedata、带 moduleIndex，且机身部件 BodyIndex >=0。
    /// 是飞机档案按钮能不能点的门槛。
    /// </summary>
    public bool HasAnyPlane()
    {
        // This checks the local list, while CheckisExitAircraft checks PlaneDataManager's list.
        if (HangerDatas == null || HangerDatas.Count == 0) return false;
        for (int i = 0; i < HangerDatas.Count; i++)
        {
            HangerData hd = HangerDatas[i];
            if (hd == null || hd.planedata == null || hd.planedata.moduleIndex == null) continue;
            if (hd.planedata.moduleIndex.BodyIndex > -1) return true;
        }
        return false;
    }

    /// <summary>
    /// 逐个槽位说明 HasAnyPlane() 的判定结果。
    /// 打出来的形态：共3个[0=Body0, 1=无planedata, 2=无moduleIndex]
    /// </summary>
    public string DescribeHangerSlots()
    {
        // For two planes, the first with body 2 and the second without data, the result is
        // 共2个[0=Body2, 1=无planedata].
        if (HangerDatas == null) return "(HangerDatas=null)";
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.Append("共").Append(HangerDatas.Count).Append("个[");
        for (int i = 0; i < HangerDatas.Count; i++)
        {
            if (i > 0) sb.Append(", ");
            HangerData hd = HangerDatas[i];
            if (hd == null) sb.Append(i).Append("=null槽位");
            else if (hd.planedata == null) sb.Append(i).Append("=无planedata");
            else if (hd.planedata.moduleIndex == null) sb.Append(i).Append("=无moduleIndex");
            else sb.Append(i).Append("=Body").Append(hd.planedata.moduleIndex.BodyIndex);
        }
        sb.Append("]");
        return sb.ToString();
    }

    // 供 AircraftArchiveShareService 判断：贴图加载完了才能截图（否则是白模）
    public bool IsPlaneTextureReady
    {
        // Ready only when no loader is running and nothing is queued; it also counts as ready
        // before Start creates the queue.
        get { return !isDownLoad && (_downLoadAction == null || _downLoadAction.Count == 0); }
    }

    /// <summary>等飞机贴图加载完，超时则按当前画面继续。</summary>
    private System.Collections.IEnumerator WaitForPlaneTexturesReady(float timeoutSeconds = 12f)
    {
        // Returns at once when ready, so no wait message is logged.
        if (IsPlaneTextureReady) yield break;
        int left = _downLoadAction != null ? _downLoadAction.Count : 0;
        Debug.Log("[MyHanger] 涂装仍在加载（队列剩余 " + left + " 张），等加载完再截图…");
        // Real time is used, so the timeout, twelve seconds by default, does not depend on
        // Time.timeScale.
        float t0 = Time.realtimeSinceStartup;
        while (!IsPlaneTextureReady)
        {
            if (Time.realtimeSinceStartup - t0 > timeoutSeconds)
            {
                Debug.LogWarning("[MyHanger] 等待涂装超时（" + timeoutSeconds.ToString("0") + "s），按当前画面继续截图（可能仍是白模）");
                yield break;
            }
            // Checks again each frame until ready or timed out.
            yield return null;
        }
        Debug.Log("[MyHanger] 涂装加载完成，等待 " + (Time.realtimeSinceStartup - t0).ToString("0.00") + "s");
    }

    /// <summary>
    /// Renders each camera straight into its RenderTexture, showing the result on the paired
    /// RawImage. Cameras with a missing camera or target are skipped, and each camera keeps the
    /// RenderTexture as its target afterwards.
    /// </summary>
    private void RenderShotViews()
    {
        if (shotCameras == null || renderTextures == null) return;
        for (int i = 0; i < shotCameras.Length; i++)
        {
            // 摄像机或 RenderTexture 没接上就跳过
            if (shotCameras[i] == null || i >= renderTextures.Length || renderTextures[i] == null) continue;
            shotCameras[i].targetTexture = renderTextures[i];
            // 需要时用局部补光拍
            bool fill = shareService != null && shareService.captureFillLight;
            // The fill light is turned on for this camera, kept through its Render, and turned off
            // again, so only the capture is lit by it.
            if (fill) AircraftArchiveShareService.SetShotFillLight(shotCameras[i], true, -1f);
            shotCameras[i].Render();
            if (fill) AircraftArchiveShareService.SetShotFillLight(null, false, -1f);
            if (rawImages != null && i < rawImages.Length && rawImages[i] != null)
            {
                rawImages[i].texture = renderTextures[i];
            }
        }
    }

    /// <summary>换飞机后重拍底图小窗口。
    /// 如果此刻涂装还在加载，会等它好了再拍一次。</summary>
    public void RefreshArchiveViews()
    {
        // Renders immediately, even without textures, then starts one waiting refresh if textures
        // are still loading.
        ApplyCaptureFraming();
        RenderShotViews();
        if (!IsPlaneTextureReady && !isWaitingTextureRefresh)
            StartCoroutine(RefreshViewsWhenTexturesReady());
    }

    /// <summary>
    /// Holds the flag for the whole wait, then frames and renders again, whether the textures
    /// arrived or the timeout passed.
    /// </summary>
    private System.Collections.IEnumerator RefreshViewsWhenTexturesReady()
    {
        isWaitingTextureRefresh = true;
        yield return StartCoroutine(WaitForPlaneTexturesReady());
        ApplyCaptureFraming();
        RenderShotViews();
        isWaitingTextureRefresh = false;
    }

    // 等贴图 → 取景 → 等一帧 → 再截图
    private System.Collections.IEnumerator CaptureAllViews()
    {
        // Waits for textures, frames the cameras, then waits one frame before rendering so that
        // the moved cameras are in place; the final yield ends after that frame's rendering.
        yield return StartCoroutine(WaitForPlaneTexturesReady());
        ApplyCaptureFraming();
        yield return null;
        RenderShotViews();
        yield return new WaitForEndOfFrame();
    }

    public void CreateUI()
    {
        // Renders the UI camera into a screen-sized RenderTexture and reads it back into an RGB24
        // texture. ReadPixels reads from RenderTexture.active, so that has to be set first. The
        // camera keeps uiRT as its target, and RenderTexture.active stays set, until OnDestroy
        // resets them.
        uiRT = new RenderTexture(Screen.width, Screen.height, 24);
        uiCamera.targetTexture = uiRT;
        uiCamera.Render();

        RenderTexture.active = uiRT;
        screenshot = new Texture2D(uiRT.width, uiRT.height, TextureFormat.RGB24, false);
        screenshot.ReadPixels(new Rect(0, 0, uiRT.width, uiRT.height), 0, 0);
        screenshot.Apply();
    }

    public void SaveTexture()
    {
        UPloadTexture(screenshot);
    }

    public void UPloadTexture(Texture2D tex)
    {
        // Sends the account and the PNG as a form. The file name carries the capture time, so a
        // shot taken at 14:05:09 ends in _14-05-09.png.
        WWWForm form = new WWWForm();
        print(netManager.userAccount);
        form.AddField("account", netManager.userAccount);
        form.AddBinaryData("planPath", tex.EncodeToPNG()
            , "Screenshot" + string.Format("_{0:yyyy-MM-dd_HH-mm-ss}", DateTime.Now) + ".png");
        // 保存飞机信息并生成二维码，等待服务器返回信息
            StartCoroutine(netManager.PostPlaneTexture(Adress.upload_planPath, form, 1));
    }

    /// <summary>
    /// 打开档案弹窗时，用机库选中的飞机名作为「飞机命名」默认值；
    /// 切换了飞机或玩家没改过名字时才刷新。
    /// </summary>
    private void FillAirNameInputFromHanger()
    {
        // Fills the name only when the hangar has a name for the plane. If the player typed "X" on
        // plane 2 and reopens the panel on plane 2, "X" stays; on plane 3, or with an empty field,
        // the hangar name replaces it.
        if (airNameInputField == null) return;
        string hangerName = HangerPlaneName();
        if (string.IsNullOrEmpty(hangerName)) return;
        // A plane change is detected by comparing pageindex with the index of the last automatic
        // fill.
        bool planeChanged = pageindex != lastAutoAirNameIndex;
        bool notEdited = string.IsNullOrEmpty(airNameInputField.text) || airNameInputField.text == lastAutoAirName;
        if (!planeChanged && !notEdited) return;
        if (airNameInputField.text != hangerName)
        {
            airNameInputField.text = hangerName;
            Debug.Log("[ArchiveShare] 飞机命名默认取机库飞机名: " + hangerName);
        }
        lastAutoAirName = hangerName;
        lastAutoAirNameIndex = pageindex;
    }

    /// <summary>
    /// 机库选中的飞机名
    /// </summary>
    private string HangerPlaneName()
    {
        // Tries PlaneDataManager.currentPlaneName first, then the planename label, then
        // planeNames[pageindex], and returns an empty string when none has text. Exceptions from
        // the singleton are swallowed so that a missing manager only moves on to the next source.
        try
        {
            if (PlaneDataManager.Instance != null && !string.IsNullOrEmpty(PlaneDataManager.Instance.currentPlaneName))
                return PlaneDataManager.Instance.currentPlaneName.Trim();
        }
        catch { }
        if (planename != null && !string.IsNullOrEmpty(planename.text)) return planename.text.Trim();
        try
        {
            if (PlaneDataManager.Instance != null && PlaneDataManager.Instance.planeNames != null
                && pageindex >= 0 && pageindex < PlaneDataManager.Instance.planeNames.Count)
            {
                string n = PlaneDataManager.Instance.planeNames[pageindex];
                if (!string.IsNullOrEmpty(n)) return n.Trim();
            }
        }
        catch { }
        return "";
    }

    // 当前分享卡片要写入「飞机名称」字段的文本（命名框优先）
    private string CurrentHangerPlaneName()
    {
        // A typed name wins over the hangar name.
        if (airNameInputField != null && !string.IsNullOrEmpty(airNameInputField.text))
            return airNameInputField.text.Trim();
        return HangerPlaneName();
    }

    /// <summary>
    /// 新分享系统接线（个人版）：把档案按钮、命名框、档案文本、机库摄像机等交给分享服务。
    /// </summary>
    private void SetupArchiveShare()
    {
        // Reuses or adds the share service, turns off its fill light, and hands it the panel
        // controls, cameras and render canvas together with callbacks. Those callbacks recompute
        // the archive text, give the pilot and plane names and a stable archive id, frame the
        // cameras, re-render the views and report texture readiness.
        AircraftArchiveShareService svc = shareService != null ? shareService : GetComponent<AircraftArchiveShareService>();
        if (svc == null) svc = gameObject.AddComponent<AircraftArchiveShareService>();
        shareService = svc;

        // 个人版机库关掉补光
        svc.captureFillLight = false;

        svc.Setup(
            airInfoSureButton, airNameInputField, airInfoSureObj,
            // 档案信息：点分享时重算一次飞机尺寸/面积，再返回这套文本（列表顺序：0 机师姓名 1 建档日期 2 总翼展 3 翼弦 4 展弦比 5 机翼面积 6 长 7 宽 8 高 9 质量 10 尾翼横向面积 11 垂直尾翼面积 12 飞机名称）
            () =>
            {
                // Measuring errors are logged and do not stop the share; the list then keeps its
                // previous values.
                try { if (pageindex >= 0 && pageindex < HangerDatas.Count) UpdateAircraftInfo(pageindex); }
                catch (Exception ex) { Debug.LogWarning("[ArchiveShare] 刷新档案数据失败: " + ex.Message); }
                // Slot 0 gets the pilot and slot 12 the plane name, each only when the list is
                // long enough and the entry is assigned.
                string pilot = string.IsNullOrEmpty(StaticHolder.realName) ? netManager.username : netManager.realname;
                string airName = CurrentHangerPlaneName();   // 随命名框实时读取
                if (aircraftInfoTextList.Count > 0 && aircraftInfoTextList[0] != null) aircraftInfoTextList[0].text = pilot;
                if (aircraftInfoTextList.Count > 12 && aircraftInfoTextList[12] != null) aircraftInfoTextList[12].text = airName;
                return aircraftInfoTextList;
            },
            () => (string.IsNullOrEmpty(StaticHolder.realName) ? netManager.username : netManager.realname),
            () => CurrentHangerPlaneName(),
            // 档案号：用飞机参数的 JSON 算稳定 ID（同一架飞机固定）
            () =>
            {
                try
                {
                    // The same PlaneData JSON gives the same id, so sharing one plane twice gives
                    // one archive number; a plane without data uses the service's id for null.
                    if (pageindex >= 0 && pageindex < HangerDatas.Count && HangerDatas[pageindex].planedata != null)
                        return AircraftArchiveShareService.MakeStableArchiveId(JsonConvert.SerializeObject(HangerDatas[pageindex].planedata, new UnityTypeConverter()));
                }
                catch (Exception ex) { Debug.LogWarning("[ArchiveShare] 生成 archiveId 失败: " + ex.Message); }
                return AircraftArchiveShareService.MakeStableArchiveId(null);
            },
            null,
            shotCameras, uiCamera,
            // 自动取景：视角摄像机跟着飞机尺寸走
            () => GetPlaneRootsForCapture(),
            // 重拍底图视角
            RefreshArchiveViews,
            null,
            null,
            RenderCanvas,
            () => IsPlaneTextureReady
        );
        // Resetting to null makes the next Update write the button state even if the result has
        // not changed.
        airInfoInteractableApplied = null;   // 让 Update 刷新一次飞机档案按钮交互态
    }

    /// <summary>
    /// Collects proto_type_root from every non-null prototype, in list order, for the capture
    /// framing.
    /// </summary>
    private Transform[] GetPlaneRootsForCapture()
    {
        var roots = new List<Transform>();
        if (planeProtoTypes != null)
        {
            for (int i = 0; i < planeProtoTypes.Count; i++)
            {
                PlaneProtoType p = planeProtoTypes[i];
                if (p != null && p.proto_type_root != null) roots.Add(p.proto_type_root);
            }
        }
        return roots.ToArray();
    }

    /// <summary>
    /// 按当前飞机真实尺寸自动「取景」：透视视角摄像机沿自己的朝向移动到能框住飞机的位置，朝向不动。
    /// 画幅比例取对应 RenderTexture 的宽高比（没有时按 16:9）。
    /// </summary>
    private void ApplyCaptureFraming()
    {
        // Moves each perspective shot camera along its own facing so that the plane points fill
        // the frame, and leaves the rotation alone. Any failure leaves the cameras where they
        // were.
        try
        {
            List<Vector3> pts;
            Bounds bounds;
            if (!AircraftArchiveShareService.TryGetPlanePoints(GetPlaneRootsForCapture(), out pts, out bounds))
            {
                Debug.LogWarning("[ArchiveShare] 未取到飞机取景点，档案视角按原机位");
                return;
            }
            // 0.85 is the default fill; a positive viewFill on a service on this GameObject
            // replaces it.
            float viewFill = 0.85f;
            AircraftArchiveShareService svc = GetComponent<AircraftArchiveShareService>();
            if (svc != null && svc.viewFill > 0f) viewFill = svc.viewFill;

            // Orthographic cameras are skipped.
            for (int i = 0; i < shotCameras.Length; i++)
            {
                Camera cam = shotCameras[i];
                if (cam == null || cam.orthographic) continue;
                // The aspect follows the camera's RenderTexture: 1600x1200 gives 1.33 and 1800x900
                // gives 2.00.
                float aspect = (renderTextures != null && i < renderTextures.Length && renderTextures[i] != null)
                    ? (float)renderTextures[i].width / renderTextures[i].height : 16f / 9f;
                cam.transform.position = AircraftArchiveShareService.ComputeFittedCameraPosition(
                    cam, bounds.center, pts, aspect, viewFill);
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogWarning("[ArchiveShare] 自动取景失败（按原机位继续）: " + ex.Message);
        }
    }

    /// <summary>
    /// Frees the capture RenderTextures and the UI capture, clears RenderTexture.active, and
    /// detaches every camera from its target.
    /// </summary>
    private void OnDestroy()
    {
        // 释放RenderTexture
        if (renderTextures != null)
        {
            foreach (var rt in renderTextures)
            {
                if (rt != null)
                {
                    rt.Release();
                    Destroy(rt);
                }
            }
        }
        RenderTexture.active = null;
        if (uiCamera != null) uiCamera.targetTexture = null;
        Destroy(uiRT);
        Destroy(screenshot);
        for (int i = 0; i < shotCameras.Length; i++)
        {
            if (shotCameras[i] != null) shotCameras[i].targetTexture = null;
        }
        // 再次释放RenderTexture
        if (renderTextures != null)
        {
            foreach (var rt in renderTextures) { if (rt != null) { rt.Release(); Destroy(rt); } }
        }
    }
    //加载本地机库数据
    private void LoadLocalPlanesForManageMode()
    {
        // Clears the singleton lists and every cached texture. The local HangerDatas is not
        // cleared here; RemoveAllPlane clears it through ClearItems first, and Start begins with a
        // new list.
        PlaneDataManager.Instance.HangerDatas.Clear();
        PlaneDataManager.Instance.planeNames.Clear();
        ClearAllPlaneTextureCache();

        // 本地机库必须从0开始显示，不能保留上次翻到的页码
        pageindex = 0;

        string root = System.IO.Path.Combine(Application.streamingAssetsPath, "ManagerModeLocalAircraftInfo");
        if (!System.IO.Directory.Exists(root))
        {
            Debug.LogWarning("ManagerModeLocalAircraftInfo目录不存在: " + root);
            return;
        }

        string[] dirs = System.IO.Directory.GetDirectories(root);
        if (dirs.Length == 0)
        {
            return;
        }

        // Sorting full paths as strings orders folder names in text order, so a folder named 10
        // comes before one named 2.
        System.Array.Sort(dirs);

        for (int i = 0; i < dirs.Length; i++)
        {
            string planeDir = dirs[i];
            string planeFolderName = System.IO.Path.GetFileName(planeDir);

            HangerData hd = new HangerData();
            // 显式赋 slot，并把 slot 同时写到 id 上。
            hd.slot = i;
            // id matches slot, so the ids start at 0 in list order after each load.
            hd.id = i;
            hd.isSelected = (i == 0);
            hd.thumbnailPath = "";

            string shotPng = System.IO.Path.Combine(planeDir, "Screenshot.png");
            if (System.IO.File.Exists(shotPng))
            {
                hd.thumbnailPath = shotPng;
            }

            // 机库缩略图直接读「编辑器保存飞机时生成的截图」。

            // 读取飞机参数
            string dataPath = System.IO.Path.Combine(planeDir, planeFolderName + ".txt");
            // The data file must be named after its folder, so folder abc needs abc.txt. A missing
            // or unreadable file leaves planedata null.
            if (System.IO.File.Exists(dataPath))
            {
                string json = System.IO.File.ReadAllText(dataPath);
                try
                {
                    hd.planedata = JsonConvert.DeserializeObject<PlaneData>(json);
                    PlaneDataManager.RoundPlaneData(hd.planedata);
                }
                catch (Exception ex)
                {
                    Debug.LogError("解析飞机数据失败: " + dataPath + ", 错误: " + ex.Message);
                    hd.planedata = null;
                }
            }
            else
            {
                hd.planedata = null;
            }

            // Setting this makes CheckAndAujustData load 1.png to 4.png from this folder instead
            // of from the network.
            hd.localTextureFolder = planeDir;

            HangerDatas.Add(hd);
            PlaneDataManager.Instance.HangerDatas.Add(hd);
            // The folder name doubles as the display name, and RemoveLocalPlaneByIndex uses it to
            // find the folder to delete.
            PlaneDataManager.Instance.planeNames.Add(planeFolderName);
        }

        InitThumbnailItem();
    }
    /// <summary>
    /// Instantiates one item per PlaneDataManager plane under itemsParent, appending to any items
    /// already there; rebuilding callers first destroy the old ones with ClearItems. Each item's
    /// name is its index, which its click handler parses back. Items whose thumbnail path is empty
    /// get only a number, without toggle state or listeners.
    /// </summary>
    private void InitThumbnailItem()// 下方 Hanger item 显示
    {
        // Only the master branch below refills buttonsList, so Update's interactable loops reach
        // only master-hangar items.
        buttonsList.Clear();
        Debug.Log($"HangerDatas.Count={HangerDatas.Count}, Instance.HangerDatas.Count={PlaneDataManager.Instance.HangerDatas.Count}");
        // Manage mode and the new hangar share one branch; the master hangar uses the other.
        if (NetworkManager.isManageMode||PlaneDataManager.Instance.isFromnNewHanger) // 管理模式 || 新机库
        {
            if (PlaneDataManager.Instance.HangerDatas.Count <= 0) return;
            string ipAddress;
            ipAddress = Adress.Editor_IpAddress;
            for (int i = 0; i < PlaneDataManager.Instance.HangerDatas.Count; i++)
            {
                // The item stays blank until its thumbnail loads.
                GameObject go = Instantiate(itemPrefab, itemsParent);
                go.transform.Find("remove").gameObject.SetActive(false);
                go.SetActive(true);
                go.name = i.ToString();
                go.transform.Find("number").GetComponent<Text>().text = (i + 1).ToString();
                //缩略图、编号、名称
                if (HangerDatas.Count > i && HangerDatas[i].thumbnailPath != "")
                {
                    go.transform.Find("Toggle").GetComponent<Toggle>().isOn = HangerDatas[i].isSelected;
                    go.transform.GetComponent<ItemID>().ID = HangerDatas[i].id;
                    if (PlaneDataManager.Instance.isFromnNewHanger)
                    {
                        if (!string.IsNullOrEmpty(HangerDatas[i].thumbnailPath) && System.IO.File.Exists(HangerDatas[i].thumbnailPath))
                        {
                            // The loop variable is shared by every iteration of a for loop, so the
                            // callback needs its own copy to compare against pageindex.
                            int capturedIndex = i;
                            StartCoroutine(LoadLocalTexture(HangerDatas[i].thumbnailPath, (texture) =>
                            {
                                go.GetComponent<RawImage>().texture = texture;
                                // 更新当前选中缩略图
                                if (pageindex == capturedIndex)
                                    GetComponent<MyHangerScriptAdd>().CurrentThumb = texture;
                            }));
                        }
                    }
                    else
                    {
                        // Paths starting with "0" are skipped and keep the prefab image.
                        if (HangerDatas[i].thumbnailPath != null && !HangerDatas[i].thumbnailPath.StartsWith("0"))
                        {
                            int capturedIndex = i;
                            // 本地截图是绝对路径，直接从磁盘加载（不走网络）
                            if (System.IO.Path.IsPathRooted(HangerDatas[i].thumbnailPath))
                            {
                                // A rooted path is a file on disk; any other path is relative to
                                // the server address.
                                StartCoroutine(LoadLocalTexture(HangerDatas[i].thumbnailPath, (texture) =>
                                {
                                    go.GetComponent<RawImage>().texture = texture;
                                    if (pageindex == capturedIndex)
                                        GetComponent<MyHangerScriptAdd>().CurrentThumb = texture;
                                }));
                            }
                            else
                            {
                                StartCoroutine(netManager.StartLoadTexture(ipAddress + HangerDatas[i].thumbnailPath, (t) =>
                                {
                                    // 下载机库的纹理
                                    go.GetComponent<RawImage>().texture = t;
                                    // The item checks its own position against pageindex before
                                    // setting the current thumbnail.
                                    if (go == go.transform.parent.GetChild(pageindex).gameObject)
                                    {
                                        GetComponent<MyHangerScriptAdd>().CurrentThumb = go.GetComponent<RawImage>().texture as Texture2D;
                                    }
                                }));
                            }
                        }
                    }
                    // planeNames must have at least as many entries as there are items.
                    go.transform.Find("name").GetComponent<Text>().text = PlaneDataManager.Instance.planeNames[i];
                    // A click on the item already marked with "corrcet" is ignored. Otherwise the
                    // click selects the plane, shows and marks it, updates the name label and
                    // totals, and passes its thumbnail to MyHangerScriptAdd.
                    go.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        int indexNumber = int.Parse(go.name);
                        if (itemsParent.GetChild(indexNumber).Find("corrcet").gameObject.activeInHierarchy)
                        {
                            return;
                        }
                        pageindex = indexNumber; // 停在选中的飞机
                        InitAircraftPhysicsConnects(indexNumber);
                        CheckItems(indexNumber);
                        planename.text = PlaneDataManager.Instance.planeNames[indexNumber];
                        ShowTotalParameter();
                        // 新机库系统
                        GetComponent<MyHangerScriptAdd>().CurrentThumb = go.GetComponent<RawImage>().texture as Texture2D;
                    });
                    // 删除飞机
                    go.transform.Find("remove").gameObject.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        // This only opens the confirm panel. Manage mode passes the item index,
                        // which RemoveLocalPlaneByIndex expects, and other modes pass the server
                        // id held in ItemID.
                        if (NetworkManager.isManageMode)
                        {
                            int index = int.Parse(go.name);
                            Debug.Log(index);
                            RemovePlaneByIndex(index);                            
                        }
                        else//远程机库
                        {
                            int ID = go.GetComponent<ItemID>().ID;
                            Debug.Log(ID);
                            RemovePlaneByIndex(ID);
                        }
                    });
                }
            }
            // Selection and marking are done a frame later in InitButton.
            StartCoroutine(InitButton());
            
            
        }
        else //大师机库
        {
            // Master hangar branch: thumbnails are loaded only from the server, and the click also
            // stores currentPlaneName.
            string ipAddress;

            ipAddress = Adress.Editor_IpAddress;
            for (int i = 0; i < PlaneDataManager.Instance.HangerDatas.Count; i++)
            {
                GameObject go = Instantiate(itemPrefab, itemsParent);
                go.transform.Find("remove").gameObject.SetActive(false);
                go.SetActive(true);
                go.name = i.ToString();
                go.transform.Find("number").GetComponent<Text>().text = (i + 1).ToString();
                //缩略图、编号、名称
                if (HangerDatas.Count > i && HangerDatas[i].thumbnailPath != "")
                {
                    if (HangerDatas[i].thumbnailPath != null && !HangerDatas[i].thumbnailPath.StartsWith("0"))
                    {
                        Debug.Log("开始下载缩略图" + HangerDatas[i].thumbnailPath);
                        StartCoroutine(netManager.StartLoadTexture(ipAddress + HangerDatas[i].thumbnailPath, (t) =>
                        {
                            //下载机库的纹理
                            go.GetComponent<RawImage>().texture = t;
                            //记录当前选中飞机的缩略图
                            if (go == go.transform.parent.GetChild(pageindex).gameObject)
                            {
                                GetComponent<MyHangerScriptAdd>().CurrentThumb = go.GetComponent<RawImage>().texture as Texture2D;
                            }
                        }));
                    }
                    go.transform.Find("name").GetComponent<Text>().text = PlaneDataManager.Instance.planeNames[i];
                    go.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        int indexNumber = int.Parse(go.name);
                        if (itemsParent.GetChild(indexNumber).Find("corrcet").gameObject.activeInHierarchy)
                        {
                            return;
                        }
                        pageindex = indexNumber; // 停在选中的飞机
                        InitAircraftPhysicsConnects(indexNumber);
                        CheckItems(indexNumber);
                        planename.text = PlaneDataManager.Instance.planeNames[indexNumber];
                        PlaneDataManager.Instance.currentPlaneName = planename.text;
                        Debug.Log("pageIndex:" + pageindex);
                        ShowTotalParameter();
                        // 新机库系统
                        GetComponent<MyHangerScriptAdd>().CurrentThumb = go.GetComponent<RawImage>().texture as Texture2D;
                    });
                    // 删除飞机
                    go.transform.Find("remove").gameObject.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        // The index is parsed from the item name, which RenumberItemsAfterDelete
                        // keeps equal to the item's position.
                        int index = int.Parse(go.name);
                        Debug.Log(index);
                        RemovePlaneByIndex(index + 1 /*飞机数据里的第一个是null，不显示，所以要加1*/);
                        // Every remove button is reset to full orange, then the pressed one drops
                        // to 60% alpha, marking which plane is pending confirmation.
                        for (int j = 0; j < itemsParent.childCount; j++)
                        {
                            itemsParent.GetChild(j).Find("remove").GetComponent<Image>().color = new Color(1, 0.66f, 0, 1);
                        }
                        itemsParent.GetChild(index).Find("remove").GetComponent<Image>().color = new Color(1, 0.66f, 0, 0.6f);
                    });
                  
                }
                // Only these items are locked by Update while textures load.
                buttonsList.Add(go.GetComponent<Button>());
            }
            StartCoroutine(InitButton());
        }
    }
    private IEnumerator LoadLocalTexture(string filePath, Action<Texture2D> onComplete)
    {
        // The callback runs only on success; on failure the error is logged and the item keeps its
        // prefab image.
        using (UnityWebRequest www = UnityWebRequestTexture.GetTexture("file://" + filePath))
        {
            yield return www.SendWebRequest();

            if (www.result == UnityWebRequest.Result.Success)
            {
                Texture2D texture = DownloadHandlerTexture.GetContent(www);
                onComplete?.Invoke(texture);
            }
            else
            {
                Debug.LogError("加载本地纹理失败: " + filePath + ", 错误: " + www.error);
            }
        }
    }
    private void ActivePlaneImportByIndex(int index)
    {
        Debug.Log(index);
        // Turns the item's first Toggle on, leaving one that is already on untouched.
        if (!itemsParent.GetChild(index).gameObject.GetComponentInChildren<Toggle>().isOn)
        {
            itemsParent.GetChild(index).gameObject.GetComponentInChildren<Toggle>().isOn = true;
        }
    }
    //判断索引值
    private IEnumerator InitButton()
    {

        // Continues after the frame that built the items has rendered.
        yield return new WaitForEndOfFrame();

        // With no planes there is nothing to select, and the strip stays unmarked.
        if (HangerDatas.Count == 0) yield break;
        // An index left from another visit is reset; with five planes, a remembered 7 becomes 0.
        if (pageindex >= HangerDatas.Count) pageindex = 0;
        //容错：如果当前pageIndex没有缩略图，就取第一个有缩略图的飞机
        if(HangerDatas[pageindex].thumbnailPath == "")
        {
            // Moves to the first plane with a thumbnail; if none has one, pageindex stays as it
            // was.
            for (int i = 0; i < HangerDatas.Count; i++)
            {
                if (HangerDatas[i].thumbnailPath != "")
                {
                    pageindex = i;
                    break;
                }
            }
        }
        // The name label and currentPlaneName follow the chosen plane.
        planename.text = PlaneDataManager.Instance.planeNames[pageindex];
        PlaneDataManager.Instance.currentPlaneName = planename.text;
        // A plane without a thumbnail is not shown.
        if (HangerDatas[pageindex].thumbnailPath != "")
        {
            InitAircraftPhysicsConnects(pageindex);
        }

        yield return new WaitForEndOfFrame();
        // Marks the item a frame later, then shows the remove buttons again if the manage panel is
        // still open after a rebuild.
        CheckPageIndex();
        // 刷新之后
        if (ClearHangerButton.gameObject.activeInHierarchy) //打开删除按钮
        {
            OpenRemoveBtn();
        }
    }
    public void CheckPageIndex()
    {
        CheckItems(pageindex);
    }
    //显示选中飞机的选择框
    private void CheckItems(int a)
    {
        // Hides every selection marker and then shows the one for index a, which must be a valid
        // child index.
        for (int i = 0; i < itemsParent.childCount; i++)
        {
            itemsParent.GetChild(i).Find("corrcet").gameObject.SetActive(false);
        }

        itemsParent.GetChild(a).Find("corrcet").gameObject.SetActive(true);
        // Only on the first call: index 3 scrolls the strip once and index 4 twice, each by 1146
        // units through toRight, so a plane beyond the first page is visible.
        if (!isOnce)
        {
            isOnce = true;
            if (a == 3)
            {
                RightButton.onClick.Invoke();
            }
            if (a == 4)
            {
                RightButton.onClick.Invoke();
                RightButton.onClick.Invoke();
            }
        }
    }
    //清空机库，并禁用部分按钮
    private void ClearItems()
    {
        // Hides every part, disables the launch buttons, empties the local and singleton lists and
        // destroys every item.
        ClearShowPart();
        FinishButton.interactable = false;
        GetComponent<MyHangerScriptAdd>().DriveBtn.interactable = false;
        ExportButton.interactable = false;
        HangerDatas.Clear();
        if(PlaneDataManager.Instance != null)
        {
            PlaneDataManager.Instance.planeNames.Clear();
            PlaneDataManager.Instance.HangerDatas.Clear();
        }

        for (int i = 0; i < itemsParent.childCount; i++)
        {
            // Destroy is deferred to the end of the frame, so the children still count in
            // childCount until then; callers rebuild from later callbacks.
            Destroy(itemsParent.GetChild(i).gameObject);
        }
    }
    private void UploadPlaneMessage(string ids)
    {
        // Only version 0 sends the selection; the callback does nothing.
        if (netManager.version == 0)
        {
                StartCoroutine(netManager.SentSelectHangar(Adress.EEditorProfessional_SentImportPlanes, ids,()=>
                {
                }));        
        }
    }
    /// <summary>
    /// Both this and CloseRemoveBtn reset the button color to full orange, which clears the pending
    /// mark set by a remove click.
    /// </summary>
    private void OpenRemoveBtn()//开启删除按钮
    {
        for (int i = 0; i < itemsParent.childCount; i++)
        {
            itemsParent.GetChild(i).Find("remove").gameObject.SetActive(true);
            itemsParent.GetChild(i).Find("remove").GetComponent<Image>().color = new Color(1, 0.66f, 0, 1);
        }
    }
    private void CloseRemoveBtn()//关闭删除按钮
    {
        for (int i = 0; i < itemsParent.childCount; i++)
        {
            itemsParent.GetChild(i).Find("remove").gameObject.SetActive(false);
            itemsParent.GetChild(i).Find("remove").GetComponent<Image>().color = new Color(1, 0.66f, 0, 1);
        }
    }
    //删除飞机
    private void RemovePlaneByIndex(int index)
    {
        // The actual delete happens in ClearOnePlanePanel's OK handler, which reads
        // deletePlaneIndex.
        ClearOnePlanePanel.SetActive(true);
        deletePlaneIndex = index;
    }
    /// <summary>
    /// After the deleted item is gone, renames each remaining item to its index, shows index plus
    /// one as its number, sets ItemID to the index and refreshes its name. The index is then pulled
    /// into range and that plane is selected again; with three planes left, a page of 3 becomes 2.
    /// </summary>
    private System.Collections.IEnumerator RenumberItemsAfterDelete(int deletedIndex)
    {
        // 等一帧，确保 Destroy 完全生效
        yield return null;

        for (int i = 0; i < itemsParent.childCount; i++)
        {
            Transform child = itemsParent.GetChild(i);
            child.name = i.ToString();
            child.Find("number").GetComponent<Text>().text = (i + 1).ToString();
            child.GetComponent<ItemID>().ID = i;

            if (i < PlaneDataManager.Instance.planeNames.Count)
            {
                Transform nameTr = child.Find("name");
                if (nameTr != null)
                {
                    nameTr.GetComponent<Text>().text = PlaneDataManager.Instance.planeNames[i];
                }
            }
        }

        if (pageindex >= HangerDatas.Count && pageindex > 0) pageindex = HangerDatas.Count - 1;

        // With no planes left, the marker, name and display are left as they were.
        if (HangerDatas.Count > 0)
        {
            CheckItems(pageindex);
            planename.text = PlaneDataManager.Instance.planeNames[pageindex];
            PlaneDataManager.Instance.currentPlaneName = planename.text;
            InitAircraftPhysicsConnects(pageindex);
        }
    }

    //清空机库
    private void RemoveAllPlane()
    {
        // Manage mode deletes every plane subfolder, not loose files in the root, then reloads the
        // now empty folder.
        if (NetworkManager.isManageMode)
        {
            // 本地删除：将整个本地机库文件夹清空
            string root = System.IO.Path.Combine(Application.streamingAssetsPath, "ManagerModeLocalAircraftInfo");
            if (System.IO.Directory.Exists(root))
            {
                string[] dirs = System.IO.Directory.GetDirectories(root);
                foreach (var d in dirs)
                {
                    System.IO.Directory.Delete(d, true);
                }
            }
            ClearItems();
            ClearAllPlanePanel.SetActive(false);
            // 重新加载（空列表）
            LoadLocalPlanesForManageMode();
            ExportButton.interactable = false;
            FinishButton.interactable = false;
            GetComponent<MyHangerScriptAdd>().DriveBtn.interactable = false;
            return;
        }
        // Passes -1 as the plane index, where a single delete passes deletePlaneIndex. The launch
        // buttons are disabled at once, before the request returns.
        if(netManager.version == 1)
        StartCoroutine(netManager.DeleteHangar(Adress.EditorPersonal_delete_planeInfo, () =>
            {
                ClearItems();
                ClearAllPlanePanel.SetActive(false);
                StartCoroutine(netManager.GetHangarByUUID(Adress.EditorPersonal_getHangarByUUID, () =>
                {
                    InitThumbnailItem();
                }));//重开了整个机库
            }, -1));
        else
            StartCoroutine(netManager.DeleteHangar(Adress.EEditorProfessional_delete_planeInfo, () =>
            {
                ClearItems();
                ClearAllPlanePanel.SetActive(false);
                StartCoroutine(netManager.GetHangarByUUID(Adress.EEditorProfessional_getHangarByUUID, () =>{
                    InitThumbnailItem();
                }));//重开了整个机库
            }, -1));
        ExportButton.interactable = false;
        FinishButton.interactable = false;
        GetComponent<MyHangerScriptAdd>().DriveBtn.interactable = false;
    }
    //确定按钮是否可点击
    private void checkButtons()
    {
        // Rebuilds the strip, then shows the arrows for the page. One plane hides both arrows and
        // returns before the name update; page 0 of three hides only the left arrow; the last page
        // hides the right.
        InitThumbnailItem();
        //只有一个飞机参数
        if (HangerDatas.Count == 1)
        {
            LeftButton.gameObject.SetActive(false);
            RightButton.gameObject.SetActive(false);
            return;
        }
        //在第一页
        else if (pageindex == 0)
        {
            LeftButton.gameObject.SetActive(false);
            RightButton.gameObject.SetActive(true);
        }
        //在最后一页
        else if (pageindex == HangerDatas.Count - 1)
        {
            LeftButton.gameObject.SetActive(true);
            RightButton.gameObject.SetActive(false);
        }
        //在中间
        else
        {
            LeftButton.gameObject.SetActive(true);
            RightButton.gameObject.SetActive(true);
        }
        //更改飞机名称
        planename.text = PlaneDataManager.Instance.planeNames[pageindex];
        PlaneDataManager.Instance.currentPlaneName = planename.text;
    }
    //遍历卡片到左边
    private void toLeft()
    {
        // Each press shifts the strip 1146 units right, with no bound; a strip at -2292 moves to
        // -1146. toRight shifts the same amount left.
        Vector2 pos = itemsParent.GetComponent<RectTransform>().anchoredPosition;
        itemsParent.GetComponent<RectTransform>().anchoredPosition = new Vector2(pos.x + 1146, pos.y);
    }
    //遍历卡片到右边
    private void toRight()
    {
        Vector2 pos = itemsParent.GetComponent<RectTransform>().anchoredPosition;
        itemsParent.GetComponent<RectTransform>().anchoredPosition = new Vector2(pos.x - 1146, pos.y);
    }
    //判断机库是否有飞机
    public bool CheckisExitAircraft()
    {
        // True when any plane in PlaneDataManager's list has data and a body index other than -1.
        bool flag = false;
        if (PlaneDataManager.Instance.HangerDatas.Count > 0)
        {
            for (int i = 0; i < PlaneDataManager.Instance.HangerDatas.Count; i++)
            {
                if (PlaneDataManager.Instance.HangerDatas[i].planedata != null && PlaneDataManager.Instance.HangerDatas[i].planedata.moduleIndex.BodyIndex != -1)
                {
                    flag = true;
                    break;
                }
            }
        }
        return flag;
    }
    /// <summary>
    /// 机库「飞机档案」按钮文字跟随环境（个人版 → 「飞机分享」，其它 → 「飞机档案」）。
    /// </summary>
    private void ApplyArchiveButtonLabel()
    {
        if (airInfoButton == null) return;
        // Searches inactive children too, and writes the label only when it differs.
        Text label = airInfoButton.GetComponentInChildren<Text>(true);
        if (label == null) return;
        string want = StaticHolder.projectEnum == ProjectEnum.Personal ? "飞机分享" : "飞机档案";
        if (label.text != want) label.text = want;
    }

    //机库开关
    void Update()
    {
        //机库下载完成前是否可点击
        checkDownloadquene();
        // 飞机档案按钮：机库里一架飞机都没有时不让点。
        // 只在结果变化时才写 interactable，避免每帧重复刷新 UI。
        if (airInfoButton != null)
        {
            // HasAnyPlane is evaluated every frame, but the button and log change only when the
            // result flips.
            bool anyPlane = HasAnyPlane();
            if (airInfoInteractableApplied != anyPlane)
            {
                airInfoInteractableApplied = anyPlane;
                airInfoButton.interactable = anyPlane;
                Debug.Log("[MyHanger] 机库" + (anyPlane ? "有" : "没有") + "飞机 → 飞机档案按钮" + (anyPlane ? "可点击" : "已禁用")
                    + " | 槽位: " + DescribeHangerSlots());
            }
        }
        // The confirm button is enabled only when both the pilot and plane name fields have text.
        if (string.IsNullOrEmpty(userNameInputField.text)|| string.IsNullOrEmpty(airNameInputField.text))
        {
            airInfoSureButton.interactable = false;
        }
        else
        {
            airInfoSureButton.interactable = true;
        }
        // While a texture loads, selection and launch are locked so that the plane cannot change
        // mid-load. Once loading ends, these buttons are set every frame from CheckisExitAircraft,
        // which overrides the disabled state set by Start and ClearItems.
        if (isDownLoad)
        {
            for (int i = 0; i < buttonsList.Count; i++)
            {
                buttonsList[i].interactable = false;
            }
            FinishButton.interactable = false;
            EditorButton.interactable = false;
            GetComponent<MyHangerScriptAdd>().DriveBtn.interactable = false;
        }
        else
        {
            //是否存在飞机
            if (!CheckisExitAircraft())
            {
                for (int i = 0; i < buttonsList.Count; i++)
                {
                    buttonsList[i].interactable = false;
                }
                FinishButton.interactable = false;
                EditorButton.interactable = false;
                GetComponent<MyHangerScriptAdd>().DriveBtn.interactable = false;
            }
            else
            {
                for (int i = 0; i < buttonsList.Count; i++)
                {
                    buttonsList[i].interactable = true;
                }
                FinishButton.interactable = true;
                EditorButton.interactable = true;
                GetComponent<MyHangerScriptAdd>().DriveBtn.interactable = true;
            }
        }
    }
    private void TransferAirplaneParameter(int index)
        {
            // If any of the four texture URLs is missing, empty textures are made the size of the
            // loaded or base texture; otherwise four 2048x2048 textures are made. SetPixels needs
            // a matching pixel count, so that branch expects 2048x2048 sources.
            if (HangerDatas[index].planedata.planeTexture01 == null|| HangerDatas[index].planedata.planeTexture02 == null||
            HangerDatas[index].planedata.planeTexture03 == null|| HangerDatas[index].planedata.planeTexture04 == null)
        {
            // The singleton gets the same PlaneData object as the hangar entry.
            PlaneDataManager.Instance._PlaneData = HangerDatas[index].planedata;
            PlaneDataManager.RoundPlaneData(PlaneDataManager.Instance._PlaneData);        
            PlaneDataManager.Instance.planeTexture01 = CreateTextureLike(TexturesList[0] != null ? TexturesList[0] : BaseTexturesList[0]);
            PlaneDataManager.Instance.planeTexture02 = CreateTextureLike(TexturesList[1] != null ? TexturesList[1] : BaseTexturesList[1]);
            PlaneDataManager.Instance.planeTexture03 = CreateTextureLike(TexturesList[2] != null ? TexturesList[2] : BaseTexturesList[2]);
            PlaneDataManager.Instance.planeTexture04 = CreateTextureLike(TexturesList[3] != null ? TexturesList[3] : BaseTexturesList[3]);
            print("使用基础贴图"); 
        }
        else
        {
            PlaneDataManager.Instance._PlaneData = HangerDatas[index].planedata;
            PlaneDataManager.RoundPlaneData(PlaneDataManager.Instance._PlaneData);

            PlaneDataManager.Instance.planeTexture01 = new Texture2D(2048, 2048, TextureFormat.ARGB32, false);
            PlaneDataManager.Instance.planeTexture02 = new Texture2D(2048, 2048, TextureFormat.ARGB32, false);
            PlaneDataManager.Instance.planeTexture03 = new Texture2D(2048, 2048, TextureFormat.ARGB32, false);
            PlaneDataManager.Instance.planeTexture04 = new Texture2D(2048, 2048, TextureFormat.ARGB32, false);
            print("新建贴图");
        }
            // isFromHanger is set only outside the new hangar.
            PlaneDataManager.Instance.isFromEditor = false;
            if (!PlaneDataManager.Instance.isFromnNewHanger)
            {
                PlaneDataManager.Instance.isFromHanger = true;
            }

            // Each slot copies the pixels of its loaded texture, or of its base texture, which is
            // then also painted on that slot's prototype meshes.
            print("TexturesList[0]" + TexturesList[0]);
            if (TexturesList[0] != null)
            {
                print("PlaneDataManager.Instance.planeTexture01");
                Color[] colors = TexturesList[0].GetPixels();
                SetTexture2DToColor(colors, PlaneDataManager.Instance.planeTexture01);
            }
            else
            {
                SetMeshTexture(planeProtoTypes[0], BaseTexturesList[0]);
                Color[] colors = BaseTexturesList[0].GetPixels();
                SetTexture2DToColor(colors, PlaneDataManager.Instance.planeTexture01);
            }
            if (TexturesList[1] != null)
            {
                Color[] colors = TexturesList[1].GetPixels();
                SetTexture2DToColor(colors, PlaneDataManager.Instance.planeTexture02);
            }
            else
            {
                SetMeshTexture(planeProtoTypes[1], BaseTexturesList[1]);
                Color[] colors = BaseTexturesList[1].GetPixels();
                SetTexture2DToColor(colors, PlaneDataManager.Instance.planeTexture02);
            }
            if (TexturesList[2] != null)
            {
                Color[] colors = TexturesList[2].GetPixels();
                SetTexture2DToColor(colors, PlaneDataManager.Instance.planeTexture03);
            }
            else
            {
                SetMeshTexture(planeProtoTypes[2], BaseTexturesList[2]);
                Color[] colors = BaseTexturesList[2].GetPixels();
                SetTexture2DToColor(colors, PlaneDataManager.Instance.planeTexture03);
            }
            if (TexturesList[3] != null)
            {
                Color[] colors = TexturesList[3].GetPixels();
                SetTexture2DToColor(colors, PlaneDataManager.Instance.planeTexture04);
            }
            else
            {
                SetMeshTexture(planeProtoTypes[3], BaseTexturesList[3]);
                Color[] colors = BaseTexturesList[3].GetPixels();
                SetTexture2DToColor(colors, PlaneDataManager.Instance.planeTexture04);
            }
        }
    
    //按源贴图尺寸新建一张贴图
    private Texture2D CreateTextureLike(Texture2D src)
    {
        // Matches only the size; the pixels are copied later with SetTexture2DToColor.
        return new Texture2D(src.width, src.height, TextureFormat.ARGB32, false);
    }
    //将Color[]写入Texture2D
    private void SetTexture2DToColor(Color[] colors, Texture2D t)
    {
        // Apply uploads the new pixels to the GPU; without it the texture would still show its old
        // contents.
        t.SetPixels(colors);
        t.Apply();
    }
    //根据索引初始化飞机
    public void InitAircraftPhysicsConnects(int index)
    {
        // Enables the launch buttons, hides every part, shows the six modules named by the plane's
        // indices, poses them and loads their textures, and then fills the archive text for
        // versions 0 to 2.
        ExportButton.interactable = true;
        FinishButton.interactable = true;
        GetComponent<MyHangerScriptAdd>().DriveBtn.interactable = true;
        ClearShowPart();
        // A plane without data leaves the display empty, though the buttons above stay enabled
        // until Update sets them.
        if (HangerDatas[index].planedata == null) return;
        ShowPlanePart(HangerDatas[index].planedata.moduleIndex.BodyIndex, PlaneUnitType.Body);
        ShowPlanePart(HangerDatas[index].planedata.moduleIndex.LeftWingIndex, PlaneUnitType.LeftWing);
        ShowPlanePart(HangerDatas[index].planedata.moduleIndex.RightWingIndex, PlaneUnitType.RightWing);
        ShowPlanePart(HangerDatas[index].planedata.moduleIndex.TailHLIndex, PlaneUnitType.Tail_H_L);
        ShowPlanePart(HangerDatas[index].planedata.moduleIndex.TailHRIndex, PlaneUnitType.Tail_H_R);
        ShowPlanePart(HangerDatas[index].planedata.moduleIndex.TailVIndex, PlaneUnitType.Tail_V);
        CheckAndAujustData(HangerDatas[index].planedata);

        // 版本 0/1/2 使用到档案信息
        if (netManager.version == 2 || netManager.version == 1 || netManager.version == 0)
        {
            UpdateAircraftInfo(index);
        }

    }
    //显示零件
    private void ShowPlanePart(int index, PlaneUnitType put)
    {
        // A negative index means the plane has no part of this kind. Otherwise the prototype part
        // is shown, kept in the matching field for CheckAndAujustData, and copied to the print
        // model, whose child under the module index has the part at a fixed position from 0 to 5.
        if (index < 0) return;
        if (put == PlaneUnitType.Body)
        {
            planeProtoTypes[index].PlaneBody.gameObject.SetActive(true);
            PlaneBody = (planeProtoTypes[index].PlaneBody).gameObject;
            if (printObj != null)
            {
                printObj.transform.GetChild(index).GetChild(0).gameObject.SetActive(true);
                printObj.transform.GetChild(index).GetChild(0).gameObject.transform.localPosition = (planeProtoTypes[index].PlaneBody).gameObject.transform.localPosition;
                printObj.transform.GetChild(index).GetChild(0).gameObject.transform.localRotation = (planeProtoTypes[index].PlaneBody).gameObject.transform.localRotation;
                printObj.transform.GetChild(index).GetChild(0).gameObject.transform.localScale = (planeProtoTypes[index].PlaneBody).gameObject.transform.localScale;
            }
            
        }
        else if (put == PlaneUnitType.LeftWing)
        {
            if (index < 0) return;
            planeProtoTypes[index].LeftWing.gameObject.SetActive(true);
            LeftWing = (planeProtoTypes[index].LeftWing).gameObject;
            if (printObj != null)
            {
                printObj.transform.GetChild(index).GetChild(1).gameObject.SetActive(true);
                printObj.transform.GetChild(index).GetChild(1).gameObject.transform.localPosition = (planeProtoTypes[index].LeftWing).gameObject.transform.localPosition;
                printObj.transform.GetChild(index).GetChild(1).gameObject.transform.localRotation = (planeProtoTypes[index].LeftWing).gameObject.transform.localRotation;
                printObj.transform.GetChild(index).GetChild(1).gameObject.transform.localScale = (planeProtoTypes[index].LeftWing).gameObject.transform.localScale;
            }            
        }
        else if (put == PlaneUnitType.RightWing)
        {
            if (index < 0) return;
            planeProtoTypes[index].RightWing.gameObject.SetActive(true);
            RightWing = (planeProtoTypes[index].RightWing).gameObject;
            if (printObj != null)
            {
                printObj.transform.GetChild(index).GetChild(2).gameObject.SetActive(true);
                printObj.transform.GetChild(index).GetChild(2).gameObject.transform.localPosition = (planeProtoTypes[index].RightWing).gameObject.transform.localPosition;
                printObj.transform.GetChild(index).GetChild(2).gameObject.transform.localRotation = (planeProtoTypes[index].RightWing).gameObject.transform.localRotation;
                printObj.transform.GetChild(index).GetChild(2).gameObject.transform.localScale = (planeProtoTypes[index].RightWing).gameObject.transform.localScale;
            }
            
        }
        else if (put == PlaneUnitType.Tail_H_L)
        {
            if (index < 0) return;
            planeProtoTypes[index].Tail_H_L.gameObject.SetActive(true);
            Tail_H_L = (planeProtoTypes[index].Tail_H_L).gameObject;
            if (printObj != null)
            {
                printObj.transform.GetChild(index).GetChild(3).gameObject.SetActive(true);
                printObj.transform.GetChild(index).GetChild(3).gameObject.transform.localPosition = (planeProtoTypes[index].Tail_H_L).gameObject.transform.localPosition;
                printObj.transform.GetChild(index).GetChild(3).gameObject.transform.localRotation = (planeProtoTypes[index].Tail_H_L).gameObject.transform.localRotation;
                printObj.transform.GetChild(index).GetChild(3).gameObject.transform.localScale = (planeProtoTypes[index].Tail_H_L).gameObject.transform.localScale;
            }
            
        }
        else if (put == PlaneUnitType.Tail_H_R)
        {
            if (index < 0) return;
            planeProtoTypes[index].Tail_H_R.gameObject.SetActive(true);
            Tail_H_R = (planeProtoTypes[index].Tail_H_R).gameObject;
            if (printObj != null)
            {
                printObj.transform.GetChild(index).GetChild(4).gameObject.SetActive(true);
                printObj.transform.GetChild(index).GetChild(4).gameObject.transform.localPosition = (planeProtoTypes[index].Tail_H_R).gameObject.transform.localPosition;
                printObj.transform.GetChild(index).GetChild(4).gameObject.transform.localRotation = (planeProtoTypes[index].Tail_H_R).gameObject.transform.localRotation;
                printObj.transform.GetChild(index).GetChild(4).gameObject.transform.localScale = (planeProtoTypes[index].Tail_H_R).gameObject.transform.localScale;
            }            
        }
        else if (put == PlaneUnitType.Tail_V)
        {
            if (index < 0) return;
            planeProtoTypes[index].Tail_V.gameObject.SetActive(true);
            Tail_V = (planeProtoTypes[index].Tail_V).gameObject;
            if (printObj != null)
            {
                printObj.transform.GetChild(index).GetChild(5).gameObject.SetActive(true);
                printObj.transform.GetChild(index).GetChild(5).gameObject.transform.localPosition = (planeProtoTypes[index].Tail_V).gameObject.transform.localPosition;
                printObj.transform.GetChild(index).GetChild(5).gameObject.transform.localRotation = (planeProtoTypes[index].Tail_V).gameObject.transform.localRotation;
                printObj.transform.GetChild(index).GetChild(5).gameObject.transform.localScale = (planeProtoTypes[index].Tail_V).gameObject.transform.localScale;
            }
            
        }
    }
    //清空所有数据
    private void ClearShowPart()
    {
        // Hides the six parts and the six landing-gear and wheel children, found by name, in every
        // prototype, then hides six children of each print-model entry, which therefore needs at
        // least six.
        for (int i = 0; i < planeProtoTypes.Count; i++)
        {
            planeProtoTypes[i].PlaneBody.gameObject.SetActive(false);
            planeProtoTypes[i].LeftWing.gameObject.SetActive(false);
            planeProtoTypes[i].RightWing.gameObject.SetActive(false);
            planeProtoTypes[i].Tail_H_L.gameObject.SetActive(false);
            planeProtoTypes[i].Tail_H_R.gameObject.SetActive(false);
            planeProtoTypes[i].Tail_V.gameObject.SetActive(false);
            //隐藏起落架和轮子
            planeProtoTypes[i].proto_type_root.Find("起落架_前").gameObject.SetActive(false);
            planeProtoTypes[i].proto_type_root.Find("起落架_左").gameObject.SetActive(false);
            planeProtoTypes[i].proto_type_root.Find("起落架_右").gameObject.SetActive(false);
            planeProtoTypes[i].proto_type_root.Find("前轮").gameObject.SetActive(false);
            planeProtoTypes[i].proto_type_root.Find("左轮").gameObject.SetActive(false);
            planeProtoTypes[i].proto_type_root.Find("右轮").gameObject.SetActive(false);
        }

        if (printObj != null)
        {
            for (int i = 0; i < printObj.transform.childCount; i++)
            {
                for (int j = 0; j < 6; j++)
                {
                    printObj.transform.GetChild(i).GetChild(j).gameObject.SetActive(false);
                }
            }
        }

    }
    //按飞机数据摆放各部件，并加载发动机参数和贴图
    private void CheckAndAujustData(PlaneData _PlaneData)
    {
        // Offsets put the body at local x = 0 and z = 0 and move the other parts by the same
        // amount. A body at (0.5, 1, -2) and a wing at (1.5, 1, -2.3) end at (0, 1, 0) and (1, 1,
        // -0.3).
        float offSetZ = -_PlaneData.PlaneBody.localPosition.x;
        float offSetX = -_PlaneData.PlaneBody.localPosition.z;
        float offSetY = 0;

        if (PlaneBody != null)
        {
            PlaneBody.transform.localPosition = new Vector3(_PlaneData.PlaneBody.localPosition.x + offSetZ, _PlaneData.PlaneBody.localPosition.y + offSetY, _PlaneData.PlaneBody.localPosition.z + offSetX);
            PlaneBody.transform.localRotation = _PlaneData.PlaneBody.localRotation;
            PlaneBody.transform.localScale = _PlaneData.PlaneBody.localScale;
            if (printObj != null)
            {
                //打印飞机
                printObj.transform.GetChild(_PlaneData.moduleIndex.BodyIndex).GetChild(0).gameObject.SetActive(true);
                printObj.transform.GetChild(_PlaneData.moduleIndex.BodyIndex).GetChild(0).gameObject.transform.localPosition = PlaneBody.transform.localPosition;
                printObj.transform.GetChild(_PlaneData.moduleIndex.BodyIndex).GetChild(0).gameObject.transform.localRotation = PlaneBody.transform.localRotation;
                printObj.transform.GetChild(_PlaneData.moduleIndex.BodyIndex).GetChild(0).gameObject.transform.localScale = PlaneBody.transform.localScale;
            }
                
            // ShowTotalParameter also stores the total weight in PlaneDataManager, which
            // UpdateAircraftInfo shows later in InitAircraftPhysicsConnects.
            ShowTotalParameter();
        }
        if (LeftWing != null)
        {
            LeftWing.transform.localPosition = new Vector3(_PlaneData.LeftWing.localPosition.x + offSetZ, _PlaneData.LeftWing.localPosition.y + offSetY, _PlaneData.LeftWing.localPosition.z + offSetX);
            LeftWing.transform.localRotation = _PlaneData.LeftWing.localRotation;
            LeftWing.transform.localScale = _PlaneData.LeftWing.localScale;
            //打印飞机
            if (printObj != null)
            {
                printObj.transform.GetChild(_PlaneData.moduleIndex.LeftWingIndex).GetChild(1).gameObject.SetActive(true);
                printObj.transform.GetChild(_PlaneData.moduleIndex.LeftWingIndex).GetChild(1).gameObject.transform.localPosition = LeftWing.transform.localPosition;
                printObj.transform.GetChild(_PlaneData.moduleIndex.LeftWingIndex).GetChild(1).gameObject.transform.localRotation = LeftWing.transform.localRotation;
                printObj.transform.GetChild(_PlaneData.moduleIndex.LeftWingIndex).GetChild(1).gameObject.transform.localScale = LeftWing.transform.localScale;
                //调整机翼高度保持一致
                if (_PlaneData.moduleIndex.LeftWingIndex == 0 || _PlaneData.moduleIndex.LeftWingIndex == 1 || _PlaneData.moduleIndex.LeftWingIndex == 2)
                {
                    // On the print model, wing modules 0 to 2 get a y scale of at least 2; a y
                    // scale of 1.2 becomes 2, and x and z stay as they were.
                    if (printObj.transform.GetChild(_PlaneData.moduleIndex.LeftWingIndex).GetChild(1).gameObject.transform.localScale.y < 2)
                    {
                        printObj.transform.GetChild(_PlaneData.moduleIndex.LeftWingIndex).GetChild(1).gameObject.transform.localScale = new Vector3(printObj.transform.GetChild(_PlaneData.moduleIndex.LeftWingIndex).GetChild(1).gameObject.transform.localScale.x, 2, printObj.transform.GetChild(_PlaneData.moduleIndex.LeftWingIndex).GetChild(1).gameObject.transform.localScale.z);
                    }
                }
                
            }
        }
        if (RightWing != null)
        {
            RightWing.transform.localPosition = new Vector3(_PlaneData.RightWing.localPosition.x + offSetZ, _PlaneData.RightWing.localPosition.y + offSetY, _PlaneData.RightWing.localPosition.z + offSetX);
            RightWing.transform.localRotation = _PlaneData.RightWing.localRotation;
            RightWing.transform.localScale = _PlaneData.RightWing.localScale;
            //打印飞机
            if (printObj != null)
            {
                printObj.transform.GetChild(_PlaneData.moduleIndex.RightWingIndex).GetChild(2).gameObject.SetActive(true);
                printObj.transform.GetChild(_PlaneData.moduleIndex.RightWingIndex).GetChild(2).gameObject.transform.localPosition = RightWing.transform.localPosition;
                printObj.transform.GetChild(_PlaneData.moduleIndex.RightWingIndex).GetChild(2).gameObject.transform.localRotation = RightWing.transform.localRotation;
                printObj.transform.GetChild(_PlaneData.moduleIndex.RightWingIndex).GetChild(2).gameObject.transform.localScale = RightWing.transform.localScale;
                if (_PlaneData.moduleIndex.RightWingIndex == 0 || _PlaneData.moduleIndex.RightWingIndex == 1 || _PlaneData.moduleIndex.RightWingIndex == 2)
                {
                    if (printObj.transform.GetChild(_PlaneData.moduleIndex.RightWingIndex).GetChild(2).gameObject.transform.localScale.y < 2)
                    {
                        printObj.transform.GetChild(_PlaneData.moduleIndex.RightWingIndex).GetChild(2).gameObject.transform.localScale = new Vector3(printObj.transform.GetChild(_PlaneData.moduleIndex.RightWingIndex).GetChild(2).gameObject.transform.localScale.x, 2, printObj.transform.GetChild(_PlaneData.moduleIndex.RightWingIndex).GetChild(2).gameObject.transform.localScale.z);
                    }
                }
                
            }
        }
        if (Tail_H_L != null)
        {
            Tail_H_L.transform.localPosition = new Vector3(_PlaneData.Tail_H_L.localPosition.x + offSetZ, _PlaneData.Tail_H_L.localPosition.y + offSetY, _PlaneData.Tail_H_L.localPosition.z + offSetX);
            Tail_H_L.transform.localRotation = _PlaneData.Tail_H_L.localRotation;
            Tail_H_L.transform.localScale = _PlaneData.Tail_H_L.localScale;
            //打印飞机
            if (printObj != null)
            {
                printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.SetActive(true);
                printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localPosition = Tail_H_L.transform.localPosition;
                printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localRotation = Tail_H_L.transform.localRotation;
                printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale = Tail_H_L.transform.localScale;
                // Horizontal-tail minimums on the print model are a y scale of 3 for module 2 and
                // 2 for every other module.
                if (_PlaneData.moduleIndex.TailHLIndex == 0)
                {
                    if (printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale.y < 2)
                    {
                        printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale = new Vector3(printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale.x, 2, printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale.z);
                    }
                }
                else if(_PlaneData.moduleIndex.TailHLIndex == 1)
                {
                    if (printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale.y < 2)
                    {
                        printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale = new Vector3(printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale.x, 2, printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale.z);
                    }
                }
                else if(_PlaneData.moduleIndex.TailHLIndex == 2)
                {
                    if (printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale.y < 3)
                    {
                        printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale = new Vector3(printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale.x, 3, printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale.z);
                    }
                }
                else
                {
                    if (printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale.y < 2)
                    {
                        printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale = new Vector3(printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale.x, 2, printObj.transform.GetChild(_PlaneData.moduleIndex.TailHLIndex).GetChild(3).gameObject.transform.localScale.z);
                    }
                }
            }   
        }
        if (Tail_H_R != null)
        {
            Tail_H_R.transform.localPosition = new Vector3(_PlaneData.Tail_H_R.localPosition.x + offSetZ, _PlaneData.Tail_H_R.localPosition.y + offSetY, _PlaneData.Tail_H_R.localPosition.z + offSetX);
            Tail_H_R.transform.localRotation = _PlaneData.Tail_H_R.localRotation;
            Tail_H_R.transform.localScale = _PlaneData.Tail_H_R.localScale;
            //打印飞机
            if (printObj != null)
            {
                printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.SetActive(true);
                printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localPosition = Tail_H_R.transform.localPosition;
                printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localRotation = Tail_H_R.transform.localRotation;
                printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale = Tail_H_R.transform.localScale;
            if (_PlaneData.moduleIndex.TailHRIndex == 0)
            {
                if (printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale.y < 2)
                {
                    printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale = new Vector3(printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale.x, 2, printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale.z);
                }
            }
            else if(_PlaneData.moduleIndex.TailHRIndex == 1)
            {
                if (printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale.y < 2)
                {
                    printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale = new Vector3(printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale.x, 2, printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale.z);
                }
            }
            else if(_PlaneData.moduleIndex.TailHRIndex == 2)
            {
                if (printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale.y < 3)
                {
                    printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale = new Vector3(printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale.x, 3, printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale.z);
                }
            }
            else
            {
                if (printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale.y < 2)
                {
                    printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale = new Vector3(printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale.x, 2, printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(4).gameObject.transform.localScale.z);
                }
            }
            }
               
        }
        if (Tail_V != null)
        {
            Tail_V.transform.localPosition = new Vector3(_PlaneData.Tail_V.localPosition.x + offSetZ, _PlaneData.Tail_V.localPosition.y + offSetY, _PlaneData.Tail_V.localPosition.z + offSetX);
            Tail_V.transform.localRotation = _PlaneData.Tail_V.localRotation;
            Tail_V.transform.localScale = _PlaneData.Tail_V.localScale;
            //打印飞机
            if (printObj != null)
            {
                printObj.transform.GetChild(_PlaneData.moduleIndex.TailVIndex).GetChild(5).gameObject.SetActive(true);
                printObj.transform.GetChild(_PlaneData.moduleIndex.TailVIndex).GetChild(5).gameObject.transform.localPosition = Tail_V.transform.localPosition;
                printObj.transform.GetChild(_PlaneData.moduleIndex.TailVIndex).GetChild(5).gameObject.transform.localRotation = Tail_V.transform.localRotation;
                printObj.transform.GetChild(_PlaneData.moduleIndex.TailVIndex).GetChild(5).gameObject.transform.localScale = Tail_V.transform.localScale;
                // A vertical tail whose x scale is below 1 on the print model gets x set to 2.
                if (printObj.transform.GetChild(_PlaneData.moduleIndex.TailVIndex).GetChild(5).gameObject.transform.localScale.x < 1)
                {
                    printObj.transform.GetChild(_PlaneData.moduleIndex.TailVIndex).GetChild(5).gameObject.transform.localScale = new Vector3(2, printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(5).gameObject.transform.localScale.y, printObj.transform.GetChild(_PlaneData.moduleIndex.TailHRIndex).GetChild(5).gameObject.transform.localScale.z);
                }
            }   
        }
        // Drops loads still queued for a previously shown plane before this plane's four are
        // queued.
        _downLoadAction.Clear();
        StartCoroutine(AujustPoles());
        //根据飞机部件纹理、发动机类型来初始化机库飞机
        string ipAddress;
        ipAddress = Adress.Editor_IpAddress;
        // The singleton's _PlaneData must already be set, as TransferAirplaneParameter or an
        // earlier selection sets it.
        PlaneDataManager.Instance._PlaneData.thrustType = _PlaneData.thrustType;
        // Thrust types 0 to 3 set an engine name and weight on the panel; any other value leaves
        // the previous text.
        if (PlaneDataManager.Instance._PlaneData.thrustType == 0)
        {
            ParameterPanel.transform.Find("thrust").GetComponent<Text>().text = string.Format("{0} {1}KG", "低功率发动机", MainEditorScript.lowThrustTypeWeight.ToString("0.00"));
        }
        else if (PlaneDataManager.Instance._PlaneData.thrustType == 1)
        {
            ParameterPanel.transform.Find("thrust").GetComponent<Text>().text = string.Format("{0} {1}KG", "中功率发动机", MainEditorScript.mediumThrustTypeWeight.ToString("0.00"));
        }
        else if (PlaneDataManager.Instance._PlaneData.thrustType == 2)
        {
            ParameterPanel.transform.Find("thrust").GetComponent<Text>().text = string.Format("{0} {1}KG", "高功率发动机", MainEditorScript.highThrustTypeWeight.ToString("0.00"));
        }
        else if (PlaneDataManager.Instance._PlaneData.thrustType == 3)
        {
            ParameterPanel.transform.Find("thrust").GetComponent<Text>().text = string.Format("{0} {1}KG", "极高功率发动机", MainEditorScript.highestThrustTypeWeight.ToString("0.00"));
        }

        // 优先从本地贴图目录读取，不走网络
        string planeDirPath = (HangerDatas != null && pageindex >= 0 && pageindex < HangerDatas.Count)
            ? HangerDatas[pageindex].localTextureFolder : null;
        if (!string.IsNullOrEmpty(planeDirPath))
        {
            // 四张贴图读本地（结果写入 TexturesList[0..3]）
            LoadTextureFromLocalFolder(planeDirPath, 0);
            LoadTextureFromLocalFolder(planeDirPath, 1);
            LoadTextureFromLocalFolder(planeDirPath, 2);
            LoadTextureFromLocalFolder(planeDirPath, 3);
        }
        else
        {
            LoadTexture(ipAddress + _PlaneData.planeTexture01, 0);
            LoadTexture(ipAddress + _PlaneData.planeTexture02, 1);
            LoadTexture(ipAddress + _PlaneData.planeTexture03, 2);
            LoadTexture(ipAddress + _PlaneData.planeTexture04, 3);
        }
      
    }


    public IEnumerator AujustPoles()
    {
        // Runs after the next fixed update, and again after the adjustments, so the parts posed
        // this frame are in place first.
        yield return new WaitForFixedUpdate();
        // Only the body and wings have poles adjusted, and only while active.
        if (PlaneBody != null && PlaneBody.activeInHierarchy)
        {
            PlaneBody.transform.Find("CubeJ").GetComponent<RuntimeHandle.CheckTouchDistance>().AujustPole();
        }
        if (LeftWing != null && LeftWing.activeInHierarchy)
        {
            LeftWing.transform.Find("CubeJ").GetComponent<RuntimeHandle.CheckTouchDistance>().AujustPole();
        }
        if (RightWing != null && RightWing.activeInHierarchy)
        {
            RightWing.transform.Find("CubeJ").GetComponent<RuntimeHandle.CheckTouchDistance>().AujustPole();
        }
        yield return new WaitForFixedUpdate();
    }






    //缓存路径
    public string path
    {
        get
        {
            // Cache folder for downloaded images, shared with CleanupImageCache and the loaders.
            return Application.streamingAssetsPath + "/ImageCache/";
        }
    }

    //按URL生成缓存文件名
    private static string GetCacheFileName(string url)
    {
        // Cache file name: the MD5 of the URL's UTF-8 bytes as 32 lowercase hex digits without
        // dashes. A null URL is hashed as an empty string.
        using (MD5 md5 = MD5.Create())
        {
            return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(url ?? ""))).Replace("-", "").ToLower();
        }
    }

    /// <summary>
    /// Stores a texture for a plane, by default the selected one, creating its four-slot array on
    /// first use; a slot outside 0 to 3 is ignored, and null textures are not stored.
    /// </summary>
    private void CachePlaneTexture(int pathIndex, Texture2D texture, int planeIndex = -1)
    {
        // 贴图按飞机索引缓存在内存中
        if (texture == null) return;
        int idx = planeIndex < 0 ? pageindex : planeIndex;
        Texture2D[] pair;
        if (!localTextureCache.TryGetValue(idx, out pair) || pair == null)
        {
            pair = new Texture2D[4];
            localTextureCache[idx] = pair;
        }
        if (pathIndex >= 0 && pathIndex < pair.Length)
            pair[pathIndex] = texture;

        TrimPlaneTextureCache();
    }

    /// <summary>贴图缓存最多保留 MaxCachedPlaneTextureSets 架，超出时淘汰索引最小的非当前飞机。</summary>
    private void TrimPlaneTextureCache()
    {
        // Evicts the smallest key other than pageindex until at most three remain; keys {0, 2, 5,
        // 7} with page 5 lose 0 and leave {2, 5, 7}. If only the selected plane is left, the loop
        // stops.
        while (localTextureCache.Count > MaxCachedPlaneTextureSets)
        {
            int evict = int.MinValue;
            foreach (int key in localTextureCache.Keys)
            {
                if (key == pageindex) continue;
                if (evict == int.MinValue || key < evict) evict = key;
            }
            if (evict == int.MinValue) break;
            DestroyCachedPlaneTextures(evict);
        }
    }

    private void DestroyCachedPlaneTextures(int index)
    {
        Texture2D[] pair;
        // The key is removed before its textures are destroyed, so a null array only drops the
        // key.
        if (!localTextureCache.TryGetValue(index, out pair)) return;
        localTextureCache.Remove(index);
        if (pair == null) return;
        for (int i = 0; i < pair.Length; i++)
        {
            if (pair[i] != null)
            {
                UnityEngine.Object.Destroy(pair[i]);
            }
            pair[i] = null;
        }
    }

    private void ClearAllPlaneTextureCache()
    {
        // Keys are copied first because DestroyCachedPlaneTextures removes entries, which would
        // break enumeration over the live key collection.
        var keys = new System.Collections.Generic.List<int>(localTextureCache.Keys);
        for (int i = 0; i < keys.Count; i++)
            DestroyCachedPlaneTextures(keys[i]);
        localTextureCache.Clear();
    }

    #region 缓存清理
    /// <summary>
    /// 机库 Start 时一次性清理 ImageCache
    /// </summary>
    private static void CleanupImageCache(string cacheDir)
    {
        // With more than 200 files, the oldest by last write time are deleted down to 200; 230
        // files lose 30. A file that cannot be deleted is skipped, and any other error is only
        // logged.
        try
        {
            if (!Directory.Exists(cacheDir)) return;
            string[] files = Directory.GetFiles(cacheDir);
            if (files.Length <= ImageCacheMaxFiles) return;

            // 按修改时间排序：最旧的排前面，删掉超出部分
            Array.Sort(files, (a, b) => File.GetLastWriteTimeUtc(a).CompareTo(File.GetLastWriteTimeUtc(b)));
            int deleteCount = files.Length - ImageCacheMaxFiles;
            for (int i = 0; i < deleteCount; i++)
            {
                try { File.Delete(files[i]); } catch { }
            }
            Debug.Log(string.Format("[ImageCache清理] 已删除 {0} 个过期缓存文件，当前保留 {1} 个",
                deleteCount, ImageCacheMaxFiles));
        }
        catch (Exception ex)
        {
            Debug.LogWarning("[ImageCache清理] 失败: " + ex.Message);
        }
    }
    #endregion

    //贴图加载（真实机库数据）
    public void LoadTexture(string url, int pathIndex)
    {
        // The slot is cleared first, so readers use the base texture until the load finishes. A
        // cached texture for the selected plane is applied at once, and an empty URL queues
        // nothing.
        TexturesList[pathIndex] = null;
        // 先查内存缓存
        Texture2D[] cachedPair;
        if (localTextureCache.TryGetValue(pageindex, out cachedPair) && pathIndex < cachedPair.Length && cachedPair[pathIndex] != null)
        {
            TexturesList[pathIndex] = cachedPair[pathIndex];
            SetMeshTexture(planeProtoTypes[pathIndex], TexturesList[pathIndex]);
            return;
        }
        if (string.IsNullOrEmpty(url)) return;
        // A URL equal to the server address has no relative path; the base texture for that slot
        // is painted at once, and the cache checks below still run.
        if (url.Equals(Adress.Editor_IpAddress))
        {
            Texture2D texture2D = new Texture2D(1, 1);
            if (pathIndex == 0)
            {
                texture2D = BaseTexturesList[0];
                SetMeshTexture(planeProtoTypes[0], texture2D);
            }
            else if (pathIndex == 1)
            {
                texture2D = BaseTexturesList[1];
                SetMeshTexture(planeProtoTypes[1], texture2D);
            }
            else if (pathIndex == 2)
            {
                texture2D = BaseTexturesList[2];
                SetMeshTexture(planeProtoTypes[2], texture2D);
            }
            else if (pathIndex == 3)
            {
                texture2D = BaseTexturesList[3];
                SetMeshTexture(planeProtoTypes[3], texture2D);
            }
        }
        if (!StaticHolder.isFromNewHanger)
        {
            // Outside the new hangar a cached copy is found under the MD5 name or under the URL's
            // GetHashCode value; if neither exists, the download is queued and its name recorded
            // in files.
            if (!File.Exists(path + GetCacheFileName(url)) && !File.Exists(path + url.GetHashCode().ToString()))
            {
                if (files != null)
                {
                    files.Add(GetCacheFileName(url));
                }
                else
                {
                    files = new List<string> { GetCacheFileName(url) };
                }
                _downLoadAction.Add(() =>
                {
                    StartCoroutine(StartLoadTexture(url, pathIndex));
                });
            }
            else//加载本地
            {
                _downLoadAction.Add(() =>
                {
                    StartCoroutine(StartLoadLocalTexture(url, pathIndex));
                });
            }
        }
        else//新机库加载本地
        {
            // The new hangar looks only for the MD5 name.
            if(!File.Exists(path + GetCacheFileName(url)))
            {
                _downLoadAction.Add(() =>
                {
                    StartCoroutine(StartLoadTexture(url, pathIndex));
                });
            }
            else
            {
                _downLoadAction.Add(() =>
                {
                    StartCoroutine(StartLoadLocalTexture(url, pathIndex));
                });
            }
        }
    }

    /// <summary>
    /// 从本地目录加载飞机贴图（文件名为 1.png, 2.png ... 4.png），
    /// 文件缺失时回退网络下载
    /// </summary>
    public void LoadTextureFromLocalFolder(string folderPath, int pathIndex)
    {
        // Slot i reads file i + 1, so slot 0 is 1.png. A cached texture for the selected plane is
        // used first, and a missing file falls back to LoadTexture with the plane's texture path
        // for that slot.
        TexturesList[pathIndex] = null;
        Texture2D[] cachedPair;
        if (localTextureCache.TryGetValue(pageindex, out cachedPair) && pathIndex < cachedPair.Length && cachedPair[pathIndex] != null)
        {
            TexturesList[pathIndex] = cachedPair[pathIndex];
            SetMeshTexture(planeProtoTypes[pathIndex], TexturesList[pathIndex]);
            return;
        }

        string filePath = System.IO.Path.Combine(folderPath, (pathIndex + 1).ToString() + ".png");

        if (!System.IO.File.Exists(filePath))
        {
            Debug.LogWarning("[本地贴图缺失] " + filePath + "，回退网络下载");
            string ipBase = Adress.Editor_IpAddress;
            PlaneData pd = HangerDatas != null && pageindex >= 0 && pageindex < HangerDatas.Count
                ? HangerDatas[pageindex].planedata : null;
            string webUrl = ipBase;
            if (pd != null)
            {
                if (pathIndex == 0) webUrl += pd.planeTexture01;
                else if (pathIndex == 1) webUrl += pd.planeTexture02;
                else if (pathIndex == 2) webUrl += pd.planeTexture03;
                else if (pathIndex == 3) webUrl += pd.planeTexture04;
            }
            LoadTexture(webUrl, pathIndex);
            return;
        }

        // The plane index is captured when the load is queued, so a result that arrives after the
        // player switches planes is cached for the right plane and not painted on the new one.
        int capturedPlane = pageindex;
        _downLoadAction.Add(() =>
        {
            StartCoroutine(StartLoadLocalFile(filePath, pathIndex, capturedPlane));
        });
    }

    /// <summary>
    /// 直接从本地文件加载贴图，本地机库使用
    /// </summary>
    private System.Collections.IEnumerator StartLoadLocalFile(string filePath, int pathIndex, int planeIndex)
    {
        // Removes the queue head and clears isDownLoad on success and failure alike, so the next
        // queued load can start. On success the texture is cached under the captured plane and
        // applied only while that plane is still selected.
        using (UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequestTexture.GetTexture("file:///" + filePath))
        {
            yield return www.SendWebRequest();

            if (www.isHttpError || www.isNetworkError)
            {
                Debug.LogWarning("[本地贴图加载失败] " + filePath + ", 错误: " + www.error);
                if (this._downLoadAction.Count > 0)
                    this._downLoadAction.RemoveAt(0);
                this.isDownLoad = false;
            }
            else
            {
                if (this._downLoadAction.Count > 0)
                    this._downLoadAction.RemoveAt(0);
                this.isDownLoad = false;
                try
                {
                    Texture2D texture2D = UnityEngine.Networking.DownloadHandlerTexture.GetContent(www);
                    this.CachePlaneTexture(pathIndex, texture2D, planeIndex);
                    if (planeIndex == MyHangerScript.pageindex)
                    {
                        this.TexturesList[pathIndex] = texture2D;
                        this.SetMeshTexture(this.planeProtoTypes[pathIndex], texture2D);
                    }
                    // Frees assets that nothing references after the new texture replaced the old
                    // one.
                    Resources.UnloadUnusedAssets();
                }
                catch (System.Exception ex)
                {
                    Debug.LogError("[本地贴图处理失败] " + filePath + ", 错误: " + ex.Message);
                }
            }
        }
    }


    //贴图下载（下载后写入缓存目录）
    private IEnumerator StartLoadTexture(string url, int pathIndex)
    {
        // Outside the new hangar a single attempt is made. On success the PNG is written to the
        // cache under the MD5 name and applied to the slot, and errors while doing so are
        // swallowed; this branch does not add to localTextureCache.
        if (!StaticHolder.isFromNewHanger)
        {
            using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(url))
            {
                yield return www.SendWebRequest();

                if (www.isHttpError || www.isNetworkError)
                {
                    Debug.Log(www.error);
                    if (this._downLoadAction.Count > 0)
                        this._downLoadAction.RemoveAt(0);
                    this.isDownLoad = false;
                }
                else
                {
                    if (this._downLoadAction.Count > 0)
                        this._downLoadAction.RemoveAt(0);
                    this.isDownLoad = false;
                    try
                    {
                        Texture2D texture2D = UnityEngine.Networking.DownloadHandlerTexture.GetContent(www);
                        byte[] img = texture2D.EncodeToPNG();
                        File.WriteAllBytes(this.path + GetCacheFileName(url), img);
                        if (pathIndex == 0)
                        {
                            this.TexturesList[0] = texture2D;
                            this.SetMeshTexture(this.planeProtoTypes[0], this.TexturesList[0]);
                            MonoBehaviour.print("pathIndex TexturesList[0]:" + this.TexturesList[0]);
                        }
                        else if (pathIndex == 1)
                        {
                            this.TexturesList[1] = texture2D;
                            this.SetMeshTexture(this.planeProtoTypes[1], this.TexturesList[1]);
                        }
                        else if (pathIndex == 2)
                        {
                            this.TexturesList[2] = texture2D;
                            this.SetMeshTexture(this.planeProtoTypes[2], this.TexturesList[2]);
                        }
                        else if (pathIndex == 3)
                        {
                            this.TexturesList[3] = texture2D;
                            this.SetMeshTexture(this.planeProtoTypes[3], this.TexturesList[3]);
                        }
                        Resources.UnloadUnusedAssets();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            yield break;
        }

        // 新机库：失败时重试
        int planeIndex = pageindex;
        int attempt = 0;
        while (true)
        {
            bool downloadSuccess = false;
            using (UnityWebRequest www = UnityWebRequestTexture.GetTexture(url))
            {
                yield return www.SendWebRequest();

                if (www.isHttpError || www.isNetworkError)
                {
                    Debug.LogWarning(string.Format("[纹理下载失败] 第{0}次: {1}, 错误: {2}", attempt + 1, url, www.error));
                }
                else
                {
                    if (this._downLoadAction.Count > 0)
                        this._downLoadAction.RemoveAt(0);
                    this.isDownLoad = false;
                    Texture2D texture2D = UnityEngine.Networking.DownloadHandlerTexture.GetContent(www);
                    byte[] img = texture2D.EncodeToPNG();
                    File.WriteAllBytes(this.path + GetCacheFileName(url), img);
                    if (pathIndex == 0)
                    {
                        this.TexturesList[0] = texture2D;
                        this.SetMeshTexture(this.planeProtoTypes[0], this.TexturesList[0]);
                    }
                    else if (pathIndex == 1)
                    {
                        this.TexturesList[1] = texture2D;
                        this.SetMeshTexture(this.planeProtoTypes[1], this.TexturesList[1]);
                    }
                    else if (pathIndex == 2)
                    {
                        this.TexturesList[2] = texture2D;
                        this.SetMeshTexture(this.planeProtoTypes[2], this.TexturesList[2]);
                    }
                    else if (pathIndex == 3)
                    {
                        this.TexturesList[3] = texture2D;
                        this.SetMeshTexture(this.planeProtoTypes[3], this.TexturesList[3]);
                    }
                    // Success also caches the texture in memory under the plane selected when the
                    // download started.
                    this.CachePlaneTexture(pathIndex, texture2D, planeIndex);
                    Resources.UnloadUnusedAssets();
                    downloadSuccess = true;
                }
            }
            if (downloadSuccess) yield break;

            attempt++;
            if (attempt >= MaxDownloadRetryTimes)
            {
                if (this._downLoadAction.Count > 0)
                    this._downLoadAction.RemoveAt(0);
                this.isDownLoad = false;
                yield break;
            }
            yield return new WaitForSeconds(DownloadRetryDelay);
        }
    }
    /// <summary>
    /// Reads the MD5-named cache file, unless only the GetHashCode-named file exists, in which case
    /// that one is read. The result is cached under the plane selected now.
    /// </summary>
    private IEnumerator StartLoadLocalTexture(string url, int pathIndex)
    {
        string cacheUrlFile = path + GetCacheFileName(url);
        string cacheFile = path + url.GetHashCode().ToString();
        string actualFile = (File.Exists(cacheUrlFile) || !File.Exists(cacheFile)) ? cacheUrlFile : cacheFile;
        string localUrl = "file:///" + actualFile;

        using (UnityEngine.Networking.UnityWebRequest www = UnityEngine.Networking.UnityWebRequestTexture.GetTexture(localUrl))
        {
            yield return www.SendWebRequest();

            if (www.isHttpError || www.isNetworkError)
            {
                Debug.LogWarning("[本地纹理加载失败] " + localUrl + ", 错误: " + www.error);
                if (this._downLoadAction.Count > 0)
                    this._downLoadAction.RemoveAt(0);
                this.isDownLoad = false;
            }
            else
            {
                if (this._downLoadAction.Count > 0)
                    this._downLoadAction.RemoveAt(0);
                this.isDownLoad = false;
                try
                {
                    Texture2D texture2D = UnityEngine.Networking.DownloadHandlerTexture.GetContent(www);
                    if (pathIndex == 0)
                    {
                        this.TexturesList[0] = texture2D;
                        this.SetMeshTexture(this.planeProtoTypes[0], this.TexturesList[0]);
                    }
                    else if (pathIndex == 1)
                    {
                        this.TexturesList[1] = texture2D;
                        this.SetMeshTexture(this.planeProtoTypes[1], this.TexturesList[1]);
                    }
                    else if (pathIndex == 2)
                    {
                        this.TexturesList[2] = texture2D;
                        this.SetMeshTexture(this.planeProtoTypes[2], this.TexturesList[2]);
                    }
                    else if (pathIndex == 3)
                    {
                        this.TexturesList[3] = texture2D;
                        this.SetMeshTexture(this.planeProtoTypes[3], this.TexturesList[3]);
                    }
                    this.CachePlaneTexture(pathIndex, texture2D);
                    Resources.UnloadUnusedAssets();
                }
                catch (System.Exception ex)
                {
                    Debug.LogError("[本地纹理处理失败] " + localUrl + ", 错误: " + ex.Message);
                }
            }
        }
    }
    // 下载外网图片并赋值给指定的[Image]
    public void SetAsyncImage(string url, Image image)
    {
        // Loads the cached copy when the MD5-named file exists, otherwise downloads it.
        string serverPath = path + GetCacheFileName(url);
        if (!File.Exists(serverPath))
        {
            StartCoroutine(DownloadImage(url, image));
        }
        else
        {
            StartCoroutine(LoadLocalImage(url, image));
        }
    }

    IEnumerator DownloadImage(string url, Image image)
    {
        Debug.Log("downloading new image:" + path + GetCacheFileName(url));
        WWW www = new WWW(url);
        yield return www;
        Texture2D texture = www.texture;
        byte[] img = texture.EncodeToPNG();
        // Writing the cache file lets the next call for the same URL load from disk.
        File.WriteAllBytes(path + GetCacheFileName(url), img);
        // The sprite pivot is the bottom-left corner, and SetNativeSize sizes the image to the
        // texture.
        Sprite mySprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
        image.sprite = mySprite;
        image.SetNativeSize();
    }

    IEnumerator LoadLocalImage(string url, Image image)
    {
        string localUrl = "file:///" + path + GetCacheFileName(url);
        Debug.Log("getting local image:" + localUrl);
        WWW www = new WWW(localUrl);
        yield return www;
        Texture2D texture = www.texture;
        Sprite mySprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0, 0));
        image.sprite = mySprite;
        image.SetNativeSize();
    }

    /// <summary>
    /// 检查下载队列并处理队列中的任务
    /// </summary>
    private void checkDownloadquene()
    {
        // Starts only the head; it stays in the list until its coroutine removes it, which lets
        // Update start the next one.
        if (!isDownLoad && _downLoadAction.Count != 0)
        {
            isDownLoad = true;
            _downLoadAction[0]();
        }
    }

    //给机体纹理赋值
    private void SetMeshTexture(PlaneProtoType _ProtoTypeRoot, Texture2D texture2D)
    {
        // Paints one texture on sixteen renderers of a prototype, using fixed child paths per
        // part. Since slot i is painted on prototype i, texture slot i colours module i's parts.
        // Reading renderer.material gives each renderer its own material instance.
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
    //关闭所有飞机的outLine
    public void CloseAllOutline()
    {
        // Turns off the Outline component on the six parts of every prototype.
        for (int i = 0; i < planeProtoTypes.Count; i++)
        {
            planeProtoTypes[i].PlaneBody.GetComponent<Outline>().enabled = false;
            planeProtoTypes[i].LeftWing.GetComponent<Outline>().enabled = false;
            planeProtoTypes[i].RightWing.GetComponent<Outline>().enabled = false;
            planeProtoTypes[i].Tail_H_L.GetComponent<Outline>().enabled = false;
            planeProtoTypes[i].Tail_H_R.GetComponent<Outline>().enabled = false;
            planeProtoTypes[i].Tail_V.GetComponent<Outline>().enabled = false;
        }
    }
    //显示飞机单体参数
    public void DisplayectParameter(Transform tr)
    {
        //求尺寸
        Vector3 localSize = tr.GetComponent<MeshFilter>().mesh.bounds.size;
        // Sizes like GetSize: mesh bounds times lossy scale, with wings and horizontal tails
        // taking height and length from their inner mesh. Weight is looked up by part name in the
        // selected plane's data, and an unknown name shows 0. The label shows x as 宽, y as 高 and z
        // as 长.
        float localLength = localSize.x * tr.lossyScale.x;
        float localWide = localSize.y * tr.lossyScale.y;
        float localHeight = localSize.z * tr.lossyScale.z;
        if (tr.name.Equals("左机翼") || tr.name.Equals("右机翼") || tr.name.Equals("左尾翼") || tr.name.Equals("右尾翼"))
        {
            if (tr.GetChild(1) != null)
            {
                Vector3 lsize = tr.GetChild(1).GetChild(0).GetComponent<MeshFilter>().mesh.bounds.size;
                localWide = lsize.y * tr.lossyScale.y;
                localHeight = lsize.z * tr.lossyScale.z;
            }
        }

        ParameterPanel.transform.Find("sca").GetComponent<Text>().text = string.Format(
            "尺寸 " + "<color=#FF0000>宽:" + "</color>" + "{0}，" + "<color=#00FF00>高:" + "</color>" + "{1}，" + "<color=#0000FF>长:" + "</color>" + "{2}",
            localLength.ToString("0.00"), localWide.ToString("0.00"), localHeight.ToString("0.00"));
        //求质量
        float localWeight = 0;
        if (tr.name.Equals("机身"))
        {
            localWeight = PlaneDataManager.Instance.HangerDatas[pageindex].planedata.BodyWeight;
        }
        else if (tr.name.Equals("左机翼"))
        {
            localWeight = PlaneDataManager.Instance.HangerDatas[pageindex].planedata.LwingWeight;
        }
        else if (tr.name.Equals("右机翼"))
        {
            localWeight = PlaneDataManager.Instance.HangerDatas[pageindex].planedata.RwingWeight;
        }
        else if (tr.name.Equals("左尾翼"))
        {
            localWeight = PlaneDataManager.Instance.HangerDatas[pageindex].planedata.LtailWeight;
        }
        else if (tr.name.Equals("右尾翼"))
        {
            localWeight = PlaneDataManager.Instance.HangerDatas[pageindex].planedata.RtailWeight;
        }
        else if (tr.name.Equals("垂直尾翼"))
        {
            localWeight = PlaneDataManager.Instance.HangerDatas[pageindex].planedata.VtailWeight;
        }
        ParameterPanel.transform.Find("weight").GetComponent<Text>().text = string.Format("质量   " + "{0} {1}KG", tr.name, localWeight.ToString("0.00"));
        ParameterPanel.transform.Find("pole").GetComponent<Text>().text = string.Format("起落架 {0}KG", ShowPolesWeight().ToString("0.00"));
    }
    //显示总参数
    public void ShowTotalParameter()
    {
        // 宽 is the body's x plus both wings' x, 高 is the body's y plus the vertical tail's y, and
        // 长 is the body's z. A body of (1.2, 0.5, 3.0), wings of 2.0 and a tail of 0.8 give 5.20,
        // 1.30 and 3.00; a missing part counts as 0.
        float length0 = 0;
        float length1 = 0;
        float length2 = 0;
        float wide0 = 0;
        float wide1 = 0;
        float height = 0;

        if (PlaneBody != null)
        {
            Vector3 size = GetSize(PlaneBody.transform);
            length0 = size.x;
            wide0 = size.y;
            height = size.z;
        }
        if (LeftWing != null)
        {
            length1 = GetSize(LeftWing.transform).x;
        }
        if (RightWing != null)
        {
            length2 = GetSize(RightWing.transform).x;
        }
        if (Tail_V != null)
        {
            wide1 = GetSize(Tail_V.transform).y;
        }

        float totalLength = length0 + length1 + length2;
        float totalWide = wide0 + wide1;
        float totalHeight = height;
        ParameterPanel.transform.Find("sca").GetComponent<Text>().text = string.Format(
            "尺寸 " + "<color=#FF0000>宽:" + "</color>" + "{0}，" + "<color=#00FF00>高:" + "</color>" + "{1}，" + "<color=#0000FF>长:" + "</color>" + "{2}",
            totalLength.ToString("0.00"), totalWide.ToString("0.00"), totalHeight.ToString("0.00"));
        ParameterPanel.transform.Find("weight").GetComponent<Text>().text = string.Format("质量   飞机总重 {0}KG", ShowTotalWeight().ToString("0.00"));
        ParameterPanel.transform.Find("pole").GetComponent<Text>().text = string.Format("起落架 {0}KG", ShowPolesWeight().ToString("0.00"));

    }
    //显示总重量
    private float ShowTotalWeight()
    {
        // Also stores the total in PlaneDataManager, which the archive text later reads.
        PlaneDataManager.Instance.totalWeight = PlaneDataManager.Instance.HangerDatas[pageindex].planedata.totalWeight;
        return PlaneDataManager.Instance.HangerDatas[pageindex].planedata.totalWeight;
    }
    //显示起落架总重量
    private float ShowPolesWeight()
    {
        return PlaneDataManager.Instance.HangerDatas[pageindex].planedata.PolesWeight;
    }
    //求单部件起落架的重量
    private float GetPoleWeight(Transform tr)
    {
        // The pole's volume from its mesh bounds and lossy scale, times 900; a 0.1 x 0.1 x 1.0
        // pole gives 9.
        if (tr == null) return 0;

        tr = tr.Find("CubeJ").GetComponent<RuntimeHandle.CheckTouchDistance>().pole;
        Vector3 localSize = tr.GetComponent<MeshFilter>().mesh.bounds.size;
        float localLength = localSize.x * tr.lossyScale.x;
        float localWide = localSize.y * tr.lossyScale.y;
        float localHeight = localSize.z * tr.lossyScale.z;
        return localLength * localWide * localHeight * 900;
    }
    //求零件的重量
    private float GetWeight(Transform tr)
    {
        // Volume from bounds times lossy scale, times a factor chosen by name: 65 for the body,
        // InitPlaneOld.densityCoef for the tails after rounding each size to two decimals, and 50
        // otherwise. A 2.0 x 0.05 x 0.4 wing gives 2.0.
        if (tr == null) return 0;

        Vector3 localSize = tr.GetComponent<MeshFilter>().mesh.bounds.size;
        float localLength = localSize.x * tr.lossyScale.x;
        float localWide = localSize.y * tr.lossyScale.y;
        float localHeight = localSize.z * tr.lossyScale.z;
        if (tr.name.Equals("左机翼") || tr.name.Equals("右机翼") || tr.name.Equals("左尾翼") || tr.name.Equals("右尾翼"))
        {
            if (tr.GetChild(1) != null)
            {
                Vector3 lsize = tr.GetChild(1).GetChild(0).GetComponent<MeshFilter>().mesh.bounds.size;
                localWide = lsize.y * tr.lossyScale.y;
                localHeight = lsize.z * tr.lossyScale.z;
            }
        }
        float localweight = 0;
        if (tr.name.Equals("机身"))
        {
            localweight = localLength * localWide * localHeight * 65;
        }
        else if (tr.name.Equals("左尾翼") || tr.name.Equals("右尾翼"))
        {
            localLength = (float)Math.Round(localLength, 2);
            localWide = (float)Math.Round(localWide, 2);
            localHeight = (float)Math.Round(localHeight, 2);
            localweight = localLength * localWide * localHeight * InitPlaneOld.densityCoef;
        }
        else if (tr.name.Equals("垂直尾翼"))
        {
            localLength = (float)Math.Round(localLength, 2);
            localWide = (float)Math.Round(localWide, 2);
            localHeight = (float)Math.Round(localHeight, 2);
            localweight = localLength * localWide * localHeight * InitPlaneOld.densityCoef;
        }
        else
        {
            localweight = localLength * localWide * localHeight * 50;
        }
        return localweight;
    }
    //求零件的尺寸
    private Vector3 GetSize(Transform tr)
    {
        // Mesh bounds are local, so each axis is multiplied by the lossy scale. For parts named as
        // wings or horizontal tails, y and z come from the inner mesh at GetChild(1).GetChild(0),
        // scaled by the parent's lossy scale.
        Vector3 localSize = tr.GetComponent<MeshFilter>().mesh.bounds.size;
        float localLength = localSize.x * tr.lossyScale.x;
        float localWide = localSize.y * tr.lossyScale.y;
        float localHeight = localSize.z * tr.lossyScale.z;
        if (tr.name.Equals("左机翼") || tr.name.Equals("右机翼") || tr.name.Equals("左尾翼") || tr.name.Equals("右尾翼"))
        {
            if (tr.GetChild(1) != null)
            {
                Vector3 lsize = tr.GetChild(1).GetChild(0).GetComponent<MeshFilter>().mesh.bounds.size;
                localWide = lsize.y * tr.lossyScale.y;
                localHeight = lsize.z * tr.lossyScale.z;
            }
        }
        return new Vector3(localLength, localWide, localHeight);
    }
}
