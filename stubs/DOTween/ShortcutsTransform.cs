// Stand-in for the tweening library's Transform and RectTransform shortcuts (DG.Tweening DOMove, DOScale, DORotate, DOAnchorPos, DOShake..., DOPunch..., DOKill), written from this project's callers.
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Each shortcut makes a tween whose target is the component it is called on.</summary>
    public static class ShortcutExtensions
    {
        // Position

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
            => TweenMath.Make<Vector3, VectorOptions>(target, () => target.position,
                v => target.position = v, endValue, duration, TweenMath.Lerp);

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
            => TweenMath.Make<float, VectorOptions>(target, () => target.position.x,
                v => { var p = target.position; p.x = v; target.position = p; }, endValue, duration, TweenMath.Lerp);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
            => TweenMath.Make<float, VectorOptions>(target, () => target.position.y,
                v => { var p = target.position; p.y = v; target.position = p; }, endValue, duration, TweenMath.Lerp);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => TweenMath.Make<Vector3, VectorOptions>(target, () => target.localPosition,
                v => target.localPosition = TweenMath.Snap(v, snapping), endValue, duration, TweenMath.Lerp);

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
            => TweenMath.Make<float, VectorOptions>(target, () => target.localPosition.x,
                v => { var p = target.localPosition; p.x = v; target.localPosition = p; }, endValue, duration, TweenMath.Lerp);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
            => TweenMath.Make<float, VectorOptions>(target, () => target.localPosition.y,
                v => { var p = target.localPosition; p.y = v; target.localPosition = p; }, endValue, duration, TweenMath.Lerp);

        // Scale

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
            => TweenMath.Make<Vector3, VectorOptions>(target, () => target.localScale, v => target.localScale = v, endValue, duration, TweenMath.Lerp);

        public static Tweener DOScale(this Transform target, float endValue, float duration)
            => target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
            => TweenMath.Make<float, VectorOptions>(target, () => target.localScale.x,
                v => { var s = target.localScale; s.x = v; target.localScale = s; }, endValue, duration, TweenMath.Lerp);

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
            => TweenMath.Make<float, VectorOptions>(target, () => target.localScale.y,
                v => { var s = target.localScale; s.y = v; target.localScale = s; }, endValue, duration, TweenMath.Lerp);

        // Rotation (angles in degrees)

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            if (mode == RotateMode.FastBeyond360)
                return TweenMath.Make<Vector3, VectorOptions>(target, () => target.eulerAngles,
                    v => target.rotation = Quaternion.Euler(v), endValue, duration, TweenMath.Lerp);
            // Every mode but FastBeyond360 slerps to the absolute end rotation in this stub,
            // unlike DOTween, whose WorldAxisAdd and LocalAxisAdd modes add the value to the
            // current rotation.
            Quaternion end = Quaternion.Euler(endValue);
            return TweenMath.Make<Quaternion, VectorOptions>(target, () => target.rotation,
                q => target.rotation = q, end, duration, TweenMath.Slerp);
        }

        /// <summary>
        /// This stub's DOLocalRotate takes no RotateMode and always slerps along the shortest path,
        /// whereas DOTween's takes the same modes as DORotate.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            Quaternion end = Quaternion.Euler(endValue);
            return TweenMath.Make<Quaternion, VectorOptions>(target, () => target.localRotation,
                q => target.localRotation = q, end, duration, TweenMath.Slerp);
        }

        // Punch and shake: an offset from the start value that is back to zero at the end

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            var offset = TweenMath.Punch(punch, vibrato, elasticity);
            return TweenMath.Make<Vector3, VectorOptions>(target, () => target.localScale, v => target.localScale = v,
                Vector3.zero, duration, (start, _, t) => start + offset(t));
        }

        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            var offset = TweenMath.Punch(punch, vibrato, elasticity);
            return TweenMath.Make<Quaternion, VectorOptions>(target, () => target.localRotation, q => target.localRotation = q,
                Quaternion.identity, duration, (start, _, t) => start * Quaternion.Euler(offset(t)));
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10,
            float randomness = 90f)
            => target.DOShakePosition(duration, new Vector3(strength, strength, strength), vibrato, randomness);

        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            var offset = TweenMath.Shake(strength, vibrato, randomness, fadeOut);
            return TweenMath.Make<Vector3, VectorOptions>(target, () => target.localPosition,
                v => target.localPosition = TweenMath.Snap(v, snapping), Vector3.zero, duration, (start, _, t) => start + offset(t));
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90f, bool fadeOut = true)
        {
            var offset = TweenMath.Shake(strength, vibrato, randomness, fadeOut);
            return TweenMath.Make<Quaternion, VectorOptions>(target, () => target.localRotation, q => target.localRotation = q,
                Quaternion.identity, duration, (start, _, t) => start * Quaternion.Euler(offset(t)));
        }

        // RectTransform

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
            => TweenMath.Make<Vector2, VectorOptions>(target, () => target.anchoredPosition,
                v => target.anchoredPosition = v, endValue, duration, TweenMath.Lerp);

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
            => TweenMath.Make<float, VectorOptions>(target, () => target.anchoredPosition.y,
                v => { var p = target.anchoredPosition; p.y = TweenMath.Snap(v, snapping); target.anchoredPosition = p; }, endValue, duration, TweenMath.Lerp);

        public static Tweener DOSizeDelta(this RectTransform target, Vector2 endValue, float duration)
            => TweenMath.Make<Vector2, VectorOptions>(target, () => target.sizeDelta,
                v => target.sizeDelta = v, endValue, duration, TweenMath.Lerp);

        // Killing the tweens of a component

        /// <summary>Kills the tweens whose target is this component; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
