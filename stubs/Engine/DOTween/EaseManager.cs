// Stand-in for DOTween's EaseManager: the easing curves (sine, power, expo, circ, elastic, back, bounce) as
// functions of the elapsed fraction of a tween. The Flash eases fall back to linear.
using System;

namespace DG.Tweening.Core
{
    public static class EaseManager
    {
        const float PiOver2 = (float)(Math.PI / 2), TwoPi = (float)(Math.PI * 2);

        internal static float Evaluate(Tween t, float fraction)
            => Evaluate(t.easeType, t.customEase, fraction * Math.Max(t.duration, 1e-6f), Math.Max(t.duration, 1e-6f), t.easeOvershootOrAmplitude, t.easePeriod);

        public static float Evaluate(Ease easeType, EaseFunction customEase, float time, float duration, float overshootOrAmplitude, float period)
        {
            if (duration <= 0f) return 1f;
            if (easeType == Ease.Unset) easeType = DOTween.defaultEaseType;
            if (easeType == Ease.INTERNAL_Custom && customEase != null) return customEase(time, duration, overshootOrAmplitude, period);
            float x = Math.Min(1f, Math.Max(0f, time / duration));
            return Curve(easeType, x, overshootOrAmplitude, period);
        }

        static float Pow(float b, float e) => (float)Math.Pow(b, e);
        static float Sin(float f) => (float)Math.Sin(f);
        static float Cos(float f) => (float)Math.Cos(f);
        static float Sqrt(float f) => (float)Math.Sqrt(Math.Max(0f, f));

        static float Curve(Ease ease, float x, float s, float period)
        {
            switch (ease)
            {
                case Ease.InSine: return 1f - Cos(x * PiOver2);
                case Ease.OutSine: return Sin(x * PiOver2);
                case Ease.InOutSine: return -0.5f * (Cos((float)Math.PI * x) - 1f);
                case Ease.InQuad: return x * x;
                case Ease.OutQuad: return 1f - (1f - x) * (1f - x);
                case Ease.InOutQuad: return x < 0.5f ? 2f * x * x : 1f - Pow(-2f * x + 2f, 2f) / 2f;
                case Ease.InCubic: return x * x * x;
                case Ease.OutCubic: return 1f - Pow(1f - x, 3f);
                case Ease.InOutCubic: return x < 0.5f ? 4f * x * x * x : 1f - Pow(-2f * x + 2f, 3f) / 2f;
                case Ease.InQuart: return Pow(x, 4f);
                case Ease.OutQuart: return 1f - Pow(1f - x, 4f);
                case Ease.InOutQuart: return x < 0.5f ? 8f * Pow(x, 4f) : 1f - Pow(-2f * x + 2f, 4f) / 2f;
                case Ease.InQuint: return Pow(x, 5f);
                case Ease.OutQuint: return 1f - Pow(1f - x, 5f);
                case Ease.InOutQuint: return x < 0.5f ? 16f * Pow(x, 5f) : 1f - Pow(-2f * x + 2f, 5f) / 2f;
                case Ease.InExpo: return x <= 0f ? 0f : Pow(2f, 10f * x - 10f);
                case Ease.OutExpo: return x >= 1f ? 1f : 1f - Pow(2f, -10f * x);
                case Ease.InOutExpo:
                    if (x <= 0f) return 0f;
                    if (x >= 1f) return 1f;
                    return x < 0.5f ? Pow(2f, 20f * x - 10f) / 2f : (2f - Pow(2f, -20f * x + 10f)) / 2f;
                case Ease.InCirc: return 1f - Sqrt(1f - x * x);
                case Ease.OutCirc: return Sqrt(1f - (x - 1f) * (x - 1f));
                case Ease.InOutCirc: return x < 0.5f ? (1f - Sqrt(1f - 4f * x * x)) / 2f : (Sqrt(1f - Pow(-2f * x + 2f, 2f)) + 1f) / 2f;
                case Ease.InElastic: return Elastic(x, s, period, 0);
                case Ease.OutElastic: return Elastic(x, s, period, 1);
                case Ease.InOutElastic: return Elastic(x, s, period, 2);
                case Ease.InBack: return x * x * ((s + 1f) * x - s);
                case Ease.OutBack: { float y = x - 1f; return y * y * ((s + 1f) * y + s) + 1f; }
                case Ease.InOutBack:
                {
                    float c = s * 1.525f;
                    return x < 0.5f ? Pow(2f * x, 2f) * ((c + 1f) * 2f * x - c) / 2f : (Pow(2f * x - 2f, 2f) * ((c + 1f) * (x * 2f - 2f) + c) + 2f) / 2f;
                }
                case Ease.InBounce: return 1f - OutBounce(1f - x);
                case Ease.OutBounce: return OutBounce(x);
                case Ease.InOutBounce: return x < 0.5f ? (1f - OutBounce(1f - 2f * x)) / 2f : (1f + OutBounce(2f * x - 1f)) / 2f;
                case Ease.INTERNAL_Zero: return 1f;
                default: return x;
            }
        }

        static float OutBounce(float x)
        {
            const float n = 7.5625f, d = 2.75f;
            if (x < 1f / d) return n * x * x;
            if (x < 2f / d) { x -= 1.5f / d; return n * x * x + 0.75f; }
            if (x < 2.5f / d) { x -= 2.25f / d; return n * x * x + 0.9375f; }
            x -= 2.625f / d;
            return n * x * x + 0.984375f;
        }

        // mode 0 = in, 1 = out, 2 = in-out; amplitude below 1 counts as 1.
        static float Elastic(float x, float amplitude, float period, int mode)
        {
            if (x <= 0f) return 0f;
            if (x >= 1f) return 1f;
            float p = period > 0f ? period : (mode == 2 ? 0.45f : 0.3f);
            float a = amplitude, s;
            if (a < 1f) { a = 1f; s = p / 4f; }
            else s = p / TwoPi * (float)Math.Asin(1f / a);
            switch (mode)
            {
                case 0: { float y = x - 1f; return -(a * Pow(2f, 10f * y) * Sin((y - s) * TwoPi / p)); }
                case 1: return a * Pow(2f, -10f * x) * Sin((x - s) * TwoPi / p) + 1f;
                default:
                {
                    float y = x * 2f - 1f;
                    if (y < 0f) return -0.5f * (a * Pow(2f, 10f * y) * Sin((y - s) * TwoPi / p));
                    return a * Pow(2f, -10f * y) * Sin((y - s) * TwoPi / p) * 0.5f + 1f;
                }
            }
        }
    }
}
