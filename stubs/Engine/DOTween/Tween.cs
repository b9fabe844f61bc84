// Stand-in for DOTween's Tween and Tweener: the timeline of a tween (loops restarting, DOTween's default OutQuad
// ease, OnComplete) computed from the game time that has run since it started.
using DG.Tweening.Core;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal TweenCallback onComplete;
        internal object target;
        internal float duration, elapsed;
        internal int loops = 1;
        internal bool active = true, startupDone;

        internal virtual void Startup() { }
        internal abstract void Apply(float t);

        // Moves the tween by dt seconds of game time and applies the value there.
        internal void Advance(float dt)
        {
            if (!active) return;
            if (!startupDone) { startupDone = true; Startup(); }
            elapsed += dt;
            bool finished = loops >= 0 && elapsed >= duration * loops - 1e-5f;
            Apply(duration <= 0f || finished ? 1f : elapsed % duration / duration);
            if (!active || !finished) return;
            onComplete?.Invoke();
            DoKill();
        }

        internal void DoKill() { active = false; TweenManager.Remove(this); }
    }

    public abstract class Tweener : Tween
    {
        internal abstract void ApplyValue(float easedT);
        internal override void Apply(float t) => ApplyValue(t * (2f - t));
    }
}
