/*
 * Runs a timed parry on the required HealthContainer and mirrors it on an Animator. A strong
 * enough directional release, or a button release, locks the controller and waits. It then opens a
 * parry window by setting the health's parry flag and listening to OnParry. If that event fires
 * inside the window, the parry succeeds; if the window closes first, it is a miss. Both paths
 * close the window and unlock after a cooldown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(HealthContainer))]
public class ParryController : MonoBehaviour
{
	HealthContainer health;

	public float timeToParry;

	[Header("Gameplay values")]
	public float forceToParry = .5f;
	public float timeToButtonParry = .5f;
	public float timeDuringParry = .5f;
	public float timeAfterParry = .5f;
	public float timeAfterError = 1f;

	[Header("Feedback")]
	public Animator animator;

	/// <summary>
	/// These names are hashed once in Awake, so changing them later has no effect.
	/// </summary>
	public string forceFloat = "Force";
	int forceFloatHash;
	public string readyBool = "Ready";
	int readyBoolHash;
	public string parryTrigger = "Parry";
	int parryTriggerHash;
	public string successTrigger = "Yes";
	int successTriggerHash;
	public string failureTrigger = "No";
	int failureTriggerHash;
	public string returnToNormalTrigger = "Return";
	int returnToNormalTriggerHash;

	bool locked;


	private void Awake()
	{
		health = GetComponent<HealthContainer>();

		forceFloatHash = Animator.StringToHash(forceFloat);
		readyBoolHash = Animator.StringToHash(readyBool);
		parryTriggerHash = Animator.StringToHash(parryTrigger);
		successTriggerHash = Animator.StringToHash(successTrigger);
		failureTriggerHash = Animator.StringToHash(failureTrigger);
		returnToNormalTriggerHash = Animator.StringToHash(returnToNormalTrigger);
	}

	/// <summary>
	/// Absolute projection of dir onto transform.up, scaled by force: dir (0, 1) with up (0, 1) and
	/// force 0.8 gives 0.8, and a perpendicular dir gives 0. The sign of the direction does not
	/// matter.
	/// </summary>
	public float CalculateForce(Vector2 dir, float force)
	{
		if (force == 0) return 0;
		return Mathf.Abs(Vector2.Dot(transform.up, dir) * force);
	}
	public bool IsForceSufficient(float finalForce)
	{
		// Strictly greater, so a force equal to forceToParry fails.
		return finalForce > forceToParry;
	}
	public bool IsParryLocked()
	{
		return locked;
	}
	/// <summary>
	/// Only previews readiness on the animator; it starts no parry.
	/// </summary>
	public void SetDirectionalForce(Vector2 dir, float force)
	{
		float finalForce = CalculateForce(dir, force);
		animator.SetBool(readyBoolHash, IsForceSufficient(finalForce));
		animator.SetFloat(forceFloatHash, finalForce);
	}
	public void SetFinalForce(float force)
	{
		animator.SetBool(readyBoolHash, IsForceSufficient(force));
		animator.SetFloat(forceFloatHash, force);
	}
	public void UnsetForce()
	{
		animator.SetBool(readyBoolHash, false);
		animator.SetFloat(forceFloatHash, 0);
	}
	public bool ReleaseParry(Vector2 dir, float force)
	{
		float finalForce = CalculateForce(dir, force);
		if (IsForceSufficient(finalForce))
		{
			// Parry just OK, wait to see it if works while waiting for parry mechanics to activate
			StartCoroutine(PreParry(false));
			return true;
		}
		else
		{
			animator.SetFloat(forceFloatHash, 0);
			return false;
		}
	}
	public bool ReleaseParry()
	{
		StartCoroutine(PreParry(true));
		return true;
	}

	/// <summary>
	/// Timeline: lock, wait timeToParry, and on the button path wait a further timeToButtonParry.
	/// Then open the window, fire the Parry trigger and start the window timer.
	/// </summary>
	IEnumerator PreParry(bool fromButton)
	{
		locked = true;

		// Wait for the parry mechanics to take place
		yield return new WaitForSeconds(timeToParry);

		// Parry just after pressing the button (only there)
		if (fromButton)
			yield return new WaitForSeconds(timeToButtonParry);

		AssignParry();

		FeedbackOnParry();
		StartCoroutine(WaitForParryError());
	}
	/// <summary>
	/// Assign and deassign are paired so the success handler is attached only while the window is
	/// open.
	/// </summary>
	void AssignParry()
	{
		health.SetParry(true);
		health.OnParry += CallbackParriedOK;
	}
	void DeassignParry()
	{
		health.SetParry(false);
		health.OnParry -= CallbackParriedOK;
	}
	/// <summary>
	/// If no parry lands within timeDuringParry, the window closes and the miss sequence runs.
	/// </summary>
	IEnumerator WaitForParryError()
	{
		// Wait to see if the parried happened
		yield return new WaitForSeconds(timeDuringParry);

		DeassignParry();
		StartCoroutine(ParryError());

	}
	/// <summary>
	/// Shows the miss, waits timeAfterError, returns the animator to normal, then unlocks.
	/// </summary>
	IEnumerator ParryError()
	{
		FeedbackOnMiss();
		yield return new WaitForSeconds(timeAfterError);
		FeedbackCancel();

		locked = false;
	}
	void CallbackParriedOK(HealthEffectType type, float amount, IHealthContainer health, HealthChanger origin)
	{
		FeedbackOnParrySuccess();

		// Stops the pending window timer so the miss sequence cannot follow a success; this also
		// stops any other coroutine running on this behaviour.
		StopAllCoroutines();

		DeassignParry();
		StartCoroutine(WaitAfterParrySuccess());
	}

	IEnumerator WaitAfterParrySuccess()
	{
		yield return new WaitForSeconds(timeAfterParry);
		FeedbackCancel();
		locked = false;
	}







	void FeedbackOnParry()
	{
		animator.SetTrigger(parryTriggerHash);
	}
	void FeedbackOnMiss()
	{
		animator.SetTrigger(failureTriggerHash);
	}
	void FeedbackOnParrySuccess()
	{
		animator.SetTrigger(successTriggerHash);
	}
	void FeedbackCancel()
	{
		animator.SetTrigger(returnToNormalTriggerHash);
		// Also zeroes the force so the animator does not keep the last charge level.
		animator.SetFloat(forceFloatHash, 0);
	}
}
