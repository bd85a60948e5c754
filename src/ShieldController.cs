/*
 * Turns a held directional force into a shield on the required HealthContainer, paid for with the
 * player's ammo. Every input path writes the private Force property. Its setter compares the value
 * with forceToShield, plays start or end feedback on changes, starts or stops the DepleteMoney
 * drain and pushes the parry flag and animator values. A block raised through OnParry costs a flat
 * amount plus a damage-scaled amount and may lock parrying for timeLockedAfterParry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(HealthContainer))]
public class ShieldController : MonoBehaviour
{
	HealthContainer health;

	public PlayerController player;

	[Header("Gameplay values")]
	public float forceToShield = .5f;
	private float _force;
	private float Force
	{
		get { return _force; }
		set
		{
			// While disabled, any write becomes zero; a write is skipped only when the component
			// is disabled and the force is already zero.
			if (!enabled && _force == 0) return;

			_force = enabled ? value : 0;

			bool shieldBefore = _shielding;
			// Comparing with the previous state makes start and end feedback play once per change
			// rather than on every write.
			_shielding = IsForceSufficient(_force);
			
			if (_shielding)
			{
				if (!shieldBefore) FeedbackOnStartParry();
				// The null check keeps a single drain running at a time.
				if (shieldingCost == null) shieldingCost = StartCoroutine(DepleteMoney());
			}
			else
			{
				if (shieldBefore) FeedbackOnEndParry();
				if (shieldingCost != null)
				{
					StopCoroutine(shieldingCost);
					shieldingCost = null;
				}
			}

			SetEffectsAndFeedbacks();
		}
	}

	void SetEffectsAndFeedbacks()
	{
		// Pushed on every write, even when the shield state is unchanged.
		health.SetParry(_shielding);

		animator.SetBool(readyBoolHash, _shielding);
		animator.SetFloat(forceFloatHash, _force);
	}

	bool _shielding;
	public bool IsDefending { get { return _shielding; } }

	
	public float timeLockedAfterParry = .5f;

	public bool locksPlayerOnParry;

	public float ammoCostPerSecond = 1;
	public float ammoCostPerDefenseOffset = 1;
	public float ammoCostPerDefenseDamageMultiplier = 1;

	[Header("Feedback")]
	public Animator animator;

	public string forceFloat = "Force";
	int forceFloatHash;
	public string readyBool = "Ready";
	int readyBoolHash;
	public string successTrigger = "Yes";
	int successTriggerHash;

	[Space]
	public Animator animatorBody;
	public string boolShield = "Shield";
	int boolShieldHash;
	public string triggerShielded = "Evade";
	int triggerShieldedHash;

	[Space]
	public SoundEffect sfx_onShield;
	public SoundEffect sfx_onFailNoMana;
	public SoundEffectLoop sfx_onShielding;

	[Space]
	public Vector2 screenShakeForce;
	public float screenShakeDuration;

	bool locked;

	Coroutine shieldingCost;

	private void Reset()
	{
		if (player == null)
			player = GetComponentInParent<PlayerController>();
	}

	private void Awake()
	{
		health = GetComponent<HealthContainer>();

		forceFloatHash = Animator.StringToHash(forceFloat);
		readyBoolHash = Animator.StringToHash(readyBool);
		successTriggerHash = Animator.StringToHash(successTrigger);
		triggerShieldedHash = Animator.StringToHash(triggerShielded);
		boolShieldHash = Animator.StringToHash(boolShield);
	}

	private void OnEnable()
	{
		health.OnParry += OnParriedOK;
		Force = 0;
	}
	private void OnDisable()
	{
		health.OnParry -= OnParriedOK;
		Force = 0;
	}

	void UnsetForce()
	{
		Force = 0;
	}

	float CalculateForce(Vector2 dir, float force)
	{
		if (force == 0 || !player.HasAmmo()) return 0;
		// Example: dir (0.6, 0.8) with up (0, 1) and force 1 gives 0.8, above the default 0.5, so
		// the shield raises. With no ammo the result is 0.
		return Mathf.Abs(Vector2.Dot(transform.up, dir) * force);
	}
	bool IsForceSufficient(float finalForce)
	{
		return finalForce > forceToShield;
	}
	public void SetDirectionalForce(Vector2 dir, float force)
	{
		Force = CalculateForce(dir, force);
	}
	public void SetFinalForce(float force)
	{
		if (player.HasAmmo())
		{
			Force = force;
		}
		else
		{
			Force = 0;
		}
	}
	public void SetParry(bool parrying)
	{
		if (parrying && player.HasAmmo())
		{
			// Trigger the force
			Force = forceToShield +1;
		}
		else
		{
			Force = 0;
		}
	}
	public void HoldParry()
	{
		if (player.HasAmmo())
		{
			// Hold the force
			Force = 1;
		}
		else
		{
			Force = 0;
		}
	}

	public bool IsParryLocked()
	{
		return locked;
	}
	/// <summary>
	/// Always drops the force and returns false.
	/// </summary>
	public bool ReleaseParry()
	{
		UnsetForce();
		return false;
	}

	IEnumerator DepleteMoney()
	{
		while (player != null)
		{
			// Drained per frame and scaled by deltaTime: at 1 per second and 60 fps, about 0.0167
			// is taken each frame.
			player.TakeAmmo(ammoCostPerSecond * Time.deltaTime);

			if (!player.HasAmmo())
			{
				// Lost all money, so no more parry for you
				shieldingCost = null;
				// Fields are set directly rather than through Force, so the setter's StopCoroutine
				// and normal end feedback do not run from inside this coroutine; the no-mana
				// feedback plays instead.
				_force = 0;
				_shielding = false;

				FeedbackOnEndParryNoMana();

				SetEffectsAndFeedbacks();

				yield break;
			}
			
			yield return new WaitForEndOfFrame();
		}
	}

	void OnParriedOK(HealthEffectType type, float amount, IHealthContainer container, HealthChanger origin)
	{
		if (locksPlayerOnParry)
		{
			locked = true;
		}

		if (Force > 0)
		{
			// Example: offset 1, damage 10 and multiplier 1 cost 11 ammo.
			player.TakeAmmo(ammoCostPerDefenseOffset + amount * ammoCostPerDefenseDamageMultiplier);
		}

		FeedbackOnParrySuccess();

		if (locksPlayerOnParry)
		{
			StartCoroutine(WaitForParryLock());
		}
	}
	IEnumerator WaitForParryLock()
	{
		yield return new WaitForSeconds(timeLockedAfterParry);
		locked = false;
	}




	void FeedbackOnStartParry()
	{
		animatorBody.SetBool(boolShieldHash, true);
		sfx_onShielding.BeginSound(transform);
	}
	void FeedbackOnEndParry()
	{
		animatorBody.SetBool(boolShieldHash, false);

		if (sfx_onShielding.IsPlaying) sfx_onShielding.EndSound(transform);
	}
	void FeedbackOnEndParryNoMana()
	{
		animatorBody.SetBool(boolShieldHash, false);

		sfx_onShielding.EndLoop(transform);
		sfx_onFailNoMana.PlaySound(transform);
	}
	void FeedbackOnParrySuccess()
	{
		// Screen shake only happens when a CameraMovement instance exists.
		if (CameraMovement.instance)
			CameraMovement.instance.ScreenShake(screenShakeForce, screenShakeDuration, Ease.OutCirc);

		animatorBody.SetTrigger(triggerShieldedHash);

		if (successTriggerHash != 0)
			animator.SetTrigger(successTriggerHash);

		sfx_onShield.PlaySound(transform);
	}
}
