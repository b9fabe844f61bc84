// Stand-in for DOTween's tween manager and DOTweenComponent: the list of live tweens, advanced each simulated
// frame (0.02 s of game time, Time.timeScale applied unless a tween is time-scale independent) by a hidden
// "[DOTween]" object kept across scene loads. Safe mode: a tween whose target was destroyed is killed quietly.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Core
{
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        void FixedUpdate() => TweenManager.Tick(UpdateType.Fixed, Time.fixedDeltaTime * Time.timeScale, Time.fixedDeltaTime);
        void Update() => TweenManager.Tick(UpdateType.Normal, Time.deltaTime, Time.unscaledDeltaTime);
        void LateUpdate() => TweenManager.Tick(UpdateType.Late, Time.deltaTime, Time.unscaledDeltaTime);
    }

    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent runner;

        internal static List<Tween> Active() => tweens.Where(t => t.active).ToList();

        static void EnsureRunner()
        {
            if (runner != null) return;
            // The runner was destroyed (a fresh start of the engine): the tweens of the old world go with it.
            if (!ReferenceEquals(runner, null)) { foreach (var t in tweens.ToArray()) t.active = false; tweens.Clear(); }
            var go = new GameObject("[DOTween]");
            go.hideFlags = HideFlags.HideAndDontSave;
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<DOTweenComponent>();
        }

        internal static void Add(Tween t) { EnsureRunner(); tweens.Add(t); }
        internal static void Remove(Tween t) => tweens.Remove(t);
        internal static void Detach(Tween t) => tweens.Remove(t);
        internal static void Clear() { foreach (var t in tweens.ToArray()) t.active = false; tweens.Clear(); }

        internal static void Tick(UpdateType type, float dt, float unscaledDt)
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active || t.parent != null || t.updateType != type) continue;
                if (TargetGone(t)) { t.active = false; tweens.Remove(t); continue; }
                try { t.Advance((t.isIndependentUpdate ? unscaledDt : dt) * t.timeScale * DOTween.timeScale); }
                catch (Exception e)
                {
                    if (!DOTween.useSafeMode) throw;
                    Debug.LogWarning("DOTween: a tween was killed because its target could not be set (" + e.Message + ")");
                    t.active = false; tweens.Remove(t);
                }
            }
        }

        static bool TargetGone(Tween t)
        {
            if (!ReferenceEquals(t.link, null) && t.link == null) return true;
            return DOTween.useSafeMode && t.target is UnityEngine.Object o && !ReferenceEquals(o, null) && o == null;
        }

        internal static TweenerCore<T, T, TO> Make<T, TO>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Plug<T> plug) where TO : struct
        {
            var t = new TweenerCore<T, T, TO> { getter = getter, setter = setter, endValue = endValue, duration = Math.Max(0f, duration), plug = plug, toT2 = v => v, toT1 = v => v };
            Add(t);
            return t;
        }

        // Rotation tweens move through Euler angles; Fast takes the shortest way on each axis.
        internal static TweenerCore<Quaternion, Vector3, QuaternionOptions> MakeRotation(DOGetter<Quaternion> getter, DOSetter<Quaternion> setter, Vector3 endValue, float duration, RotateMode mode)
        {
            var t = new TweenerCore<Quaternion, Vector3, QuaternionOptions>
            {
                getter = getter, setter = setter, endValue = endValue, duration = Math.Max(0f, duration), plug = Plugs.Vector3,
                toT2 = q => q.eulerAngles, toT1 = Quaternion.Euler
            };
            t.plugOptions.rotateMode = mode;
            if (mode == RotateMode.WorldAxisAdd || mode == RotateMode.LocalAxisAdd) t.isRelative = true;
            t.startupHook = tc =>
            {
                if (tc.plugOptions.rotateMode != RotateMode.Fast || tc.isRelative) return;
                var s = tc.startValue; var e = tc.endValue;
                tc.endValue = new Vector3(s.x + Wrap(e.x - s.x), s.y + Wrap(e.y - s.y), s.z + Wrap(e.z - s.z));
            };
            Add(t);
            return t;
        }
        static float Wrap(float d) { d %= 360f; if (d > 180f) d -= 360f; else if (d < -180f) d += 360f; return d; }
    }
}
