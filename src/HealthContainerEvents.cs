/*
 * Exposes an IHealthContainer's events as UnityEvents for inspector wiring. Each health change is
 * sorted into heal, max-health change or damage (any other type). Every threshold entry is then
 * checked against current and max health. Each HealthAmountEvent fires at most once, since nothing
 * here resets its didEvent flag.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class HealthContainerEvents : MonoBehaviour {

	public UnityEvent OnTakeDamage;
	public UnityEvent OnHeal;
	public UnityEvent OnMaxHealthChange;
	public UnityEvent OnDie;

	public UnityEvent OnStartInvincible;
	public UnityEvent OnFinishInvincible;

	public UnityEvent OnParry;

	public HealthAmountEvent[] onLessThanEvents;
	
	private IHealthContainer _hc;

	private void Awake()
	{
		// The container must be on this same GameObject, because OnEnable uses _hc without a null
		// check.
		_hc = GetComponent<IHealthContainer>();
	}


	private void OnEnable()
	{
		_hc.OnDie += CallbackOnDie;
		_hc.OnHealthChange += CallbackOnHealthChange;
		_hc.OnParry += CallbackOnParry;
		_hc.OnStartInvincible += CallbackOnStartInvincible;
		_hc.OnFinishInvincible += CallbackOnFinishInvincible;
	}
	

	private void OnDisable()
	{
		_hc.OnDie -= CallbackOnDie;
		_hc.OnHealthChange -= CallbackOnHealthChange;
		_hc.OnParry -= CallbackOnParry;
		_hc.OnStartInvincible -= CallbackOnStartInvincible;
		_hc.OnFinishInvincible -= CallbackOnFinishInvincible;
	}

	private void CallbackOnDie(HealthEffectType type, IHealthContainer health)
	{
		OnDie.Invoke();
	}

	private void CallbackOnHealthChange(HealthEffectType type, float amount, IHealthContainer health, HealthChanger origin)
	{
		if (type == HealthEffectType.Heal)
		{
			OnHeal.Invoke();
		}
		else if (type == HealthEffectType.MaxHealthChange)
		{
			OnMaxHealthChange.Invoke();
		}
		else
		{
			OnTakeDamage.Invoke();
		}


		// Thresholds are checked after every change type, heals included; an entry that already
		// fired is skipped.
		if (onLessThanEvents != null)
		{
			foreach (var lessThanEvent in onLessThanEvents)
			{
				lessThanEvent.CheckAndDo(health.GetCurrentHealth(), health.GetMaxHealth());;
			}
		}
	}


	private void CallbackOnStartInvincible(IHealthContainer container)
	{
		OnStartInvincible.Invoke();
	}

	private void CallbackOnFinishInvincible(IHealthContainer container)
	{
		OnFinishInvincible.Invoke();
	}

	private void CallbackOnParry(HealthEffectType type, float amount, IHealthContainer health, HealthChanger origin)
	{
		OnParry.Invoke();
	}


	[Serializable]
	public class HealthAmountEvent
	{
		/// <summary>
		/// A private field, so it is not saved with the inspector values and starts false.
		/// </summary>
		private bool didEvent;
		public UnityEvent whenLessHp;
		public float happenOnLessThan;

		public KindOfAmount typeOfCheck;

		public enum KindOfAmount
		{
			Real_Amount, Ratio
		}

		public void CheckAndDo(float amountNow, float maxAmount)
		{
			if (didEvent) return;
			if (Check(amountNow, maxAmount))
			{
				DoEvent();
			}
		}

		bool Check(float amountNow, float maxAmount)
		{
			switch (typeOfCheck)
			{
				case KindOfAmount.Real_Amount:
					// For example, happenOnLessThan 3 and current health 2 fires the event.
					return amountNow < happenOnLessThan;
				case KindOfAmount.Ratio:
					// Ratio compares current over max: 3 of 10 health gives 0.3, which fires when
					// happenOnLessThan is 0.5.
					return amountNow / maxAmount < happenOnLessThan;
				default:
					return false;
			}
		}

		void DoEvent()
		{
			didEvent = true;
			whenLessHp.Invoke();
		}

	}
}
