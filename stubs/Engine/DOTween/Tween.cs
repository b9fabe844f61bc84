// Stand-in for DOTween's Tween, Tweener and Sequence: the timeline of a tween (delay, loops of Restart / Yoyo /
// Incremental, ease, callbacks) computed from the game time that has run since it started.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public abstract class Tween
    {
        public float timeScale = 1f;
        public object id;
        public string stringId;
        public int intId = -999;
        public object target;
        public bool isBackwards;
        public bool isRelative;
        public TweenCallback onPlay, onPause, onRewind, onUpdate, onStepComplete, onComplete, onKill;
        internal TweenCallback onStart;
        internal UpdateType updateType = DOTween.defaultUpdateType;
        internal bool isIndependentUpdate = DOTween.defaultTimeScaleIndependent;
        internal float duration, delay, elapsedDelay, elapsed, position;
        internal int loops = 1, completedLoops;
        internal LoopType loopType = DOTween.defaultLoopType;
        internal Ease easeType = DOTween.defaultEaseType;
        internal EaseFunction customEase;
        internal float easeOvershootOrAmplitude = DOTween.defaultEaseOvershootOrAmplitude, easePeriod = DOTween.defaultEasePeriod;
        internal bool autoKill = DOTween.defaultAutoKill, active = true, isPlaying = true, startupDone, playedOnce, isComplete, isFrom;
        internal Sequence parent;
        internal UnityEngine.GameObject link;

        public bool isSequenced => parent != null;
        public float fullPosition { get => elapsed; set => Goto(value, isPlaying); }
        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

        internal virtual void Startup() { }
        internal abstract void Apply(int loopIndex, float t, bool fire);
        internal virtual void OnRewound() { }

        internal bool MatchesId(object o) => o != null && (Equals(id, o) || (o is string s && stringId == s) || (o is int i && intId == i));
        internal bool Matches(object o) => o != null && (MatchesId(o) || Equals(target, o));

        // Moves the tween by dt seconds of its own time (delay first).
        internal void Advance(float dt)
        {
            if (!active || !isPlaying) return;
            if (elapsedDelay < delay)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay) return;
                dt = elapsedDelay - delay;
                elapsedDelay = delay;
            }
            GotoElapsed(elapsed + dt, true);
        }

        // Puts the tween at `to` seconds after its delay and applies the value there.
        internal void GotoElapsed(float to, bool fire)
        {
            if (!active) return;
            if (!startupDone) { startupDone = true; Startup(); }
            if (!playedOnce && fire)
            {
                playedOnce = true;
                onStart?.Invoke();
                onPlay?.Invoke();
                if (!active) return;
            }
            float full = FullDuration;
            bool finished = loops >= 0 && to >= full - 1e-5f;
            if (finished) to = full;
            if (to < 0) to = 0;
            int prevLoops = completedLoops;
            elapsed = to;
            if (duration <= 0f) { completedLoops = finished ? loops : 0; position = 0f; }
            else if (finished) { completedLoops = loops; position = duration; }
            else { completedLoops = (int)(to / duration); position = to - completedLoops * duration; }
            int loopIndex = finished ? Math.Max(0, loops - 1) : completedLoops;
            float t = duration <= 0f || finished ? 1f : position / duration;
            Apply(loopIndex, t, fire);
            if (!active) return;
            if (fire)
            {
                onUpdate?.Invoke();
                for (int i = prevLoops; i < completedLoops && active; i++) onStepComplete?.Invoke();
            }
            if (!active) return;
            if (finished)
            {
                if (isComplete) return;
                isComplete = true;
                if (parent == null) isPlaying = false;
                if (fire) onComplete?.Invoke();
                if (autoKill && parent == null) DoKill();
            }
            else isComplete = false;
        }

        internal void DoKill()
        {
            if (!active) return;
            active = false;
            TweenManager.Remove(this);
            KillChildren();
            try { onKill?.Invoke(); } catch (Exception e) { UnityEngine.Debug.LogException(e); }
        }
        internal virtual void KillChildren() { }

        internal void Goto(float to, bool andPlay)
        {
            elapsedDelay = delay;
            GotoElapsed(to, false);
            isPlaying = andPlay && !isComplete;
        }

        internal void DoRewind(bool includeDelay)
        {
            if (startupDone) GotoElapsed(0f, false);
            elapsed = 0f; completedLoops = 0; position = 0f; isComplete = false;
            if (includeDelay) elapsedDelay = 0f;
            OnRewound();
        }
    }

    public abstract class Tweener : Tween
    {
        internal abstract void ApplyValue(float easedT, int increments);
        internal abstract void FromNow();

        internal override void Apply(int loopIndex, float t, bool fire)
        {
            if (loopType == LoopType.Yoyo && loopIndex % 2 == 1) t = 1f - t;
            float eased = EaseManager.Evaluate(this, t);
            ApplyValue(eased, loopType == LoopType.Incremental ? loopIndex : 0);
        }
    }

    public sealed class Sequence : Tween
    {
        sealed class Item { public float time; public Tween tween; public TweenCallback callback; }
        readonly List<Item> items = new List<Item>();
        float lastInsertTime, lastPos = -1f;
        int lastLoop;

        internal Sequence() { easeType = Ease.Linear; }

        internal void Insert(float atPosition, Tween t)
        {
            if (t == null || !t.active || t.parent != null || t == this) return;
            TweenManager.Detach(t);
            t.parent = this;
            t.isPlaying = true;
            if (t.loops < 0) t.loops = 1;
            items.Add(new Item { time = atPosition, tween = t });
            lastInsertTime = atPosition;
            duration = Math.Max(duration, atPosition + t.delay + t.FullDuration);
        }
        internal void Append(Tween t) => Insert(duration, t);
        internal void Join(Tween t) => Insert(lastInsertTime, t);
        internal void Prepend(Tween t)
        {
            if (t == null || !t.active || t.parent != null) return;
            float shift = t.delay + (t.loops < 0 ? t.duration : t.FullDuration);
            Shift(shift);
            Insert(0f, t);
        }
        internal void Shift(float by)
        {
            foreach (var i in items) i.time += by;
            duration += by;
        }
        internal void AppendInterval(float interval) => duration += interval;
        internal void PrependInterval(float interval) => Shift(interval);
        internal void InsertCallback(float atPosition, TweenCallback callback)
        {
            items.Add(new Item { time = atPosition, callback = callback });
            duration = Math.Max(duration, atPosition);
        }
        internal void PrependCallback(TweenCallback callback) => items.Insert(0, new Item { time = 0f, callback = callback });

        bool IsBack(int loop) => loopType == LoopType.Yoyo && loop % 2 == 1;

        internal override void Apply(int loopIndex, float t, bool fire)
        {
            if (IsBack(loopIndex)) t = 1f - t;
            float pos = duration <= 0f ? 0f : EaseManager.Evaluate(this, t) * duration;
            if (loopIndex > lastLoop)
            {
                Render(lastPos, IsBack(lastLoop) ? 0f : duration, fire);
                if (IsBack(loopIndex)) lastPos = duration;
                else if (loopType == LoopType.Yoyo) lastPos = 0f;
                else { lastPos = -1f; foreach (var i in items) if (i.tween != null) i.tween.DoRewindState(); }
            }
            Render(lastPos, pos, fire);
            lastPos = pos;
            lastLoop = loopIndex;
        }

        void Render(float prev, float cur, bool fire)
        {
            bool forward = cur >= prev;
            for (int n = 0; n < items.Count && active; n++)
            {
                var i = items[forward ? n : items.Count - 1 - n];
                if (i.callback != null)
                {
                    bool crossed = forward ? i.time > prev && i.time <= cur : i.time >= cur && i.time < prev;
                    if (fire && crossed) i.callback();
                    continue;
                }
                var c = i.tween;
                float local = cur - i.time;
                if (local < 0f)
                {
                    if (c.startupDone && (c.elapsed > 0f || c.elapsedDelay > 0f)) { c.elapsedDelay = 0f; c.GotoElapsed(0f, fire); }
                    continue;
                }
                c.elapsedDelay = Math.Min(local, c.delay);
                local -= c.delay;
                if (local < 0f) continue;
                if (c.isComplete && local >= c.FullDuration) continue;
                c.GotoElapsed(Math.Min(local, c.FullDuration), fire);
            }
        }

        internal override void OnRewound()
        {
            lastPos = -1f; lastLoop = 0;
            foreach (var i in items) if (i.tween != null) i.tween.DoRewindState();
        }

        internal override void KillChildren()
        {
            foreach (var i in items) if (i.tween != null && i.tween.active) { i.tween.active = false; i.tween.onKill?.Invoke(); }
        }
    }

    internal static class TweenStateExtensions
    {
        // Forgets where a nested tween stands (a sequence restarting a loop) without applying anything.
        internal static void DoRewindState(this Tween t)
        {
            t.elapsed = 0f; t.elapsedDelay = 0f; t.completedLoops = 0; t.position = 0f; t.isComplete = false;
            t.OnRewound();
        }
    }
}
