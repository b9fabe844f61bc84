// Stand-in for DOTween's ShortcutExtensions: DOMove, DOLocalMove, DORotate, DOScale, DOPunch... on Transform,
// DOColor / DOFade / DOFloat on Material, DOFieldOfView on Camera, and SetEase(AnimationCurve).
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        internal static T Target<T>(this T t, object target) where T : Tween { t.target = target; return t; }

        // A tween of one axis: the setter writes only that axis of the current value.
        static TweenerCore<Vector3, Vector3, VectorOptions> Axis(Func<Vector3> get, Action<Vector3> set, int axis, float endValue, float duration, bool snapping, object target)
        {
            var t = DOTween.To(() => get(), v => { var c = get(); c[axis] = v[axis]; set(c); }, Vector3.zero, duration);
            t.startupHook = tc => { if (tc.isRelative) { var e = tc.startValue; e[axis] = tc.endValue[axis]; tc.endValue = e; } else { var e = tc.startValue; e[axis] = endValue; tc.endValue = e; } };
            var end = Vector3.zero; end[axis] = endValue; t.endValue = end;
            t.isRelative = false;
            t.plugOptions.axisConstraint = axis == 0 ? AxisConstraint.X : axis == 1 ? AxisConstraint.Y : AxisConstraint.Z;
            t.snapping = snapping;
            return t.Target(target);
        }
        static TweenerCore<Vector3, Vector3, VectorOptions> Vec(DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 endValue, float duration, bool snapping, object target)
        {
            var t = DOTween.To(get, set, endValue, duration);
            t.snapping = snapping;
            return t.Target(target);
        }

        // ---------------------------------------------------------------- Transform
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Vec(() => target.position, v => target.position = v, endValue, duration, snapping, target);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => Axis(() => target.position, v => target.position = v, 0, endValue, duration, snapping, target);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => Axis(() => target.position, v => target.position = v, 1, endValue, duration, snapping, target);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
            => Axis(() => target.position, v => target.position = v, 2, endValue, duration, snapping, target);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => Vec(() => target.localPosition, v => target.localPosition = v, endValue, duration, snapping, target);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
            => Axis(() => target.localPosition, v => target.localPosition = v, 0, endValue, duration, snapping, target);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
            => Axis(() => target.localPosition, v => target.localPosition = v, 1, endValue, duration, snapping, target);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
            => Axis(() => target.localPosition, v => target.localPosition = v, 2, endValue, duration, snapping, target);
        public static Tweener DOBlendableMoveBy(this Transform target, Vector3 byValue, float duration, bool snapping = false)
            => Vec(() => target.position, v => target.position = v, byValue, duration, snapping, target).SetRelative();
        public static Tweener DOBlendableLocalMoveBy(this Transform target, Vector3 byValue, float duration, bool snapping = false)
            => Vec(() => target.localPosition, v => target.localPosition = v, byValue, duration, snapping, target).SetRelative();

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => TweenManager.MakeRotation(() => target.rotation, q => target.rotation = q, endValue, duration, mode).Target(target);
        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
            => TweenManager.MakeRotation(() => target.localRotation, q => target.localRotation = q, endValue, duration, mode).Target(target);
        public static TweenerCore<Quaternion, Quaternion, NoOptions> DORotateQuaternion(this Transform target, Quaternion endValue, float duration)
            => RotQ(() => target.rotation, q => target.rotation = q, endValue, duration, target);
        public static TweenerCore<Quaternion, Quaternion, NoOptions> DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration)
            => RotQ(() => target.localRotation, q => target.localRotation = q, endValue, duration, target);
        static TweenerCore<Quaternion, Quaternion, NoOptions> RotQ(DOGetter<Quaternion> get, DOSetter<Quaternion> set, Quaternion endValue, float duration, object target)
        {
            var t = TweenManager.Make<Quaternion, NoOptions>(get, set, endValue, duration, Plugs.Quaternion);
            return t.Target(target);
        }
        public static Tweener DOLookAt(this Transform target, Vector3 towards, float duration, AxisConstraint axisConstraint = AxisConstraint.None, Vector3? up = null)
        {
            var dir = towards - target.position;
            var end = dir == Vector3.zero ? target.rotation : Quaternion.LookRotation(dir, up ?? Vector3.up);
            return target.DORotateQuaternion(end, duration);
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
            => Vec(() => target.localScale, v => target.localScale = v, endValue, duration, false, target);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleX(this Transform target, float endValue, float duration)
            => Axis(() => target.localScale, v => target.localScale = v, 0, endValue, duration, false, target);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleY(this Transform target, float endValue, float duration)
            => Axis(() => target.localScale, v => target.localScale = v, 1, endValue, duration, false, target);
        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScaleZ(this Transform target, float endValue, float duration)
            => Axis(() => target.localScale, v => target.localScale = v, 2, endValue, duration, false, target);

        // Punch: the value swings around its start, `vibrato` times a second, dying out to the start at the end;
        // elasticity scales how far it swings back past the start (0 = never).
        internal static Tweener Punch(DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3 punch, float duration, int vibrato, float elasticity, object target)
        {
            var t = Vec(get, set, punch, duration, false, target);
            t.isRelative = true;
            t.easeType = Ease.OutQuad;
            float swings = Math.Max(1, (int)Math.Round(Math.Max(1, vibrato) * duration));
            float el = Math.Min(1f, Math.Max(0f, elasticity));
            t.lerpOverride = (a, b, x) =>
            {
                if (x >= 1f) return a;
                float s = (float)Math.Sin(x * Math.PI * swings);
                if (s < 0f) s *= el;
                return a + (b - a) * (s * (1f - x));
            };
            return t;
        }
        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f, bool snapping = false)
            => Punch(() => target.localPosition, v => target.localPosition = v, punch, duration, vibrato, elasticity, target);
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
            => Punch(() => target.localScale, v => target.localScale = v, punch, duration, vibrato, elasticity, target);
        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
            => Punch(() => target.localEulerAngles, v => target.localEulerAngles = v, punch, duration, vibrato, elasticity, target);

        // ---------------------------------------------------------------- Material, Camera
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Material target, Color endValue, float duration)
            => DOTween.To(() => target.color, c => target.color = c, endValue, duration).Target(target);
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Material target, Color endValue, string property, float duration)
            => DOTween.To(() => target.GetColor(property), c => target.SetColor(property, c), endValue, duration).Target(target);
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Material target, float endValue, float duration)
            => DOTween.ToAlpha(() => target.color, c => target.color = c, endValue, duration).Target(target);
        public static TweenerCore<float, float, FloatOptions> DOFloat(this Material target, float endValue, string property, float duration)
            => DOTween.To(() => target.GetFloat(property), v => target.SetFloat(property, v), endValue, duration).Target(target);
        public static TweenerCore<float, float, FloatOptions> DOFieldOfView(this Camera target, float endValue, float duration)
            => DOTween.To(() => target.fieldOfView, v => target.fieldOfView = v, endValue, duration).Target(target);
        public static TweenerCore<float, float, FloatOptions> DOOrthoSize(this Camera target, float endValue, float duration)
            => DOTween.To(() => target.orthographicSize, v => target.orthographicSize = v, endValue, duration).Target(target);

        // ---------------------------------------------------------------- kill / complete by target
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
        public static int DOKill(this Material target, bool complete = false) => DOTween.Kill(target, complete);
        public static int DOComplete(this Component target, bool withCallbacks = false) => DOTween.Complete(target, withCallbacks);
        public static int DOPause(this Component target) => DOTween.Pause(target);
        public static int DOPlay(this Component target) => DOTween.Play(target);
        public static int DORestart(this Component target, bool includeDelay = true) => DOTween.Restart(target, includeDelay);
        public static int DORewind(this Component target, bool includeDelay = true) => DOTween.Rewind(target, includeDelay);
        public static int DOTogglePause(this Component target) => DOTween.TogglePause(target);

        public static T SetEase<T>(this T t, AnimationCurve animCurve) where T : Tween
        {
            if (t == null || !t.active || animCurve == null) return t;
            t.easeType = Ease.INTERNAL_Custom;
            t.customEase = (time, duration, a, p) => animCurve.Evaluate(duration <= 0f ? 1f : time / duration);
            return t;
        }
    }
}
