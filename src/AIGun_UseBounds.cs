/*
 * Ties the Gun to a CheckBounds. Entering the bounds starts aiming and firing, optionally stopping
 * right away. With aimToTarget set, entering also starts a coroutine that re-aims at the bounds'
 * target after every physics step. Leaving the bounds stops firing and that coroutine. Event
 * subscriptions are added on enable and removed on disable.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Gun))]
public class AIGun_UseBounds : AI_Agent
{
	private Gun gun;
	[Header("About the bounds")]
	public CheckBounds bounds;
	public bool aimToTarget;
	public bool beginAndImmediatelyStopShooting;

	private Coroutine aiming;

	protected override void Awake()
	{
		gun = GetComponent<Gun>();
		base.Awake();
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		if (bounds)
		{
			bounds.OnInsideBounds += OnInsideBounds;
			bounds.OnOutsideBounds += OnOutsideBounds;
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		if (bounds)
		{
			bounds.OnInsideBounds -= OnInsideBounds;
			bounds.OnOutsideBounds -= OnOutsideBounds;
		}

		if (aiming != null)
		{
			// Setting enabled to false does not stop a MonoBehaviour's coroutines, so without this
			// the aiming loop would keep running.
			StopCoroutine(aiming);
		}
	}

	private void OnInsideBounds()
	{
		gun.StartAiming();
		gun.StartFiring();

		if (beginAndImmediatelyStopShooting)
		{
			gun.StopFiringAndAiming(true);
		}

		if (aimToTarget)
		{
			aiming = StartCoroutine(AimRoutine());
		}
	}

	private void OnOutsideBounds()
	{
		gun.StopFiringAndAiming(false);

		if (aiming != null)
		{
			StopCoroutine(aiming);
		}
	}

	private IEnumerator AimRoutine()
	{
		while (true)
		{
			yield return new WaitForFixedUpdate();

			gun.SetAim(bounds.GetTargetPosition());
		}
	}
}
