/*
 * Pays out money when its HealthContainer dies by passing amount, the container and
 * forceMultiplier to MoneyManager from the OnDie event. Subclasses change the payout by overriding
 * GetMoney.
 */
using UnityEngine;

[RequireComponent(typeof(HealthContainer))]
public class MoneyDrop : MonoBehaviour
{
    /// <summary>
    /// Reset sets amount to initialMaxHealth times this, so 4 health gives 100.
    /// </summary>
    public static int HealthToMoneyConversion = 25;

    public int amount;
    public float forceMultiplier = 1;
    protected HealthContainer health;
    
    public void Awake()
    {
        health = GetComponent<HealthContainer>();
    }

    public void Reset()
    {
        // The editor can call Reset before Awake has run, so the container is fetched here if
        // needed.
        if (health == null)
        {
            health = GetComponent<HealthContainer>();
        }

        amount = health.initialMaxHealth * HealthToMoneyConversion;
    }
    
    void OnEnable()
    {
        health.OnDie += OnDie;
    }

    void OnDisable()
    {
        health.OnDie -= OnDie;
    }

    void OnDie(HealthEffectType type, IHealthContainer health)
    {
        GetMoney();
    }

    protected virtual void GetMoney()
    {
        MoneyManager moneyManager = PersistentSingleton<MoneyManager>.instance;
        moneyManager.InstanceMoney(amount, health, forceMultiplier);
    }
}
