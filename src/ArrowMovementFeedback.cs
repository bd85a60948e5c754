/*
 * Adds visual reactions to a moving arrow in each LateUpdate. The frame's position change is
 * projected onto the local right axis. A jump larger than distanceToKnock punches the shaker with
 * a DOTween rotation; a smaller move feeds its signed forward distance to the RotationAnimation.
 * The tumbler then tilts and spins by the signed angle between the jumper-to-arrow direction and
 * the jumper's aim, which is zero unless aiming at a target. Rotation from both sources is summed
 * in rotatedThisFrame, drives the particle factor and is cleared at the end of the frame.
 */
using UnityEngine;
using DG.Tweening;

public class ArrowMovementFeedback : MonoBehaviour
{
	[System.Serializable]
	class ShakeProperties
	{
		public Transform shaker;
		public int vibrato = 10;
		public float elasticity = 1;
		public Ease ease = Ease.OutQuad;
		[Space]
		public float duration;
		public Vector3 strength;
		Tweener tween;

		public void Shake(float multiplier)
		{
			// Completing a running punch fires its completion callback, which zeroes the shaker
			// rotation, so the new punch starts from rest.
			if (tween != null && tween.IsPlaying())
				EndShake();

			tween =
			shaker.
			DOPunchRotation(strength * multiplier, duration, vibrato, elasticity).
			SetRelative().
			SetEase(ease);

			// Both kill and complete snap back to identity, so an interrupted punch does not leave
			// the shaker tilted.
			tween.OnKill(BackToNatural);
			tween.OnComplete(BackToNatural);
		}

		public void BackToNatural()
		{
			shaker.localRotation = Quaternion.identity;
		}

		public void EndShake()
		{
			if (tween != null) tween.Complete();
			tween = null;
		}
	}

	[System.Serializable]
	class TumblingProperties
	{
		public Transform tumbler;

		private float lastFactor;

		[Space]
		public float maximumAngleDifference = 180;
		public float maximumTumblingAngle = 30;
		public float minimumRotatingAngle = 15;
		public float maximumSpeedRotation = 15;
		public AnimationCurve factorCurve = AnimationCurve.EaseInOut(0, 0, 1, 0.8f);

		public void Tumble(Vector2 directionToArrow, Vector2 aimingDirection, out float rotationApplied)
		{
			float difference;
			float factor;
			if (aimingDirection != Vector2.zero)
			{
				difference = AngleDifferenceWithDirection(directionToArrow, aimingDirection);
				// Maps the signed angle to -1..1: 90 degrees gives InverseLerp 0.75, then (0.75 -
				// 0.5) * 2 = 0.5. The curve then reshapes the magnitude and the sign is restored.
				factor = (Mathf.InverseLerp(-180, 180, difference) - 0.5f) * 2;
				factor = Mathf.Sign(factor) * factorCurve.Evaluate(Mathf.Abs(factor));
			}
			else
			{
				difference = 0;
				factor = 0;
			}

			// Set balanced rotation
			if (factor != lastFactor)
				tumbler.localRotation = Quaternion.Euler(0, 0, maximumTumblingAngle * -factor * tumbler.lossyScale.x);
			// lastFactor means the tilt above is rewritten only when the factor changes; the
			// lossyScale.x term flips the tilt for a mirrored arrow.
			lastFactor = factor;

			// Set rotation
			if (Mathf.Abs(difference) < minimumRotatingAngle)
			{
				// Errors under minimumRotatingAngle add no spin; with no aim the difference is 0,
				// so nothing spins.
				rotationApplied = 0;
			}
			else
			{
				rotationApplied = maximumSpeedRotation * factor;
			}
		}

		float AngleDifferenceWithDirection(Vector2 center, Vector2 with)
		{
			// Atan2 of the cross and dot products gives the signed angle from center to with, in
			// degrees within -180..180, positive counterclockwise.
			return Mathf.Atan2(center.x * with.y - center.y * with.x, center.x * with.x + center.y * with.y) * Mathf.Rad2Deg;
		}
	}

	[SerializeField] ShakeProperties shakeOnViolentPositionChange;
	[SerializeField] TumblingProperties tumblingOnAimError;
	[SerializeField] ParticleLoopVariableMinMax particleEffect;
	
