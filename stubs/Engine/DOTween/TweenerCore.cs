// Stand-in for DOTween's core (DG.Tweening.Core): TweenerCore<T1,T2,TPlugOptions> and the getter/setter delegates,
// and the plug-in option structs (DG.Tweening.Plugins.Options) of the tweens the scripts make.
using System;

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }
    public struct VectorOptions { }
    public struct ColorOptions { }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal T1 startValue, endValue;
        internal DOGetter<T1> getter;
        internal DOSetter<T1> setter;
        internal Func<T1, T1, float, T1> lerp;

        internal TweenerCore() { }

        internal override void Startup() => startValue = getter();
        internal override void ApplyValue(float easedT) => setter(lerp(startValue, endValue, easedT));
    }
}
