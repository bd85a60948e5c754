/*
 * Picks jump aim directions that track a HealthContainer, found by tag when none is assigned.
 * GetNextAimDir takes the signed angle from this object's up axis to the target, clamps it into
 * the allowed range, and swings it by an offset that grows with the time since the jumper last
 * moved. Update adds to that time while the game is not paused, and any move resets it. Without a
 * followee, the AI stops and aims at the middle of the range.
 */
using UnityEngine;

public class AIJ_Follower : AIJ_Base
{
	[Header("Follow Player Setup")]
	public HealthContainer followee;

	private float _searchTime;
    private bool _currentSideRight = true;
    private bool _searchingUp = true;

	public string followTag = "Player";
	public float searchAngleSpeed = 5f;

	// Finds any instance with tag followTag...
	private void FindFollowee()
	{
		var instance = GameObject.FindGameObjectWithTag(followTag);

		if (instance != null)
		{
			// healthContainer targeted.
			followee = instance.GetComponentInChildren<HealthContainer>();
		}
	}

	protected override void Awake()
	{
		base.Awake();

		if (followee == null)
		{
			FindFollowee();
		}
	}

	protected override void OnJumperStateUpdated()
	{
		base.OnJumperStateUpdated();

		if (jumper.IsMoving())
		{
			ResetSearch();
		}
	}

	private void ResetSearch()
	{
		_searchTime = 0;
	}

	private void Update()
	{
        if (PersistentSingleton<GameManager>.instance != null && PersistentSingleton<GameManager>.instance.IsPaused())
        {
            return;
        }

		if (followee == null)
		{
			return;
		}

		// If can't see player...
		_searchTime += Time.deltaTime;
	}

	protected override Vector2 GetNextAimDir(float minAngle, float maxAngle)
	{
		if (followee == null)
		{
			StopAI();
			return AngleToDir((maxAngle + minAngle) / 2f);
		}

		Vector3 playerTargetDir = followee.GetTargetPosition() - (Vector2)transform.position;

		float angle = Vector2.Angle(transform.up, playerTargetDir);

		// A target on the right side gets a negative angle, matching AngleToDir, whose positive z
		// rotation turns up toward the left.
		if (Vector3.Dot(transform.right, playerTargetDir) >= 0)
		{
			// Making all signed angle.
			angle = -angle;
		}

		// A range past 180, like the default 0 to 360, holds a target on the right at 360 less its angle.
		if (angle < minAngle && angle + 360f <= maxAngle)
		{
			angle += 360f;
		}

		if (angle < minAngle)
		{
			// We just passed behind!
			_searchingUp = true;
            angle = minAngle;
		}
		else if (angle > maxAngle)
		{
			_searchingUp = false;
            angle = maxAngle;
		}
		else
		{
            // Inside the range, the swing direction flips on each call.
            _searchingUp = !_searchingUp;
		}

		float nextAngle = angle;
		nextAngle += _searchTime * searchAngleSpeed * (_searchingUp ? 1 : -1);

        if (nextAngle < minAngle || nextAngle > maxAngle)
        {
            // An offset that leaves the range is taken back, so the aim falls back to the clamped
            // angle; e.g. angle 80 in a range of 0 to 90 with offset 20 gives 100, then 80.
            nextAngle += _searchTime * searchAngleSpeed * (!_searchingUp ? 1 : -1);
        }

        if (nextAngle < minAngle || nextAngle > maxAngle)
        {
            ResetSearch();
            return AngleToDir((maxAngle + minAngle)/2f);
        }

		return AngleToDir(nextAngle);
	}
}
