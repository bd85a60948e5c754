/*
 * Sets an animator trigger whenever the HealthChangerFeedback base reports a hit or parry it is
 * set to react to.
 */
using UnityEngine;

public class HealthChangerFeedbackAnimator : HealthChangerFeedback
{
    public Animator animator;
    public string triggerOnHit = "Hit";

    private int triggerOnHitHash;


    public void Start()
    {
        // The string is hashed once here, so changing triggerOnHit later has no effect.
        triggerOnHitHash = Animator.StringToHash(triggerOnHit);
    }


    public override void OnHit(HealthChanger damager, IHealthContainer damaged)
    {
        animator.SetTrigger(triggerOnHitHash);
    }
}
