// Stand-in for Unity's UI layout as the scripts use it: ContentSizeFitter, which sets its rect's height to the
// preferred height of the text or image on it at LateUpdate and at Canvas.ForceUpdateCanvases; and CanvasScaler,
// which scales its canvas to the screen.
using System;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        float preferredHeight { get; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained, MinSize, PreferredSize }
        [SerializeField] protected FitMode m_VerticalFit = FitMode.Unconstrained;
        protected ContentSizeFitter() { }
        public FitMode verticalFit { get => m_VerticalFit; set => m_VerticalFit = value; }
        RectTransform rectTransform => transform as RectTransform;
        public virtual void SetLayoutVertical()
        {
            if (m_VerticalFit == FitMode.Unconstrained || rectTransform == null) return;
            float size = m_VerticalFit == FitMode.MinSize ? 0 : GetComponents<Component>().Where(c => c is ILayoutElement && (!(c is Behaviour b) || b.enabled))
                .Select(c => ((ILayoutElement)c).preferredHeight).DefaultIfEmpty(0).Max();
            rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, size);
        }
        protected virtual void LateUpdate() => SetLayoutVertical();
    }

    [RequireComponent(typeof(Canvas)), DisallowMultipleComponent]
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }
        [SerializeField] ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
        [SerializeField] protected Vector2 m_ReferenceResolution = new Vector2(800, 600);
        [SerializeField] protected ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        protected CanvasScaler() { }
        public ScaleMode uiScaleMode { get => m_UiScaleMode; set { m_UiScaleMode = value; Handle(); } }
        public Vector2 referenceResolution { get => m_ReferenceResolution; set { m_ReferenceResolution = value; Handle(); } }
        public ScreenMatchMode screenMatchMode { get => m_ScreenMatchMode; set { m_ScreenMatchMode = value; Handle(); } }

        protected override void OnEnable() { base.OnEnable(); Handle(); }
        protected virtual void Update() => Handle();
        protected virtual void Handle()
        {
            var canvas = GetComponent<Canvas>();
            if (canvas == null || !canvas.isRootCanvas || canvas.renderMode == RenderMode.WorldSpace) return;
            float scale = 1;
            if (m_UiScaleMode == ScaleMode.ScaleWithScreenSize && m_ReferenceResolution.x > 0 && m_ReferenceResolution.y > 0)
            {
                float w = Screen.width / m_ReferenceResolution.x, h = Screen.height / m_ReferenceResolution.y;
                scale = m_ScreenMatchMode switch
                {
                    ScreenMatchMode.Expand => Math.Min(w, h),
                    ScreenMatchMode.Shrink => Math.Max(w, h),
                    _ => w
                };
            }
            if (canvas.scaleFactor != scale) canvas.scaleFactor = scale; else canvas.SyncRoot();
        }
    }
}
