/*
 * Pushes the rigidbody that owns any collider entering this trigger; colliders with no body are
 * ignored.
 */
using UnityEngine;

public class CircularImpulseOnTrigger : CircularImpulse
{
    private void OnTriggerEnter2D(Collider2D collision)
    {
        ImpulseOnRB(collision.GetComponentInParent<Rigidbody2D>());
    }
}
