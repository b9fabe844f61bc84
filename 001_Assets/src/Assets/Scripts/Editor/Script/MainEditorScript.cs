/*
 * Builds and tracks the parts of the aircraft in the editor, saves its state between sessions and
 * runs the contest countdown. HideOrShowPlaneBody turns a part on and, unless
 * NetworkManager.isTest is set, gives it a random scale that SetStandValue turns into rounded
 * sizes. It then records the change with RecordEditor so it can be undone. SetTempData and
 * TransferAirplaneParameter copy the local transforms of six parts into
 * PlaneDataManager.Instance._PlaneData; SetTempData also writes them as JSON to tempdata.txt,
 * which CheckTempData and CheckColorTemp read back at startup. Wing and tail textures are cached
 * as four PNG files in streamingAssets, always in the order left wing, right wing, left tail,
 * right tail. In contest mode, randomBodyScale and randomPartScales keep one random size per part
 * so later regenerations reuse it.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using RuntimeHandle;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;


public partial class MainEditorScript : MonoBehaviour
{
    public Color planebtnColor = new Color(27f / 255f, 1, 0f / 255f);
    
    // 记录上一次通过“换色”按钮设置的自定义通道索引（-1表示未设置过）
    private int replaceCustomColorIndex = -1;

    public List<float> areaList = new List<float>();  // 保存各个部件的投影面积

    // 随机部件缓存：保证暂存/保存/发射/模拟使用同一份随机索引
    private Dictionary<PlaneUnitType, int?> randomPartIndices = new Dictionary<PlaneUnitType, int?>();
    /// <summary>
    /// Filled only by HideOrShowPlaneBody in contest mode, keyed by part type; a key whose value is
    /// null counts as not yet generated, so a new random scale is made and stored.
    /// </summary>
    private Dictionary<PlaneUnitType, Vector3?> randomPartScales = new Dictionary<PlaneUnitType, Vector3?>();

    public List<CollisionPart> collisionParts = new List<CollisionPart>();
    public List<Mesh> highMeshList = new List<Mesh>();
    public List<Mesh> lowMeshList = new List<Mesh>();
    public List<MeshCollider> meshColliders = new List<MeshCollider>();

    // 推力系数
    public static float lowThrustTypeWeight = 100f;
    public static float mediumThrustTypeWeight = 200f;
    public static float highThrustTypeWeight = 350f;
    public static float highestThrustTypeWeight = 750f;

    /// <summary>
    /// Puts msg into the Text found through a fixed child path under "Scroll View", then sizes the
    /// scroll content at 30 units of height per line. A message with three lines, split on CRLF, CR
    /// or LF, gets a height of 90. The x of sizeDelta is 0, so the width follows the anchors.
    /// </summary>
    private void ShowPanelMessage(string msg)//开启消息提示Panel
    {
        TipsPanel.SetActive(true);
        TipsPanel.transform.Find("Scroll View").GetChild(0).GetChild(0).GetChild(0).GetComponent<Text>().text = msg;
        string[] strArr = msg.Split(new[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
        TipsPanel.transform.Find("Scroll View").GetChild(0).GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(0, strArr.Length * 30);
    }
    /// <summary>
    /// An inactive left wing counts as ready, so missing parts never block. An active one is ready
    /// only once CollisionLimitation on PlaneBody sets isLeftWingReady. The four checks below
    /// follow the same pattern for the other surfaces.
    /// </summary>
    private bool checkLWready()
    {
        bool flag = false;
        if (LeftWing.gameObject.activeSelf && PlaneBody.GetComponent<CollisionLimitation>().isLeftWingReady)
        {
            flag = true;
        }else if (!LeftWing.gameObject.activeSelf) {
            flag = true;
        }
        return flag;
    }
    private bool checkRWready()
    {
        bool flag = false;
        if (RightWing.gameObject.activeSelf && PlaneBody.GetComponent<CollisionLimitation>().isRightWingReady)
        {
            flag = true;
        }else if (!RightWing.gameObject.activeSelf) {
            flag = true;
        }
        return flag;
    }
    private bool checkTHLready()
    {
        bool flag = false;
        if (Tail_H_L.gameObject.activeSelf && PlaneBody.GetComponent<CollisionLimitation>().isTailHLReady)
        {
            flag = true;
        }
        else if (!Tail_H_L.gameObject.activeSelf) {
            flag = true;

        }
        return flag;
    }
    private bool checkTHRready()
    {
        bool flag = false;
        if (Tail_H_R.gameObject.activeSelf && PlaneBody.GetComponent<CollisionLimitation>().isTailHRReady)
        {
            flag = true;
        }
        else if (!Tail_H_R.gameObject.activeSelf)
        {
            flag = true;
        }
        return flag;
    }
    private bool checkTHVready()
    {
        bool flag = false;
        if (Tail_V.gameObject.activeSelf && PlaneBody.GetComponent<CollisionLimitation>().isTailVReady)
        {
            flag = true;
        }
        else if (!Tail_V.gameObject.activeSelf)
        {
            flag = true;
        }
        return flag;
    }

    /// <summary>
    /// True only when all five surfaces pass; &amp;&amp; stops at the first false check. The body
    /// and the thrust object are not checked.
    /// </summary>
    private bool CheckPlaneUnitCompletion()
    {
        bool flag = false;

        flag = checkLWready() && checkRWready() && checkTHLready() && checkTHRready() && checkTHVready();

        return flag;

    }


    /// <summary>
    /// Always activates obj, whatever the method name suggests. When obj is resized it gets a
    /// random scale and a set local position; the propeller keeps its own. It then stores one undo
    /// step: a SwitchObject pair when prevStep is given, otherwise a showObject step with no
    /// previous state.
    /// </summary>
    private void HideOrShowPlaneBody(GameObject obj, DoStep prevStep)
    {
        float scale = 1f;
        obj.SetActive(true);

        // createStandPart is overwritten on every call, so only the test flag decides whether
        // sizes stay standard.
        if (NetworkManager.isTest)
        {
            createStandPart = true;
        }
        else
        {
            createStandPart = false;
        }

        // 非标准件尺寸随机生成：机身与其他部件都随机
        if (!createStandPart)
        {
            if (obj.name.Equals("机身"))
            {
                // 竞赛模式：首次生成并缓存，后续直接复用
                if (NetworkManager.isContest && randomBodyScale.HasValue)
                {
                    // The cached raw vector goes through SetStandValue again, so the body gets the
                    // same scale as long as its mesh bounds have not changed.
                    obj.transform.localScale = SetStandValue(obj.transform, randomBodyScale.Value);
                }
                else
                {
                    Vector3 bodyScale;
                    // getRandomFloat(10, 13) gives 1.0 to 1.3 in steps of 0.1. Body index 1 gets X
                    // and Z from 1.0 to 1.3 and Y from 1.0 to 1.1; index 0 and any other index
                    // fall to the last branch, with X and Z up to 1.6. scale is 1, so the
                    // multiplications change nothing.
                    if (moduleIndex.BodyIndex == 1)
                    {
                        bodyScale = new Vector3(
                            getRandomFloat(10, 13) * scale,
                            getRandomFloat(10, 11) * scale,
                            getRandomFloat(10, 13) * scale
                            );
                    }
                    else if (moduleIndex.BodyIndex == 2)
                    {
                        bodyScale = new Vector3(
                            getRandomFloat(10, 13) * scale,
                            getRandomFloat(10, 13) * scale,
                            getRandomFloat(10, 13) * scale
                            );
                    }
                    else
                    {
                        bodyScale = new Vector3(
                            getRandomFloat(10, 16) * scale,
                            getRandomFloat(10, 13) * scale,
                            getRandomFloat(10, 16) * scale
                            );
                    }
                    // The value cached is the raw random vector, before SetStandValue rounds or
                    // caps it.
                    if (NetworkManager.isContest)
                    {
                        randomBodyScale = bodyScale;
                    }
                    obj.transform.localScale = SetStandValue(obj.transform, bodyScale);
                }
                
                // Body index 1 sits at height 2; every other index uses 1.7.
                if (moduleIndex.BodyIndex == 0)
                {
                    obj.transform.localPosition = RoundLocalPosition(new Vector3(0, 1.7f, 0));
                }
                else if (moduleIndex.BodyIndex == 1)
                {
                    obj.transform.localPosition = RoundLocalPosition(new Vector3(0, 2f, 0));
                }
                else if (moduleIndex.BodyIndex == 2)
                {
                    obj.transform.localPosition = RoundLocalPosition(new Vector3(0, 1.7f, 0));
                }
                else
                {
                    obj.transform.localPosition = RoundLocalPosition(new Vector3(0, 1.7f, 0));
                }
                // Rounds the Euler angles to two decimals and keeps the rotation as it is
                // otherwise.
                obj.transform.localRotation = RoundLocalRotation(obj.transform.localRotation);
            }
            else if(!obj.name.Equals("螺旋桨"))
            {
                // 其他部件随机生成
                // 竞赛：首次生成并缓存，后续直接复用（保证预览/保存/模拟一致）
                PlaneUnitType? unitType = GetPlaneUnitTypeByName(obj.name);

                Vector3 randomScale;

                if (NetworkManager.isContest && unitType.HasValue)
                {
                    // 尝试从缓存获取
                    if (randomPartScales.ContainsKey(unitType.Value) && randomPartScales[unitType.Value].HasValue)
                    {
                        randomScale = randomPartScales[unitType.Value].Value;
                    }
                    else
                    {
                        // Each axis comes from 0.3 to 3.0; for example getRandomFloat(3, 30) calls
                        // Next(3, 31).
                        randomScale = new Vector3(
                            getRandomFloat(3, 30) * scale,
                            getRandomFloat(3, 30) * scale,
                            getRandomFloat(3, 30) * scale
                        );
                        randomPartScales[unitType.Value] = randomScale;
                    }
                }
                else
                {
                    randomScale = new Vector3(
                        getRandomFloat(3, 30) * scale,
                        getRandomFloat(3, 30) * scale,
                        getRandomFloat(3, 30) * scale
                    );
                }
                
                obj.transform.localScale = SetStandValue(obj.transform, randomScale);
                // Every resized part other than the body is placed at this fixed local point,
                // which is not rounded.
                obj.transform.localPosition = new Vector3(0.5f, 2.1f, 11f);
                obj.transform.localRotation = RoundLocalRotation(obj.transform.localRotation);
            }

        }

        // RecordEditor must be on the same GameObject; GetComponent returns null otherwise and the
        // step cannot be recorded.
        RecordEditor recordScript = this.transform.GetComponent<RecordEditor>();
        
        // A step stores the world position and rotation but the local scale, taken after the
        // resize above.
        if (prevStep != null)
        {
            DoStep curstep = new DoStep()
            {
                optObject = obj.transform,
                isChangeActive = true,
                stepPostion = obj.transform.position,
                stepRotation = obj.transform.rotation,
                stepScale = obj.transform.localScale
            };

            recordScript.AddNewEditorStep(OptType.SwitchObject, prevStep, curstep);
            // A new step clears the redo state.
            recordScript.isRedo = false;

        }
        else {
            DoStep curstep = new DoStep()
            {
                optObject = obj.transform,
                isChangeActive = true,
                stepPostion = obj.transform.position,
                stepRotation = obj.transform.rotation,
                stepScale = obj.transform.localScale
            };
            recordScript.AddNewEditorStep(OptType.showObject, curstep, null);
            recordScript.isRedo = false;
        }

        // Shows the runtime transform handle once a part is shown.
        rth.transform.gameObject.SetActive(true);
    }

    /// <summary>
    /// Turns a scale factor into a localScale whose mesh size, bounds times scale, is rounded to
    /// two decimals. For example, bounds x 1.333 and factor 1.1 give 1.4663, rounded to 1.47, so
    /// the scale becomes 1.47 / 1.333 ≈ 1.1028. That result then goes through RoundLocalScale.
    /// </summary>
    private Vector3 SetStandValue(Transform tr, Vector3 ascale)
    {
        if (tr.name.Equals("左机翼") || tr.name.Equals("右机翼") ||tr.name.Equals("左尾翼") || tr.name.Equals("右尾翼"))
        {
            //高模
            var hMesh = tr.GetComponent<MeshFilter>().mesh;
            Vector3 hVerts = hMesh.bounds.size;
            //低模
            var lMesh = tr.GetChild(1).GetChild(0).GetComponent<MeshFilter>().mesh;
            Vector3 lVerts = lMesh.bounds.size;

            // For wings and horizontal tails, X comes from the high-poly mesh on the part itself.
            // Y and Z come from the low-poly mesh at child 1, child 0, so the part needs that
            // child layout.
            float sizeX = hVerts.x * ascale.x;
            float hsizeY = lVerts.y * ascale.y;
            float hsizeZ = lVerts.z * ascale.z;

            sizeX = float.Parse(sizeX.ToString("0.00"));
            hsizeY = float.Parse(hsizeY.ToString("0.00"));
            hsizeZ = float.Parse(hsizeZ.ToString("0.00"));
            if (tr.name.Equals("左机翼") || tr.name.Equals("右机翼"))
            {
                // Thickness floors: wings at least 0.2 and horizontal tails at least 0.05, applied
                // after rounding, so a 0.13 wing is raised to 0.2.
                if (hsizeY < 0.2f)
                {
                    hsizeY = 0.2f;
                }
            }
            if (tr.name.Equals("左尾翼") || tr.name.Equals("右尾翼"))
            {
                if (hsizeY < 0.05f)
                {
                    hsizeY = 0.05f;
                }
            }
            // Each rounded size is divided by the same bounds axis it came from, so the scale
            // reproduces that size exactly.
            float hscaleX = sizeX / hVerts.x;
            float hscaleY = hsizeY / lVerts.y;
            float hscaleZ = hsizeZ / lVerts.z;
            Vector3 sVec3 = new Vector3(hscaleX, hscaleY, hscaleZ);

            return RoundLocalScale(sVec3);

        }
        else
        {
            // All other parts use their own mesh bounds on all three axes.
            var hMesh = tr.GetComponent<MeshFilter>().mesh;
            Vector3 hVerts = hMesh.bounds.size;

            float sizeX = hVerts.x * ascale.x;
            float sizeY = hVerts.y * ascale.y;
            float sizeZ = hVerts.z * ascale.z;

            sizeX = float.Parse(sizeX.ToString("0.00"));
            sizeY = float.Parse(sizeY.ToString("0.00"));
            sizeZ = float.Parse(sizeZ.ToString("0.00"));

            //机身尺寸限制
            if (tr.name.Equals("机身"))
            {
                Debug.Log("机身生成");

                // Caps the body height: index 1 at 1.85, index 2 at 1.5; other indices have no
                // cap.
                if (moduleIndex.BodyIndex == 1 && sizeY > 1.85f)
                {
                    sizeY = 1.85f;

                }
                if (moduleIndex.BodyIndex == 2 && sizeY > 1.5f)
                {
                    sizeY = 1.5f;

                }

            }

            if (tr.name.Equals("垂直尾翼"))
            {
                // Vertical tail thickness along X has a floor of 0.03.
                if (sizeX < 0.03f)
                {
                    sizeX = 0.03f;
                }
            }

            float scaleX = sizeX / hVerts.x;
            float scaleY = sizeY / hVerts.y;
            float scaleZ = sizeZ / hVerts.z;

            Vector3 sVec3 = new Vector3(scaleX, scaleY, scaleZ);

            return RoundLocalScale(sVec3);

        }


    }

    //检查有没有颜色缓存文件
    private void CheckColorTemp()
    {

        string path1 = Application.streamingAssetsPath + "/tempcolor01";  // 左机翼
        string path2 = Application.streamingAssetsPath + "/tempcolor02";  // 右机翼
        string path3 = Application.streamingAssetsPath + "/tempcolor03";  // 左尾翼
        string path4 = Application.streamingAssetsPath + "/tempcolor04";  // 右尾翼
        string data_path = Application.streamingAssetsPath + "/tempdata.txt";
        // tempdata.txt is read before any check, so File.ReadAllText throws FileNotFoundException
        // when it is absent.
        string localitem = File.ReadAllText(data_path);
        // Colors are restored only when all four PNG files exist and the saved data is not empty.
        // With empty data the PNG files are deleted, so old colors are not applied to a new plane.
        // With fewer than four files nothing happens.
        if (File.Exists(path1) && File.Exists(path2) && File.Exists(path3) && File.Exists(path4))
        {
            if (!localitem.Equals(""))
            {
                ReStoreColorTemp();
            }
            else
            {
                DelColorTemp();
            }
        }

    }

    //还原颜色缓存
    private void ReStoreColorTemp()
    {

        MonoBehaviour.print("ReStoreColorTemp");
        byte[] bytes1 = File.ReadAllBytes(Application.streamingAssetsPath + "/tempcolor01");
        // LoadImage replaces the texture contents with the PNG. TexturesList needs at least four
        // entries, in the same order SetColorTemp writes them.
        TexturesList[0].LoadImage(bytes1);
        TexturesList[0].Apply();

        byte[] bytes2 = File.ReadAllBytes(Application.streamingAssetsPath + "/tempcolor02");
        TexturesList[1].LoadImage(bytes2);
        TexturesList[1].Apply();

        byte[] bytes3 = File.ReadAllBytes(Application.streamingAssetsPath + "/tempcolor03");
        TexturesList[2].LoadImage(bytes3);
        TexturesList[2].Apply();

        byte[] bytes4 = File.ReadAllBytes(Application.streamingAssetsPath + "/tempcolor04");
        TexturesList[3].LoadImage(bytes4);
        TexturesList[3].Apply();

    }

    //缓存颜色
    private void SetColorTemp()
    {
        MonoBehaviour.print("SetColorTemp");

       string path1 = Application.streamingAssetsPath + "/tempcolor01";  // 左机翼
       string path2 = Application.streamingAssetsPath + "/tempcolor02";  // 右机翼
       string path3 = Application.streamingAssetsPath + "/tempcolor03";  // 左尾翼
       string path4 = Application.streamingAssetsPath + "/tempcolor04";  // 右尾翼

        // EncodeToPNG needs the textures to be readable. Each file is overwritten, in the index
        // order ReStoreColorTemp reads back.
        byte[] _bytes1 = TexturesList[0].EncodeToPNG();
        File.WriteAllBytes(path1, _bytes1);
        byte[] _bytes2 = TexturesList[1].EncodeToPNG();
        File.WriteAllBytes(path2, _bytes2);
        byte[] _bytes3 = TexturesList[2].EncodeToPNG();
        File.WriteAllBytes(path3, _bytes3);
        byte[] _bytes4 = TexturesList[3].EncodeToPNG();
        File.WriteAllBytes(path4, _bytes4);
    }

    private void SetLocalColor()
    {
        MonoBehaviour.print("SetLocalColor");
        // Creates AircraftTexture if needed, then writes the same four textures as color01 to
        // color04, overwriting earlier files.
        if (!Directory.Exists(Application.streamingAssetsPath + "/AircraftTexture"))
        {
            Directory.CreateDirectory(Application.streamingAssetsPath + "/AircraftTexture");
        }
        string path1 = Application.streamingAssetsPath + "/AircraftTexture/color01.png";  // 左机翼
        string path2 = Application.streamingAssetsPath + "/AircraftTexture/color02.png";  // 右机翼
        string path3 = Application.streamingAssetsPath + "/AircraftTexture/color03.png";  // 左尾翼
        string path4 = Application.streamingAssetsPath + "/AircraftTexture/color04.png";  // 右尾翼

        byte[] _bytes1 = TexturesList[0].EncodeToPNG();
        File.WriteAllBytes(path1, _bytes1);
        byte[] _bytes2 = TexturesList[1].EncodeToPNG();
        File.WriteAllBytes(path2, _bytes2);
        byte[] _bytes3 = TexturesList[2].EncodeToPNG();
        File.WriteAllBytes(path3, _bytes3);
        byte[] _bytes4 = TexturesList[3].EncodeToPNG();
        File.WriteAllBytes(path4, _bytes4);

    }

    //删除缓存颜色
    private void DelColorTemp()
    {
        MonoBehaviour.print("DelColorTemp");
        string path1 = Application.streamingAssetsPath + "/tempcolor01";  // 左机翼
        string path2 = Application.streamingAssetsPath + "/tempcolor02";  // 右机翼
        string path3 = Application.streamingAssetsPath + "/tempcolor03";  // 左尾翼
        string path4 = Application.streamingAssetsPath + "/tempcolor04";  // 右尾翼
        // Each file is deleted only if present, so a partial set is also cleared.
        if (File.Exists(path1))
        {
            File.Delete(path1);
        }
        if (File.Exists(path2))
        {
            File.Delete(path2);
        }
        if (File.Exists(path3))
        {
            File.Delete(path3);
        }
        if (File.Exists(path4))
        {
            File.Delete(path4);
        }

    }

    private void CheckTempData()
    {
          string item = File.ReadAllText(Application.streamingAssetsPath + @"/tempdata.txt");
 
        // Empty data starts an autosave: SetTempData runs after 5 seconds and then every 10
        // seconds, except when the plane came from either hangar. InvokeRepeating finds the method
        // by its name as a string, so renaming SetTempData stops the autosave without any error.
        if (item.Equals(""))
        {
            UnityEngine.Debug.Log("planeDataJson is empty");
            if (!PlaneDataManager.Instance.isFromHanger && !PlaneDataManager.Instance.isFromnNewHanger)
            {
                InvokeRepeating("SetTempData", 5, 10);
            }
        }
        else
        {
            // Saved data exists, so the panel to choose restoring is shown instead of starting the
            // autosave.
            UIroot.Find("SelectRestorePart").gameObject.SetActive(true);
        }

    }




    private void ShowRecoverPartPanel()
    {
    }

    /// <summary>
    /// Points each part field at the matching part of the prototype at that module index; an index
    /// of -1 keeps the current reference. Any index above -1 must be within planeProtoTypes.
    /// </summary>
    private void RefreshPartsIndex()
    {
        if (moduleIndex.BodyIndex > -1)
        {
            PlaneBody = planeProtoTypes[moduleIndex.BodyIndex].PlaneBody;
        }
        if (moduleIndex.LeftWingIndex > -1)
        {
            LeftWing = planeProtoTypes[moduleIndex.LeftWingIndex].LeftWing;
        }
        if (moduleIndex.RightWingIndex > -1)
        {
            RightWing = planeProtoTypes[moduleIndex.RightWingIndex].RightWing;
        }
        if (moduleIndex.TailHLIndex > -1)
        {
            Tail_H_L = planeProtoTypes[moduleIndex.TailHLIndex].Tail_H_L;
        }
        if (moduleIndex.TailHRIndex > -1)
        {
            Tail_H_R = planeProtoTypes[moduleIndex.TailHRIndex].Tail_H_R;
        }
        if (moduleIndex.TailVIndex > -1)
        {
            Tail_V = planeProtoTypes[moduleIndex.TailVIndex].Tail_V;
        }
        if (moduleIndex.ThrustObjIndex > -1) {
            ThrustObj = planeProtoTypes[moduleIndex.ThrustObjIndex].ThrustObj;
        }

    }


    /// <summary>
    /// Copies moduleIndex and the local transforms of six parts, not ThrustObj, into the shared
    /// plane data, then writes it to tempdata.txt.
    /// </summary>
    private void SetTempData()
    {
        MonoBehaviour.print("SetTempData");

        #region 模块编号打包    

        // 数组存储：0.机身 1.左机翼 2.右机翼 3.水平尾翼左 4.水平尾翼右 5.垂直尾翼 6.推力物体

        PlaneDataManager.Instance._PlaneData.moduleIndex = moduleIndex;

        // 机身部件
        PlaneDataManager.SetModifyTransData(
            PlaneDataManager.Instance._PlaneData.PlaneBody,
            PlaneBody.transform.localPosition,
            PlaneBody.transform.localRotation,
            PlaneBody.transform.localScale
        );

        // 左机翼部件
        PlaneDataManager.SetModifyTransData(
            PlaneDataManager.Instance._PlaneData.LeftWing,
            LeftWing.transform.localPosition,
            LeftWing.transform.localRotation,
            LeftWing.transform.localScale
        );

        // 右机翼部件
        PlaneDataManager.SetModifyTransData(
            PlaneDataManager.Instance._PlaneData.RightWing,
            RightWing.transform.localPosition,
            RightWing.transform.localRotation,
            RightWing.transform.localScale
        );

        // 左水平尾翼部件
        PlaneDataManager.SetModifyTransData(
            PlaneDataManager.Instance._PlaneData.Tail_H_L,
            Tail_H_L.transform.localPosition,
            Tail_H_L.transform.localRotation,
            Tail_H_L.transform.localScale
        );

        // 右水平尾翼部件
        PlaneDataManager.SetModifyTransData(
            PlaneDataManager.Instance._PlaneData.Tail_H_R,
            Tail_H_R.transform.localPosition,
            Tail_H_R.transform.localRotation,
            Tail_H_R.transform.localScale
        );

        // 垂直尾翼部件
        PlaneDataManager.SetModifyTransData(
            PlaneDataManager.Instance._PlaneData.Tail_V,
            Tail_V.transform.localPosition,
            Tail_V.transform.localRotation,
            Tail_V.transform.localScale
        );

        // UnityTypeConverter lets Json.NET write the Unity vector and rotation values.
        string json = JsonConvert.SerializeObject(PlaneDataManager.Instance._PlaneData, new UnityTypeConverter());
        // When all seven indices are -1, nothing has been chosen, so an empty string is written.
        // CheckTempData and CheckColorTemp treat an empty string as nothing to restore.
        if( PlaneDataManager.Instance._PlaneData.moduleIndex.BodyIndex ==-1
            &&  PlaneDataManager.Instance._PlaneData.moduleIndex.LeftWingIndex ==-1
            &&  PlaneDataManager.Instance._PlaneData.moduleIndex.RightWingIndex == -1
            &&  PlaneDataManager.Instance._PlaneData.moduleIndex.TailHLIndex ==-1
            && PlaneDataManager.Instance._PlaneData.moduleIndex.TailHRIndex ==-1
            && PlaneDataManager.Instance._PlaneData.moduleIndex.TailVIndex ==-1
            && PlaneDataManager.Instance._PlaneData.moduleIndex.ThrustObjIndex ==-1)
        {
            File.WriteAllText(Application.streamingAssetsPath + "/tempdata.txt", "");
        }
        else { 
            File.WriteAllText(Application.streamingAssetsPath + "/tempdata.txt", json);
        }

        #endregion

    }


    //将飞机模型和参数转移到PlaneDataManager脚本，以便下一次拖入预载
    //测试前调用，进入实验室场景调用，打开飞机模型资源另存为调用
    private void TransferAirplaneParameter()
    {


        //上一次模块的记录
        PlaneDataManager.Instance._PlaneData.moduleIndex = moduleIndex;

        // 机身部件
        PlaneDataManager.SetModifyTransData(
            PlaneDataManager.Instance._PlaneData.PlaneBody,
            PlaneBody.transform.localPosition,
            PlaneBody.transform.localRotation,
            PlaneBody.transform.localScale
        );

        // 左机翼部件
        PlaneDataManager.SetModifyTransData(
            PlaneDataManager.Instance._PlaneData.LeftWing,
            LeftWing.transform.localPosition,
            LeftWing.transform.localRotation,
            LeftWing.transform.localScale
        );

        // 右机翼部件
        PlaneDataManager.SetModifyTransData(
            PlaneDataManager.Instance._PlaneData.RightWing,
            RightWing.transform.localPosition,
            RightWing.transform.localRotation,
            RightWing.transform.localScale
        );

        // 左水平尾翼部件
        PlaneDataManager.SetModifyTransData(
            PlaneDataManager.Instance._PlaneData.Tail_H_L,
            Tail_H_L.transform.localPosition,
            Tail_H_L.transform.localRotation,
            Tail_H_L.transform.localScale
        );

        // 右水平尾翼部件
        PlaneDataManager.SetModifyTransData(
            PlaneDataManager.Instance._PlaneData.Tail_H_R,
            Tail_H_R.transform.localPosition,
            Tail_H_R.transform.localRotation,
            Tail_H_R.transform.localScale
        );

        // 垂直尾翼部件
        PlaneDataManager.SetModifyTransData(
            PlaneDataManager.Instance._PlaneData.Tail_V,
            Tail_V.transform.localPosition,
            Tail_V.transform.localRotation,
            Tail_V.transform.localScale
        );



        // 保存自定义颜色贴图
        PlaneDataManager.Instance.planeTexture01 = new Texture2D(2048, 2048, TextureFormat.ARGB32, false);
        // Every call allocates four new 2048×2048 ARGB32 textures without mipmaps and replaces the
        // ones PlaneDataManager held.
        PlaneDataManager.Instance.planeTexture02 = new Texture2D(2048, 2048, TextureFormat.ARGB32, false);
        PlaneDataManager.Instance.planeTexture03 = new Texture2D(2048, 2048, TextureFormat.ARGB32, false);
        PlaneDataManager.Instance.planeTexture04 = new Texture2D(2048, 2048, TextureFormat.ARGB32, false);

        // GetPixels reads each source texture in full; the pixels are copied into the new textures
        // in the same order: left wing, right wing, left tail, right tail.
        Color[] colors1 = TexturesList[0].GetPixels();
        Color[] colors2 = TexturesList[1].GetPixels();
        Color[] colors3 = TexturesList[2].GetPixels();
        Color[] colors4 = TexturesList[3].GetPixels();

        SetTexture2DToColor(colors1, PlaneDataManager.Instance.planeTexture01);
        SetTexture2DToColor(colors2, PlaneDataManager.Instance.planeTexture02);
        SetTexture2DToColor(colors3, PlaneDataManager.Instance.planeTexture03);
        SetTexture2DToColor(colors4, PlaneDataManager.Instance.planeTexture04);

    }


    /// <summary>
    /// Static, so all instances share one generator that is seeded once.
    /// </summary>
    private static readonly System.Random random = new System.Random();

    private float getRandomFloat(int min, int max)
    {
        // Random.Next excludes its upper bound, so adding 1 makes max inclusive; the integer then
        // becomes tenths. For example, (10, 16) returns 1.0 to 1.6. A min greater than max + 1
        // throws ArgumentOutOfRangeException.
        max = max + 1;
        return random.Next(min, max) * 0.1f;
    }

    // 初始化竞赛计时器
    private void InitializeContestTimer()
    {
        // 显示计时器面板
        if (ContestTimerPanel != null)
        {
            ContestTimerPanel.SetActive(true);
        }

        // 获取计时器管理器实例
        ContestTimerManager timerManager = ContestTimerManager.Instance;
        // The countdown starts from practiceSettings.time, the same total that OnTimerUpdate uses
        // as the denominator.
        timerManager.InitializeTimer(netManager.practiceSettings.time);
        // Handlers are added with +=, so calling this twice subscribes twice; OnDestroy removes
        // one of each.
        timerManager.OnTimerUpdate += OnTimerUpdate;
        timerManager.OnTimerExpired += OnTimerExpired;
        
        // 初始化时间到达面板为隐藏状态
        if (ContestTimeUpPanel != null)
        {
            ContestTimeUpPanel.SetActive(false);
            
            // 绑定确认按钮事件
            if (ContestTimeUpConfirmBtn != null)
            {
                // Clearing the listeners first keeps repeated setups from saving and loading the
                // scene more than once per click.
                ContestTimeUpConfirmBtn.onClick.RemoveAllListeners();
                ContestTimeUpConfirmBtn.onClick.AddListener(() => SaveAircraftGradeAndExit());
            }
        }
    }

    // 更新计时器显示
    private void UpdateContestTimer()
    {

        // Does nothing outside contest mode or when no text field is assigned.
        if (!NetworkManager.isContest || ContestTimerText == null) return;

        // 获取计时器管理器实例
        ContestTimerManager timerManager = ContestTimerManager.Instance;
        
        // 只有在计时器运行时才更新显示
        if (timerManager.IsTimerRunning)
        {
            float remainingTime = timerManager.RemainingTime;
            string formattedTime = timerManager.FormatTime(remainingTime);
            ContestTimerText.text = formattedTime;

            // 当时间少于3分钟时改变文本颜色
            if (remainingTime <= 180)
            {
                // At or below 180 remaining the text turns red; above it the text is white.
                ContestTimerText.color = Color.red;
            }
            else
            {
                ContestTimerText.color = Color.white;
            }
        }
    }
    private void OnTimerUpdate(float remainingTime)
    {
        if (ContestTimerImage != null && netManager != null && netManager.practiceSettings != null)
        {
            // The fill is the fraction of time left; for example, 300 left of 600 gives 0.5.
            ContestTimerImage.fillAmount = remainingTime / netManager.practiceSettings.time;
        }
    }
    // 组件销毁时清理事件订阅
    private void OnDestroy()
    {
        // Unsubscribes only while StaticHolder.IsInSimulation is true; otherwise the handlers stay
        // registered on the singleton.
        if (StaticHolder.IsInSimulation && ContestTimerManager.Instance != null)
        {
            print("ContestTimerManager.Instance");
            ContestTimerManager.Instance.OnTimerUpdate -= OnTimerUpdate;
            ContestTimerManager.Instance.OnTimerExpired -= OnTimerExpired;
        }
    }
    // 计时器到时响应方法
    private void OnTimerExpired()
    {
        // 标记计时器已到时
        isTimerExpired = true;
    }

    // 保存飞机成绩并退出到主页面的方法
    private void SaveAircraftGradeAndExit()
    {
        // 保存飞机成绩数据到本地
        string gradeJson = JsonConvert.SerializeObject(netManager.aircraftGrade);
        // Overwrites aircraftGrade.json in streamingAssets with UTF-8 JSON before the scene
        // changes.
        File.WriteAllText(
            Path.Combine(Application.streamingAssetsPath, "aircraftGrade.json"),
            gradeJson,
            System.Text.Encoding.UTF8
        );

        // 恢复默认鼠标指针
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        
        // 加载主页面场景
        SceneLoader.Instance.LoadScene("MainPage", GetImageIndexBySceneIndex(1));
    }

    private Vector3 RoundVector3(Vector3 vec)//保留Vector3数据前三位
    {
        // Rounds to three decimal places; for example, 1.23456 becomes 1.235.
        float x = float.Parse(vec.x.ToString("0.000"));
        float y = float.Parse(vec.y.ToString("0.000"));
        float z = float.Parse(vec.z.ToString("0.000"));
        Vector3 newV3 = new Vector3(x, y, z);
        return newV3;
    }
    private Vector3 RoundLocalPosition(Vector3 pos)//保留Transform localPosition的两位小数
    {
        // Two decimal places per axis; 2.105 formatted with "0.00" decides the rounding at the
        // string step.
        float x = float.Parse(pos.x.ToString("0.00"));
        float y = float.Parse(pos.y.ToString("0.00"));
        float z = float.Parse(pos.z.ToString("0.00"));
        Vector3 newV3 = new Vector3(x, y, z);
        return newV3;
    }
    private Quaternion RoundLocalRotation(Quaternion rot)//保留Transform localRotation的两位小数
    {
        // Rounds the Euler angles in degrees, which lie from 0 to 360, then rebuilds the
        // quaternion. Its eulerAngles may not read back exactly the rounded numbers, and 359.996
        // becomes 360, the same rotation as 0.
        Vector3 oldEuler = rot.eulerAngles;
        float x = float.Parse(oldEuler.x.ToString("0.00"));
        float y = float.Parse(oldEuler.y.ToString("0.00"));
        float z = float.Parse(oldEuler.z.ToString("0.00"));
        Quaternion newEuler = Quaternion.Euler(x, y, z);
        return newEuler;
    }

}
