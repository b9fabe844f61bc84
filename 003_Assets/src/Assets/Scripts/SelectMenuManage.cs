/*
 * Runs the race selection menu. Three dropdowns pick a task, a difficulty and a track, and each
 * change is written into the shared Information.mode, sceneIndex and trackIndex values; StartGame
 * later turns the scene index into a scene name to load. Awake clears the static
 * AircraftInformation lists and then fills them in one of two ways: with a single plane supplied
 * locally when arriving from the editor or a hangar, or from web requests that download the user's
 * hangar into parallel name, plane JSON, thumbnail path and body index lists. When the hangar
 * arrives, InitUIData labels the slots, starts thumbnail downloads and schedules InitSelect.
 * Select then applies one slot to InitPlane, the preview and the wing chord settings. Static
 * fields such as raceIndex, slotIndex and token keep their values across scene loads, and quitting
 * kills some external processes before Application.Quit runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.XR.Management;
using System.Diagnostics;
using System.Linq;
public class SelectMenuManage : MonoBehaviour
{
    /// <summary>
    /// Shown by OnClickRuleBt. ruleObjects holds one rule page per task and is indexed by
    /// raceIndex, so it needs at least as many entries as taskNameList.
    /// </summary>
    public GameObject rulePanel;
    public Button ruleBt;
    public List<GameObject> ruleObjects = new List<GameObject>();
    /// <summary>
    /// Only its saidaos sprite array is read, by StartGame. Scene loading itself goes through
    /// loadSceneManage.
    /// </summary>
    public LoadSceneManage loadsm;

    public Dropdown taskDropdown;
    /// <summary>
    /// The order of this list defines raceIndex: position 0 selects the first track group, 1 the
    /// second and 2 the third in UpdateTrackOptions, UpdateTrackByIndex and OnClickRuleBt.
    /// </summary>
    public List<string> taskNameList = new List<string> { "极限钻圈", "穿越气柱", "双重任务" };
    /// <summary>
    /// Static, so the chosen task survives scene reloads. Awake resets it to 0 only when
    /// StaticHolder.isClearRaceInformation is raised.
    /// </summary>
    public static int raceIndex = 0;
    public Dropdown modeDropdown;
    /// <summary>
    /// The position in this list becomes Information.mode, which GetCurrentTrackNameListByMode maps
    /// to the normal, medium or difficult track list.
    /// </summary>
    public List<string> modeNameList = new List<string> { "普通", "中等", "困难" };
    public Dropdown trackDropdown;
    /// <summary>
    /// Each per-mode list holds nine names in three groups: five for the first task, three for the
    /// second and one for the third. UpdateTrackOptions slices the lists by track1Count,
    /// track2Count and track3Count, so all three lists must keep the same layout.
    /// </summary>
    public List<string> trackNormalNameList = new List<string>
    {
        "E-RingDive-01",
        "E-RingDive-02",
        "E-RingDive-03",
        "E-RingDive-04",
        "E-RingDive-05",
        "E-AirDash-01",
        "E-AirDash-02",
        "E-AirDash-03",
        "E-DualTask-01"
    };
    public List<string> trackMediumNameList = new List<string>
    {
        "M-RingDive-01",
        "M-RingDive-02",
        "M-RingDive-03",
        "M-RingDive-04",
        "M-RingDive-05",
        "M-AirDash-01",
        "M-AirDash-02",
        "M-AirDash-03",
        "M-DualTask-01"
    };
    public List<string> trackDifficultNameList = new List<string>
    {
        "H-RingDive-01",
        "H-RingDive-02",
        "H-RingDive-03",
        "H-RingDive-04",
        "H-RingDive-05",
        "H-AirDash-01",
        "H-AirDash-02",
        "H-AirDash-03",
        "H-DualTask-01"
    };
    /// <summary>
    /// Static index into spriteList that UpdateTrackByIndex computes as mode * 11 plus the track's
    /// offset inside that mode's block. It is separate from Information.trackIndex, which holds the
    /// variant of a scene.
    /// </summary>
    public static int trackIndex = 0;
    public Image trackImage;
    /// <summary>
    /// Read as consecutive blocks of 11 sprites per mode (track1Count + track2Count + track3Count).
    /// An index past the end leaves the current sprite unchanged.
    /// </summary>
    public List<Sprite> spriteList = new List<Sprite>();
    public Button startGameButton;
    public Button selectAircraftButton;
    public GameObject selectAircraftPanel;
    /// <summary>
    /// One UI item per hangar slot. The code expects each item's child 0 to carry a Button, with
    /// its own children being the highlight object (0), the name Text (1) and the thumbnail
    /// RawImage (2).
    /// </summary>
    public List<GameObject> saidaoAircraftList = new List<GameObject>();
    public Button selectAircraftSureButton;
    public Button selectAircraftCancelButton;
    public RawImage selectAircraftRawImage;
    public Text selectAircraftNameText;

    /// <summary>
    /// Holds slotIndex as it was when the aircraft panel opened; Cancel restores it through Select.
    /// </summary>
    private int backupSlotIndex = 0;
    /// <summary>
    /// Guards InitNewUI so dropdown options and listeners are built only on the first OnEnable.
    /// </summary>
    private bool hasInitNewUI;
    private GetHangarList hangarList;

    public RaycastHit hit;

    Rewired.Player player;

    private bool isTiaozhuan = false;
    private int menuIndex = 000000;
    private int menuIndex1 = 000;
    public string uuidPath = "";
    public string uuId;
    public string tokenPath = "";
    /// <summary>
    /// Authorization header value, copied from StaticHolder in GetInfo and sent by both Get and
    /// GetUserInfo.
    /// </summary>
    public static string token;
    /// <summary>
    /// Static selected slot. It indexes the AircraftInformation lists, saidaoAircraftList and
    /// StaticHolder.planeTexture4Array, and it keeps its value across scene loads.
    /// </summary>
    public static int slotIndex;
    /// <summary>
    /// Number of slots shown. Get caps it at 5 even when the server returns more entries.
    /// </summary>
    public static int slotCount;
    public InitPlane initPlane;
    public LoadSceneManage loadSceneManage;
    public static float music;
    public static float audioEffect;
    public TotalSetting fl;
    private string textPath;
    /// <summary>
    /// Copied from StaticHolder.version. Value 1 and value 0 choose different hangar and user
    /// endpoints and thumbnail base URLs; any other value sends no request at all.
    /// </summary>
    public static int clientType;
    public static string userName;
    public static bool isVR;
    /// <summary>
    /// Fallback textures for the four plane parts, used by position whenever the matching
    /// planeTexture entry is null, so at least four entries are needed.
    /// </summary>
    public List<Texture2D> BaseTexturesList = new List<Texture2D>();
    /// <summary>
    /// Group sizes used to slice the per-mode track lists and to compute sprite offsets. With nine
    /// names per list, the third slice keeps only one entry, because indices past the list end are
    /// skipped.
    /// </summary>
    private int track1Count = 5;
    private int track2Count = 3;
    private int track3Count = 3;
    public static callback someVoid;
    /// <summary>
    /// Unity runs Awake before OnEnable, so the Information reset and the hangar requests have
    /// already started when the dropdowns are built.
    /// </summary>
    void OnEnable()
    {
        InitNewUI();
    }
    public void Awake()
    {
        // Resets race information only once per raised flag, lowering the flag so later loads keep
        // the player's choices.
        if (StaticHolder.isClearRaceInformation)
        {
            StaticHolder.isClearRaceInformation = false;
            Information.mode = 0;
            Information.trackIndex = 0;
            Information.sceneIndex = 0;
            raceIndex = 0;
            print("Information.mode:" + Information.mode.ToString());
        }
        // Clearing must come before GetInfo, which appends the local plane or starts the requests
        // that append hangar entries. In the other order the new entries would be wiped.
        ClearInformation();
        GetInfo();
        textPath = Application.streamingAssetsPath + "/totalSetting.json";
        // File.ReadAllText throws when the settings file is absent, so the rest of Awake is
        // skipped in that case. Music and effect volume both take the single volume value.
        fl = JsonUtility.FromJson<TotalSetting>(File.ReadAllText(textPath));
        if (fl != null)
        {
            music = fl.volume;
            audioEffect = fl.volume;
            print("音量:" + music.ToString() + "音效" + audioEffect.ToString());
        }
    }

    private void InitNewUI()
    {
        if (hasInitNewUI)
        {
            return;
        }
        hasInitNewUI = true;
        // Task and mode are set up before the track dropdown because the track options depend on
        // raceIndex and Information.mode.
        InitTaskDropdown();
        InitModeDropdown();
        InitTrackDropdown();
        if (startGameButton != null)
        {
            // Removing the listener before adding it keeps exactly one listener even if this
            // wiring runs again.
            startGameButton.onClick.RemoveListener(StartGame);
            startGameButton.onClick.AddListener(StartGame);
        }
        // A locally supplied plane is the only slot, so the aircraft button is disabled and the
        // panel's listeners are never wired.
        if (StaticHolder.isEditorToFly || StaticHolder.isFromHanger || StaticHolder.isFromNewHanger)
        {
            selectAircraftButton.interactable = false;
            return;
        }
        if (selectAircraftButton != null)
        {
            selectAircraftButton.onClick.RemoveListener(OnClickOpenSelectAircraftPanel);
            selectAircraftButton.onClick.AddListener(OnClickOpenSelectAircraftPanel);
        }
        if (selectAircraftSureButton != null)
        {
            selectAircraftSureButton.onClick.RemoveListener(OnClickSelectAircraftSure);
            selectAircraftSureButton.onClick.AddListener(OnClickSelectAircraftSure);
        }
        if (selectAircraftCancelButton != null)
        {
            selectAircraftCancelButton.onClick.RemoveListener(OnClickSelectAircraftCancel);
            selectAircraftCancelButton.onClick.AddListener(OnClickSelectAircraftCancel);
        }
    }

    private void InitTaskDropdown()
    {
        if (taskDropdown == null)
        {
            return;
        }
        taskDropdown.ClearOptions();
        taskDropdown.AddOptions(taskNameList);
        taskDropdown.onValueChanged.RemoveListener(OnTaskDropdownChanged);
        taskDropdown.onValueChanged.AddListener(OnTaskDropdownChanged);
        // Max(..., 0) keeps the upper bound valid for an empty list. For example, a stale
        // raceIndex of 5 with three tasks becomes 2.
        raceIndex = Mathf.Clamp(raceIndex, 0, Mathf.Max(taskNameList.Count - 1, 0));
        taskDropdown.value = raceIndex;
        taskDropdown.RefreshShownValue();
    }

    private void OnTaskDropdownChanged(int index)
    {
        // Rebuilding the track options for the new group also rewrites Information.sceneIndex and
        // trackIndex through UpdateTrackByIndex.
        raceIndex = Mathf.Clamp(index, 0, taskNameList.Count - 1);
        UpdateTrackOptions();
    }

    private void InitModeDropdown()
    {
        if (modeDropdown == null)
        {
            return;
        }
        modeDropdown.ClearOptions();
        modeDropdown.AddOptions(modeNameList);
        modeDropdown.onValueChanged.RemoveListener(OnModeDropdownChanged);
        modeDropdown.onValueChanged.AddListener(OnModeDropdownChanged);
        // Clamping here keeps a stored mode from an earlier scene inside the three listed
        // difficulties before it is shown.
        Information.mode = Mathf.Clamp(Information.mode, 0, Mathf.Max(modeNameList.Count - 1, 0));
        modeDropdown.value = Information.mode;
        modeDropdown.RefreshShownValue();
        print("Information.mode:" + Information.mode.ToString());
        // Calls UpdateTrackOptions directly so the track list matches the restored mode even
        // though the track dropdown is initialised afterwards.
        UpdateTrackOptions();
    }

    private void OnModeDropdownChanged(int index)
    {
        Information.mode = Mathf.Clamp(index, 0, Mathf.Max(modeNameList.Count - 1, 0));
        print("Information.mode:" + Information.mode.ToString());
        UpdateTrackOptions();
    }

    private void InitTrackDropdown()
    {
        if (trackDropdown == null)
        {
            return;
        }
        trackDropdown.onValueChanged.RemoveListener(OnTrackDropdownChanged);
        trackDropdown.onValueChanged.AddListener(OnTrackDropdownChanged);
        UpdateTrackOptions();
        // Refreshes the sprite from the dropdown's current position, after UpdateTrackOptions has
        // filled it.
        InitTrackImageBySlotIndex();
    }

    private void InitTrackImageBySlotIndex()
    {
        if (trackImage == null || spriteList == null || spriteList.Count == 0)
        {
            return;
        }
        int index = trackDropdown != null ? trackDropdown.value : 0;
        UpdateTrackByIndex(index);
    }

    /// <summary>
    /// Picks the slice of the mode's track list that belongs to raceIndex, shows it, and preselects
    /// the entry that matches the current Information.sceneIndex and trackIndex. This reverses the
    /// mapping in UpdateTrackByIndex. For example, raceIndex 0 with trackIndex 1 and sceneIndex 2
    /// preselects entry 4, and raceIndex 1 with sceneIndex 5 preselects entry 2.
    /// </summary>
    private void UpdateTrackOptions()
    {
        if (trackDropdown == null)
        {
            return;
        }
        List<string> fullList = GetCurrentTrackNameListByMode();
        // A list with fewer than eight names leaves the dropdown empty and skips
        // UpdateTrackByIndex, so Information is not touched.
        if (fullList == null || fullList.Count < 8)
        {
            trackDropdown.ClearOptions();
            return;
        }
        List<string> groupList = new List<string>();
        int targetRelIndex = 0; // 在当前分组内的目标索引
        if (raceIndex == 0)
        {
            for (int i = 0; i < track1Count; i++)
            {
                if (i < fullList.Count)
                {
                    groupList.Add(fullList[i]);
                }
            }
            // Entries 0 to 2 of the first group are scenes 0 to 2 on variant 0. Entries 3 and 4
            // are scenes 0 and 2 on variant 1.
            if (Information.trackIndex == 0 && Information.sceneIndex >= 0 && Information.sceneIndex <= 2)
            {
                targetRelIndex = Information.sceneIndex;
            }
            else if (Information.trackIndex == 1 && (Information.sceneIndex == 0 || Information.sceneIndex == 2))
            {
                targetRelIndex = Information.sceneIndex == 0 ? 3 : 4;
            }
            else
            {
                targetRelIndex = 0;
            }
        }
        else if (raceIndex == 1)
        {
            for (int i = track1Count; i < track1Count + track2Count; i++)
            {
                if (i < fullList.Count)
                {
                    groupList.Add(fullList[i]);
                }
            }
            if (Information.sceneIndex >= 3 && Information.sceneIndex <= 5)
            {
                // The second group covers scenes 3 to 5 in order, so sceneIndex 4 preselects entry
                // 1.
                targetRelIndex = Information.sceneIndex - 3;
            }
            else
            {
                targetRelIndex = 0;
            }
        }
        else if (raceIndex == 2)
        {
            for (int i = track1Count + track2Count; i < track1Count + track2Count + track3Count; i++)
            {
                if (i < fullList.Count)
                {
                    groupList.Add(fullList[i]);
                }
            }
            // The third group is only reached through scene 6. Information.trackIndex is not
            // consulted here, so the preselected entry is 0.
            if (Information.sceneIndex >= 6 && Information.sceneIndex <= 6)
            {
                targetRelIndex = Information.sceneIndex - 6;
            }
            else
            {
                targetRelIndex = 0;
            }
        }
        trackDropdown.ClearOptions();
        if (groupList.Count > 0)
        {
            // 校验在当前分组内的索引是否有效
            targetRelIndex = Mathf.Clamp(targetRelIndex, 0, groupList.Count - 1);
            trackDropdown.AddOptions(groupList);
            trackDropdown.value = targetRelIndex;
            trackDropdown.RefreshShownValue();
            // Applies the shown entry directly, so Information and the track image follow what the
            // dropdown displays.
            UpdateTrackByIndex(targetRelIndex);
        }
    }

    private List<string> GetCurrentTrackNameListByMode()
    {
        // Any mode outside 0 to 2 falls back to the normal list.
        switch (Information.mode)
        {
            case 0:
                return trackNormalNameList;
            case 1:
                return trackMediumNameList;
            case 2:
                return trackDifficultNameList;
            default:
                return trackNormalNameList;
        }
    }

    private void OnTrackDropdownChanged(int index)
    {
        UpdateTrackByIndex(index);
    }

    /// <summary>
    /// Converts a position inside the current group into Information.sceneIndex and
    /// Information.trackIndex, plus the global spriteList index, and then updates the track image.
    /// </summary>
    private void UpdateTrackByIndex(int index)
    {
        // Writes the clamped mode back so later readers of Information.mode never see a value
        // outside 0 to 2.
        int mode = Mathf.Clamp(Information.mode, 0, 2);
        Information.mode = mode;
        print("Information.mode:" + Information.mode.ToString());
        // 计算 sceneIndex 和 trackIndex
        if (raceIndex == 0)
        {
            // Positions beyond 4 are treated as 4, which maps to scene 2 on variant 1.
            int relIndex = Mathf.Clamp(index, 0, 4);
            if (relIndex <= 2)
            {
                Information.sceneIndex = relIndex;
                Information.trackIndex = 0;
            }
            else if (relIndex == 3)
            {
                Information.sceneIndex = 0;
                Information.trackIndex = 1;
            }
            else
            {
                Information.sceneIndex = 2;
                Information.trackIndex = 1;
            }
            // Example: mode 1 with first-group entry 4 gives sprite 1 * 11 + 4 = 15.
            trackIndex = mode * (track1Count + track2Count + track3Count) + relIndex;
        }
        else if (raceIndex == 1)
        {
            int relIndex = Mathf.Clamp(index, 0, 2);
            Information.sceneIndex = 3 + relIndex;
            Information.trackIndex = 0;
            // Example: mode 2 with second-group entry 1 gives 2 * 11 + 1 + 5 = 28, and sets scene
            // 4.
            trackIndex = mode * (track1Count + track2Count + track3Count) + relIndex + track1Count;
        }
        else if (raceIndex == 2)
        {
            // Every third-group entry plays scene 6; the entry position becomes the variant number
            // 0, 1 or 2.
            int relIndex = Mathf.Clamp(index, 0, 2);
            if (relIndex == 0)
            {
                Information.sceneIndex = 6;
                Information.trackIndex = 0;
            }
            else if (relIndex == 1)
            {
                Information.sceneIndex = 6;
                Information.trackIndex = 1;
            }
            else if (relIndex == 2)
            {
                Information.sceneIndex = 6;
                Information.trackIndex = 2;
            }
            // Third-group sprites start eight places into each block, so mode 0 entry 0 gives 0 +
            // 0 + 5 + 3 = 8.
            trackIndex = mode * (track1Count + track2Count + track3Count) + relIndex + track1Count + track2Count;
        }
        // 更新地图贴图
        if (trackImage != null && spriteList != null && trackIndex >= 0 && trackIndex < spriteList.Count)
        {
            trackImage.sprite = spriteList[trackIndex];
        }
    }

    /// <summary>
    /// Copies the selected slot's thumbnail and name into the panel preview. It changes nothing
    /// while that thumbnail has not downloaded yet, which is why InitUIData schedules several
    /// delayed calls.
    /// </summary>
    private void UpdateSelectAircraftRawImage()
    {
        if (selectAircraftRawImage == null)
        {
            selectAircraftNameText.text = "";
            return;
        }
        // slotIndex must be valid for both the UI items and the downloaded texture path list
        // before any child lookup happens.
        if (slotIndex >= 0 && slotIndex < saidaoAircraftList.Count && slotIndex < AircraftInformation.textureList.Count)
        {
            Transform itemTransform = saidaoAircraftList[slotIndex].transform.GetChild(0);
            if (itemTransform != null)
            {
                RawImage aircraftImage = itemTransform.GetChild(2).GetComponent<RawImage>();
                if (aircraftImage != null && aircraftImage.texture != null)
                {
                    print("AircraftInformation.nameList[slotIndex]:" + AircraftInformation.nameList[slotIndex] + "---" + slotIndex.ToString());
                    selectAircraftRawImage.texture = aircraftImage.texture;
                    selectAircraftNameText.text = AircraftInformation.nameList[slotIndex];
                }
            }
        }
    }

    private void OnClickOpenSelectAircraftPanel()
    {
        if (selectAircraftPanel == null)
        {
            return;
        }
        // Remembers the slot so Cancel can undo any thumbnail clicks made while the panel is open.
        backupSlotIndex = slotIndex;
        UpdateSelectAircraftRawImage();
        selectAircraftPanel.SetActive(true);
    }

    private void OnClickSelectAircraftSure()
    {
        if (selectAircraftPanel == null)
        {
            return;
        }
        // 确认只关闭面板，slotIndex 已经在点击缩略图时更新
        selectAircraftPanel.SetActive(false);
    }

    private void OnClickSelectAircraftCancel()
    {
        if (selectAircraftPanel == null)
        {
            return;
        }
        // 取消时恢复备份的 slotIndex
        if (backupSlotIndex >= 0 && backupSlotIndex < saidaoAircraftList.Count)
        {
            Select(backupSlotIndex);
        }
        selectAircraftPanel.SetActive(false);
    }

    public void OnClickRuleBt()
    {
        rulePanel.SetActive(true);
        // Hides every rule page and then shows only the one for the current task.
        for (int i = 0; i < ruleObjects.Count; i++)
        {
            ruleObjects[i].SetActive(false);
        }
        ruleObjects[raceIndex].SetActive(true);
    }
    /// <summary>
    /// 清空所有从网络端拿到的飞机数据，以便重新获取
    /// </summary>
    public void ClearInformation()
    {
        AircraftInformation.bodyIndexList.Clear();
        AircraftInformation.planeJsonList.Clear();
        AircraftInformation.textureList.Clear();
        AircraftInformation.nameList.Clear();
    }
    /// <summary>
    /// Posts the form with the stored token, then reads a JSON object whose data field is an array
    /// of hangar entries. For each entry it appends chartletName, planeInfo and chartlet to the
    /// parallel lists and reads BodyIndex from planeInfo's nested moduleIndex object. Any parse
    /// failure appends -1 instead, which later marks that slot as unusable.
    /// </summary>
    public IEnumerator Get(string adress, WWWForm form, int numbers)
    {
        UnityWebRequest webRequest = UnityWebRequest.Post(adress, form);
        webRequest.SetRequestHeader("Authorization", token);
        webRequest.SetRequestHeader("userType", "client_professional");
        yield return webRequest.SendWebRequest();
        // On failure the error is only logged and the lists stay empty, so Update keeps the start
        // button disabled.
        if (webRequest.isHttpError || webRequest.isNetworkError)
        {
            UnityEngine.Debug.Log("错误地址：" + adress + "错误信息：" + webRequest.error);
        }
        else
        {
            string result = webRequest.downloadHandler.text;
            UnityEngine.Debug.Log(adress + "----" + result);
            Dictionary<string, object> result1 = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(result);
            UnityEngine.Debug.Log(result1["data"]);
            List<object> q = Newtonsoft.Json.JsonConvert.DeserializeObject<List<object>>(result1["data"].ToString());
            // At most five slots are shown; for example, seven entries give slotCount 5.
            if (q.Count > 5)
            {
                slotCount = 5;
            }
            else
            {
                slotCount = q.Count;
            }
            print(slotCount);
            // Every entry is appended, not only the first five, so the lists can be longer than
            // slotCount.
            for (int i = 0; i < q.Count; i++)
            {
                Dictionary<string, object> q1 = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(q[i].ToString());
                UnityEngine.Debug.Log("planeInfo:" + q1["planeInfo"]);
                AircraftInformation.nameList.Add(q1["chartletName"].ToString());
                try
                {
                    // A missing planeInfo key stores an empty string, which keeps the four lists
                    // aligned by index.
                    AircraftInformation.planeJsonList.Add(q1["planeInfo"].ToString());
                }
                catch
                {
                    AircraftInformation.planeJsonList.Add(string.Empty);
                }
                AircraftInformation.textureList.Add(q1["chartlet"].ToString());
                try
                {
                    // Example: a planeInfo whose moduleIndex holds BodyIndex 2 appends 2. An empty
                    // planeInfo fails to parse and appends -1.
                    Dictionary<string, object> q11 = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(AircraftInformation.planeJsonList[i].ToString());
                    print(q11["moduleIndex"]);
                    Dictionary<string, object> q2 = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, object>>(q11["moduleIndex"].ToString());
                    print("BodyIndex:" + q2["BodyIndex"]);
                    AircraftInformation.bodyIndexList.Add(int.Parse(q2["BodyIndex"].ToString()));
                }
                catch
                {
                    AircraftInformation.bodyIndexList.Add(-1);
                }
            }
            if (AircraftInformation.planeJsonList.Count > 0)
            {
                // slotIndex is static, so it may still hold the value from an earlier visit when
                // this runs.
                initPlane.planeDataJson = AircraftInformation.planeJsonList[slotIndex];
            }
            InitUIData();
            // Runs after InitUIData so the plane is built from the planeDataJson set just above.
            InitPlane.initMethod?.Invoke();
        }
    }
    /// <summary>
    /// If the stored slot is unusable (-1), moves to the first usable slot. If no slot is usable,
    /// nothing is selected.
    /// </summary>
    public void InitSelect()
    {
        print("SelectslotIndex:" + slotIndex.ToString());
        if (AircraftInformation.bodyIndexList[slotIndex] == -1)
        {
            for (int i = 0; i < AircraftInformation.bodyIndexList.Count; i++)
            {
                if (AircraftInformation.bodyIndexList[i] != -1)
                {
                    slotIndex = i;
                    Select(slotIndex);
                    return;
                }
            }
        }
        else
        {
            Select(slotIndex);
        }
    }
    public void InitUIData()
    {
        // Only the first slotCount items are enabled and labelled; the remaining items keep their
        // scene defaults.
        for (int i = 0; i < slotCount; i++)
        {
            var button = saidaoAircraftList[i].transform.GetChild(0).GetComponent<Button>();
            button.interactable = true;

            saidaoAircraftList[i].transform.GetChild(0).GetChild(1).GetComponent<Text>().text = AircraftInformation.nameList[i];
        }
        InitThumbnailItem();
        // An exception anywhere in this block is swallowed, and any delayed calls after the
        // failing line are then not scheduled.
        try
        {
            // InitSelect runs 0.2 s after this method returns, so the texture export below still
            // uses slotIndex as it was before InitSelect can move it.
            Invoke("InitSelect", 0.2f);
            
            Select1(Information.sceneIndex);
            UpdateSelectAircraftRawImage();

            //保存为飞行下载数据
            if (!StaticHolder.isEditorToFly && !StaticHolder.isFromHanger && !StaticHolder.isFromNewHanger)
            {
                byte[] png_Body = new byte[1];
                byte[] png_ZHouChi = new byte[1];
                byte[] png_ZHouYi = new byte[1];
                byte[] png_ZHouWei = new byte[1];
                if (StaticHolder.planeTexture4Array[slotIndex].planeTexture[0] != null)
                {
                    png_Body = StaticHolder.planeTexture4Array[slotIndex].planeTexture[0].EncodeToPNG();
                }
                else
                {
                    png_Body = BaseTexturesList[0].EncodeToPNG();
                }
                if (StaticHolder.planeTexture4Array[slotIndex].planeTexture[1] != null)
                {
                    png_ZHouChi = StaticHolder.planeTexture4Array[slotIndex].planeTexture[1].EncodeToPNG();
                }
                else
                {
                    png_ZHouChi = BaseTexturesList[1].EncodeToPNG();
                }
                if (StaticHolder.planeTexture4Array[slotIndex].planeTexture[2] != null)
                {
                    png_ZHouYi = StaticHolder.planeTexture4Array[slotIndex].planeTexture[2].EncodeToPNG();
                }
                else
                {
                    png_ZHouYi = BaseTexturesList[2].EncodeToPNG();
                }
                if (StaticHolder.planeTexture4Array[slotIndex].planeTexture[3] != null)
                {
                    png_ZHouWei = StaticHolder.planeTexture4Array[slotIndex].planeTexture[3].EncodeToPNG();
                }
                else
                {
                    png_ZHouWei = BaseTexturesList[3].EncodeToPNG();
                }
                PlaneDataSaveForFly.SaveToAircraftTexture(png_Body, png_ZHouChi, png_ZHouYi, png_ZHouWei);
            }

            // Thumbnails arrive asynchronously, so the preview is refreshed at 0.5, 1 and 2
            // seconds to catch them once loaded.
            Invoke("UpdateSelectAircraftRawImage", 0.5f);
            Invoke("UpdateSelectAircraftRawImage", 1f);
            Invoke("UpdateSelectAircraftRawImage", 2f);
        }
        catch { }
    }
    void InitThumbnailItem()
    {
        // The base URL is chosen by clientType and the stored path is appended to it.
        string picUrl = "";
        if (clientType == 1)
        {
            picUrl = "https://hangar-personal.example/dev-api";
        }
        else
        {
            picUrl = "https://hangar-pro.example/dev-api";
        }
        for (int i = 0; i < slotCount; i++)
        {
            UnityEngine.Debug.Log("开始下载缩略图");
            // A per-iteration copy of i, so each download callback writes to its own slot rather
            // than to the final loop value.
            int temp = i;

            // An empty path starts no download, and that item keeps whatever texture it already
            // had.
            if (AircraftInformation.textureList[temp] != "")
            {
                // For the selected slot, the downloaded texture also goes straight to the panel
                // preview.
                if (temp == slotIndex && selectAircraftRawImage != null)
                {
                    //如果当前还在飞机选择面板，赋值到预览图
                    StartCoroutine(StartLoadTexture(picUrl + AircraftInformation.textureList[temp], (Texture t) =>
                    {
                        saidaoAircraftList[temp].transform.GetChild(0).GetChild(2).GetComponent<RawImage>().texture = t;
                        selectAircraftRawImage.texture = t;
                    }));
                }
                else
                {
                    StartCoroutine(StartLoadTexture(picUrl + AircraftInformation.textureList[temp], (Texture t) =>
                    {
                        saidaoAircraftList[temp].transform.GetChild(0).GetChild(2).GetComponent<RawImage>().texture = t;
                    }));
                }
            }
           
        }
    }
    /// <summary>
    /// The using block disposes the request after the callback. The callback is skipped on network
    /// or HTTP errors, and an exception thrown inside it is swallowed.
    /// </summary>
    public IEnumerator StartLoadTexture(string url, Action<Texture> cb)
    {
        using (UnityWebRequest request = UnityWebRequestTexture.GetTexture(url))
        {
            yield return request.SendWebRequest();
            if (!(request.isHttpError || request.isNetworkError))
            {
                try
                {
                    UnityEngine.Debug.Log("下载了图片：" + url);
                    Texture2D texture = DownloadHandlerTexture.GetContent(request);
                    cb?.Invoke(texture);
                    // Runs after every successful download, so each thumbnail triggers an unload
                    // of unreferenced assets.
                    Resources.UnloadUnusedAssets();
                }
                catch (Exception)
                {
                }

            }
            else
            {
                UnityEngine.Debug.Log(request.error);
            }
        }

    }
    /// <summary>
    /// Copies the session values from StaticHolder. It then either builds the single local slot or
    /// starts the hangar and user info requests for the client type.
    /// </summary>
    public void GetInfo()
    {
        print("GetInfo");
        token = StaticHolder.token;

        uuId = StaticHolder.UUID;

        clientType = StaticHolder.version;

        // Any of these three flags means the plane comes from StaticHolder._PlaneData rather than
        // from the hangar web list.
        if (StaticHolder.isEditorToFly || StaticHolder.isFromHanger || StaticHolder.isFromNewHanger)
        {
            // Serialised with UnityTypeConverter so planeDataJson has the same JSON form InitPlane
            // reads for hangar planes.
            initPlane.planeDataJson = Newtonsoft.Json.JsonConvert.SerializeObject(StaticHolder._PlaneData, new UnityTypeConverter());
            string currentPath = "";
            currentPath = Application.streamingAssetsPath + "/Screenshot.png";
            
            // 使用相对路径加载 Screenshot.png
            if (System.IO.File.Exists(currentPath))
            {
                try
                {
                    byte[] fileData = System.IO.File.ReadAllBytes(currentPath);
                    // The initial size does not matter, because LoadImage resizes the texture to
                    // the decoded image.
                    Texture2D tex = new Texture2D(2, 2);
                    if (tex.LoadImage(fileData))
                    {
                        selectAircraftRawImage.texture = tex;
                    }
                }
                catch (System.Exception e)
                {
                    UnityEngine.Debug.LogError("加载 Screenshot.png 失败: " + e.Message);
                }
            }
            else
            {
                UnityEngine.Debug.LogWarning("找不到 Screenshot.png 文件: " + currentPath);
            }
        
            // The local plane is the only entry, so slot 0 is used and the parallel lists each
            // receive exactly one item.
            slotIndex = 0;
            AircraftInformation.planeJsonList.Add(initPlane.planeDataJson);
            AircraftInformation.bodyIndexList.Add(StaticHolder._PlaneData.moduleIndex.BodyIndex);
            print("StaticHolder.planeName:" + StaticHolder.planeName);
            AircraftInformation.nameList.Add(StaticHolder.planeName);
            // The plane name is shown only for the two hangar sources; the editor source shows an
            // empty name.
            if (StaticHolder.isFromHanger||StaticHolder.isFromNewHanger)
            {
                selectAircraftNameText.text = AircraftInformation.nameList[0];
            }
            else
            {
                selectAircraftNameText.text = "";
            }
            Information.aircraftIndex = AircraftInformation.bodyIndexList[slotIndex];
        }
        else
        {
            WWWForm form = new WWWForm();
            form.AddField("uuId", uuId);
            // Both requests run as separate coroutines, so their completion order depends on the
            // server, not on the order they start in.
            if (clientType == 1)
            {
                StartCoroutine(Get(Address.GetHangarList, form, 0));
                StartCoroutine(GetUserInfo(Address.EditorPersonal_getInfo));
            }
            else if (clientType == 0)
            {
                StartCoroutine(GetUserInfo(Address.EditorProfessional_getInfo));
                StartCoroutine(Get(Address.GetHangarListPro, form, 0));
            }
        }
    }
    /// <summary>
    /// Fetches the account details with the stored token and extracts the account name from nested
    /// JSON objects. The top-level key depends on clientType.
    /// </summary>
    public IEnumerator GetUserInfo(string adress, Action cb = null)
    {
        using (UnityWebRequest www = UnityWebRequest.Get(adress))
        {
            www.SetRequestHeader("Authorization", token);
            DownloadHandler handler = new DownloadHandlerBuffer();
            www.downloadHandler = handler;
            www.SetRequestHeader("userType", "client_professional");
            www.SetRequestHeader("content-type", "application/json;charset=UTF-8");
            yield return www.SendWebRequest();
            // On failure nothing is logged, userName keeps its previous value and cb is not
            // invoked.
            if (www.isNetworkError || www.isHttpError)
            {
            }
            else
            {
                string responseResults = www.downloadHandler.text;
                print(responseResults);
                Dictionary<string, object> res =
                    JsonConvert.DeserializeObject<Dictionary<string, object>>(responseResults);

                if (clientType == 0)
                {
                    // Path: loginProfessionalUser, then personalUser, then userAccount, with each
                    // level parsed from its string form.
                    userName = JsonConvert.DeserializeObject<Dictionary<string, object>>(
                    JsonConvert.DeserializeObject<Dictionary<string, object>>(res["loginProfessionalUser"].ToString())
                    ["personalUser"].ToString())["userAccount"].ToString();

                    cb?.Invoke();
                }
                else if (clientType == 1)
                {
                    // Same path as the professional branch, but starting from loginPersonalUser.
                    userName = JsonConvert.DeserializeObject<Dictionary<string, object>>(
                    JsonConvert.DeserializeObject<Dictionary<string, object>>(res["loginPersonalUser"].ToString())
                    ["personalUser"].ToString())["userAccount"].ToString();

                    cb?.Invoke();
                }
            }
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        try
        {
            //控制器键位
            player = Rewired.ReInput.players.GetPlayer(0);
        }
        catch { }
    }

    // Update is called once per frame
    void Update()
    {
        //检测控制器输入
        if (player != null)
        {
            // The controller's MainMenu button leaves the menu the same way as the Quict handler.
            if (player.GetButtonDown("MainMenu"))
            {
                Quict();
            }
        }
        // For hangar-list sessions, the start button is re-evaluated every frame and is enabled
        // only while at least one slot has a body index other than -1.
        if (!StaticHolder.isEditorToFly && !StaticHolder.isFromHanger && !StaticHolder.isFromNewHanger && startGameButton != null)
        {
            startGameButton.interactable = false;
            if (AircraftInformation.bodyIndexList.Count > 0)
            {
                for (int i = 0; i < AircraftInformation.bodyIndexList.Count; i++)
                {
                    if (AircraftInformation.bodyIndexList[i] != -1)
                    {
                        startGameButton.interactable = true;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Applies a slot: it sets planeDataJson and rebuilds the plane, records the body type,
    /// highlights the slot's item, refreshes the preview and, while the panel is open, re-exports
    /// the part textures. It finally retunes wing chords for the selected body type.
    /// </summary>
    public void Select(int index)
    {
        // 如果点击的已在使用中（bodyIndex == -1),是不可用的
        if (index < AircraftInformation.bodyIndexList.Count && AircraftInformation.bodyIndexList[index] == -1)
        {
            return;
        }
        slotIndex = index;
        if (AircraftInformation.planeJsonList.Count > 0)
        {
            // planeDataJson is assigned before InitPlane.initMethod is invoked, so the callback
            // sees the new slot's data.
            initPlane.planeDataJson = AircraftInformation.planeJsonList[slotIndex];
        }
        InitPlane.initMethod?.Invoke();
        if (AircraftInformation.bodyIndexList.Count > 0)
        {
            Information.aircraftIndex = AircraftInformation.bodyIndexList[slotIndex];
        }
        UpdateSelectAircraftRawImage();
        // Clears every highlight first so exactly one item shows as selected.
        for (int i = 0; i < saidaoAircraftList.Count; i++)
        {
            saidaoAircraftList[i].transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
        }
        saidaoAircraftList[index].transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
        // The preview copy and texture export happen only while the panel is open and the slot's
        // thumbnail has arrived.
        if (selectAircraftPanel != null && selectAircraftPanel.activeInHierarchy && selectAircraftRawImage != null && index >= 0 && index < saidaoAircraftList.Count)
        {
            RawImage aircraftImage = saidaoAircraftList[index].transform.GetChild(0).GetChild(2).GetComponent<RawImage>();
            if (aircraftImage != null && aircraftImage.texture != null)
            {
                selectAircraftRawImage.texture = aircraftImage.texture;
                if (!StaticHolder.isEditorToFly && !StaticHolder.isFromHanger && !StaticHolder.isFromNewHanger)
                {
                    byte[] png_Body = new byte[1];
                    byte[] png_ZHouChi = new byte[1];
                    byte[] png_ZHouYi = new byte[1];
                    byte[] png_ZHouWei = new byte[1];
                    if (StaticHolder.planeTexture4Array[slotIndex].planeTexture[0] != null)
                    {
                        png_Body = StaticHolder.planeTexture4Array[slotIndex].planeTexture[0].EncodeToPNG();
                    }
                    else
                    {
                        png_Body = BaseTexturesList[0].EncodeToPNG();
                    }
                    if (StaticHolder.planeTexture4Array[slotIndex].planeTexture[1] != null)
                    {
                        png_ZHouChi = StaticHolder.planeTexture4Array[slotIndex].planeTexture[1].EncodeToPNG();
                    }
                    else
                    {
                        png_ZHouChi = BaseTexturesList[1].EncodeToPNG();
                    }
                    if (StaticHolder.planeTexture4Array[slotIndex].planeTexture[2] != null)
                    {
                        png_ZHouYi = StaticHolder.planeTexture4Array[slotIndex].planeTexture[2].EncodeToPNG();
                    }
                    else
                    {
                        png_ZHouYi = BaseTexturesList[2].EncodeToPNG();
                    }
                    if (StaticHolder.planeTexture4Array[slotIndex].planeTexture[3] != null)
                    {
                        png_ZHouWei = StaticHolder.planeTexture4Array[slotIndex].planeTexture[3].EncodeToPNG();
                    }
                    else
                    {
                        png_ZHouWei = BaseTexturesList[3].EncodeToPNG();
                    }
                    PlaneDataSaveForFly.SaveToAircraftTexture(png_Body, png_ZHouChi, png_ZHouYi, png_ZHouWei);
                }
            }
        }
        // Each branch sets the chord of every active AeroSurface tagged Wing from the footprint of
        // its parent mesh (bounds x times z, scaled by lossyScale) relative to a per-body
        // reference area. The formula is chord = base * (1 - (1 - area / reference) / 5). With
        // body 3, an area of 5.55 gives 1.0 and an area of 4.44 gives 1 - 0.2 / 5 = 0.96.
        if (Information.aircraftIndex == 3)
        {
            // Inactive objects are found too, but the activeInHierarchy check below skips them.
            AeroSurface[] wingSurfaces = UnityEngine.Object.FindObjectsOfType<AeroSurface>(true);
            for (int i = 0; i < wingSurfaces.Length; i++)
            {
                if (wingSurfaces[i].gameObject.tag == "Wing" && wingSurfaces[i].gameObject.activeInHierarchy)
                {
                    Vector3 v = wingSurfaces[i].transform.parent.GetComponent<MeshFilter>().mesh.bounds.size;
                    Vector3 scale = wingSurfaces[i].transform.parent.lossyScale;
                    float mainWingArea = v.x * scale.x * v.z * scale.z;
                    print(wingSurfaces[i].gameObject.name);
                    wingSurfaces[i].Config.chord = 1f * (1f - (1f - mainWingArea / 5.55f) / 5f);
                }
            }
        }
        else if (Information.aircraftIndex == 2)
        {
            AeroSurface[] wingSurfaces = UnityEngine.Object.FindObjectsOfType<AeroSurface>(true);
            for (int i = 0; i < wingSurfaces.Length; i++)
            {
                if (wingSurfaces[i].gameObject.tag == "Wing" && wingSurfaces[i].gameObject.activeInHierarchy)
                {
                    Vector3 v = wingSurfaces[i].transform.parent.GetComponent<MeshFilter>().mesh.bounds.size;
                    Vector3 scale = wingSurfaces[i].transform.parent.lossyScale;
                    float mainWingArea = v.x * scale.x * v.z * scale.z;
                    print(wingSurfaces[i].gameObject.name);
                    wingSurfaces[i].Config.chord = 1.4f * (1f - (1f - mainWingArea / 11.23f) / 5f);
                }
            }
        }
        else if (Information.aircraftIndex == 1)
        {
            AeroSurface[] wingSurfaces = UnityEngine.Object.FindObjectsOfType<AeroSurface>(true);
            for (int i = 0; i < wingSurfaces.Length; i++)
            {
                if (wingSurfaces[i].gameObject.tag == "Wing" && wingSurfaces[i].gameObject.activeInHierarchy)
                {
                    Vector3 v = wingSurfaces[i].transform.parent.GetComponent<MeshFilter>().mesh.bounds.size;
                    Vector3 scale = wingSurfaces[i].transform.parent.lossyScale;
                    float mainWingArea = v.x * scale.x * v.z * scale.z;
                    print(wingSurfaces[i].gameObject.name);
                    wingSurfaces[i].Config.chord = 1.4f * (1f - (1f - mainWingArea / 13.3f) / 5f);
                }
            }
        }
        else
        {
            AeroSurface[] wingSurfaces = UnityEngine.Object.FindObjectsOfType<AeroSurface>(true);
            for (int i = 0; i < wingSurfaces.Length; i++)
            {
                if (wingSurfaces[i].gameObject.tag == "Wing" && wingSurfaces[i].gameObject.activeInHierarchy)
                {
                    Vector3 v = wingSurfaces[i].transform.parent.GetComponent<MeshFilter>().mesh.bounds.size;
                    Vector3 scale = wingSurfaces[i].transform.parent.lossyScale;
                    float mainWingArea = v.x * scale.x * v.z * scale.z;
                    wingSurfaces[i].Config.chord = 1.8f * (1f - (1f - mainWingArea / 10.47f) / 5f);
                }
            }
        }
    }
    public void Select1(int index)
    {
        Information.sceneIndex = index;

    }
    /// <summary>
    /// Runs only when a hangar slot exists or the plane came from a local source. sceneIndex values
    /// 0 to 6 choose a scene name and a loading sprite from loadsm.saidaos; other values load
    /// nothing.
    /// </summary>
    public void StartGame()
    {
        if (slotCount > 0 || StaticHolder.isEditorToFly || StaticHolder.isFromHanger || StaticHolder.isFromNewHanger)
        {
            // The first sprite is set as a default and then replaced inside the matching branch.
            loadSceneManage.loadingImage.transform.GetChild(0).GetComponent<Image>().sprite = loadsm.saidaos[0];
            if (Information.sceneIndex == 0)
            {
                loadSceneManage.loadingScene("XueShan");
                loadSceneManage.loadingImage.transform.GetChild(0).GetComponent<Image>().sprite = loadsm.saidaos[0];
            }
            else if (Information.sceneIndex == 1)
            {
                loadSceneManage.loadingScene("Tejidao");
                loadSceneManage.loadingImage.transform.GetChild(0).GetComponent<Image>().sprite = loadsm.saidaos[1];
            }
            else if (Information.sceneIndex == 2)
            {
                loadSceneManage.loadingScene("HaiDaoJiDi");
                loadSceneManage.loadingImage.transform.GetChild(0).GetComponent<Image>().sprite = loadsm.saidaos[2];
            }
            else if (Information.sceneIndex == 3)
            {
                loadSceneManage.loadingScene("Stunt2");
                loadSceneManage.loadingImage.transform.GetChild(0).GetComponent<Image>().sprite = loadsm.saidaos[3];
            }
            else if (Information.sceneIndex == 4)
            {
                loadSceneManage.loadingScene("Stunt3");
                loadSceneManage.loadingImage.transform.GetChild(0).GetComponent<Image>().sprite = loadsm.saidaos[4];
            }
            else if (Information.sceneIndex == 5)
            {
                loadSceneManage.loadingScene("Stunt1");
                loadSceneManage.loadingImage.transform.GetChild(0).GetComponent<Image>().sprite = loadsm.saidaos[5];
            }
            else if (Information.sceneIndex == 6)
            {
                loadSceneManage.loadingScene("ShaMo");
                loadSceneManage.loadingImage.transform.GetChild(0).GetComponent<Image>().sprite = loadsm.saidaos[5];
            }
            // Marks that a scene switch has been requested.
            isTiaozhuan = true;
        }
    }
    public void Quit()
    {
        Application.Quit();
    }
    public void Quict()
    {
        // Asks the shared SceneRecorder where this menu should return to. An empty result leaves
        // the player on this menu.
        var path = PersistentSingleton<SceneRecorder>.Instance.GetSelect2DGOBackTarget();
        if (!string.IsNullOrEmpty(path))
        {
            // Returning to the plane editor raises StaticHolder.isBackToEditor before the load
            // starts.
            if (path == SceneEnum.EditPlane)
            {
                StaticHolder.isBackToEditor = true;
            }

            loadSceneManage.loadingScene(path);
        }
    }

    /// <summary>
    /// Kills every running process whose name contains either of the listed substrings. It then
    /// schedules Delay, which kills one more matching process and quits 0.5 s later.
    /// </summary>
    public void OnApplicationQuit()
    {
        // Process.GetProcesses is called afresh on each pass, and the catch skips an index that is
        // out of range in the newer snapshot.
        for (int i = 0; i < Process.GetProcesses().Length; i++)
        {
            Process process = new Process();
            try
            {
                process = Process.GetProcesses()[i];
            }
            catch
            {
                continue;
            }
            if (process.ProcessName.Contains(@"vrserver"))
            {
                print("关闭服务");
                process.Kill();
            }
            if (process.ProcessName.Contains(@"steam"))
            {
                print("关闭steam");
                process.Kill();
            }
        }
        Invoke(@"Delay", 0.5f);
    }

    /// <summary>
    /// Kills the first process whose name contains the listed substring, ignores any error, and
    /// then schedules Exit 0.5 s later.
    /// </summary>
    private void Delay()
    {
        print("delay");
        try
        {
            for (int i = 0; i < Process.GetProcesses().Length; i++)
            {
                Process process = Process.GetProcesses()[i];
                if (process.ProcessName.Contains(@"vrmonitor"))
                {
                    print("模拟器");
                    process.Kill();
                    break;
                }
            }
        }
        catch
        {
        }
        Invoke(@"Exit", 0.5f);
    }

    /// <summary>
    /// Final step of the quit sequence started in OnApplicationQuit.
    /// </summary>
    public void Exit()
    {
        Application.Quit();
    }
}
