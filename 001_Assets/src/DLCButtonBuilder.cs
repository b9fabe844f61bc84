/*
 * Builds a paged set of DLC buttons, checks each DLC's activation with the server, takes a
 * 12-character card key for activation, launches the DLC executable, and offers uninstall through
 * a right-click menu. Start or OnEnable calls RequestDLCList. It reads the local DLC list from
 * NetworkManager, sends the DLC codes with the dongle SN, and CreateDLC then merges whatever
 * status list netManager holds at that moment into dlcList and rebuilds the current page. A left
 * click stores pendingItem and sends an activity query; the public OnDLCButtonGet and
 * VerifyKeyWithServerSuccess act on that stored item, so the query must come first. A launch sets
 * NetworkManager.isInnerOpenSoft and, outside the editor, hands the process to a
 * LauncherFreezeManager, which Update polls every frame until the launcher can be restored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Debug = UnityEngine.Debug;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DLCButtonBuilder : MonoBehaviour
{
    /// <summary>
    /// List that is actually paged and drawn; CreateDLC rebuilds it as a shallow copy of
    /// localDlcList with server fields merged in.
    /// </summary>
    public List<DLCItem> dlcList = new List<DLCItem>();
    /// <summary>
    /// DLC entries read from NetworkManager.GetDLCList on each non-cached request; their dlcKey
    /// values are what the server is asked about.
    /// </summary>
    public List<DLCItem> localDlcList = new List<DLCItem>();
    public Transform buttonContainer;
    public GameObject buttonPrefab;
    public Button leftArrow, rightArrow;
    public Text SNText;
    public Text UserNameText;
    public GameObject activatePanel;
    public InputField cardKeyInputs;
    public Button confirmBtn, cancelBtn;
    public GameObject freezePanel;
    public GameObject emptyDlcPrompt;
    /// <summary>
    /// Must be positive: UpdateArrowState divides by it, so CreateDLC and MaxPage reset zero or
    /// negative values to 4.
    /// </summary>
    public int buttonsPerPage = 4;
    public Sprite validSprite, expiredSprite;
    public GameObject uninstallConfirmPanel;
    public Button uninstallConfirmBtn, uninstallCancelBtn;
    public GameObject uninstallContextPanel;
    /// <summary>
    /// Horizontal pixel shift from the mouse position applied when the uninstall context panel is
    /// placed.
    /// </summary>
    public float contextOffsetX = 10f;
    public Button contextUninstallBtn;
    /// <summary>
    /// Raised after an uninstall has removed the item from both lists and refreshed the page.
    /// </summary>
    public Action OnDLCUnloaded;
    public NetworkManager netManager;
    /// <summary>
    /// Shown while a DLC runs with the launcher frozen, and hidden again on every path that ends or
    /// skips the freeze.
    /// </summary>
    public GameObject securityMask;

    /// <summary>
    /// 为空时在本物体或父物体上查找，找不到则自动添加
    /// </summary>
    public LauncherFreezeManager freezeManager;

    /// <summary>
    /// 已启动 DLC 子程序并在等待其退出；是否冻结启动器由 ResolveFreezeManager / FreezeAndWaitForExit 决定
    /// </summary>
    private bool waitingDlcExit;

    /// <summary>
    /// Button instances for the current page only; RefreshPage destroys them all before spawning
    /// the next page.
    /// </summary>
    private List<GameObject> spawnedButtons = new List<GameObject>();
    /// <summary>
    /// Zero-based page index; NextPage and PrevPage keep it between 0 and MaxPage.
    /// </summary>
    private int currentPage = 0;
    /// <summary>
    /// Item from the last left click. OnDLCButtonGet, OnConfirm and VerifyKeyWithServerSuccess all
    /// read this field rather than a parameter, and OnCancel clears it.
    /// </summary>
    public DLCItem pendingItem;
    /// <summary>
    /// Item targeted by the right-click menu; set by UnloadDLC and ShowUninstallConfirm, cleared
    /// once the uninstall is confirmed or cancelled.
    /// </summary>
    private DLCItem pendingUnloadItem;
    /// <summary>
    /// Guards Init so the arrow, cancel and input listeners are added once, however often CreateDLC
    /// runs.
    /// </summary>
    private bool isInited;
    /// <summary>
    /// Once true, a non-forced RequestDLCList only rebuilds from cached data and sends nothing.
    /// </summary>
    private bool hasRequested;
    /// <summary>
    /// 防止 <see cref="OnEnable"/> 在 <see cref="Start"/> 尚未完成前拉列表（会漏掉服务器返回）
    /// </summary>
    private bool hasBootstrapped;

    public bool autoRequestOnStart = true;
    public float autoRequestDelay = 0.5f;
    public bool onlyForProfessionalVersion = true;
    /// <summary>
    /// When true, every later enable re-requests the list, and so does CheckDlcResumed after a DLC
    /// exits; forceRequestOnEnable decides whether that bypasses the hasRequested cache.
    /// </summary>
    public bool requestOnEnable = true;
    public bool forceRequestOnEnable = true;

    /// <summary>
    /// On the first enable, Unity calls OnEnable before Start, so hasBootstrapped is still false
    /// and only the labels refresh. Later enables also request the list.
    /// </summary>
    void OnEnable()
    {
        RefreshSNText();
        RefreshUserNameText();
        if (requestOnEnable && hasBootstrapped)
        {
            print("刷新DLC 列表");
            RequestDLCList(forceRequestOnEnable);
        }
    }

    /// <summary>
    /// 只挂在场景里、且是飞机智造 Pro 的 DLC 面板上；其它机型关掉节点即可，不请求 DLC 服务器。
    /// </summary>
    IEnumerator Start()
    {
        // Looked up again after the wait below, because the NetworkManager may not exist yet on
        // the first frame.
        if (netManager == null)
        {
            netManager = FindObjectOfType<NetworkManager>();
        }

        float wait = 0f;
        // Waits up to roughly 10 seconds of accumulated frame time for the singleton, then
        // continues anyway.
        while (NetworkManager.Instance == null && wait < 10f)
        {
            wait += Time.deltaTime;
            yield return null;
        }

        if (netManager == null)
        {
            netManager = FindObjectOfType<NetworkManager>();
        }

        RefreshSNText();
        RefreshUserNameText();
        // Set before the early exits below, so later OnEnable calls may request; RequestDLCList
        // repeats the same manager and project checks itself.
        hasBootstrapped = true;

        if (netManager == null)
        {
            Debug.LogWarning("DLCButtonBuilder：场景中未找到 NetworkManager，DLC 面板不启用");
            yield break;
        }

        if (onlyForProfessionalVersion && StaticHolder.projectEnum != ProjectEnum.FlightWisdom)
        {
            Debug.Log("DLCButtonBuilder：当前是 projectEnum=" + StaticHolder.projectEnum + "，非飞机智造Pro，DLC 面板不启用");
            yield break;
        }

        if (uninstallContextPanel != null)
        {
            uninstallContextPanel.SetActive(false);
        }

        if (emptyDlcPrompt != null)
        {
            emptyDlcPrompt.SetActive(false);
        }

        if (!autoRequestOnStart)
        {
            yield break;
        }

        if (autoRequestDelay > 0f)
        {
            // Optional delay before the first list request, in seconds of scaled time.
            yield return new WaitForSeconds(autoRequestDelay);
        }

        RequestDLCList();
    }

    void Update()
    {
        // Runs first, every frame, so the launcher is restored after a DLC exits even when no
        // context menu is open.
        CheckDlcResumed();

        if (uninstallContextPanel == null || !uninstallContextPanel.activeSelf)
            return;
        // Only a left or right press can dismiss the menu. The right click that opens it fires as
        // a pointer click on release, after its press frame, so that press is not seen here with
        // the panel open.
        if (!Input.GetMouseButtonDown(0) && !Input.GetMouseButtonDown(1))
            return;
        PointerEventData evd = new PointerEventData(EventSystem.current);
        evd.position = Input.mousePosition;
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(evd, results);
        bool insidePanel = false;
        foreach (var r in results)
        {
            // Hits on the panel or any of its children keep it open; every other press closes it.
            if (r.gameObject == uninstallContextPanel || r.gameObject.transform.IsChildOf(uninstallContextPanel.transform))
            {
                insidePanel = true;
                break;
            }
        }

        if (!insidePanel)
        {
            uninstallContextPanel.SetActive(false);
        }
    }

    public void RequestDLCList()
    {
        RequestDLCList(false);
    }

    /// <summary>
    /// With force false and a request already made, it only rebuilds the buttons from cached data.
    /// Otherwise it reloads localDlcList, serialises its keys and the SN into a DlcCodes JSON, and
    /// starts netManager.Get on the GetDlcUser address.
    /// </summary>
    public void RequestDLCList(bool force)
    {
        if (netManager == null)
        {
            netManager = FindObjectOfType<NetworkManager>();
        }

        if (netManager == null)
        {
            Debug.LogWarning("DLCButtonBuilder：netManager 为空，无法请求 DLC 列表");
            return;
        }

        if (onlyForProfessionalVersion && StaticHolder.projectEnum != ProjectEnum.FlightWisdom)
        {
            return;
        }

        // Repeated non-forced calls cost no network traffic; they only merge the current
        // netManager data again.
        if (hasRequested && !force)
        {
            CreateDLC();
            return;
        }

        hasRequested = true;
        localDlcList = NetworkManager.GetDLCList();
        string[] arr = new string[localDlcList.Count];
        for (int i = 0; i < localDlcList.Count; i++)
        {
            arr[i] = localDlcList[i].dlcKey;
            print(" dlcCodes[" + i + "]:" + arr[i]);
        }

        DlcCodes dlcCodes = new DlcCodes();
        dlcCodes.dlcCodes = arr;
        dlcCodes.snNumber = GetDogSNCode();
        print(JsonUtility.ToJson(dlcCodes));
        netManager.StartCoroutine(netManager.Get(Adress.GetDlcUser, JsonUtility.ToJson(dlcCodes)));

        // With no local DLCs there is nothing to ask about, so the empty prompt is shown at once.
        if (localDlcList.Count == 0)
        {
            CreateDLC();
        }
    }

    /// <summary>
    /// Copies localDlcList, overlays status, expiry and name from netManager._DLCItemList by
    /// matching dlcKey, toggles the empty prompt, and builds the page when there is something to
    /// show.
    /// </summary>
    public void CreateDLC()
    {
        if (netManager == null)
        {
            netManager = FindObjectOfType<NetworkManager>();
        }

        if (onlyForProfessionalVersion && StaticHolder.projectEnum != ProjectEnum.FlightWisdom)
        {
            return;
        }

        // The new list holds the same DLCItem references, so the field writes below also change
        // the entries in localDlcList.
        dlcList = new List<DLCItem>(localDlcList);
        if (netManager != null && netManager._DLCItemList != null)
        {
            for (int i = 0; i < dlcList.Count; i++)
            {
                for (int j = 0; j < netManager._DLCItemList.Count; j++)
                {
                    // Matched by key only: an item with no server match keeps its old values, and
                    // if keys repeat in the server list, the last match wins.
                    if (dlcList[i].dlcKey == netManager._DLCItemList[j].dlcKey)
                    {
                        dlcList[i].dlcStatus = netManager._DLCItemList[j].dlcStatus;
                        dlcList[i].expireDate = netManager._DLCItemList[j].expireDate;
                        dlcList[i].dlcName = netManager._DLCItemList[j].dlcName;
                    }
                }
            }
        }

        CheckDLCCount();
        print("dlc数量" + dlcList.Count);
        if (dlcList.Count == 0)
        {
            return;
        }

        if (buttonPrefab == null || buttonContainer == null)
        {
            Debug.LogWarning("DLCButtonBuilder：buttonPrefab / buttonContainer 未赋值，无法生成 DLC 按钮");
            return;
        }

        // Corrected here because Init leads to UpdateArrowState, which divides by this value.
        if (buttonsPerPage <= 0)
        {
            buttonsPerPage = 4;
        }

        Init();
    }

    public void CheckDLCCount()
    {
        if (emptyDlcPrompt == null)
        {
            return;
        }

        if (dlcList == null || dlcList.Count == 0)
        {
            emptyDlcPrompt.SetActive(true);
        }
        else
        {
            emptyDlcPrompt.SetActive(false);
        }
    }

    /// <summary>
    /// Needs a non-empty dlcList. The one-time listener hookup is guarded by isInited, and each
    /// call closes the context menu and redraws the current page.
    /// </summary>
    public void Init()
    {
        if (dlcList == null || dlcList.Count == 0)
        {
            return;
        }

        if (!isInited)
        {
            isInited = true;
            if (leftArrow != null)
            {
                leftArrow.onClick.AddListener(PrevPage);
            }

            if (rightArrow != null)
            {
                rightArrow.onClick.AddListener(NextPage);
            }

            if (cancelBtn != null)
            {
                cancelBtn.onClick.AddListener(OnCancel);
            }

            if (cardKeyInputs != null)
            {
                cardKeyInputs.onValueChanged.AddListener(OnCardKeyChanged);
            }

        }

        if (uninstallContextPanel != null)
        {
            uninstallContextPanel.SetActive(false);
        }

        RefreshPage();
    }

    public void RefreshSNText()
    {
        if (SNText == null)
        {
            return;
        }

        string sn = GetDogSNCode();
        // An empty SN leaves whatever text the label already shows.
        if (string.IsNullOrEmpty(sn))
        {
            return;
        }

        SNText.text = sn;
    }

    /// <summary>
    /// Prefers the SN on netManager.uSUSB, then the USBdog singleton, and returns an empty string
    /// when neither has one.
    /// </summary>
    public string GetDogSNCode()
    {
        if (netManager != null && netManager.uSUSB != null && !string.IsNullOrEmpty(netManager.uSUSB.SNCode))
        {
            return netManager.uSUSB.SNCode;
        }

        if (USBdog.instance != null && !string.IsNullOrEmpty(USBdog.instance.SNCode))
        {
            return USBdog.instance.SNCode;
        }

        return "";
    }

    public void RefreshUserNameText()
    {
        if (UserNameText == null)
        {
            return;
        }

        string userName = GetUserName();
        if (string.IsNullOrEmpty(userName))
        {
            return;
        }

        UserNameText.text = userName;
    }

    /// <summary>
    /// Prefers the real name, then username, then the logged-in user's name; it returns an empty
    /// string when the manager or all three are missing.
    /// </summary>
    public string GetUserName()
    {
        if (netManager == null)
        {
            netManager = FindObjectOfType<NetworkManager>();
        }

        if (netManager == null)
        {
            return "";
        }

        if (!string.IsNullOrEmpty(netManager.realname))
        {
            return netManager.realname;
        }

        if (!string.IsNullOrEmpty(netManager.username))
        {
            return netManager.username;
        }

        if (netManager.loginuser != null && !string.IsNullOrEmpty(netManager.loginuser.userName))
        {
            return netManager.loginuser.userName;
        }

        return "";
    }

    /// <summary>只保留大写字母和数字，最多 12 位。</summary>
    private void OnCardKeyChanged(string value)
    {
        if (cardKeyInputs == null)
        {
            return;
        }

        // Uppercases first so lowercase letters survive, then drops everything else: "ab-12"
        // becomes "AB12".
        string filtered = Regex.Replace(value.ToUpper(), "[^A-Z0-9]", "");
        if (filtered.Length > 12)
        {
            filtered = filtered.Substring(0, 12);
        }

        // Setting text below raises onValueChanged again; this equality check ends that second
        // call, so there is no recursion.
        if (cardKeyInputs.text == filtered)
        {
            return;
        }

        // Moves the caret back by the number of removed characters: typing "ab-12" with the caret
        // at 5 removes one character, so the caret goes to 4, clamped to the new length.
        int caret = Mathf.Clamp(cardKeyInputs.caretPosition - (value.Length - filtered.Length), 0, filtered.Length);
        cardKeyInputs.text = filtered;
        cardKeyInputs.caretPosition = caret;
    }


    // 刷新按钮显示
    public void RefreshPage()
    {
        foreach (var b in spawnedButtons)
        {
            if (b != null)
            {
                Destroy(b);
            }
        }

        spawnedButtons.Clear();

        // With 9 items and 4 per page, page 2 covers index 8 only, since end is clamped to the
        // list count.
        int start = currentPage * buttonsPerPage;
        int end = Mathf.Min(start + buttonsPerPage, dlcList.Count);

        for (int i = start; i < end; i++)
        {
            CreateButton(dlcList[i]);
        }

        UpdateArrowState();
    }

    // 创建单个按钮
    void CreateButton(DLCItem item)
    {
        if (item == null)
        {
            return;
        }

        // The new button becomes a child of buttonContainer, so the container's layout decides its
        // placement.
        GameObject btnObj = Instantiate(buttonPrefab, buttonContainer);
        if (btnObj == null)
        {
            return;
        }

        Image btnImage = btnObj.GetComponent<Image>();
        if (btnImage != null && item.texture != null)
        {
            Texture2D tex = item.texture as Texture2D;
            if (tex != null)
            {
                // Builds a sprite from the whole texture with a centre pivot; items with no
                // texture keep the prefab image.
                btnImage.sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            }
        }

        spawnedButtons.Add(btnObj);
        Text txt = btnObj.GetComponentInChildren<Text>();
        if (txt != null)
        {
            txt.text = item.dlcName;
        }

        // The hint is found by the child names "ExpireHintImage" and "ExpireHintText"; if either
        // is missing, its updates are skipped.
        Transform hintTf = btnObj.transform.Find("ExpireHintImage");
        Image hintImg = hintTf != null ? hintTf.GetComponent<Image>() : null;
        Transform hintTextTf = hintTf != null ? hintTf.Find("ExpireHintText") : null;
        Text hintText = hintTextTf != null ? hintTextTf.GetComponent<Text>() : null;
        Button btn = btnObj.GetComponent<Button>();
        if (btn == null)
        {
            btn = btnObj.AddComponent<Button>();
        }

        // Permanent licences get no hover hint, only left-click to open and right-click to
        // uninstall, and return early.
        if (item.expireDate == "永久有效")
        {
            if (hintTf != null)
                hintTf.gameObject.SetActive(false);
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() => OnDLCButtonClicked(item));

            // 也支持右键卸载
            EventTrigger trigger = btnObj.GetComponent<EventTrigger>();
            if (trigger == null)
                trigger = btnObj.AddComponent<EventTrigger>();
            // Cleared so a reused EventTrigger from the prefab does not keep entries that stack
            // with the ones added below.
            trigger.triggers.Clear();

            AddTrigger(trigger, EventTriggerType.PointerClick, (data) =>
            {
                if (((PointerEventData)data).button == PointerEventData.InputButton.Right)
                {
                    UnloadDLC(item);
                }
            });
            return;
        }

        if (hintTf != null)
            hintTf.gameObject.SetActive(false);

        // Checked in this order: "停用" wins over any expiry text, and the "有效期至" branch also needs
        // status "正常". Each branch only picks a sprite and text; the hint stays hidden until
        // hover.
        if (item.dlcStatus == "停用")
        {
            if (hintImg != null && expiredSprite != null)
                hintImg.sprite = expiredSprite;
            if (hintText != null)
                hintText.text = "该DLC已停用";
        }
        else if (item.expireDate != null && item.expireDate.Contains("有效期至") && item.dlcStatus == "正常")
        {
            if (hintImg != null && validSprite != null)
                hintImg.sprite = validSprite;
            if (hintText != null)
                hintText.text = item.expireDate ?? "";
        }
        else if (item.expireDate == "已过期")
        {
            if (hintImg != null && expiredSprite != null)
                hintImg.sprite = expiredSprite;
            if (hintText != null)
                hintText.text = "已过期";
        }
        else if (item.expireDate == "已解绑")
        {
            if (hintImg != null && expiredSprite != null)
                hintImg.sprite = expiredSprite;
            if (hintText != null)
                hintText.text = "已解绑";
        }

        print("软件名" + item.softName);
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(() => OnDLCButtonClicked(item));
        EventTrigger triggerMain = btnObj.GetComponent<EventTrigger>();
        if (triggerMain == null)
            triggerMain = btnObj.AddComponent<EventTrigger>();
        triggerMain.triggers.Clear();

        // Hover handlers are only added for these states; the lambdas capture this button's
        // hintTf, so each button shows only its own hint.
        bool needSpecialHint = (item.expireDate != null && item.expireDate.Contains("有效期至")) ||
                               item.expireDate == "已过期" ||
                               item.expireDate == "已解绑" ||
                               item.dlcStatus == "停用";

        if (needSpecialHint)
        {
            AddTrigger(triggerMain, EventTriggerType.PointerEnter, (_) =>
            {
                if (hintTf != null)
                    hintTf.gameObject.SetActive(true);
            });
            AddTrigger(triggerMain, EventTriggerType.PointerExit, (_) =>
            {
                if (hintTf != null)
                    hintTf.gameObject.SetActive(false);
            });
        }

        // Right-click opens the uninstall menu for this item; left-click is handled by the Button
        // listener above.
        AddTrigger(triggerMain, EventTriggerType.PointerClick, (data) =>
        {
            if (((PointerEventData)data).button == PointerEventData.InputButton.Right)
            {
                UnloadDLC(item);
            }
        });

    }

    // 添加事件
    void AddTrigger(EventTrigger trigger, EventTriggerType type, Action<BaseEventData> cb)
    {
        // Wraps the plain Action into an EventTrigger entry so the lambdas above can be registered
        // by event type.
        var entry = new EventTrigger.Entry { eventID = type };
        entry.callback.AddListener((d) => cb(d));
        trigger.triggers.Add(entry);
    }

    void UpdateArrowState()
    {
        // Ceiling division: 9 items at 4 per page gives (9+3)/4 = 3 pages. With 0 items, totalPage
        // is 0, so the right arrow is disabled.
        int totalPage = (dlcList.Count + buttonsPerPage - 1) / buttonsPerPage;
        if (leftArrow != null)
        {
            leftArrow.interactable = currentPage > 0;
        }

        if (rightArrow != null)
        {
            rightArrow.interactable = currentPage < totalPage - 1;
        }
    }

    public void NextPage()
    {
        if (currentPage < MaxPage())
        {
            currentPage++;
            RefreshPage();
        }
    }

    public void PrevPage()
    {
        if (currentPage > 0)
        {
            currentPage--;
            RefreshPage();
        }
    }

    int MaxPage()
    {
        if (buttonsPerPage <= 0)
        {
            buttonsPerPage = 4;
        }

        // Highest valid index: (9-1)/4 = 2 for 9 items; for an empty list, -1/4 truncates to 0.
        return Mathf.Max(0, (dlcList.Count - 1) / buttonsPerPage);
    }

    /// <summary>
    /// Only records pendingItem and sends the dlcKey with the SN to the ClientDlcIsActive address;
    /// nothing here waits for the reply.
    /// </summary>
    void OnDLCButtonClicked(DLCItem item)
    {
        if (item == null)
        {
            return;
        }

        if (netManager == null)
        {
            netManager = FindObjectOfType<NetworkManager>();
        }

        if (netManager == null)
        {
            return;
        }

        pendingItem = item;
        DlcCode dLCCode = new DlcCode();
        dLCCode.dlcCode = item.dlcKey;
        dLCCode.snNumber = GetDogSNCode();
        print("ClientDlcIsActive:" + item.dlcKey + " snNumber:" + dLCCode.snNumber);
        netManager.StartCoroutine(netManager.Get(Adress.ClientDlcIsActive, JsonUtility.ToJson(dLCCode)));
    }

    /// <summary>
    /// Dispatches on a status string for pendingItem. Inactive, expired and unbound states open the
    /// activation panel, "正常" launches the DLC, and any other value is shown as a tip through
    /// netManager.
    /// </summary>
    public void OnDLCButtonGet(string statusValue)
    {
        if (netManager == null)
        {
            netManager = FindObjectOfType<NetworkManager>();
        }

        if (statusValue == "未激活" || statusValue == "已过期" || statusValue == "已解绑")
        {
            if (activatePanel != null)
            {
                activatePanel.SetActive(true);
            }

            if (confirmBtn != null)
            {
                confirmBtn.onClick.RemoveAllListeners();
                // Listeners are replaced each time so one confirm click sends one activation.
                confirmBtn.onClick.AddListener(() => OnConfirm(pendingItem));
            }

            if (cardKeyInputs != null)
            {
                cardKeyInputs.text = "";
                cardKeyInputs.Select();
                cardKeyInputs.ActivateInputField();
            }
        }
        else if (statusValue == "正常")
        {
            LaunchExe(pendingItem);
        }
        else if (netManager != null)
        {
            netManager.returnInfo = statusValue;
            netManager.showTip = true;
        }
    }

    void OnConfirm(DLCItem dLCItem)
    {
        if (pendingItem == null)
        {
            return;
        }

        if (netManager == null)
        {
            netManager = FindObjectOfType<NetworkManager>();
        }

        if (netManager == null)
        {
            return;
        }

        // Trimmed and uppercased again here, because the text may have been set without passing
        // through OnCardKeyChanged.
        string keyCode = cardKeyInputs != null ? cardKeyInputs.text.Trim().ToUpper() : "";
        if (keyCode.Length != 12 || !Regex.IsMatch(keyCode, "^[A-Z0-9]{12}$"))
        {
            Debug.LogWarning("卡密格式错误，请输入12位字母或数字！");
            netManager.returnInfo = "卡密格式错误，请输入12位字母或数字";
            netManager.showTip = true;
            return;
        }

        // Virtual hook; in this class it only logs and returns true, and the request below is sent
        // either way.
        VerifyWithServer(pendingItem.dlcKey, keyCode);

        // Sends the DLC code, card key and SN as JSON to the ClientActiveDlc address.
        ActiveDlc activeDlc = new ActiveDlc();
        activeDlc.dlcCode = pendingItem.dlcKey;
        activeDlc.keyCode = keyCode;
        activeDlc.snNumber = GetDogSNCode();
        print("activeDlc:" + activeDlc.dlcCode);
        netManager.StartCoroutine(netManager.Get(Adress.ClientActiveDlc, JsonUtility.ToJson(activeDlc)));
    }

    /// <summary>
    /// Marks the pending item activated, closes the panel and forces a fresh list request so the
    /// buttons show the new status.
    /// </summary>
    public void VerifyKeyWithServerSuccess()
    {
        if (pendingItem != null)
        {
            pendingItem.keyStatus = "已激活";
        }

        if (activatePanel != null)
        {
            activatePanel.SetActive(false);
        }

        RequestDLCList(true);
    }

    void OnCancel()
    {
        pendingItem = null;
        if (activatePanel != null)
        {
            activatePanel.SetActive(false);
        }
    }

    /// <summary>
    /// Serialises the current session's username, UUID, token and phone into JSON and overwrites
    /// the file at path. File.WriteAllText throws if the folder does not exist, and LaunchExe
    /// catches that.
    /// </summary>
    public void WriteNewuuId(string path)
    {
        if (netManager == null)
        {
            netManager = FindObjectOfType<NetworkManager>();
        }

        if (netManager == null)
        {
            return;
        }

        UUID1 uUID = new UUID1();
        // Falls back to loginuser.userName when username is empty.
        uUID.username = !string.IsNullOrEmpty(netManager.username) ? netManager.username : netManager.loginuser.userName;
        uUID.uuId = netManager.UUID;
        uUID.token = NetworkManager.token;
        if (netManager.logindata != null)
        {
            uUID.phone = netManager.logindata.userPhone;
        }

        new UUIDObj1().uuIdlist.Add(uUID);
        print(uUID.uuId);
        string json = JsonUtility.ToJson(uUID);
        File.WriteAllText(path, json);
    }

    void LaunchExe(DLCItem item)
    {
        if (item == null)
        {
            return;
        }

        try
        {
            // With softName "Foo", the executable is PATH/Foo/Foo.exe and the session file is
            // PATH/Foo/Foo_Data/StreamingAssets/uuId.json, both under the launcher's data folder.
            string PATHForDLCSoft = Application.dataPath + "/PATH";
            string AppFileName = Path.Combine(PATHForDLCSoft, item.softName, item.softName + ".exe");
            string uuIdFile = Path.Combine(PATHForDLCSoft, item.softName, item.softName + "_Data", "StreamingAssets/uuId.json");
            try
            {
                WriteNewuuId(uuIdFile);
            }
            catch (Exception e)
            {
                Debug.LogWarning("写入 uuId.json 失败：" + uuIdFile + " -> " + e.Message);
            }

            // A missing executable stops the launch before any flag or mask is changed.
            if (!File.Exists(AppFileName))
            {
                Debug.LogError("未找到 DLC 主程序：" + AppFileName);
                return;
            }

            try
            {
                WriteNewuuId(uuIdFile);
            }
            catch (Exception e)
            {
                Debug.LogWarning("写入 uuId.json 失败：" + uuIdFile + " -> " + e.Message);
            }

            NetworkManager.isInnerOpenSoft = true;
            // Freezing is skipped in the editor, so the editor is never blocked by the child
            // process.
            bool willFreeze = !Application.isEditor;
            if (willFreeze && securityMask != null)
            {
                securityMask.SetActive(true);
            }

            // Process.Start can return null, for example when an existing process is reused, and
            // the freeze step handles that case.
            Process dlcProcess = Process.Start(AppFileName);
            Debug.Log("启动：" + AppFileName + (willFreeze ? "" : "（编辑器内，不冻结启动器）"));

            if (willFreeze)
            {
                FreezeLauncherWhileDlcRuns(dlcProcess);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("启动失败：" + e);
        }
    }

    /// <summary>
    /// Uses the assigned manager, then one on this object, then one on a parent, and otherwise adds
    /// a new one here, so it does not return null.
    /// </summary>
    LauncherFreezeManager ResolveFreezeManager()
    {
        if (freezeManager != null)
        {
            return freezeManager;
        }

        freezeManager = GetComponent<LauncherFreezeManager>();
        if (freezeManager == null)
        {
            freezeManager = GetComponentInParent<LauncherFreezeManager>();
        }

        if (freezeManager == null)
        {
            freezeManager = gameObject.AddComponent<LauncherFreezeManager>();
            Debug.LogWarning("[DLC] 物体 " + name + " 上没有 LauncherFreezeManager，已自动添加");
        }

        return freezeManager;
    }

    void FreezeLauncherWhileDlcRuns(Process dlcProcess)
    {
        if (dlcProcess == null)
        {
            Debug.LogWarning("[DLC] 未能取得子程序进程，跳过冻结（保持启动器可用）");
            if (securityMask != null)
            {
                securityMask.SetActive(false);
            }

            return;
        }

        try
        {
            LauncherFreezeManager manager = ResolveFreezeManager();
            if (manager == null)
            {
                return;
            }

            // After this call, waitingDlcExit mirrors IsFrozen. If the manager did not freeze, the
            // launcher is restored at once; otherwise Update keeps polling CheckDlcResumed.
            manager.FreezeAndWaitForExit(dlcProcess);
            waitingDlcExit = manager.IsFrozen;
            if (!waitingDlcExit)
            {
                Debug.Log("[DLC] 子程序已退出，未进入冻结状态");
                if (securityMask != null)
                {
                    securityMask.SetActive(false);
                }

                NetworkManager.isInnerOpenSoft = false;
            }
        }
        catch (Exception e)
        {
            // On failure the launcher keeps running unfrozen, so no resume polling is started.
            waitingDlcExit = false;
            Debug.LogError("[DLC] 冻结启动器失败，已回退为不冻结：" + e);
            if (securityMask != null)
            {
                securityMask.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 等待子程序退出；冻结解除后恢复启动器并刷新列表
    /// </summary>
    void CheckDlcResumed()
    {
        if (!waitingDlcExit)
        {
            return;
        }

        // While the manager reports frozen, restoring waits; a null freezeManager counts as
        // resumed.
        if (freezeManager != null && freezeManager.IsFrozen)
        {
            return;
        }

        waitingDlcExit = false;
        NetworkManager.isInnerOpenSoft = false;
        if (securityMask != null)
        {
            securityMask.SetActive(false);
        }

        Debug.Log("[DLC] 子程序已关闭，启动器已恢复");
        // Refreshes statuses after the DLC closes, using the same settings as OnEnable.
        if (requestOnEnable)
        {
            RequestDLCList(forceRequestOnEnable);
        }
    }

    public void Exit()
    {
        // Application.Quit has no effect in the editor.
        Application.Quit();
    }

    protected virtual bool VerifyWithServer(string dlcKey, string cardKey)
    {
        Debug.Log("校验 DLCKey=" + dlcKey);
        return true;
    }

    /// <summary>
    /// Deletes both the DLC folder and a sibling "_Data" folder recursively. A failed delete is
    /// only logged, and the item is still removed from both lists and the page redrawn.
    /// </summary>
    void OnConfirmUninstall()
    {
        if (pendingUnloadItem == null) return;
        print("删除文件夹");
        string folderPath = Path.Combine(Application.dataPath, "PATH", pendingUnloadItem.softName);
        string dataPath = folderPath + "_Data";
        try
        {
            if (Directory.Exists(folderPath))
                Directory.Delete(folderPath, true);
            if (Directory.Exists(dataPath))
                Directory.Delete(dataPath, true);
        }
        catch (Exception e)
        {
            Debug.LogError("删除 DLC 失败：" + e.Message);
        }

        // Removed by reference; dlcList and localDlcList share the same item objects.
        dlcList?.Remove(pendingUnloadItem);
        localDlcList?.Remove(pendingUnloadItem);
        RefreshPage();
        CheckDLCCount();

        OnDLCUnloaded?.Invoke();

        if (uninstallConfirmPanel != null)
            uninstallConfirmPanel.SetActive(false);
        pendingUnloadItem = null;
    }

    void OnCancelUninstall()
    {
        if (uninstallConfirmPanel != null)
            uninstallConfirmPanel.SetActive(false);
        pendingUnloadItem = null;
    }

    /// <summary>
    /// Only opens the context menu at the mouse position. The uninstall itself waits for the menu
    /// button and then the confirm panel; without a context panel, a right-click does nothing more.
    /// </summary>
    void UnloadDLC(DLCItem item)
    {
        pendingUnloadItem = item;
        if (uninstallContextPanel != null)
        {
            uninstallContextPanel.SetActive(true);
            RectTransform rt = uninstallContextPanel.GetComponent<RectTransform>();
            Vector3 mousePos = Input.mousePosition;
            mousePos.x += contextOffsetX;
            rt.position = mousePos;
            if (contextUninstallBtn != null)
            {
                contextUninstallBtn.onClick.RemoveAllListeners();
                // The listener is replaced on each open so the menu acts on the item last
                // right-clicked.
                contextUninstallBtn.onClick.AddListener(() =>
                {
                    uninstallContextPanel.SetActive(false);
                    ShowUninstallConfirm(item);
                });
            }
        }
    }

    /// <summary>
    /// Sets pendingUnloadItem again and rebinds both buttons, so confirm and cancel always act on
    /// this item.
    /// </summary>
    void ShowUninstallConfirm(DLCItem item)
    {
        pendingUnloadItem = item;
        if (uninstallConfirmPanel != null)
        {
            uninstallConfirmPanel.SetActive(true);
        }

        if (uninstallConfirmBtn != null)
        {
            uninstallConfirmBtn.onClick.RemoveAllListeners();
            uninstallConfirmBtn.onClick.AddListener(() => OnConfirmUninstall());
        }

        if (uninstallCancelBtn != null)
        {
            uninstallCancelBtn.onClick.RemoveAllListeners();
            uninstallCancelBtn.onClick.AddListener(() => OnCancelUninstall());
        }
    }
}
