// Stand-in helper for Unity's number formatting in the value types' ToString: Unity's Mono prints a value
// that rounds to zero without a minus sign ("0.00", not "-0.00" as .NET Core does).
using System;
using System.Globalization;

namespace UnityEngine
{
    internal static class MathFormat
    {
        internal static string F(float value, string format, IFormatProvider provider)
        {
            string s = value.ToString(format, provider);
            string neg = NumberFormatInfo.GetInstance(provider).NegativeSign;
            if (!s.StartsWith(neg, StringComparison.Ordinal)) return s;
            int exp = s.IndexOfAny(new[] { 'E', 'e' });
            string mantissa = exp >= 0 ? s.Substring(0, exp) : s;
            foreach (char c in mantissa)
                if (c >= '1' && c <= '9') return s;
            if (mantissa.IndexOf('0') < 0) return s;
            return s.Substring(neg.Length);
        }
    }
}
