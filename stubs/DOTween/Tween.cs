// Stand-in for the tweening library's tween objects (DG.Tweening Tween/Tweener, DG.Tweening.Core TweenerCore): timing, loops, eases and callbacks, written from this project's callers.
using System;
using DG.Tweening.Core;

namespace DG.Tweening
{
    /// <summary>
    /// A tween or a sequence. A root tween is advanced by the frame loop (TweenManager): first its delay runs
    /// out, then its position (time played since the delay) grows until it reaches its full duration, where it
    /// completes and is killed. A tween put into a sequence is moved by that sequence instead.
    /// </summary>
    public abstract class Tween
    {
        internal float delay;
        internal float duration;
        internal Ease ease;
        internal bool unscaledTime;
        internal object target;
        internal UnityEngine.GameObject link;
        internal bool hasLink;
        internal Sequence parent;

        internal TweenCallback onComplete, onKill;

        internal bool active = true;
        internal bool playing = true;
        internal bool started;
        internal bool completed;
        internal bool completeFired;
        internal float delayElapsed;
        internal float position;

        /// <summary>Time from the end of the delay to the end of the last loop (infinite for endless loops of a root tween).</summary>
        internal abstract float FullDuration { get; }

        /// <summary>Moves the tween to a position (time since its delay ended), applying values and firing callbacks.</summary>
        internal abstract void GoTo(float newPosition);

        /// <summary>The position that Complete jumps to.</summary>
        internal virtual float EndPosition => FullDuration;

        /// <summary>Advances a root tween by one frame's time.</summary>
        internal void Advance(float deltaTime)
        {
            if (delayElapsed < delay)
            {
                delayElapsed += deltaTime;
                if (delayElapsed < delay) return;
                deltaTime = delayElapsed - delay;
                delayElapsed = delay;
            }
            GoTo(position + deltaTime);
        }

        /// <summary>True once the object it works on (its target, or the GameObject it is linked to) has been destroyed.</summary>
        internal bool TargetGone()
        {
            if (hasLink && link == null) return true;
            return target is UnityEngine.Object o && o == null;
        }

        internal bool Matches(object targetOrLink)
        {
            if (targetOrLink == null) return false;
            if (ReferenceEquals(target, targetOrLink)) return true;
            return hasLink && ReferenceEquals(link, targetOrLink);
        }

        internal void Complete()
        {
            if (!active || completed) return;
            delayElapsed = delay;
            float end = EndPosition;
            GoTo(end);
            completed = true;
            if (!completeFired)
            {
                completeFired = true;
                TweenManager.Fire(onComplete);
            }
        }

        /// <summary>Stops the tween for good, completing it first when asked; calls OnKill.</summary>
        public void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete) Complete();
            if (!active) return;
            active = false;
            playing = false;
            TweenManager.Fire(onKill);
        }

        public void Pause()
        {
            if (active) playing = false;
        }

        public void Play()
        {
            if (active) playing = true;
        }

        public bool IsPlaying() => active && playing && !completed;

        public bool IsActive() => active;

        internal void Begin()
        {
            if (started) return;
            started = true;
            Startup();
        }

        /// <summary>Called once when the tween starts playing (after its delay): tweeners read their start value here.</summary>
        internal virtual void Startup()
        {
        }
    }

    /// <summary>A tween of one value, with loops.</summary>
    public abstract class Tweener : Tween
    {
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;

        internal Tweener()
        {
            ease = Ease.OutQuad;
        }

        int LoopCount => parent != null && loops < 0 ? 1 : loops;

        internal override float FullDuration
        {
            get
            {
                if (duration <= 0f) return 0f;
                return LoopCount < 0 ? float.PositiveInfinity : duration * LoopCount;
            }
        }

        /// <summary>An endless tween completes at the end of the loop it is in.</summary>
        internal override float EndPosition
            => LoopCount < 0 && duration > 0f ? (MathF.Floor(position / duration) + 1f) * duration : FullDuration;

        internal override void GoTo(float newPosition)
        {
            Begin();
            float full = FullDuration;
            newPosition = Math.Clamp(newPosition, 0f, full);
            position = newPosition;

            ApplyAt(Progress(newPosition));

            if (newPosition >= full)
            {
                completed = true;
                if (!completeFired)
                {
                    completeFired = true;
                    TweenManager.Fire(onComplete);
                }
            }
            else
            {
                completed = false;
            }
        }

        /// <summary>
        /// The eased progress through the loop a position falls in. A position on a loop boundary counts as the
        /// end of the loop before it, so the last frame shows the end value.
        /// </summary>
        float Progress(float pos)
        {
            if (duration <= 0f) return 1f;
            int loop = pos <= 0f ? 0 : (int)MathF.Ceiling(pos / duration) - 1;
            float local = pos - loop * duration;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) local = duration - local;
            return EaseCurves.Evaluate(ease, local / duration);
        }

        /// <summary>Writes the value for an eased progress (0 = start value, 1 = end value).</summary>
        internal abstract void ApplyAt(float easedProgress);
    }

    /// <summary>
    /// A tween that reads its start value through a getter when it starts and writes, every frame, the value
    /// that its interpolation gives for the eased progress through a setter.
    /// </summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        readonly DOGetter<T1> getter;
        readonly DOSetter<T1> setter;
        readonly T2 endValue;
        readonly Func<T1, T2, float, T1> interpolate;
        T1 startValue;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, Func<T1, T2, float, T1> interpolate)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration;
            this.interpolate = interpolate;
            TweenManager.Add(this);
        }

        internal override void Startup()
        {
            startValue = getter();
        }

        internal override void ApplyAt(float easedProgress)
        {
            setter(interpolate(startValue, endValue, easedProgress));
        }
    }
}
