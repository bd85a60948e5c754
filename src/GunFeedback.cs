/*
 * Plays shot feedback for a Gun and keeps a transform pointed along its aim. On each shot it fires
 * the animator trigger, the VFX and the sound, each only if assigned, and LateUpdate sets the
 * rotation every frame.
 */
using UnityEngine;

[RequireComponent(typeof(Gun))]
public class GunFeedback : MonoBehaviour {

	private Gun gun;

	//--------------------

	[Header("Rotation to gun's direction")]
	public Transform transformToRotate;
	public float offsetZRotation;

	//--------------------

	[Header("Animations")]
	public Animator animator;
	public string shootTrigger = "Shoot";
	private int shootTriggerHash;

	//--------------------

	[Header("FX")]
	public VFX vfx;
	public SoundEffect sfx;

	//--------------


	private void Awake() {
		this.gun = GetComponent<Gun>();
		this.shootTriggerHash = Animator.StringToHash(this.shootTrigger);
	}

	public void OnEnable() {
		this.gun.OnShoot += this.OnShoot;
	}

	public void OnDisable() {
		this.gun.OnShoot -= this.OnShoot;
	}

	private void LateUpdate() {
		if (this.transformToRotate != null) {
			// Converts the aim vector to a Z angle: aim (0,1) gives 90 degrees, and
			// offsetZRotation is added on top.
			this.transformToRotate.rotation = Quaternion.Euler
			(0, 0,
				this.offsetZRotation + Mathf.Atan2(gun.AimDirection.y, gun.AimDirection.x) * Mathf.Rad2Deg
			);
		}
	}

	private void OnShoot(Gun gun) {
		if (this.animator != null) {
			this.animator.SetTrigger(shootTriggerHash);
		}
		if (this.vfx != null) {
			this.vfx.Play();
		}

		if (this.sfx != null) {
			this.sfx.PlaySound(transform);
		}
	}
}
