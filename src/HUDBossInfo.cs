/*
 * Shows one boss's health on a fill bar. SetBoss detaches any previous boss, subscribes to the new
 * one's health changes and turns the panel on. RemoveCurrentBoss empties the bar without a tween,
 * unsubscribes and turns the panel off.
 */
using UnityEngine;

public class HUDBossInfo : Switchable
{
	[Header("Boss HUD")]
	public HUDFillBar fillBar;

	private HealthContainer _currentBoss;
	public void SetBoss(HealthContainer bossHealth)
	{
		RemoveCurrentBoss();

		_currentBoss = bossHealth;
		_currentBoss.OnHealthChange += OnHealthChange;

		TurnOn();
	}

	public void RemoveCurrentBoss()
	{
		fillBar.SetRate(0, false);

		if (_currentBoss != null)
		{
			_currentBoss.OnHealthChange -= OnHealthChange;
			_currentBoss = null;
		}

		TurnOff();
	}

	public void ShowCurrentHealth()
	{
		// Needs a boss to be set. The casts keep the ratio fractional: 30 of 120 gives 0.25.
		fillBar.SetRate((float)_currentBoss.GetCurrentHealth() / (float)_currentBoss.GetMaxHealth(), tweens: true);
	}
	public void OnHealthChange(HealthEffectType type, float amount, IHealthContainer health, HealthChanger origin)
	{
		fillBar.SetRate((float)_currentBoss.GetCurrentHealth() / (float)_currentBoss.GetMaxHealth(), tweens: true);
	}
}
