/*
 * Looping particle effect that never plays on awake and raises the finish event each time it is
 * stopped.
 */
using UnityEngine;

public class ParticleLoopVFX : ParticleVFX {

    FollowTransform follow;

    protected override void Awake() {
        base.Awake();
        var main = ParticleSystem.main;
        main.playOnAwake = false;
        // Leaves the system stopped until Play is called.
        Stop();
    }

    public override bool IsPlaying() {
        return ParticleSystem.isPlaying;
    }

    public override void MakeItReusable() {
    }

    public override void Play() {
        ParticleSystem.Play();
    }

    public override void Stop() {
        ParticleSystem.Stop();
        CallFinishEvent();
    }
}
