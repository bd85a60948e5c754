/*
 * Plays the inherited effects at any collider on a chosen layer that enters this trigger.
 */
using UnityEngine;
using System.Linq;

public class VFXSystemOnTrigger : VFXSystem
{
	public LayerMask whatToPlayWith;

	public void OnTriggerEnter2D(Collider2D collision)
	{
		if(whatToPlayWith.Contains(collision.gameObject.layer))
		{
			Play(collision.transform);
		}
	}
}
