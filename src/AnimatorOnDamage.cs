/*
 * Plays an Animator trigger on every reported health change, whatever its type. The Animator and
 * the trigger hash are resolved once in Awake.
 */
using UnityEngine;

public class AnimatorOnDamage : HealthContainerFeedback, HealthContainerFeedback.HealthContainerDamageFeedback
{
	public Animator animator;

	int triggerHash;
	public string trigger = "Damage";

	protected override void Awake()
	{
		base.Awake();

		if(animator == null)
		{
			animator = GetComponent<Animator>();
		}

		// Because the name is hashed here, changing trigger after Awake has no effect.
		triggerHash = Animator.StringToHash(trigger);
	}

	public void OnHealthChange(HealthEffectType type, float amount, IHealthContainer health, HealthChanger origin)
	{
		animator.SetTrigger(triggerHash);
	}
}
