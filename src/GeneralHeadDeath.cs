/*
 * Moves a boss head into a dead pose each time its HealthContainer dies. On death it turns off
 * control, tweens theAliveHead to the next transform in deadHeads, then shows that dead head and
 * hides the live one. OnEnable subscribes, rotates the head back upright and turns control on
 * again. currentHead advances one slot per death.
 */
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(HealthContainer))]
public class GeneralHeadDeath : MonoBehaviour
{

	private HealthContainer health;

	public Transform theAliveHead;
	public Animator animator;
	public Transform[] deadHeads;
	public Switchable control;

	/// <summary>
	/// Index into deadHeads for the next death; GetCurrentPortalHead reads it and then increments
	/// it.
	/// </summary>
	public int currentHead;

	// TWEEN

	private Sequence tween;

	//-------------------------

	private void Awake() {
		this.health = GetComponent<HealthContainer>();
	}

	public void TeleportTo(Transform destination) {
		this.theAliveHead.position = destination.position;
		this.theAliveHead.rotation = destination.rotation;
	}

	private void OnEnable() {
		this.health.OnDie += this.BossDeath;

		if(theAliveHead.rotation != Quaternion.identity) {
			theAliveHead.DORotate(Vector3.zero, 0.5f);
		}

		control.TurnOn();
	}
	private void OnDisable() {
		this.health.OnDie -= this.BossDeath;
	}

	private void BossDeath(HealthEffectType type, IHealthContainer health) {

		// Completing the previous sequence runs its callback first, so the earlier dead head is
		// shown before the next move begins.
		if (tween != null) {
			tween.Complete();
		}

		control.TurnOff();

		Transform headToTeleport = this.GetCurrentPortalHead();

		// SetEase here applies to the sequence as a whole. The rotation keeps its own InCirc ease
		// and finishes at 0.5 seconds, inside the 1-second move.
		tween = DOTween.Sequence()
			.Insert(0, theAliveHead.DOMove(headToTeleport.position, 1))
			.SetEase(Ease.InQuad)
			.Insert(0, theAliveHead.DORotate(headToTeleport.rotation.eulerAngles, 0.5f)
				.SetEase(Ease.InCirc)
			)
			.OnComplete(
				AfterTweening(headToTeleport)
			);

		tween.Play();
	}

	private TweenCallback AfterTweening(Transform portalHead) {
		return new TweenCallback(() => {
			portalHead.gameObject.SetActive(true);
			theAliveHead.gameObject.SetActive(false);
		});
	}


	private Transform GetCurrentPortalHead() {
		Transform r = this.deadHeads[currentHead];
		currentHead++;

		return r;
	}
}
