/*
 * Relays a HealthChanger's OnHit and OnParried events to UnityEvents set in the inspector,
 * subscribing while enabled and unsubscribing when disabled. The damager and damaged arguments are
 * dropped.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(HealthChanger))]
public class HealthChangerEvents : MonoBehaviour {

	private HealthChanger changer;
	public UnityEvent eventOnHit;
	public UnityEvent eventOnParried;

	

	private void Awake()
	{
		changer = GetComponent<HealthChanger>();
	}

	private void OnEnable()
	{
		changer.OnHit += OnHit;
		changer.OnParried += OnParried;
	}

	private void OnDisable()
	{
		changer.OnHit -= OnHit;
		changer.OnParried -= OnParried;
	}

	private void OnParried(HealthChanger damager, IHealthContainer damaged)
	{
		eventOnParried.Invoke();
	}

	private void OnHit(HealthChanger damager, IHealthContainer damaged)
	{
		eventOnHit.Invoke();
	}
}
