/*
 * When a 2D trigger or collision begins while a sequence is playing, kills that sequence, which
 * runs its kill callback, and starts the opposite movement from the current pose.
 */
using DG.Tweening;
using UnityEngine;


public class MovementRotationInterruptOnCollision : MovementRotation
{
    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (movement != null && movement.IsPlaying())
        {
            movement.Kill();
            if (HasDoneMovement())
                ReturnToOriginalPosition();
            else
                DoTheMovement();
        }
    }

    public void OnCollisionEnter2D(Collision2D collision)
    {

        OnTriggerEnter2D(collision.collider);
    }
}
