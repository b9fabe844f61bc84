/*
 * Part of MainEditorScript that checks and presents an aircraft assembled from prototype parts. It
 * captures a 1920×1080 thumbnail through a dedicated camera, highlights the part button matching a
 * part name, keeps the shown thrust object on the chosen body, and wipes temporary files under the
 * streaming assets folder. The error checks recompute per-part collision, distance and angle flags
 * and write the combined results into the CheckThough component on PlaneBody's first child.
 * ChangeOutLine then paints outlines from those stored flags, so outlines show whatever the last
 * check wrote. ShowCenterAndAera turns the plane into one physics body and asks Drawtriangle to
 * show a triangle. A short delay later, CheckCOGI uses the Heron-area helpers to test whether the
 * center of mass, projected on the x–z plane, lies inside that triangle.
 */
using UnityEngine;
using System.IO;
using System;
using UnityEngine.UI;
using RuntimeHandle;
using DG.Tweening;

public partial class MainEditorScript : MonoBehaviour
{
    /// <summary>
    /// The handle is retargeted to its own transform and hidden before CaptureCamera runs, so it is
    /// not visible in the captured image. The camera is switched off again right after, so it is
    /// active only for this one capture.
    /// </summary>
    public void UseCamera()
    {
        thumbnailCamera.SetActive(true);
        // The camera keeps its own height and takes fixed x/z offsets from PlaneBody, so each
        // capture frames the plane from the same relative spot. For example, PlaneBody at (10, 0,
        // 5) puts the camera at (3.94684, y, 0.308834).
        thumbnailCamera.transform.position = new Vector3(PlaneBody.transform.position.x - 6.05316f, thumbnailCamera.transform.position.y, PlaneBody.transform.position.z - 4.691166f);
        Rect rect = new Rect(0f, 0f, 1920, 1080);
        rth.target = rth.gameObject.transform;
        rth.gameObject.SetActive(false);
        rth.isHandleOvered = false;
        CaptureCamera(thumbnailCamera.GetComponent<Camera>(), rect);
        thumbnailCamera.SetActive(false);
    }
    /// <summary>
    /// Resets all seven part buttons to white, then tints at most one with planebtnColor. The
    /// checks run in order and the first hit returns. A name matching none of them leaves every
    /// button white, and a null name throws at the first Equals.
    /// </summary>
    public void HighLightPlaneBth(string name)
    {
        PlaneBodyBtn.transform.GetComponent<Image>().color = Color.white;
        LeftWingBtn.transform.GetComponent<Image>().color = Color.white;
        RightWinBtn.transform.GetComponent<Image>().color = Color.white;
        Tail_H_LBtn.transform.GetComponent<Image>().color = Color.white;
        Tail_H_RBtn.transform.GetComponent<Image>().color = Color.white;
        Tail_VBtn.transform.GetComponent<Image>().color = Color.white;
        ThrustBtn1.transform.GetComponent<Image>().color = Color.white;
        // The body name must match exactly, while the other names use Contains, so a longer name
        // such as "左机翼1" still selects LeftWingBtn.
        if (name.Equals("机身"))
        {
            PlaneBodyBtn.transform.GetComponent<Image>().color = planebtnColor;
            return;
        }
        if (name.Contains("左机翼"))
        {
            LeftWingBtn.transform.GetComponent<Image>().color = planebtnColor;
            return;
        }
        if (name.Contains("右机翼"))
        {
            RightWinBtn.transform.GetComponent<Image>().color = planebtnColor;
            return;
        }
        if (name.Contains("左尾翼"))
        {
            Tail_H_LBtn.transform.GetComponent<Image>().color = planebtnColor;
            return;
        }
        if (name.Contains("右尾翼"))
        {
            Tail_H_RBtn.transform.GetComponent<Image>().color = planebtnColor;
            return;
        }
        if (name.Contains("垂直尾翼"))
        {
            Tail_VBtn.transform.GetComponent<Image>().color = planebtnColor;
            return;
        }
        if (name.Contains("螺旋桨"))
        {
            ThrustBtn1.transform.GetComponent<Image>().color = planebtnColor;
            return;
        }
    }
    /// <summary>
    /// Moves the visible thrust object onto the currently selected body prototype. Nothing happens
    /// unless both indices are above -1 and a thrust object among prototypes 0 to 3 is already
    /// active, so a plane without a thrust stays without one. The check reads indices 0 to 3
    /// directly, so planeProtoTypes needs at least four entries.
    /// </summary>
    public void UpdateThrustObj()
    {
        if (moduleIndex.BodyIndex > -1 && moduleIndex.ThrustObjIndex > -1)
        {
            if (planeProtoTypes[0].ThrustObj.gameObject.activeInHierarchy || planeProtoTypes[1].ThrustObj.gameObject.activeInHierarchy || planeProtoTypes[2].ThrustObj.gameObject.activeInHierarchy || planeProtoTypes[3].ThrustObj.gameObject.activeInHierarchy)
            {
                // Example: BodyIndex 2 with prototype 0's thrust active gives ThrustObjIndex 2,
                // all thrust objects are hidden, and then only prototype 2's is shown.
                moduleIndex.ThrustObjIndex = moduleIndex.BodyIndex;
                for (int i = 0; i < planeProtoTypes.Count; i++)
                {
                    planeProtoTypes[i].ThrustObj.gameObject.SetActive(false);
                }
                planeProtoTypes[moduleIndex.ThrustObjIndex].ThrustObj.gameObject.SetActive(true);
            }
          
            
        }
    }
    /// <summary>
    /// Empties tempdata.txt and removes the four tempcolor files in
    /// Application.streamingAssetsPath. File.WriteAllText creates tempdata.txt if it is absent,
    /// leaving a zero-length file either way.
    /// </summary>
    private void ClearTempData()
    {
        File.WriteAllText(Application.streamingAssetsPath + "/tempdata.txt", "");
        string path3 = Application.streamingAssetsPath + "/tempcolor01";
        if (File.Exists(path3))
        {
            File.Delete(path3);
        }
        string path4 = Application.streamingAssetsPath + "/tempcolor02";
        if (File.Exists(path4))
        {
            File.Delete(path4);
        }

        string path5 = Application.streamingAssetsPath + "/tempcolor03";
        if (File.Exists(path5))
        {
            File.Delete(path5);
        }
        string path6 = Application.streamingAssetsPath + "/tempcolor04";
        if (File.Exists(path6))
        {
            File.Delete(path6);
        }

    }
    /// <summary>
    /// Recolors part outlines from the Though flags that CheckPartError stores in CheckThough: red
    /// for a flagged part, the fixed green color otherwise. For both wings and both horizontal
    /// tails, red also requires the part to be the handle's current target, so a flagged part that
    /// is not selected shows green. The vertical tail turns red whenever its Though flag or its
    /// CheckObjTouch angle error is set, whether selected or not.
    /// </summary>
    public void ChangeOutLine()
    {
        
        // Requires PlaneBody to have a first child carrying CheckThough, and each part to carry an
        // Outline component; GetChild(0) throws when PlaneBody has no child.
        CheckThough tempcheckThough = PlaneBody.GetChild(0).GetComponent<CheckThough>();
       
        var checkObjTouch = PlaneBody.GetComponent<CheckObjTouch>();
        if (tempcheckThough.isLeftWingThough && rth.target == LeftWing)
        {
            LeftWing.GetComponent<Outline>().OutlineColor = Color.red;
        }
        else
        {
            LeftWing.GetComponent<Outline>().OutlineColor = new Color(0.6156863f, 0.8313726f, 0.05098039f);
        }

        if (tempcheckThough.isRightWingThough && rth.target == RightWing)
        {
            RightWing.GetComponent<Outline>().OutlineColor = Color.red;
        }
        else
        {
            RightWing.GetComponent<Outline>().OutlineColor = new Color(0.6156863f, 0.8313726f, 0.05098039f);
        }

        if (tempcheckThough.isTailHLThough && rth.target == Tail_H_L)
        {
            Tail_H_L.GetComponent<Outline>().OutlineColor = Color.red;
        }
        else
        {
            Tail_H_L.GetComponent<Outline>().OutlineColor = new Color(0.6156863f, 0.8313726f, 0.05098039f);
        }

        if (tempcheckThough.isTailHRThough && rth.target == Tail_H_R)
        {
            Tail_H_R.GetComponent<Outline>().OutlineColor = Color.red;
        }
        else
        {
            Tail_H_R.GetComponent<Outline>().OutlineColor = new Color(0.6156863f, 0.8313726f, 0.05098039f);
        }

        if (tempcheckThough.isTailVThough || checkObjTouch.isTailVAngleError)
        {
            Tail_V.GetComponent<Outline>().OutlineColor = Color.red;
        }
        else
        {
            Tail_V.GetComponent<Outline>().OutlineColor = new Color(0.6156863f, 0.8313726f, 0.05098039f);
        }
   
    }
    /// <summary>
    /// Rebuilds the per-part error flags and decides which parts get their Though flag set in
    /// CheckThough. ChangeOutLine later reads these flags. The method also drives PartConnetTip and
    /// WarningTitle for the selected part and sets isHaveConnectError for the whole plane.
    /// </summary>
    void CheckPartError()
    {
        var checkObjTouch = PlaneBody.GetComponent<CheckObjTouch>();
        for (int i = 0; i < collisionParts.Count; i++)
        {
            // Collision flags are taken only from active parts, so an inactive part keeps whatever
            // value its flag had from an earlier call.
            if (collisionParts[i].gameObject.activeInHierarchy)
            {
                // Parts are told apart by GameObject name; a part whose name matches none of the
                // five is ignored.
                if (collisionParts[i].name == "左机翼")
                {
                    if (collisionParts[i].isPartTrigger)
                    {
                        isExitlwPartCollision = true;
                    }
                    else
                    {
                        isExitlwPartCollision = false;

                    }
                }
                else if (collisionParts[i].name == "右机翼")
                {
                    if (collisionParts[i].isPartTrigger)
                    {
                        isExitrwPartCollision = true;
                    }
                    else
                    {
                        isExitrwPartCollision = false;
                    }
                }
                else if (collisionParts[i].name == "左尾翼")
                {
                    if (collisionParts[i].isPartTrigger)
                    {
                        isExitltPartCollision = true;
                    }
                    else
                    {
                        isExitltPartCollision = false;
                    }
                }
                else if (collisionParts[i].name == "右尾翼")
                {
                    if (collisionParts[i].isPartTrigger)
                    {
                        isExitrtPartCollision = true;
                    }
                    else
                    {
                        isExitrtPartCollision = false;
                    }
                }
                else if (collisionParts[i].name == "垂直尾翼")
                {
                    if (collisionParts[i].isPartTrigger)
                    {
                        isExitvtPartCollision = true;
                    }
                    else
                    {
                        isExitvtPartCollision = false;
                    }
                }
            }
          
        }
        // A wing and the horizontal tail on the same side count as too near when their local z
        // values differ by less than 1 unit and both are linked to the body. For example, LeftWing
        // z 2.3 and Tail_H_L z 1.6 differ by 0.7, so the flag is set; a difference of 1.0 or more,
        // or an unlinked part, clears it.
        if (Mathf.Abs(LeftWing.localPosition.z - Tail_H_L.localPosition.z) < 1f && LeftWing.GetComponent<CollisionPart>().isLinkBody && Tail_H_L.GetComponent<CollisionPart>().isLinkBody)
        {
            isExitleftDistanceNear = true;
        }
        else
        {
            isExitleftDistanceNear = false;
        }

        if (Mathf.Abs(RightWing.localPosition.z - Tail_H_R.localPosition.z) < 1f && RightWing.GetComponent<CollisionPart>().isLinkBody && Tail_H_R.GetComponent<CollisionPart>().isLinkBody)
        {
            isExitrightDistanceNear = true;
        }
        else
        {
            isExitrightDistanceNear = false;
        }
        // Each combined error ORs the part's angle error, its own collision and, for wings and
        // horizontal tails, the shared same-side distance flag. So one near pair marks both the
        // wing and the tail on that side; the vertical tail has no distance term.
        bool lw, rw, lt, rt, vt;
        lw = checkObjTouch.isLeftWingAngleError || isExitlwPartCollision || isExitleftDistanceNear;
        rw = checkObjTouch.isRightWingAngleError||isExitrwPartCollision || isExitrightDistanceNear;
        lt = checkObjTouch.isTailHLAngleError||isExitltPartCollision|| isExitleftDistanceNear;
        rt = checkObjTouch.isTailHRAngleError ||isExitrtPartCollision || isExitrightDistanceNear;
        vt = checkObjTouch.isTailVAngleError || isExitvtPartCollision;


        // A part gets its Though flag when either of its two numbered sub-flags is set, or when
        // its combined error is set and CollisionLimitation reports that part ready. A combined
        // error on a part that is not ready does not set the flag.
        var tempcheckThough = PlaneBody.GetChild(0).GetComponent<CheckThough>();
        if (tempcheckThough.isLeftWingThough1 || tempcheckThough.isLeftWingThough2 || (lw && PlaneBody.GetComponent<CollisionLimitation>().isLeftWingReady))
        {
            tempcheckThough.isLeftWingThough = true;
        }
        else
        {
            tempcheckThough.isLeftWingThough = false;
        }

        if (tempcheckThough.isRightWingThough1|| tempcheckThough.isRightWingThough2|| (rw && PlaneBody.GetComponent<CollisionLimitation>().isRightWingReady))
        {
            tempcheckThough.isRightWingThough = true;
        }
        else
        {
            tempcheckThough.isRightWingThough = false;
        }

        if (tempcheckThough.isTailHLThough1 || tempcheckThough.isTailHLThough2 || (lt && PlaneBody.GetComponent<CollisionLimitation>().isTailHLReady))
        {
            tempcheckThough.isTailHLThough = true;
        }
        else
        {
            tempcheckThough.isTailHLThough = false;
        }

        if ( tempcheckThough.isTailHRThough1 || tempcheckThough.isTailHRThough2 || (rt && PlaneBody.GetComponent<CollisionLimitation>().isTailHRReady))
        {
            tempcheckThough.isTailHRThough = true;
        }
        else
        {
            tempcheckThough.isTailHRThough = false;
        }

        if (tempcheckThough.isTailVThough1 || tempcheckThough.isTailVThough2 || (vt && PlaneBody.GetComponent<CollisionLimitation>().isTailVReady))
        {
            tempcheckThough.isTailVThough = true;
        }
        else
        {
            tempcheckThough.isTailVThough = false;
        }
        // Only the selected part, the handle's target matched by name, can raise PartConnetTip. If
        // that part is clean, the tip is hidden, WarningTitle is shown and
        // OnPartConnectedErrorRunOnceCheck is cleared, even while other parts still carry Though
        // flags.
        if (rth.target.name.Equals("左机翼") && tempcheckThough.isLeftWingThough)
        {
            UIroot.Find("PartConnetTip").gameObject.SetActive(true);
            OnPartConnectedErrorRunOnce();
            WarningTitle.SetActive(false);
        }
        else if (rth.target.name.Equals("右机翼") && tempcheckThough.isRightWingThough)
        {
            UIroot.Find("PartConnetTip").gameObject.SetActive(true);
            OnPartConnectedErrorRunOnce();
            WarningTitle.SetActive(false);
        }
        else if (rth.target.name.Equals("左尾翼") && tempcheckThough.isTailHLThough)
        {
            UIroot.Find("PartConnetTip").gameObject.SetActive(true);
            OnPartConnectedErrorRunOnce();
            WarningTitle.SetActive(false);
        }
        else if (rth.target.name.Equals("右尾翼") && tempcheckThough.isTailHRThough)
        {
            UIroot.Find("PartConnetTip").gameObject.SetActive(true);
            OnPartConnectedErrorRunOnce();
            WarningTitle.SetActive(false);
        }
        else if (rth.target.name.Equals("垂直尾翼") && tempcheckThough.isTailVThough)
        {
            UIroot.Find("PartConnetTip").gameObject.SetActive(true);
            OnPartConnectedErrorRunOnce();
            WarningTitle.SetActive(false);
        }
        else
        {
            UIroot.Find("PartConnetTip").gameObject.SetActive(false);
            OnPartConnectedErrorRunOnceCheck = false;
            WarningTitle.SetActive(true);
        }
        // isHaveConnectError covers all five parts, independent of which one is selected.
        if (tempcheckThough.isLeftWingThough || tempcheckThough.isRightWingThough || tempcheckThough.isTailHLThough || tempcheckThough.isTailHRThough || tempcheckThough.isTailVThough)
        {
            isHaveConnectError = true;
        }
        else
        {
            isHaveConnectError = false;
            UIroot.Find("PartConnetTip").gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Recomputes the same collision and distance flags as CheckPartError, but ignores the
    /// CheckThough sub-flags and the CollisionLimitation ready states. isHaveAngleError is set from
    /// all five parts, while the return value and the tip concern only the selected part. The plane
    /// can therefore have isHaveAngleError true while this method returns false.
    /// </summary>
    bool CheckPartAngleError()
    {

 
        var checkObjTouch = PlaneBody.GetComponent<CheckObjTouch>();
        for (int i = 0; i < collisionParts.Count; i++)
        {
            if (collisionParts[i].gameObject.activeInHierarchy)
            {
                if (collisionParts[i].name == "左机翼")
                {
                    if (collisionParts[i].isPartTrigger)
                    {
                        isExitlwPartCollision = true;
                    }
                    else
                    {
                        isExitlwPartCollision = false;

                    }
                }
                else if (collisionParts[i].name == "右机翼")
                {
                    if (collisionParts[i].isPartTrigger)
                    {
                        isExitrwPartCollision = true;
                    }
                    else
                    {
                        isExitrwPartCollision = false;
                    }
                }
                else if (collisionParts[i].name == "左尾翼")
                {
                    if (collisionParts[i].isPartTrigger)
                    {
                        isExitltPartCollision = true;
                    }
                    else
                    {
                        isExitltPartCollision = false;
                    }
                }
                else if (collisionParts[i].name == "右尾翼")
                {
                    if (collisionParts[i].isPartTrigger)
                    {
                        isExitrtPartCollision = true;
                    }
                    else
                    {
                        isExitrtPartCollision = false;
                    }
                }
                else if (collisionParts[i].name == "垂直尾翼")
                {
                    if (collisionParts[i].isPartTrigger)
                    {
                        isExitvtPartCollision = true;
                    }
                    else
                    {
                        isExitvtPartCollision = false;
                    }
                }
            }

        }

        if (Mathf.Abs(LeftWing.localPosition.z - Tail_H_L.localPosition.z) < 1f && LeftWing.GetComponent<CollisionPart>().isLinkBody && Tail_H_L.GetComponent<CollisionPart>().isLinkBody)
        {
            isExitleftDistanceNear = true;
        }
        else
        {
            isExitleftDistanceNear = false;
        }

        if (Mathf.Abs(RightWing.localPosition.z - Tail_H_R.localPosition.z) < 1f && RightWing.GetComponent<CollisionPart>().isLinkBody && Tail_H_R.GetComponent<CollisionPart>().isLinkBody)
        {
            isExitrightDistanceNear = true;
        }
        else
        {
            isExitrightDistanceNear = false;
        }
        bool lw, rw, lt, rt, vt;
        lw = checkObjTouch.isLeftWingAngleError || isExitlwPartCollision || isExitleftDistanceNear;
        rw = checkObjTouch.isRightWingAngleError || isExitrwPartCollision || isExitrightDistanceNear;
        lt = checkObjTouch.isTailHLAngleError || isExitltPartCollision || isExitleftDistanceNear;
        rt = checkObjTouch.isTailHRAngleError || isExitrtPartCollision || isExitrightDistanceNear;
        vt = checkObjTouch.isTailVAngleError || isExitvtPartCollision;

        if (lw||rw||lt||rt||vt)
        {
            isHaveAngleError = true;
        }
        else
        {
            isHaveAngleError = false;
        }

        // For a selected part with an error, PartConnetTip is hidden so only the angle tip shows.
        // The first matching branch returns, so the lines after these branches run only when the
        // selected part is clean or matches none of the five names.
        if (rth.target.name.Equals("左机翼"))
        {
            if (checkObjTouch.isLeftWingAngleError || isExitlwPartCollision || isExitleftDistanceNear)
            {
                UIroot.Find("PartConnetTip").gameObject.SetActive(false);
                UIroot.Find("PartConnetAngleErrorTip").gameObject.SetActive(true);
                OnPartConnectedErrorRunOnce();
                WarningTitle.transform.gameObject.SetActive(false);
                return true;
            }
        }
        if (rth.target.name.Equals("右机翼"))
        {
            if (checkObjTouch.isRightWingAngleError||isExitrwPartCollision || isExitrightDistanceNear)
            {
                UIroot.Find("PartConnetTip").gameObject.SetActive(false);
                UIroot.Find("PartConnetAngleErrorTip").gameObject.SetActive(true);
                OnPartConnectedErrorRunOnce();
                WarningTitle.transform.gameObject.SetActive(false);
                return true;
            }
        }
        if (rth.target.name.Equals("左尾翼"))
        {
            if (checkObjTouch.isTailHLAngleError || isExitltPartCollision || isExitleftDistanceNear)
            {
                UIroot.Find("PartConnetTip").gameObject.SetActive(false);
                UIroot.Find("PartConnetAngleErrorTip").gameObject.SetActive(true);
                OnPartConnectedErrorRunOnce();
                WarningTitle.transform.gameObject.SetActive(false);
                isHaveAngleError = true;
                return true;
            }
        }
        if (rth.target.name.Equals("右尾翼"))
        {
            if (checkObjTouch.isTailHRAngleError || isExitrtPartCollision || isExitrightDistanceNear)
            {
                UIroot.Find("PartConnetTip").gameObject.SetActive(false);
                UIroot.Find("PartConnetAngleErrorTip").gameObject.SetActive(true);
                OnPartConnectedErrorRunOnce();
                WarningTitle.transform.gameObject.SetActive(false);
                return true;
            }
        }
        if (rth.target.name.Equals("垂直尾翼"))
        {
            if (checkObjTouch.isTailVAngleError || isExitvtPartCollision)
            {
                UIroot.Find("PartConnetTip").gameObject.SetActive(false);
                UIroot.Find("PartConnetAngleErrorTip").gameObject.SetActive(true);
                OnPartConnectedErrorRunOnce();
                WarningTitle.transform.gameObject.SetActive(false);
                return true;
            }
        }
        // Reached only when the selected part shows no error: the angle tip is hidden and
        // OnPartAngleErrorRunOnceCheck is cleared, but WarningTitle is left as it was.
        UIroot.Find("PartConnetAngleErrorTip").gameObject.SetActive(false);
        OnPartAngleErrorRunOnceCheck = false; 

        return false;
    }
    #region  重边点在三角形内
    /// <summary>
    /// Returns the z component of the 2D cross product of (x1, y1) and (x2, y2). It is positive
    /// when the second vector turns counter-clockwise from the first, e.g. (1,0)×(0,1) = 1 and
    /// (0,1)×(1,0) = -1.
    /// </summary>
    public double crossProduct(double x1, double y1, double x2, double y2)
    {
        return x1 * y2 - x2 * y1;
    }
    /// <summary>
    /// Tests by areas whether (x, y) lies in the triangle. A point inside or on an edge splits the
    /// triangle into three parts whose areas sum to the whole, while an outside point makes the sum
    /// larger. With corners (0,0), (4,0), (0,4) and area 8, point (1,1) gives 2 + 2 + 4 = 8
    /// (inside), and point (5,5) gives 10 + 10 + 12 = 32 (outside). Vertex order does not affect
    /// the result.
    /// </summary>
    public bool isInsideTrian(double x1, double y1, double x2, double y2, double x3, double y3, double x, double y)
    {
        double triAreaSum = getSquare(x1, y1, x2, y2, x, y)
            + getSquare(x1, y1, x3, y3, x, y) + getSquare(x3, y3, x2, y2, x, y);


        double triArea = getSquare(x1, y1, x2, y2, x3, y3);


        // The tolerance is relative, 0.001 % of the summed area, to absorb rounding from the
        // square roots; for a sum of 8 it is 0.00008.
        double error = triAreaSum * 0.00001;
        if (Math.Abs(triAreaSum - triArea) > error)
            return false;
        else
            return true;
    }
    /// <summary>
    /// Computes triangle area by Heron's formula from the three side lengths: with semi-perimeter
    /// s, area = sqrt(s(s−a)(s−b)(s−c)). For example, sides 3, 4, 5 give s = 6 and sqrt(6·3·2·1) =
    /// 6. The 2.0f literal is widened to double.
    /// </summary>
    private double getSquare(double x1, double y1, double x2, double y2, double x3, double y3)
    {
        double a = getLen(x1, y1, x2, y2);
        double b = getLen(x1, y1, x3, y3);
        double c = getLen(x2, y2, x3, y3);

        double s = (a + b + c) / 2.0f;

        return Math.Sqrt(s * (s - a) * (s - b) * (s - c));
    }
    /// <summary>
    /// Returns the Euclidean distance between (x1, y1) and (x2, y2).
    /// </summary>
    private double getLen(double x1, double y1, double x2, double y2)
    {
        return Math.Sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2));

    }
    #endregion

