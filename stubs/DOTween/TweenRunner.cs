// Stand-in for DOTween's tween manager: the list of running tweens, updated by the stand-in frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    internal static class TweenRunner
    {
        static readonly List<Tween> running = new List<Tween>();
        static bool hooked;

        internal static void Add(Tween t)
        {
            if (!hooked)
            {
                hooked = true;
                EngineLoop.AfterUpdate += () => Run(UpdateType.Normal);
                EngineLoop.FixedStep += () => Run(UpdateType.Fixed);
                EngineLoop.Resetting += Clear;
            }
            running.Add(t);
        }

        /// <summary>A tween put inside a sequence is driven by it from then on.</summary>
        internal static void Detach(Tween t)
        {
            running.Remove(t);
        }

        static void Run(UpdateType type)
        {
            foreach (Tween t in running.ToArray())
            {
                if (!t.active || !t.playing || t.updateType != type)
                {
                    continue;
                }
                if (t.TargetGone())
                {
                    Kill(t);
                    continue;
                }
                float dt = t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
                GoTo(t, t.position + dt, true);
            }
        }

        /// <summary>Moves a tween; an error in its setters kills it (like DOTween's safe mode) and is reported.</summary>
        internal static void GoTo(Tween t, double position, bool callbacks)
        {
            try
            {
                t.GoTo(position, callbacks);
            }
            catch (Exception ex)
            {
                EngineLoop.Report(ex, null, "tween");
                Kill(t);
            }
        }

        internal static void Complete(Tween t)
        {
            if (t.active && t.parent == null && !t.Infinite)
            {
                GoTo(t, t.FullDuration, false);
            }
        }

        internal static void Kill(Tween t)
        {
            if (!t.active)
            {
                return;
            }
            t.active = false;
            t.playing = false;
            running.Remove(t);
            if (t is Sequence s)
            {
                s.Deactivate();
            }
            Fire(t.onKill);
        }

        /// <summary>Runs a tween callback; an error in it is reported and the tweens go on.</summary>
        internal static void Fire(TweenCallback callback)
        {
            if (callback == null)
            {
                return;
            }
            try
            {
                callback();
            }
            catch (Exception ex)
            {
                EngineLoop.Report(ex, null, "tween callback");
            }
        }

        /// <summary>The running tweens (not nested ones) whose target or id is the given object.</summary>
        internal static List<Tween> With(object targetOrId)
        {
            var found = new List<Tween>();
            foreach (Tween t in running)
            {
                if (t.active && (ReferenceEquals(t.target, targetOrId) || (t.id != null && t.id.Equals(targetOrId))))
                {
                    found.Add(t);
                }
            }
            return found;
        }

        static void Clear()
        {
            foreach (Tween t in running)
            {
                t.active = false;
                t.playing = false;
                if (t is Sequence s)
                {
                    s.Deactivate();
                }
            }
            running.Clear();
        }
    }
}
