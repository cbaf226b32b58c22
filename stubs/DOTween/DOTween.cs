// Stand-in for the tweening library's entry point and update loop (DG.Tweening DOTween), written from this project's callers.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening
{
    public static class DOTween
    {
        /// <summary>An empty sequence that starts playing on the next frame.</summary>
        public static Sequence Sequence() => new Sequence();

        /// <summary>A float tween from the getter's value (read when it starts) to the end value.</summary>
        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => new TweenerCore<float, float, FloatOptions>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t);

        /// <summary>Kills every tween whose target (or linked GameObject) is the given object; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false) => TweenManager.KillByTarget(targetOrId, complete);
    }

    /// <summary>Keeps the root tweens and advances them once a frame through a hidden runner component.</summary>
    internal static class TweenManager
    {
        static readonly List<Tween> roots = new List<Tween>();
        static DOTweenRunner runner;

        internal static void Add(Tween t)
        {
            roots.Add(t);
            if (runner == null)
            {
                var go = new UnityEngine.GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenRunner>();
            }
        }

        /// <summary>A tween put into a sequence is no longer advanced on its own.</summary>
        internal static void Detach(Tween t) => roots.Remove(t);

        internal static void Update()
        {
            float scaled = UnityEngine.Time.deltaTime;
            float unscaled = UnityEngine.Time.unscaledDeltaTime;
            // Tweens made during this update start on the next frame.
            foreach (var t in roots.ToArray())
            {
                if (!t.active || t.parent != null) continue;
                if (t.TargetGone())
                {
                    t.Kill();
                    continue;
                }
                if (!t.playing) continue;
                try
                {
                    t.Advance(t.unscaledTime ? unscaled : scaled);
                }
                catch (Exception e)
                {
                    // As the library does in its safe mode: a tween whose setter fails is logged and killed.
                    UnityEngine.Debug.LogException(e);
                    t.Kill();
                }
                if (t.active && t.completed) t.Kill();
            }
            roots.RemoveAll(t => !t.active || t.parent != null);
        }

        internal static int KillByTarget(object target, bool complete)
        {
            int count = 0;
            foreach (var t in roots.ToArray())
                count += KillMatching(t, target, complete);
            return count;
        }

        static int KillMatching(Tween t, object target, bool complete)
        {
            if (!t.active) return 0;
            if (t.Matches(target))
            {
                // A tween inside a sequence is only stopped; completing it alone would break the timeline.
                t.Kill(complete && t.parent == null);
                return 1;
            }
            int count = 0;
            if (t is Sequence s)
                foreach (var child in s.Children)
                    count += KillMatching(child, target, complete);
            return count;
        }

        /// <summary>Calls a tween callback; an exception in it is logged and does not stop the other tweens.</summary>
        internal static void Fire(TweenCallback callback)
        {
            if (callback == null) return;
            try
            {
                callback();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }
    }

    /// <summary>The hidden component whose Update advances all tweens.</summary>
    internal sealed class DOTweenRunner : UnityEngine.MonoBehaviour
    {
        void Update() => TweenManager.Update();
    }
}