    /// <summary>
    /// Prepares the plane for the center-of-mass display. One Rigidbody with gravity is added to
    /// PlanesObject and the per-part Rigidbodies are destroyed, so the parts' colliders belong to
    /// that single body and its center of mass comes from them. The current position is kept in
    /// showpostion, and the triangle is shown only when the body and both wings resolve to
    /// transforms.
    /// </summary>
    void ShowCenterAndAera()
    {

        Rigidbody tempr= PlanesObject.AddComponent<Rigidbody>();
        tempr.useGravity = true;
        tempr.isKinematic = false;
        showpostion = PlanesObject.transform.position;
        for (int i = 0; i < planeProtoTypes.Count; i++)
        {
            // Destroy is deferred to the end of the frame, so these Rigidbodies still exist for
            // the rest of this method.
            Destroy(planeProtoTypes[i].PlaneBody.GetComponent<Rigidbody>());
            Destroy(planeProtoTypes[i].PlaneBody.GetChild(0).GetComponent<Rigidbody>());
            Destroy(planeProtoTypes[i].LeftWing.GetComponent<Rigidbody>());
            Destroy(planeProtoTypes[i].RightWing.GetComponent<Rigidbody>());
            Destroy(planeProtoTypes[i].Tail_H_L.GetComponent<Rigidbody>());
            Destroy(planeProtoTypes[i].Tail_H_R.GetComponent<Rigidbody>());
            Destroy(planeProtoTypes[i].Tail_V.GetComponent<Rigidbody>());
            // Each body's first child is switched off and its capsule colliders are enabled, so
            // the body's physical shape comes from those capsules.
            planeProtoTypes[i].PlaneBody.GetChild(0).gameObject.SetActive(false);
            foreach (var child in planeProtoTypes[i].PlaneBody.transform.GetComponents<CapsuleCollider>())
            {
                child.enabled = true;
            }
            // Each wing and tail gets a new BoxCollider configured by AircraftColliderDefaults for
            // this prototype name and part key.
            BoxCollider LeftWingCollider = planeProtoTypes[i].LeftWing.gameObject.AddComponent<BoxCollider>();
            AircraftColliderDefaults.Apply(planeProtoTypes[i].proto_type_name, "LeftWing", LeftWingCollider);

            BoxCollider RightWingCollider = planeProtoTypes[i].RightWing.gameObject.AddComponent<BoxCollider>();
            AircraftColliderDefaults.Apply(planeProtoTypes[i].proto_type_name, "RightWing", RightWingCollider);

            BoxCollider Tail_H_LCollider = planeProtoTypes[i].Tail_H_L.gameObject.AddComponent<BoxCollider>();
            AircraftColliderDefaults.Apply(planeProtoTypes[i].proto_type_name, "Tail_H_L", Tail_H_LCollider);

            BoxCollider Tail_H_RCollider = planeProtoTypes[i].Tail_H_R.gameObject.AddComponent<BoxCollider>();
            AircraftColliderDefaults.Apply(planeProtoTypes[i].proto_type_name, "Tail_H_R", Tail_H_RCollider);

            BoxCollider Tail_VCollider = planeProtoTypes[i].Tail_V.gameObject.AddComponent<BoxCollider>();
            AircraftColliderDefaults.Apply(planeProtoTypes[i].proto_type_name, "Tail_V", Tail_VCollider);
        
        }
        sphere.SetActive(true);

        if (GetObjectTransform(moduleIndex.BodyIndex, PlaneUnitType.Body) != null && GetObjectTransform(moduleIndex.LeftWingIndex, PlaneUnitType.LeftWing) != null && GetObjectTransform(moduleIndex.RightWingIndex, PlaneUnitType.RightWing) != null)
        {
            TriPlane.SetActive( true);
            TriPlane.transform.GetComponent<Drawtriangle>().ShowPlanepoleTriangle();
        }
        
        // CheckCOGI runs 0.2 s later rather than now, giving the deferred Destroy calls and the
        // physics step time to take effect before worldCenterOfMass is read.
        Invoke("CheckCOGI", 0.2f);
    }
    /// <summary>
    /// Runs only when Drawtriangle holds exactly three vertices. The triangle and center of mass
    /// are compared on the horizontal plane, using each vertex's z as the second coordinate. If the
    /// projected center of mass falls outside, PlaneBody's first CapsuleCollider is disabled; a
    /// point inside or on an edge changes nothing.
    /// </summary>
    private void CheckCOGI()
    {
        if (TriPlane.transform.GetComponent<Drawtriangle>().Vertexs.Count == 3)
        {
            double x1 = TriPlane.transform.GetComponent<Drawtriangle>().Vertexs[0].x;
            double y1 = TriPlane.transform.GetComponent<Drawtriangle>().Vertexs[0].z;
            double x2 = TriPlane.transform.GetComponent<Drawtriangle>().Vertexs[1].x;
            double y2 = TriPlane.transform.GetComponent<Drawtriangle>().Vertexs[1].z;
            double x3 = TriPlane.transform.GetComponent<Drawtriangle>().Vertexs[2].x;
            double y3 = TriPlane.transform.GetComponent<Drawtriangle>().Vertexs[2].z;

            double x = PlanesObject.GetComponent<Rigidbody>().worldCenterOfMass.x;
            double z = PlanesObject.GetComponent<Rigidbody>().worldCenterOfMass.z;
            // The vertices are passed in reverse order, which does not affect the area test.
            if (!isInsideTrian(x3, y3, x2, y2, x1, y1, x, z))
            {
                PlaneBody.gameObject.GetComponent<CapsuleCollider>().enabled = false;
            }
        }
    }
}
