/*
 * Prepares the flight-test scene when it starts and wires up every button the player can press
 * there. It picks scenery and materials from the graphics quality level and copies the user's name
 * into the UI. In versions 1–3, single-project and contest runs it also sets up the wind-tunnel
 * capture textures, the aircraft-info panel and archive sharing. The remaining steps register
 * navigation handlers that restore Time.timeScale to 1 before any scene load, and save and
 * slot-selection handlers. Start then resets the per-flight measurement flags and counters,
 * applies mass and thrust from the shared plane data, and copies or downloads the four plane
 * textures.
 */
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Networking;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using System;
using Newtonsoft.Json;
using DG.Tweening;

using ES3Internal;
using LitJson;
using TMPro;
using UnityEngine.Rendering;
using UnityEngine.Playables;
using RenderSettings = UnityEngine.RenderSettings;

public partial class InitPlaneOld : MonoBehaviour
{


    private void Start()
    {
        // In manage mode every object in manageModeOpenList is switched on; other projects leave
        // them as placed in the scene.
        if (StaticHolder.projectEnum == ProjectEnum.manage)
        {
            for (int i = 0; i < manageModeOpenList.Count; i++)
            {
                manageModeOpenList[i].gameObject.SetActive(true);
            }
        }
        //点AI按钮启动聊天
        AiButton.onClick.AddListener(() =>
        {
            // Each click reactivates the chat canvas and calls Init again on both controllers
            // under LogicAdd, so a second click reinitialises the chat rather than only showing
            // it.
            chatRoot.transform.Find("Canvas-Chat").gameObject.SetActive(true);
            chatRoot.transform.Find("LogicAdd").GetComponent<DialogueSmallChatPanelController>().Init();
            chatRoot.transform.Find("LogicAdd").GetComponent<DialogueUIController>().Init();
            chatRoot.transform.Find("Canvas-Chat").Find("SmallChatPanel").Find("Root").Find("Toggle").GetComponent<Toggle>().isOn = true;
        });

        // Captured before StartFly or physics can move the aircraft, so it holds the untouched
        // spawn position.
        aircraftRawPos = airCraft.transform.position;

        //材质显示
        if (NetworkManager.quality == 0)
        {
            treeObj.gameObject.SetActive(false);
            stoneObj.gameObject.SetActive(false);

            sea.gameObject.SetActive(false);
            sea1.gameObject.SetActive(true);

            RenderSettings.fog = false;
        }
        else if (NetworkManager.quality == 1)
        {
            treeObj.gameObject.SetActive(true);
            stoneObj.gameObject.SetActive(false);

            sea.gameObject.SetActive(false);
            sea1.gameObject.SetActive(true);

            RenderSettings.fog = false;
        }
        else
        {
            treeObj.gameObject.SetActive(true);
            stoneObj.gameObject.SetActive(true);
            sea.gameObject.SetActive(true);
            sea1.gameObject.SetActive(false);

            RenderSettings.fog = true;
        }


        // Each material list is indexed directly by the quality level, so every list needs an
        // entry for each quality value in use (for example quality 2 needs at least three
        // materials), otherwise this throws.
        lanGan.GetComponent<MeshRenderer>().material = lanGanMaterailList[NetworkManager.quality];
        T1.GetComponent<MeshRenderer>().material = T1List[NetworkManager.quality];
        T2.GetComponent<MeshRenderer>().material = T2List[NetworkManager.quality];
        ground.GetComponent<MeshRenderer>().material = groundMaterialList[NetworkManager.quality];
        city.GetComponent<MeshRenderer>().material = cityMaterialList[NetworkManager.quality];
        paodao.GetComponent<MeshRenderer>().material = paodaoMaterialList[NetworkManager.quality];
        if (PlaneDataManager.Instance != null)
        {
            // Volume is taken from the shared data manager only when it exists; otherwise the
            // AudioSource keeps its scene value.
            _Audio.volume = PlaneDataManager.Instance.volume;
        }
        isApplyCoef = false;
        isApplyCoef1 = false;
        // Keeps the starting values of precentCoef and precentCoef1 before either "apply" flag can
        // change them.
        rawprecentCoef = precentCoef;
        rawprecentCoef1 = precentCoef1;

        audioVolume01 = 0.1f;

        audioVolume02 = 0.1f;

        isInUpTime = false;

        // Chained assignment clears both left-side stall flags, and the next statement does the
        // same for the right side.
        isStall_L = isStall_L1 = false;

        isStall_R = isStall_R1 = false;


        isJudgeStatll = false;

        planeProtoTypesCopy = null;

        dontCheckRunboom = false;

        selectSlotIndex = 1;



        // FindObjectOfType gives null when no NetworkManager is in the scene, for example when
        // this scene is opened on its own, and the whole name and wind-tunnel block below is then
        // skipped.
        netManager = FindObjectOfType<NetworkManager>();

        if (netManager != null)
        {
            // The real name wins when present; the login name is only a fallback.
            if (string.IsNullOrEmpty(netManager.realname))
            {
                UserNameText.text = netManager.username;
            }

            else
            {
                UserNameText.text = netManager.realname;
            }
            //风洞
            if (netManager.version == 3 || netManager.version == 2 || netManager.version == 1 || NetworkManager.isContest || StaticHolder.projectEnum == ProjectEnum.single)
            {
                // In contest mode the info button stays hidden, but the render canvas and textures
                // are still prepared.
                if (!NetworkManager.isContest)
                {
                    airInfoButton.gameObject.SetActive(true);
                }


                RenderCanvas.gameObject.SetActive(true);

                // One render texture per shot camera, so its length always matches shotCameras.
                renderTextures = new RenderTexture[shotCameras.Length];

                for (int i = 0; i < shotCameras.Length; i++)
                {
                    // Camera 0 gets 1600×1200 and camera 1 gets 1600×900; every later camera gets
                    // 1800×900. With three cameras that gives 1600×1200, 1600×900 and 1800×900,
                    // each with a 24-bit depth buffer.
                    if (i == 0)
                    {
                        renderTextures[i] = new RenderTexture(1600, 1200, 24);
                    }
                    else if (i == 1)
                    {
                        renderTextures[i] = new RenderTexture(1600, 900, 24);
                    }
                    else
                    {
                        renderTextures[i] = new RenderTexture(1800, 900, 24);
                    }

                    // Four-sample anti-aliasing is set before the textures are first used.
                    renderTextures[i].antiAliasing = 4;

                }

                airInfoButton.onClick.AddListener(() =>
                {
                    airInfoSureObj.gameObject.SetActive(true);

                    // Prefills the name field with the same realname-then-username rule used for
                    // UserNameText.
                    if (string.IsNullOrEmpty(netManager.realname))
                    {
                        userNameInputField.text = netManager.username;
                    }
                    else
                    {
                        userNameInputField.text = netManager.realname;
                    }

                    starObj.gameObject.SetActive(false);
                    // The share service is looked up lazily because this handler can run before
                    // the non-version-1 branch below has added one.
                    if (shareService == null)
                    {
                        shareService = GetComponent<AircraftArchiveShareService>();
                    }
                    // baseBlocked is the service's own setting. Sharing is blocked only when the
                    // plane has crashed (boomonce) and that setting is on. The crash message is
                    // passed whenever boomonce is set, and null otherwise.
                    var baseBlocked = shareService != null && shareService.blockShareWhenCrashed;
                    if (shareService != null)
                    {
                        shareService.SetShareBlocked(boomonce && baseBlocked, boomonce ? "本次试飞飞机已碰撞爆炸，无法分享" : null);
                    }

                    // A crash with blocking turned off still lets the player share, so the crashed
                    // plane's visuals are restored for the archive instead.
                    if (boomonce && !baseBlocked)
                    {
                        RestoreCrashedPlaneVisuals();
                    }
                });

                //点击确认保存后
                airInfoSureButton.onClick.AddListener(() =>
                {
                    // Entries 0 and 12 of aircraftInfoTextList receive the user name and the
                    // aircraft name typed in the panel, before CreateUI builds from them.
                    aircraftInfoTextList[0].text = userNameInputField.text;
                    aircraftInfoTextList[12].text = airNameInputField.text;
                    CreateUI();

                    OnClickAirInfoButton();
                });

                // Version 1 removes the save handler added just above and hides its button;
                // archive sharing is set up instead.
                if (netManager.version == 1)
                {
                    airInfoSureButton.onClick.RemoveAllListeners();
                    airInfoSureButton.gameObject.SetActive(false);
                    SetupArchiveShare();
                }
                else
                {
                    // Other versions reuse the cached service, fall back to an existing component,
                    // or add a new one, so shareService is non-null from here on.
                    AircraftArchiveShareService localShareService = shareService != null ? shareService : GetComponent<AircraftArchiveShareService>();
                    if (localShareService == null)
                    {
                        localShareService = gameObject.AddComponent<AircraftArchiveShareService>();
                    }

                    shareService = localShareService;

                    // Both share entry buttons are hidden so that only the save button is offered
                    // in these versions.
                    shareService.uiShareEntryButton.gameObject.SetActive(false);
                    shareService.uiMomentsEntryButton.gameObject.SetActive(false);
                    airInfoSureButton.gameObject.SetActive(true);

                }
                ApplyWindTunnelNameOnCompletePanel();
            }
            else
            {
                airInfoButton.gameObject.SetActive(false);
                RenderCanvas.gameObject.SetActive(false);
            }
        }
        ApplyArchiveButtonLabel();
        isDownLoad = false;

        _downLoadAction = new List<Action>();

        // Both angles start from the same negated yaw in the XZ plane. orignalAngleDynamic is a
        // second copy of the start heading.
        orignalAngle = -GetYawAngleXZ(airCraft.transform);

        orignalAngleDynamic = -GetYawAngleXZ(airCraft.transform);

        getRunDistanceOnce = false;

        culaLandingImpactOnce = true;

        // Start point for distance measurements, taken from the aircraft's spawn transform.
        planestartpoint = airCraft.transform.position;


        culFlying = false;
        isTimeOut = false;
        culaTotalTime = false;




        PauseGameRunOnce = false;


        // Leaving from the hangar skips the confirm panel and loads straight back: the new hangar
        // (image 5) or the old one (image 3). Other runs, including hangar runs opened from the
        // editor, get the confirmation panel.
        CloseButton.onClick.AddListener(() =>
        {

            if (PlaneDataManager.Instance.isFromHanger || PlaneDataManager.Instance.isFromnNewHanger)
            {
                if (!PlaneDataManager.Instance.isFromEditor)
                {
                    Time.timeScale = 1f;
                    if (PlaneDataManager.Instance.isFromnNewHanger)
                    {
                        SceneLoader.Instance.LoadScene(SceneEnum.MyLocalHanger, GetImageIndexBySceneIndex(5));
                    }
                    else
                    {
                        SceneLoader.Instance.LoadScene(SceneEnum.MyHanger, GetImageIndexBySceneIndex(3));
                    }

                    // All six effect objects are switched off before leaving so they don't keep
                    // playing while the next scene loads.
                    _Effects[0].SetActive(false);
                    _Effects[1].SetActive(false);
                    _Effects[2].SetActive(false);
                    _Effects[3].SetActive(false);
                    _Effects[4].SetActive(false);
                    _Effects[5].SetActive(false);

                    return;
                }
            }
            _Effects[0].SetActive(false);
            _Effects[1].SetActive(false);
            _Effects[2].SetActive(false);
            _Effects[3].SetActive(false);
            _Effects[4].SetActive(false);
            _Effects[5].SetActive(false);
            // This path does not reset Time.timeScale; the confirm panel's own buttons set it back
            // to 1.
            confirmExitPanel.SetActive(true);
            //练习模式
            if (NetworkManager.isContest)
            {
                // In contest mode the panel asks whether to return to design. The Exit button is
                // relabelled as confirm and BackToEditor as cancel, which matches their contest
                // handlers below.
                confirmExitPanel.transform.Find("Text").GetComponent<Text>().text = "是否返回设计";
                confirmExitPanel.transform.Find("Exit").transform.GetChild(0).GetComponent<Text>().text = "确定";    // 确定按钮
                confirmExitPanel.transform.Find("BackToEditor").transform.GetChild(0).GetComponent<Text>().text = "取消"; // 取消按钮

            }
            // The failure panel is hidden so it cannot sit over the confirm panel.
            failurePanel.SetActive(false);


        });


        //开始试飞按钮
        StartButton.onClick.AddListener(() =>
        {
            // The stand height is read again at click time so it reflects any settling since
            // Start.
            airCraftStandHighPoint = airCraft.transform.position.y;

            // rigidbody is assigned later in Start, but this handler only runs after Start has
            // finished, so it is set by then. Clearing isKinematic hands the aircraft to physics.
            rigidbody.isKinematic = false;
            StartButton.gameObject.SetActive(false);
            Time.timeScale = 1f;
            StartFly();

            if (netManager != null)
            {
                if (netManager.version == 3 || netManager.version == 2 || netManager.version == 1 || StaticHolder.projectEnum == ProjectEnum.single || NetworkManager.isContest)
                {
                    // Same gate as the render texture creation, so the captures always have their
                    // textures.
                    StartCoroutine(CaptureAllViews());
                }
            }
        });

        //退出按钮
        confirmExitPanel.transform.Find("BackToEditor").GetComponent<Button>().onClick.AddListener(() =>
        {
            // 练习模式：取消只关闭面板
            if (NetworkManager.isContest)
            {
                // Contest mode: this button is the relabelled cancel, so it only closes the panel.
                confirmExitPanel.gameObject.SetActive(false);
                return;
            }
            // Outside contest mode it returns to the editor, with the loading background shown and
            // isBackToEditor set so the editor can tell the return apart.
            UIRoot.Find("Loadingbg").gameObject.SetActive(true);
            Time.timeScale = 1f;
            PlaneDataManager.Instance.isBackToEditor = true;
            SceneLoader.Instance.LoadScene(SceneEnum.EditPlane, GetImageIndexBySceneIndex(2));
        });

        confirmExitPanel.transform.Find("Exit").GetComponent<Button>().onClick.AddListener(() =>
        {

            if (NetworkManager.isContest)   // 练习模式
            {
                // Contest mode: Exit is the relabelled confirm and goes back to the editor instead
                // of the main page.
                UIRoot.Find("Loadingbg").gameObject.SetActive(true);
                Time.timeScale = 1f;
                PlaneDataManager.Instance.isBackToEditor = true;
                SceneLoader.Instance.LoadScene(SceneEnum.EditPlane, GetImageIndexBySceneIndex(2));

                return;
            }


            Time.timeScale = 1f;
            SceneLoader.Instance.LoadScene(SceneEnum.MainPage, GetImageIndexBySceneIndex(1));
        });

        confirmExitPanel.transform.Find("close").GetComponent<Button>().onClick.AddListener(() =>
        {

            Time.timeScale = 1f;
            confirmExitPanel.SetActive(false);
        });



        // Loads the editor through SceneManager directly instead of SceneLoader, so no loading
        // image index is involved.
        completePanel.transform.Find("BackToEditor_1").GetComponent<Button>().onClick.AddListener(() =>
        {
            UIRoot.Find("Loadingbg").gameObject.SetActive(true);
            PlaneDataManager.Instance.isBackToEditor = true;
            Time.timeScale = 1f;

            SceneManager.LoadScene(SceneEnum.EditPlane);
        });


        completePanel.transform.Find("BackToHanger_1").GetComponent<Button>().onClick.AddListener(() =>
        {
            Time.timeScale = 1f;
            // The new hangar takes priority over the old hangar; with neither flag set the player
            // goes to the main page.
            if (PlaneDataManager.Instance.isFromnNewHanger)
            {
                SceneLoader.Instance.LoadScene(SceneEnum.MyLocalHanger, GetImageIndexBySceneIndex(5));

            }
            else if (PlaneDataManager.Instance.isFromHanger)
            {
                SceneLoader.Instance.LoadScene(SceneEnum.MyHanger, GetImageIndexBySceneIndex(3));
            }
            else
            {
                SceneLoader.Instance.LoadScene(SceneEnum.MainPage, GetImageIndexBySceneIndex(1));

            }

        });


        UIRoot.Find("PlaneNamePanelbg").Find("PlaneNamePanel").transform.Find("Save").GetComponent<Button>().onClick.AddListener(() =>
        {
            // In manage mode the typed name is kept in chartletName and the plane is saved
            // locally; both other cases call SavePlaneToHanger. Temp data is cleared afterwards in
            // every case.
            if (NetworkManager.isManageMode)
            {
                chartletName = UIRoot.Find("PlaneNamePanelbg").Find("PlaneNamePanel").transform.Find("InputField").GetComponent<InputField>().text;
                SavePlaneToLocal(chartletName);
            }
            else if (PlaneDataManager.Instance.isFromnNewHanger)
            {
                SavePlaneToHanger();
            }
            else
            {
                SavePlaneToHanger();
            }
            ClearTempData();
        });

        UIRoot.Find("PlaneNamePanelbg").Find("PlaneNamePanel").transform.Find("close").GetComponent<Button>().onClick.AddListener(() =>
        {
            UIRoot.Find("PlaneNamePanelbg").gameObject.SetActive(false);
        });

        //升级之后的
        UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Save").GetComponent<Button>().onClick.AddListener(() =>
        {
            // Opens the save confirmation and disables Save and all five slot buttons, so the
            // chosen slot cannot change while confirmation is pending; the close handler
            // re-enables them.
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("AgreeSavebg").gameObject.SetActive(true);
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Save").GetComponent<Button>().enabled = false;
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn01").GetComponent<Button>().enabled = false;
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn02").GetComponent<Button>().enabled = false;
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn03").GetComponent<Button>().enabled = false;
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn04").GetComponent<Button>().enabled = false;
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn05").GetComponent<Button>().enabled = false;


        });
        UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("close").GetComponent<Button>().onClick.AddListener(() =>
        {
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("AgreeSavebg").gameObject.SetActive(false);
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Save").GetComponent<Button>().enabled = true;
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn01").GetComponent<Button>().enabled = true;
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn02").GetComponent<Button>().enabled = true;
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn03").GetComponent<Button>().enabled = true;
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn04").GetComponent<Button>().enabled = true;
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn05").GetComponent<Button>().enabled = true;

        });

        UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("AgreeSavebg").transform.Find("AgreeSave").GetComponent<Button>().onClick.AddListener(() =>
        {
            // Uploads using the slot index set by the Btn01–Btn05 handlers, which starts at 1 from
            // Start.
            UploadPlaneMessage(chartletName, selectSlotIndex);
            ClearTempData();
        });

        UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn01").GetComponent<Button>().onClick.AddListener(() =>
        {
            // Each slot button stores its number 1–5 and colours itself blue and the other four
            // white, so only one slot looks selected.
            selectSlotIndex = 1;
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn01").GetComponent<Image>().color = Color.blue;
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn02").GetComponent<Image>().color = Color.white;
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn03").GetComponent<Image>().color = Color.white;
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn04").GetComponent<Image>().color = Color.white;
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn05").GetComponent<Image>().color = Color.white;
        });
        UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn02").GetComponent<Button>().onClick.AddListener(() =>
        {
            selectSlotIndex = 2;
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn01").GetComponent<Image>().color = Color.white;
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn02").GetComponent<Image>().color = Color.blue;
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn03").GetComponent<Image>().color = Color.white;
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn04").GetComponent<Image>().color = Color.white;
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn05").GetComponent<Image>().color = Color.white;
        });
        UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn03").GetComponent<Button>().onClick.AddListener(() =>
        {
            selectSlotIndex = 3;
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn01").GetComponent<Image>().color = Color.white;
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn02").GetComponent<Image>().color = Color.white;
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn03").GetComponent<Image>().color = Color.blue;
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn04").GetComponent<Image>().color = Color.white;
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn05").GetComponent<Image>().color = Color.white;
        });
        UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn04").GetComponent<Button>().onClick.AddListener(() =>
        {
            selectSlotIndex = 4;
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn01").GetComponent<Image>().color = Color.white;
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn02").GetComponent<Image>().color = Color.white;
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn03").GetComponent<Image>().color = Color.white;
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn04").GetComponent<Image>().color = Color.blue;
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn05").GetComponent<Image>().color = Color.white;
        });
        UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn05").GetComponent<Button>().onClick.AddListener(() =>
        {
            selectSlotIndex = 5;
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn01").GetComponent<Image>().color = Color.white;
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn02").GetComponent<Image>().color = Color.white;
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn03").GetComponent<Image>().color = Color.white;
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn04").GetComponent<Image>().color = Color.white;
            UIRoot.Find("SelectSlotPanelbg").Find("SelectSlotPanel").transform.Find("Btn05").GetComponent<Image>().color = Color.blue;
        });



        // Switches the effects off and restores normal time before opening the name panel, whose
        // Save handler does the actual saving.
        completePanel.transform.Find("SaveToHanger").GetComponent<Button>().onClick.AddListener(() =>
        {
            _Effects[0].SetActive(false);
            _Effects[1].SetActive(false);
            _Effects[2].SetActive(false);
            _Effects[3].SetActive(false);
            _Effects[4].SetActive(false);
            _Effects[5].SetActive(false);
            Time.timeScale = 1f;
            UIRoot.Find("PlaneNamePanelbg").gameObject.SetActive(true);
        });

        if (NetworkManager.isContest)
        {
            // Contest layout: the qualetra and lorderen projects swap in BackToEditor_1, move it
            // to (-200, -400) and hide the hangar button. Other projects move the normal
            // BackToEditor there instead. The 3D print button is hidden in both cases.
            if (StaticHolder.projectEnum == ProjectEnum.qualetra || StaticHolder.projectEnum == ProjectEnum.lorderen)
            {
                completePanel.transform.Find("BackToEditor").gameObject.SetActive(false);
                completePanel.transform.Find("BackToEditor_1").gameObject.SetActive(true);
                completePanel.transform.Find("BackToEditor_1").GetComponent<RectTransform>().localPosition = new Vector3(-200f, -400f, 0f);
                completePanel.transform.Find("BackToHanger_1").gameObject.SetActive(false);

                completePanel.transform.Find("3D打印").gameObject.SetActive(false);
            }
            else
            {
                completePanel.transform.Find("BackToEditor").GetComponent<RectTransform>().localPosition = new Vector3(-200f, -400f, 0f);

                completePanel.transform.Find("3D打印").gameObject.SetActive(false);
            }

        }

        completePanel.transform.Find("BackToEditor").GetComponent<Button>().onClick.AddListener(() =>
        {
            UIRoot.Find("Loadingbg").gameObject.SetActive(true);
            PlaneDataManager.Instance.isBackToEditor = true;
            Time.timeScale = 1f;
            SceneLoader.Instance.LoadScene(SceneEnum.EditPlane, GetImageIndexBySceneIndex(2));
        });

        completePanel.transform.Find("Exit").GetComponent<Button>().onClick.AddListener(() =>
        {
            // In editor or hangar mode the whole application quits; otherwise the player returns
            // to the main page.
            if (PlaneDataManager.Instance.isEditorMode || PlaneDataManager.Instance.isHangerMode)
            {
                Application.Quit();
            }
            else
            {
                Time.timeScale = 1f;
                SceneLoader.Instance.LoadScene(SceneEnum.MainPage, GetImageIndexBySceneIndex(1));
            }
        });

        // ========== 练习模式倒计时初始化 ==========
        if (NetworkManager.isContest && netManager != null && netManager.practiceSettings != null && netManager.practiceSettings.time > 0)
        {
            InitializeContestTimer();
        }
        else if (ContestTimerPanel != null)
        {
            // Without a timed contest the timer panel and submit button are hidden, each only if
            // assigned.
            ContestTimerPanel.SetActive(false);
            if (ContestSubmitBtn != null) ContestSubmitBtn.gameObject.SetActive(false);
        }

        // Per-flight measurement state is reset here: pause flag, timer (total 0, countdown 3),
        // engine label, distance, climb and landing values.
        runPauseOnce = false;
        startCTime = false;
        totalTime = 0f;
        countDownTime = 3f;
        enginePower = "";

        //飞行 距离
        getflyDistanceOnce = false;

        airCraftStandHighPoint = airCraft.transform.position.y;

        //初始起跑线
        airCraftStartLine = airCraft.transform.position.x;

        //飞行的水平距离
        flightLevel = 0;

        culaClimb = false;

        climbTime = 0;

        recordClimbDistance = 0;

        landingTime = 0;

        landingSpeed = 0;

        culaLanding = false;

        // The aircraft's Rigidbody is cached here for the start handler and physics; its mass is
        // taken from the plane's totalWeight when both exist.
        rigidbody = airCraft.GetComponent<Rigidbody>();
        // 设置飞机质量等于总重量
        if (rigidbody != null && PlaneDataManager.Instance != null)
        {
            rigidbody.mass = PlaneDataManager.Instance._PlaneData.totalWeight;
        }

        //失败2
        failurePanel.transform.Find("SaveToHanger").GetComponent<Button>().onClick.AddListener(() =>
        {
            // Same as the complete panel's save: restore normal time, then open the name panel.
            Time.timeScale = 1f;
            UIRoot.Find("PlaneNamePanelbg").gameObject.SetActive(true);
        });

        failurePanel.transform.Find("BackToEditor").GetComponent<Button>().onClick.AddListener(() =>
        {
            UIRoot.Find("Loadingbg").gameObject.SetActive(true);
            Time.timeScale = 1f;
            PlaneDataManager.Instance.isBackToEditor = true;
            // Loads by build index 2 rather than by scene name, so this depends on the build
            // order.
            SceneManager.LoadScene(2);
        });


        failurePanel.transform.Find("Exit").GetComponent<Button>().onClick.AddListener(() =>
        {
            // Mirrors the complete panel's Exit: quit in editor or hangar mode, otherwise go to
            // the main page.
            if (PlaneDataManager.Instance.isEditorMode || PlaneDataManager.Instance.isHangerMode)
            {
                Application.Quit();
            }
            else
            {
                Time.timeScale = 1f;
                SceneLoader.Instance.LoadScene(SceneEnum.MainPage, GetImageIndexBySceneIndex(1));
            }

        });

        if (PlaneDataManager.Instance != null)
        {
            // thrustType 0–3 selects the low, medium, high or highest coefficient. It is written
            // both to the physics component and back into the shared plane data so both agree. Any
            // other value changes neither thrust nor PowerText.
            if (PlaneDataManager.Instance._PlaneData.thrustType == 0)
            {
                PowerText.text = "低功率发动机";
                aircraftPhysics.thrust = lowPowerCoef;
                PlaneDataManager.Instance._PlaneData.thrust = lowPowerCoef;
            }
            else if (PlaneDataManager.Instance._PlaneData.thrustType == 1)
            {
                PowerText.text = "中功率发动机";
                aircraftPhysics.thrust = mediumPowerCoef;
                PlaneDataManager.Instance._PlaneData.thrust = mediumPowerCoef;
            }
            else if (PlaneDataManager.Instance._PlaneData.thrustType == 2)
            {
                PowerText.text = "高功率发动机";
                aircraftPhysics.thrust = highPowerCoef;
                PlaneDataManager.Instance._PlaneData.thrust = highPowerCoef;
            }
            else if (PlaneDataManager.Instance._PlaneData.thrustType == 3)
            {
                PowerText.text = "极高功率发动机";
                aircraftPhysics.thrust = highestPowerCoef;
                PlaneDataManager.Instance._PlaneData.thrust = highestPowerCoef;
            }
        }
        // The if has no braces and covers only the next if/else, so with no PlaneDataManager
        // neither the hide nor the show call runs.
        if (PlaneDataManager.Instance != null)
            if ((PlaneDataManager.Instance.isFromHanger || PlaneDataManager.Instance.isFromnNewHanger) && !PlaneDataManager.Instance.isFromEditor || (netManager != null && (netManager.version == 2 || netManager.version == 3) || StaticHolder.projectEnum == ProjectEnum.lorderen))
            {
                hideButtonEditor();

            }
            else
            {
                showButtonEditor();
            }

        // The power bar starts empty.
        PowerValue.fillAmount = 0f;

        // Four 2048×2048 RGBA32 textures without mipmaps. SetPixels expects 2048×2048 = 4,194,304
        // colours, so each source texture must match that size.
        TexturesList[0] = new Texture2D(2048, 2048, TextureFormat.RGBA32, false);
        TexturesList[1] = new Texture2D(2048, 2048, TextureFormat.RGBA32, false);
        TexturesList[2] = new Texture2D(2048, 2048, TextureFormat.RGBA32, false);
        TexturesList[3] = new Texture2D(2048, 2048, TextureFormat.RGBA32, false);
        if (PlaneDataManager.Instance != null)
        {
            TexturesList[0].SetPixels(PlaneDataManager.Instance.planeTexture01.GetPixels());
            // Apply uploads the copied pixels to the GPU; without it the mesh would show the blank
            // texture.
            TexturesList[0].Apply();
            TexturesList[1].SetPixels(PlaneDataManager.Instance.planeTexture02.GetPixels());
            TexturesList[1].Apply();
            TexturesList[2].SetPixels(PlaneDataManager.Instance.planeTexture03.GetPixels());
            TexturesList[2].Apply();
            TexturesList[3].SetPixels(PlaneDataManager.Instance.planeTexture04.GetPixels());
            TexturesList[3].Apply();

            // With a prototype copy, each texture is also applied to the matching copy; otherwise
            // only the four prototypes get their textures.
            if (planeProtoTypesCopy != null)
            {
                SetMeshTexture(planeProtoTypes[0], TexturesList[0], planeProtoTypesCopy[0]);
                SetMeshTexture(planeProtoTypes[1], TexturesList[1], planeProtoTypesCopy[1]);
                SetMeshTexture(planeProtoTypes[2], TexturesList[2], planeProtoTypesCopy[2]);
                SetMeshTexture(planeProtoTypes[3], TexturesList[3], planeProtoTypesCopy[3]);
            }
            else
            {
                SetMeshTexture(planeProtoTypes[0], TexturesList[0]);
                SetMeshTexture(planeProtoTypes[1], TexturesList[1]);
                SetMeshTexture(planeProtoTypes[2], TexturesList[2]);
                SetMeshTexture(planeProtoTypes[3], TexturesList[3]);
            }
        }
        else
        {
            // With no data manager, the four texture paths from _PlaneData are prefixed with a
            // fixed API root and loaded into slots 0–3.
            if (_PlaneData != null)
            {
                string ApiRoot = "https://editor.example/dev-api";
                LoadTexture(ApiRoot + _PlaneData.planeTexture01, 0);
                LoadTexture(ApiRoot + _PlaneData.planeTexture02, 1);
                LoadTexture(ApiRoot + _PlaneData.planeTexture03, 2);
                LoadTexture(ApiRoot + _PlaneData.planeTexture04, 3);
            }
        }

        // The countdown panel starts hidden, and both zhinengTiFen buttons start non-interactive.
        countDownPanel.SetActive(false);
        zhinengTiFenButton.interactable = false;
        zhinengTiFenButtonB.interactable = false;

    }
}
