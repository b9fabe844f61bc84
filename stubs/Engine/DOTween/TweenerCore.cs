// Stand-in for DOTween's core (DG.Tweening.Core): TweenerCore<T1,T2,TPlugOptions>, the getter/setter delegates,
// the value plug-ins (how each type is interpolated) and the plug-in option structs (DG.Tweening.Plugins.Options).
using System;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Plugins.Options
{
    public struct NoOptions { }
    public struct FloatOptions { public bool snapping; }
    public struct UintOptions { public bool isNegativeChangeValue; }
    public struct VectorOptions { public AxisConstraint axisConstraint; public bool snapping; }
    public struct ColorOptions { public bool alphaOnly; }
    public struct QuaternionOptions { public RotateMode rotateMode; public AxisConstraint axisConstraint; public Vector3 up; }
    public struct StringOptions { public bool richTextEnabled; public ScrambleMode scrambleMode; public char[] scrambledChars; }
    public struct RectOptions { public bool snapping; }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    // How a value type is interpolated, added (relative / incremental tweens) and rounded (snapping).
    internal sealed class Plug<T>
    {
        public Func<T, T, float, T> Lerp;
        public Func<T, T, T> Add, Sub;
        public Func<T, float, T> Scale;
        public Func<T, T> Snap;
    }

    internal static class Plugs
    {
        static float R(float f) => (float)Math.Round(f);
        public static readonly Plug<float> Float = new Plug<float> { Lerp = (a, b, t) => a + (b - a) * t, Add = (a, b) => a + b, Sub = (a, b) => a - b, Scale = (a, k) => a * k, Snap = R };
        public static readonly Plug<double> Double = new Plug<double> { Lerp = (a, b, t) => a + (b - a) * t, Add = (a, b) => a + b, Sub = (a, b) => a - b, Scale = (a, k) => a * k };
        public static readonly Plug<int> Int = new Plug<int> { Lerp = (a, b, t) => (int)Math.Round(a + (b - a) * (double)t), Add = (a, b) => a + b, Sub = (a, b) => a - b, Scale = (a, k) => (int)Math.Round(a * (double)k) };
        public static readonly Plug<long> Long = new Plug<long> { Lerp = (a, b, t) => (long)Math.Round(a + (b - a) * (double)t), Add = (a, b) => a + b, Sub = (a, b) => a - b, Scale = (a, k) => (long)Math.Round(a * (double)k) };
        public static readonly Plug<Vector2> Vector2 = new Plug<Vector2> { Lerp = (a, b, t) => a + (b - a) * t, Add = (a, b) => a + b, Sub = (a, b) => a - b, Scale = (a, k) => a * k, Snap = v => new UnityEngine.Vector2(R(v.x), R(v.y)) };
        public static readonly Plug<Vector3> Vector3 = new Plug<Vector3> { Lerp = (a, b, t) => a + (b - a) * t, Add = (a, b) => a + b, Sub = (a, b) => a - b, Scale = (a, k) => a * k, Snap = v => new UnityEngine.Vector3(R(v.x), R(v.y), R(v.z)) };
        public static readonly Plug<Vector4> Vector4 = new Plug<Vector4> { Lerp = (a, b, t) => a + (b - a) * t, Add = (a, b) => a + b, Sub = (a, b) => a - b, Scale = (a, k) => a * k };
        public static readonly Plug<Color> Color = new Plug<Color> { Lerp = (a, b, t) => a + (b - a) * t, Add = (a, b) => a + b, Sub = (a, b) => a - b, Scale = (a, k) => a * k };
        public static readonly Plug<Quaternion> Quaternion = new Plug<Quaternion> { Lerp = (a, b, t) => UnityEngine.Quaternion.SlerpUnclamped(a, b, t), Add = (a, b) => a * b };
        // Text is written over the old one character by character, as DOText does.
        public static readonly Plug<string> String = new Plug<string>
        {
            Lerp = (a, b, t) =>
            {
                a ??= ""; b ??= "";
                int n = (int)Math.Round(b.Length * Math.Min(1f, Math.Max(0f, t)));
                return b.Substring(0, n) + (a.Length > n ? a.Substring(n) : "");
            },
            Add = (a, b) => (a ?? "") + (b ?? "")
        };
    }

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        public T2 startValue, endValue, changeValue;
        public TPlugOptions plugOptions;
        public DOGetter<T1> getter;
        public DOSetter<T1> setter;
        internal Plug<T2> plug;
        internal Func<T1, T2> toT2;
        internal Func<T2, T1> toT1;
        internal Func<T2, T2, float, T2> lerpOverride;
        internal Action<TweenerCore<T1, T2, TPlugOptions>> startupHook;
        internal bool snapping, hasFromValue;
        internal T2 fromValue;

        internal TweenerCore() { }

        internal override void Startup()
        {
            T2 current = toT2(getter());
            if (isFrom)
            {
                T2 from = hasFromValue ? fromValue : endValue;
                if (isRelative && plug.Add != null) from = plug.Add(current, from);
                startValue = from;
                endValue = current;
            }
            else
            {
                startValue = current;
                if (isRelative && plug.Add != null) endValue = plug.Add(current, endValue);
            }
            startupHook?.Invoke(this);
            if (plug.Sub != null) changeValue = plug.Sub(endValue, startValue);
        }

        internal override void ApplyValue(float easedT, int increments)
        {
            T2 s = startValue, e = endValue;
            if (increments > 0 && plug.Scale != null && plug.Add != null)
            {
                var offset = plug.Scale(changeValue, increments);
                s = plug.Add(s, offset);
                e = plug.Add(e, offset);
            }
            T2 v = lerpOverride != null ? lerpOverride(s, e, easedT) : plug.Lerp(s, e, easedT);
            if (snapping && plug.Snap != null) v = plug.Snap(v);
            setter(toT1(v));
        }

        internal override void FromNow() => StartupNow();

        /// <summary>Sets the start value now and puts the target there (used by From).</summary>
        internal void StartupNow()
        {
            if (startupDone) return;
            startupDone = true;
            Startup();
            ApplyValue(0f, 0);
        }

        public TweenerCore<T1, T2, TPlugOptions> ChangeEndValue(T2 newEndValue, bool snapStartValue = false) => ChangeEndValue(newEndValue, -1f, snapStartValue);
        public TweenerCore<T1, T2, TPlugOptions> ChangeEndValue(T2 newEndValue, float newDuration, bool snapStartValue = false)
        {
            if (snapStartValue || !startupDone) { startupDone = true; startValue = toT2(getter()); }
            endValue = newEndValue;
            if (plug.Sub != null) changeValue = plug.Sub(endValue, startValue);
            if (newDuration > 0f) duration = newDuration;
            return this;
        }
        public TweenerCore<T1, T2, TPlugOptions> ChangeStartValue(T2 newStartValue, float newDuration = -1f)
        {
            startupDone = true;
            startValue = newStartValue;
            if (plug.Sub != null) changeValue = plug.Sub(endValue, startValue);
            if (newDuration > 0f) duration = newDuration;
            return this;
        }
        public TweenerCore<T1, T2, TPlugOptions> ChangeValues(T2 newStartValue, T2 newEndValue, float newDuration = -1f)
        {
            startupDone = true;
            startValue = newStartValue;
            endValue = newEndValue;
            if (plug.Sub != null) changeValue = plug.Sub(endValue, startValue);
            if (newDuration > 0f) duration = newDuration;
            return this;
        }
    }
}
