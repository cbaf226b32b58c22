// Stand-in for the tweening library's easing functions (DG.Tweening): the standard curves for the eases this project sets.
using System;

namespace DG.Tweening
{
    /// <summary>Maps a linear progress t in [0, 1] to the eased progress (0 at t = 0, 1 at t = 1; Back eases overshoot).</summary>
    internal static class EaseCurves
    {
        /// <summary>
        /// Back eases always use this overshoot in this stub; DOTween lets a tween set its own
        /// through SetEase, with this value as the default.
        /// </summary>
        const float BackOvershoot = 1.70158f;

        public static float Evaluate(Ease ease, float t)
        {
            if (t <= 0f) return 0f;
            if (t >= 1f) return 1f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - MathF.Cos(t * MathF.PI / 2f);
                case Ease.OutSine: return MathF.Sin(t * MathF.PI / 2f);
                case Ease.InOutSine: return -(MathF.Cos(MathF.PI * t) - 1f) / 2f;
                case Ease.InQuad: return In(t, 2);
                case Ease.OutQuad: return Out(t, 2);
                case Ease.InOutQuad: return InOut(t, 2);
                case Ease.InCubic: return In(t, 3);
                case Ease.OutCubic: return Out(t, 3);
                case Ease.InOutCubic: return InOut(t, 3);
                case Ease.InQuint: return In(t, 5);
                case Ease.OutQuint: return Out(t, 5);
                case Ease.InExpo: return MathF.Pow(2f, 10f * t - 10f);
                case Ease.OutExpo: return 1f - MathF.Pow(2f, -10f * t);
                case Ease.InCirc: return 1f - MathF.Sqrt(1f - t * t);
                case Ease.OutCirc: return MathF.Sqrt(1f - (t - 1f) * (t - 1f));
                case Ease.InOutCirc:
                    return t < 0.5f
                        ? (1f - MathF.Sqrt(1f - 4f * t * t)) / 2f
                        : (MathF.Sqrt(1f - MathF.Pow(-2f * t + 2f, 2f)) + 1f) / 2f;
                case Ease.InBack: return InBack(t, BackOvershoot);
                case Ease.OutBack: return 1f - InBack(1f - t, BackOvershoot);
                case Ease.InOutBack:
                {
                    float s = BackOvershoot * 1.525f;
                    return t < 0.5f ? InBack(2f * t, s) / 2f : (2f - InBack(2f - 2f * t, s)) / 2f;
                }
                case Ease.OutBounce: return OutBounce(t);
                // Any ease without a case above runs linear in this stub, whereas DOTween gives
                // each of its eases its own curve.
                default: return t;
            }
        }

        static float In(float t, int power) => MathF.Pow(t, power);

        static float Out(float t, int power) => 1f - MathF.Pow(1f - t, power);

        static float InOut(float t, int power)
            => t < 0.5f ? MathF.Pow(2f, power - 1) * MathF.Pow(t, power) : 1f - MathF.Pow(-2f * t + 2f, power) / 2f;

        static float InBack(float t, float s) => (s + 1f) * t * t * t - s * t * t;

        static float OutBounce(float t)
        {
            const float n = 7.5625f, d = 2.75f;
            if (t < 1f / d) return n * t * t;
            if (t < 2f / d) { t -= 1.5f / d; return n * t * t + 0.75f; }
            if (t < 2.5f / d) { t -= 2.25f / d; return n * t * t + 0.9375f; }
            t -= 2.625f / d;
            return n * t * t + 0.984375f;
        }
    }
}
