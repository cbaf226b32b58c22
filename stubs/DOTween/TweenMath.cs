// Stand-in for the tweening library's value plugins (DG.Tweening): how the shortcut tweens interpolate, shake and punch values.
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Builds the shortcut tweens: a getter, a setter, an end value and the way to mix start and end.</summary>
    internal static class TweenMath
    {
        static readonly System.Random shakeRandom = new System.Random(1);

        internal static TweenerCore<T, T, TOptions> Make<T, TOptions>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue,
            float duration, Func<T, T, float, T> interpolate) where TOptions : struct
        {
            var t = new TweenerCore<T, T, TOptions>(getter, setter, endValue, duration, interpolate);
            t.target = target;
            return t;
        }

        internal static float Lerp(float a, float b, float t) => a + (b - a) * t;

        internal static Vector2 Lerp(Vector2 a, Vector2 b, float t) => new Vector2(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t));

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) => new Vector3(Lerp(a.x, b.x, t), Lerp(a.y, b.y, t), Lerp(a.z, b.z, t));

        internal static Color Lerp(Color a, Color b, float t) => new Color(Lerp(a.r, b.r, t), Lerp(a.g, b.g, t), Lerp(a.b, b.b, t), Lerp(a.a, b.a, t));

        internal static float Snap(float v, bool snapping) => snapping ? MathF.Round(v) : v;

        internal static Vector3 Snap(Vector3 v, bool snapping)
            => snapping ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v;

        /// <summary>Spherical interpolation along the shortest arc (t may leave [0, 1] for overshooting eases).</summary>
        internal static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            float dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            if (dot < 0f)
            {
                b = new Quaternion(-b.x, -b.y, -b.z, -b.w);
                dot = -dot;
            }
            float wa, wb;
            if (dot > 0.9995f)
            {
                wa = 1f - t;
                wb = t;
            }
            else
            {
                float angle = MathF.Acos(dot);
                float sin = MathF.Sin(angle);
                wa = MathF.Sin((1f - t) * angle) / sin;
                wb = MathF.Sin(t * angle) / sin;
            }
            var q = new Quaternion(wa * a.x + wb * b.x, wa * a.y + wb * b.y, wa * a.z + wb * b.z, wa * a.w + wb * b.w);
            float len = MathF.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            return len > 0f ? new Quaternion(q.x / len, q.y / len, q.z / len, q.w / len) : b;
        }

        /// <summary>
        /// A shake: the offset moves through max(2, vibrato) points whose direction alternates along each axis,
        /// each point scaled by the strength and, with randomness (0..180), by a random amount and sign; with
        /// fadeOut the points shrink towards the end. The offset is zero at the start and at the end.
        /// </summary>
        internal static Func<float, Vector3> Shake(Vector3 strength, int vibrato, float randomness, bool fadeOut)
        {
            int count = Math.Max(2, vibrato);
            float r = Math.Clamp(randomness / 180f, 0f, 1f);
            var points = new Vector3[count + 1];
            for (int k = 1; k < count; k++)
            {
                float amplitude = fadeOut ? 1f - (float)k / count : 1f;
                float sign = k % 2 == 1 ? 1f : -1f;
                points[k] = new Vector3(
                    strength.x * sign * amplitude * RandomFactor(r),
                    strength.y * sign * amplitude * RandomFactor(r),
                    strength.z * sign * amplitude * RandomFactor(r));
            }
            return progress =>
            {
                progress = Math.Clamp(progress, 0f, 1f);
                float f = progress * count;
                int k = Math.Min((int)f, count - 1);
                return Lerp(points[k], points[k + 1], f - k);
            };
        }

        static float RandomFactor(float r)
        {
            float factor = 1f - r * (float)shakeRandom.NextDouble();
            return shakeRandom.NextDouble() < r / 2f ? -factor : factor;
        }

        /// <summary>
        /// A punch: the offset swings vibrato half-waves towards the punch and back, shrinking to zero at the end;
        /// the swings away from the punch direction are scaled by the elasticity (0..1).
        /// </summary>
        internal static Func<float, Vector3> Punch(Vector3 punch, int vibrato, float elasticity)
        {
            int swings = Math.Max(1, vibrato);
            float back = Math.Clamp(elasticity, 0f, 1f);
            return progress =>
            {
                progress = Math.Clamp(progress, 0f, 1f);
                float wave = MathF.Sin(MathF.PI * swings * progress);
                if (wave < 0f) wave *= back;
                return punch * (wave * (1f - progress));
            };
        }
    }
}
