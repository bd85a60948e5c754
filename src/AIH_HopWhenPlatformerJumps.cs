/*
 * Makes an AI_Hopper hop toward a detected Jumper when that Jumper's grounded state flips. While
 * the CheckBounds reports a target inside, it listens to the Jumper's state updates. On a change
 * to grounded (with hopWhenGrounded) or to airborne (without it), it hops to the Jumper's
 * RaycastTarget position, or to its transform position when there is none. Leaving the bounds or
 * disabling the component unsubscribes.
 */
using UnityEngine;

public class AIH_HopWhenPlatformerJumps : AI_Hopper
{
	public CheckBounds checker;
	public bool hopWhenGrounded;

	private Jumper jumperTarget;

	private bool wasGrounded;

	protected override void OnEnable()
	{
		base.OnEnable();
		
		checker.OnInsideBounds += OnDetectPlayer;
		checker.OnOutsideBounds += OnUndetectPlayer;
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		
		checker.OnInsideBounds -= OnDetectPlayer;
		checker.OnOutsideBounds -= OnUndetectPlayer;

		OnUndetectPlayer();
	}

	private void OnDetectPlayer()
	{
		if (!enabled)
		{
			return;
		}

		// If added listener to error, no playerTag or no Jumper component in playerTag gameobject.
		if (checker.Target != null)
		{
			jumperTarget = checker.Target.GetComponent<Jumper>();
			jumperTarget.OnStateUpdated += OnPlatformerStateUpdated;

			// Seeds the previous state so the first update hops only on a real change.
			wasGrounded = jumperTarget.IsGrounded();
		}
	}

	private void OnUndetectPlayer()
	{
		// This also accounts for if on disable was called.
		if (jumperTarget != null)
		{
			jumperTarget.OnStateUpdated -= OnPlatformerStateUpdated;
		}
	}

	private void OnPlatformerStateUpdated()
	{
		// If spotted and detected player...
		if (checker.Target != null && jumperTarget != null)
		{
			bool nowIsGrounded = jumperTarget.IsGrounded();

			if (wasGrounded != nowIsGrounded)
			{
				if (nowIsGrounded == hopWhenGrounded)
				{
					if (jumperTarget.RaycastTarget != null)
					{
						hopperControl.HopOn(jumperTarget.RaycastTarget.position);
					}
					else
					{
						hopperControl.HopOn(jumperTarget.transform.position);
					}
				}
			}

			wasGrounded = nowIsGrounded;
		}
	}
}
