/*
 * Base for AI driving a Walker on the same object; SetWalkerMovement calls SetMovement only on an
 * actual change.
 */
using UnityEngine;

[RequireComponent (typeof (Walker))]
public class AI_Walker : AI_Agent {
    protected Walker walker;

    protected override void Awake () {
        walker = GetComponent<Walker> ();
    }

    protected virtual void SetWalkerMovement (Walker.Movement movement) {
        if (walker.movingState != movement) {
            walker.SetMovement(movement);
        }
    }
}
