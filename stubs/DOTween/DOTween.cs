// Stand-in for DOTween's entry class, eases and modes (DG.Tweening): new sequences, generic tweens
// through a getter and a setter, and the ease curves.
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening
{
    /// <summary>Makes sequences and generic tweens, and evaluates the eases.</summary>
    public static class DOTween
    {
        /// <summary>A new empty sequence; it plays from the next frame.</summary>
        public static Sequence Sequence()
        {
            return new Sequence();
        }

        /// <summary>Tweens the value that getter reads and setter writes to endValue.</summary>
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return new ValueTweener<float>(getter, setter, Mathf.LerpUnclamped, endValue, duration, null);
        }

        /// <summary>The eased share for a linear share t (0 to 1); Unset is the default ease, OutQuad.</summary>
        internal static float EaseValue(Ease ease, float t)
        {
            if (ease == Ease.Unset) ease = Ease.OutQuad;
            if (ease < Ease.InSine || ease > Ease.InOutBounce) return t;
            var family = ((int)ease - (int)Ease.InSine) / 3;
            switch (((int)ease - (int)Ease.InSine) % 3)
            {
                case 0:
                    return EaseIn(family, t);
                case 1:
                    return 1f - EaseIn(family, 1f - t);
                default:
                    return t < 0.5f ? EaseIn(family, 2f * t) * 0.5f : 1f - EaseIn(family, 2f - 2f * t) * 0.5f;
            }
        }

        // The "in" form of each family, in the order of Ease: sine, quad, cubic, quart, quint, expo,
        // circ, elastic, back, bounce.
        private static float EaseIn(int family, float t)
        {
            switch (family)
            {
                case 0: return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
                case 1: return t * t;
                case 2: return t * t * t;
                case 3: return t * t * t * t;
                case 4: return t * t * t * t * t;
                case 5: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
                case 6: return 1f - Mathf.Sqrt(1f - t * t);
                case 7: return t <= 0f || t >= 1f ? t : -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * 2f * Mathf.PI / 0.3f);
                case 8: return t * t * (2.70158f * t - 1.70158f);
                default: return 1f - BounceOut(1f - t);
            }
        }

        private static float BounceOut(float t)
        {
            if (t < 1f / 2.75f) return 7.5625f * t * t;
            if (t < 2f / 2.75f) return 7.5625f * (t -= 1.5f / 2.75f) * t + 0.75f;
            if (t < 2.5f / 2.75f) return 7.5625f * (t -= 2.25f / 2.75f) * t + 0.9375f;
            return 7.5625f * (t -= 2.625f / 2.75f) * t + 0.984375f;
        }
    }

    /// <summary>The ease of a tween (set in the inspector as well as in code).</summary>
    public enum Ease
    {
        Unset,
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        InQuart,
        OutQuart,
        InOutQuart,
        InQuint,
        OutQuint,
        InOutQuint,
        InExpo,
        OutExpo,
        InOutExpo,
        InCirc,
        OutCirc,
        InOutCirc,
        InElastic,
        OutElastic,
        InOutElastic,
        InBack,
        OutBack,
        InOutBack,
        InBounce,
        OutBounce,
        InOutBounce
    }

    /// <summary>How a rotation tween reaches its end angles.</summary>
    public enum RotateMode
    {
        /// <summary>The shortest way, never beyond 360 degrees.</summary>
        Fast,
        /// <summary>From the start angles to the end angles as written, beyond 360 degrees too.</summary>
        FastBeyond360,
        /// <summary>Adds the end angles to the start rotation, around the world axes.</summary>
        WorldAxisAdd,
        /// <summary>Adds the end angles to the start rotation, around the local axes.</summary>
        LocalAxisAdd
    }
}

namespace DG.Tweening.Core
{
    /// <summary>Reads the value that a generic tween moves.</summary>
    public delegate T DOGetter<out T>();

    /// <summary>Writes the value that a generic tween moves.</summary>
    public delegate void DOSetter<in T>(T pNewValue);
}
