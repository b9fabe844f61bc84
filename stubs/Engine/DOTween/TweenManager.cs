// Stand-in for DOTween's tween manager and DOTweenComponent: the list of live tweens, advanced each simulated
// frame (0.02 s of game time, Time.timeScale applied) by a hidden "[DOTween]" object kept across scene loads.
// Safe mode: a tween whose target was destroyed is killed quietly.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        void Update() => TweenManager.Tick(Time.deltaTime);
    }

    internal static class TweenManager
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent runner;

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

        internal static void Remove(Tween t) => tweens.Remove(t);

        internal static void Tick(float dt)
        {
            foreach (var t in tweens.ToArray())
            {
                if (!t.active) continue;
                if (TargetGone(t)) { t.active = false; tweens.Remove(t); continue; }
                try { t.Advance(dt); }
                catch (Exception e)
                {
                    Debug.LogWarning("DOTween: a tween was killed because its target could not be set (" + e.Message + ")");
                    t.active = false; tweens.Remove(t);
                }
            }
        }

        static bool TargetGone(Tween t) => t.target is UnityEngine.Object o && !ReferenceEquals(o, null) && o == null;

        internal static TweenerCore<T, T, TO> Make<T, TO>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, object target = null) where TO : struct
        {
            var t = new TweenerCore<T, T, TO> { getter = getter, setter = setter, endValue = endValue, duration = Math.Max(0f, duration), lerp = lerp, target = target };
            EnsureRunner();
            tweens.Add(t);
            return t;
        }
    }
}
