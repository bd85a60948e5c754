// Stand-in for DOTween's TweenExtensions: controlling and querying a tween (killed or nested tweens ignore control).
namespace DG.Tweening
{
    public static class TweenExtensions
    {
        /// <summary>Jumps to the end and fires OnComplete (the sequence's own callbacks are skipped); no effect on infinite loops.</summary>
        public static void Complete(this Tween t)
        {
            if (t != null)
            {
                TweenRunner.Complete(t);
            }
        }

        /// <summary>Stops the tween for good, firing OnKill; with complete, it is completed first.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active || t.parent != null)
            {
                return;
            }
            if (complete)
            {
                TweenRunner.Complete(t);
            }
            TweenRunner.Kill(t);
        }

        public static T Pause<T>(this T t) where T : Tween
        {
            if (t != null && t.active && t.parent == null)
            {
                t.playing = false;
            }
            return t;
        }

        public static T Play<T>(this T t) where T : Tween
        {
            if (t != null && t.active && t.parent == null && !t.complete)
            {
                t.playing = true;
            }
            return t;
        }

        public static bool IsPlaying(this Tween t)
        {
            return t != null && t.active && t.playing && !t.complete;
        }

        /// <summary>False for a killed tween (a finished tween is killed once its callbacks have run).</summary>
        public static bool IsComplete(this Tween t)
        {
            return t != null && t.active && t.complete;
        }

        public static float Duration(this Tween t, bool includeLoops = true)
        {
            if (t == null || !t.active)
            {
                return 0f;
            }
            return (float)(includeLoops ? t.FullDuration : t.duration);
        }
    }
}
