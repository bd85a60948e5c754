/*
 * Adds a directional parry in front of the normal damage path. Unless the effect is
 * UnparriableDamage, a hit with a known origin has a direction measured by angle against the up of
 * healthContainerReference. A parried hit returns true and never reaches the base Change. Three
 * modes choose that direction: from the reference to the origin, the origin's up, or its reversed
 * up.
 */
using UnityEngine;

public class HealthContainerParryByPosition : HealthContainer
{
    public enum ParriesByWhat
    {
        AngleFromPosition,
        AngleFromChangerNormal,
        AngleFromChangerNormalInverted
    }

    [Header("Parries by position")]
    public Transform healthContainerReference;
    /// <summary>
    /// Cone half-angle in degrees. For example, with 45 and AngleFromPosition, an origin 30 degrees
    /// off up is parried when ifInAngleParry is true.
    /// </summary>
    public float angleDifferenceFromUp;
    public ParriesByWhat parriesBy = ParriesByWhat.AngleFromChangerNormalInverted;
    public bool ifInAngleParry = true;
    
    protected override void Reset()
    {
        base.Reset();

        // GetAngle reads this reference, so Reset defaults it to this object's own transform.
        healthContainerReference = transform;
    }

    public override bool Change(int amount, HealthEffectType type = HealthEffectType.Damage, HealthChanger origin = null)
    {
        // A hit parried here skips base Change completely, so OnParry is not raised, unlike
        // parries inside the base.
        if (type != HealthEffectType.UnparriableDamage && Parries(origin))
        {
            return true;
        }

        return base.Change(amount, type, origin);
    }

    private bool Parries(HealthChanger origin)
    {
        // A change with no origin is never parried by position.
        if (origin == null)
            return false;

        // The angle from Vector2.Angle is in degrees, from 0 to 180, measured against the
        // reference's up. A hit inside the cone is parried when ifInAngleParry is set, one
        // outside it when it is not.
        if (GetAngle(origin.transform) < angleDifferenceFromUp)
        {
            if (ifInAngleParry)
                return true;

            return false;
        }

        return !ifInAngleParry;
    }

    private float GetAngle(Transform damageOrigin)
    {
        Vector2 directionToCompare = GetWhatToCompareWith(damageOrigin);
        Debug.LogFormat("Angle was {1} to {2}:{0}", Vector2.Angle(healthContainerReference.up, directionToCompare), healthContainerReference.up, directionToCompare);
        return Vector2.Angle(healthContainerReference.up, directionToCompare);
    }

    private Vector2 GetWhatToCompareWith(Transform damageOrigin)
    {
        switch (parriesBy)
        {
            case ParriesByWhat.AngleFromPosition:
                // The Vector3 difference is converted to Vector2, which drops z.
                return damageOrigin.position - healthContainerReference.position;

            case ParriesByWhat.AngleFromChangerNormal:
                return damageOrigin.up;
            case ParriesByWhat.AngleFromChangerNormalInverted:
                return -damageOrigin.up;
            default:
                return -damageOrigin.up;
        }
    }
}
