/*
 * Moves a kinematic body toward the CheckBounds target using one shared velocity. On each physics
 * step while the bounds are in range, the velocity gains acceleration along the distance vector
 * and is kept between minVelocity and maxVelocity. The body then moves by that velocity, and
 * afterwards the velocity is damped toward zero. ApplyForce, Accelerate and Stop change the same
 * velocity.
 */
using UnityEngine;

/// <summary>
/// Will stop if the CheckBounds.InBounds is false.
/// </summary>
public class AIK_FollowPlayer : AI_Kinematic, IForceable2D
{
	public CheckBounds bounds;

	// 3 - 9 - 20
	public float minVelocity;
	public float maxVelocity;
	// 60 - 120 - 300
	public float acceleration;
	public float dampeningVelocity;

	[SerializeField, ReadOnly]
	private Vector2 velocity;

	public bool onlyDampIfTargetIsAlive = true;

	private void FixedUpdate()
	{
		if (CanFollow())
		{
			velocity += bounds.DistanceVector().normalized * acceleration * Time.deltaTime;
			ClampVelocity();
		}

		MoveFixedUpdate(velocity);

		if (WillDump())
		{
			DampVelocity();
		}
	}

	private bool WillDump()
	{
		return !onlyDampIfTargetIsAlive || (onlyDampIfTargetIsAlive & (bounds != null && bounds.Target != null));
	}

	private void DampVelocity()
	{
		// dampeningVelocity is the speed lost per second; e.g. 60 at a 0.02 s step removes 1.2, so
		// a speed of 0.5 becomes zero.
		float dampeningDelta = dampeningVelocity * Time.deltaTime;

		// No bounce.
		if (velocity.sqrMagnitude > dampeningDelta * dampeningDelta)
		{
			velocity -= velocity.normalized * dampeningDelta;
		}
		else
		{
			velocity = Vector2.zero;
		}
	}

	private void ClampVelocity()
	{
		if (velocity.sqrMagnitude < minVelocity * minVelocity)
		{
			// A zero velocity stays zero here, since Unity normalizes a zero vector to zero.
			velocity = velocity.normalized * minVelocity;
		}

		velocity = Vector2.ClampMagnitude(velocity, maxVelocity);
	}

	public void Stop()
	{
		velocity = Vector2.zero;
	}

	private bool CanFollow()
	{
		if (bounds == null)
		{
			return false;
		}

		return bounds.InBounds;
	}

	public void ApplyForce(Vector2 force, ForceMode2D mode = ForceMode2D.Impulse)
	{
		switch (mode)
		{
			case ForceMode2D.Force:
				velocity += force*Time.deltaTime;
				break;
			case ForceMode2D.Impulse:
				velocity += force;
				break;
		}

		ClampVelocity();
	}

	public void Accelerate(float offset)
	{
		maxVelocity += offset;
		velocity = bounds.DistanceVector().normalized * maxVelocity;
	}
}
