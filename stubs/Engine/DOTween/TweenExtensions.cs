// Stand-in for DOTween's TweenSettingsExtensions (SetEase, SetLoops, SetDelay, OnComplete, Sequence.Append...)
// and TweenExtensions (Kill, Complete, Pause, Play, IsActive, IsPlaying, WaitForCompletion...).
using System;
using System.Threading.Tasks;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        static bool Ok(Tween t) => t != null && t.active;

        public static T SetAutoKill<T>(this T t) where T : Tween { if (Ok(t)) t.autoKill = true; return t; }
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { if (Ok(t)) t.autoKill = autoKillOnCompletion; return t; }
        public static T SetId<T>(this T t, object objectId) where T : Tween { if (Ok(t)) t.id = objectId; return t; }
        public static T SetId<T>(this T t, string stringId) where T : Tween { if (Ok(t)) t.stringId = stringId; return t; }
        public static T SetId<T>(this T t, int intId) where T : Tween { if (Ok(t)) t.intId = intId; return t; }
        public static T SetTarget<T>(this T t, object target) where T : Tween { if (Ok(t)) t.target = target; return t; }
        public static T SetLink<T>(this T t, GameObject gameObject) where T : Tween { if (Ok(t)) t.link = gameObject; return t; }
        public static T SetRecyclable<T>(this T t) where T : Tween => t;
        public static T SetRecyclable<T>(this T t, bool recyclable) where T : Tween => t;
        public static T SetLoops<T>(this T t, int loops) where T : Tween => SetLoops(t, loops, t?.loopType ?? LoopType.Restart);
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (!Ok(t) || t.startupDone && t.playedOnce) return t;
            t.loops = loops == 0 ? 1 : loops < 0 ? -1 : loops;
            t.loopType = loopType;
            return t;
        }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (!Ok(t)) return t;
            t.easeType = ease;
            t.easeOvershootOrAmplitude = DOTween.defaultEaseOvershootOrAmplitude;
            t.easePeriod = DOTween.defaultEasePeriod;
            return t;
        }
        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween { if (Ok(t)) { t.easeType = ease; t.easeOvershootOrAmplitude = overshoot; } return t; }
        public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween { if (Ok(t)) { t.easeType = ease; t.easeOvershootOrAmplitude = amplitude; t.easePeriod = period; } return t; }
        public static T SetEase<T>(this T t, EaseFunction customEase) where T : Tween { if (Ok(t)) { t.easeType = Ease.INTERNAL_Custom; t.customEase = customEase; } return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (!Ok(t)) return t;
            if (t is Sequence s && s.startupDone) return t;
            t.delay = Math.Max(0f, delay);
            return t;
        }
        public static T SetDelay<T>(this T t, float delay, bool asPrependedIntervalIfSequence) where T : Tween
        {
            if (Ok(t) && asPrependedIntervalIfSequence && t is Sequence s) { s.PrependInterval(delay); return t; }
            return SetDelay(t, delay);
        }
        public static T SetRelative<T>(this T t) where T : Tween { if (Ok(t) && !t.startupDone) t.isRelative = true; return t; }
        public static T SetRelative<T>(this T t, bool isRelative) where T : Tween { if (Ok(t) && !t.startupDone) t.isRelative = isRelative; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { if (Ok(t)) t.isIndependentUpdate = isIndependentUpdate; return t; }
        public static T SetUpdate<T>(this T t, UpdateType updateType) where T : Tween { if (Ok(t)) t.updateType = updateType; return t; }
        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate) where T : Tween { if (Ok(t)) { t.updateType = updateType; t.isIndependentUpdate = isIndependentUpdate; } return t; }
        public static T SetInverted<T>(this T t) where T : Tween => t;

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { if (Ok(t)) t.onStart = action; return t; }
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { if (Ok(t)) t.onPlay = action; return t; }
        public static T OnPause<T>(this T t, TweenCallback action) where T : Tween { if (Ok(t)) t.onPause = action; return t; }
        public static T OnRewind<T>(this T t, TweenCallback action) where T : Tween { if (Ok(t)) t.onRewind = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (Ok(t)) t.onUpdate = action; return t; }
        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween { if (Ok(t)) t.onStepComplete = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (Ok(t)) t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { if (Ok(t)) t.onKill = action; return t; }

        public static T SetAs<T>(this T t, Tween asTween) where T : Tween
        {
            if (!Ok(t) || asTween == null) return t;
            t.timeScale = asTween.timeScale; t.id = asTween.id; t.stringId = asTween.stringId; t.intId = asTween.intId; t.target = asTween.target;
            t.onStart = asTween.onStart; t.onPlay = asTween.onPlay; t.onUpdate = asTween.onUpdate; t.onStepComplete = asTween.onStepComplete;
            t.onComplete = asTween.onComplete; t.onKill = asTween.onKill; t.isRelative = asTween.isRelative; t.delay = asTween.delay;
            t.loops = asTween.loops; t.loopType = asTween.loopType; t.easeType = asTween.easeType; t.customEase = asTween.customEase;
            t.easeOvershootOrAmplitude = asTween.easeOvershootOrAmplitude; t.easePeriod = asTween.easePeriod;
            t.updateType = asTween.updateType; t.isIndependentUpdate = asTween.isIndependentUpdate; t.autoKill = asTween.autoKill;
            return t;
        }

        // ---------------------------------------------------------------- From
        public static T From<T>(this T t) where T : Tweener => From(t, false);
        public static T From<T>(this T t, bool isRelative) where T : Tweener
        {
            if (!Ok(t) || t.startupDone) return t;
            t.isFrom = true;
            if (isRelative) t.isRelative = true;
            t.FromNow();
            return t;
        }
        public static TweenerCore<T1, T2, TO> From<T1, T2, TO>(this TweenerCore<T1, T2, TO> t, T2 fromValue, bool setImmediately = true, bool isRelative = false) where TO : struct
        {
            if (!Ok(t) || t.startupDone) return t;
            t.isFrom = true; t.hasFromValue = true; t.fromValue = fromValue;
            if (isRelative) t.isRelative = true;
            if (setImmediately) t.StartupNow();
            return t;
        }

        // ---------------------------------------------------------------- options
        public static Tweener SetOptions(this TweenerCore<float, float, FloatOptions> t, bool snapping) { if (Ok(t)) { t.snapping = snapping; t.plugOptions.snapping = snapping; } return t; }
        public static Tweener SetOptions(this TweenerCore<Vector2, Vector2, VectorOptions> t, bool snapping) { if (Ok(t)) { t.snapping = snapping; t.plugOptions.snapping = snapping; } return t; }
        public static Tweener SetOptions(this TweenerCore<Vector3, Vector3, VectorOptions> t, bool snapping) { if (Ok(t)) { t.snapping = snapping; t.plugOptions.snapping = snapping; } return t; }
        public static Tweener SetOptions(this TweenerCore<Color, Color, ColorOptions> t, bool alphaOnly)
        {
            if (!Ok(t)) return t;
            t.plugOptions.alphaOnly = alphaOnly;
            if (alphaOnly) t.startupHook += tc => { var e = tc.startValue; e.a = tc.endValue.a; tc.endValue = e; };
            return t;
        }
        public static Tweener SetOptions(this TweenerCore<string, string, StringOptions> t, bool richTextEnabled, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            if (Ok(t)) { t.plugOptions.richTextEnabled = richTextEnabled; t.plugOptions.scrambleMode = scrambleMode; t.plugOptions.scrambledChars = scrambleChars?.ToCharArray(); }
            return t;
        }

        // ---------------------------------------------------------------- Sequence
        public static Sequence Append(this Sequence s, Tween t) { if (Ok(s)) s.Append(t); return s; }
        public static Sequence Prepend(this Sequence s, Tween t) { if (Ok(s)) s.Prepend(t); return s; }
        public static Sequence Join(this Sequence s, Tween t) { if (Ok(s)) s.Join(t); return s; }
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { if (Ok(s)) s.Insert(atPosition, t); return s; }
        public static Sequence AppendInterval(this Sequence s, float interval) { if (Ok(s)) s.AppendInterval(interval); return s; }
        public static Sequence PrependInterval(this Sequence s, float interval) { if (Ok(s)) s.PrependInterval(interval); return s; }
        public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { if (Ok(s) && callback != null) s.InsertCallback(s.duration, callback); return s; }
        public static Sequence PrependCallback(this Sequence s, TweenCallback callback) { if (Ok(s) && callback != null) s.PrependCallback(callback); return s; }
        public static Sequence InsertCallback(this Sequence s, float atPosition, TweenCallback callback) { if (Ok(s) && callback != null) s.InsertCallback(atPosition, callback); return s; }
    }

    public static class TweenExtensions
    {
        static bool Ok(Tween t) => t != null && t.active;

        public static void Kill(this Tween t, bool complete = false)
        {
            if (!Ok(t) || t.parent != null) return;
            if (complete) { t.Complete(); if (!t.active) return; }
            t.DoKill();
        }
        public static void Complete(this Tween t) => Complete(t, false);
        public static void Complete(this Tween t, bool withCallbacks)
        {
            if (!Ok(t) || t.parent != null || t.loops < 0) return;
            t.elapsedDelay = t.delay;
            t.GotoElapsed(t.FullDuration, true);
        }
        public static T Pause<T>(this T t) where T : Tween
        {
            if (Ok(t) && t.parent == null && t.isPlaying) { t.isPlaying = false; t.onPause?.Invoke(); }
            return t;
        }
        public static T Play<T>(this T t) where T : Tween
        {
            if (Ok(t) && t.parent == null && !t.isPlaying && !t.isComplete) { t.isPlaying = true; if (t.playedOnce) t.onPlay?.Invoke(); }
            return t;
        }
        public static void PlayForward(this Tween t) => t.Play();
        public static void TogglePause(this Tween t) { if (!Ok(t)) return; if (t.isPlaying) t.Pause(); else t.Play(); }
        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1f)
        {
            if (!Ok(t) || t.parent != null) return;
            if (changeDelayTo >= 0f) t.delay = changeDelayTo;
            t.DoRewind(includeDelay);
            t.isPlaying = true;
        }
        public static void Rewind(this Tween t, bool includeDelay = true)
        {
            if (!Ok(t) || t.parent != null) return;
            t.DoRewind(includeDelay);
            t.isPlaying = false;
            t.onRewind?.Invoke();
        }
        public static void Goto(this Tween t, float to, bool andPlay = false) { if (Ok(t) && t.parent == null) t.Goto(to, andPlay); }
        public static void ManualUpdate(this Tween t, float deltaTime, float unscaledDeltaTime) { if (Ok(t)) t.Advance(t.isIndependentUpdate ? unscaledDeltaTime : deltaTime); }

        public static bool IsActive(this Tween t) => Ok(t);
        public static bool IsPlaying(this Tween t) => Ok(t) && t.isPlaying && !t.isComplete;
        public static bool IsComplete(this Tween t) => Ok(t) && t.isComplete;
        public static bool IsInitialized(this Tween t) => Ok(t) && t.startupDone;
        public static bool IsBackwards(this Tween t) => Ok(t) && t.isBackwards;
        public static float Duration(this Tween t, bool includeLoops = true) => !Ok(t) ? 0f : includeLoops ? (t.loops < 0 ? float.PositiveInfinity : t.duration * t.loops) : t.duration;
        public static float Elapsed(this Tween t, bool includeLoops = true) => !Ok(t) ? 0f : includeLoops ? t.elapsed : t.position;
        public static float ElapsedPercentage(this Tween t, bool includeLoops = true)
        {
            if (!Ok(t)) return 0f;
            float d = Duration(t, includeLoops);
            return d <= 0f || float.IsInfinity(d) ? (t.duration <= 0f ? 1f : t.position / t.duration) : Elapsed(t, includeLoops) / d;
        }
        public static float ElapsedDelay(this Tween t) => Ok(t) ? t.elapsedDelay : 0f;
        public static float Delay(this Tween t) => Ok(t) ? t.delay : 0f;
        public static int CompletedLoops(this Tween t) => Ok(t) ? t.completedLoops : 0;
        public static int Loops(this Tween t) => Ok(t) ? t.loops : 0;

        public static CustomYieldInstruction WaitForCompletion(this Tween t) => new WaitWhile(() => t != null && t.active && !t.isComplete);
        public static CustomYieldInstruction WaitForKill(this Tween t) => new WaitWhile(() => t != null && t.active);
        public static CustomYieldInstruction WaitForStart(this Tween t) => new WaitWhile(() => t != null && t.active && !t.playedOnce);
        public static CustomYieldInstruction WaitForElapsedLoops(this Tween t, int elapsedLoops) => new WaitWhile(() => t != null && t.active && t.completedLoops < elapsedLoops);
        public static async Task AsyncWaitForCompletion(this Tween t) { while (t != null && t.active && !t.isComplete) await Task.Yield(); }
        public static async Task AsyncWaitForKill(this Tween t) { while (t != null && t.active) await Task.Yield(); }
    }
}
