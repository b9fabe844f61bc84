// Stand-in for DOTween (Demigiant): the DOTween static class, its enums and delegates. Tweens run on game time:
// a hidden "[DOTween]" object (DontDestroyOnLoad, as the real package makes) advances them every frame.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);
    public delegate float EaseFunction(float time, float duration, float overshootOrAmplitude, float period);

    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce,
        Flash, InFlash, OutFlash, InOutFlash, INTERNAL_Zero, INTERNAL_Custom
    }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum UpdateType { Normal, Late, Fixed, Manual }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
    public enum ScrambleMode { None, All, Uppercase, Lowercase, Numerals, Custom }
    public enum AxisConstraint { None = 0, X = 2, Y = 4, Z = 8, W = 16 }
    public enum LogBehaviour { Default, Verbose, ErrorsOnly }
    public enum AutoPlay { None, AutoPlaySequences, AutoPlayTweeners, All }

    public interface IDOTweenInit { IDOTweenInit SetCapacity(int tweenersCapacity, int sequencesCapacity); }

    public static class DOTween
    {
        public static readonly string Version = "1.2.765";
        public static bool useSafeMode = true;
        public static float timeScale = 1f;
        public static bool defaultAutoKill = true;
        public static bool defaultRecyclable;
        public static bool defaultTimeScaleIndependent;
        public static Ease defaultEaseType = Ease.OutQuad;
        public static float defaultEaseOvershootOrAmplitude = 1.70158f;
        public static float defaultEasePeriod;
        public static LoopType defaultLoopType = LoopType.Restart;
        public static UpdateType defaultUpdateType = UpdateType.Normal;
        public static AutoPlay defaultAutoPlay = AutoPlay.All;
        public static LogBehaviour logBehaviour = LogBehaviour.ErrorsOnly;

        sealed class Init_ : IDOTweenInit { public IDOTweenInit SetCapacity(int a, int b) => this; }
        public static IDOTweenInit Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null)
        {
            if (recycleAllByDefault.HasValue) defaultRecyclable = recycleAllByDefault.Value;
            if (useSafeMode.HasValue) DOTween.useSafeMode = useSafeMode.Value;
            if (logBehaviour.HasValue) DOTween.logBehaviour = logBehaviour.Value;
            return new Init_();
        }
        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity) { }

        // ------------------------------------------------------------ generic tweens
        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => TweenManager.Make<float, FloatOptions>(getter, setter, endValue, duration, Plugs.Float);
        public static TweenerCore<double, double, NoOptions> To(DOGetter<double> getter, DOSetter<double> setter, double endValue, float duration)
            => TweenManager.Make<double, NoOptions>(getter, setter, endValue, duration, Plugs.Double);
        public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
            => TweenManager.Make<int, NoOptions>(getter, setter, endValue, duration, Plugs.Int);
        public static TweenerCore<long, long, NoOptions> To(DOGetter<long> getter, DOSetter<long> setter, long endValue, float duration)
            => TweenManager.Make<long, NoOptions>(getter, setter, endValue, duration, Plugs.Long);
        public static TweenerCore<string, string, StringOptions> To(DOGetter<string> getter, DOSetter<string> setter, string endValue, float duration)
            => TweenManager.Make<string, StringOptions>(getter, setter, endValue ?? "", duration, Plugs.String);
        public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration)
            => TweenManager.Make<Vector2, VectorOptions>(getter, setter, endValue, duration, Plugs.Vector2);
        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => TweenManager.Make<Vector3, VectorOptions>(getter, setter, endValue, duration, Plugs.Vector3);
        public static TweenerCore<Vector4, Vector4, VectorOptions> To(DOGetter<Vector4> getter, DOSetter<Vector4> setter, Vector4 endValue, float duration)
            => TweenManager.Make<Vector4, VectorOptions>(getter, setter, endValue, duration, Plugs.Vector4);
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> To(DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Vector3 endValue, float duration)
            => TweenManager.MakeRotation(getter, setter, endValue, duration, RotateMode.Fast);
        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
            => TweenManager.Make<Color, ColorOptions>(getter, setter, endValue, duration, Plugs.Color);
        public static TweenerCore<Color, Color, ColorOptions> ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            var t = TweenManager.Make<Color, ColorOptions>(getter, setter, default, duration, Plugs.Color);
            t.startupHook = tc => { var e = tc.startValue; e.a = endValue; tc.endValue = e; };
            t.plugOptions.alphaOnly = true;
            return t;
        }
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            float v = startValue;
            return To(() => v, x => { v = x; setter(x); }, endValue, duration);
        }

        public static Sequence Sequence() { var s = new Sequence(); TweenManager.Add(s); return s; }
        public static Sequence Sequence(object target) => Sequence().SetTarget(target);

        // ------------------------------------------------------------ control by target or id
        static List<Tween> Matching(object targetOrId) => TweenManager.Active().Where(t => t.Matches(targetOrId)).ToList();
        public static int Kill(object targetOrId, bool complete = false)
        {
            var list = Matching(targetOrId);
            foreach (var t in list) t.Kill(complete);
            return list.Count;
        }
        public static int Kill(object target, object id, bool complete = false)
        {
            var list = Matching(target).Where(t => t.Matches(id)).ToList();
            foreach (var t in list) t.Kill(complete);
            return list.Count;
        }
        public static int KillAll(bool complete = false) { var list = TweenManager.Active(); foreach (var t in list) t.Kill(complete); return list.Count; }
        public static int KillAll(bool complete, params object[] idsOrTargetsToExclude)
        {
            var list = TweenManager.Active().Where(t => !idsOrTargetsToExclude.Any(t.Matches)).ToList();
            foreach (var t in list) t.Kill(complete);
            return list.Count;
        }
        public static int Complete(object targetOrId, bool withCallbacks = false) { var l = Matching(targetOrId); foreach (var t in l) t.Complete(withCallbacks); return l.Count; }
        public static int CompleteAll(bool withCallbacks = false) { var l = TweenManager.Active(); foreach (var t in l) t.Complete(withCallbacks); return l.Count; }
        public static int Pause(object targetOrId) { var l = Matching(targetOrId); foreach (var t in l) t.Pause(); return l.Count; }
        public static int PauseAll() { var l = TweenManager.Active(); foreach (var t in l) t.Pause(); return l.Count; }
        public static int Play(object targetOrId) { var l = Matching(targetOrId); foreach (var t in l) t.Play(); return l.Count; }
        public static int PlayAll() { var l = TweenManager.Active(); foreach (var t in l) t.Play(); return l.Count; }
        public static int Restart(object targetOrId, bool includeDelay = true) { var l = Matching(targetOrId); foreach (var t in l) t.Restart(includeDelay); return l.Count; }
        public static int RestartAll(bool includeDelay = true) { var l = TweenManager.Active(); foreach (var t in l) t.Restart(includeDelay); return l.Count; }
        public static int Rewind(object targetOrId, bool includeDelay = true) { var l = Matching(targetOrId); foreach (var t in l) t.Rewind(includeDelay); return l.Count; }
        public static int RewindAll(bool includeDelay = true) { var l = TweenManager.Active(); foreach (var t in l) t.Rewind(includeDelay); return l.Count; }
        public static int TogglePause(object targetOrId) { var l = Matching(targetOrId); foreach (var t in l) t.TogglePause(); return l.Count; }
        public static int TogglePauseAll() { var l = TweenManager.Active(); foreach (var t in l) t.TogglePause(); return l.Count; }
        public static bool IsTweening(object targetOrId, bool alsoCheckIfIsPlaying = false)
            => Matching(targetOrId).Any(t => !alsoCheckIfIsPlaying || t.IsPlaying());
        public static int TotalActiveTweens() => TweenManager.Active().Count;
        public static int TotalPlayingTweens() => TweenManager.Active().Count(t => t.IsPlaying());
        public static List<Tween> PlayingTweens(List<Tween> fillableList = null) => Fill(fillableList, TweenManager.Active().Where(t => t.IsPlaying()));
        public static List<Tween> PausedTweens(List<Tween> fillableList = null) => Fill(fillableList, TweenManager.Active().Where(t => !t.IsPlaying()));
        public static List<Tween> TweensById(object id, bool playingOnly = false, List<Tween> fillableList = null)
            => Fill(fillableList, TweenManager.Active().Where(t => t.MatchesId(id) && (!playingOnly || t.IsPlaying())));
        public static List<Tween> TweensByTarget(object target, bool playingOnly = false, List<Tween> fillableList = null)
            => Fill(fillableList, TweenManager.Active().Where(t => Equals(t.target, target) && (!playingOnly || t.IsPlaying())));
        static List<Tween> Fill(List<Tween> list, IEnumerable<Tween> items)
        {
            var found = items.ToList();
            if (found.Count == 0 && list == null) return null;
            list ??= new List<Tween>();
            list.Clear();
            list.AddRange(found);
            return list;
        }

        /// <summary>Advances the tweens set to UpdateType.Manual.</summary>
        public static void ManualUpdate(float deltaTime, float unscaledDeltaTime) => TweenManager.Tick(UpdateType.Manual, deltaTime, unscaledDeltaTime);
        public static void Clear(bool destroy = false) => TweenManager.Clear();
        public static void ClearCachedTweens() { }
        public static int Validate() => 0;
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            float v = 0f;
            return DOTween.To(() => v, x => v = x, 1f, delay).SetEase(Ease.Linear).SetUpdate(UpdateType.Normal, ignoreTimeScale).OnComplete(callback);
        }
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            float v = from;
            return DOTween.To(() => v, x => { v = x; onVirtualUpdate?.Invoke(x); }, to, duration);
        }
        public static float EasedValue(float from, float to, float lifetimePercentage, Ease easeType)
            => from + (to - from) * EaseManager.Evaluate(easeType, null, lifetimePercentage, 1f, DOTween.defaultEaseOvershootOrAmplitude, DOTween.defaultEasePeriod);
    }
}
