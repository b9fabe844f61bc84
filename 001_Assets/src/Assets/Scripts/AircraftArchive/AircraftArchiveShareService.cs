/*
 * Builds share images for an aircraft archive and uploads them to a server. It renders the archive
 * card through a UI camera and photographs the aircraft from the configured shot cameras, moving
 * each perspective camera back along its view axis until every framing point fits. Each image is
 * encoded as JPEG within a per-image budget and then a total budget, posted as a multipart form,
 * and the reply drives the status text and the page that gets opened. Framing points come from
 * enabled mesh renderers under the roots that planeRootsProvider returns, or else from a cube
 * around the first root, and they are computed once per capture and shared by all cameras. In an
 * image list, index 0 is the cover: it is sent in the "cover" field and is the last image the
 * trimmer touches. Temporary textures, cameras and render targets are released or restored in
 * finally blocks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 把当前飞机的档案卡片和视角图上传到服务端，拿到一个「发布」页的网址。
/// </summary>
public partial class AircraftArchiveShareService : MonoBehaviour
{
    /// <summary>
    /// 用 <c>uiCamera</c> 把档案卡片渲染成一张横版图。
    /// </summary>
    /// <remarks>
    /// <para>高度取 <c>archivePosterRenderHeight</c>，宽度按屏幕宽高比推算；
    /// 渲染完恢复相机原来的目标纹理和激活状态，长边超过 <c>imageMaxEdge</c> 时等比缩小。</para>
    /// </remarks>
    Texture2D RenderArchiveCard()
    {
        // Returns null when there is no UI camera, so callers must cope with a missing card image.
        if (uiCamera == null) return null;

        // The global active render texture and the camera's own target are both saved so the
        // finally block can put them back whichever way the try block exits.
        RenderTexture prevActive = RenderTexture.active;
        RenderTexture prevTarget = uiCamera.targetTexture;
        // activeSelf records only the object's own flag, so the finally block switches the object
        // off again only if it was switched on here.
        bool wasActive = uiCamera.gameObject.activeSelf;
        Texture2D full = null;
        RenderTexture rt = null;

        try
        {
            if (!wasActive)
                uiCamera.gameObject.SetActive(true); // 相机关着时手动开一下

            // Forces pending canvas layout to update so the card is drawn with its current content
            // before the manual render.
            Canvas.ForceUpdateCanvases();

            // 高度取 archivePosterRenderHeight，按屏幕宽高比推宽。
            int rh  = Mathf.Clamp(archivePosterRenderHeight, 360, 2160);
            // The height is clamped to 360..2160 and a zero screen height falls back to 16:9.
            // Example: height 1080 on a 2560x1440 screen gives ratio 1.7778 and width
            // round(1080*1.7778) = 1920.
            float ratio = Screen.height > 0 ? (float)Screen.width / Screen.height : 16f / 9f;
            int rw  = Mathf.Max(1, Mathf.RoundToInt(rh * ratio));

            // The texture has a 24-bit depth buffer and 4x MSAA, and ReadPixels below reads from
            // it once it is made active.
            rt = new RenderTexture(rw, rh, 24);
            rt.antiAliasing = 4;
            rt.Create();
            uiCamera.targetTexture = rt;
            // A manual Render works regardless of whether the camera component is enabled, and the
            // target is put back at once so later frames do not draw into rt.
            uiCamera.Render();
            uiCamera.targetTexture = prevTarget;

            // ReadPixels copies from whichever render texture is active, so rt must be active
            // here. The RGB24 format drops alpha.
            RenderTexture.active = rt;
            full = new Texture2D(rw, rh, TextureFormat.RGB24, false);
            full.ReadPixels(new Rect(0, 0, rw, rh), 0, 0);
            full.Apply();
            RenderTexture.active = prevActive;
        }
        catch (Exception ex)
        {
            Debug.LogWarning("[ArchiveShare] 档案卡片渲染失败: " + ex.Message);
            // On any failure the method returns null, and the finally block still cleans up.
            full = null;
        }
        finally
        {
            // These restores run on both the success path and the failure path.
            RenderTexture.active = prevActive;
            if (uiCamera != null)
                uiCamera.targetTexture = prevTarget; // 恢复原目标纹理，否则相机会一直往这张截图纹理上画
            if (rt != null)
            {
                rt.Release();
                // Release frees the GPU memory, and Destroy removes the object itself because it
                // was made with new rather than GetTemporary.
                Destroy(rt);
            }
            if (!wasActive && uiCamera != null)
                uiCamera.gameObject.SetActive(false);
        }

        if (full != null)
        {
            // The long-edge cap is never below 320. Example: imageMaxEdge 1280 with a 1920x1080
            // card gives factor 1280/1920 = 0.667, a 1280x720 copy, and the full-size texture is
            // destroyed.
            int capEdge = Mathf.Max(320, imageMaxEdge);
            int e = Mathf.Max(full.width, full.height);
            if (e > capEdge)
            {
                Texture2D scaled = ScaleTexture(full, (float)capEdge / e);
                Destroy(full);
                full = scaled;
            }
        }
        return full;
    }

    /// 临时创建（或启用）一盏补光灯；on=false 时把它关掉复用。
    /// 用传入相机的朝向当“主光”方向补一点、颜色中性偏暖。
    public static void SetShotFillLight(Camera cam, bool on, float intensity = -1f)
    {
        try
        {
            // The light is created on first use and kept in a static field, so every instance
            // shares one light. HideAndDontSave keeps it out of the hierarchy and out of saved
            // scenes.
            if (shotFillLight == null)
            {
                GameObject lightGo = new GameObject("ArchiveShareFillLight")
                {
                    hideFlags = HideFlags.HideAndDontSave
                };
                shotFillLight = lightGo.AddComponent<Light>();
                shotFillLight.type = LightType.Directional;
                shotFillLight.shadows = LightShadows.None; // 不需要阴影
                shotFillLight.color = new Color(1f, 0.97f, 0.92f, 1f); // 中性暖白
                shotFillLight.intensity = DefaultShotFillLightIntensity;
                // The light starts inactive, and only a call with on=true and a camera turns it
                // on.
                lightGo.SetActive(false);
            }

            // A null camera is handled like off because there is no direction to aim the light
            // from.
            if (!on || cam == null)
            {
                if (shotFillLight.gameObject.activeSelf) shotFillLight.gameObject.SetActive(false);
                return;
            }

            // A non-positive intensity keeps the light's current value, which is the default on
            // first creation or the last positive value passed in.
            if (intensity > 0f) shotFillLight.intensity = intensity;

            // 方向 = 相机前向微调（偏左上一点像柔和主光），跟视角走。
            shotFillLight.transform.rotation = cam.transform.rotation * Quaternion.Euler(18f, -14f, 0f);

            // The rotation set above is the camera's rotation tilted by 18° pitch and -14° yaw, so
            // the light follows each shot camera that is passed in.
            if (!shotFillLight.gameObject.activeSelf) shotFillLight.gameObject.SetActive(true);
        }
        catch (Exception ex)
        {
            // A failure is only logged, and the caller carries on without the fill light.
            Debug.LogWarning("[ArchiveShare] 补光灯设置失败: " + ex.Message);
        }
    }

    /// 根节点完全取不到顶点（渲染器都关着）时的兜底取景框：
    /// 以第一个非空根节点为中心、边长 boxSize 的立方体八个角点当取景点，让 ComputeFittedCameraPosition 把机位退开。
    public static bool TryGetFallbackFrame(
        Transform[] roots, float boxSize, out List<Vector3> points, out Bounds bounds)
    {
        points = null;
        bounds = default;

        // On false, points stay null and bounds stay default.
        if (roots == null || roots.Length == 0) return false;

        // 用第一个非空根节点的位置当取景中心
        Vector3 center = Vector3.zero;
        bool hasRoot = false;
        // The first non-null root wins and later roots are ignored. Whether that root is active is
        // not checked.
        for (int i = 0; i < roots.Length; i++)
        {
            if (roots[i] == null) continue;
            center = roots[i].position;
            hasRoot = true;
            break;
        }
        if (!hasRoot) return false;

        // The box size is floored at 1. Example: boxSize 30 gives a half-edge of 15, corners at
        // center ±15 on each axis and a 30-unit cube as bounds.
        float s = Mathf.Max(1f, boxSize) * 0.5f;
        points = new List<Vector3>(8);
        // The three nested ±1 loops yield 2×2×2 = 8 corner points.
        for (int dx = -1; dx <= 1; dx += 2)
            for (int dy = -1; dy <= 1; dy += 2)
                for (int dz = -1; dz <= 1; dz += 2)
                    points.Add(center + new Vector3(s * dx, s * dy, s * dz));

        bounds = new Bounds(center, Vector3.one * (s * 2f));
        return true;
    }

    /// <summary>简述根节点探针（诊断用）：名字[激活态,enabled 渲染器数]。</summary>
    public static string DescribeRoots(Transform[] roots)
    {
        if (roots == null) return "(null)";
        if (roots.Length == 0) return "(空)";
        var sb = new StringBuilder();
        // At most the first 12 entries are written, and any further roots are left out of the
        // string.
        for (int i = 0; i < roots.Length && i < 12; i++)
        {
            Transform t = roots[i];
            if (sb.Length > 0) sb.Append(" | ");
            if (t == null) { sb.Append("null"); continue; }
            int n = 0;
            // An inactive root reports a renderer count of 0. Passing false to
            // GetComponentsInChildren also leaves out renderers on inactive children.
            if (t.gameObject.activeInHierarchy)
            {
                var rs = t.GetComponentsInChildren<Renderer>(false);
                for (int k = 0; k < rs.Length; k++)
                    if (rs[k] != null && rs[k].enabled) n++;
            }
            // Example output: "Body[1,rr=5] | null | Gear[0,rr=0]".
            sb.Append(t.name).Append('[').Append(t.gameObject.activeInHierarchy ? '1' : '0')
              .Append(",rr=").Append(n).Append(']');
        }
        return sb.ToString();
    }

    /// <summary>
    /// 不用碰撞体：用激活且开着的网格渲染器的包围盒角点当「取景点」。
    /// </summary>
    /// <remarks>
    /// <para>有 <c>MeshFilter</c> 的取网格本地包围盒的八个角点变换到世界；
    /// 没有时退到渲染器的世界包围盒。</para>
    /// </remarks>
    public static bool TryGetPlanePoints(Transform[] roots, out List<Vector3> points, out Bounds bounds)
    {
        points = null;
        bounds = default;
        // A null array returns false. An empty array also ends as false because no bounds are ever
        // set.
        if (roots == null) return false;

        var pts = new List<Vector3>(256);
        bool hasBounds = false;

        for (int r = 0; r < roots.Length; r++)
        {
            Transform root = roots[r];
            // Inactive roots are skipped entirely.
            if (root == null || !root.gameObject.activeInHierarchy) continue;

            Renderer[] renderers = root.GetComponentsInChildren<Renderer>(false);
            for (int i = 0; i < renderers.Length; i++)
            {
                Renderer ren = renderers[i];
                if (ren == null || !ren.enabled) continue;

                // 优先走 mesh 本地包围盒
                if (ren is MeshRenderer || ren is SkinnedMeshRenderer)
                {
                    // Only mesh and skinned mesh renderers contribute, so other renderer types add
                    // no points. A skinned renderer with no MeshFilter takes the world-bounds
                    // branch.
                    Mesh m = null;
                    var mf = ren.GetComponent<MeshFilter>();
                    if (mf != null) m = mf.sharedMesh;

                    Bounds localBb;
                    Matrix4x4 toWorld;
                    // Turning the local mesh box into world space corner by corner follows the
                    // object's rotation, which the axis-aligned world bounds do not.
                    if (m != null)
                    {
                        localBb = m.bounds;
                        toWorld = ren.transform.localToWorldMatrix;
                    }
                    else
                    {
                        // 没有 sharedMesh 就退到世界包围盒，把它的八个角点加进去
                        localBb = ren.bounds;
                        // The identity matrix leaves the world-space corners unchanged in the
                        // shared corner loop below.
                        toWorld = Matrix4x4.identity;
                    }

                    for (int sx = -1; sx <= 1; sx += 2)
                    for (int sy = -1; sy <= 1; sy += 2)
                    for (int sz = -1; sz <= 1; sz += 2)
                    {
                        Vector3 c = localBb.center + new Vector3(
                            localBb.extents.x * sx,
                            localBb.extents.y * sy,
                            localBb.extents.z * sz);
                        // MultiplyPoint3x4 applies position, rotation and scale without any
                        // projection step.
                        Vector3 w = toWorld.MultiplyPoint3x4(c);
                        pts.Add(w);
                        // The first corner seeds the bounds with zero size and Encapsulate grows
                        // it from there, so a default box at the origin never gets included.
                        if (!hasBounds)
                        {
                            bounds = new Bounds(w, Vector3.zero);
                            hasBounds = true;
                        }
                        else
                        {
                            bounds.Encapsulate(w);
                        }
                    }
                }
            }
        }

        // Returns false when no enabled mesh renderer was found, and CaptureViews then tries the
        // fallback cube.
        if (!hasBounds) return false;
        points = pts;
        return true;
    }

    /// <summary>
    /// 把相机沿「视线轴」往后退到整架飞机都装得进画框。
    /// </summary>
    /// <remarks>
    /// <para>这里把取景点投影到相机平面，按**横向/纵向张角**分别收进去，再保证每个点
    /// 落在近平面后面；fillRatio 控制机身占画面的比例（≤0 时用默认值）。</para>
    /// </remarks>
    public static Vector3 ComputeFittedCameraPosition(Camera cam, Vector3 center, List<Vector3> points, float aspect, float fillRatio)
    {
        // A null camera yields the zero vector, and no points yields the camera's current position
        // unchanged.
        if (cam == null) return Vector3.zero;
        if (points == null || points.Count == 0) return cam.transform.position;

        Quaternion rot = cam.transform.rotation;
        Vector3 right = rot * Vector3.right;
        Vector3 up    = rot * Vector3.up;
        Vector3 fwd   = rot * Vector3.forward;

        // 眼睛只在相机平面内平移到对准中心，深度不变。
        Vector3 eye = cam.transform.position;
        Vector3 d0 = center - eye;
        // The eye slides within the camera plane onto the line through center along fwd, and its
        // depth stays the same. Example: a camera at the origin facing +z with center (2,1,10)
        // gives an eye at (2,1,0).
        eye += right * Vector3.Dot(d0, right) + up * Vector3.Dot(d0, up);

        // Fill is clamped to 0.4..1, and a non-positive value uses DefaultViewFill. A lower fill
        // leaves more margin around the aircraft.
        float fill = Mathf.Clamp(fillRatio <= 0f ? DefaultViewFill : fillRatio, 0.4f, 1f);
        // fieldOfView is vertical, so the horizontal half-angle tangent is derived by multiplying
        // by the aspect, which is floored at 0.1.
        float tanV = Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
        float tanH = tanV * Mathf.Max(0.1f, aspect);
        // The near plane is floored at 0.05, and each point is later kept 0.01 beyond it.
        float near0 = Mathf.Max(0.05f, cam.nearClipPlane);

        float backOffset = 0f;
        for (int i = 0; i < points.Count; i++)
        {
            Vector3 rel  = points[i] - eye;
            float depth  = Vector3.Dot(rel, fwd);
            float absH   = Mathf.Abs(Vector3.Dot(rel, right));
            float absV   = Mathf.Abs(Vector3.Dot(rel, up));

            // depth + backOffset >= absH / (tanH * fill)
            float needB  = absH / (tanH * fill) - depth;
            // A point at sideways distance absH fits when its depth after backing off is at least
            // absH/(tanH*fill). Example: 60° vertical FOV gives tanV≈0.577, aspect 1.6 gives
            // tanH≈0.924, and with fill 0.8 a point 10 right at depth 5 needs 10/0.739 - 5 ≈ 8.5
            // back.
            backOffset = Mathf.Max(backOffset, needB);

            // The vertical check works the same way with tanV. The largest requirement over all
            // points and both axes wins.
            float needV  = absV / (tanV * fill) - depth;
            backOffset = Mathf.Max(backOffset, needV);

            // 每个点都至少落在近裁剪面之后
            backOffset = Mathf.Max(backOffset, (near0 + 0.01f) - depth);
        }

        // A negative offset would move the camera forward, so it is clamped and the camera only
        // ever moves back.
        if (backOffset < 0f) backOffset = 0f; // 本来就装得下，不把机位往前拽
        // The eye moves only along -fwd, so the caller keeps the source camera's rotation.
        return eye - fwd * backOffset;
    }

    /// <summary>
    /// 安全获取飞机根节点，提供者抛异常时返回 null。
    /// </summary>
    Transform[] SafePlaneRoots()
    {
        // Exceptions from the provider become a log line and null, which TryGetPlanePoints and
        // TryGetFallbackFrame both treat as having no roots.
        try { return planeRootsProvider != null ? planeRootsProvider() : null; }
        catch (Exception ex) { Debug.LogWarning("[ArchiveShare] 获取飞机根节点失败: " + ex.Message); return null; }
    }

    /// <summary>安全调用档案小图刷新回调。</summary>
    void SafeRefreshViews()
    {
        // A missing callback is a no-op, and a throwing one is only logged.
        if (refreshArchiveViews == null) return;
        try { refreshArchiveViews(); }
        catch (Exception ex) { Debug.LogWarning("[ArchiveShare] 刷新档案小图失败: " + ex.Message); }
    }

    /// <summary>viewOrder 重排后，第 k 步实际用的相机下标（越界时兜底用原序）。</summary>
    int ResolveViewIndex(int k, int cameraCount)
    {
        // Example: viewOrder {2,0,1} with three cameras makes step 0 use camera 2. An out-of-range
        // entry, or a step past the array's end, falls back to k itself.
        if (viewOrder != null && k >= 0 && k < viewOrder.Length)
        {
            int idx = viewOrder[k];
            if (idx >= 0 && idx < cameraCount) return idx;
        }
        return k;
    }

    /// <summary>
    /// 按 viewOrder 逐台相机拍视角图，最多 budget 张。
    /// </summary>
    IEnumerator CaptureViews(List<ShareImage> result, int budget)
    {
        // Without shot cameras or with no budget, nothing is added.
        if (shotCameras == null || budget <= 0) yield break;

        // Saved once here and restored after every readback and in each finally block.
        RenderTexture prevActive = RenderTexture.active;
        int added = 0;

        // 自动取景先于逐相机渲染算一次，对所有相机共用
        bool hasPoints = TryGetPlanePoints(SafePlaneRoots(), out List<Vector3> planePts, out Bounds planeBb);
        // 根节点取不到顶点时用一个以根节点位置为中心的框兜底，
        // 把相机往后退到飞机装得进去。
        if (!hasPoints && fallbackFrameWhenNoPlane &&
            TryGetFallbackFrame(SafePlaneRoots(), fallbackFrameBoxSize, out planePts, out planeBb))
        {
            // SafePlaneRoots asks the provider afresh for each attempt, so on this path the
            // provider can run up to three times.
            hasPoints = true;
            Debug.Log($"[ArchiveShare] 未取到飞机渲染点 → 用根节点位置兜底取景 " +
                      $"center=({planeBb.center.x:0.0},{planeBb.center.y:0.0},{planeBb.center.z:0.0}) 边长={fallbackFrameBoxSize:0}m");
        }
        if (!hasPoints)
            Debug.LogWarning("[ArchiveShare] 未取到飞机取景点，视角图按原机位拍摄 | 根节点: " + DescribeRoots(SafePlaneRoots()));

        // With a non-empty viewOrder the step count is its length. Otherwise each camera is tried
        // once in index order.
        int total = (viewOrder != null && viewOrder.Length > 0) ? viewOrder.Length : shotCameras.Length;

        // 按配置的顺序（viewOrder）逐台拍，最多 budget 张。
        for (int k = 0; k < total && added < budget; k++)
        {
            int camIdx = ResolveViewIndex(k, shotCameras.Length);
            Camera src = shotCameras[camIdx];
            // A null camera is skipped and does not use up the budget.
            if (src == null) continue;
            // The size depends on the camera index, not the step: index 0 is 4:3, index 1 is 16:9
            // and the rest are 2:1, before the cap.
            GetViewSize(camIdx, out int w, out int h);
            // rt is created outside the try, and the finally block always releases and destroys
            // it.
            RenderTexture rt = new RenderTexture(w, h, 24);
            rt.antiAliasing = 4;
            rt.Create();

            Texture2D tex = null;
            GameObject shotGo = null;
            try
            {
                // 透视相机复制一台独立的临时相机来拍，按取景结果摆位；正交相机直接用原相机。
                Camera cam = src;
                // Orthographic cameras render from their own placement. Only perspective ones get
                // a clone moved by the fitting.
                if (!src.orthographic)
                {
                    shotGo = new GameObject("ArchiveShareShotCam");
                    shotGo.hideFlags = HideFlags.HideAndDontSave;
                    Camera sc = shotGo.AddComponent<Camera>();
                    // CopyFrom also brings over the target texture and may bring a disabled state,
                    // so both are reset here, and the aspect is set to the output size so the
                    // projection matches w:h.
                    sc.CopyFrom(src);
                    sc.targetTexture = null;
                    sc.aspect = (float)w / h;
                    sc.enabled = true; // CopyFrom 可能带上 false

                    if (hasPoints)
                    {
                        // The fitting reads the source camera's rotation and field of view, with
                        // the bounds center as the aim point.
                        Vector3 pos = ComputeFittedCameraPosition(src, planeBb.center, planePts, (float)w / h, viewFill);
                        shotGo.transform.SetPositionAndRotation(pos, src.transform.rotation);
                        // Framing details are logged only for the first step.
                        if (k == 0)
                            Debug.Log($"[ArchiveShare] 自动取景（cover=相机 {camIdx}）：取景点 {planePts.Count} 个 " +
                                      $"center=({planeBb.center.x:0.0},{planeBb.center.y:0.0},{planeBb.center.z:0.0}) " +
                                      $"size=({planeBb.size.x:0.0},{planeBb.size.y:0.0},{planeBb.size.z:0.0})");
                    }
                    else
                    {
                        // Without framing points the clone keeps the source's pose, so the shot
                        // matches the original camera.
                        shotGo.transform.SetPositionAndRotation(src.transform.position, src.transform.rotation);
                    }
                    cam = sc;
                }
                // For a clone the saved target is null. For an orthographic source it is that
                // camera's own target, which is put back below.
                RenderTexture prevTarget = cam.targetTexture;
                cam.targetTexture = rt;

                // 拍摄期间按相机朝向临时开补光，拍完关掉。
                if (captureFillLight) SetShotFillLight(cam, true, captureFillLightIntensity);

                // The fill light is on only around this Render call and is turned off right after.
                cam.Render();

                if (captureFillLight) SetShotFillLight(null, false);

                cam.targetTexture = prevTarget;
                // The clone is disabled so it does not render by itself before the deferred
                // Destroy takes effect.
                if (cam != src) cam.enabled = false;

                RenderTexture.active = rt;
                tex = new Texture2D(w, h, TextureFormat.RGB24, false);
                tex.ReadPixels(new Rect(0, 0, w, h), 0, 0);
                tex.Apply();
                RenderTexture.active = prevActive;

                // Each view is held to imageMaxKB kilobytes, starting from jpgQuality.
                byte[] bytes = EncodeToBudget(tex, imageMaxKB * 1024, jpgQuality);
                // The name uses the camera index, not the step number.
                result.Add(new ShareImage { bytes = bytes, ext = "jpg", bytesSourceName = "view" + camIdx + ".jpg" });
                added++;
            }
            finally
            {
                // There is no catch, so an exception still runs this cleanup and then ends the
                // coroutine.
                RenderTexture.active = prevActive;
                if (tex != null) Destroy(tex);
                if (shotGo != null) Destroy(shotGo);
                rt.Release();
                Destroy(rt);
            }
            // Yields one frame after each attempted camera, so captures are spread across frames.
            yield return null;
        }
    }

    /// <summary>
    /// 按相机下标给出视角图尺寸，长边不超过 imageMaxEdge（至少 320）。
    /// </summary>
    void GetViewSize(int index, out int w, out int h)
    {
        // Example with imageMaxEdge 1280: index 1 at 1600x900 scales by 0.8 to 1280x720, and index
        // 2 at 1800x900 scales by 0.711 to 1280x640.
        if (index == 0) { w = 1600; h = 1200; }
        else if (index == 1) { w = 1600; h = 900; }
        else { w = 1800; h = 900; }

        int capEdge = Mathf.Max(320, imageMaxEdge);
        int e = Mathf.Max(w, h);
        if (e <= capEdge) return;
        float s = (float)capEdge / e;
        w = Mathf.Max(1, Mathf.RoundToInt(w * s));
        h = Mathf.Max(1, Mathf.RoundToInt(h * s));
    }

    /// <summary>
    /// 质量优先：用最高档直接压，只有超出单张上限才降档。
    /// </summary>
    byte[] EncodeToBudget(Texture2D tex, int budgetBytes, int startQuality)
    {
        // Quality is clamped to 40..95 and lowered by 6 down to a floor of 40. Example: a start of
        // 90 tries 90, 84, 78 … 42, then 40.
        int q = Mathf.Clamp(startQuality, 40, 95);
        byte[] data = tex.EncodeToJPG(q);

        while (data.Length > budgetBytes && q > 40)
        {
            q -= 6;
            if (q < 40) q = 40;
            data = tex.EncodeToJPG(q);
            if (q == 40) break;
        }

        // 连 40 质量都压不进去时再做一次等比缩放（说明图异常大）
        if (data.Length > budgetBytes)
        {
            // Next the image is scaled to 75% and quality steps down from 70 by 8: 70, 62, 54, 46,
            // 40. The result is returned even if it still exceeds the budget.
            Texture2D small = ScaleTexture(tex, 0.75f);
            try
            {
                int qq = 70;
                data = small.EncodeToJPG(qq);
                while (data.Length > budgetBytes && qq > 40)
                {
                    qq -= 8;
                    if (qq < 40) qq = 40;
                    data = small.EncodeToJPG(qq);
                    if (qq == 40) break;
                }
            }
            finally { Destroy(small); }
        }
        return data;
    }

    /// <summary>
    /// Scales on the GPU by blitting into a temporary render texture and reading it back. The
    /// caller owns the returned texture and must destroy it.
    /// </summary>
    Texture2D ScaleTexture(Texture2D src, float factor)
    {
        int w = Mathf.Max(1, Mathf.RoundToInt(src.width * factor));
        int h = Mathf.Max(1, Mathf.RoundToInt(src.height * factor));
        RenderTexture tmp = RenderTexture.GetTemporary(w, h, 0);
        RenderTexture prev = RenderTexture.active;
        Graphics.Blit(src, tmp);
        RenderTexture.active = tmp;
        Texture2D dst = new Texture2D(w, h, TextureFormat.RGB24, false);
        dst.ReadPixels(new Rect(0, 0, w, h), 0, 0);
        dst.Apply();
        RenderTexture.active = prev;
        RenderTexture.ReleaseTemporary(tmp);
        return dst;
    }

    /// <summary>
    /// 总量护栏：超过 <see cref="uploadTotalMaxKB"/> 时先把视角图降档，仍超则砍末尾视角图，最后再压封面。
    /// </summary>
    bool TrimImagesToTotalBudget(List<ShareImage> images)
    {
        // A null or empty list returns false. A non-positive total limit turns the check off and
        // returns true.
        if (images == null || images.Count == 0) return false;
        if (uploadTotalMaxKB <= 0) return true;

        long budget = (long)uploadTotalMaxKB * 1024L;
        long total = TotalBytes(images);
        if (total <= budget) return true;

        Debug.LogWarning("[ArchiveShare] 图片总量 " + (total / 1024) + "KB 超过上限 " + uploadTotalMaxKB + "KB → 开始压缩（" + images.Count + " 张）");

        // 封面（images[0]）不动，其余视角图按剩余额度均摊（每张至少 60KB）
        int n = images.Count - 1;
        if (n > 0)
        {
            long firstBytes = images[0].bytes != null ? images[0].bytes.Length : 0;
            long remain = budget - firstBytes;
            // If the cover alone uses up the budget, the views are not recompressed, and the drop
            // loop below takes over.
            if (remain > 0)
            {
                // Example: a 3000 KB budget, an 800 KB cover and 4 views gives (3000-800)/4 = 550
                // KB per view. Each view gets at least 60 KB even if that overshoots the
                // remainder.
                int perKb = Mathf.Max(60, (int)(remain / n / 1024L));
                for (int i = 1; i < images.Count; i++)
                {
                    if (images[i] == null || images[i].bytes == null) continue;
                    if (images[i].bytes.Length <= perKb * 1024) continue;
                    var c = RecompressJpeg(images[i].bytes, perKb * 1024);
                    // Failed decoding or encoding hands back the original bytes, so the image
                    // stays as it was.
                    if (c != null) images[i].bytes = c;
                }
            }

            total = TotalBytes(images);
        }

        // 仍超限则从末尾逐张丢弃视角图，至少保留封面
        while (total > budget && images.Count > 1)
        {
            // Views are removed from the end of the list, so the later ones are lost first, and
            // the cover at index 0 is always kept.
            ShareImage last = images[images.Count - 1];
            images.RemoveAt(images.Count - 1);
            Debug.LogWarning("[ArchiveShare] 为满足总量上限，丢弃一张图：" + (last != null ? last.bytesSourceName : "(null)"));
            total = TotalBytes(images);
        }

        if (total > budget)
        {
            // As a last step, the cover alone is recompressed against the whole budget.
            byte[] c = RecompressJpeg(images[0].bytes, (int)budget);
            if (c != null) images[0].bytes = c;
            total = TotalBytes(images);
        }

        // This is the only path that returns false after trimming has started, and it leaves the
        // reduced list in place.
        if (total > budget)
        {
            Debug.LogError("[ArchiveShare] 封面仍超过总量上限：" + (total / 1024) + "KB > " + uploadTotalMaxKB + "KB");
            return false;
        }

        Debug.Log("[ArchiveShare] 已压到 " + (total / 1024) + "KB（上限 " + uploadTotalMaxKB + "KB，共 " + images.Count + " 张）");
        return true;
    }

    /// <summary>
    /// Null entries and null byte arrays count as zero.
    /// </summary>
    static long TotalBytes(List<ShareImage> images)
    {
        long sum = 0;
        for (int i = 0; i < images.Count; i++)
            if (images[i] != null && images[i].bytes != null) sum += images[i].bytes.Length;
        return sum;
    }

    /// <summary>
    /// 对已经是 JPEG 的字节再解码/重编码一轮（只在总量超限时用）。
    /// </summary>
    static byte[] RecompressJpeg(byte[] src, int budgetBytes)
    {
        // Input that already fits is returned as is, without being decoded.
        if (src == null || src.Length <= budgetBytes) return src;
        Texture2D tex = null;
        try
        {
            // LoadImage resizes the 2x2 placeholder to the decoded image's size. When decoding
            // fails, the original bytes are returned.
            tex = new Texture2D(2, 2, TextureFormat.RGB24, false);
            if (!tex.LoadImage(src)) return src;

            // Quality steps from 82 down by 8: 82, 74, 66, 58, 50, 42, then 40.
            int q = 82;
            byte[] data = tex.EncodeToJPG(q);
            while (data.Length > budgetBytes && q > 40)
            {
                q -= 8;
                if (q < 40) q = 40;
                data = tex.EncodeToJPG(q);
                if (q == 40) break;
            }

            // One 75% downscale is encoded at a fixed quality of 60 with no further loop, so the
            // result can still be over budget.
            if (data.Length > budgetBytes)
            {
                // 再缩一档
                Texture2D small = null;
                try
                {
                    int w = Mathf.Max(1, Mathf.RoundToInt(tex.width * 0.75f));
                    int h = Mathf.Max(1, Mathf.RoundToInt(tex.height * 0.75f));
                    RenderTexture tmp = RenderTexture.GetTemporary(w, h, 0);
                    RenderTexture prev = RenderTexture.active;
                    Graphics.Blit(tex, tmp);
                    RenderTexture.active = tmp;
                    small = new Texture2D(w, h, TextureFormat.RGB24, false);
                    small.ReadPixels(new Rect(0, 0, w, h), 0, 0);
                    small.Apply();
                    RenderTexture.active = prev;
                    RenderTexture.ReleaseTemporary(tmp);
                    data = small.EncodeToJPG(60);
                }
                finally { if (small != null) Destroy(small); }
            }
            return data;
        }
        catch (Exception ex)
        {
            // Any exception keeps the original bytes, and the outer finally still destroys the
            // decoded texture.
            Debug.LogWarning("[ArchiveShare] 重压缩失败（保留原图）: " + ex.Message);
            return src;
        }
        finally
        {
            if (tex != null) Destroy(tex);
        }
    }

    /// <summary>
    /// 把封面 + 视角图以 multipart 发给服务端，拿回「草稿页」地址。
    /// </summary>
    /// <remarks>
    /// <para>字段：<c>payload</c> 是 JSON（档案元数据），<c>cover</c> 是封面，<c>views</c> 是其余视角图。
    /// 用 multipart 而不是 base64，能省 33% 的体积，也不用把二进制塞进 JSON。</para>
    /// <para>includeWechatOpenid 为 true 时附带微信 openid / unionid，供服务端识别物主。</para>
    /// </remarks>
    IEnumerator SendDraft(string endpoint, string sn, ArchivePayload payload, List<ShareImage> images,
        Action<ShareResponse, string> done, bool includeWechatOpenid = true)
    {
        // With no images, done gets an error message and no request is sent.
        if (images == null || images.Count == 0)
        {
            done(null, "没有可上传的图片，请关闭后重新点分享");
            yield break;
        }

        // 默认不知道限流秒数；429 分支会从响应头 Retry-After 填进来
        lastRetryAfterSeconds = 0;

        // The retry-after value was reset just above, so a success or a non-rate-limited failure
        // leaves it at 0.
        WWWForm form = new WWWForm();
        // sn is optional. archiveId and the JSON payload are always sent, and null members are
        // left out of the JSON.
        if (!string.IsNullOrEmpty(sn)) form.AddField("sn", sn);
        form.AddField("archiveId", payload.archiveId);
        form.AddField("payload", JsonConvert.SerializeObject(payload, JsonSettings));

        // 微信身份标识各走各的字段，服务端能认哪个用哪个。
        if (includeWechatOpenid)
        {
            string openid = SafeWechatOpenid();
            if (!string.IsNullOrEmpty(openid)) form.AddField("wxOpenid", openid);

            // 同主体下所有应用共用的持久 ID，跨应用识别的主键
            string union = SafeWechatUnionid();
            if (!string.IsNullOrEmpty(union)) form.AddField("unionid", union);

            // Only the lengths of the identifiers are logged, never their values.
            Debug.Log("[ArchiveShare] 微信标识随上传：" +
                (string.IsNullOrEmpty(openid) ? "无 openid" : "openid(" + openid.Length + "位)") + " / " +
                (string.IsNullOrEmpty(union)  ? "无 unionid" : "unionid(" + union.Length  + "位)"));
        }

        // Every view goes in the same "views" field, so the server receives it as a repeated
        // field. The file names follow list position, not camera index.
        form.AddBinaryData("cover", images[0].bytes, "cover.jpg", "image/jpeg");
        for (int i = 1; i < images.Count; i++)
            form.AddBinaryData("views", images[i].bytes, "view" + i + ".jpg", "image/jpeg");

        // The using block disposes the request after the response has been read.
        using (UnityWebRequest req = UnityWebRequest.Post(endpoint, form))
        {
            // 图片体积较大，给足时间
            req.timeout = 90;
            // The 90-second timeout covers the whole request, upload included.
            yield return req.SendWebRequest();

            // The body text is read on both branches because the error branch also tries to parse
            // it.
            string text = req.downloadHandler != null ? req.downloadHandler.text : "";
            if (req.result == UnityWebRequest.Result.Success)
            {
                Debug.Log("[ArchiveShare] 上传返回: " + (text != null && text.Length > 500 ? text.Substring(0, 500) : text));
                ShareResponse resp = null;
                // A parse failure leaves resp null. Success needs both HTTP success and resp.ok,
                // and otherwise the raw text becomes the error.
                try { resp = JsonConvert.DeserializeObject<ShareResponse>(text); } catch { }
                if (resp != null && resp.ok) done(resp, null);
                else done(resp, string.IsNullOrEmpty(text) ? "返回内容为空" : text);
            }
            else
            {
                ShareResponse resp = null;
                try { resp = JsonConvert.DeserializeObject<ShareResponse>(text); }
                catch { /* 非 JSON 返回（网关报错等）按原文回调 */ }
                lastRetryAfterSeconds = 0;
                // 429/限流：从响应头 Retry-After 取秒数。
                if (req.responseCode == 429 || IsRateLimited(resp, text))
                {
                    string ra = null;
                    try { ra = req.GetResponseHeader("Retry-After"); } catch { }
                    // Only a positive integer number of seconds is used, clamped to 1..3600.
                    // Example: "120" gives 120 and "7200" gives 3600, while a date-form header
                    // fails TryParse and leaves 0.
                    if (!string.IsNullOrEmpty(ra) && int.TryParse(ra.Trim(), out int rs) && rs > 0)
                        lastRetryAfterSeconds = Mathf.Clamp(rs, 1, 3600);
                }
                Debug.LogError("[ArchiveShare] 上传失败 HTTP " + req.responseCode + " : " + text);
                // The error prefers the response body and falls back to UnityWebRequest's own
                // error string.
                done(resp, string.IsNullOrEmpty(text) ? req.error : text);
            }
        }
    }

    /// <summary>
    /// Each access builds a fresh settings object that omits nulls and writes compact JSON.
    /// </summary>
    static JsonSerializerSettings JsonSettings
    {
        get
        {
            return new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                Formatting = Newtonsoft.Json.Formatting.None
            };
        }
    }

    // ------------------------------------------------------------------------------ 响应处理

    void HandleSuccess(ShareResponse resp)
    {
        // 1) 这架飞机已经分享过 → 直接打开作品页
        if (resp.alreadyPublished)
        {
            // An already published aircraft goes straight to its existing page, and no status for
            // a new publish is set.
            SetStatus("这架飞机已经分享过了，正在打开作品页");
            string existingUrl = FirstUrl(resp);
            if (!string.IsNullOrEmpty(existingUrl)) OpenUrl(existingUrl);
            else Debug.LogWarning("[ArchiveShare] alreadyPublished 但未返回可跳转地址: " + JsonConvert.SerializeObject(resp));
            return;
        }

        String url = FirstUrl(resp);

        // 2) 普通流程：打开发布页
        if (!string.IsNullOrEmpty(url))
        {
            // autoMatched chooses between a message for a recognised account and one asking the
            // user to log in first.
            SetStatus(resp.autoMatched ? "已识别到你的账号，去浏览器点一下发布" : "已上传，请在浏览器里登录后完成发布");
            OpenUrl(url);
        }
        else
        {
            // ok was true but no address came back, so the raw reply is logged for diagnosis.
            SetStatus("上传成功，但未拿到发布页地址");
            Debug.LogWarning("[ArchiveShare] ok=true 但无跳转地址，原始返回: " + JsonConvert.SerializeObject(resp));
        }
    }
}
