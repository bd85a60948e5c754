// Stand-in for DOTween's ShortcutExtensions: Transform tweens (move, rotate, scale, punch, shake) and DOKill/DOComplete by target.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Values.Vector3(target, () => target.position, v => target.position = v, endValue, duration, snapping);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Values.Vector3(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, snapping);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, () => target.rotation, q => target.rotation = q, endValue, duration, mode);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, () => target.localRotation, q => target.localRotation = q, endValue, duration, mode);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return Values.Vector3(target, () => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue), duration, false);
        }

        /// <summary>Swings the local rotation towards the punch and back, settling on the start rotation.</summary>
        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return new Tweener(target, duration, t =>
            {
                Quaternion start = target.localRotation;
                return e => target.localRotation = start * Quaternion.Euler(PunchOffset(punch, e, vibrato, elasticity));
            });
        }

        /// <summary>Swings the local scale towards start + punch and back, settling on the start scale.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return new Tweener(target, duration, t =>
            {
                Vector3 start = target.localScale;
                return e => target.localScale = Values.Add(start, PunchOffset(punch, e, vibrato, elasticity));
            });
        }

        /// <summary>
        /// Jolts the position around its start, about vibrato times a second, each jolt turning back by
        /// roughly half a turn (give or take randomness degrees); fadeOut shrinks them towards the end.
        /// </summary>
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return new Tweener(target, duration, t =>
            {
                Vector3 start = target.localPosition;
                int count = Math.Max(2, (int)Math.Round(vibrato * duration));
                var points = new Vector3[count + 1];
                points[0] = new Vector3(0f, 0f, 0f);
                points[count] = new Vector3(0f, 0f, 0f);
                float angle = UnityEngine.Random.Range(0f, 360f);
                for (int i = 1; i < count; i++)
                {
                    float size = fadeOut ? 1f - (float)i / count : 1f;
                    float rad = angle * (float)Math.PI / 180f;
                    points[i] = new Vector3(
                        (float)Math.Cos(rad) * strength.x * size,
                        (float)Math.Sin(rad) * strength.y * size,
                        UnityEngine.Random.Range(-1f, 1f) * strength.z * size);
                    angle += 180f + UnityEngine.Random.Range(-randomness, randomness);
                }
                return e =>
                {
                    float at = Math.Max(0f, Math.Min(1f, e)) * count;
                    int i = Math.Min(count - 1, (int)at);
                    float f = at - i;
                    Vector3 a = points[i];
                    Vector3 b = points[i + 1];
                    Vector3 p = new Vector3(start.x + Values.Lerp(a.x, b.x, f), start.y + Values.Lerp(a.y, b.y, f), start.z + Values.Lerp(a.z, b.z, f));
                    if (snapping)
                    {
                        p = new Vector3((float)Math.Round(p.x), (float)Math.Round(p.y), (float)Math.Round(p.z));
                    }
                    target.localPosition = p;
                };
            });
        }

        /// <summary>Completes the running tweens whose target (or id) is this component; returns how many.</summary>
        public static int DOComplete(this Component target, bool withCallbacks = false)
        {
            int n = 0;
            foreach (Tween t in TweenRunner.With(target))
            {
                if (t.active && !t.Infinite)
                {
                    TweenRunner.Complete(t);
                    n++;
                }
            }
            return n;
        }

        /// <summary>Kills the running tweens whose target (or id) is this component; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            int n = 0;
            foreach (Tween t in TweenRunner.With(target))
            {
                if (t.active)
                {
                    t.Kill(complete);
                    n++;
                }
            }
            return n;
        }

        /// <summary>
        /// Fast turns each axis the short way to the end angles (relative: adds them); LocalAxisAdd adds
        /// the rotation about the object's own axes.
        /// </summary>
        static Tweener Rotate(Transform target, Func<Quaternion> get, Action<Quaternion> set, Vector3 endValue, float duration, RotateMode mode)
        {
            return new Tweener(target, duration, t =>
            {
                Quaternion q = get();
                if (mode == RotateMode.LocalAxisAdd)
                {
                    return e => set(q * Quaternion.Euler(Values.Scale(endValue, e)));
                }
                Vector3 start = q.eulerAngles;
                Vector3 end = t.isRelative
                    ? Values.Add(start, endValue)
                    : new Vector3(
                        start.x + Values.ShortestTurn(start.x, endValue.x),
                        start.y + Values.ShortestTurn(start.y, endValue.y),
                        start.z + Values.ShortestTurn(start.z, endValue.z));
                return e => set(Quaternion.Euler(Values.Lerp(start.x, end.x, e), Values.Lerp(start.y, end.y, e), Values.Lerp(start.z, end.z, e)));
            });
        }

        /// <summary>A swing that decays to zero: vibrato half-waves, the backward ones scaled by elasticity.</summary>
        static Vector3 PunchOffset(Vector3 punch, float e, int vibrato, float elasticity)
        {
            if (e >= 1f)
            {
                return new Vector3(0f, 0f, 0f);
            }
            double wave = Math.Sin(Math.PI * Math.Max(1, vibrato) * e);
            if (wave < 0)
            {
                wave *= Math.Max(0f, Math.Min(1f, elasticity));
            }
            return Values.Scale(punch, (float)((1 - e) * wave));
        }
    }
}
