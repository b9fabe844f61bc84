// Stand-in for DOTween's UI module (DOTweenModuleUI): DOFade and DOFillAmount on Image, DOAnchorPosX on RectTransform.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Image target, float endValue, float duration)
            => TweenManager.Make<Color, ColorOptions>(() => target.color, c => target.color = c, default, duration, (a, b, t) => new Color(a.r, a.g, a.b, a.a + (endValue - a.a) * t), target);

        public static TweenerCore<float, float, FloatOptions> DOFillAmount(this Image target, float endValue, float duration)
        {
            endValue = endValue > 1f ? 1f : endValue < 0f ? 0f : endValue;
            return TweenManager.Make<float, FloatOptions>(() => target.fillAmount, v => target.fillAmount = v, endValue, duration, (a, b, t) => a + (b - a) * t, target);
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
            => TweenManager.Make<Vector2, VectorOptions>(() => target.anchoredPosition, v => target.anchoredPosition = v, default, duration, (a, b, t) => new Vector2(a.x + (endValue - a.x) * t, a.y), target);
    }
}
