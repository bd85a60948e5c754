/*
 * Lets a HealthChanger hit a platformer only while its grounded, moving and current-platform
 * states match the configured rules. A platformer that enters the trigger without matching is kept
 * in a set, and its OnStateUpdated event is subscribed. On every state update the whole set is
 * checked again. The first member that now matches is hit through the base enter logic and dropped
 * from the set. Leaving the trigger drops the platformer and unsubscribes. A collider with no
 * Platformer above it goes to the base only when damageIfHasNoPlatformer is set.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Changes health depending on whether the platformer is grounded or not.
/// </summary>
public class HealthChangerGrounded : HealthChanger
{
	/// <summary>
	/// IsDamaged applies one of these rules to one boolean state of the platformer.
	/// </summary>
	[System.Serializable]
    public enum AffectStyle
    {
        DamageIfTrue,
        DamageIfFalse,
        Indifferent
    }

    [Header("Health Changer Grounded")]
    public bool damageIfHasNoPlatformer = true;
    public AffectStyle ifGrounded;
    public AffectStyle ifMoving = AffectStyle.Indifferent;
    /// <summary>
    /// With this default, a platformer passes only when it is not standing on any platform listed
    /// in specialPlatforms.
    /// </summary>
    public AffectStyle ifOnSpecialPlatforms = AffectStyle.DamageIfFalse;
    public Platform[] specialPlatforms;
    /// <summary>
    /// Platformers inside the trigger that did not match when they entered; each one holds a
    /// subscription to OnStateUpdated.
    /// </summary>
    private HashSet<Platformer> currentPlatformers = new HashSet<Platformer>();

    public override void OnTriggerEnter2D(Collider2D col)
    {
        Platformer platformer = col.GetComponentInParent<Platformer>();
        if (IsValid(platformer))
        {
            base.OnTriggerEnter2D(col);
        }
        else if (platformer != null)
        {
            AddPlatformer(platformer);
        }
    }

    protected void OnTriggerExit2D(Collider2D col)
    {
        Platformer platformer = col.GetComponentInParent<Platformer>();
        if (platformer != null)
        {
            RemovePlatformer(platformer);
        }
    }

    private void AddPlatformer(Platformer plat)
    {
        currentPlatformers.Add(plat);
        plat.OnStateUpdated += OnStateUpdated;
    }

    private void OnStateUpdated()
    {
        Platformer platformerFound = null;
        // An update from any member rechecks every member, not just the one whose state changed.
        foreach (Platformer platformer in currentPlatformers)
        {
            if (platformer == null)
                continue;

            if (IsValid(platformer))
            {
                // The base gets the first Collider2D under the platformer, as if that collider had
                // just entered.
                base.OnTriggerEnter2D(platformer.GetComponentInChildren<Collider2D>());
                platformerFound = platformer;
                // At most one platformer is hit per state update, even if several match.
                break;
            }
        }

        if (platformerFound != null)
        {
            // The removal waits until after the foreach, because changing a HashSet while
            // enumerating it throws InvalidOperationException.
            RemovePlatformer(platformerFound);
        }
    }

    private void RemovePlatformer(Platformer plat)
    {
        currentPlatformers.Remove(plat);
        plat.OnStateUpdated -= OnStateUpdated;
    }

    private bool IsValid(Platformer platformer)
    {
        // Case it has no platformer.
        if (platformer == null)
            return damageIfHasNoPlatformer;

        // Check if affects when grounded.
        if (!IsDamaged(platformer.IsGrounded(), ifGrounded))
            return false;

        // Check if affects when moving.
        if (!IsDamaged(platformer.IsMoving(), ifMoving))
            return false;

        // Check if affects with special platforms.
        bool isOnSpecialPlatform = false;
        foreach (Platform plat in specialPlatforms)
        {
            // Platforms are compared by reference. With an empty array the flag stays false, so
            // under DamageIfFalse every platformer passes this step.
            if (plat == platformer.currentPlatform)
            {
                isOnSpecialPlatform = true;
                break;
            }
        }
        if (!IsDamaged(isOnSpecialPlatform, ifOnSpecialPlatforms))
            return false;
        
        return true;
    }

    private bool IsDamaged(bool platformerState, AffectStyle howItAffects)
    {
        // For example, with DamageIfTrue a grounded platformer returns true, while an airborne one
        // breaks out of the switch and returns false.
        switch (howItAffects)
        {
            case AffectStyle.DamageIfTrue:
                if (platformerState)
                    return true;
                break;
            case AffectStyle.DamageIfFalse:
                if (!platformerState)
                    return true;
                break;
            case AffectStyle.Indifferent:
                return true;
            default:
                return true;
        }

        return false;
    }
}
