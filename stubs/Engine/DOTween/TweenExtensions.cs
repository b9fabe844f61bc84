// Stand-in for DOTween's TweenSettingsExtensions (SetLoops, OnComplete) and TweenExtensions (Kill).
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        // Loops restart (LoopType.Restart, the one the scripts use); -1 loops for ever.
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null && t.active && !t.startupDone) t.loops = loops == 0 ? 1 : loops < 0 ? -1 : loops;
            return t;
        }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null && t.active) t.onComplete = action; return t; }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active) return;
            if (complete && t.loops >= 0) { t.Advance(t.duration * t.loops - t.elapsed); if (!t.active) return; }
            t.DoKill();
        }
    }
}