	[SerializeField] float minRotationParticleEffect;
	[SerializeField] float maxRotationParticleEffect = 1;

	[SerializeField] Jumper jumper;

	private PlayerController player;

	public float distanceToKnock = 1;

	[SerializeField] float timeAfterEnablingWithoutTumble = .15f;
	private float noKnockCount;

	private Vector3 lastPosition;

	public RotationAnimation rotation;
	private float rotatedThisFrame;

	private void Reset()
	{
		jumper = GetComponentInParent<Jumper>();
	}
	private void Start()
	{
		player = PersistentSingleton<GameManager>.instance.GetPlayer();
		lastPosition = transform.position;
	}
	private void OnEnable()
	{
		lastPosition = transform.position;
		// Knocks are suppressed for a short time after enabling, so a position change right after
		// activation only rotates.
		noKnockCount = timeAfterEnablingWithoutTumble;
		particleEffect.Play();
	}
	private void OnDisable()
	{
		particleEffect.Stop();
	}

	public void LateUpdate()
	{
		Vector3 position = transform.position;

		SolveMovement(position - lastPosition);
		if (jumper.IsAiming() && jumper.IsJumpTargeted())
		{
			SolvePlayerAim(GetPlayerAim(), jumper.AimDirection);
		}
		else
		{
			SolvePlayerAim(GetPlayerAim(), Vector2.zero);
		}

		CalculateParticleBasedOnRotation();

		lastPosition = position;
		rotatedThisFrame = 0;

		if (noKnockCount > 0)
		{
			noKnockCount -= Time.deltaTime;
		}
	}

	Vector2 GetPlayerAim()
	{
		if (player != null && player.IsJumpPosValid())
		{
			return player.GetRecentJumpAim();
		}

		return Vector2.zero;
	}
	void SolvePlayerAim(Vector2 playerAim, Vector2 jumperAim)
	{
		tumblingOnAimError.Tumble(transform.position - jumper.raycastOrigin.position, jumperAim, out float rotationApplied);

		AnimateRotation(rotationApplied);
	}

	void SolveMovement(Vector3 delta)
	{
		// How much has this moved
		float magnitude = delta.magnitude;

		// How much in my forward
		Vector3 right = transform.right;
		// Example: a delta of (0.3, 0.4, 0) with right (1, 0, 0) has magnitude 0.5 but forward
		// 0.3. With distanceToKnock 1 this rotates by 0.3 instead of knocking. Mathf.Sign returns
		// 1 for zero.
		Vector3 deltaInForward = Vector3.Project(delta, right);
		float magnitudeInForward = deltaInForward.magnitude;

		// The sign of it
		float dotInForward = Vector3.Dot(deltaInForward, right);
		float signInForward = Mathf.Sign(dotInForward);

		// Is it the required to shake
		if (magnitude > distanceToKnock && CanKnock())
		{
			Knock(signInForward);
		}
		else if (DoesAnimateRotation())
		{
			AnimateRotation(magnitudeInForward * signInForward);
		}
	}

	bool CanKnock()
	{
		return noKnockCount <= 0;
	}
	void Knock(float sign)
	{
		// Tween To back
		if (rotation != null)
			rotation.BackToRestPosition();
		// Resets the rotation animation and the shaker before punching, because the relative punch
		// adds to whatever rotation is current.
		shakeOnViolentPositionChange.BackToNatural();

		// Knock it
		shakeOnViolentPositionChange.Shake(sign);
	}

	private bool DoesAnimateRotation()
	{ 
		return true;
	}
	void AnimateRotation(float amountWalked)
	{
		rotatedThisFrame += amountWalked;
		if (rotation != null)
			rotation.AddRotation(amountWalked);
	}

	void CalculateParticleBasedOnRotation()
	{
		if (particleEffect != null)
		{
			// InverseLerp clamps to 0..1: with min 0 and max 1, a frame total of -0.3 yields 0.3.
			particleEffect.SetFactor(Mathf.InverseLerp(minRotationParticleEffect, maxRotationParticleEffect, Mathf.Abs(rotatedThisFrame)));
		}
	}
}
