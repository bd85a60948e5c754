/*
 * Ramming enemy driven by a three-phase cycle in the physics step. After detecting the target it
 * stops, turns and waits chargeDelay; it then charges with one impulse; it then coasts for
 * postChargeDelay, braking near the end, before it can detect again. _delayCountPostCharge and
 * _delayCount hold the phase timers, and _chargeImpulse stores the direction taken when the target
 * was found. RamFeedback drives animation, sound and an event, and its Charging flag makes start
 * and stop feedback fire only on transitions.
 */
using UnityEngine;
using UnityEngine.Events;

public class AIA_FollowPlayer_Ram : AIA_FollowPlayer
{
    [Header("Ramming Logic")]
    public float chargeDelay = 1;
    public float chargeFirstDelayRandom;
    public float chargeDirectionRandomAngle;
    public float chargeInitialVelocity = 5;
    public float postChargeDelay = 1f;
    public float brakeDelay = 0;
    /// <summary>
    /// Set on the first charge delay, so the extra random delay is added once per instance.
    /// </summary>
    private bool gaveFirstDelay;

    [Space]
    public RamFeedback ramFeedback;
    [System.Serializable]
    public class RamFeedback
    {
        /// <summary>
        /// True between OnCharge and OnStopCharge.
        /// </summary>
        public bool Charging { get; protected set; }

        public Animator anim;
        public string chargingBool;
        public string foundTargetTrigger;
        public SoundEffect sfx_onCharge;
        public SoundEffect sfx_onStopCharge;
        public SoundEffect sfx_onFoundTarget;
        public UnityEvent onCharge;

        public void OnCharge(Transform where)
        {
            if (anim != null)
            {
                anim.SetBool(chargingBool, true);
            }
            if (sfx_onCharge != null)
            {
                sfx_onCharge.PlaySound(where);
            }

            Charging = true;
            onCharge.Invoke();
        }

        public void OnStopCharge(Transform where)
        {
            if (anim != null)
            {
                anim.SetBool(chargingBool, false);
            }
            if (sfx_onStopCharge != null)
            {
                sfx_onStopCharge.PlaySound(where);
            }
            Charging = false;
        }

        public void OnFoundTarget(Transform where)
        {
            if (anim != null)
            {
                anim.SetTrigger(foundTargetTrigger);
            }
            if (sfx_onFoundTarget != null)
            {
                sfx_onFoundTarget.PlaySound(where);
            }
        }
    }

    private float _delayCount = 0;
    private float _delayCountPostCharge = 0;
    private Vector2 _chargeImpulse;

    protected override void BehaviourFixedUpdate()
    {
        // Post-charge phase. Example with postChargeDelay 1 and brakeDelay 0.3: the body coasts
        // for about 0.7 s, then Brake is called with the remaining time.
        if (_delayCountPostCharge > 0)
        {
            _delayCountPostCharge -= Time.fixedDeltaTime;

            if (!Braking && _delayCountPostCharge < brakeDelay)
            {
                Brake(_delayCountPostCharge);
            }

            if (postChargeDelay > 0)
            {
                return;
            }
        }
        
        // Reached only after the post-charge phase, so the stop feedback fires once the charge is
        // over; the Charging check keeps it from repeating.
        FeedbackStopCharge();

        // Waiting phase: the charge happens on the step where the countdown crosses zero, using
        // the direction stored when the target was found.
        if (_delayCount > 0)
        {
            _delayCount -= Time.fixedDeltaTime;
            if (_delayCount <= 0)
            {
                Charge(GetNextImpulseDirection());
            }
            return;
        }


        if (IsDetecting())
        {
            // CompletelyStop runs on every detection step, before the body turns and starts the
            // charge.
            CompletelyStop();

            Vector2 distanceToPlayer = GetDistance();

            RotateTowardsFollowee(distanceToPlayer);
            if (needToRotateBeforeMoving && !IsRotatedTowardsPlayer(distanceToPlayer))
            {
                return;
            }

            StartCharge(distanceToPlayer);
        }
    }

    protected void StartCharge(Vector2 distanceToPlayer)
    {
        if (doesItRotate)
        {
            DirectlyRotateToPlayer();
        }

        FeedbackFoundTarget();

        if (chargeDelay > 0)
        {
            _delayCount = chargeDelay;

            if (!gaveFirstDelay)
            {
                _delayCount += Random.Range(0, chargeFirstDelayRandom);
                gaveFirstDelay = true;
            }

            // The target direction is captured here, so the delayed charge does not re-aim at the
            // target's later position.
            _chargeImpulse = distanceToPlayer;
        }
        else
        {
            _chargeImpulse = distanceToPlayer;
            Charge(GetNextImpulseDirection());
        }
    }

    protected virtual Vector2 GetNextImpulseDirection()
    {
        // The random angle lies within plus or minus half of chargeDirectionRandomAngle: 40 gives
        // a value between -20 and 20.
        return _chargeImpulse.Rotate(Random.Range(-chargeDirectionRandomAngle, chargeDirectionRandomAngle) * 0.5f);
    }

    protected void Charge(Vector2 impulseDirection)
    {
        FeedbackCharge();
        // Normalizing makes the impulse size equal chargeInitialVelocity no matter how far away
        // the target was.
        body.AddForce(impulseDirection.normalized * chargeInitialVelocity, ForceMode2D.Impulse);
        // Starts the coast phase handled at the top of BehaviourFixedUpdate.
        _delayCountPostCharge = postChargeDelay;
    }

    private void FeedbackCharge()
    {
        if (!ramFeedback.Charging)
        {
            ramFeedback.OnCharge(body.transform);
        }
    }

    private void FeedbackStopCharge()
    {
        if (ramFeedback.Charging)
        {
            ramFeedback.OnStopCharge(body.transform);
        }
    }

    private void FeedbackFoundTarget()
    {
        ramFeedback.OnFoundTarget(body.transform);
    }
}
