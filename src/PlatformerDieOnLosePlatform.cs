/*
 * Kills toDie instantly with InstantDeath when the sibling Platformer reports that its ground is
 * being destroyed; it subscribes only if toDie is assigned.
 */
using UnityEngine;

[RequireComponent(typeof(Platformer))]
public class PlatformerDieOnLosePlatform : MonoBehaviour {

    public HealthContainer toDie;
    Platformer platformer;

    void Awake()
    {
        platformer = GetComponent<Platformer>();
    }

    void OnEnable()
    {
        if (toDie != null)
            platformer.OnGroundBeingDestroyed += KillHealth;
    }

    void OnDisable()
    {
        platformer.OnGroundBeingDestroyed -= KillHealth;
    }

    public void KillHealth()
    {
        toDie.Die(HealthEffectType.InstantDeath);
    }

}
