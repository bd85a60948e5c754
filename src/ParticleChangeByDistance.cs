using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleChangeByDistance : ChangeByDistance
{
    /// <summary>
    /// Describes the effect that this class is going to have on the ParticleSystem.
    /// </summary>
    public enum Change
    {
        EmissionRates, ///< Change how many particles the emitter emits over time based on the distance.
    }
    [Header("About changing the Particle Effect")]
    public Change whatToChange;

    /// <summary>
    /// How minimum of an effect does the distance have.
    /// </summary>
    /// <remarks>
    /// <para>This will correspond to the minimum <b>when the distance is at the minimum</b>. That means that if this is relative to how many particles the emitter emits per second, when the particle effect is at it's minimum distance, it will emit as many particles per second as this variable is set to. </para>
    /// </remarks>
    /// <seealso cref="maxValue" />
    public float minValue;

    /// <summary>
    /// How maximum of an effect does the distance have.
    /// </summary>
    /// <remarks>
    /// <para>This will correspond to the maximum <b>when the distance is at the maximum</b>. That means that if this is relative to how many particles the emitter emits per second, when the particle effect is at it's maximum distance, it will emit as many particles per second as this variable is set to. </para>
    /// </remarks>
    /// <seealso cref="minValue" />
    /// <seealso cref="ChangeByDistance.distanceType"/>
    public float maxValue;

    private ParticleSystem particles;

    private void Awake()
    {
        // Cached once here so the change delegate reuses it; GetChangeFunction's delegate reads
        // this field when it runs.
        particles = GetComponent<ParticleSystem>();
    }

    /// <summary>
    /// Picks the setter for the chosen Change; any unhandled value falls through to
    /// ChangeFunctionNothing, so the distance is ignored.
    /// </summary>
    protected override DelSetChange GetChangeFunction()
    {
        switch (whatToChange)
        {
            case Change.EmissionRates:
                return value => {
                    // EmissionModule is a struct view onto the system; writing through the local
                    // copy still updates the live ParticleSystem.
                    ParticleSystem.EmissionModule emission = particles.emission;
                    // A constant MinMaxCurve replaces any curve or random range set in the
                    // inspector with the single value.
                    emission.rateOverTime = new ParticleSystem.MinMaxCurve(value);
                };
        }
        return ChangeFunctionNothing;
    }

    /// <summary>
    /// The value returned here is what ChangeByDistance applies at the maximum distance, not a
    /// distance itself.
    /// </summary>
    protected override float MaxDistanceValue()
    {
        return maxValue;
    }
    
    protected override float MinDistanceValue()
    {
        return minValue;
    }
}
