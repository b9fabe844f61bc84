// Stand-in for DOTween's UI module (DOTweenModuleUI): DOFade on CanvasGroup / Graphic / Image / Text, DOColor,
// DOFillAmount, DOText, and DOAnchorPos / DOAnchorPosX / DOAnchorPosY / DOSizeDelta / DOPunchAnchorPos on RectTransform.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
            => DOTween.To(() => target.alpha, v => target.alpha = v, endValue, duration).Target(target);

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue, float duration)
            => DOTween.To(() => target.color, c => target.color = c, endValue, duration).Target(target);
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration)
            => DOTween.ToAlpha(() => target.color, c => target.color = c, endValue, duration).Target(target);
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Image target, Color endValue, float duration) => ((Graphic)target).DOColor(endValue, duration);
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Image target, float endValue, float duration) => ((Graphic)target).DOFade(endValue, duration);
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Text target, Color endValue, float duration) => ((Graphic)target).DOColor(endValue, duration);
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Text target, float endValue, float duration) => ((Graphic)target).DOFade(endValue, duration);

        public static TweenerCore<float, float, FloatOptions> DOFillAmount(this Image target, float endValue, float duration)
        {
            endValue = endValue > 1f ? 1f : endValue < 0f ? 0f : endValue;
            return DOTween.To(() => target.fillAmount, v => target.fillAmount = v, endValue, duration).Target(target);
        }

        public static TweenerCore<string, string, StringOptions> DOText(this Text target, string endValue, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            var t = DOTween.To(() => target.text, s => target.text = s, endValue, duration);
            t.SetOptions(richTextEnabled, scrambleMode, scrambleChars);
            return t.Target(target);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            var t = DOTween.To(() => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration);
            t.snapping = snapping;
            return t.Target(target);
        }
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
            => AnchorAxis(target, 0, endValue, duration, snapping);
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
            => AnchorAxis(target, 1, endValue, duration, snapping);
        static TweenerCore<Vector2, Vector2, VectorOptions> AnchorAxis(RectTransform target, int axis, float endValue, float duration, bool snapping)
        {
            var t = DOTween.To(() => target.anchoredPosition, v => { var c = target.anchoredPosition; c[axis] = v[axis]; target.anchoredPosition = c; }, Vector2.zero, duration);
            var end = Vector2.zero; end[axis] = endValue; t.endValue = end;
            t.startupHook = tc => { var e = tc.startValue; e[axis] = tc.isRelative ? tc.endValue[axis] : endValue; tc.endValue = e; };
            t.plugOptions.axisConstraint = axis == 0 ? AxisConstraint.X : AxisConstraint.Y;
            t.snapping = snapping;
            return t.Target(target);
        }
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOAnchorPos3D(this RectTransform target, Vector3 endValue, float duration, bool snapping = false)
        {
            var t = DOTween.To(() => target.anchoredPosition3D, v => target.anchoredPosition3D = v, endValue, duration);
            t.snapping = snapping;
            return t.Target(target);
        }
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
        {
            var t = DOTween.To(() => target.sizeDelta, v => target.sizeDelta = v, endValue, duration);
            t.snapping = snapping;
            return t.Target(target);
        }
        public static Tweener DOPunchAnchorPos(this RectTransform target, Vector2 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false)
            => ShortcutExtensions.Punch(() => target.anchoredPosition3D, v => target.anchoredPosition3D = v, new Vector3(punch.x, punch.y, 0f), duration, vibrato, elasticity, target);
    }
}
