/*
 * Mirrors HealthContainer state onto an Animator: a bool while invincible, a trigger on death and
 * a trigger on health change. Each string is hashed in Awake, and its event is subscribed only
 * when the hash is non-zero. OnDisable repeats the same tests, so subscriptions and removals stay
 * paired.
 */
using UnityEngine;

[RequireComponent(typeof(HealthContainer))]
public class HealthContainerFeedbackAnimator : MonoBehaviour {

	public Animator animator;
	public string invincibleBool;
	private int invicibleBoolHash;
	public string deathTrigger;
	private int deathTriggerHash;
	public string hurtTrigger;
	private int hurtTriggerHash;
	private HealthContainer health;
	public bool onlyHurtIfNotHealing = true;

	private void Awake()
	{
		health = GetComponent<HealthContainer>();
		invicibleBoolHash = Animator.StringToHash(invincibleBool);
		deathTriggerHash = Animator.StringToHash(deathTrigger);
		hurtTriggerHash = Animator.StringToHash(hurtTrigger);
	}

	private void OnEnable()
	{
		if (invicibleBoolHash != 0) health.OnStartInvincible += OnInvincibleStart;
		if (invicibleBoolHash != 0) health.OnFinishInvincible += OnFinishInvincible;
		if (deathTriggerHash != 0) health.OnDie += OnDie;
		if (hurtTriggerHash != 0) health.OnHealthChange += OnHealthChange;
	}

	private void OnDisable()
	{
		if (invicibleBoolHash != 0) health.OnStartInvincible -= OnInvincibleStart;
		if (invicibleBoolHash != 0) health.OnFinishInvincible -= OnFinishInvincible;
		if (deathTriggerHash != 0) health.OnDie -= OnDie;
		if (hurtTriggerHash != 0) health.OnHealthChange -= OnHealthChange;
	}

	private void OnHealthChange(HealthEffectType type, float amount, IHealthContainer health, HealthChanger origin)
	{
		// With onlyHurtIfNotHealing set, heals skip the hurt trigger. Every other type fires it,
		// max-health changes included.
		if(type == HealthEffectType.Heal && onlyHurtIfNotHealing) return;
		animator.SetTrigger(hurtTriggerHash);
	}

	private void OnDie(HealthEffectType type, IHealthContainer health)
	{
		animator.SetTrigger(deathTriggerHash);
	}

	private void OnFinishInvincible(IHealthContainer container)
	{
		// The bool is set by its name; the cached hash is used only to decide the subscription.
		animator.SetBool(invincibleBool, false);
	}

	private void OnInvincibleStart(IHealthContainer container)
	{
		animator.SetBool(invincibleBool, true);
	}
}
