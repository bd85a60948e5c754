/*
 * Damages this object's own HealthContainer by a fixed amount when it touches a trigger or
 * collider on one of the chosen layers.
 */
using UnityEngine;
using System.Linq;


[RequireComponent(typeof(HealthContainer))]
public class DamageOnTrigger : MonoBehaviour 
{
	HealthContainer container;

	public LayerMask layer;

	public int damage = 1;

	void Awake()
	{
		container = GetComponent<HealthContainer>();
	}

	public void OnTriggerEnter2D(Collider2D collision)
	{
		if(layer.Contains(collision.gameObject.layer))
		{
			container.Change(damage, HealthEffectType.Damage, null);
		}
	}

	public void OnCollisionEnter2D(Collision2D collision)
	{
		// Collisions go through the same layer check as triggers.
		OnTriggerEnter2D(collision.collider);
	}
}
