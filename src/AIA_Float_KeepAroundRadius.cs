/*
 * Keeps a Rigidbody2D floating at a set distance from the target tracked by a CheckBounds, and
 * fires an attack once the body has stayed inside a distance band long enough. In each physics
 * step where the checker reports InBounds, GetForce pushes the body toward the point radiusTarget
 * away from the target. Separately, a countdown runs only while the body is inside the band and
 * triggers the attack move when it expires.
 */
using UnityEngine;

[RequireComponent(typeof (Rigidbody2D))]
public class AIA_Float_KeepAroundRadius : MonoBehaviour
{
    public CheckBounds boundsChecker;

    public float radiusTarget;
    [Header("About the force applied")]
    public float forceMultipler;
    public float maxForce;
    public float minForce;

    [Header("About the distances and attacking")]
    public AI_SingleMove attack;
    public float timeToAttack;
    public float radiusMinToCount;
    public float radiusMaxToCount;
    public bool restartCounterWhenOutsideRadius;


    private Rigidbody2D rb;
    private float counter = 0;

    /// <summary>
    /// Editor callback that fills boundsChecker from the children when the component is added or
    /// reset.
    /// </summary>
    private void Reset()
    {
        boundsChecker = GetComponentInChildren<CheckBounds>();
    }

    void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        RestartCount();
    }

    void RestartCount()
    {
        counter = timeToAttack;
    }

    private void FixedUpdate()
    {
        if (boundsChecker.InBounds)
        {
            rb.AddForce(GetForce(boundsChecker.GetTargetPosition()));
        }

        float currentDistance = boundsChecker.DistanceVector().magnitude;

        // The countdown runs only when an attack is assigned; the steering force above does not
        // depend on it.
        if (attack != null)
        {
            if (currentDistance >= radiusMinToCount && currentDistance <= radiusMaxToCount)
            {
                counter -= Time.fixedDeltaTime;
                if (counter <= 0)
                {
                    attack.Activate(this, boundsChecker.Target);
                    RestartCount();
                }
            }
            else
            {
                if (restartCounterWhenOutsideRadius)
                {
                    RestartCount();
                }
            }
        }
    }

    Vector2 GetForce(Vector2 targetPos)
    {

        Vector2 transformPos = transform.position;

        Vector2 dirVec = targetPos - transformPos;

        // Point on the line from the target to this body, radiusTarget away from the target.
        // Example: target (0,0), body (10,0) and radiusTarget 5 give a corrector of (5,0) and a
        // correctorVec of (-5,0).
        Vector2 corrector = -(dirVec.normalized * radiusTarget) + targetPos;

        Vector2 correctorVec = corrector - transformPos;

        Vector2 toForce = correctorVec * forceMultipler;

        Debug.DrawLine(transformPos, corrector);

        float magnitude = toForce.magnitude;
        // Holds the force length between minForce and maxForce; a zero vector stays zero because
        // its normalized form is zero.
        if (magnitude > maxForce)
        {
            toForce = toForce.normalized * maxForce;
        }
        else if (magnitude < minForce)
        {
            toForce = toForce.normalized * minForce;
        }

        return toForce;
    }


}
