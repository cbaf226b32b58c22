// Stand-in for the tweening library's chained tween settings (DG.Tweening SetEase, SetLoops, OnComplete, ...), written from this project's callers.
namespace DG.Tweening
{
    /// <summary>Settings return the tween itself so calls can be chained.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        /// <summary>-1 loops forever (once only inside a sequence).</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tweener
        {
            t.loops = loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tweener
        {
            t.loopType = loopType;
            return t.SetLoops(loops);
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay < 0f ? 0f : delay;
            return t;
        }

        /// <summary>True makes the tween run on unscaled time (it keeps moving when the time scale is zero).</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            t.unscaledTime = isIndependentUpdate;
            return t;
        }

        /// <summary>Kills the tween when the GameObject is destroyed; DOTween.Kill(gameObject) also reaches it.</summary>
        public static T SetLink<T>(this T t, UnityEngine.GameObject gameObject) where T : Tween
        {
            t.link = gameObject;
            t.hasLink = !ReferenceEquals(gameObject, null);
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t.target = target;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onKill = action;
            return t;
        }
    }
}
