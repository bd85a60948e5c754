/*
 * Applies the inherited radial impulse each time the object is enabled. It hits the listed bodies
 * and, optionally, every active Rigidbody2D on this object or its children, so a body in both sets
 * is pushed twice.
 */
using UnityEngine;

public class CircularImpulseOnEnable : CircularImpulse
{
    public bool getBodiesFromChildren = true;
    public Rigidbody2D[] bodies;

    void OnDrawGizmosSelected()
    {
        Color col = Color.red;
        float dist = 0;
        // Draws rings every 2 units, with alpha equal to strength divided by impulseStrength. With
        // division on, alpha is 1/dist, so rings 2 to 12 are drawn before alpha falls under 0.1.
        // Without division, alpha stays 1 and only the 100-unit limit stops the loop.
        while (col.a > 0 && dist < 100)
        {
            dist += 2f;
            float strength = CalcForce(impulseStrength, dist);
            col.a = Mathf.InverseLerp(0, impulseStrength, strength);
            Gizmos.color = col;
            Gizmos.DrawWireSphere(transform.position, dist);

            if (col.a < 0.1f)
            {
                col.a = 0;
            }
        }
        Gizmos.color = Color.white;
    }

    void OnEnable()
    {
        foreach(Rigidbody2D body in bodies)
        {
            ImpulseOnRB(body);
        }

        if (getBodiesFromChildren)
        {
            Rigidbody2D[] bodyDescendants = GetComponentsInChildren<Rigidbody2D>();
            foreach (Rigidbody2D body in bodyDescendants)
            {
                ImpulseOnRB(body);
            }
        }
    }
}
