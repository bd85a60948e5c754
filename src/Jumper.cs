/*
 * Lets a Rigidbody2D character aim at platforms and jump onto them along a DOTween path. UpdateAim
 * stores the aim direction and force, then AimForPlatforms casts a cone of rays. It confirms the
 * platform it hits by casting again toward that platform's raycast target, and it either stores a
 * raycast target and a jump target or clears both. JumpAttempt acts only while aiming with a jump
 * target: JumpTo hands the ground over via ChangeGround and tweens the local position, and the
 * tween's completion ends the move. Fluctuate makes the body non-kinematic and lets it drift until
 * CheckGround finds ground and StopFluctuating makes it kinematic again.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

[RequireComponent(typeof(Rigidbody2D))]
public class Jumper : Platformer {
	[Header("Search raycast setup")]
	public Transform raycastOrigin;
	/// <summary>
	/// Enumeration yields only 0 when angles is null or has at most one entry, so a lone nonzero
	/// angle is never used; for angles {0, 10, 20} with testSymmetricAngles it yields 0, 10, -10,
	/// 20, -20.
	/// </summary>
	[Serializable]public struct RaycastConeData:IEnumerable<float> {
		[Tooltip("The angles where the jumper should search for jumptargets. They should be in order of searching, ideally with 0 first.")]
		public float[] angles;
		public bool testSymmetricAngles;

		public IEnumerator<float> GetEnumerator () {
			if ( angles == null || angles.Length <= 1 ){
				yield return 0;
			} else {
				foreach( float angle in angles ) {
					yield return angle;
					if( testSymmetricAngles && angle != 0 ) {
						yield return -angle;
					}
				}
			}
		}

		/// <summary>
		/// Yields the same sequence as the generic enumerator, as boxed floats.
		/// </summary>
		IEnumerator IEnumerable.GetEnumerator () {
			if ( angles == null || angles.Length <= 1 ){
				yield return 0f;
			} else {
				foreach( float angle in angles ) {
					yield return angle;
					if( testSymmetricAngles && angle != 0 ) {
						yield return -angle;
					}
				}
			}
		}
	}
	public RaycastConeData whenNoTarget;
	public RaycastConeData whenHasTarget;

	public bool doesRotate;
	/// <summary>
	/// The stored target platform, its collider and the raycast target persist between aim updates,
	/// so AimForPlatforms can fall back to them when a new search fails.
	/// </summary>
	private Platform _targetPlatform;
	private Collider2D _targetPlatformCollider;
	private Transform _raycastTarget;
	private Transform _jumpTarget;
	/// <summary>
	/// Reusable holders filled by GetFreeTarget: _freeTarget for jump targets, _freeRaycastTarget
	/// for raycast targets.
	/// </summary>
	private Transform _freeTarget;
	private Transform _freeRaycastTarget;

	/// <summary>
	/// Hit point of the first cone ray, or zero when that ray hit nothing; only casts made with the
	/// feedback flag update it.
	/// </summary>
	private Vector2 _raycastBlock;
	private bool _isAiming;
	private bool _isJumpTargeted;
	private Vector2 _aimDir;
	private float _aimForce;
	private Vector2 _lastValidAimDirection;
	private Vector3 _translationDirection;
	protected Sequence _jumpSequence;

	private Rigidbody2D _rigidbody;
	private bool _isBoosted;

	[Header("Movement setup")]
	public Ease jumpEase = Ease.Linear;
	public float jumpSpeed = 10f;
	public float maxJumpDistance = 12f;
	public float maxJumpDistanceBoosted = 17f;
	public float whenToStartRotation = 0.2f;
	public float whenToFinishRotation = 0.8f;
	[SerializeField]
	private Vector2 _boxCastSize = Vector2.one;

	[Header("For jumping in reactive platforms")]
	public float mass = 5f;

	[Header("Fluctuate on ungrounded")]
	public float angularSpeed = 5f;
	public float translationSpeed = 5f;

	public event DelOnStateUpdatedTransformInfo OnChangeJumpTarget;

	public event DelOnStateUpdated OnStartBoost;
	public event DelOnStateUpdated OnEndBoost;
	public event DelOnStateUpdated OnUnsetJumpTarget;

	/// <summary>
	/// There is one reusable object per jumper and holder (the jump target's, the kept raycast
	/// target's), and each call moves it onto the given transform. Every transform returned for a
	/// holder is that same object and follows the most recent call.
	/// </summary>
	private Transform GetFreeTarget(Transform targetTransform, ref Transform holder) {
		// A null target returns before any holder object is created.
		if ( targetTransform == null ) {
			return null;
		}
		if( holder == null ) {
			GameObject freeTarget = new GameObject("FreeTarget_"+gameObject.name);
			holder = freeTarget.transform;
		}
		// Copying the parent as well as the pose makes the copy's local coordinates match the
		// target's.
		holder.parent = targetTransform.parent;
		holder.position = targetTransform.position;
		holder.rotation = targetTransform.rotation;
		holder.localScale = targetTransform.localScale;
		return holder;
	}

	public void StartBoost () {
		// Events fire only on a state change, so repeated StartBoost or StopBoost calls notify
		// once.
		if( !_isBoosted && OnStartBoost != null ) {
			OnStartBoost();
		}
		_isBoosted = true;
	}

	public void StopBoost () {
		if( _isBoosted && OnEndBoost != null ) {
			OnEndBoost();
		}
		_isBoosted = false;
	}

	public Vector2 AimDirection {
		get {
			return _aimDir;
		}
	}

	public Vector2 LastValidAimDirection {
		get {
			return _lastValidAimDirection;
		}
	}

	public Vector2 LastJumpDirection {
		get;
		private set;
	}

	public Vector2 ValidRaycastBlock {
		get {
			return _raycastBlock;
		}
	}

	public float AimForce {
		get {
			return _aimForce;
		}
	}

	public Transform RaycastTarget {
		get {
			return _raycastTarget;
		}
	}

	public Vector2 RaycastTargetDirection {
		get {
			// Needs a raycast target to be set.
			return _raycastTarget.position - raycastOrigin.position;
		}
	}

	public Vector3 RaycastOriginPosition {
		get {
			return raycastOrigin.position;
		}
	}

	protected override void Awake () {
		base.Awake();

		_rigidbody = GetComponent<Rigidbody2D>();
	}

	private void AimForPlatforms () {
		RaycastHit2D hit;
		// The cone is chosen by whether a target is already held.
		if ( _raycastTarget == null ) {
			hit = RaycastToAimMultiple(whenNoTarget);
		} else {
			hit = RaycastToAimMultiple(whenHasTarget);
		}
		Platform platform = FindPlatform(hit);
		Transform raycastTarget = FindRaycastTarget(platform,hit);
		Transform newRaycastTarget = ConfirmRaycastTarget(platform,raycastTarget,out hit);
		
		Collider2D targetCollider = hit.collider;
		// When the fresh search fails but a target is held, it is re-confirmed from the stored
		// platform and collider; the held target is already the reusable copy, so GetFreeTarget
		// below copies it onto itself.
		if( newRaycastTarget == null && _raycastTarget != null ) {
			// Fail to find a new target but already have one, go back to the old on to confirm.
			platform = _targetPlatform;
			targetCollider = _targetPlatformCollider;
			raycastTarget = _raycastTarget;
			newRaycastTarget = ConfirmRaycastTarget(platform,raycastTarget,out hit);
		}

		if( newRaycastTarget != null ) {
			Transform jumpTarget = FindJumpTarget(platform,hit);
			if( jumpTarget != null ) {
				SetRaycastTarget(platform,targetCollider,GetFreeTarget(raycastTarget,ref _freeRaycastTarget));
				SetJumpTarget(jumpTarget);
			} else {
				ResetRaycastTarget();
				ResetJumpTarget();
			}
		} else {
			ResetRaycastTarget();
			ResetJumpTarget();
		}
	}

	[ContextMenu("Fluctuate")]
	public void Fluctuate (bool setSpeed = false, float speedSet = 10f) {
		// An interrupted jump drifts along -up; otherwise the drift is along up. With
		// translationSpeed 5 and no override, velocity is up * 5.
		if ( IsMoving() ) {
			StopMoving();
			_translationDirection = -transform.up;
		} else {
			_translationDirection = transform.up;
		}
		if ( IsGrounded() ){
			RemoveFromGround();
		}
		StopAim();
		if ( _rigidbody.isKinematic ) {
			_rigidbody.isKinematic = false;
		}
		float speed = setSpeed ? speedSet : translationSpeed;
		_rigidbody.velocity = _translationDirection * speed;
		_rigidbody.angularVelocity = angularSpeed;
	}

	public void StopRigidbody () {
		_rigidbody.velocity = new Vector2(0,0);
		_rigidbody.angularVelocity = 0;
	}

	protected override bool CheckGround (RaycastHit2D hit) {
		// Landing on ground ends any fluctuation.
		if ( base.CheckGround(hit) ) {
			StopFluctuating();
			return true;
		} else {
			return false;
		}
	}

	public void StopFluctuating () {
		// Acts only on a non-kinematic body; zeroing the velocities keeps the body from carrying
		// drift into the next move.
		if ( !_rigidbody.isKinematic ) {
			_rigidbody.isKinematic = true;
			_rigidbody.velocity = Vector2.zero;
			_rigidbody.angularVelocity = 0;
		}
	}

	public void SetConeData (RaycastConeData whenNoTarget, RaycastConeData whenHasTarget) {
		this.whenNoTarget = whenNoTarget;
		this.whenHasTarget = whenHasTarget;
	}

	public Transform JumpTarget {
		get {
			return _jumpTarget;
		}
	}

	public bool IsJumpTargeted () {
		return _isJumpTargeted;
	}

	public void SetJumpTarget (Transform jumpTarget) {
		// FindJumpTarget in this class always returns the same reusable transform, so while a
		// target is held, later calls return here and OnChangeJumpTarget fires once per targeting
		// period.
		if ( jumpTarget == _jumpTarget || jumpTarget == null ) {
			return;
		}
		if ( OnChangeJumpTarget != null ) {
			OnChangeJumpTarget(jumpTarget);
		}
		_jumpTarget = jumpTarget;
		if ( !_isJumpTargeted ) {
			_isJumpTargeted = true;
			DispatchStateUpdated();
		}
	}

	private void ResetJumpTarget () {
		// OnUnsetJumpTarget fires on every call, even when no target was set; a state update is
		// dispatched only when the flag goes from true to false.
		if ( OnUnsetJumpTarget != null ) {
			OnUnsetJumpTarget();
		}
		_jumpTarget = null;

		if ( _isJumpTargeted ) {
			_isJumpTargeted = false;
			DispatchStateUpdated();
		}
	}

	public void SetRaycastTarget (Platform platform, Collider2D latestCollider, Transform raycastTarget ) {
		_targetPlatform = platform;
		_targetPlatformCollider = latestCollider;
		_raycastTarget = raycastTarget;
	}

	public void ResetRaycastTarget () {
		_targetPlatform = null;
		_targetPlatformCollider = null;
		_raycastTarget = null;
	}

	/// <summary>
	/// Casts toward the raycast target and follows whatever raycast target the same platform
	/// reports until the aimed target and the reported one match. For example, aiming at A with B
	/// reported leads to a cast at B; if B is reported again, B is returned. On return, hit holds
	/// the last cast.
	/// </summary>
	private Transform ConfirmRaycastTarget (Platform platform, Transform raycastTarget, out RaycastHit2D hit) {
		if ( raycastTarget == null || platform == null ) {
			hit = EMPTY_RAYCAST;
			return null;
		}
		hit = RaycastToTargetConfirm(raycastTarget);
		Platform confirmedPlatform = FindPlatform(hit);
		if ( platform != confirmedPlatform ) {
			return null;
		}
		Transform confirmedRaycastTarget = FindRaycastTarget(confirmedPlatform,hit);
		if ( confirmedRaycastTarget == null ) {
			return null;
		}
		while ( raycastTarget != confirmedRaycastTarget ) {
			raycastTarget = confirmedRaycastTarget;
			hit = RaycastToTargetConfirm(confirmedRaycastTarget);
			confirmedPlatform = FindPlatform(hit);
			if ( platform != confirmedPlatform ) {
				return null;
			}
			confirmedRaycastTarget = FindRaycastTarget(confirmedPlatform,hit);
			if ( confirmedRaycastTarget == null ) {
				return null;
			}
		}
		return confirmedRaycastTarget;
	}

	private Platform FindPlatform (RaycastHit2D hit) {
		// Hits at zero distance are rejected, and a PlatformCollider can veto a hit; colliders
		// without one pass. The platform is taken from the collider or its parents.
		if ( hit.collider == null || hit.distance <= 0 ) {
			return null;
		}
		PlatformCollider colliderHit = hit.collider.GetComponent<PlatformCollider>();
		if ( colliderHit != null && !colliderHit.ValidateHit(hit) ) {
			return null;
		}
		return hit.collider.GetComponentInParent<Platform>();
	}

	private Transform FindRaycastTarget (Platform platform, RaycastHit2D hit) {
		if ( platform == null ) {
			return null;
		}
		return platform.GetRaycastTarget(hit);
	}

	protected virtual Transform FindJumpTarget (Platform platform, RaycastHit2D hit) {
		if ( platform == null ) {
			return null;
		}
		// Returns the reusable copy, not the platform's own transform.
		return GetFreeTarget(platform.GetJumpTarget(hit),ref _freeTarget);
	}

	public float GetMaximumDistance () {
		return _isBoosted ? maxJumpDistanceBoosted : maxJumpDistance;
	}

	private RaycastHit2D RaycastToTargetConfirm (Transform target) {
		float maxRaycastDist = GetMaximumDistance();
		// The ray starts one unit along the direction with length max - 1, so it reaches the
		// maximum distance from the origin. At a maximum of 12, it starts 1 unit out and casts 11.
		Vector3 directionToTarget = target.position - raycastOrigin.position;
		RaycastHit2D hit = RaycastPlatforms(
			raycastOrigin.position + directionToTarget.normalized,
			directionToTarget,
			maxRaycastDist-1);
		if( HitHasPlatformLayer(hit) ) {
			return hit;
		}

		return EMPTY_RAYCAST;
	}

	private RaycastHit2D RaycastToAim () {
		return SingleRaycastThenBoxCast(_aimDir, true);
	}

	private RaycastHit2D RaycastToAimMultiple (RaycastConeData coneData) {
		bool first = true;
		foreach( float angle in coneData ) {
			// Cone angles scale with the aim force: angle 10 at force 0.5 rotates the aim by 5
			// degrees.
			Vector2 dir = (Quaternion.AngleAxis(angle * _aimForce, Vector3.forward) * _aimDir);

			// The first direction is always cast and records feedback; later ones are cast only if
			// within 90 degrees of the jumper's up. The first hit with a collider and positive
			// distance wins.
			if( first || Vector2.Angle(transform.up, dir) <= 90 ) {
				RaycastHit2D hit = SingleRaycastThenBoxCast(dir,first);
				if ( hit.collider != null && hit.distance > 0 ) {
					return hit;
				}
			}
			first = false;
		}
		return EMPTY_RAYCAST;
	}

	private RaycastHit2D SingleRaycast (Vector2 dir,bool setRaycastFeedback = false) {
		
		float maxRaycastDist = GetMaximumDistance();
		// The start is offset by dir itself, so it lies one unit out only when dir has unit
		// length.
		RaycastHit2D hit = RaycastPlatforms(
			raycastOrigin.position + (Vector3)dir,
			dir,
			maxRaycastDist-1
		);
		if(setRaycastFeedback) {
			if( hit.collider != null ) {
				_raycastBlock = hit.point;
			} else {
				_raycastBlock = Vector2.zero;
			}
		}
		return hit;
	}
	private void DebugDrawBounds ( Bounds bounds, Color color, float duration ){
		Vector3 extent = bounds.size*0.5f;
		Vector3 extent2 = new Vector3(-extent.x,extent.y,extent.z);

		// Draws the two diagonals of the bounds' XY rectangle.
		Debug.DrawLine ( bounds.center-extent, bounds.center+extent, color, duration );
		Debug.DrawLine ( bounds.center-extent2, bounds.center+extent2, color, duration );
	}

	private RaycastHit2D SingleRaycastThenBoxCast (Vector2 dir, bool shouldTellRaycastFeedback = false) {

		RaycastHit2D hit = SingleRaycast(dir,shouldTellRaycastFeedback);
		// A direct platform hit wins; otherwise a box cast is used as a fallback, ignoring the
		// collider of the currently held platform.
		if( HitHasPlatformLayer(hit) ) {
			return hit;
		}
		RaycastHit2D boxcasted = BoxCastBasedOnRaycastPlatforms(hit,dir,raycastOrigin,_boxCastSize,GetMaximumDistance(),true,false);
		if ( HitHasPlatformLayer(boxcasted) && boxcasted.collider != _targetPlatformCollider ) {
			Vector2 altDir = (boxcasted.point - (Vector2)raycastOrigin.position).normalized;
			// Check if boxcast detected a different and behind platform. Then there's a higher up terrain in the direction, a no-go.
			if ( IsGrounded() && Vector2.Angle(altDir, raycastOrigin.up) > 90 ) {
				return EMPTY_RAYCAST;
			}
			// A second ray is cast straight at the box-cast point, without updating feedback, and
			// only a platform-layer hit on another collider is accepted.
			hit = SingleRaycast(altDir);

			if ( HitHasPlatformLayer(hit) && hit.collider != _targetPlatformCollider ) {
				return hit;
			} else {
				return EMPTY_RAYCAST;
			}
		} else {
			return EMPTY_RAYCAST;
		}
	}

	public bool IsAiming () {
		return _isAiming;
	}

	public void StartAim (Vector2 direction, float force) {
		// Ignored while already aiming or mid-jump; the state update goes out before the first aim
		// search runs.
		if ( IsAiming() || IsMoving() ) {
			return;
		}
		_isAiming = true;
		DispatchStateUpdated();
		UpdateAim(direction,force);
	}

	public void StopAim () {
		if ( !IsAiming() ) {
			return;
		}
		_isAiming = false;
		// Clearing the aim also clears both targets, which fires OnUnsetJumpTarget.
		_aimDir = Vector2.zero;
		_aimForce = 0;
		DispatchStateUpdated();
		ResetJumpTarget();
		ResetRaycastTarget();
	}

	public void UpdateAim (Vector2 direction, float force ) {
		_aimDir = direction;
		_aimForce = force;
		AimForPlatforms();
	}

	public bool JumpAttempt (Vector2 direction, float force) {
		if ( !IsAiming() ){
			return false;
		}
		// A jump needs a target found by an earlier aim update; without one, aiming ends and
		// nothing moves.
		if ( _jumpTarget == null ) {
			StopAim();
			return false;
		}
		// Re-aims with the final input. If that finds nothing, _jumpTarget becomes null and JumpTo
		// returns without moving.
		UpdateAim(direction,force);
		_lastValidAimDirection = AimDirection;
		JumpTo(_jumpTarget,_targetPlatform);
		StopAim();
		return true;
	}

	protected virtual void JumpTo(Transform jumpTarget, Platform platform) {

		// The check uses the stored field, not the parameter.
		if( _jumpTarget == null ){
			return;
		}
		LastJumpDirection = (jumpTarget.transform.position - transform.position).normalized;
		StopFluctuating();
		// If is jumping from reactive platform it should apply seesaw force
		if( currentReactivePlatform != null && !currentReactivePlatform.Equals(null) ) {
			currentReactivePlatform.ApplyForce(-LastJumpDirection * mass, _rigidbody.worldCenterOfMass);
		}
		RemoveFromGround();
		SetMovingState(true);
		ChangeGround(platform,jumpTarget.parent);

		// The tween uses the target's local pose, with jumpTarget.parent given to ChangeGround as
		// the new ground.
		TweenJumpTo(jumpTarget.localPosition,jumpTarget.localRotation.eulerAngles, jumpTarget.position - transform.position);
	}
	protected virtual void TweenJumpTo (Vector3 toLocalPosition, Vector3 toLocalRotation, Vector3 distance) {
		// Duration is the local distance over speed: 6 units at speed 10 gives 0.6 s. The jumper
		// first faces along the world travel vector.
		float duration = Vector2.Distance(transform.localPosition,toLocalPosition) / jumpSpeed;
		transform.rotation = Quaternion.FromToRotation(Vector3.up,distance);
		
		_jumpSequence = DOTween.Sequence();
		_jumpSequence.Insert(
			0,
			transform.DOLocalMove(toLocalPosition, duration)
				.SetUpdate(UpdateType.Fixed)
				.SetEase( Ease.Linear )
				.OnComplete( ()=>{
					// Completion snaps the rotation to the target's rotation, then ends the move.
					transform.localRotation = Quaternion.Euler(toLocalRotation);
					OnCompleteJump();
				})
		);
		if( doesRotate ) {
			// With values 0.2 and 0.8 on a 0.6 s jump, the extra 180-degree local spin starts at
			// 0.12 s and lasts 0.36 s.
			Vector3 rotationEnd = new Vector3(0,0,180);
			_jumpSequence.Insert(
				whenToStartRotation*duration,
			 	transform.DOLocalRotate(
					rotationEnd,
					duration * (whenToFinishRotation-whenToStartRotation),
					RotateMode.LocalAxisAdd
				).SetEase(Ease.Linear)
			);
		}

		// jumpEase shapes the whole sequence, while the inner move tween stays linear.
		_jumpSequence.SetEase(jumpEase);
		
	}
	public override void StopMoving () {
		if( _jumpSequence != null ){
			// Killing without completing skips OnComplete, so an interrupted jump applies no
			// landing force and keeps its mid-jump rotation.
			_jumpSequence.Kill(false);
			_jumpSequence = null;
		}
		SetMovingState(false);
	}
	private void OnCompleteJump () {
		// Applies the landing push to the current reactive platform before the moving state is
		// cleared.
		if( currentReactivePlatform != null && !currentReactivePlatform.Equals(null) ) {
			currentReactivePlatform.ApplyForce(LastJumpDirection * mass, _rigidbody.worldCenterOfMass);
		}
		StopMoving();
	}
}
