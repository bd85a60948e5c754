// Stand-in for DOTween's Tween, Tweener and Sequence: tweens that move along their own clock, run by the frame loop.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    /// <summary>
    /// A tween's timeline: one loop lasts <see cref="duration"/>, loops repeat it (Restart or Yoyo,
    /// -1 for ever). The position is the time played so far, loops included.
    /// </summary>
    public abstract class Tween
    {
        internal object id;
        internal object target;
        internal double duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease;
        internal float overshoot = EaseCurves.DefaultOvershoot;
        internal float period;
        internal UnityEngine.AnimationCurve curve;
        internal UpdateType updateType = UpdateType.Normal;
        internal bool unscaled;
        internal bool isRelative;
        internal TweenCallback onStart;
        internal TweenCallback onComplete;
        internal TweenCallback onKill;

        internal bool active = true;
        internal bool playing = true;
        internal bool started;
        internal bool complete;
        internal Sequence parent;
        internal double position;

        internal Tween(Ease defaultEase)
        {
            ease = defaultEase;
            TweenRunner.Add(this);
        }

        internal bool Infinite
        {
            get { return loops < 0; }
        }

        internal double FullDuration
        {
            get { return Infinite ? double.PositiveInfinity : duration * loops; }
        }

        /// <summary>True when the tween works on a Unity object that has been destroyed.</summary>
        internal virtual bool TargetGone()
        {
            var obj = target as UnityEngine.Object;
            return !ReferenceEquals(obj, null) && obj == null;
        }

        /// <summary>Captures the start values; called once, when the tween first plays.</summary>
        internal abstract void Startup();

        /// <summary>Shows the tween at the new position (the old one is given for sequences).</summary>
        internal abstract void Move(double from, double to, bool callbacks);

        /// <summary>Which loop a position falls in and the progress (0..1) inside it, reversed on Yoyo's way back.</summary>
        internal void Locate(double pos, out long loop, out double progress)
        {
            if (duration <= 0)
            {
                loop = 0;
                progress = 1;
                return;
            }
            if (!Infinite && pos >= duration * loops)
            {
                loop = loops - 1;
                progress = 1;
            }
            else
            {
                loop = (long)Math.Floor(pos / duration);
                progress = (pos - loop * duration) / duration;
            }
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                progress = 1 - progress;
            }
        }

        internal double Eased(double progress)
        {
            return EaseCurves.Evaluate(this, progress);
        }

        /// <summary>
        /// Sends the tween to a position on its timeline: starts it if needed, shows it there, and
        /// completes it at the end (a tween not inside a sequence is then killed).
        /// </summary>
        internal void GoTo(double to, bool callbacks)
        {
            if (!started)
            {
                started = true;
                Startup();
                TweenRunner.Fire(onStart);
                if (!active)
                {
                    return;
                }
            }
            double full = FullDuration;
            if (to > full)
            {
                to = full;
            }
            if (to < 0)
            {
                to = 0;
            }
            double from = position;
            position = to;
            Move(from, to, callbacks);
            if (!active)
            {
                return;
            }
            if (Infinite || to < full)
            {
                complete = false;
                return;
            }
            if (!complete)
            {
                complete = true;
                TweenRunner.Fire(onComplete);
                if (parent == null && active && complete)
                {
                    TweenRunner.Kill(this);
                }
            }
        }
    }

    /// <summary>A tween of one value, from the value found when it starts to an end value.</summary>
    public sealed class Tweener : Tween
    {
        readonly Func<Tweener, Action<float>> begin;
        Action<float> apply;

        /// <summary>
        /// <paramref name="begin"/> runs when the tween starts: it reads the start value and returns
        /// the setter that takes the eased progress.
        /// </summary>
        internal Tweener(object target, float duration, Func<Tweener, Action<float>> begin) : base(Ease.OutQuad)
        {
            this.target = target;
            this.duration = Math.Max(0f, duration);
            this.begin = begin;
        }

        internal override void Startup()
        {
            apply = begin(this);
        }

        internal override void Move(double from, double to, bool callbacks)
        {
            long loop;
            double progress;
            Locate(to, out loop, out progress);
            apply((float)Eased(progress));
        }
    }

    /// <summary>
    /// A timeline of nested tweens and callbacks, driven by the sequence's own (eased, looped) clock.
    /// Its nested tweens leave the frame loop and cannot be controlled on their own.
    /// </summary>
    public sealed class Sequence : Tween
    {
        sealed class Item
        {
            internal double start;
            internal Tween tween;
            internal TweenCallback callback;
            internal bool fired;
        }

        readonly List<Item> items = new List<Item>();
        double lastStart;
        double inner;

        internal Sequence() : base(Ease.Linear)
        {
        }

        internal override bool TargetGone()
        {
            if (base.TargetGone())
            {
                return true;
            }
            foreach (Item it in items)
            {
                if (it.tween != null && it.tween.TargetGone())
                {
                    return true;
                }
            }
            return false;
        }

        internal void Add(double at, Tween t)
        {
            if (t == null || !t.active || t.parent != null || t == this)
            {
                return;
            }
            TweenRunner.Detach(t);
            t.parent = this;
            if (t.Infinite)
            {
                t.loops = 1;
            }
            Place(new Item { start = at, tween = t });
            duration = Math.Max(duration, at + t.FullDuration);
        }

        internal void AddCallback(double at, TweenCallback callback)
        {
            Place(new Item { start = at, callback = callback });
            duration = Math.Max(duration, at);
        }

        internal void AddInterval(double interval)
        {
            lastStart = duration;
            duration += Math.Max(0, interval);
        }

        internal double LastStart
        {
            get { return lastStart; }
        }

        void Place(Item item)
        {
            int i = items.Count;
            while (i > 0 && items[i - 1].start > item.start)
            {
                i--;
            }
            items.Insert(i, item);
            lastStart = item.start;
        }

        internal void Deactivate()
        {
            foreach (Item it in items)
            {
                if (it.tween == null)
                {
                    continue;
                }
                it.tween.active = false;
                it.tween.playing = false;
                if (it.tween is Sequence s)
                {
                    s.Deactivate();
                }
            }
        }

        internal override void Startup()
        {
            inner = 0;
        }

        internal override void Move(double from, double to, bool callbacks)
        {
            long fromLoop, toLoop;
            double progress;
            Locate(from, out fromLoop, out progress);
            Locate(to, out toLoop, out progress);
            if (to > from && toLoop > fromLoop)
            {
                // Loops skipped whole within one step are not played out one by one.
                if (toLoop - fromLoop > 2)
                {
                    fromLoop = toLoop - 2;
                }
                for (long l = fromLoop; l < toLoop && active; l++)
                {
                    bool backwards = loopType == LoopType.Yoyo && l % 2 == 1;
                    Drive(backwards ? 0 : duration, callbacks);
                    if (loopType == LoopType.Restart && active)
                    {
                        Drive(0, callbacks);
                        foreach (Item it in items)
                        {
                            it.fired = false;
                        }
                    }
                }
                if (!active)
                {
                    return;
                }
            }
            Drive(duration > 0 ? Eased(progress) * duration : 0, callbacks);
        }

        double Local(Item it, double p)
        {
            double len = it.tween.FullDuration;
            double local = p - it.start;
            if (local >= len - 1e-9)
            {
                return len;
            }
            return local < 0 ? 0 : local;
        }

        /// <summary>Moves the inner clock to p, updating what lies between the old and the new time.</summary>
        void Drive(double p, bool callbacks)
        {
            double prev = inner;
            inner = p;
            if (p >= prev)
            {
                for (int i = 0; i < items.Count && active; i++)
                {
                    Item it = items[i];
                    if (it.start > p)
                    {
                        break;
                    }
                    if (it.tween == null)
                    {
                        if (!it.fired)
                        {
                            it.fired = true;
                            if (callbacks)
                            {
                                TweenRunner.Fire(it.callback);
                            }
                        }
                        continue;
                    }
                    double local = Local(it, p);
                    if (!it.tween.started || local != it.tween.position)
                    {
                        it.tween.GoTo(local, callbacks);
                    }
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0 && active; i--)
                {
                    Item it = items[i];
                    if (it.tween == null)
                    {
                        if (it.start > p)
                        {
                            it.fired = false;
                        }
                        continue;
                    }
                    if (!it.tween.started)
                    {
                        continue;
                    }
                    double local = Local(it, p);
                    if (local != it.tween.position)
                    {
                        it.tween.GoTo(local, callbacks);
                    }
                }
            }
        }
    }
}
