/*
 * Pushes the Rigidbody2D once at Start, directly away from the object found by targetTag, with an
 * impulse of magnitude impulseStrength.
 */
using UnityEngine;

[RequireComponent(typeof (Rigidbody2D))]
public class AIA_Float_AwayFromTarget : AI_Agent
{
    public float impulseStrength;
    private Rigidbody2D body;

    private Transform target;
    public string targetTag = "Player";
    

    

    void Start()
    {
        body = GetComponent<Rigidbody2D>();
        target = GameObject.FindWithTag(targetTag).transform;

        ApplyImpulse();
    }

    public void ApplyImpulse()
    {
        // If both positions coincide, the normalized vector is zero and no force results.
        Vector2 impulse = (target.position - transform.position).normalized * -impulseStrength;

        body.AddForce(impulse, ForceMode2D.Impulse);
    }
}
