// Stand-in for DOTween's static entry points (DOTween.To / Sequence, DOVirtual) and the value tweens behind the shortcuts.
using System;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Values.Float(null, () => getter(), v => setter(v), endValue, duration, false);
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            return new Tweener(null, duration, t =>
            {
                int start = getter();
                int end = t.isRelative ? start + endValue : endValue;
                return e => setter((int)Math.Round(start + (end - start) * (double)e));
            });
        }

        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        {
            return Values.Color(null, () => getter(), v => setter(v), endValue, duration);
        }
    }

    public static class DOVirtual
    {
        /// <summary>Calls back after the delay; by default the delay ignores Time.timeScale.</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            Sequence s = new Sequence();
            s.AddInterval(delay);
            s.unscaled = ignoreTimeScale;
            // Here the callback is the completion callback, so it runs once at the very end.
            // DOTween sets it with OnStepComplete, so a looped delayed call there runs it at the
            // end of every loop.
            s.onComplete = callback;
            return s;
        }

        /// <summary>Tweens a virtual value from one number to another, handing each new value to the callback.</summary>
        public static Tweener Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate)
        {
            return new Tweener(null, duration, t => e => onVirtualUpdate?.Invoke(Values.Lerp(from, to, e)));
        }
    }

    /// <summary>Value tweens shared by DOTween.To and the shortcut extensions: start read on start-up, lerped unclamped.</summary>
    internal static class Values
    {
        internal static float Lerp(float a, float b, float e)
        {
            return a + (b - a) * e;
        }

        static float Snap(float v, bool snapping)
        {
            return snapping ? (float)Math.Round(v) : v;
        }

        internal static Tweener Float(object target, Func<float> get, Action<float> set, float endValue, float duration, bool snapping)
        {
            return new Tweener(target, duration, t =>
            {
                float start = get();
                float end = t.isRelative ? start + endValue : endValue;
                return e => set(Snap(Lerp(start, end, e), snapping));
            });
        }

        internal static Tweener Vector2(object target, Func<Vector2> get, Action<Vector2> set, Vector2 endValue, float duration, bool snapping)
        {
            return new Tweener(target, duration, t =>
            {
                Vector2 start = get();
                Vector2 end = t.isRelative ? new Vector2(start.x + endValue.x, start.y + endValue.y) : endValue;
                return e => set(new Vector2(Snap(Lerp(start.x, end.x, e), snapping), Snap(Lerp(start.y, end.y, e), snapping)));
            });
        }

        internal static Tweener Vector3(object target, Func<Vector3> get, Action<Vector3> set, Vector3 endValue, float duration, bool snapping)
        {
            return new Tweener(target, duration, t =>
            {
                Vector3 start = get();
                Vector3 end = t.isRelative ? Add(start, endValue) : endValue;
                return e => set(new Vector3(Snap(Lerp(start.x, end.x, e), snapping), Snap(Lerp(start.y, end.y, e), snapping), Snap(Lerp(start.z, end.z, e), snapping)));
            });
        }

        internal static Tweener Color(object target, Func<Color> get, Action<Color> set, Color endValue, float duration)
        {
            return new Tweener(target, duration, t =>
            {
                Color start = get();
                Color end = t.isRelative
                    ? new Color(start.r + endValue.r, start.g + endValue.g, start.b + endValue.b, start.a + endValue.a)
                    : endValue;
                return e => set(new Color(Lerp(start.r, end.r, e), Lerp(start.g, end.g, e), Lerp(start.b, end.b, e), Lerp(start.a, end.a, e)));
            });
        }

        /// <summary>Tweens only the alpha of a colour, leaving the other channels as they are at each step.</summary>
        internal static Tweener Alpha(object target, Func<Color> get, Action<Color> set, float endValue, float duration)
        {
            return new Tweener(target, duration, t =>
            {
                float start = get().a;
                float end = t.isRelative ? start + endValue : endValue;
                return e =>
                {
                    Color c = get();
                    c.a = Lerp(start, end, e);
                    set(c);
                };
            });
        }

        internal static Vector3 Add(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        internal static Vector3 Scale(Vector3 v, float f)
        {
            return new Vector3(v.x * f, v.y * f, v.z * f);
        }

        /// <summary>The signed shortest turn from one angle to another, in (-180, 180].</summary>
        internal static float ShortestTurn(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f)
            {
                d -= 360f;
            }
            else if (d <= -180f)
            {
                d += 360f;
            }
            return d;
        }
    }
}
