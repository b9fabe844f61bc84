/*
 * Sets up the aircraft assembly editor when the scene starts, by wiring every button to its
 * handler once. When a contest has a positive time limit, it starts a countdown; otherwise it
 * hides the timer panel. Part-select buttons point the shared transform handle `rth` at one part
 * and decide which move, rotate and scale controls are enabled. Library buttons toggle one part
 * library at a time, and in harder contest modes they instead pick a random part variant. Finish
 * either checks the assembly and lists every problem, or moves on to landing-gear setup, where
 * test-flight, drive and restore flows read and write `PlaneDataManager` data and the four paint
 * textures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using Newtonsoft.Json;
using UnityEngine.Events;
using RuntimeHandle;
using DG.Tweening;
using UnityEngine.EventSystems;

public partial class MainEditorScript : MonoBehaviour
{
    private void Start()
    {

        // The null-conditional calls let this print run even when `netManager` or its practice
        // settings are missing; a null part simply adds nothing to the string.
        print(NetworkManager.isContest.ToString() + "---" + netManager?.practiceSettings?.ToString() + "---" + netManager?.practiceSettings?.time.ToString());

        // All four conditions must hold, and `&&` short-circuits, so `practiceSettings` is never
        // read when `netManager` is null. A time of 0 or less, or missing settings, falls through
        // to hiding the panel.
        if (NetworkManager.isContest && netManager != null && netManager.practiceSettings != null	&& netManager.practiceSettings.time > 0)
        {
            // 如果是比赛模式，初始化倒计时
            InitializeContestTimer();
        }
        else
        {
            // 如果不是比赛模式，或者没有设置时间，则隐藏倒计时面板
            if (ContestTimerPanel != null)
            {
                ContestTimerPanel.SetActive(false);
            }
        }
        // Starts with no pending part name. The receverButton handler passes this name to
        // `TakeBackPart` and then empties it again, so a stored name is used by one click only.
        take_back_part_name = "";
        Rect rect = new Rect(new Vector2(0, 0), new Vector2(1920, 1080));
        InitColorButtons();

        // Undo and redo are handled by the `RecordEditor` component, fetched at click time, so it
        // must be attached to this same GameObject.
        UndoButton.onClick.AddListener(() => {
            transform.GetComponent<RecordEditor>().UndoStep();
        });

        RedoButton.onClick.AddListener(() => {
            transform.GetComponent<RecordEditor>().RedoStep();

        });

        // This button does not clear anything itself. It opens the SelectClear confirmation over
        // the BGPanelbg backdrop, and the OK and Cancel handlers below do the work and hide both
        // panels.
        ClearStepsButton.onClick.AddListener(() => {
            UIroot.Find("SelectClear").gameObject.SetActive(true);
            UIroot.Find("BGPanelbg").gameObject.SetActive(true);
        });

        // Returns the part named in `take_back_part_name`, then clears the name so a second click
        // does not repeat the same return.
        UIroot.Find("receverButton").GetComponent<Button>().onClick.AddListener(() => {
            TakeBackPart(take_back_part_name);
            take_back_part_name = "";
        });

        // 清除操作的确认按钮
        UIroot.Find("SelectClear").Find("OKButton").GetComponent<Button>().onClick.AddListener(() => {
            // Full reset. Part indices, module indices and floor-distance tips are reset first,
            // then the handle is hidden and the `RecordEditor` step history is cleared.
            RefreshPartsIndex();
            InitModuleIndex();
            floorBox.gameObject.GetComponent<CheckToCloseFloor>().ResetTips();

            rth.gameObject.SetActive(false);
            transform.GetComponent<RecordEditor>().ResetSteps();

            // Each of the five attachable parts is reset the same way: it is hidden, its name
            // string is passed to `CollisionLimitation.recevepart`, and its ready and angle-error
            // flags on the body's `CheckObjTouch` are set to false, so no earlier connection state
            // carries over.
            PlaneBody.gameObject.SetActive(false);
            LeftWing.gameObject.SetActive(false);
            PlaneBody.GetComponent<CollisionLimitation>().recevepart("左机翼");
            PlaneBody.GetComponent<CheckObjTouch>().isLeftWingReady = false;
            PlaneBody.GetComponent<CheckObjTouch>().isLeftWingAngleError = false;

            RightWing.gameObject.SetActive(false);
            PlaneBody.GetComponent<CollisionLimitation>().recevepart("右机翼");
            PlaneBody.GetComponent<CheckObjTouch>().isRightWingReady = false;
            PlaneBody.GetComponent<CheckObjTouch>().isRightWingAngleError = false;

            Tail_H_L.gameObject.SetActive(false);
            PlaneBody.GetComponent<CollisionLimitation>().recevepart("左尾翼");
            PlaneBody.GetComponent<CheckObjTouch>().isTailHLReady = false;
            PlaneBody.GetComponent<CheckObjTouch>().isTailHLAngleError = false;

            Tail_H_R.gameObject.SetActive(false);
            PlaneBody.GetComponent<CollisionLimitation>().recevepart("右尾翼");
            PlaneBody.GetComponent<CheckObjTouch>().isTailHRReady = false;
            PlaneBody.GetComponent<CheckObjTouch>().isTailHRAngleError = false;

            Tail_V.gameObject.SetActive(false);
            PlaneBody.GetComponent<CollisionLimitation>().recevepart("垂直尾翼");
            PlaneBody.GetComponent<CheckObjTouch>().isTailVReady = false;
            PlaneBody.GetComponent<CheckObjTouch>().isTailVAngleError = false;

            // The engine is hidden both on the shared `ThrustObj` and on every prototype in
            // `planeProtoTypes`.
            ThrustObj.gameObject.SetActive(false);
            for (int i = 0; i < planeProtoTypes.Count; i++)
            {
                planeProtoTypes[i].ThrustObj.gameObject.SetActive(false);
            }

            // Paint reset. All four restore textures are read before any write. Each one's pixels
            // are copied into the matching working texture, which is then applied to the prototype
            // at the same index. Indices 0–3 are hard-coded, so `ColorRestoreTexturesList`,
            // `TexturesList` and `planeProtoTypes` each need at least four entries, or this throws
            // an index-out-of-range exception.
            Color[] colors1 = ColorRestoreTexturesList[0].GetPixels();
            Color[] colors2 = ColorRestoreTexturesList[1].GetPixels();
            Color[] colors3 = ColorRestoreTexturesList[2].GetPixels();
            Color[] colors4 = ColorRestoreTexturesList[3].GetPixels();
            print("222");

            SetTexture2DToColor(colors1, TexturesList[0]);
            SetTexture2DToColor(colors2, TexturesList[1]);
            SetTexture2DToColor(colors3, TexturesList[2]);
            SetTexture2DToColor(colors4, TexturesList[3]);

            SetMeshTexture(planeProtoTypes[0], TexturesList[0]);
            SetMeshTexture(planeProtoTypes[1], TexturesList[1]);
            SetMeshTexture(planeProtoTypes[2], TexturesList[2]);
            SetMeshTexture(planeProtoTypes[3], TexturesList[3]);

            // Closes the confirmation, its backdrop and all three connection and floor tips, so no
            // warning from the old assembly stays on screen.
            UIroot.Find("SelectClear").gameObject.SetActive(false);
            UIroot.Find("BGPanelbg").gameObject.SetActive(false);
            UIroot.Find("PartConnetTip").gameObject.SetActive(false);
            UIroot.Find("PartConnetAngleErrorTip").gameObject.SetActive(false);
            UIroot.Find("PartToCloseFloorTip").gameObject.SetActive(false);
        });


        // Cancel only closes the dialog and backdrop; parts, flags and paint stay as they were.
        UIroot.Find("SelectClear").Find("CancelButton").GetComponent<Button>().onClick.AddListener(() => {
            UIroot.Find("SelectClear").gameObject.SetActive(false);
            UIroot.Find("BGPanelbg").gameObject.SetActive(false);
        });

        // Paint undo and redo use a separate history in `RecordColor`, apart from the
        // `RecordEditor` assembly steps.
        UndoColorButton.onClick.AddListener(() => {
            transform.GetComponent<RecordColor>().UndoStep();

        });

        RedoColorButton.onClick.AddListener(() => {
            transform.GetComponent<RecordColor>().RedoStep();

        });

        // Opens the paint-clear confirmation. Unlike the assembly clear, it does not show the
        // BGPanelbg backdrop.
        ClearColorButton.onClick.AddListener(() => {
            UIroot.Find("SelectColorClear").gameObject.SetActive(true);

        });

        // 清除涂色操作的确认按钮
        UIroot.Find("SelectColorClear").Find("OKButton").GetComponent<Button>().onClick.AddListener(() => {
            // Same texture restore as in the full clear, but parts, connection flags and step
            // history are left alone, so only the paint is lost.
            Color[] colors1 = ColorRestoreTexturesList[0].GetPixels();
            Color[] colors2 = ColorRestoreTexturesList[1].GetPixels();
            Color[] colors3 = ColorRestoreTexturesList[2].GetPixels();
            Color[] colors4 = ColorRestoreTexturesList[3].GetPixels();
            print("333");
            SetTexture2DToColor(colors1, TexturesList[0]);
            SetTexture2DToColor(colors2, TexturesList[1]);
            SetTexture2DToColor(colors3, TexturesList[2]);
            SetTexture2DToColor(colors4, TexturesList[3]);

            SetMeshTexture(planeProtoTypes[0], TexturesList[0]);
            SetMeshTexture(planeProtoTypes[1], TexturesList[1]);
            SetMeshTexture(planeProtoTypes[2], TexturesList[2]);
            SetMeshTexture(planeProtoTypes[3], TexturesList[3]);

            UIroot.Find("SelectColorClear").gameObject.SetActive(false);
        });


        UIroot.Find("SelectColorClear").Find("CancelButton").GetComponent<Button>().onClick.AddListener(() => {
            UIroot.Find("SelectColorClear").gameObject.SetActive(false);
        });

        // Closing the tips panel returns to the assembly view and puts back the assembly title.
        TipsPanel.transform.Find("Button").GetComponent<Button>().onClick.AddListener(() => {
            titleText.text = "飞机拼装";
            TipsPanel.SetActive(false);
            UIroot.Find("Editor").gameObject.SetActive(true);
        });

        // NormalModelBtn and ReturnButton1 both leave paint mode through `ExitDrawModel`.
        NormalModelBtn.onClick.AddListener(() => {

            ExitDrawModel();
        });

        ReturnButton1.onClick.AddListener(() => {
            ExitDrawModel();
        });


        DrawModelBtn.onClick.AddListener(() => {
            EnterDrawModel();

        });

        // Selecting the body highlights it, shows the handle and targets the body. Only its
        // outline stays on, because `CloseAllOutline` runs before its own outline is enabled.
        PlaneBodyBtn.onClick.AddListener(() => {
            HighLightPlaneBth("机身");
            rth.transform.gameObject.SetActive(true);


            // The axes are always XYZ. The space is WORLD when the handle is in position mode and
            // LOCAL for any other handle type, so moves follow world axes while other edits follow
            // the body's own axes.
            if (rth.type == HandleType.POSITION)
            {
                rth.axes = HandleAxes.XYZ;
                rth.space = HandleSpace.WORLD;
            }
            else
            {
                rth.axes = HandleAxes.XYZ;
                rth.space = HandleSpace.LOCAL;
            }
            rth.target = PlaneBody;
            CloseAllOutline();
            PlaneBody.GetComponent<Outline>().enabled = true;
            // Switches to position editing, the same call `MoveBtn` makes. The rotate button for
            // the body is disabled just below, so position editing is where the body's selection
            // starts.
            PositionEditorState();

            RotateBtn.interactable = false;
            MoveBtn.interactable = true;

            // 判断是否为比赛模式，如果是比赛模式并且类型是普通或困难，则禁用缩放按钮
            if (NetworkManager.isContest && netManager != null && netManager.practiceSettings != null)
            {
                string mode = netManager.practiceSettings.mode;
                if (mode == "普通" || mode == "困难")
                {
                    ScaleBtn.interactable = false;
                }
                else
                {
                    ScaleBtn.interactable = true;
                }
            }
            else
            {
                ScaleBtn.interactable = true;
            }

            // Shows all six parameter rows, which Finish and ThrustBtn1 may have hidden earlier.
            ParameterPanel.transform.Find("backg").gameObject.SetActive(true);
            ParameterPanel.transform.Find("backg1").gameObject.SetActive(true);
            ParameterPanel.transform.Find("backg2").gameObject.SetActive(true);
            ParameterPanel.transform.Find("pos").gameObject.SetActive(true);
            ParameterPanel.transform.Find("rot").gameObject.SetActive(true);
            ParameterPanel.transform.Find("sca").gameObject.SetActive(true);

        });

        // The wing and tail buttons share one pattern. They retarget the handle, set XYZ axes and
        // enable all three transform buttons without any contest check. Unlike the body button,
        // they leave the handle space and the current edit mode unchanged.
        LeftWingBtn.onClick.AddListener(() => {
            HighLightPlaneBth("左机翼");
            rth.transform.gameObject.SetActive(true);
            rth.target = LeftWing;
            rth.axes = HandleAxes.XYZ;

            CloseAllOutline();
            LeftWing.GetComponent<Outline>().enabled = true;
            RotateBtn.interactable = true;
            MoveBtn.interactable = true;
            ScaleBtn.interactable = true;
            ParameterPanel.transform.Find("backg").gameObject.SetActive(true);
            ParameterPanel.transform.Find("backg1").gameObject.SetActive(true);
            ParameterPanel.transform.Find("backg2").gameObject.SetActive(true);
            ParameterPanel.transform.Find("pos").gameObject.SetActive(true);
            ParameterPanel.transform.Find("rot").gameObject.SetActive(true);
            ParameterPanel.transform.Find("sca").gameObject.SetActive(true);
        });

        // Same as the left-wing handler, for `RightWing`.
        RightWinBtn.onClick.AddListener(() => {
            HighLightPlaneBth("右机翼");
            rth.transform.gameObject.SetActive(true);
            rth.target = RightWing;
            rth.axes = HandleAxes.XYZ;

            CloseAllOutline();
            RightWing.GetComponent<Outline>().enabled = true;
            RotateBtn.interactable = true;
            MoveBtn.interactable = true;
            ScaleBtn.interactable = true;
            ParameterPanel.transform.Find("backg").gameObject.SetActive(true);
            ParameterPanel.transform.Find("backg1").gameObject.SetActive(true);
            ParameterPanel.transform.Find("backg2").gameObject.SetActive(true);
            ParameterPanel.transform.Find("pos").gameObject.SetActive(true);
            ParameterPanel.transform.Find("rot").gameObject.SetActive(true);
            ParameterPanel.transform.Find("sca").gameObject.SetActive(true);
        });

        // Same pattern, for the left horizontal tail `Tail_H_L`.
        Tail_H_LBtn.onClick.AddListener(() => {
            HighLightPlaneBth("左尾翼");
            rth.transform.gameObject.SetActive(true);
            rth.target = Tail_H_L;
            rth.axes = HandleAxes.XYZ;

            CloseAllOutline();
            Tail_H_L.GetComponent<Outline>().enabled = true;
            RotateBtn.interactable = true;
            MoveBtn.interactable = true;
            ScaleBtn.interactable = true;
            ParameterPanel.transform.Find("backg").gameObject.SetActive(true);
            ParameterPanel.transform.Find("backg1").gameObject.SetActive(true);
            ParameterPanel.transform.Find("backg2").gameObject.SetActive(true);
            ParameterPanel.transform.Find("pos").gameObject.SetActive(true);
            ParameterPanel.transform.Find("rot").gameObject.SetActive(true);
            ParameterPanel.transform.Find("sca").gameObject.SetActive(true);

        });

        // Same pattern, for the right horizontal tail `Tail_H_R`.
        Tail_H_RBtn.onClick.AddListener(() => {
            HighLightPlaneBth("右尾翼");
            rth.transform.gameObject.SetActive(true);
            rth.target = Tail_H_R;
            rth.axes = HandleAxes.XYZ;

            CloseAllOutline();
            Tail_H_R.GetComponent<Outline>().enabled = true;
            RotateBtn.interactable = true;
            MoveBtn.interactable = true;
            ScaleBtn.interactable = true;
            ParameterPanel.transform.Find("backg").gameObject.SetActive(true);
            ParameterPanel.transform.Find("backg1").gameObject.SetActive(true);
            ParameterPanel.transform.Find("backg2").gameObject.SetActive(true);
            ParameterPanel.transform.Find("pos").gameObject.SetActive(true);
            ParameterPanel.transform.Find("rot").gameObject.SetActive(true);
            ParameterPanel.transform.Find("sca").gameObject.SetActive(true);
        });

        // Same pattern, for the vertical tail `Tail_V`.
        Tail_VBtn.onClick.AddListener(() => {
            HighLightPlaneBth("垂直尾翼");
            rth.transform.gameObject.SetActive(true);
            rth.target = Tail_V;
            rth.axes = HandleAxes.XYZ;

            CloseAllOutline();
            Tail_V.GetComponent<Outline>().enabled = true;
            RotateBtn.interactable = true;
            MoveBtn.interactable = true;
            ScaleBtn.interactable = true;
            ParameterPanel.transform.Find("backg").gameObject.SetActive(true);
            ParameterPanel.transform.Find("backg1").gameObject.SetActive(true);
            ParameterPanel.transform.Find("backg2").gameObject.SetActive(true);
            ParameterPanel.transform.Find("pos").gameObject.SetActive(true);
            ParameterPanel.transform.Find("rot").gameObject.SetActive(true);
            ParameterPanel.transform.Find("sca").gameObject.SetActive(true);

        });

        // Turns on the engine outline without calling `CloseAllOutline`. The engine library is a
        // toggle: if it is open, it is closed; otherwise the other six libraries are closed first,
        // so only one library is ever open from here.
        ThrustBtn.onClick.AddListener(() => {
            HighLightPlaneBth("螺旋桨");
            ThrustObj.GetComponent<Outline>().enabled = true;
            _AudioSource.PlayOneShot(AudioClips[0]);
            if (UIroot.Find("Editor").Find("发动机库").gameObject.activeSelf)
            {
                UIroot.Find("Editor").Find("发动机库").gameObject.SetActive(false);
            }
            else
            {
                UIroot.Find("Editor").Find("机身库").gameObject.SetActive(false);
                UIroot.Find("Editor").Find("左机翼库").gameObject.SetActive(false);
                UIroot.Find("Editor").Find("右机翼库").gameObject.SetActive(false);
                UIroot.Find("Editor").Find("左尾翼库").gameObject.SetActive(false);
                UIroot.Find("Editor").Find("右尾翼库").gameObject.SetActive(false);
                UIroot.Find("Editor").Find("垂尾库").gameObject.SetActive(false);

                UIroot.Find("Editor").Find("发动机库").gameObject.SetActive(true);

            }


        });

        // Engine selection. The handle ends up inactive but still targeting `ThrustObj`, all three
        // transform buttons are disabled, and every parameter row is hidden. The engine therefore
        // cannot be moved, rotated or scaled through the handle.
        ThrustBtn1.onClick.AddListener(() => {
            HighLightPlaneBth("螺旋桨");
            CloseAllOutline();
            ThrustObj.GetComponent<Outline>().enabled = true;
            rth.transform.gameObject.SetActive(true);
            rth.target = ThrustObj;
            rth.gameObject.SetActive(false);
            RotateBtn.interactable = false;
            MoveBtn.interactable = false;
            ScaleBtn.interactable = false;
            ParameterPanel.transform.Find("backg").gameObject.SetActive(false);
            ParameterPanel.transform.Find("backg1").gameObject.SetActive(false);
            ParameterPanel.transform.Find("backg2").gameObject.SetActive(false);
            ParameterPanel.transform.Find("pos").gameObject.SetActive(false);
            ParameterPanel.transform.Find("rot").gameObject.SetActive(false);
            ParameterPanel.transform.Find("sca").gameObject.SetActive(false);


        });

        // Leaving the editor always goes through the SelectBacktoweilan confirmation first.
        CloseButton.onClick.AddListener(() => {
            UIroot.Find("SelectBacktoweilan").gameObject.SetActive(true);

        });

        // The hangar to return to depends on `isFromnNewHanger`: it is MyLocalHanger with the
        // loading image for scene index 5, or MyHanger with index 3. Both branches clear
        // `isFromEditor` and restore the default cursor.
        returnBt.onClick.AddListener(() =>
        {
            if (PlaneDataManager.Instance.isFromnNewHanger == true)
            {
                PlaneDataManager.Instance.isFromEditor = false;
                SceneLoader.Instance.LoadScene(SceneEnum.MyLocalHanger, GetImageIndexBySceneIndex(5));
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            }
            else
            {
                PlaneDataManager.Instance.isFromEditor = false;
                SceneLoader.Instance.LoadScene(SceneEnum.MyHanger, GetImageIndexBySceneIndex(3));
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            }
            
        });

        // In editor mode, confirming quits the application. Otherwise it loads MainPage and, in a
        // contest, destroys the timer singleton so the countdown does not outlive the editor.
        UIroot.Find("SelectBacktoweilan").Find("OKButton").GetComponent<Button>().onClick.AddListener(() => {

            if (PlaneDataManager.Instance.isEditorMode == true)
            {
                Application.Quit();
            }
            else
            {
                PlaneDataManager.Instance.isFromEditor = false;
                SceneLoader.Instance.LoadScene(SceneEnum.MainPage, GetImageIndexBySceneIndex(1));
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
                if (NetworkManager.isContest && ContestTimerManager.Instance != null)
                {
                    ContestTimerManager.Instance.DestroyInstance();
                }


            }
        });

        UIroot.Find("SelectBacktoweilan").Find("CancelButton").GetComponent<Button>().onClick.AddListener(() => {
            UIroot.Find("SelectBacktoweilan").gameObject.SetActive(false);
        });

        // These three buttons switch the handle's edit mode; whether each one can be clicked is
        // set by the part-select handlers above.
        MoveBtn.onClick.AddListener(() =>
        {
            PositionEditorState();
        });

        RotateBtn.onClick.AddListener(() =>
        {
            RotationEditorState();
        });

        ScaleBtn.onClick.AddListener(() =>
        {
            ScaleEditorState();
        });

        // Resets the local rotation of whatever `rth.target` last pointed at, including the engine
        // set by ThrustBtn1 while the handle is hidden.
        ToZeroBtn.onClick.AddListener(() =>
        {
            rth.target.localRotation = Quaternion.Euler(0f, 0f, 0f);
        });

        UIroot.Find("SelectEdit").Find("OKButton").GetComponent<Button>().onClick.AddListener(() => {
            // Stores `sphere` relative to the body, measured from a fixed height of 0.9 instead of
            // the body's own y. Example: sphere at (1, 1.2, 3) and body at (0.5, 5, 2) give Gpos
            // (0.5, 0.3, 1).
            PlaneDataManager.Instance._PlaneData.Gpos = sphere.transform.position - new Vector3(PlaneBody.position.x, 0.9f, PlaneBody.position.z);

            LoadTestScene();
            UIroot.Find("SelectEdit").gameObject.SetActive(false);
        });

        // The drive option is hidden in contests and in the sky project. The listener below is
        // added in every case, so it only runs where the button is visible.
        Button DriveButton = UIroot.Find("SelectEdit").Find("DriveButton").GetComponent<Button>();
        if (NetworkManager.isContest || StaticHolder.projectEnum == ProjectEnum.sky)
        {
            DriveButton.gameObject.SetActive(false);
        }
        else
        {
            DriveButton.gameObject.SetActive(true);

        }

        // `TransferAirplaneParameter` runs before serialization, so the saved JSON includes
        // whatever it writes into `_PlaneData`. The four textures are then encoded to PNG and
        // passed in fixed order 0–3 to `SaveToAircraftTexture`, before the flags are set and
        // SelectMenu2D is loaded.
        DriveButton.onClick.AddListener(() => {
            UIroot.Find("SelectEdit").gameObject.SetActive(false);
            TransferAirplaneParameter();
            string PlaneData1 = JsonConvert.SerializeObject(PlaneDataManager.Instance._PlaneData, new UnityTypeConverter());
            PlaneDataSaveForFly.SaveToCurrentAircraft(PlaneData1);
            byte[] Mainbytes = TexturesList[0].EncodeToPNG();
            byte[] Threebytes = TexturesList[1].EncodeToPNG();
            byte[] Fivebytes = TexturesList[2].EncodeToPNG();
            byte[] Sixbytes = TexturesList[3].EncodeToPNG();

            PlaneDataSaveForFly.SaveToAircraftTexture(Mainbytes, Threebytes, Fivebytes, Sixbytes);

            StaticHolder.isEditorToFly = true;
            SceneLoader.Instance.LoadScene(SceneEnum.SelectMenu2D, GetImageIndexBySceneIndex(0));
            StaticHolder.isClearRaceInformation = true;

        });

        // Goes back from landing-gear setup to assembly. It puts the part colliders back to
        // non-trigger (Finish made them trigger and convex), restores the plane objects and
        // removes the poles.
        ReturnButton2.onClick.AddListener(() =>
        {
            SelectPowerPanel.SetActive(false);
            UIroot.Find("Editor").gameObject.SetActive(true);
            UIroot.Find("SelectEdit").gameObject.SetActive(false);
            for (int i = 0; i < meshColliders.Count; i++)
            {
                meshColliders[i].isTrigger = false;
            }
            titleText.text = "飞机拼装";
            ReturnButton2.gameObject.SetActive(true);

            RestorePlanesObj();
            ClearPole();
        });

        UIroot.Find("SelectEdit").Find("CancelButton").GetComponent<Button>().onClick.AddListener(() => {
            // Same return as ReturnButton2. In addition, it re-enables the MeshColliders on the
            // five attachable parts that Finish turned off.
            SelectPowerPanel.SetActive(false);
            UIroot.Find("Editor").gameObject.SetActive(true);
            UIroot.Find("SelectEdit").gameObject.SetActive(false);
            for (int i = 0; i < meshColliders.Count; i++)
            {
                meshColliders[i].isTrigger = false;
            }


            LeftWing.GetComponent<MeshCollider>().enabled = true;
            RightWing.GetComponent<MeshCollider>().enabled = true;
            Tail_H_L.GetComponent<MeshCollider>().enabled = true;
            Tail_H_R.GetComponent<MeshCollider>().enabled = true;
            Tail_V.GetComponent<MeshCollider>().enabled = true;


            titleText.text = "飞机拼装";
            ReturnButton2.gameObject.SetActive(true);

            RestorePlanesObj();
            ClearPole();

        });

        UIroot.Find("SelectRestorePart").Find("OKButton").GetComponent<Button>().onClick.AddListener(() => {

            // Restores the last auto-saved plane. `File.ReadAllText` throws if tempdata.txt is
            // missing from StreamingAssets. The data is rounded by `RoundPlaneData` before
            // `InitReEditorPlane` rebuilds the plane from it.
            string json = File.ReadAllText(Application.streamingAssetsPath + "/tempdata.txt");
            PlaneDataManager.Instance._PlaneData = JsonConvert.DeserializeObject<PlaneData>(json);
            PlaneDataManager.RoundPlaneData(PlaneDataManager.Instance._PlaneData);
            InitReEditorPlane(PlaneDataManager.Instance._PlaneData);
            UIroot.Find("SelectRestorePart").gameObject.SetActive(false);

            CheckColorTemp();

            // Outside a hangar session, the four textures are uploaded when `netManager` exists,
            // `SetTempData` starts auto-saving 5 s from now and every 10 s after that, and
            // `SetColorTemp` runs once after 1 s. These calls use `Invoke` by method name, so the
            // names must match methods on this class.
            if (PlaneDataManager.Instance.isFromHanger == false)
            {
                if (netManager != null)
                {
                    netManager.UpLoadTexture(TexturesList[0], 0);
                    netManager.UpLoadTexture(TexturesList[1], 1);
                    netManager.UpLoadTexture(TexturesList[2], 2);
                    netManager.UpLoadTexture(TexturesList[3], 3);
                }


                InvokeRepeating("SetTempData", 5f, 10f);
                Invoke("SetColorTemp", 1f);
            }

        });

        UIroot.Find("SelectRestorePart").Find("CancelButton").GetComponent<Button>().onClick.AddListener(() => {
            // Declining the restore clears the temp data, but auto-saving still starts outside
            // hangar sessions, so a new temp file is written later.
            ClearTempData();
            UIroot.Find("SelectRestorePart").gameObject.SetActive(false);
            if (PlaneDataManager.Instance.isFromHanger == false)
            {
                InvokeRepeating("SetTempData", 5f, 10f);
            }
        });

        FinishBtn.onClick.AddListener(() =>
        {
            // `isFinish` decides the branch. When true, the editor moves into landing-gear setup;
            // when false, it only builds and shows a message listing every problem found.
            if (isFinish == true)
            {
                titleText.text = "配置起落架";
                ReturnButton2.gameObject.SetActive(true);
                floorBox.SetActive(false);
                Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);

                // In landing-gear setup, only backg1 and the sca row of the parameter panel stay
                // visible.
                ParameterPanel.transform.Find("backg").gameObject.SetActive(false);
                ParameterPanel.transform.Find("backg1").gameObject.SetActive(true);
                ParameterPanel.transform.Find("backg2").gameObject.SetActive(false);
                ParameterPanel.transform.Find("pos").gameObject.SetActive(false);
                ParameterPanel.transform.Find("rot").gameObject.SetActive(false);
                ParameterPanel.transform.Find("sca").gameObject.SetActive(true);

                CloseAllOutline();
                // Each wing's "point" child gets CubeJ's local x and y, and a z of a quarter of
                // the mesh depth of the wing's child(1).child(0). Example: bounds size.z 2.0 gives
                // z = 0.5.
                LeftWing.Find("point").transform.localPosition = new Vector3(LeftWing.transform.Find("CubeJ").localPosition.x, LeftWing.transform.Find("CubeJ").localPosition.y, LeftWing.transform.GetChild(1).GetChild(0).GetComponent<MeshFilter>().mesh.bounds.size.z * 1f / 4f);
                RightWing.Find("point").transform.localPosition = new Vector3(RightWing.transform.Find("CubeJ").localPosition.x, RightWing.transform.Find("CubeJ").localPosition.y, RightWing.transform.GetChild(1).GetChild(0).GetComponent<MeshFilter>().mesh.bounds.size.z * 1f / 4f);

                // The colliders on the five attachable parts are turned off for landing-gear
                // setup; the SelectEdit Cancel handler turns them back on.
                LeftWing.GetComponent<MeshCollider>().enabled = false;
                RightWing.GetComponent<MeshCollider>().enabled = false;
                Tail_H_L.GetComponent<MeshCollider>().enabled = false;
                Tail_H_R.GetComponent<MeshCollider>().enabled = false;
                Tail_V.GetComponent<MeshCollider>().enabled = false;

                // Poles are adjusted only on the body and wings whose module index resolves to an
                // object, so a missing module does not cause a null lookup of its CubeJ.
                if (GetObjectTransform(moduleIndex.BodyIndex, PlaneUnitType.Body) != null)
                {
                    PlaneBody.Find("CubeJ").GetComponent<CheckTouchDistance>().AujustPole();
                }
                if (GetObjectTransform(moduleIndex.LeftWingIndex, PlaneUnitType.LeftWing) != null)
                {
                    LeftWing.Find("CubeJ").GetComponent<CheckTouchDistance>().AujustPole();
                }
                if (GetObjectTransform(moduleIndex.RightWingIndex, PlaneUnitType.RightWing) != null)
                {
                    RightWing.Find("CubeJ").GetComponent<CheckTouchDistance>().AujustPole();
                }

                // Every collider in `meshColliders` is made convex before being made a trigger.
                // Unity supports trigger MeshColliders only when they are convex, so the order of
                // these two lines matters.
                for (int i = 0; i < meshColliders.Count; i++)
                {
                    meshColliders[i].convex = true;
                    meshColliders[i].isTrigger = true;
                }

                // `UseCamera` runs 0.2 s later, not right away; it is called by name, so the name
                // must match a method on this class.
                Invoke("UseCamera", 0.2f);
                rth.gameObject.SetActive(false);
                UIroot.Find("SelectEdit").gameObject.SetActive(true);
                UIroot.Find("PartToCloseFloorTip").gameObject.SetActive(false);
                UIroot.Find("Editor").gameObject.SetActive(false);

                ShowCenterAndAera();
                // Both weights are shown with two decimals. The stored values are parsed back from
                // the same formatted strings, so the saved data matches what is displayed: a total
                // of 12.3456 is stored as 12.35.
                ParameterPanel.transform.Find("weight").GetComponent<Text>().text = string.Format("质量     飞机 {0}KG  起落架 {1}KG", ShowTotalWeight().ToString("0.00"), ShowPolesWeight().ToString("0.00"));

                PlaneDataManager.Instance._PlaneData.totalWeight = float.Parse(ShowTotalWeight().ToString("0.00"));
                PlaneDataManager.Instance._PlaneData.PolesWeight = float.Parse(ShowPolesWeight().ToString("0.00"));
                ShowTotalParameter();
                if (NetworkManager.isContest == true)
                {
                    SetLocalColor();
                }
                return;

            }
            else
            {
                // Problems are added to one string, one line each, in a fixed order: missing or
                // unready parts, then penetration errors, then parts too close to the floor.
                string message = "";
                // The per-part lines are built only when some part is inactive or
                // `CheckPlaneUnitCompletion` fails. If every part is active and every ready check
                // passes but completion still fails, this block adds no line.
                if (!(PlaneBody.gameObject.activeInHierarchy && LeftWing.gameObject.activeInHierarchy && RightWing.gameObject.activeInHierarchy && Tail_H_L.gameObject.activeInHierarchy && Tail_H_R.gameObject.activeInHierarchy && Tail_V.gameObject.activeInHierarchy && ThrustObj.gameObject.activeInHierarchy && CheckPlaneUnitCompletion()))
                {

                    if (!PlaneBody.gameObject.activeInHierarchy)
                    {
                        message += "机身未连接，请调整后再试。\n";
                    }

                    // Wings and tails are reported when they are inactive or their ready check
                    // fails. The body and engine are reported only when they are inactive.
                    if (!LeftWing.gameObject.activeInHierarchy || !checkLWready())
                    {
                        message += "左机翼未连接，请调整后再试。\n";
                    }

                    if (!RightWing.gameObject.activeInHierarchy || !checkRWready())
                    {
                        message += "右机翼未连接，请调整后再试。\n";
                    }

                    if (!Tail_H_L.gameObject.activeInHierarchy || !checkTHLready())
                    {
                        message += "左尾翼未连接，请调整后再试。\n";
                    }
                    if (!Tail_H_R.gameObject.activeInHierarchy || !checkTHRready())
                    {
                        message += "右尾翼未连接，请调整后再试。\n";
                    }
                    if (!Tail_V.gameObject.activeInHierarchy || !checkTHVready())
                    {
                        message += "垂直尾翼未连接，请调整后再试。\n";
                    }
                    if (!ThrustObj.gameObject.activeInHierarchy)
                    {
                        message += "发动机未连接，请调整后再试。\n";
                    }
                }

                if (isHaveConnectError)
                {
                    // The penetration flags are read from the `CheckThough` component on the
                    // body's first child, so that child must carry it whenever
                    // `isHaveConnectError` is set.
                    CheckThough CheckThough = PlaneBody.GetChild(0).GetComponent<CheckThough>();
                    if (CheckThough.isLeftWingThough)
                    {
                        message += "左机翼连接有误，请调整后再试。\n";
                    }
                    if (CheckThough.isRightWingThough)
                    {
                        message += "右机翼连接有误，请调整后再试。\n";
                    }
                    if (CheckThough.isTailHLThough)
                    {
                        message += "左尾翼连接有误，请调整后再试。\n";
                    }
                    if (CheckThough.isTailHRThough)
                    {
                        message += "右尾翼连接有误，请调整后再试。\n";
                    }
                    if (CheckThough.isTailVThough)
                    {
                        message += "垂直尾翼连接有误，请调整后再试。\n";
                    }
                }

                // The floor warnings apply only when the plane data's `isToCloseFloor` flag is
                // set. Each part's warning then depends on its own flag in `CheckToCloseFloor` on
                // `floorBox`.
                if (PlaneDataManager.Instance._PlaneData.isToCloseFloor == true)
                {
                    if (floorBox.gameObject.GetComponent<CheckToCloseFloor>().isBodyReady == true)
                    {
                        message += "机身距离地面过近，请调整后再试。\n";
                    }

                    if (floorBox.gameObject.GetComponent<CheckToCloseFloor>().isLeftWingReady == true)
                    {
                        message += "左机翼距离地面过近，请调整后再试。\n";
                    }

                    if (floorBox.gameObject.GetComponent<CheckToCloseFloor>().isRightWingReady == true)
                    {
                        message += "右机翼距离地面过近，请调整后再试。\n";
                    }

                    if (floorBox.gameObject.GetComponent<CheckToCloseFloor>().isTailHLReady == true)
                    {
                        message += "左尾翼距离地面过近，请调整后再试。\n";
                    }

                    if (floorBox.gameObject.GetComponent<CheckToCloseFloor>().isTailHRReady == true)
                    {
                        message += "右尾翼距离地面过近，请调整后再试。\n";
                    }

                    if (floorBox.gameObject.GetComponent<CheckToCloseFloor>().isTailVReady == true)
                    {
                        message += "垂直尾翼距离地面过近，请调整后再试。\n";
                    }
                }

                // Every collected problem is shown together in one panel, not one at a time.
                ShowPanelMessage(message);
            }
        });

        SelectPowerPanel.transform.Find("LPButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            // The low-power choice starts the test; the high-power choice instead returns to the
            // assembly view and undoes the landing-gear setup.
            UseLowPowerStartTest();
        });

        SelectPowerPanel.transform.Find("HPButton").GetComponent<Button>().onClick.AddListener(() =>
        {
            UIroot.Find("Editor").gameObject.SetActive(true);
            UIroot.Find("SelectEdit").gameObject.SetActive(false);
            SelectPowerPanel.SetActive(false);
            RestorePlanesObj();
            ClearPole();

        });

        ShowPlaneBodyBtn.onClick.AddListener(() => {
            _AudioSource.PlayOneShot(AudioClips[0]);
            // In any contest mode, the body variant is chosen at random once. `Next(0, 4)` returns
            // a value from 0 to 3, and that value is kept in `randomBodyIndex`, so later clicks
            // show the same body again instead of opening the library.
            if (NetworkManager.isContest == true)
            {
                if (randomBodyIndex == null)
                {
                    System.Random rand = new System.Random();
                    randomBodyIndex = rand.Next(0, 4);
                }
                if (randomBodyIndex != null)
                {
                    ShowPlanePart(randomBodyIndex.Value, PlaneUnitType.Body);

                    rth.axes = HandleAxes.XYZ;
                }
                return;
            }
            else
            {
                // Outside a contest, this is the same one-open-library toggle used by every
                // library button.
                if (UIroot.Find("Editor").Find("机身库").gameObject.activeSelf)
                {
                    UIroot.Find("Editor").Find("机身库").gameObject.SetActive(false);
                    return;
                }
                else
                {
                    UIroot.Find("Editor").Find("左机翼库").gameObject.SetActive(false);
                    UIroot.Find("Editor").Find("右机翼库").gameObject.SetActive(false);
                    UIroot.Find("Editor").Find("左尾翼库").gameObject.SetActive(false);
                    UIroot.Find("Editor").Find("右尾翼库").gameObject.SetActive(false);
                    UIroot.Find("Editor").Find("垂尾库").gameObject.SetActive(false);
                    UIroot.Find("Editor").Find("发动机库").gameObject.SetActive(false);
                    UIroot.Find("Editor").Find("机身库").gameObject.SetActive(true);
                }
            }
        });

        ShowLeftWingBtn.onClick.AddListener(() => {
            _AudioSource.PlayOneShot(AudioClips[0]);
            // `mode` is empty when there is no contest or no settings, so the mode check below
            // fails and the normal library toggle runs. A contest in any mode other than "中等" or
            // "困难" falls through to the library toggle too.
            string mode = NetworkManager.isContest && netManager != null && netManager.practiceSettings != null ? netManager.practiceSettings.mode : "";

            // 判断是否为比赛模式
            if (NetworkManager.isContest == true)
            {
                // 检查是否为中等或困难比赛模式
                if (mode == "中等" || mode == "困难")
                {

                    // The left-wing variant is drawn once and then kept in `randomPartIndices`. If
                    // the right wing already has one, that variant is excluded: with the right
                    // wing at 2, the list is {0, 1, 3}, `Next(0, 3)` picks a position in it, and
                    // that position's value becomes the index.
                    if (!randomPartIndices.ContainsKey(PlaneUnitType.LeftWing))
                    {
                        System.Random rand = new System.Random();
                        int randomIndex;

                        // 如果已有右机翼随机值，则左机翼避免使用相同的种类
                        if (randomPartIndices.ContainsKey(PlaneUnitType.RightWing) &&
                            randomPartIndices[PlaneUnitType.RightWing].HasValue)
                        {
                            // 获取已选择的右机翼种类
                            int excludedIndex = randomPartIndices[PlaneUnitType.RightWing].Value;

                            // 创建包含除了已选种类外的所有可能索引列表
                            List<int> possibleIndices = new List<int>();
                            for (int i = 0; i < 4; i++)
                            {
                                if (i != excludedIndex)
                                {
                                    possibleIndices.Add(i);
                                }
                            }

                            randomIndex = possibleIndices[rand.Next(0, possibleIndices.Count)];
                        }
                        else
                        {
                            // 如果右机翼还没随机到，正常随机即可
                            randomIndex = rand.Next(0, 4);
                        }

                        randomPartIndices[PlaneUnitType.LeftWing] = randomIndex;
                    }

                    if (randomPartIndices[PlaneUnitType.LeftWing] != null)
                    {
                        // Shows the stored variant and sets the handle to XYZ axes; the early
                        // return keeps the library from opening in these contest modes.
                        ShowPlanePart(randomPartIndices[PlaneUnitType.LeftWing].Value, PlaneUnitType.LeftWing);

                        rth.axes = HandleAxes.XYZ;
                    }
                    return;
                }
            }

            if (UIroot.Find("Editor").Find("左机翼库").gameObject.activeSelf)
            {
                UIroot.Find("Editor").Find("左机翼库").gameObject.SetActive(false);
                return;
            }
            else
            {
                UIroot.Find("Editor").Find("机身库").gameObject.SetActive(false);
                UIroot.Find("Editor").Find("右机翼库").gameObject.SetActive(false);
                UIroot.Find("Editor").Find("左尾翼库").gameObject.SetActive(false);
                UIroot.Find("Editor").Find("右尾翼库").gameObject.SetActive(false);
                UIroot.Find("Editor").Find("垂尾库").gameObject.SetActive(false);
                UIroot.Find("Editor").Find("发动机库").gameObject.SetActive(false);
                UIroot.Find("Editor").Find("左机翼库").gameObject.SetActive(true);
            }
        });

        // Mirror of the left-wing handler. Whichever wing is drawn first is unrestricted, and the
        // second one excludes its variant, so the two wings never share a variant in these modes.
        ShowRightWinBtn.onClick.AddListener(() => {
            _AudioSource.PlayOneShot(AudioClips[0]);
            string mode = NetworkManager.isContest && netManager != null && netManager.practiceSettings != null ? netManager.practiceSettings.mode : "";

            // 判断是否为比赛模式
            if (NetworkManager.isContest == true)
            {
                // 检查是否为中等或困难比赛模式
                if (mode == "中等" || mode == "困难")
                {

                    if (!randomPartIndices.ContainsKey(PlaneUnitType.RightWing))
                    {
                        System.Random rand = new System.Random();
                        int randomIndex;

                        // 如果已有左机翼随机值，则右机翼避免使用相同的种类
                        if (randomPartIndices.ContainsKey(PlaneUnitType.LeftWing) &&
                            randomPartIndices[PlaneUnitType.LeftWing].HasValue)
                        {
                            // 获取已选择的左机翼种类
                            int excludedIndex = randomPartIndices[PlaneUnitType.LeftWing].Value;

                            // 创建包含除了已选种类外的所有可能索引列表
                            List<int> possibleIndices = new List<int>();
                            for (int i = 0; i < 4; i++)
                            {
                                if (i != excludedIndex)
                                {
                                    possibleIndices.Add(i);
                                }
                            }

                            randomIndex = possibleIndices[rand.Next(0, possibleIndices.Count)];
                        }
                        else
                        {
                            // 如果左机翼还没随机到，正常随机即可
                            randomIndex = rand.Next(0, 4);
                        }

                        randomPartIndices[PlaneUnitType.RightWing] = randomIndex;
                    }


                    if (randomPartIndices[PlaneUnitType.RightWing] != null)
                    {
                        ShowPlanePart(randomPartIndices[PlaneUnitType.RightWing].Value, PlaneUnitType.RightWing);
                        rth.axes = HandleAxes.XYZ;
                    }
                    return;
                }
            }
            if (UIroot.Find("Editor").Find("右机翼库").gameObject.activeSelf)
            {
                UIroot.Find("Editor").Find("右机翼库").gameObject.SetActive(false);
                return;
            }
            else
            {
                UIroot.Find("Editor").Find("机身库").gameObject.SetActive(false);
                UIroot.Find("Editor").Find("左机翼库").gameObject.SetActive(false);
                UIroot.Find("Editor").Find("左尾翼库").gameObject.SetActive(false);
                UIroot.Find("Editor").Find("右尾翼库").gameObject.SetActive(false);
                UIroot.Find("Editor").Find("垂尾库").gameObject.SetActive(false);
                UIroot.Find("Editor").Find("发动机库").gameObject.SetActive(false);
                UIroot.Find("Editor").Find("右机翼库").gameObject.SetActive(true);
            }
        });

        // The tail library buttons have no contest branch; they always use the one-open-library
        // toggle.
        ShowTail_H_LBtn.onClick.AddListener(() => {
            _AudioSource.PlayOneShot(AudioClips[0]);
            if (UIroot.Find("Editor").Find("左尾翼库").gameObject.activeSelf)
            {
                UIroot.Find("Editor").Find("左尾翼库").gameObject.SetActive(false);
                return;
            }
            else
            {
                UIroot.Find("Editor").Find("机身库").gameObject.SetActive(false);
                UIroot.Find("Editor").Find("左机翼库").gameObject.SetActive(false);
                UIroot.Find("Editor").Find("右机翼库").gameObject.SetActive(false);
                UIroot.Find("Editor").Find("右尾翼库").gameObject.SetActive(false);
                UIroot.Find("Editor").Find("垂尾库").gameObject.SetActive(false);
                UIroot.Find("Editor").Find("发动机库").gameObject.SetActive(false);
                UIroot.Find("Editor").Find("左尾翼库").gameObject.SetActive(true);
            }
        });

        ShowTail_H_RBtn.onClick.AddListener(() => {
            _AudioSource.PlayOneShot(AudioClips[0]);
            if (UIroot.Find("Editor").Find("右尾翼库").gameObject.activeSelf)
            {
                UIroot.Find("Editor").Find("右尾翼库").gameObject.SetActive(false);
                return;
            }
            else
            {
                UIroot.Find("Editor").Find("机身库").gameObject.SetActive(false);
                UIroot.Find("Editor").Find("左机翼库").gameObject.SetActive(false);
                UIroot.Find("Editor").Find("右机翼库").gameObject.SetActive(false);
                UIroot.Find("Editor").Find("左尾翼库").gameObject.SetActive(false);
                UIroot.Find("Editor").Find("垂尾库").gameObject.SetActive(false);
                UIroot.Find("Editor").Find("发动机库").gameObject.SetActive(false);
                UIroot.Find("Editor").Find("右尾翼库").gameObject.SetActive(true);
            }
        });

        ShowTail_VBtn.onClick.AddListener(() => {
            _AudioSource.PlayOneShot(AudioClips[0]);
            if (UIroot.Find("Editor").Find("垂尾库").gameObject.activeSelf)
            {
                UIroot.Find("Editor").Find("垂尾库").gameObject.SetActive(false);
                return;
            }
            else
            {
                UIroot.Find("Editor").Find("机身库").gameObject.SetActive(false);
                UIroot.Find("Editor").Find("左机翼库").gameObject.SetActive(false);
                UIroot.Find("Editor").Find("右机翼库").gameObject.SetActive(false);
                UIroot.Find("Editor").Find("左尾翼库").gameObject.SetActive(false);
                UIroot.Find("Editor").Find("右尾翼库").gameObject.SetActive(false);
                UIroot.Find("Editor").Find("发动机库").gameObject.SetActive(false);
                UIroot.Find("Editor").Find("垂尾库").gameObject.SetActive(true);
            }
        });
        // The handle stays hidden until a part is selected, and all six init flags start false.
        // `InitButtons` runs last, after every listener above has been added.
        rth.transform.gameObject.SetActive(false);
        isPBinited = false;
        isLWinited = false;
        isRWinited = false;
        isTHLinited = false;
        isTHRinited = false;
        isTVinited = false;

        InitButtons();
    }
}
