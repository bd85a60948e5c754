/*
 * Scales a looping system's emission rate multipliers by a 0–1 factor, over time, over distance or
 * both, each enabled by its own flag.
 */
using UnityEngine;

/// <summary>
/// particle system that will interpolate between min and max values of rate.
/// 0 -> min
/// 1 -> max
/// 
/// You can specify if it is for rate over distance, or over time.
/// </summary>
public class ParticleLoopVariableMinMax : ParticleLoopVFX {

    public bool useOverTime = false;
    public float minMultiplierOverTime;
    public float maxMultiplierOverTime = 30;

    public bool useOverDistance = false;
    public float minMultiplierOverDistance;
    public float maxMultiplierOverDistance = 30;

    ParticleSystem.EmissionModule emissionModule;

    public bool firstFrameOverDistanceZero = false;

    float originalOverTime, originalOverDistance;

    protected override void Awake() {
        base.Awake();
        emissionModule = ParticleSystem.emission;

        originalOverTime = emissionModule.rateOverTimeMultiplier;
        originalOverDistance = emissionModule.rateOverDistanceMultiplier;
    }

    /// <summary>
    /// Awake runs before OnEnable on the same component, so emissionModule is already cached when
    /// the distance rate is zeroed here.
    /// </summary>
    protected virtual void OnEnable() {
        if (firstFrameOverDistanceZero)
            emissionModule.rateOverDistanceMultiplier = 0;
    }

    /// <summary>
    /// Mathf.Lerp clamps factor to 0–1: with min 0 and max 30, a factor of 0.5 gives a multiplier
    /// of 15, and a factor of 2 gives 30.
    /// </summary>
    public void SetFactor(float factor) {
        float emissionOverTme = Mathf.Lerp(minMultiplierOverTime, maxMultiplierOverTime, factor);
        float emissionOverDistance = Mathf.Lerp(minMultiplierOverDistance, maxMultiplierOverDistance, factor);
        SetEmission(emissionOverTme, emissionOverDistance);
    }

    void SetEmission(float emissionOverTme, float emissionOverDistance) {
        // Re-reads the module from the system before writing, so the rates always reach the
        // current system.
        emissionModule = ParticleSystem.emission;
        if (useOverTime)
            emissionModule.rateOverTimeMultiplier = emissionOverTme;

        if (useOverDistance)
            emissionModule.rateOverDistanceMultiplier = emissionOverDistance;
    }
}
