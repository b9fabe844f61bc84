// Stand-in for Unity's Canvas, CanvasGroup, CanvasRenderer and RectTransformUtility (UnityEngine namespace).
// A root screen-space canvas covers the screen: its RectTransform is sized to the screen divided by its scale
// factor and placed so that world coordinates are screen pixels (a ScreenSpaceCamera canvas is laid out the same
// way). A CanvasGroup's alpha multiplies down the hierarchy; interactable=false makes every Selectable below it
// not interactable (up to a group that ignores its parents).
using System;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }
    [Flags] public enum AdditionalCanvasShaderChannels { None = 0, TexCoord1 = 1, TexCoord2 = 2, TexCoord3 = 4, Normal = 8, Tangent = 16 }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public delegate void WillRenderCanvases();
        public static event WillRenderCanvases willRenderCanvases;
        public static event WillRenderCanvases preWillRenderCanvases;

        RenderMode m_RenderMode;
        float m_ScaleFactor = 1f;
        float m_ReferencePixelsPerUnit = 100f;
        float m_PlaneDistance = 100f;
        bool m_OverrideSorting, m_PixelPerfect, m_OverridePixelPerfect;
        int m_SortingOrder, m_TargetDisplay, m_SortingLayerID;
        string m_SortingLayerName = "Default";
        Camera m_Camera;

        public RenderMode renderMode { get => m_RenderMode; set { m_RenderMode = value; SyncRoot(); } }
        public float scaleFactor { get => m_ScaleFactor; set { m_ScaleFactor = value; SyncRoot(); } }
        public float referencePixelsPerUnit { get => m_ReferencePixelsPerUnit; set => m_ReferencePixelsPerUnit = value; }
        public float planeDistance { get => m_PlaneDistance; set => m_PlaneDistance = value; }
        public bool overrideSorting { get => m_OverrideSorting; set => m_OverrideSorting = value; }
        public bool pixelPerfect { get => m_PixelPerfect; set => m_PixelPerfect = value; }
        public bool overridePixelPerfect { get => m_OverridePixelPerfect; set => m_OverridePixelPerfect = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
        public int renderOrder => m_SortingOrder;
        public int targetDisplay { get => m_TargetDisplay; set => m_TargetDisplay = value; }
        public int sortingLayerID { get => m_SortingLayerID; set => m_SortingLayerID = value; }
        public string sortingLayerName { get => m_SortingLayerName; set => m_SortingLayerName = value; }
        public Camera worldCamera { get => m_Camera; set => m_Camera = value; }
        public AdditionalCanvasShaderChannels additionalShaderChannels { get; set; }
        public float normalizedSortingGridSize { get; set; } = 0.1f;
        public bool isRootCanvas => ParentCanvas(this) == null;
        public Canvas rootCanvas { get { var c = this; for (var p = ParentCanvas(c); p != null; p = ParentCanvas(p)) c = p; return c; } }
        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);
        public Vector2 renderingDisplaySize => new Vector2(Screen.width, Screen.height);

        public static void ForceUpdateCanvases()
        {
            preWillRenderCanvases?.Invoke();
            foreach (var f in FindObjectsOfType<UI.ContentSizeFitter>()) if (f.isActiveAndEnabled) f.SetLayoutVertical();
            willRenderCanvases?.Invoke();
        }

        static Canvas ParentCanvas(Canvas c)
        {
            for (var t = c.transform.parent; t != null; t = t.parent)
            {
                var p = t.GetComponent<Canvas>();
                if (p != null && p.enabled) return p;
            }
            return null;
        }

        internal static void SyncRootAbove(Transform t)
        {
            Canvas top = null;
            for (; t != null; t = t.parent) { var c = t.GetComponent<Canvas>(); if (c != null && c.enabled) top = c; }
            top?.SyncRoot();
        }

        // A root screen-space canvas is driven by the screen, as in Unity.
        internal void SyncRoot()
        {
            if (m_RenderMode == RenderMode.WorldSpace || !(transform is RectTransform rt) || !isRootCanvas) return;
            float s = m_ScaleFactor > 0 ? m_ScaleFactor : 1f;
            rt.anchorMin = Vector2.zero; rt.anchorMax = Vector2.zero; rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(Screen.width / s, Screen.height / s);
            rt.rotation = Quaternion.identity;
            var ps = rt.parent == null ? Vector3.one : rt.parent.lossyScale;
            rt.localScale = new Vector3(ps.x == 0 ? s : s / ps.x, ps.y == 0 ? s : s / ps.y, ps.z == 0 ? s : s / ps.z);
            rt.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        float m_Alpha = 1f;
        bool m_Interactable = true, m_BlocksRaycasts = true, m_IgnoreParentGroups;
        public float alpha { get => m_Alpha; set => m_Alpha = value; }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }
        public bool ignoreParentGroups { get => m_IgnoreParentGroups; set => m_IgnoreParentGroups = value; }
        public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) => m_BlocksRaycasts;

        // Walks the groups from t up: each enabled group counts, until one that ignores its parents.
        static bool Walk(Transform t, Func<CanvasGroup, bool> stop)
        {
            for (; t != null; t = t.parent)
            {
                bool last = false;
                foreach (var g in t.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (stop(g)) return true;
                    if (g.ignoreParentGroups) last = true;
                }
                if (last) break;
            }
            return false;
        }
        internal static bool AllowsInteraction(Transform t) => !Walk(t, g => !g.interactable);
        internal static bool AllowsRaycasts(Transform t) => !Walk(t, g => !g.blocksRaycasts);
        internal static float EffectiveAlpha(Transform t)
        {
            float a = 1f;
            Walk(t, g => { a *= g.alpha; return false; });
            return a;
        }
    }

    public sealed class CanvasRenderer : Component
    {
        Color m_Color = Color.white;
        public bool cull { get; set; }
        public bool cullTransparentMesh { get; set; }
        public bool hasMoved => false;
        public bool hasPopInstruction { get; set; }
        public int absoluteDepth => 0;
        public int materialCount { get; set; }
        public void SetColor(Color color) => m_Color = color;
        public Color GetColor() => m_Color;
        public void SetAlpha(float alpha) { var c = m_Color; c.a = alpha; m_Color = c; }
        public float GetAlpha() => m_Color.a;
        public float GetInheritedAlpha() => m_Color.a * CanvasGroup.EffectiveAlpha(transform);
        public void Clear() { }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
            var p = cam.WorldToScreenPoint(worldPoint);
            return new Vector2(p.x, p.y);
        }

        public static Ray ScreenPointToRay(Camera cam, Vector2 screenPos)
        {
            if (cam != null) return cam.ScreenPointToRay(new Vector3(screenPos.x, screenPos.y, 0f));
            return new Ray(new Vector3(screenPos.x, screenPos.y, -100f), Vector3.forward);
        }

        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            if (rect == null) return false;
            var ray = ScreenPointToRay(cam, screenPoint);
            var normal = rect.rotation * Vector3.back;
            float denom = Vector3.Dot(ray.direction, normal);
            if (Math.Abs(denom) < 1e-6f) return false;
            float d = Vector3.Dot(rect.position - ray.origin, normal) / denom;
            worldPoint = ray.origin + ray.direction * d;
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var world)) return false;
            var l = rect.InverseTransformPoint(world);
            localPoint = new Vector2(l.x, l.y);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => RectangleContainsScreenPoint(rect, screenPoint, null);
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
            => ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var lp) && rect.rect.Contains(lp);

        public static Vector2 PixelAdjustPoint(Vector2 point, Transform elementTransform, Canvas canvas) => point;
        public static Rect PixelAdjustRect(RectTransform rectTransform, Canvas canvas) => rectTransform.rect;
    }
}
