/*
 * Requires a Rigidbody2D but adds nothing to the inherited single-move behaviour.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class AI_Single_AirDash : AI_SingleMove {
	#region Monobehaviour Events
	#endregion
}
