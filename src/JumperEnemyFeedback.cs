/*
 * Adds a jumping enemy's targeted-jump and aiming flags to the platformer animator feedback,
 * pushing them whenever the base reports a state update.
 */
using UnityEngine;

public class JumperEnemyFeedback : PlatformerFeedback {

	public string animatorBoolJumpingTargeted = "JumpingTargeted";
	public string animatorBoolAiming = "Aiming";

	protected int animParamJumpingTargeted;
	protected int animParamAiming;

	private JumperEnemy jumperEnemy;

	protected override void MakeParams()
	{
		// The cast gives null when platformer is not a JumperEnemy, and OnStateUpdated then sets
		// only the base parameters.
		jumperEnemy = this.platformer as JumperEnemy;

		base.MakeParams();

		animParamJumpingTargeted = Animator.StringToHash(animatorBoolJumpingTargeted);
		animParamAiming = Animator.StringToHash(animatorBoolAiming);
	}

	protected override void OnStateUpdated()
	{
		base.OnStateUpdated ();

		if (this.jumperEnemy != null) {
			// A zero hash is treated as no parameter and skipped.
			if (this.animParamJumpingTargeted != 0) {
				this.animator.SetBool (this.animParamJumpingTargeted, this.jumperEnemy.IsJumpTargeted());
			}
			if (this.animParamAiming != 0) {
				this.animator.SetBool (this.animParamAiming, this.jumperEnemy.IsAiming());
			}
		}
	}
}
