/*
 * Base for AI driving a Hopper on the same object, cached in Awake.
 */
using UnityEngine;
[RequireComponent (typeof (Hopper))]
public abstract class AI_Hopper : AI_Agent {
    protected Hopper hopperControl;

    protected override void Awake () {
        base.Awake ();
        hopperControl = GetComponent<Hopper> ();
    }
}
