/*
 * Enemy behaviour that moves relative to a tagged target for a set time and then hands control to
 * an attack move. Awake finds the target and a Rigidbody2D. OnEnable switches companion behaviours
 * on, resets the attack timer and the vertical travel budget, and can tween the body to line up
 * with ground found by a raycast. Update then steers the body through UpdateMove each frame until
 * the timer runs out, after which Attack is called.
 */
using DG.Tweening;
using UnityEngine;

public class AIA_AimToPlayerAndAttack : AI_Agent
{
    public LayerMask groundLayer;
    public bool aimToGroundOnEnable = false;
    /// <summary>
    /// Switched on in OnEnable and off in OnDisable, so these behaviours follow this component's
    /// active state.
    /// </summary>
    public Behaviour[] enabledTogether;

    public AI_SingleMove attack;

    public float velocity = 10f;
    public float timeToAttack = 5f;
    public float maxDistanceCoveredOnUpVector = 2f;
    public float idealDistance = 8;

    private Rigidbody2D body;
    private Transform target;
    public string targetTag = "Player";

    /// <summary>
    /// Counts down from timeToAttack and is reset on every enable.
    /// </summary>
    private float timeLeft = 0f;
    /// <summary>
    /// Total vertical travel since enable; once it reaches maxDistanceCoveredOnUpVector, the
    /// vertical velocity component is zeroed.
    /// </summary>
    private float distYCovered = 0f;

    protected override void Awake()
    {
        base.Awake();
        target = GameObject.FindWithTag(targetTag).transform;
        // Searches this object and its parents, so the AI can sit on a child of the moving body.
        body = GetComponentInParent<Rigidbody2D>();
        if (body == null)
        {
            Debug.LogError("AIA_AimToPlayerAndAttack in " + name + " needs a RigidBody2D in it or it's parents!");
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        if (enabledTogether != null)
        {
            foreach(var bh in enabledTogether)
            {
                bh.enabled = true;
            }
        }

        timeLeft = timeToAttack;
        distYCovered = 0f;

        if (aimToGroundOnEnable)
        {
            // Rotation must be unfrozen for the tween to turn the body; it is frozen again once
            // the body is aligned.
            body.freezeRotation = false;
            var hit = Physics2D.Raycast(transform.position, transform.up, 100f, groundLayer.value);
            // A floor normal of (0, 1) gives 90 + 90 = 180, which turns local up toward the
            // surface.
            // With no ground in reach the body keeps its orientation.
            float rotationZ = hit.collider != null ? Mathf.Atan2(hit.normal.y, hit.normal.x) * Mathf.Rad2Deg + 90f : transform.rotation.eulerAngles.z;

            if (rotationZ != transform.rotation.eulerAngles.z)
            {
                body.DORotate(rotationZ, 0.5f).OnComplete(() =>
                {
                    body.freezeRotation = true;
                });
            }
            else
            {
                body.freezeRotation = true;
            }
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if (enabledTogether != null)
        {
            foreach (var bh in enabledTogether)
            {
                bh.enabled = false;
            }
        }

    }

    void Update()
    {
        timeLeft -= Time.deltaTime;
        // Nothing here resets the timer once it reaches zero, so Attack runs every frame until the
        // next OnEnable.
        if (timeLeft <= 0)
        {
            Attack();
        }
        else
        {
            UpdateMove();
        }
    }

    void UpdateMove()
    {
        float dX = GetDistanceInAxis(target, transform.right);
        float dY = GetDistanceInAxis(target, transform.up);

        Vector2 dirVec = new Vector2(-dX, idealDistance - dY);

        dirVec.x = -dX;

        if (distYCovered < maxDistanceCoveredOnUpVector)
        {
            dirVec.y = idealDistance - dY;
        }
        else
        {
            dirVec.y = 0;
        }


        // Example with dX = 3, dY = 2, idealDistance = 8 and velocity = 10: (-3, 6) has length
        // about 6.7, so it is not clamped, and negation gives a local velocity of (3, -6).
        dirVec = -Vector2.ClampMagnitude(dirVec, velocity);

        distYCovered += Mathf.Abs(dirVec.y * Time.deltaTime);

        // dirVec is in the body's local axes; multiplying by the rotation turns it into a
        // world-space velocity.
        body.velocity = transform.rotation * dirVec;
    }
    
    void Attack()
    {
        attack.Activate(this, target);
    }
}
