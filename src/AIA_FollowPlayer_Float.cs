/*
 * Follow behaviour for floating enemies: while the target is detected, the body turns toward it
 * and, once allowed to move, gets a constant-size force toward it each physics step.
 */
using UnityEngine;

public class AIA_FollowPlayer_Float : AIA_FollowPlayer
{

    [Header("Floating logic")]
    public float _floatingVelocity = 1;

    protected override void BehaviourFixedUpdate()
    {
        if (IsDetecting())
        {
            Vector3 distanceToPlayer = GetDistance();

            RotateTowardsFollowee(distanceToPlayer);
            if (needToRotateBeforeMoving && !IsRotatedTowardsPlayer())
            {
                return;
            }

            FloatUpdate(distanceToPlayer);
        }
    }

    /// <summary>
    /// Uses the default continuous force mode, so velocity builds up over successive steps.
    /// </summary>
    protected void FloatUpdate(Vector3 distanceVector)
    {
        body.AddForce(distanceVector.normalized * _floatingVelocity);
    }
}
