// Stand-in for the tweening library's Sequence (DG.Tweening): tweens, intervals and callbacks on one timeline, written from this project's callers.
using System.Collections.Generic;

namespace DG.Tweening
{
    /// <summary>
    /// A timeline of tweens and callbacks. Its position (eased as a whole, linear unless SetEase is called) is
    /// turned into a timeline time; every tween whose place on the timeline has been reached is moved to the
    /// matching point of its own time, and every callback whose time has been reached fires once.
    /// </summary>
    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        readonly List<Item> items = new List<Item>();
        float timeline;

        internal Sequence()
        {
            ease = Ease.Linear;
            TweenManager.Add(this);
        }

        internal override float FullDuration => duration;

        internal IEnumerable<Tween> Children
        {
            get
            {
                foreach (var item in items)
                    if (item.tween != null) yield return item.tween;
            }
        }

        public Sequence Append(Tween t) => Insert(duration, t);

        public Sequence Insert(float atPosition, Tween t)
        {
            if (t == null || t == this || !t.active) return this;
            if (atPosition < 0f) atPosition = 0f;
            Adopt(t);
            Add(new Item { at = atPosition, tween = t });
            float end = atPosition + t.delay + t.FullDuration;
            if (end > duration) duration = end;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback) => InsertCallback(duration, callback);

        public Sequence InsertCallback(float atPosition, TweenCallback callback)
        {
            if (callback == null) return this;
            if (atPosition < 0f) atPosition = 0f;
            Add(new Item { at = atPosition, callback = callback });
            if (atPosition > duration) duration = atPosition;
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            if (interval > 0f) duration += interval;
            return this;
        }

        /// <summary>Moves everything already on the timeline later by the interval.</summary>
        public Sequence PrependInterval(float interval)
        {
            if (interval <= 0f) return this;
            foreach (var item in items) item.at += interval;
            duration += interval;
            return this;
        }

        void Adopt(Tween t)
        {
            t.parent = this;
            t.playing = true;
            TweenManager.Detach(t);
        }

        void Add(Item item)
        {
            // Kept sorted by time (stable), so one big step through the timeline plays things in time order.
            int i = items.Count;
            while (i > 0 && items[i - 1].at > item.at) i--;
            items.Insert(i, item);
        }

        internal override void GoTo(float newPosition)
        {
            Begin();
            if (newPosition < 0f) newPosition = 0f;
            if (newPosition > duration) newPosition = duration;
            position = newPosition;

            float next = duration > 0f ? duration * EaseCurves.Evaluate(ease, newPosition / duration) : 0f;
            if (newPosition >= duration) next = duration;
            Render(timeline, next);
            timeline = next;
            if (!active) return;

            if (newPosition >= duration)
            {
                completed = true;
                if (!completeFired)
                {
                    completeFired = true;
                    TweenManager.Fire(onComplete);
                }
            }
        }

        /// <summary>Moves the nested tweens from one timeline time to another and fires the callbacks reached.</summary>
        void Render(float from, float to)
        {
            bool backwards = to < from;
            int count = items.Count;
            for (int k = 0; k < count && active; k++)
            {
                var item = items[backwards ? count - 1 - k : k];
                if (item.callback != null)
                {
                    if (!backwards && !item.fired && item.at <= to)
                    {
                        item.fired = true;
                        TweenManager.Fire(item.callback);
                    }
                    continue;
                }

                Tween t = item.tween;
                if (!t.active) continue;
                if (t.TargetGone())
                {
                    t.Kill();
                    continue;
                }
                float start = item.at + t.delay;
                float length = t.FullDuration;
                if (!backwards)
                {
                    if (to < start) continue;
                    if (t.completed && from >= start + length) continue;
                    t.delayElapsed = t.delay;
                    t.GoTo(System.Math.Min(to - start, length));
                }
                else if (t.started && start + length >= to)
                {
                    // Going back (an overshooting ease): later tweens first, so the earliest one writes last.
                    t.GoTo(System.Math.Max(to - start, 0f));
                }
            }
        }
    }
}
