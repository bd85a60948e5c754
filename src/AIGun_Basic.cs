/*
 * Drives a Gun on each physics step. It picks or keeps a HealthContainer target, checks whether
 * that target is within maxDistanceAllStyles, aims according to aimStyle, and starts or stops
 * firing according to shootStyle once startShootingAfterSeconds have passed since enabling. The
 * order in FixedUpdate matters: target selection runs first so the distance check and aiming see
 * the newest target. inShootingDistance is computed once per step and read by both aiming and
 * shooting. Disabling the component stops any ongoing fire.
 */
using UnityEngine;

[RequireComponent(typeof(Gun))]
public class AIGun_Basic : AI_Agent
{
	public enum AimStyle
	{
		Lock,
		Lerp,
		Cannon // Never changes direction. Always aims where it's pointing.
	}

	public enum ShootStyle
	{
		Always,
		WhenHasTarget,
		MaxAimTargetAngle
	}

	public enum ChooseTargetStyle
	{
		FirstWithTag, // Finds one object with tag "Player" when no target.
		None
	}

	public enum ChangeTargetStyle
	{
		WhenTargetNull, // Changes target if the target is null!
		Never
	}

	public AimStyle aimStyle;

    [Space(1)]
	public ShootStyle shootStyle;
    /// <summary>
    /// Counted in fixed steps from OnEnable, so each re-enable restarts the wait; 0 lets shooting
    /// logic run on the first step.
    /// </summary>
    public float startShootingAfterSeconds;

	/// <summary>
	/// Fraction of the remaining gap the aim point covers each fixed step in Lerp style; e.g. with
	/// 0.2 and an aim 10 units from the target, it moves 2 units.
	/// </summary>
	public float lerpFactor = .2f;
	/// <summary>
	/// Degrees between the gun's aim direction and the direction to the target within which
	/// MaxAimTargetAngle style fires.
	/// </summary>
	public float maxAngle = 30f;

	[Space(1)]
	public ChooseTargetStyle chooseTargetStyle;
	public ChangeTargetStyle changeTargetStyle;

	[Space(1)]
	public HealthContainer target;

	public float maxDistanceAllStyles = 6.75f;
	public string chooseTargetTag = "Player";

    private float secondsSinceEnabled;

	private Gun _gun;

	// When target within correct distance (depends on style)
	private bool inShootingDistance;

	protected override void Awake()
	{
		base.Awake();

		_gun = GetComponent<Gun>();
	}

	public void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawWireSphere(transform.position, maxDistanceAllStyles);
	}

    protected override void OnEnable()
    {
        base.OnEnable();

        secondsSinceEnabled = 0f;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        if (_gun.IsFiring())
        {
            _gun.StopFiring();
        }
    }

    private void FixedUpdate()
	{
		FixedUpdateChangeTarget();
	
		inShootingDistance = IsInDistance();

		FixedUpdateAim();

        // Time is added before the check; with a 0.05 s delay and 0.02 s steps, shooting logic
        // first runs on the third step (0.06 ≥ 0.05).
        secondsSinceEnabled += Time.fixedDeltaTime;
        if (secondsSinceEnabled >= startShootingAfterSeconds)
        {
		    FixedUpdateShoot();
        }
	}

	private void FixedUpdateAim()
	{
		// With no target, IsInDistance returns false, so this also keeps target from being read
		// while null; out of range, the aim stays where it was in every style.
		if (!inShootingDistance)
		{
			return;
		}

		switch (aimStyle)
		{
			case AimStyle.Lock:
				_gun.SetAim(target.GetTargetPosition());
				break;
			case AimStyle.Lerp:
				// Moves the current aim point part of the way each step; e.g. from (0,0) toward
				// (10,0) with 0.2 gives (2,0), then (3.6,0).
				_gun.SetAim(Vector2.Lerp(_gun.AimWorldPosition, target.GetTargetPosition(), lerpFactor));
				break;
			case AimStyle.Cannon:
				_gun.SetAim(transform.up, 1f);
				break;
		}
	}

	private void FixedUpdateShoot()
	{
		// Always style skips the range check; the other styles, with the target out of range or
		// missing, fall through to the else branch and stop firing.
		if (inShootingDistance || shootStyle == ShootStyle.Always)
		{
			switch (shootStyle)
			{
				case ShootStyle.Always:
					if (!_gun.IsFiring())
					{
						_gun.StartFiring();
					}
					break;
				case ShootStyle.WhenHasTarget:
					if (!_gun.IsFiring() && target != null)
					{
						_gun.StartFiring();
					}
					else if (_gun.IsFiring() && target == null)
					{
						_gun.StopFiring();
					}
					break;
				case ShootStyle.MaxAimTargetAngle:
					// Measures the angle between the aim direction and the vector from this object
					// to the target's aim point; e.g. with maxAngle 30, 25° starts firing and 35°
					// stops it.
					if (!_gun.IsFiring() && target != null && (Vector3.Angle(_gun.AimDirection, target.GetTargetPosition() - (Vector2)transform.position) <= maxAngle))
					{
						_gun.StartFiring();
					}
					else if (_gun.IsFiring() && (target == null || Vector3.Angle(_gun.AimDirection, target.GetTargetPosition() - (Vector2)transform.position) > maxAngle))
					{
						_gun.StopFiring();
					}
					break;
			}
		}
		else if (_gun.IsFiring())
		{
			_gun.StopFiring();
		}
	}

	/// <summary>
	/// Distance is measured between transform positions, not to GetTargetPosition.
	/// </summary>
	private bool IsInDistance()
	{
		if (target == null)
		{
			return false;
		}

        return GetDistance(target.transform) <= maxDistanceAllStyles;
	}

	private float GetDistance(Transform target)
	{
		return (target.position - transform.position).magnitude;
	}

	private void FixedUpdateChangeTarget()
	{
		switch (changeTargetStyle)
		{
			case ChangeTargetStyle.WhenTargetNull:
				// Unity's null check also treats a destroyed HealthContainer as null, so a
				// destroyed target is replaced here.
				if (target == null)
				{
					ChooseNewTarget();
				}
				break;
			case ChangeTargetStyle.Never:
				// Nothing. Stays target until object/componenet destroyed/disabled.
				break;
		}
	}

	private void ChooseNewTarget()
	{
		switch (chooseTargetStyle)
		{
			case ChooseTargetStyle.FirstWithTag:
				// If no object has the tag, target stays null and the search repeats on the next
				// step.
				var targetGameObject = GameObject.FindGameObjectWithTag(chooseTargetTag);
				if (targetGameObject != null)
				{
					target = targetGameObject.GetComponent<HealthContainer>();
				}
				break;
			case ChooseTargetStyle.None:
				// Nothing. Stays target until object/componenet destroyed/disabled.
				break;
		}
	}
}
