/*
 * Shows a Jumper's aim on screen. While the jumper aims, LateUpdate places a marker along the aim
 * scaled by its force and draws the aim ray to the hit block or to full range. It also draws a
 * lock ray to the raycast target; when the jumper is not aiming, these are hidden. The jump-place
 * marker is shown and hidden by the jumper's jump-target events and follows the target during lock
 * updates. Either update can be switched off in LateUpdate and driven through the public methods
 * instead.
 */
using UnityEngine;

[RequireComponent(typeof(Jumper))]
public class JumperFeedback : MonoBehaviour {
	private Jumper _control;

	public Transform jumpPlaceFeedback;

	// ---------------------------------

	public FakeLineRenderer selectedRaycastTargetRay;
	public FakeLineRenderer aimRayFeedback;

	public Transform originOfLineFeedback; // Se for null assume que é a mesma posição do original
	/// <summary>
	/// Start of the lock line; when null, the raycast origin is used instead.
	/// </summary>
	public Transform originOfLockLineFeedback;

	public Transform aimPositionFeedback;


	// ------------------------

	// Os dois, quando verdadeiro, também atualizam dando LateUpdate
	public bool updateAimInUpdate = true;
	public bool updateLockInUpdate = true;

	// -------------------------
	public float jumpAimImageMaxDistance = 0.5f;

	//------------------------

	private void Awake() {
		// Subscribes once for the component's lifetime and starts with every marker hidden until
		// aiming or a jump target shows them.
		this._control = GetComponent<Jumper>();
		this._control.OnChangeJumpTarget += this.OnSetJumpTarget;
		this._control.OnUnsetJumpTarget += this.OnUnsetJumpTarget;

		DisableAimFeedback();
		DisableRaycastTargetFeedback();

		if (this.jumpPlaceFeedback != null) {
			this.jumpPlaceFeedback.gameObject.SetActive(false);
		}
	}

	private void OnUnsetJumpTarget() {
		if (this.jumpPlaceFeedback != null) {
			this.jumpPlaceFeedback.gameObject.SetActive(false);
		}
	}

	private void OnSetJumpTarget(Transform position) {
		if (this.jumpPlaceFeedback != null) {
			this.jumpPlaceFeedback.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Stopping aim hides the aim marker, the aim ray and the lock ray, but not the jump-place
	/// marker, which only the unset event hides.
	/// </summary>
	private void LateUpdate() {
		if (_control.IsAiming()) {
			if (updateLockInUpdate) UpdateLockFeedback();
			if (updateAimInUpdate) UpdateAimFeedback();

			EnableAimFeedback();
		}
		else {
			DisableAimFeedback();
			DisableRaycastTargetFeedback();
		}
	}

	//----------------------------

	private void DisableAimFeedback() {
		if (this.aimPositionFeedback != null) {
			this.aimPositionFeedback.gameObject.SetActive(false);
		}
		if (this.aimRayFeedback != null) {
			this.aimRayFeedback.gameObject.SetActive(false);
		}
	}

	private void EnableAimFeedback() {

		if (this.aimPositionFeedback != null) {
			this.aimPositionFeedback.gameObject.SetActive(true);
		}
		if (this.aimRayFeedback != null) {
			this.aimRayFeedback.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Runs both updates regardless of the two flags.
	/// </summary>
	public void UpdateAllFeedback() {
		this.UpdateAimFeedback();
		this.UpdateLockFeedback();
	}

	//----------------------------

	public void UpdateAimFeedback() {
		Vector3 originOfRaycastPosition = _control.RaycastOriginPosition;

		if (this.aimPositionFeedback != null) {
			// The marker's offset is direction × force × jumpAimImageMaxDistance. With AimForce 1,
			// AimDirection (1,0) and the default 0.5, it sits 0.5 units right of the raycast
			// origin.
			this.aimPositionFeedback.position = (Vector2)originOfRaycastPosition +
												this._control.AimDirection * this._control.AimForce *
														  jumpAimImageMaxDistance;
		}

		// The ray ends at ValidRaycastBlock unless that is the zero vector. Zero is treated here
		// as no valid block, and the ray is instead drawn the full GetMaximumDistance along
		// AimDirection.
		if (this.aimRayFeedback != null) {

			// 1. O início do Ray
			Vector3 originOfLine = (this.originOfLineFeedback != null) ? originOfLineFeedback.position : originOfRaycastPosition;

			// 2. Onde acaba o Ray
			if (this._control.ValidRaycastBlock != Vector2.zero) {
				this.aimRayFeedback.SetPosition(originOfLine, this._control.ValidRaycastBlock);
			}
			else { // Não tem ataque válido. Exibe o Ray até o seu final.
				this.aimRayFeedback.SetPosition(originOfLine, (Vector2)originOfRaycastPosition + this._control.AimDirection
																								* this._control
																									  .GetMaximumDistance());
			}
		}
	}

	public void UpdateLockFeedback() {

		// Feedback quando tem jump target
		if (this._control.IsJumpTargeted() && this.jumpPlaceFeedback != null) {

			// atualiza posição e rotação da imagem do target
			Transform target = this._control.JumpTarget;

			// Copies position and rotation on every update, so the marker tracks a moving target.
			this.jumpPlaceFeedback.transform.position = target.position;
			this.jumpPlaceFeedback.transform.rotation = target.rotation;
		}

		if (CheckIfRaycastTargetFeedbackShouldBeEnabled()) {
			this.UpdateRaycastTargetFeedback();
		}
	}


	//---------------------------------------

	private bool CheckIfRaycastTargetFeedbackShouldBeEnabled() {
		// Shows or hides the lock ray as a side effect, so UpdateLockFeedback also controls its
		// visibility.
		if (this._control.RaycastTarget == null) {
			DisableRaycastTargetFeedback();
			return false;
		}

		EnableRaycastTargetFeedback();
		return true;
	}

	private void DisableRaycastTargetFeedback() {
		// The activeSelf checks skip SetActive when the ray is already in the wanted state.
		if (this.selectedRaycastTargetRay != null && selectedRaycastTargetRay.gameObject.activeSelf) {
			this.selectedRaycastTargetRay.gameObject.SetActive(false);
		}
	}

	private void EnableRaycastTargetFeedback() {
		if (this.selectedRaycastTargetRay != null && !selectedRaycastTargetRay.gameObject.activeSelf) {
			this.selectedRaycastTargetRay.gameObject.SetActive(true);
		}
	}

	private void UpdateRaycastTargetFeedback() {
		// Ray que armou, direto pro alvo
		Transform target = this._control.RaycastTarget;

		if (this.selectedRaycastTargetRay != null) {

			Vector3 originOfLine = (this.originOfLockLineFeedback != null) ? originOfLockLineFeedback.position : this._control.RaycastOriginPosition;

			// The lock ray ends on the jump-place marker while it is visible, and otherwise on the
			// raycast target itself.
			Vector3 endOfLineSelectedTarget = (this.jumpPlaceFeedback != null && this.jumpPlaceFeedback.gameObject.activeSelf) ?
																this.jumpPlaceFeedback.position : target.position;

			this.selectedRaycastTargetRay.SetPosition(originOfLine, endOfLineSelectedTarget);
		}
	}
}
