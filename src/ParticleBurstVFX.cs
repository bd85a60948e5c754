/*
 * Plays a burst particle system and raises the finish event either at once or after the longest
 * possible start lifetime, read from whichever curve mode the main module uses.
 */
using DG.Tweening;
using UnityEngine;

public class ParticleBurstVFX : ParticleVFX {

    public bool withChildren = true;
    public ParticleSystemStopBehavior stopBehaviour = ParticleSystemStopBehavior.StopEmitting;

    public bool callFinishWhenLifeTimeEnds = true;

    public override bool IsPlaying() {
        return ParticleSystem.isPlaying;
    }

    /// <summary>
    /// Nothing to reset before reuse.
    /// </summary>
    public override void MakeItReusable() {
    }

    public override void Play() {
        ParticleSystem.Play(withChildren);
        if (callFinishWhenLifeTimeEnds) {
            DOVirtual.DelayedCall(GetDuration(), CallFinishEvent);
        }
        else {
            CallFinishEvent();
        }
    }

    /// <summary>
    /// Upper bound of start lifetime: with TwoConstants 1 and 3 it returns 3; with a curve whose
    /// keys peak at 0.5 and a multiplier of 4 it returns 2.
    /// </summary>
    float GetDuration() {
        switch (ParticleSystem.main.startLifetime.mode) {
            case ParticleSystemCurveMode.Constant:
                return ParticleSystem.main.startLifetime.constant;
            case ParticleSystemCurveMode.Curve:
                return GetCurveMax(ParticleSystem.main.startLifetime.curve) * ParticleSystem.main.startLifetime.curveMultiplier;
            case ParticleSystemCurveMode.TwoCurves:
                return GetCurveMax(ParticleSystem.main.startLifetime.curveMax) * ParticleSystem.main.startLifetime.curveMultiplier;
            case ParticleSystemCurveMode.TwoConstants:
                return ParticleSystem.main.startLifetime.constantMax;
            default:
                return ParticleSystem.main.startLifetime.constant;
        }
    }

    /// <summary>
    /// Looks only at keyframe values, not at the curve between keys; a curve with no keys yields
    /// negative infinity.
    /// </summary>
    float GetCurveMax(AnimationCurve curve) {
        float highest = float.NegativeInfinity;
        foreach (var keyframe in curve.keys) {
            if (keyframe.value > highest)
                highest = keyframe.value;
        }
        return highest;
    }

    public override void Stop() {
        ParticleSystem.Stop(withChildren, stopBehaviour);
    }

    public void Pause() {
        ParticleSystem.Pause(withChildren);
    }
}
