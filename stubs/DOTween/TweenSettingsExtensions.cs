// Stand-in for DOTween's TweenSettingsExtensions: chained settings, callbacks and sequence building.
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            // Unlike DOTween, which ignores settings on a killed (inactive) tween, this stub and
            // the other setters here apply them to any non-null tween.
            if (t != null)
            {
                t.ease = ease;
                t.curve = null;
                t.overshoot = EaseCurves.DefaultOvershoot;
                t.period = 0;
            }
            return t;
        }

        /// <summary>For OutElastic the overshoot is the amplitude; period 0 means the default.</summary>
        public static T SetEase<T>(this T t, Ease ease, float overshoot, float period) where T : Tween
        {
            if (t != null)
            {
                t.ease = ease;
                t.curve = null;
                t.overshoot = overshoot;
                t.period = period;
            }
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween
        {
            if (t != null)
            {
                t.curve = curve;
            }
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            return SetLoops(t, loops, t != null ? t.loopType : LoopType.Restart);
        }

        /// <summary>-1 loops for ever (inside a sequence, once).</summary>
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            // DOTween ignores SetLoops once the tween has started, but this stub also changes the
            // loops of a started tween.
            if (t != null)
            {
                t.loops = loops < 0 ? -1 : (loops == 0 ? 1 : loops);
                if (t.parent != null && t.Infinite)
                {
                    t.loops = 1;
                }
                t.loopType = loopType;
            }
            return t;
        }

        public static T SetId<T>(this T t, object id) where T : Tween
        {
            if (t != null)
            {
                t.id = id;
            }
            return t;
        }

        /// <summary>The end value becomes an offset from the start value.</summary>
        public static T SetRelative<T>(this T t) where T : Tween
        {
            if (t != null && !t.started)
            {
                t.isRelative = true;
            }
            return t;
        }

        /// <summary>Fixed tweens run on fixed steps; an independent tween ignores Time.timeScale.</summary>
        public static T SetUpdate<T>(this T t, UpdateType updateType, bool isIndependentUpdate = false) where T : Tween
        {
            if (t != null)
            {
                t.updateType = updateType;
                t.unscaled = isIndependentUpdate;
            }
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.onStart = action;
            }
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.onComplete = action;
            }
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null)
            {
                t.onKill = action;
            }
            return t;
        }

        /// <summary>Adds the tween at the end of the sequence.</summary>
        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s != null)
            {
                s.Add(s.duration, t);
            }
            return s;
        }

        /// <summary>Adds the tween at the start time of the last tween, callback or interval added.</summary>
        public static Sequence Join(this Sequence s, Tween t)
        {
            if (s != null)
            {
                s.Add(s.LastStart, t);
            }
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            if (s != null)
            {
                s.Add(atPosition, t);
            }
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (s != null)
            {
                s.AddInterval(interval);
            }
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (s != null)
            {
                s.AddCallback(s.duration, callback);
            }
            return s;
        }
    }
}
