/*
 * Runs the aircraft editor's per-frame checks and readouts. Each frame it advances the contest
 * timer and enables the paint button once four colour areas exist. It shows the position,
 * rotation, size and mass of the runtime handle's target, keeps that part at or above a minimum
 * local height, and mirrors which parts exist onto their buttons and the finish state. Weights
 * come from mesh bounds times world scale times a per-part density. GetObjectTransform resolves
 * parts through moduleIndex and planeProtoTypes, and ShowTotalWeight writes per-part weights back
 * to PlaneDataManager. The test entry methods set thrust, call TransferAirplaneParameter and load
 * another scene.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using RuntimeHandle;
using LitJson;
using System;
using Best.HTTP.Shared.PlatformSupport.Memory;
using static InitPlaneOld;
using System.Data;
using UnityEngine.SceneManagement;
using TMPro;
using DG.Tweening;

public partial class MainEditorScript : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        // The contest countdown is updated first, before any editor state is read this frame.
        UpdateContestTimer();

        // The paint button depends on PlaneDataManager; when no instance exists the button keeps
        // whatever state it had on the last frame.
        if (PlaneDataManager.Instance!=null)
        {
            // Painting opens only when exactly four colour areas are counted. Any other count,
            // lower or higher, disables and darkens the button and shows the waiting label.
            if(PlaneDataManager.Instance.PlaneColorAreaCount==4)
            {
                DrawModelBtn.GetComponent<Button>().enabled = true;
                DrawModelBtn.GetComponent<Image>().color = Color.white;
                DrawModelBtn.GetComponentInChildren<Text>().color = Color.white;
                DrawModelBtn.GetComponentInChildren<Text>().text = "进\r\n入\r\n涂\r\n装";
            }
            else
            {
                DrawModelBtn.GetComponent<Button>().enabled = false;
                DrawModelBtn.GetComponent<Image>().color = Color.black;
                DrawModelBtn.GetComponentInChildren<Text>().color = Color.gray;
                DrawModelBtn.GetComponentInChildren<Text>().text = "数\r\n据\r\n准\r\n备\r\n中";
            }

        }

        // The parameter panel follows the handle's target only while that object is active in the
        // hierarchy; a hidden target leaves the last values on screen.
        if (rth.target.gameObject.activeInHierarchy == true)
        {
            DisplayectParameter(rth.target);
        }
        //检查每个部件是否最低，如果太低则移动
        if (rth.target.name.Equals("机身"))
        {
            // The part to clamp is chosen by the target's object name, so a part with any other
            // name is not checked. The module index is passed so that checklowestYValue can skip
            // part types that have not been placed.
            checklowestYValue(moduleIndex.BodyIndex, PlaneUnitType.BODY);
        }
        else if (rth.target.name.Equals("左机翼"))
        {
            checklowestYValue(moduleIndex.LeftWingIndex, PlaneUnitType.LWING);
        }
        else if (rth.target.name.Equals("右机翼"))
        {
            checklowestYValue(moduleIndex.RightWingIndex, PlaneUnitType.RWING);
        }
        else if (rth.target.name.Equals("左尾翼"))
        {
            checklowestYValue(moduleIndex.TailHLIndex, PlaneUnitType.LTAIL);
        }
        else if (rth.target.name.Equals("右尾翼"))
        {
            checklowestYValue(moduleIndex.TailHRIndex, PlaneUnitType.RTAIL);
        }
        else if (rth.target.name.Equals("垂直尾翼"))
        {
            checklowestYValue(moduleIndex.TailVIndex, PlaneUnitType.VTAIL);
        }
        // Without an active body, every part and thrust button is locked, and only the body
        // button's image is reset to white. The blocks below handle the other buttons separately.
        if (PlaneBody.gameObject.activeInHierarchy == false)
        {
            PlaneBodyBtn.interactable = false;
            ShowLeftWingBtn.interactable = false;
            ShowRightWinBtn.interactable = false;
            ShowTail_H_LBtn.interactable = false;
            ShowTail_H_RBtn.interactable = false;
            ShowTail_VBtn.interactable = false;
            ThrustBtn.interactable = false;
            ThrustBtn1.interactable = false;
            PlaneBodyBtn.transform.GetComponent<Image>().color = Color.white;
        }
        else
        {
            PlaneBodyBtn.interactable = true;
            ShowLeftWingBtn.interactable = true;
            ShowRightWinBtn.interactable = true;
            ShowTail_H_LBtn.interactable = true;
            ShowTail_H_RBtn.interactable = true;
            ShowTail_VBtn.interactable = true;
            ThrustBtn.interactable = true;
            ThrustBtn1.interactable = true;
        }
        // Each part's own button follows that part's active state and is whitened when the part is
        // absent, independently of the body check above.
        if (LeftWing.gameObject.activeInHierarchy == false)
        {
            LeftWingBtn.interactable = false;
            LeftWingBtn.transform.GetComponent<Image>().color = Color.white;
        }
        else
        {
            LeftWingBtn.interactable = true;
        }
        if (RightWing.gameObject.activeInHierarchy == false)
        {
            RightWinBtn.interactable = false;
            RightWinBtn.transform.GetComponent<Image>().color = Color.white;
        }
        else
        {
            RightWinBtn.interactable = true;
        }
        if (Tail_H_L.gameObject.activeInHierarchy == false)
        {
            Tail_H_LBtn.interactable = false;
            Tail_H_LBtn.transform.GetComponent<Image>().color = Color.white;
        }
        else
        {
            Tail_H_LBtn.interactable = true;
        }
        if (Tail_H_R.gameObject.activeInHierarchy == false)
        {
            Tail_H_RBtn.interactable = false;
            Tail_H_RBtn.transform.GetComponent<Image>().color = Color.white;
        }
        else
        {
            Tail_H_RBtn.interactable = true;
        }
        if (Tail_V.gameObject.activeInHierarchy == false)
        {
            Tail_VBtn.interactable = false;
            Tail_VBtn.transform.GetComponent<Image>().color = Color.white;
        }
        else
        {
            Tail_VBtn.interactable = true;
        }
        // This runs after the body block, so when ThrustObj is active it makes ThrustBtn1
        // interactable again even if the body block just disabled it.
        if (ThrustObj.gameObject.activeInHierarchy == false)
        {
            ThrustBtn1.interactable = false;
            ThrustBtn1.transform.GetComponent<Image>().color = Color.white;
        }
        else
        {
            ThrustBtn1.interactable = true;
        }
        // Finishing requires all seven objects to be active before the finer checks are evaluated
        // at all.
        if (PlaneBody.gameObject.activeInHierarchy && LeftWing.gameObject.activeInHierarchy && RightWing.gameObject.activeInHierarchy &&
            Tail_H_L.gameObject.activeInHierarchy && Tail_H_R.gameObject.activeInHierarchy && Tail_V.gameObject.activeInHierarchy
            && ThrustObj.gameObject.activeInHierarchy)
        {
            // Beyond presence, the plane must pass CheckPlaneUnitCompletion, have neither the
            // connection nor the angle error flag set, and not be flagged as too close to the
            // floor. isFinish is recomputed every frame, so clearing an error takes effect on the
            // next frame.
            if(CheckPlaneUnitCompletion() == true && isHaveConnectError == false && PlaneDataManager.Instance._PlaneData.isToCloseFloor == false&& isHaveAngleError==false)
            {
                isFinish = true;
                // Readiness is shown only through the alpha of the finish button's first child
                // text: full white when finished, half transparent otherwise.
                FinishBtn.transform.GetChild(0).GetComponent<Text>().color = Color.white;
            }
            else
            {
                isFinish = false;
                FinishBtn.transform.GetChild(0).GetComponent<Text>().color = new Color(1f, 1f, 1f, 0.5f);
            }
        }
        else
        {
            isFinish = false;
            FinishBtn.transform.GetChild(0).GetComponent<Text>().color = new Color(1f, 1f, 1f, 0.5f);
        }
    }
    /// <summary>
    /// Raises one part to a minimum local y of 0.1 when it has sunk below that, keeping x and z.
    /// For example, a wing at local y 0.05 moves to 0.1, while one at 0.3 is left alone. A negative
    /// index means the part type was never placed, and a null part reference also returns early.
    /// The check uses local position, so the floor is relative to the part's parent.
    /// </summary>
    private void checklowestYValue(int index, PlaneUnitType put)
    {
        float minHigh = 0.1f;
        if (index < 0)
        {
            return;
        }
        if (put == PlaneUnitType.BODY)
        {
            if (PlaneBody == null)
            {
                return;
            }
            if (minHigh > PlaneBody.transform.localPosition.y)
            {
                Vector3 pos = PlaneBody.transform.localPosition;
                PlaneBody.transform.localPosition = new Vector3(pos.x, minHigh, pos.z);
            }
        }
        else if (put == PlaneUnitType.LWING)
        {
            if (LeftWing == null)
            {
                return;
            }
            if (minHigh > LeftWing.transform.localPosition.y)
            {
                Vector3 pos = LeftWing.transform.localPosition;
                LeftWing.transform.localPosition = new Vector3(pos.x, minHigh, pos.z);
            }
        }
        else if (put == PlaneUnitType.RWING)
        {
            if (RightWing == null)
            {
                return;
            }
            if (minHigh > RightWing.transform.localPosition.y)
            {
                Vector3 pos = RightWing.transform.localPosition;
                RightWing.transform.localPosition = new Vector3(pos.x, minHigh, pos.z);
            }
        }
        else if (put == PlaneUnitType.LTAIL)
        {
            if (Tail_H_L == null)
            {
                return;
            }
            if (minHigh > Tail_H_L.transform.localPosition.y)
            {
                Vector3 pos = Tail_H_L.transform.localPosition;
                Tail_H_L.transform.localPosition = new Vector3(pos.x, minHigh, pos.z);
            }
        }
        else if (put == PlaneUnitType.RTAIL)
        {
            if (Tail_H_R == null)
            {
                return;
            }
            if (minHigh > Tail_H_R.transform.localPosition.y)
            {
                Vector3 pos = Tail_H_R.transform.localPosition;
                Tail_H_R.transform.localPosition = new Vector3(pos.x, minHigh, pos.z);
            }
        }
        else if (put == PlaneUnitType.VTAIL)
        {
            if (Tail_V == null)
            {
                return;
            }
            if (minHigh > Tail_V.transform.localPosition.y)
            {
                Vector3 pos = Tail_V.transform.localPosition;
                Tail_V.transform.localPosition = new Vector3(pos.x, minHigh, pos.z);
            }
        }
    }
    /// <summary>
    /// Fills the parameter panel for one transform: position, rotation as the Inspector shows it,
    /// size, and mass when the Editor panel is open. Objects without a MeshFilter are skipped
    /// entirely, so the panel keeps its previous text for them.
    /// </summary>
    private void DisplayectParameter(Transform tr)
    {
        if (tr.GetComponent<MeshFilter>() == null)
        {
            return;
        }

        //位置
        float z = tr.localPosition.z;
        float y = tr.localPosition.y;
        float x = tr.localPosition.x;
        ParameterPanel.transform.Find("pos").GetComponent<Text>().text =
    string.Format("位置     <color=#FF0000>X:</color>{0}，<color=#00FF00>Y:</color>{1}，<color=#0000FF>Z:</color>{2}", x.ToString("0.00"), y.ToString("0.00"),
    z.ToString("0.00"));

        //角度
        Vector3 v3 = GetInspectorRotationValueMethod(tr);

        // The Inspector angles are negated and their axes swapped, with x feeding the displayed Z
        // and z the displayed X. Any result above 180 has 360 subtracted: an Inspector x of -200
        // becomes 200 and then -160. Only the upper side is wrapped, so an Inspector value of 200
        // is shown as -200.
        float rz = -v3.x;
        if (rz>180)
        {
            rz -= 360;
        }
        float ry = -v3.y;
        if (ry > 180)
        {
            ry -= 360;
        }
        float rx = -v3.z;
        if(rx>180)
        {
            rx -= 360;
        }
        ParameterPanel.transform.Find("rot").GetComponent<Text>().text =
    string.Format("角度     <color=#FF0000>X:</color>{0}，<color=#00FF00>Y:</color>{1}，<color=#0000FF>Z:</color>{2}", rx.ToString("0.00"), ry.ToString("0.00"),
    rz.ToString("0.00"));

        //尺寸
        Vector3 size = tr.GetComponent<MeshFilter>().mesh.bounds.size;
        // Size multiplies the local mesh bounds by lossyScale, the world scale, so scaling on
        // parent objects is included.
        Vector3 localScale = tr.lossyScale;

        float wx = size.x * localScale.x;
        float wy = size.y * localScale.y;
        float wz = size.z * localScale.z;

        // For both wings and both horizontal tails, height and length come from the mesh under the
        // second child's first child, while width still comes from the part's own mesh. GetWeight
        // and GetSize apply the same rule, so all three agree.
        if (tr.name.Equals("左机翼") || tr.name.Equals("右机翼") || tr.name.Equals("左尾翼") || tr.name.Equals("右尾翼"))
        {
            if (tr.GetChild(1) != null)
            {
                Vector3 vChildSize = tr.GetChild(1).GetChild(0).GetComponent<MeshFilter>().mesh.bounds.size;
                wy = vChildSize.y * localScale.y;
                wz = vChildSize.z * localScale.z;
            }
        }

        // The size line is left untouched while the SelectEdit panel is active.
        if (UIroot.Find("SelectEdit").gameObject.activeInHierarchy==false)
        {
            ParameterPanel.transform.Find("sca").GetComponent<Text>().text =
            string.Format("尺寸    <color=#FF0000>宽:</color>{0}，<color=#00FF00>高:</color>{1}，<color=#0000FF>长:</color>{2}", wx.ToString("0.00"), wy.ToString("0.00"),
            wz.ToString("0.00"));
        }

        //质量
        if(UIroot.Find("Editor").gameObject.activeInHierarchy==true)
        {
            // The propeller's mass line names its engine by thrustType 0 to 3 instead of by object
            // name. A thrustType outside that range leaves the line unchanged, while GetWeight
            // would still give the highest-tier weight for it.
            if (tr.name.Equals("螺旋桨") == false)
            {
                ParameterPanel.transform.Find("weight").GetComponent<Text>().text =
                    string.Format("质量     {0} {1}KG", tr.name, GetWeight(tr).ToString("0.00"));
            }
            else
            {
                if (PlaneDataManager.Instance._PlaneData.thrustType == 0)
                {
                    ParameterPanel.transform.Find("weight").GetComponent<Text>().text =
                    string.Format("质量     {0} {1}KG", "低功率发动机", GetWeight(tr).ToString("0.00"));
                }
                else if (PlaneDataManager.Instance._PlaneData.thrustType == 1)
                {
                    ParameterPanel.transform.Find("weight").GetComponent<Text>().text =
                    string.Format("质量     {0} {1}KG", "中功率发动机", GetWeight(tr).ToString("0.00"));
                }
                else if (PlaneDataManager.Instance._PlaneData.thrustType == 2)
                {
                    ParameterPanel.transform.Find("weight").GetComponent<Text>().text =
                    string.Format("质量     {0} {1}KG", "高功率发动机", GetWeight(tr).ToString("0.00"));
                }
                else if (PlaneDataManager.Instance._PlaneData.thrustType == 3)
                {
                    ParameterPanel.transform.Find("weight").GetComponent<Text>().text =
                    string.Format("质量     {0} {1}KG", "极高功率发动机", GetWeight(tr).ToString("0.00"));
                }
            }

        }
    }
    /// <summary>
    /// Truncates toward zero to two decimals instead of rounding. For example, 1.239 becomes 123.9,
    /// the int cast gives 123, and the result is 1.23; -1.239 likewise becomes -1.23.
    /// </summary>
    private float RoundFloat(float number)
    {
        number *= 100f;
        return float.Parse(((int)number *0.01f).ToString("0.00"));
    }
    /// <summary>
    /// Rounds, not truncates, each component to three decimals by formatting with "0.000" and
    /// parsing back, so 1.23456 becomes 1.235.
    /// </summary>
    private Vector3 RoundLocalScale(Vector3 scale)
    {
        float x = float.Parse(scale.x.ToString("0.000"));
        float y = float.Parse(scale.y.ToString("0.000"));
        float z = float.Parse(scale.z.ToString("0.000"));
        return new Vector3(x, y, z);
    }
    /// <summary>
    /// 将浮点数保留两位小数（省略后续小数）。
    /// </summary>
    /// <param name="v"></param>
    /// <returns></returns>
    private Vector3 AlignV3Float(Vector3 v)
    {
        float x = RoundFloat(v.x);
        float y = RoundFloat(v.y);
        float z = RoundFloat(v.z);

        return new Vector3(x, y, z);
    }

    /// <summary>
    /// Reads the Euler angles the Unity Inspector displays, which can differ from localEulerAngles.
    /// It calls Transform's non-public rotationOrder property and GetLocalEulerAngles method
    /// through reflection, so it depends on those members existing on the running engine.
    /// </summary>
    public Vector3 GetInspectorRotationValueMethod(Transform transform)
    {
        System.Type transformType = transform.GetType();

        System.Reflection.PropertyInfo m_propertyInfo_rotationOrder = transformType.GetProperty("rotationOrder", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic); //获取 Transform的 "rotationOrder" 属性信息, （该属性是一个私有属性）
        object m_OldRotationOrder = m_propertyInfo_rotationOrder.GetValue(transform, null); //获取材质面板中 显示的欧拉角对应的旋转顺序

        System.Reflection.MethodInfo m_methodInfo_GetLocalEulerAngles = transformType.GetMethod("GetLocalEulerAngles", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic); //反射 出Transform下的  "GetLocalEulerAngles" 方法信息
        object eulerAngles = m_methodInfo_GetLocalEulerAngles.Invoke(transform, new object[] { m_OldRotationOrder });



        // The vector is turned back into numbers through its string form. For "(10.0, 20.0,
        // 30.0)", the first Remove drops the opening parenthesis, the second drops the closing one
        // at the original length minus two, and splitting on commas yields x, y and z. Precision
        // is limited to the digits ToString prints.
        string[] temp = eulerAngles.ToString().Remove(0, 1).Remove(eulerAngles.ToString().Length - 2, 1).Split(',');

        return new Vector3(float.Parse(temp[0]), float.Parse(temp[1]), float.Parse(temp[2]));
    }
    //展示机身总重量

    private float ShowTotalWeight()
    {
        // Total mass is the six part masses, plus the pole masses of the body and both wings, plus
        // an engine weight chosen by thrustType, where any value other than 0, 1 or 2 takes the
        // highest tier. Unplaced parts have index -1 and contribute 0.
        float w = GetWeight(GetObjectTransform(moduleIndex.BodyIndex, PlaneUnitType.BODY)) +
            GetWeight(GetObjectTransform(moduleIndex.LeftWingIndex, PlaneUnitType.LWING)) +
            GetWeight(GetObjectTransform(moduleIndex.RightWingIndex, PlaneUnitType.RWING)) +
            GetWeight(GetObjectTransform(moduleIndex.TailHLIndex, PlaneUnitType.LTAIL)) +
            GetWeight(GetObjectTransform(moduleIndex.TailHRIndex, PlaneUnitType.RTAIL)) +
            GetWeight(GetObjectTransform(moduleIndex.TailVIndex, PlaneUnitType.VTAIL))

            + GetPoleWeight(GetObjectTransform(moduleIndex.BodyIndex, PlaneUnitType.BODY)) +
            GetPoleWeight(GetObjectTransform(moduleIndex.LeftWingIndex, PlaneUnitType.LWING)) +
            GetPoleWeight(GetObjectTransform(moduleIndex.RightWingIndex, PlaneUnitType.RWING));

        if (PlaneDataManager.Instance._PlaneData.thrustType == 0)
        {
            w += lowThrustTypeWeight;
        }
        else if (PlaneDataManager.Instance._PlaneData.thrustType == 1)
        {
            w += mediumThrustTypeWeight;
        }
        else if (PlaneDataManager.Instance._PlaneData.thrustType == 2)
        {
            w += highThrustTypeWeight;
        }
        else
        {
            w += highestThrustTypeWeight;
        }

        Debug.Log(GetWeight(GetObjectTransform(moduleIndex.BodyIndex, PlaneUnitType.BODY)) + "--" +
            GetWeight(GetObjectTransform(moduleIndex.LeftWingIndex, PlaneUnitType.LWING)) + "--" +
            GetWeight(GetObjectTransform(moduleIndex.RightWingIndex, PlaneUnitType.RWING)) + "--" +
            GetWeight(GetObjectTransform(moduleIndex.TailHLIndex, PlaneUnitType.LTAIL)) + "--" +
            GetWeight(GetObjectTransform(moduleIndex.TailHRIndex, PlaneUnitType.RTAIL)) + "--" +
            GetWeight(GetObjectTransform(moduleIndex.TailVIndex, PlaneUnitType.VTAIL)) + "--" +

            GetPoleWeight(GetObjectTransform(moduleIndex.BodyIndex, PlaneUnitType.BODY)) + "--" +
            GetPoleWeight(GetObjectTransform(moduleIndex.LeftWingIndex, PlaneUnitType.LWING)) + "--" +
            GetPoleWeight(GetObjectTransform(moduleIndex.RightWingIndex, PlaneUnitType.RWING)));

        Debug.Log("totalweight:" + w);
        // Besides returning the total, each part weight is stored on PlaneDataManager's plane
        // data, recomputed once more rather than reused from the sum.
        PlaneDataManager.Instance._PlaneData.BodyWeight = GetWeight(GetObjectTransform(moduleIndex.BodyIndex, PlaneUnitType.BODY));
        PlaneDataManager.Instance._PlaneData.LwingWeight = GetWeight(GetObjectTransform(moduleIndex.LeftWingIndex, PlaneUnitType.LWING));
        PlaneDataManager.Instance._PlaneData.RwingWeight = GetWeight(GetObjectTransform(moduleIndex.RightWingIndex, PlaneUnitType.RWING));
        PlaneDataManager.Instance._PlaneData.LtailWeight = GetWeight(GetObjectTransform(moduleIndex.TailHLIndex, PlaneUnitType.LTAIL));
        PlaneDataManager.Instance._PlaneData.RtailWeight = GetWeight(GetObjectTransform(moduleIndex.TailHRIndex, PlaneUnitType.RTAIL));
        PlaneDataManager.Instance._PlaneData.VtailWeight = GetWeight(GetObjectTransform(moduleIndex.TailVIndex, PlaneUnitType.VTAIL));

        return w;
    }
    private float ShowPolesWeight()
    {
        // Only the body and the two wings carry a pole in this sum; an unplaced one of them adds
        // 0.
        return GetPoleWeight(GetObjectTransform(moduleIndex.BodyIndex, PlaneUnitType.BODY)) 
            + GetPoleWeight(GetObjectTransform(moduleIndex.LeftWingIndex, PlaneUnitType.LWING)) +
            GetPoleWeight(GetObjectTransform(moduleIndex.RightWingIndex, PlaneUnitType.RWING));
    }
    /// <summary>
    /// 获取连接杆的重量
    /// </summary>
    /// <param name="tr"></param>
    /// <returns></returns>
    private float GetPoleWeight(Transform tr)
    {
        // A null part has no pole and weighs 0.
        if (tr == null)
        {
            return 0f;
        }
        //获取连接杆对象
        tr = tr.Find("CubeJ").GetComponent<CheckTouchDistance>().pole;
        // Because tr was reassigned, the size below is that of the pole found through the part's
        // CubeJ child, not the part itself.
        Vector3 size = tr.GetComponent<MeshFilter>().mesh.bounds.size;

        float wx = size.x * tr.lossyScale.x;
        float wy = size.y * tr.lossyScale.y;
        float wz = size.z * tr.lossyScale.z;

        float weight = 0;
        // Pole mass is its world-scaled bounding-box volume times 900, rounded to two decimals by
        // the string round trip. For example, 0.1 x 0.1 x 2 gives 0.02 x 900 = 18.00.
        weight = wx * wy * wz * 900f;

        return float.Parse(weight.ToString("0.00"));
    }
    /// <summary>
    /// 计算重量
    /// </summary>
    /// <param name="tr"></param>
    /// <returns></returns>
    private float GetWeight(Transform tr)
    {
        // A missing part weighs 0, which lets the totals sum parts that were never placed.
        if (tr == null)
        {
            return 0f;
        }
        Vector3 size = tr.GetComponent<MeshFilter>().mesh.bounds.size;

        float wx = size.x * tr.lossyScale.x;
        float wy = size.y * tr.lossyScale.y;
        float wz = size.z * tr.lossyScale.z;

        if (tr.name.Equals("左机翼") || tr.name.Equals("右机翼") || tr.name.Equals("左尾翼") || tr.name.Equals("右尾翼"))
        {
            if (tr.GetChild(1) != null)
            {
                Vector3 vChildSize = tr.GetChild(1).GetChild(0).GetComponent<MeshFilter>().mesh.bounds.size;
                wy = vChildSize.y * tr.lossyScale.y;
                wz = vChildSize.z * tr.lossyScale.z;
            }
        }
        float weight = 0;
        // Density depends on the name: 65 for the body, InitPlaneOld.densityCoef for the tails, a
        // fixed engine weight for the propeller, and 50 for the wings and any other name.
        // Dimensions are rounded to two decimals first, so a body of 2.004 x 0.5 x 3.996 becomes
        // 2.00 x 0.50 x 4.00 and weighs 4 x 65 = 260.
        if (tr.name.Equals("机身"))
        {
            wx = (float)Math.Round(wx, 2);
            wy = (float)Math.Round(wy, 2);
            wz = (float)Math.Round(wz, 2);
            weight = wx * wy * wz * 65f;
        }
        else if (tr.name.Equals("左尾翼") || tr.name.Equals("右尾翼"))
        {
            wx = (float)Math.Round(wx, 2);
            wy = (float)Math.Round(wy, 2);
            wz = (float)Math.Round(wz, 2);
            weight = wx * wy * wz * InitPlaneOld.densityCoef;
        }
        else if (tr.name.Equals("垂直尾翼"))
        {
            wx = (float)Math.Round(wx, 2);
            wy = (float)Math.Round(wy, 2);
            wz = (float)Math.Round(wz, 2);
            weight = wx * wy * wz * InitPlaneOld.densityCoef;
        }
        else if (tr.name.Equals("螺旋桨"))
        {
            // The propeller's weight ignores its mesh entirely, and any thrustType other than 0, 1
            // or 2 falls through to the highest weight.
            if (PlaneDataManager.Instance._PlaneData.thrustType == 0)
            {
                weight = lowThrustTypeWeight;
            }
            else if (PlaneDataManager.Instance._PlaneData.thrustType == 1)
            {
                weight = mediumThrustTypeWeight;
            }
            else if (PlaneDataManager.Instance._PlaneData.thrustType == 2)
            {
                weight = highThrustTypeWeight;
            }
            else
            {
                weight = highestThrustTypeWeight;
            }
        }
        else
        {
            wx = (float)Math.Round(wx, 2);
            wy = (float)Math.Round(wy, 2);
            wz = (float)Math.Round(wz, 2);
            weight = wx * wy * wz * 50f;
        }

        // The result is formatted with two decimals and parsed back, which rounds the mass to
        // hundredths.
        return float.Parse(weight.ToString("0.00"));
    }
    /// <summary>
    /// 展示整个机身信息
    /// </summary>
    public void ShowTotalParameter()
    {
        // Computes the assembled plane's overall size. Width is the body plus both wing widths,
        // height is the body's local y plus half its height plus the vertical tail height, and
        // length is the body length alone. For example, a body at y 1 of size 1 x 0.6 x 5, wings 3
        // wide each and a tail 0.8 high show 7.00, 2.10 and 5.00. Missing wings or tail count as
        // 0.
        float b_wx = 0; float l_wx = 0; float r_wx = 0;
        float b_wy = 0; float t_Tail_Vy = 0; float b_wz = 0;

        if (PlaneBody != null)
        {
            Vector3 bodySize = GetSize(PlaneBody.transform);
            b_wx = bodySize.x;
            b_wy = bodySize.y;
            b_wz = bodySize.z;
        }

        if (LeftWing != null)
        {
            l_wx = GetSize(LeftWing.transform).x;
        }
        if (RightWing != null)
        {
            r_wx = GetSize(RightWing.transform).x;
        }
        if (Tail_V != null)
        {
            t_Tail_Vy = GetSize(Tail_V.transform).y;
        }

        float wwx = b_wx + l_wx + r_wx;
        // The body's centre height plus half its height gives the top of the body, and the full
        // vertical tail height is stacked on top of it.
        float whhy = PlaneBody.transform.localPosition.y + b_wy / 2 + t_Tail_Vy;
        float wwz = b_wz;

        ParameterPanel.transform.Find("sca").GetComponent<Text>().text =
        string.Format("尺寸    <color=#FF0000>宽:</color>{0}，<color=#00FF00>高:</color>{1}，<color=#0000FF>长:</color>{2}", wwx.ToString("0.00"), whhy.ToString("0.00"),
        wwz.ToString("0.00"));
    }
    /// <summary>
    /// Returns world-scaled mesh bounds, with both wings and both horizontal tails taking height
    /// and length from their inner child mesh, matching what DisplayectParameter shows. Unlike
    /// GetWeight, nothing is rounded.
    /// </summary>
    private Vector3 GetSize(Transform tr)
    {
        Vector3 size = tr.GetComponent<MeshFilter>().mesh.bounds.size;

        float wx = size.x * tr.lossyScale.x;
        float wy = size.y * tr.lossyScale.y;
        float wz = size.z * tr.lossyScale.z;

        if (tr.name.Equals("左机翼") || tr.name.Equals("右机翼") || tr.name.Equals("左尾翼") || tr.name.Equals("右尾翼"))
        {
            if (tr.GetChild(1) != null)
            {
                Vector3 vChildSize = tr.GetChild(1).GetChild(0).GetComponent<MeshFilter>().mesh.bounds.size;
                wy = vChildSize.y * tr.lossyScale.y;
                wz = vChildSize.z * tr.lossyScale.z;
            }
        }
        return new Vector3(wx, wy, wz);
    }
    //获取Key值为index的结构体内的物体
    private Transform GetObjectTransform(int index, PlaneUnitType type)
    {
        // -1 marks a part type not yet placed and yields null, which GetWeight and GetPoleWeight
        // treat as zero mass. Other values index planeProtoTypes directly, and an unlisted type
        // also returns null.
        if (index == -1)
        {
            return null;
        }
        if (type == PlaneUnitType.BODY)
        {
            return planeProtoTypes[index].PlaneBody;
        }
        else if (type == PlaneUnitType.LWING)
        {
            return planeProtoTypes[index].LeftWing;
        }
        else if (type == PlaneUnitType.RWING)
        {
            return planeProtoTypes[index].RightWing;
        }
        else if (type == PlaneUnitType.LTAIL)
        {
            return planeProtoTypes[index].Tail_H_L;
        }
        else if (type == PlaneUnitType.RTAIL)
        {
            return planeProtoTypes[index].Tail_H_R;
        }
        else if (type == PlaneUnitType.VTAIL)
        {
            return planeProtoTypes[index].Tail_V;
        }
        return null;
    }
    private PlaneUnitType? GetPlaneUnitTypeByName(string name)
    {
        // Only the wings and tails are mapped; the body, the propeller and any other name give
        // null.
        if (name.Equals("左机翼"))
        {
            return PlaneUnitType.LWING;
        }
        else if (name.Equals("右机翼"))
        {
            return PlaneUnitType.RWING;
        }
        else if (name.Equals("左尾翼"))
        {
            return PlaneUnitType.LTAIL;
        }
        else if (name.Equals("右尾翼"))
        {
            return PlaneUnitType.RTAIL;
        }
        else if (name.Equals("垂直尾翼"))
        {
            return PlaneUnitType.VTAIL;
        }
        else
        {
            return null;
        }
    }

    public void UPloadTexture(Texture2D tex)
    {
        // Sends the texture as PNG bytes in a form field named chartlet, together with a folder
        // field. The post runs as a coroutine on this MonoBehaviour, so it stops if this object is
        // disabled or destroyed. netManager.version 0 selects the professional editor's upload
        // constant, and any other value selects the personal one.
        WWWForm form = new WWWForm();
        form.AddField("folder", "upload/");
        form.AddBinaryData("chartlet", tex.EncodeToPNG(), "image/png");
        if (netManager.version==0)
        {
            StartCoroutine(netManager.PostPlaneTexture(Adress.EEditorProfessional_upload_chartlet, form, 0));
        }
        else
        {
            StartCoroutine(netManager.PostPlaneTexture(Adress.EditorPersonal_upload_chartlet, form, 0));
        }
    }

    public void UseLowPowerStartTest()
    {
        // In contest mode the timer is paused before leaving the editor, and the test scene is
        // loaded by enum. Outside contests, the PlaneTestMenu scene is loaded by name. Both paths
        // use the loading image for scene index 4.
        if (NetworkManager.isContest)
        {
            ContestTimerManager.Instance.PauseTimer();
        }
        // Thrust and the cleared plane name are set before TransferAirplaneParameter runs, so that
        // call sees them.
        PlaneDataManager.Instance._PlaneData.thrust = 3000;
        PlaneDataManager.Instance.currentPlaneName = "";
        TransferAirplaneParameter();
        // Restores the default system cursor before the scene changes.
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        if (NetworkManager.isContest)
        {
            SceneLoader.Instance.LoadScene(SceneEnum.TestScene, GetImageIndexBySceneIndex(4));
        }
        else
        {
            SceneLoader.Instance.LoadScene("PlaneTestMenu", GetImageIndexBySceneIndex(4));
        }
    }
    public void UseHighPowerStartTest()
    {
        // Like the low-power path this sets thrust and transfers the parameters, here with 3500.
        // It does not pause a contest timer or clear the plane name, and it returns to MainPage
        // using the loading image for scene index 1.
        PlaneDataManager.Instance._PlaneData.thrust = 3500;
        TransferAirplaneParameter();
        SceneLoader.Instance.LoadScene(SceneEnum.MainPage, GetImageIndexBySceneIndex(1));
    }
}
