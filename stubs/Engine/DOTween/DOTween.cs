// Stand-in for DOTween (Demigiant): the DOTween static class, its enums and delegates. Tweens run on game time:
// a hidden "[DOTween]" object (DontDestroyOnLoad, as the real package makes) advances them every frame.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType { Restart, Yoyo, Incremental }

    public static class DOTween
    {
        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => TweenManager.Make<float, FloatOptions>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);
    }
}
