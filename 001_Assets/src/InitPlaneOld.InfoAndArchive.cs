/*
 * Measures the assembled aircraft's parts to fill a spec sheet of UI text slots, captures
 * multi-angle and UI screenshots, and wires an AircraftArchiveShareService to share the result.
 * UpdateAircraftInfo derives every size from GetSize (mesh bounds times lossyScale) and writes
 * formatted values into fixed aircraftInfoTextList slots. SetupArchiveShare hands the service
 * delegates that read that sheet, wind-tunnel panel texts and flight results whenever a share
 * happens. Before rendering, ApplyCaptureFraming moves each shot camera around the aircraft
 * bounds, so it must run before RenderShotViews. OnDestroy detaches camera targets and destroys
 * the textures this class holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public partial class InitPlaneOld : MonoBehaviour
{
    /// <summary>
    /// Flattens all three points onto the XZ plane, then takes the perpendicular distance to the
    /// infinite line through lineStart and lineEnd as |cross(point - start, unit direction)|.
    /// Example: point (0,5,3) and line (0,0,0)→(10,0,0) flatten to (0,0,3) and direction (1,0,0),
    /// giving 3. Points past either end still get their perpendicular distance. When start equals
    /// end, Unity's normalized yields a zero vector and the result is 0.
    /// </summary>
    public float GetPointToLineDistance(Vector3 point, Vector3 lineStart, Vector3 lineEnd)
    {
        // 将所有点设置为y=0
        point = new Vector3(point.x, 0, point.z);
        lineStart = new Vector3(lineStart.x, 0, lineStart.z);
        lineEnd = new Vector3(lineEnd.x, 0, lineEnd.z);

        Vector3 lineDirection = (lineEnd - lineStart).normalized;

        // 计算距离
        return Vector3.Cross(point - lineStart, lineDirection).magnitude;
    }
    
    /// <summary>
    /// Runs the same steps as GetPointToLineDistance and returns the same value for the same
    /// arguments.
    /// </summary>
    public float GetPointToLineDistance1(Vector3 point, Vector3 lineStart, Vector3 lineEnd)
    {
        // 将所有点设置为y=0
        point = new Vector3(point.x, 0, point.z);
        lineStart = new Vector3(lineStart.x, 0, lineStart.z);
        lineEnd = new Vector3(lineEnd.x, 0, lineEnd.z);

        Vector3 lineDirection = (lineEnd - lineStart).normalized;

        // 计算距离
        return Vector3.Cross(point - lineStart, lineDirection).magnitude;
    }

    /// <summary>
    /// 清空临时数据
    /// </summary>
    private void ClearTempData()
    {
        // 清空tempdata.txt文件
        string tempDataPath = Application.streamingAssetsPath + "/tempdata.txt";
        // tempdata.txt is emptied rather than deleted, so it exists afterwards; File.WriteAllText
        // creates it if it was missing.
        File.WriteAllText(tempDataPath, "");

        // 删除tempcolor文件
        string tempcolor01Path = Application.streamingAssetsPath + "/tempcolor01";
        // Unlike tempdata.txt, each of the four tempcolor0N files is removed outright when present
        // and is not recreated.
        if (File.Exists(tempcolor01Path))
        {
            File.Delete(tempcolor01Path);
        }

        string tempcolor02Path = Application.streamingAssetsPath + "/tempcolor02";
        if (File.Exists(tempcolor02Path))
        {
            File.Delete(tempcolor02Path);
        }

        string tempcolor03Path = Application.streamingAssetsPath + "/tempcolor03";
        if (File.Exists(tempcolor03Path))
        {
            File.Delete(tempcolor03Path);
        }

        string tempcolor04Path = Application.streamingAssetsPath + "/tempcolor04";
        if (File.Exists(tempcolor04Path))
        {
            File.Delete(tempcolor04Path);
        }
    }

    public void UpdateAircraftInfo()
    {
        // Slot 1 holds today's date. Slots 2–11 are filled below, while slot 0 and slot 12 are
        // filled by the SetupArchiveShare delegate.
        aircraftInfoTextList[1].text = $"{DateTime.Now:yyyy/MM/dd}";
        // Each part comes from the prototype picked by its own module index, so the wings and the
        // body can come from different prototypes.
        Transform leftWing = planeProtoTypes[_PlaneData.moduleIndex.LeftWingIndex].LeftWing;
        Transform rightWing = planeProtoTypes[_PlaneData.moduleIndex.RightWingIndex].RightWing;
        Transform planeBody = planeProtoTypes[_PlaneData.moduleIndex.BodyIndex].PlaneBody;

        float tempPlaneBodyWidth = GetSize(planeBody.transform).x;
        float leftWingWidth = GetSize(leftWing).x;

        float rightWingWidth = GetSize(rightWing).x;

        // Span is the sum of the x extents of body and both wings. For example, a 1.2 m body with
        // two 3.0 m wings gives "7.20m".
        float totalWingWidth = tempPlaneBodyWidth + leftWingWidth + rightWingWidth;

        aircraftInfoTextList[2].text = totalWingWidth.ToString("0.00") + "m";

        Vector3 scale = leftWing.lossyScale;
        // Chord length uses the z extent of the wing's child(1).child(0) mesh, scaled by the
        // wing's own lossyScale.z rather than the child's scale.
        Vector3 roundelSize = leftWing.GetChild(1).GetChild(0).GetComponent<MeshFilter>().mesh.bounds
            .size;
        float LeftWingLength = scale.z * roundelSize.z;

        Vector3 scale1 = rightWing.lossyScale;
        Vector3 roundelSize1 = rightWing.GetChild(1).GetChild(0).GetComponent<MeshFilter>().mesh.bounds
            .size;
        float RightWingLength = scale1.z * roundelSize1.z;

        // Slot 3 gets the mean of the two chord lengths. For example, 1.4 and 1.6 give "1.50m".
        float mac = (LeftWingLength + RightWingLength) / 2;
        aircraftInfoTextList[3].text = mac.ToString("0.00") + "m";

        // Each wing area is x·z from GetSize, rounded to two decimals through a string round trip
        // before the two are summed.
        var size = float.Parse((GetSize(leftWing).x * GetSize(leftWing).z).ToString("0.00"));
        var size1 = float.Parse((GetSize(rightWing).x * GetSize(rightWing).z).ToString("0.00"));

        float total = size + size1;
        // Slot 4 is span² divided by total wing area. For example, a 7.2 m span over 8.64 ㎡ gives
        // 51.84 / 8.64 = "6.00". If total area is 0, the result is infinity or NaN.
        aircraftInfoTextList[4].text = (totalWingWidth * totalWingWidth / total).ToString("0.00");
        aircraftInfoTextList[5].text = total.ToString("0.00") + "㎡";

        Transform tp = planeProtoTypes[_PlaneData.moduleIndex.BodyIndex].PlaneBody;
        // Slots 6, 7 and 8 hold the body's length (z), width (x) and height (y).
        aircraftInfoTextList[6].text =
            GetSize(tp).z.ToString("0.00") + "m";
        aircraftInfoTextList[7].text =
            GetSize(tp).x.ToString("0.00") + "m";

        aircraftInfoTextList[8].text =
            GetSize(tp).y.ToString("0.00") + "m";
        // Weight is read from the PlaneDataManager singleton's plane data, not from this class's
        // _PlaneData.
        aircraftInfoTextList[9].text =
            PlaneDataManager.Instance._PlaneData.totalWeight.ToString("0.00") + "kg";
        Transform left = planeProtoTypes[_PlaneData.moduleIndex.TailHLIndex].Tail_H_L;

        Transform right = planeProtoTypes[_PlaneData.moduleIndex.TailHRIndex].Tail_H_R;

        // Horizontal tail area is x·z per half, summed into slot 10.
        var a1 = GetSize(left).x * GetSize(left).z;
        var a2 = GetSize(right).x * GetSize(right).z;
        var a3 = a1 + a2;
        aircraftInfoTextList[10].text = a3.ToString("0.00") + "㎡";

        Transform vTransform = planeProtoTypes[_PlaneData.moduleIndex.TailVIndex].Tail_V;
        // The vertical tail is measured as y·z, its upright face.
        var a4 = GetSize(vTransform).y * GetSize(vTransform).z;
        aircraftInfoTextList[11].text = a4.ToString("0.00") + "㎡";
    }

    /// <summary>
    /// Returns world-space size as the mesh's local bounds size scaled per axis by lossyScale. For
    /// the four part names checked below, height and length come instead from child(1).child(0)'s
    /// mesh, still scaled by this transform's lossyScale, while width keeps the part's own mesh x.
    /// </summary>
    private Vector3 GetSize(Transform tr)
    {
        Vector3 body2 = tr.GetComponent<MeshFilter>().mesh.bounds
            .size;
        var Width = body2.x * tr.lossyScale.x;
        var Height = body2.y * tr.lossyScale.y;
        var Lenth = body2.z * tr.lossyScale.z;
        if (tr.name.Equals("左机翼") || tr.name.Equals("右机翼")||tr.name.Equals("左尾翼")||tr.name.Equals("右尾翼"))
        {
            if (tr.GetChild(1) != null)
            {
                Vector3 body1 = tr.GetChild(1).GetChild(0).GetComponent<MeshFilter>().mesh.bounds
                    .size;
                Height = body1.y * tr.lossyScale.y;
                Lenth = body1.z * tr.lossyScale.z;
            }
        }

        return new Vector3(Width, Height, Lenth);
    }

    public void OnClickAirInfoButton()
    {
        // Uploads the screenshot field as it stands; CreateUI must have run to fill it.
        SaveTexture();
    }

    /// <summary>
    /// 渲染多角度截图
    /// </summary>
    private void RenderShotViews() 
    {
        // Without both arrays nothing is rendered.
        if (shotCameras == null || renderTextures == null)
        {
            return;
        }

        for (int i = 0; i < shotCameras.Length; i++)
        {
            // Cameras with no matching texture are skipped, so a shorter renderTextures array just
            // leaves those views unrendered.
            if (shotCameras[i] == null) continue;
            if (i >= renderTextures.Length || renderTextures[i] == null) continue;

            shotCameras[i].targetTexture = renderTextures[i];
            // Optional fill light on the aircraft while this view renders.
            bool lit = shareService != null && shareService.captureFillLight;
            // The fill light is on only for this camera's Render call and is switched off right
            // after, so it does not reach other views or the live scene.
            if (lit) AircraftArchiveShareService.SetShotFillLight(shotCameras[i], true, -1f);
            shotCameras[i].Render();
            if (lit) AircraftArchiveShareService.SetShotFillLight(null, false, -1f);

            if (rawImages != null && i < rawImages.Length && rawImages[i] != null)
            {
                // Previews point at the RenderTexture itself, so later renders show up without
                // reassigning.
                rawImages[i].texture = renderTextures[i];
            }
        }
    }

    /// <summary>
    /// Re-frame the shot cameras around the current aircraft and re-render.
    /// </summary>
    public void RefreshArchiveViews()
    {
        // Framing moves the cameras first; rendering before it would capture the old camera
        // positions.
        ApplyCaptureFraming();
        RenderShotViews();
    }

    private IEnumerator CaptureAllViews()
    {
        // Re-frame the cameras around the aircraft before rendering.
        ApplyCaptureFraming();

        // 先渲染截图视角
        RenderShotViews();

        // 等待帧结束确保UI渲染完成
        print("等待一帧确保UI更新");
        // Waits until the current frame has finished rendering so UI changes appear in the
        // capture.
        yield return new WaitForEndOfFrame();

        // 使用主摄像机进行UI截图
        if (shotCamera != null)
        {
            // 保存原始设置
            RenderTexture originalTarget = shotCamera.targetTexture;

            // 创建新的RenderTexture
            RenderTexture tempRT = new RenderTexture(720, 540, 24);
            // Sets 4× multisampling on the temporary target.
            tempRT.antiAliasing = 4;
            // 设置目标贴图
            shotCamera.targetTexture = tempRT;

            shotCamera.Render();

            // ReadPixels copies from RenderTexture.active, so tempRT must be active before
            // reading.
            RenderTexture.active = tempRT;

            Texture2D tempTexture = new Texture2D(720, 540, TextureFormat.ARGB32, false);
            tempTexture.ReadPixels(new Rect(0, 0, 720, 540), 0, 0);
            tempTexture.Apply();

            // 保存PNG文件
            byte[] pngBytes = tempTexture.EncodeToPNG();
            string path = Path.Combine(Application.streamingAssetsPath, "shot.png");
            // Each call overwrites the same shot.png in StreamingAssets.
            File.WriteAllBytes(path, pngBytes);

            // 恢复设置并释放资源
            RenderTexture.active = null;
            // Restores the camera's previous target, then frees the temporary texture and render
            // target created by this call.
            shotCamera.targetTexture = originalTarget;
            Destroy(tempTexture);
            tempRT.Release();
            Destroy(tempRT);

            print($"已保存截图到: {path} (分辨率: 720x540)");
        }
    }

    /// <summary>
    /// 创建UI截图
    /// </summary>
    public void CreateUI()
    {
        // Renders uiCamera into a screen-sized target and copies it into the screenshot field.
        // Each call replaces uiRT and screenshot, and uiCamera keeps targeting uiRT until
        // OnDestroy clears it.
        uiRT = new RenderTexture(Screen.width, Screen.height, 24);
        uiCamera.targetTexture = uiRT;
        uiCamera.Render();
        RenderTexture.active = uiRT;
        // RGB24 drops alpha, so the PNG encoded later is opaque.
        screenshot = new Texture2D(uiRT.width, uiRT.height, TextureFormat.RGB24, false);
        screenshot.ReadPixels(new Rect(0, 0, uiRT.width, uiRT.height), 0, 0);
        screenshot.Apply();
    }

    /// <summary>
    /// 保存截图
    /// </summary>
    public void SaveTexture()
    {
        // screenshot is null until CreateUI has run.
        UPloadTexture(screenshot);
    }

    /// <summary>
    /// 上传贴图
    /// </summary>
    /// <param name="tex"></param>
    public void UPloadTexture(Texture2D tex)
    {
        var wwwform = new WWWForm();

        print(netManager.userAccount);
        // The form carries the account plus the PNG under the field name "planPath", with a
        // timestamped file name. For example, a capture at 14:05:09 is named
        // Screenshot_…_14-05-09.png.
        wwwform.AddField("account", netManager.userAccount);
        wwwform.AddBinaryData("planPath", tex.EncodeToPNG(), $"Screenshot_{DateTime.Now:yyyy-MM-dd_HH-mm-ss}.png");
        StartCoroutine(netManager.PostPlaneTexture(Adress.upload_planPath, wwwform, 1));
    }

    /// <summary>
    /// Returns the wind-tunnel results panel only while it is visible.
    /// </summary>
    private GameObject GetWindTunnelPanelForShare()
    {
        // Returns null while the panel is hidden, so a share made outside wind-tunnel results
        // carries no panel.
        if (completePanel == null || !completePanel.activeInHierarchy) return null;
        return completePanel;
    }

    /// <summary>
    /// Name of the wind-tunnel test, in priority order:
    ///   1. PlaneDataManager.WindTunnelTestName.
    ///   2. shareService.windTunnelTestName — inspector override.
    /// </summary>
    private string ResolveWindTunnelTestName()
    {
        // Both sources are trimmed. A whitespace-only inspector value passes the IsNullOrEmpty
        // check and comes back as "".
        if (PlaneDataManager.HasWindTunnelTestName)
            return PlaneDataManager.WindTunnelTestName.Trim();
        // Looks the component up lazily and caches it in shareService for later calls.
        if (shareService == null) shareService = GetComponent<AircraftArchiveShareService>();
        if (shareService != null && !string.IsNullOrEmpty(shareService.windTunnelTestName))
            return shareService.windTunnelTestName.Trim();
        return "";
    }

    /// <summary>Rename the archive button for archive vs share entry mode.</summary>
    private void ApplyArchiveButtonLabel()
    {
        if (airInfoButton == null) return;
        var t = airInfoButton.GetComponentInChildren<Text>(true);
        if (t == null) return;
        // The label follows StaticHolder.projectEnum: share wording for the 航空交互 project, archive
        // wording otherwise.
        string label = StaticHolder.projectEnum == ProjectEnum.航空交互
            ? "飞机分享"
            : "飞机档案";
        // Writes only on change, leaving the Text untouched when the label is already correct.
        if (t.text != label) t.text = label;
    }

    /// <summary>
    /// Retitles the wind-tunnel panel's "ScoreText" line with the test name,
    /// using the share service's title format.
    /// </summary>
    private void ApplyWindTunnelNameOnCompletePanel()
    {
        if (completePanel == null) return;
        if (shareService == null) shareService = GetComponent<AircraftArchiveShareService>();

        // Falls back to a built-in format when there is no service. An empty format from the
        // service leaves the title unchanged.
        string fmt = shareService != null ? shareService.windTunnelPanelTitleFormat : "{0} · 试飞得分";
        if (string.IsNullOrEmpty(fmt)) return;
        string name = ResolveWindTunnelTestName();
        if (string.IsNullOrEmpty(name)) return;

        Transform tScore = completePanel.transform.Find("ScoreText");
        if (tScore == null) return;
        Text text = tScore.GetComponent<Text>();
        if (text == null) return;

        // "{0} · 试飞得分"-style token: place the test name. Plain pattern
        // (no "{0}"): prefix the test name.
        string title = fmt.Contains("{0}") ? string.Format(fmt, name) : name + " " + fmt;
        if (text.text != title)
        {
            text.text = title;
            Debug.Log("[WindTunnel] 结算页标题 = " + title);
        }
    }

    /// <summary>
    /// After a crash, shows the aircraft's visuals again unless sharing is blocked for crashed planes.
    /// </summary>
    private void RestoreCrashedPlaneVisualsIfNeeded()
    {
        // boomonce gates the restore, so only a crashed aircraft is touched.
        if (!boomonce) return;
        if (shareService == null) shareService = GetComponent<AircraftArchiveShareService>();
        if (shareService != null && shareService.blockShareWhenCrashed) return;

        RestoreCrashedPlaneVisuals();
    }

    private void RestoreCrashedPlaneVisuals()
    {
        if (airCraft == null) return;

        try
        {
            Transform aircraftRoot = airCraft.transform;
            // The visuals are expected at child index 1, so fewer than two children logs a warning
            // and stops.
            if (aircraftRoot.childCount <= 1)
            {
                Debug.LogWarning("[ArchiveShare] 重新显示飞机外观失败：Aircraft 子对象不足（childCount=" + aircraftRoot.childCount + "）");
                return;
            }

            Transform visuals = aircraftRoot.GetChild(1);
            if (visuals == null) return;

            if (!visuals.gameObject.activeSelf)
            {
                // Only a hidden visuals object is reactivated; one already active is left as is.
                visuals.gameObject.SetActive(true);
                Debug.Log("[ArchiveShare] 坠机后已重新显示飞机外观（" + visuals.name + "），分享截图将按原方式取景");
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning("[ArchiveShare] 重新显示飞机外观失败: " + e.Message);
        }
    }

    private AircraftArchiveShareService.WindTunnelScore GetWindTunnelScoreForShare()
    {
        // Returns null while the results panel is hidden, matching GetWindTunnelPanelForShare.
        if (completePanel == null || !completePanel.activeInHierarchy) return null;

        var score = new AircraftArchiveShareService.WindTunnelScore();
        score.category = ResolveWindTunnelTestName();
        // When no test name resolves, the category falls back to "风洞测试", and name mirrors it.
        if (string.IsNullOrEmpty(score.category)) score.category = "风洞测试";
        score.name = score.category;

        bool uploadItems = shareService != null && shareService.windTunnelIncludeItems;
        // uploadItems is part of the loop condition, so with it false no items are collected.
        // Indexes are 1-based and zero-padded: i = 3 looks up "Score03" and "GetScore03" and takes
        // key WindTunnelItemLabels[2].
        for (int i = 1; uploadItems && i <= WindTunnelItemLabels.Length; i++)
        {
            string n = i.ToString("00");
            Transform tLabel = completePanel.transform.Find("Score" + n);
            if (tLabel == null) continue;
            Text lText = tLabel.GetComponent<Text>();
            string lbl = lText != null ? lText.text : "";
            // Blank labels and "-" placeholders are skipped, so items can be fewer than
            // WindTunnelItemLabels.Length.
            if (string.IsNullOrEmpty(lbl) || lbl.Trim() == "-") continue;

            string value, unit;
            AircraftArchiveShareService.SplitValueAndUnit(lbl, out value, out unit);

            string got = "";
            Transform tGot = completePanel.transform.Find("GetScore" + n);
            if (tGot != null)
            {
                Text gText = tGot.GetComponent<Text>();
                if (gText != null) got = gText.text;
            }

            score.items.Add(new AircraftArchiveShareService.WindTunnelItem
            {
                key = WindTunnelItemLabels[i - 1],
                value = value,
                unit = unit,
                score = got
            });
        }

        Transform tTot = completePanel.transform.Find("TotalScore");
        if (tTot != null)
        {
            Text tText = tTot.GetComponent<Text>();
            float v;
            // totalScore is set only when the text parses as a float; otherwise it keeps
            // WindTunnelScore's initial value.
            if (tText != null && float.TryParse(tText.text, out v)) score.totalScore = v;
        }
        // The category score always equals the total score.
        score.nameScore = score.totalScore;                            // 分类得分 = 总得分

        Transform tTime = completePanel.transform.Find("TotalTime");
        if (tTime != null)
        {
            Text tText = tTime.GetComponent<Text>();
            if (tText != null) score.totalTime = tText.text;
        }

        Debug.Log("[ArchiveShare] 风洞测试数据：分类=" + score.category
                  + " 项数=" + score.items.Count
                  + " 分类得分=" + (score.nameScore.HasValue ? score.nameScore.Value.ToString("0.00") : "-")
                  + " 总分=" + (score.totalScore.HasValue ? score.totalScore.Value.ToString("0.00") : "-")
                  + (uploadItems ? "" : "（按需求不上传指标明细）"));
        return score;
    }

    private void SetupArchiveShare()
    {
        // Reuses the cached service or this object's component, and adds one if neither exists, so
        // Setup always gets a service.
        var svc = shareService != null ? shareService : GetComponent<AircraftArchiveShareService>();
        if (svc == null) svc = gameObject.AddComponent<AircraftArchiveShareService>();
        shareService = svc;

        // Forces the fill light on regardless of the inspector value, which RenderShotViews then
        // applies per camera.
        svc.captureFillLight = true;

        // The delegates passed here are called by the service later, so each one reads the
        // aircraft, name fields and panels as they are at share time.
        svc.Setup(
            airInfoSureButton,
            airNameInputField,
            airInfoSureObj,
            () =>
            {
                // Refresh specs from the current aircraft before the sheet reads them.
                try { UpdateAircraftInfo(); }
                catch (Exception e) { Debug.LogWarning("[ArchiveShare] 刷新档案数据失败: " + e.Message); }

                // Fill the player and plane name labels.
                string realName = string.IsNullOrEmpty(netManager.realname) ? netManager.username : netManager.realname;
                // An empty plane-name field falls back to "我的飞机", the same rule the plane-name
                // delegate below uses.
                string planeName = (airNameInputField != null && !string.IsNullOrEmpty(airNameInputField.text))
                    ? airNameInputField.text : "我的飞机";
                // Slots 0 and 12 are written only when the list is long enough and the entry
                // exists.
                if (aircraftInfoTextList.Count > 0 && aircraftInfoTextList[0] != null) aircraftInfoTextList[0].text = realName;
                if (aircraftInfoTextList.Count > 12 && aircraftInfoTextList[12] != null) aircraftInfoTextList[12].text = planeName;
                return aircraftInfoTextList;
            },
            () => string.IsNullOrEmpty(netManager.realname) ? netManager.username : netManager.realname,
            () => (airNameInputField != null && !string.IsNullOrEmpty(airNameInputField.text))
                                    ? airNameInputField.text : "我的飞机",
            // Stable per-design id derived from the saved plane data.
            () =>
            {
                try
                {
                    if (PlaneDataManager.Instance != null && PlaneDataManager.Instance._PlaneData != null)
                    {
                        // Serializes the current plane data with UnityTypeConverter and derives
                        // the archive id from that JSON. If the data is missing or serialization
                        // throws, MakeStableArchiveId(null) is used instead.
                        string planJson = JsonConvert.SerializeObject(
                            PlaneDataManager.Instance._PlaneData, new UnityTypeConverter());
                        return AircraftArchiveShareService.MakeStableArchiveId(planJson);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarning("[ArchiveShare] 生成 archiveId 失败: " + e.Message);
                }
                return AircraftArchiveShareService.MakeStableArchiveId(null);
            },
            () =>
            {
                // No flight summary exists when airInfo is null or its total score is zero or
                // below. Phases come from slots 15–17 and read as 0 when unparsable.
                if (airInfo == null || airInfo.totalScore <= 0f) return null;
                return new AircraftArchiveShareService.FlightSummary
                {
                    total = airInfo.totalScore,
                    flyTime = airInfo.flyTime,
                    flyResult = airInfo.result,
                    phase1 = ParseAircraftInfoText(15),
                    phase2 = ParseAircraftInfoText(16),
                    phase3 = ParseAircraftInfoText(17)
                };
            },
            shotCameras,
            uiCamera,
            // 截「整架飞机」的根节点。
            GetPlaneRootsForCapture,
            // 截图前按当前飞机重新取景并渲染。
            RefreshArchiveViews,
            // 风洞测试结算面板与测试数据
            GetWindTunnelPanelForShare,
            GetWindTunnelScoreForShare,
            RenderCanvas,
            null);
    }

    /// <summary>
    /// 多角度截图的根节点列表：优先整架飞机根节点，其次各原型根节点，
    /// 都取不到时查找场景中的 "Aircraft"。
    /// </summary>
    private Transform[] GetPlaneRootsForCapture()
    {
        // Collects the whole aircraft root (or the body when there is no aircraft), then each
        // prototype root. Contains keeps the array free of duplicates.
        var roots = new List<Transform>();

        // 1) 整架飞机根节点（没有时用机身）以及各原型根节点。
        if (airCraft != null)
            roots.Add(airCraft.transform);
        else if (PlaneBody != null)
            roots.Add(PlaneBody.transform);
        if (planeProtoTypes != null)
            for (int i = 0; i < planeProtoTypes.Count; i++)
            {
                var p = planeProtoTypes[i];
                if (p != null && p.proto_type_root != null && !roots.Contains(p.proto_type_root))
                    roots.Add(p.proto_type_root);
            }

        // 2) 场景中的 Aircraft 兜底
        if (roots.Count == 0)
        {
            // The scene lookup for "Aircraft" runs only when no other root was found.
            var usePlaneList = GameObject.Find("Aircraft");
            if (usePlaneList != null)
                roots.Add(usePlaneList.transform);
        }

        return roots.ToArray();
    }

    /// <summary>取景点估算成功与否。</summary>
    private static bool HasPlanePoints(List<Transform> roots)
    {
        // Any exception counts as no points found, so the method returns false instead of
        // throwing.
        try
        {
            List<Vector3> pts;
            Bounds b;
            return AircraftArchiveShareService.TryGetPlanePoints(roots.ToArray(), out pts, out b);
        }
        catch { return false; }
    }

    /// <summary>
    /// 按飞机当前视觉大小重新把相机摆进画面：小飞机离近一些、大飞机退远一些，
    /// 始终让飞机占画面的固定比例。取不到飞机点时保持原机位。
    /// </summary>
    private void ApplyCaptureFraming()
    {
        try
        {
            List<Vector3> points;
            Bounds bounds;
            if (!AircraftArchiveShareService.TryGetPlanePoints(GetPlaneRootsForCapture(), out points, out bounds))
            {
                Debug.LogWarning("[ArchiveShare] 未取到飞机取景点，档案视角按原机位 | 根节点: " +
                    AircraftArchiveShareService.DescribeRoots(GetPlaneRootsForCapture()));
                return;
            }

            // Occupancy defaults to 0.85 and is replaced by the service's viewFill only when that
            // value is positive.
            float fill = 0.85f; // default occupancy when not driven by the share service
            var svc = GetComponent<AircraftArchiveShareService>();
            if (svc != null && svc.viewFill > 0f) fill = svc.viewFill;

            for (int i = 0; i < shotCameras.Length; i++)
            {
                Camera cam = shotCameras[i];
                // Orthographic cameras keep their position; only perspective cameras are moved.
                if (cam == null || cam.orthographic) continue;

                // 取景比例与该视角的 RenderTexture 一致，没有时按 16:9。
                float aspect = renderTextures != null && i < renderTextures.Length && renderTextures[i] != null
                    ? (float)renderTextures[i].width / renderTextures[i].height
                    : 16f / 9f;

                // Only position changes; rotation and field of view stay as set.
                cam.transform.position = AircraftArchiveShareService.ComputeFittedCameraPosition(
                    cam, bounds.center, points, aspect, fill);
            }
        }
        catch (Exception e)
        {
            // Cameras moved before an exception keep their new positions; the rest stay put.
            Debug.LogWarning("[ArchiveShare] 自动取景失败（按原机位继续）: " + e.Message);
        }
    }

    /// <summary>
    /// Returns 0 when the index is out of range, the slot is null or the text does not parse.
    /// Unit-suffixed text such as "7.20m" also yields 0.
    /// </summary>
    private float ParseAircraftInfoText(int index)
    {
        try
        {
            if (aircraftInfoTextList != null && aircraftInfoTextList.Count > index && aircraftInfoTextList[index] != null)
            {
                string s = aircraftInfoTextList[index].text;
                float v;
                if (float.TryParse(s, out v)) return v;
            }
        }
        catch { }
        return 0f;
    }

    private void OnDestroy()
    {
        // Unsubscribes both timer handlers so the singleton keeps no references to this destroyed
        // object.
        if (ContestTimerManager.Instance != null)
        {
            ContestTimerManager.Instance.OnTimerUpdate -= OnTimerUpdate;
            ContestTimerManager.Instance.OnTimerExpired -= OnTimerExpired;
        }

        // 对象销毁时取消RenderTexture的Target
        RenderTexture.active = null; // 切换回常规渲染目标

        // Targets are cleared before the textures are destroyed, so no camera is left pointing at
        // a freed RenderTexture.
        if (uiCamera != null)
        {
            uiCamera.targetTexture = null;
        }

        if (shotCameras != null)
        {
            for (int i = 0; i < shotCameras.Length; i++)
            {
                if (shotCameras[i] != null)
                {
                    shotCameras[i].targetTexture = null;
                }
            }
        }

        if (shotCamera != null)
        {
            shotCamera.targetTexture = null;
        }

        if (uiRT != null)
        {
            Destroy(uiRT);
            uiRT = null;
        }

        if (screenshot != null)
        {
            Destroy(screenshot);
            screenshot = null;
        }

        // 清理多角度截图相关资源
        if (renderTextures != null)
        {
            foreach (var rt in renderTextures)
            {
                if (rt != null)
                {
                    // Each render target's GPU memory is released and then the object is
                    // destroyed; the array is nulled afterwards.
                    rt.Release();
                    Destroy(rt);
                }
            }

            renderTextures = null;
        }
    }

    #region 初始化缩略图

    /// <summary>
    /// For each hangar entry, finds button "Btn0" + (i+1) under SelectSlotPanelbg/SelectSlotPanel;
    /// i = 0 gives "Btn01". planeNames is indexed in parallel with HangerDatas. An empty
    /// thumbnailPath leaves the button untouched. A path starting with "0" sets the name but starts
    /// no download. Otherwise the RawImage is set when the download callback fires.
    /// </summary>
    private void InitThumbnailItem()
    {
        string baseUrl = "https://service.example/dev-api";
        print(PlaneDataManager.Instance.HangerDatas.Count.ToString() + "---" + PlaneDataManager.Instance.planeNames.Count
            .ToString());
        for (int i = 0; i < PlaneDataManager.Instance.HangerDatas.Count; i++)
        {
            GameObject selectPlaneItem = GameObject.Find("SelectSlotPanelbg").transform
                .Find("SelectSlotPanel").transform.Find("Btn0" + (i + 1).ToString("0")).gameObject;
            Debug.Log($"{selectPlaneItem.name}");
            if (!PlaneDataManager.Instance.HangerDatas[i].thumbnailPath.Equals(""))
            {
                if (!PlaneDataManager.Instance.HangerDatas[i].thumbnailPath.StartsWith("0"))
                {
                    Debug.Log("开始下载缩略图" + PlaneDataManager.Instance.HangerDatas[i].thumbnailPath);
                    StartCoroutine(netManager.StartLoadTexture(
                        baseUrl + PlaneDataManager.Instance.HangerDatas[i].thumbnailPath,
                        (Texture t) => { selectPlaneItem.GetComponentInChildren<RawImage>().texture = t; }));
                }

                selectPlaneItem.GetComponentInChildren<Text>().text = PlaneDataManager.Instance.planeNames[i];
            }
        }
    }

    /// <summary>
    /// Same steps as InitThumbnailItem, but driven by tempHangerDatas and tempPlaneNames.
    /// </summary>
    private void InitThumbnailItem1()
    {
        string baseUrl = "https://service.example/dev-api";
        print(PlaneDataManager.Instance.tempHangerDatas.Count.ToString() + "---" +
              PlaneDataManager.Instance.tempPlaneNames.Count
                  .ToString());
        for (int i = 0; i < PlaneDataManager.Instance.tempHangerDatas.Count; i++)
        {
            GameObject selectPlaneItem = GameObject.Find("SelectSlotPanelbg").transform
                .Find("SelectSlotPanel").transform.Find("Btn0" + (i + 1).ToString("0")).gameObject;
            Debug.Log($"{selectPlaneItem.name}");
            if (!PlaneDataManager.Instance.tempHangerDatas[i].thumbnailPath.Equals(""))
            {
                if (!PlaneDataManager.Instance.tempHangerDatas[i].thumbnailPath.StartsWith("0"))
                {
                    Debug.Log("开始下载缩略图" + PlaneDataManager.Instance.tempHangerDatas[i].thumbnailPath);
                    StartCoroutine(netManager.StartLoadTexture(
                        baseUrl + PlaneDataManager.Instance.tempHangerDatas[i].thumbnailPath,
                        (Texture t) => { selectPlaneItem.GetComponentInChildren<RawImage>().texture = t; }));
                }

                selectPlaneItem.GetComponentInChildren<Text>().text = PlaneDataManager.Instance.tempPlaneNames[i];
            }
        }
    }

    #endregion

    private void Update()
    {
        // Checked every frame, so the confirm button is enabled only while both the user-name and
        // plane-name fields are non-empty.
        if (string.IsNullOrEmpty(userNameInputField.text) ||
            string.IsNullOrEmpty(airNameInputField.text))
        {
            airInfoSureButton.interactable = false;
        }
        else
        {
            airInfoSureButton.interactable = true;
        }
    }
}
