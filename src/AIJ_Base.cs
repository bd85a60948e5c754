using UnityEngine;

/// <summary>
/// Base for jumping enemies; subclasses choose the jump angle between min and max for grounded or
/// airborne states.
/// </summary>
public abstract class AIJ_Base : AI_Agent
{
	protected JumperEnemy jumper;

	public float groundedMinAngle;
	public float groundedMaxAngle = 360f;

	public float floatingMinAngle;
	public float floatingMaxAngle = 360f;
	
	public bool debug;

	protected override void Awake()
	{
		base.Awake();

		// Needs a JumperEnemy on the same object, otherwise the subscriptions below throw.
		jumper = GetComponent<JumperEnemy>();

		// Not triggered when enabled!
		jumper.OnStateUpdated += OnJumperStateUpdated;
		// Triggered when enabled and after this component OnEnabled
		jumper.OnJumperPreUpdate += OnJumperPreUpdate;
	}

	public virtual void StartAI()
	{
		if (!enabled)
		{
			enabled = true;
		}
	}

	public virtual void StopAI()
	{
		if (enabled)
		{
			enabled = false;
		}
	}

	private void OnJumperPreUpdate()
	{
		if (!enabled)
		{
			return;
		}
		
		// A new aim is only chosen while standing still and without a set jump target.
		if (!jumper.IsMoving() && !jumper.IsJumpTargeted())
		{
			Vector2 aim = GetNextAimDir();
			
			if (debug)
			{
				Debug.DrawRay(transform.position, aim, Color.red, 3);
			}

			if (!jumper.IsAiming())
			{
				jumper.StartAim(aim);
			}
			else
			{
				jumper.UpdateAim(aim);
			}
		}
	}

	protected virtual void OnJumperStateUpdated()
	{
		if (jumper.IsMoving())
		{
			jumper.StopAim();
		}
	}

	private Vector2 GetNextAimDir()
	{
		if (jumper.IsGrounded())
		{
			return GetNextAimDir(groundedMinAngle, groundedMaxAngle);
		}
		else
		{
			return GetNextAimDir(floatingMinAngle, floatingMaxAngle);
		}
	}

	/// <summary>
	/// Implements the way this enemy behaves when selecting angle.
	/// </summary>
	protected abstract Vector2 GetNextAimDir(float minAngle, float maxAngle);

	/// <summary>
	/// Used in subclasses to obtain the direction from the given angle.
	/// </summary>
	public Vector2 AngleToDir(float angle)
	{
		// Angles are degrees counter-clockwise from this object's up axis; 90 gives its left side.
		return Quaternion.Euler(0, 0, angle) * transform.up;
	}
}
