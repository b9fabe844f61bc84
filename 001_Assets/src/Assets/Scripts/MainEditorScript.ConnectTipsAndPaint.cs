/*
 * Switches the plane editor between assembly and painting modes, and reports whether the part
 * under the transform handle is attached to the body. CheckPartConnectTips reads a readiness flag
 * from the body's CollisionLimitation, chosen by the handle target's name, and shows one
 * WarningTitle child for "ready" and another for "not ready". It plays the connect sound through
 * flag-guarded RunOnce methods. EnterDrawModel and ExitDrawModel swap the visible UI and call
 * EnableBodyPaint or DisableBodyPaint to reconfigure the part colliders, and exiting also uploads
 * the textures and custom colors. The texture helpers copy or composite pixels, and LoadTestScene
 * sets the center-of-gravity flag before a test.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using RuntimeHandle;
using Newtonsoft.Json;
public partial class MainEditorScript : MonoBehaviour
{
    /// <summary>
    /// Refreshes the connection tip for the part held by the transform handle (rth). WarningTitle
    /// child 0 means the part is attached and child 1 means it is not. Going from "not attached" to
    /// "attached" plays the connect sound once.
    /// </summary>
    private void CheckPartConnectTips()
    {
        // A hidden handle means no part is being placed, for example while painting, so every tip
        // and the PartConnetTip panel are hidden.
        if (!rth.gameObject.activeSelf)
        {
            WarningTitle.SetActive(false);
            WarningTitle.transform.GetChild(0).gameObject.SetActive(false);
            WarningTitle.transform.GetChild(1).gameObject.SetActive(false);
            WarningTitle.transform.GetChild(2).gameObject.SetActive(false);
            UIroot.Find("PartConnetTip").gameObject.SetActive(false);
            return;
        }

        // While the PartConnetTip panel is open, the tip state is left exactly as it was.
        if (UIroot.Find("PartConnetTip").gameObject.activeInHierarchy == true)
        {

            return;
        }
        // WarningTitle is activated before the branches below. The final activeInHierarchy checks
        // therefore see only what the branches chose for its children.
        WarningTitle.SetActive(true);
        if (moduleIndex.BodyIndex == -1) //无机身时；
        {
            return;
        }
        if (PlaneBody == null)//无机身时；
        {
            return;
        }
        // The target name selects which CollisionLimitation flag applies. Only these five part
        // names have a flag.
        if (rth.target.name.Equals("左机翼"))
        {
            if (PlaneBody.GetComponent<CollisionLimitation>().isLeftWingReady)
            {
                WarningTitle.transform.GetChild(0).gameObject.SetActive(true);
                WarningTitle.transform.GetChild(1).gameObject.SetActive(false);
            }
            else
            {
                WarningTitle.transform.GetChild(0).gameObject.SetActive(false);
                WarningTitle.transform.GetChild(1).gameObject.SetActive(true);
            }

        }
        else if (rth.target.name.Equals("右机翼"))
        {
            if (PlaneBody.GetComponent<CollisionLimitation>().isRightWingReady)
            {
                WarningTitle.transform.GetChild(0).gameObject.SetActive(true);
                WarningTitle.transform.GetChild(1).gameObject.SetActive(false);
            }
            else
            {
                WarningTitle.transform.GetChild(0).gameObject.SetActive(false);
                WarningTitle.transform.GetChild(1).gameObject.SetActive(true);
            }
        }
        else if (rth.target.name.Equals("左尾翼"))
        {
            if (PlaneBody.GetComponent<CollisionLimitation>().isTailHLReady)
            {
                WarningTitle.transform.GetChild(0).gameObject.SetActive(true);
                WarningTitle.transform.GetChild(1).gameObject.SetActive(false);
            }
            else
            {
                WarningTitle.transform.GetChild(0).gameObject.SetActive(false);
                WarningTitle.transform.GetChild(1).gameObject.SetActive(true);
            }
        }
        else if (rth.target.name.Equals("右尾翼"))
        {
            if (PlaneBody.GetComponent<CollisionLimitation>().isTailHRReady)
            {
                WarningTitle.transform.GetChild(0).gameObject.SetActive(true);
                WarningTitle.transform.GetChild(1).gameObject.SetActive(false);
            }
            else
            {
                WarningTitle.transform.GetChild(0).gameObject.SetActive(false);
                WarningTitle.transform.GetChild(1).gameObject.SetActive(true);
            }
        }
        else if (rth.target.name.Equals("垂直尾翼"))
        {
            if (PlaneBody.GetComponent<CollisionLimitation>().isTailVReady)
            {
                WarningTitle.transform.GetChild(0).gameObject.SetActive(true);
                WarningTitle.transform.GetChild(1).gameObject.SetActive(false);
            }
            else
            {
                WarningTitle.transform.GetChild(0).gameObject.SetActive(false);
                WarningTitle.transform.GetChild(1).gameObject.SetActive(true);
            }
        }
        else
        {
            WarningTitle.transform.GetChild(0).gameObject.SetActive(false);
            WarningTitle.transform.GetChild(1).gameObject.SetActive(false);
            WarningTitle.transform.GetChild(2).gameObject.SetActive(false);
        }
        // Attached and not flagged as failed: play the connect sound. The RunOnce guard keeps it
        // to one play per attachment, even though this check repeats on every call.
        if (WarningTitle.transform.GetChild(0).gameObject.activeInHierarchy)
        {
            if (WarningTitle.transform.GetChild(1).gameObject.activeInHierarchy == false)
            {
                OnPartConnectedRunOnce();
            }           
        }
        // Showing "not attached" clears the guard, so the next time the part attaches the sound
        // plays again.
        if (WarningTitle.transform.GetChild(0).gameObject.activeInHierarchy == false)
        {
            if (WarningTitle.transform.GetChild(1).gameObject.activeInHierarchy == true)
            {
                OnPartConnectedRunOnceCheck = false;
            }
        }
        

    }

    /// <summary>
    /// Plays error clip 5 only while OnPartConnectedErrorRunOnceCheck is false, then sets the flag
    /// so later calls stay silent until the flag is cleared again.
    /// </summary>
    private void OnPartConnectedErrorRunOnce()
    {
        if (OnPartConnectedErrorRunOnceCheck == false)
        {
            _AudioSource.PlayOneShot(AudioClips[5]);
            OnPartConnectedErrorRunOnceCheck = true;
        }
    }
    /// <summary>
    /// Uses the same clip 5 as the other error sounds, but guarded by its own flag, so each error
    /// kind can sound once on its own.
    /// </summary>
    private void CheckToCloseFloorRunOnce()
    {
        if (CheckToCloseFloorRunOnceCheck == false)
        {
            _AudioSource.PlayOneShot(AudioClips[5]);
            CheckToCloseFloorRunOnceCheck = true;
        }
    }

    private void OnAngleConnectedErrorRunOnce()
    {
        if (OnPartAngleErrorRunOnceCheck == false)
        {
            _AudioSource.PlayOneShot(AudioClips[5]);
            OnPartAngleErrorRunOnceCheck = true;
        }
    }




    /// <summary>
    /// Clip 3 is the connect sound. CheckPartConnectTips resets the guard whenever the part shows
    /// as not attached.
    /// </summary>
    private void OnPartConnectedRunOnce()
    {
        if (OnPartConnectedRunOnceCheck == false)
        {
            _AudioSource.PlayOneShot(AudioClips[3]);
            OnPartConnectedRunOnceCheck = true;
        }
    }

    /// <summary>
    /// Clip 4, guarded by its own flag. Nothing in this class resets that flag.
    /// </summary>
    private void OnPartDisconnectedRunOnce()
    {
        if (OnPartDisconnectedRunOnceCheck == false)
        {
            _AudioSource.PlayOneShot(AudioClips[4]);
            OnPartDisconnectedRunOnceCheck = true;
        }
    }


    /// <summary>
    /// Prepares the parts for painting. The body's non-trigger colliders become concave and take
    /// the high-detail mesh for the current BodyIndex. The part colliders stop being triggers and
    /// become concave, so their real surface can be hit.
    /// </summary>
    void EnableBodyPaint()
    {
        PlaneBody.GetChild(0).gameObject.SetActive(false);//开启贴画区域,关闭对拼接零件的碰撞
        // Only non-trigger colliders are changed here. Trigger colliders on the body keep their
        // convex shape and their mesh.
        MeshCollider[] IDs = PlaneBody.GetComponents<MeshCollider>();
        for (int i = 0; i < IDs.Length; i++)
        {
            if (IDs[i].isTrigger == false)
            {
                IDs[i].GetComponent<MeshCollider>().convex = false;
                IDs[i].sharedMesh = highMeshList[moduleIndex.BodyIndex];

            }
        }
        PlaneBody.GetComponent<MeshCollider>().convex = false;
        // isTrigger is cleared before convex is turned off, because Unity does not support
        // triggers on concave MeshColliders.
        LeftWing.GetComponent<MeshCollider>().isTrigger = false;
        RightWing.GetComponent<MeshCollider>().isTrigger = false;
        Tail_H_L.GetComponent<MeshCollider>().isTrigger = false;
        Tail_H_R.GetComponent<MeshCollider>().isTrigger = false;
        Tail_V.GetComponent<MeshCollider>().isTrigger = false;
        LeftWing.GetComponent<MeshCollider>().convex = false;
        RightWing.GetComponent<MeshCollider>().convex = false;
        Tail_H_L.GetComponent<MeshCollider>().convex = false;
        Tail_H_R.GetComponent<MeshCollider>().convex = false;
        Tail_V.GetComponent<MeshCollider>().convex = false;
        LeftWing.GetChild(0).GetComponent<MeshCollider>().isTrigger = false;
        RightWing.GetChild(0).GetComponent<MeshCollider>().isTrigger = false;
        Tail_H_L.GetChild(0).GetComponent<MeshCollider>().isTrigger = false;
        Tail_H_R.GetChild(0).GetComponent<MeshCollider>().isTrigger = false;
        Tail_V.GetChild(0).GetComponent<MeshCollider>().isTrigger = false;
        LeftWing.GetChild(0).GetComponent<MeshCollider>().convex = false;
        RightWing.GetChild(0).GetComponent<MeshCollider>().convex = false;
        Tail_H_L.GetChild(0).GetComponent<MeshCollider>().convex = false;
        Tail_H_R.GetChild(0).GetComponent<MeshCollider>().convex = false;
        Tail_V.GetChild(0).GetComponent<MeshCollider>().convex = false;
    }


    /// <summary>
    /// Reverses EnableBodyPaint for assembly. Body colliders become convex with the low-detail
    /// mesh, and the wing and tail colliders become convex triggers used for attachment checks.
    /// BodyIndex must be a valid index into lowMeshList.
    /// </summary>
    void DisableBodyPaint()
    {
        PlaneBody.GetChild(0).gameObject.SetActive(true);//关闭贴画区域，开启对拼接零件的碰撞
        MeshCollider[] IDs = PlaneBody.GetComponents<MeshCollider>();
        for (int i = 0; i < IDs.Length; i++)
        {
            if (IDs[i].isTrigger == false)
            {
                IDs[i].GetComponent<MeshCollider>().convex = true;
                IDs[i].sharedMesh = lowMeshList[moduleIndex.BodyIndex];
            }
        }
        // With more than one collider, the second one is made convex whether or not it is a
        // trigger. The loop above only covers non-trigger colliders.
        if (IDs.Length > 1) IDs[1].GetComponent<MeshCollider>().convex = true;
        PlaneBody.GetComponent<MeshCollider>().convex = true;
        // convex is set before isTrigger is turned on, because a trigger MeshCollider must be
        // convex.
        LeftWing.GetComponent<MeshCollider>().convex = true;
        RightWing.GetComponent<MeshCollider>().convex = true;
        Tail_H_L.GetComponent<MeshCollider>().convex = true;
        Tail_H_R.GetComponent<MeshCollider>().convex = true;
        Tail_V.GetComponent<MeshCollider>().convex = true;
        LeftWing.GetComponent<MeshCollider>().isTrigger = true;
        RightWing.GetComponent<MeshCollider>().isTrigger = true;
        Tail_H_L.GetComponent<MeshCollider>().isTrigger = true;
        Tail_H_R.GetComponent<MeshCollider>().isTrigger = true;
        Tail_V.GetComponent<MeshCollider>().isTrigger = true;
        LeftWing.GetChild(0).GetComponent<MeshCollider>().convex = true;
        RightWing.GetChild(0).GetComponent<MeshCollider>().convex = true;
        Tail_H_L.GetChild(0).GetComponent<MeshCollider>().convex = true;
        Tail_H_R.GetChild(0).GetComponent<MeshCollider>().convex = true;
        Tail_V.GetChild(0).GetComponent<MeshCollider>().convex = true;
        LeftWing.GetChild(0).GetComponent<MeshCollider>().isTrigger = true;
        RightWing.GetChild(0).GetComponent<MeshCollider>().isTrigger = true;
        Tail_H_L.GetChild(0).GetComponent<MeshCollider>().isTrigger = true;
        Tail_H_R.GetChild(0).GetComponent<MeshCollider>().isTrigger = true;
        Tail_V.GetChild(0).GetComponent<MeshCollider>().isTrigger = true;
    }

    /// <summary>
    /// CheckObjTouch on the body is turned back on when painting ends, and turned off while
    /// painting.
    /// </summary>
    private void EnableBodyTransform()
    {
        PlaneBody.GetComponent<CheckObjTouch>().enabled = true;
    }


    private void DisableBodyTransform()
    {
        PlaneBody.GetComponent<CheckObjTouch>().enabled = false;
    }

    public void MergePaintTexture()
    {

    }
    /// <summary>
    /// Overwrites each source pixel whose target pixel has alpha above zero, with no blending. For
    /// example, a target pixel (1,0,0,0.5) replaces the source pixel fully with (1,0,0,0.5). The
    /// loop runs over the target's size, so the source must be at least that big, and both textures
    /// must be readable. The source is changed in place, uploaded with Apply, and returned.
    /// </summary>
    public Texture2D TwoToOne(Texture2D source, Texture2D target)
    {
        for (int i = 0; i < target.width; i++)
        {
            for (int j = 0; j < target.height; j++)
            {
                if (target.GetPixel(i, j).a != 0)
                {
                    source.SetPixel(i, j, new Color(target.GetPixel(i, j).r, target.GetPixel(i, j).g, target.GetPixel(i, j).b, target.GetPixel(i, j).a));
                }
            }
        }
        source.Apply();
        return source;
    }
    /// <summary>
    /// Always builds a 2048 by 2048 RGBA32 texture. It fills only the lower-left width-by-height
    /// block with transparent white. For example, width 4 and height 2 set 8 pixels.
    /// </summary>
    public Texture2D getTranslateTexture2D(int width, int height)
    {
        Texture2D t = new Texture2D(2048, 2048, TextureFormat.RGBA32, false);
        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                t.SetPixel(i, j, new Color(1f, 1f, 1f, 0f));

            }
        }
        t.Apply();
        return t;
    }

    /// <summary>
    /// Copies any Texture, including one that is not CPU-readable, into a new readable Texture2D of
    /// the same size. It blits the texture into a temporary RenderTexture and reads that back with
    /// ReadPixels.
    /// </summary>
    private Texture2D TextureToTexture2D(Texture texture)
    {
        Texture2D texture2D = new Texture2D(texture.width, texture.height, TextureFormat.RGBA32, false);
        RenderTexture currentRT = RenderTexture.active;
        RenderTexture renderTexture = RenderTexture.GetTemporary(texture.width, texture.height, 32);
        Graphics.Blit(texture, renderTexture);

        // ReadPixels reads from whatever RenderTexture is active, so the temporary one is made
        // active first.
        RenderTexture.active = renderTexture;
        texture2D.ReadPixels(new Rect(0, 0, renderTexture.width, renderTexture.height), 0, 0);
        texture2D.Apply();

        // The previously active target is restored and the temporary is released, so other
        // rendering is not left drawing into a freed texture.
        RenderTexture.active = currentRT;
        RenderTexture.ReleaseTemporary(renderTexture);
        return texture2D;
    }


    /// <summary>
    /// Enters painting mode. Without a mounted body (BodyIndex below zero) it does nothing.
    /// </summary>
    void EnterDrawModel()
    {
        if (moduleIndex.BodyIndex < 0)//进入规划建模的时候没有安装机身
        {
            return;//直接跳过进入规划建模的function
        }
        // CancelInvoke stops every pending Invoke and InvokeRepeating on this component before the
        // mode switch. ExitDrawModel does the same at its end.
        CancelInvoke();
        RefreshPartsIndex();
        UIroot.Find("Editor").Find("机身库").gameObject.SetActive(false);
        UIroot.Find("Editor").Find("左机翼库").gameObject.SetActive(false);
        UIroot.Find("Editor").Find("右机翼库").gameObject.SetActive(false);
        UIroot.Find("Editor").Find("左尾翼库").gameObject.SetActive(false);
        UIroot.Find("Editor").Find("右尾翼库").gameObject.SetActive(false);
        UIroot.Find("Editor").Find("垂尾库").gameObject.SetActive(false);
        UIroot.Find("Editor").Find("发动机库").gameObject.SetActive(false);
        UIroot.Find("receverButton").gameObject.SetActive(false);
        InitCustomColorButtons();
        // When the prototype body has several colliders, its trigger colliders are disabled while
        // painting. ExitDrawModel re-enables them under the same condition.
        MeshCollider[] Ids = planeProtoTypes[moduleIndex.BodyIndex].PlaneBody.GetComponents<MeshCollider>();
        if (Ids.Length > 1)
        {
            for (int n = 0; n < Ids.Length; n++)
            {
                if (Ids[n].isTrigger == true)
                {
                    Ids[n].enabled = false;
                }
            }
        }

        // Exactly four prototypes are textured here, so planeProtoTypes must hold at least four
        // entries.
        planeProtoTypes[0].proto_type_root.GetComponent<PlaneAttribute>().AssignTexture();
        planeProtoTypes[1].proto_type_root.GetComponent<PlaneAttribute>().AssignTexture();
        planeProtoTypes[2].proto_type_root.GetComponent<PlaneAttribute>().AssignTexture();
        planeProtoTypes[3].proto_type_root.GetComponent<PlaneAttribute>().AssignTexture();
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        // Colliders are switched to painting form before body dragging is disabled. Together these
        // let the body be hit for painting without being moved.
        EnableBodyPaint();
        DisableBodyTransform();
        floorBox.SetActive(false);
        ParameterPanel.gameObject.SetActive(false);
        PlaneBodyBtn.gameObject.SetActive(false);
        LeftWingBtn.gameObject.SetActive(false);
        RightWinBtn.gameObject.SetActive(false);
        Tail_H_LBtn.gameObject.SetActive(false);
        Tail_H_RBtn.gameObject.SetActive(false);
        Tail_VBtn.gameObject.SetActive(false);
        ThrustBtn.gameObject.SetActive(false);
        MoveBtn.gameObject.SetActive(false);
        RotateBtn.gameObject.SetActive(false);
        ScaleBtn.gameObject.SetActive(false);
        UndoButton.gameObject.SetActive(false);
        RedoButton.gameObject.SetActive(false);
        ClearStepsButton.gameObject.SetActive(false);
        ToZeroBtn.gameObject.SetActive(false); //恢复到原点初始状态
        FinishBtn.gameObject.SetActive(false);
        ShowPlaneBodyBtn.gameObject.SetActive(false);
        ShowLeftWingBtn.gameObject.SetActive(false);
        ShowRightWinBtn.gameObject.SetActive(false);
        ShowTail_H_LBtn.gameObject.SetActive(false);
        ShowTail_H_RBtn.gameObject.SetActive(false);
        ShowTail_VBtn.gameObject.SetActive(false); //以上是选择显示那个飞机的模块
        ThrustBtn1.gameObject.SetActive(false);
        DrawModelBtn.gameObject.SetActive(false);
        aircraftPart.gameObject.SetActive(false);
        NormalModelBtn.gameObject.SetActive(true);
        titleText.text = "飞机涂装";
        // Only one of the two return buttons is hidden, depending on whether the editor was opened
        // from the hangar.
        if (PlaneDataManager.Instance.isFromHanger)
        {
            returnBt.gameObject.SetActive(false);
        }
        else
        {
            CloseButton.gameObject.SetActive(false);
        }
        ReturnButton1.gameObject.SetActive(true);//规划建模时，返回飞机编辑
        ColorPanel.SetActive(true);
        // Hiding the handle also makes CheckPartConnectTips clear all connection tips on its next
        // run.
        rth.gameObject.SetActive(false);
        _ColorAreaManager.enabled = true;

        // Turning off ObjectClickSelect stops clicks from selecting or rotating parts while
        // painting. The color area manager takes over input.
        GetComponent<ObjectClickSelect>().enabled = false;//关闭旋转
    }
    /// <summary>
    /// Leaves painting mode and restores the assembly UI and colliders. It relies on BodyIndex
    /// still pointing at the body used on entry, because it indexes planeProtoTypes without a range
    /// check.
    /// </summary>
    void ExitDrawModel()
    {
        DisableBodyPaint();//开启对拼接零件的碰撞，关闭贴画区域
        EnableBodyTransform();
        ParameterPanel.gameObject.SetActive(true);
        PlaneBodyBtn.gameObject.SetActive(true);
        LeftWingBtn.gameObject.SetActive(true);
        RightWinBtn.gameObject.SetActive(true);
        Tail_H_LBtn.gameObject.SetActive(true);
        Tail_H_RBtn.gameObject.SetActive(true);
        Tail_VBtn.gameObject.SetActive(true);
        ThrustBtn.gameObject.SetActive(true);
        MoveBtn.gameObject.SetActive(true);
        RotateBtn.gameObject.SetActive(true);
        ScaleBtn.gameObject.SetActive(true);
        UndoButton.gameObject.SetActive(true);
        RedoButton.gameObject.SetActive(true);
        ClearStepsButton.gameObject.SetActive(true);
        ThrustBtn1.gameObject.SetActive(true);
        MeshCollider[] Id_s = planeProtoTypes[moduleIndex.BodyIndex].PlaneBody.GetComponents<MeshCollider>();
        if (Id_s.Length > 1)
        {
            for (int i = 0; i < Id_s.Length; i++)
            {
                if (Id_s[i].isTrigger == true)
                {
                    Id_s[i].enabled = true;
                }
            }
        }
        // The reset-to-origin button only makes sense for rotation, so it is shown only when the
        // handle is in rotation mode.
        if (rth.type == HandleType.ROTATION)
        {
            ToZeroBtn.gameObject.SetActive(true);
        }
        else
        {
            ToZeroBtn.gameObject.SetActive(false); //恢复到原点初始状态
        }

        floorBox.SetActive(true);
        FinishBtn.gameObject.SetActive(true);
        ShowPlaneBodyBtn.gameObject.SetActive(true);
        ShowLeftWingBtn.gameObject.SetActive(true);
        ShowRightWinBtn.gameObject.SetActive(true);
        ShowTail_H_LBtn.gameObject.SetActive(true);
        ShowTail_H_RBtn.gameObject.SetActive(true);
        ShowTail_VBtn.gameObject.SetActive(true); //以上是选择显示那个飞机的模块
        DrawModelBtn.gameObject.SetActive(true);

        print(PlaneDataManager.Instance.isFromHanger);
        if (PlaneDataManager.Instance.isFromHanger|| PlaneDataManager.Instance.isFromnNewHanger)
        {
            returnBt.gameObject.SetActive(true);
        }
        else
        {
            CloseButton.gameObject.SetActive(true);
        }

        ColorPanel.SetActive(false);
        aircraftPart.gameObject.SetActive(true);
        NormalModelBtn.gameObject.SetActive(false);
        titleText.text = "飞机拼装";


        ReturnButton1.gameObject.SetActive(false);

        _ColorAreaManager.enabled = false;
        GetComponent<ObjectClickSelect>().enabled = true;

        // Each of the four painted textures is uploaded with its slot index 0 to 3. Without a
        // network manager nothing is sent.
        if (netManager != null)
        {
            netManager.UpLoadTexture(TexturesList[0], 0, null);
            netManager.UpLoadTexture(TexturesList[1], 1, null);
            netManager.UpLoadTexture(TexturesList[2], 2, null);
            netManager.UpLoadTexture(TexturesList[3], 3, null);
        }
        // UnityTypeConverter is passed so that Unity types inside CustomColorList can be
        // serialized to JSON. The same string is logged and then uploaded.
        string colors = JsonConvert.SerializeObject(CustomColorList, new UnityTypeConverter());
        Debug.Log(colors);
        if (netManager != null) netManager.UpLoadCustomInfo(colors);

        // Local temporary color and plane data are saved only for a fresh design. That means
        // neither hangar flag is set and no contest is running.
        if (!PlaneDataManager.Instance.isFromHanger && !PlaneDataManager.Instance.isFromnNewHanger && !NetworkManager.isContest)
        {
            SetColorTemp();
            SetTempData();
        }
        CancelInvoke();

    }
    /// <summary>
    /// Reactivates the handle and every part, which is the counterpart to hiding them during
    /// painting.
    /// </summary>
    private void ShowAllParts()
    {
        rth.gameObject.SetActive(true);
        PlaneBody.gameObject.SetActive(true);
        LeftWing.gameObject.SetActive(true);
        RightWing.gameObject.SetActive(true);
        Tail_H_L.gameObject.SetActive(true);
        Tail_H_R.gameObject.SetActive(true);
        Tail_V.gameObject.SetActive(true);
        ThrustObj.gameObject.SetActive(true);
    }

    #region 专业版
    /// <summary>
    /// Copies remindToggle.isOn into isRemind. LoadTestScene reads isRemind to decide whether to
    /// skip the power selection panel.
    /// </summary>
    public void IsToggleRemind(bool isOn)
    {
        if (remindToggle.isOn == false)
        {
            isRemind = false;
        }
        else
        {
            isRemind = true;
        }

    }

    /// <summary>
    /// With the reminder set, the test starts straight in low-power mode. Otherwise the power panel
    /// opens and isCOGI records whether the center of mass lies within the triangle.
    /// </summary>
    private void LoadTestScene()
    {
        if (isRemind == true)
        {
            UseLowPowerStartTest();
        }
        else
        {
            SelectPowerPanel.SetActive(true);
            // Works only in the horizontal XZ plane, with y ignored. A vertex at (1,5,3)
            // contributes x=1 and z=3. The vertices are passed in the order 2, 1, 0, followed by
            // the center-of-mass point.
            if (TriPlane.transform.GetComponent<Drawtriangle>().Vertexs.Count == 3)
            {
                double aircraftpow1x = TriPlane.transform.GetComponent<Drawtriangle>().Vertexs[0].x;
                double aircraftpow1z = TriPlane.transform.GetComponent<Drawtriangle>().Vertexs[0].z;
                double aircraftpow3x = TriPlane.transform.GetComponent<Drawtriangle>().Vertexs[1].x;
                double aircraftpow3z = TriPlane.transform.GetComponent<Drawtriangle>().Vertexs[1].z;
                double aircraftpow2x = TriPlane.transform.GetComponent<Drawtriangle>().Vertexs[2].x;
                double aircraftpow2z = TriPlane.transform.GetComponent<Drawtriangle>().Vertexs[2].z;
                // The center of mass comes from the Rigidbody on PlanesObject, in world space, so
                // it matches the world-space triangle vertices.
                double massCenterx = PlanesObject.GetComponent<Rigidbody>().worldCenterOfMass.x;
                double massCenterz = PlanesObject.GetComponent<Rigidbody>().worldCenterOfMass.z;
                PlaneDataManager.Instance._PlaneData.isCOGI = isInsideTrian(aircraftpow2x, aircraftpow2z, aircraftpow3x, aircraftpow3z, aircraftpow1x, aircraftpow1z, massCenterx, massCenterz);
            }
            else if (TriPlane.transform.GetComponent<Drawtriangle>().Vertexs.Count != 3)
            {
                PlaneDataManager.Instance._PlaneData.isCOGI = false;
            }
        }
    }

    #endregion
}
