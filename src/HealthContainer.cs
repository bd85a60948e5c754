/*
 * Holds integer health with a maximum and sends every change through Change. Change filters by
 * accepted effect types, applies parry and invincibility, raises OnHealthChange and calls Die when
 * health reaches zero. Invincibility comes from either a timer counted down in Update or a
 * separate permanent flag. Die runs its effects, raises OnDie and destroys objects only once,
 * guarded by IsDead. Each enabled container is listed in the static allHealthContainers from
 * OnEnable until OnDisable. SetState and the max-health helpers set the maximum first, then turn
 * the remaining difference into a heal or damage call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class HealthContainer : MonoBehaviour, IHealthContainer
{
    public static bool IsHealing(HealthEffectType type, float amount)
    {
        // Zero or negative amounts count as healing for any type; for example, Damage with amount
        // 0 returns true.
        return type == HealthEffectType.Heal || type == HealthEffectType.MaxHealthChange || amount <= 0;
    }
    
    /// <summary>
    /// Shared by all containers. Each container keeps its own node, so removal does not search the
    /// list.
    /// </summary>
    public static LinkedList<IHealthContainer> allHealthContainers = new LinkedList<IHealthContainer>();

    [Header("Gameplay")]
    public int initialMaxHealth = 4;
    public int initialHealth = 4;
    public Collider2D _collider;
    /// <summary>
    /// An empty array accepts every type. Otherwise any type not listed is refused in Change and
    /// reported through OnParry.
    /// </summary>
    public HealthEffectType[] onlyAcceptedEffects;
    public float hurtInvencibilityTime;
    public bool parrying;
    public bool isAlly;
    /// <summary>
    /// Die sets this, and Change clears it whenever an accepted change leaves health above zero.
    /// </summary>
    public bool IsDead { get; private set; }

    public bool destroySelfOnDie = true;
    public GameObject[] destroyOnDie;
    
    [Header("Audio")]
    public SoundEffect sfxOnHit;
    public SoundEffect sfxOnHeal;
    public SoundEffect sfxOnDie;

    [Header("Graphic Feedback")]
    public InstantiatePrefabsHelper instantiateAfterDeath;
    public VFXManager.VFXType onDieParticles;

    private LinkedListNode<IHealthContainer> node;

    private float _invincibleTimer;

    /// <summary>
    /// Awake treats zero as not yet initialised, so a state set through SetInitialState before
    /// Awake is kept.
    /// </summary>
    private int _maxHealth;
    [ReadOnly]
    [SerializeField]
    private int _currentHealth;
    private bool _invincibleForever;

    public event DelOnHealthChange OnHealthChange;
    public event DelOnDie OnDie;
    public event DelHealthEvent OnJustBeenDisabled;
    
    public event DelHealthEvent OnStartInvincible;
    public event DelHealthEvent OnFinishInvincible;
    public event DelHealthEventVoid OnUpdateInvincible;
    public event DelHealthEventBool OnInvincibleForeverChange;
    
    public event DelHealthEvent OnStartParry;
    public event DelHealthEvent OnEndParry;
    public event DelOnHealthChange OnParry;
    
    public int GetCurrentHealth()
    {
        return _currentHealth;
    }

    public int GetMaxHealth()
    {
        return _maxHealth;
    }

    public float GetHealthPercentage()
    {
        // For example, 3 current out of 4 maximum gives 0.75.
        return (float)_currentHealth / _maxHealth;
    }

    public bool IsAlliedToPlayer()
    {
        return isAlly;
    }

    public string GetTag()
    {
        return gameObject.tag;
    }

    GameObject IHealthContainer.gameObject
    {
        get { return gameObject; }
    }

    Transform IHealthContainer.transform
    {
        get { return transform; }
    }

    bool IHealthContainer.isActiveAndEnabled
    {
        get { return isActiveAndEnabled; }
    }

    protected virtual void Reset()
    {
        if (_collider == null)
        {
            _collider = GetComponent<Collider2D>();
        }
    }

    void Awake()
    {
        if (_maxHealth == 0)
        {
            _maxHealth = initialMaxHealth;
            // For example, initialHealth 6 with initialMaxHealth 4 starts at 4.
            _currentHealth = Math.Min(initialHealth, initialMaxHealth);
        }

        if (_collider == null)
        {
            _collider = GetComponent<Collider2D>();
        }
    }

    public void OnEnable()
    {
        node = allHealthContainers.AddLast(this);
    }

    public void OnDisable()
    {
        if (node != null)
        {
            allHealthContainers.Remove(node);
            // The event is raised after the node is removed, so listeners such as
            // HealthChangerOverTime can drop this container.
            if (OnJustBeenDisabled != null)
            {
                OnJustBeenDisabled(this);
            }
        }
    }

    void Update()
    {
        UpdateInvencibility();
    }
    
    /// <summary>
    /// Refills current health.
    /// </summary>
    public void ResetState()
    {
        int toGain = _maxHealth - _currentHealth;
        // Going through Change plays the heal sound and raises OnHealthChange, but the refill is
        // refused if onlyAcceptedEffects leaves out Heal.
        Change(toGain, HealthEffectType.Heal);
    }

    /// <summary>
    /// Sets a state not altering the original initialMaxHealth and initialHealth.
    /// </summary>
    /// <param name="health">The current health to be set to. Clamped to the maximum health.</param>
    /// <param name="maximumHealth">The maximum life to be set to.</param>
    public void SetInitialState(int health, int maximumHealth)
    {
        _maxHealth = maximumHealth;
        // No events fire here. For example, (5, 3) sets current health to 3.
        _currentHealth = Mathf.Min(health, maximumHealth);
    }

    /// <summary>
    /// Sets a state in this gameObject, disregarding that state it had.
    /// </summary>
    /// <param name="health">The current health to be set to. Clamped to the maximum health.</param>
    /// <param name="maximumHealth">The maximum life to be set to.</param>
    public void SetState(int health, int maximumHealth)
    {
        // For example, max 4, current 4, then SetState(2, 6): the maximum becomes 6 and
        // MaxHealthChange is raised with 2. The health difference of -2 then becomes Change(2,
        // Damage), which invincibility or parry can still block.
        int variation = maximumHealth - _maxHealth;
        if (variation != 0)
        {
            _maxHealth = maximumHealth;
            if (_maxHealth < _currentHealth)
            {
                _currentHealth = _maxHealth;
            }
            if(_maxHealth < health)
            {
                health = _maxHealth;
            }
            if (OnHealthChange != null)
            {
                OnHealthChange(HealthEffectType.MaxHealthChange, variation, this, null);
            }
        }
        variation = health - _currentHealth;
        if (variation > 0)
            Change(variation, HealthEffectType.Heal);
        else if (variation < 0)
            Change(-variation, HealthEffectType.Damage);
    }

    /// <summary>
    /// Increases max health by one and optionally also increases that one point in the current health.
    /// </summary>
    /// <param name="increaseHealthAsWell">Whether to increase the current health or not.</param>
    public void IncreaseMaxHealth(bool increaseHealthAsWell)
    {
        // With true, the target is the new maximum, so current health is refilled completely. For
        // example, current 2 and max 4 gives SetState(5, 5) and a heal of 3. With false, only the
        // maximum changes.
        SetState(increaseHealthAsWell ? _maxHealth + 1 : _currentHealth, _maxHealth + 1);
    }

    public void IncreaseMaxHealthMultiple(int amount, bool increaseHealthAsWell)
    {
        SetState(increaseHealthAsWell ? _maxHealth + amount : _currentHealth, _maxHealth + amount);
    }

    public void SetParry(bool isParrying)
    {
        // The start or end event fires on every call, even when the value does not change.
        parrying = isParrying;
        if (parrying == true)
        {
            if (OnStartParry != null)
            {
                OnStartParry(this);
            }
        }
        else
        {
            if (OnEndParry != null)
            {
                OnEndParry(this);
            }
        }
    }

    /// <summary>
    /// Changes the health of the gameObject, and activates its appropriate consequences. If it is damage, it causes invincibility, if it is
    /// a heal, it heals. Once the health reaches 0, it dies.
    /// </summary>
    /// <param name="amount">How much to alter by.</param>
    /// <param name="type">Type of change, damage or heal.</param>
    public virtual bool Change(int amount, HealthEffectType type = HealthEffectType.Damage, HealthChanger origin = null)
    {
        // Case health container cannot be affected by this effect.
        if (onlyAcceptedEffects.Length > 0 && Array.FindIndex(onlyAcceptedEffects, effect => effect == type) < 0)
        {
            if (OnParry != null)
            {
                OnParry(type, amount, this, origin);
            }
            return true;
        }

        if (type == HealthEffectType.Heal)
        {
            // Healing ignores invincibility and parry. OnHealthChange receives the requested
            // amount, not the clamped gain.
            _currentHealth += amount;
            if (_currentHealth > _maxHealth)
            {
                _currentHealth = _maxHealth;
            }
            if (sfxOnHeal != null)
            {
                sfxOnHeal.PlaySound(transform);
            }
        }
        // Case instant die.
        else if (type == HealthEffectType.InstantDeath)
        {
            // Instant death bypasses invincibility and parry. The reported amount becomes the
            // health actually lost, so Kill on 3 health reports 3.
            amount = Mathf.Max(_currentHealth, 0);
            _currentHealth = 0;
        }
        else if (!IsInvincible())
        {
            // Parrying blocks every damaging type except UnparriableDamage, but only while the
            // container is not invincible.
            if (parrying && type != HealthEffectType.UnparriableDamage)
            {
                if (OnParry != null)
                {
                    OnParry(type, amount, this, origin);
                }

                return true;
            }
            _currentHealth -= amount;
            if (_currentHealth < 0)
            {
                _currentHealth = 0;
            }
            if (sfxOnHit != null)
            {
                sfxOnHit.PlaySound(transform);
            }
            // The invincibility window starts after this hit, so the hit that triggers it lands in
            // full.
            if (hurtInvencibilityTime > 0)
                SetInvencible(hurtInvencibilityTime);
        }
        else
        {
            return false;
        }

        if (OnHealthChange != null)
        {
            OnHealthChange(type, amount, this, origin);
        }

        // Die returns at once if the container is already dead, so repeated zero-health changes
        // are harmless.
        if (_currentHealth <= 0)
        {
            Die(type);
        }
        else
        {
            IsDead = false;
        }

        return false;
    }

    public virtual void DoRegularDamage(int amount)
    {
        Change(amount);
    }

    [ContextMenu("Kill this container")]
    public void Kill()
    {
        // Change replaces the 9999 with current health.
        Change(9999, HealthEffectType.InstantDeath);
    }

    private void UpdateInvencibility()
    {
        // While the timer runs, OnUpdateInvincible fires once per frame. StopInvencibility runs on
        // the frame the timer crosses zero.
        if (_invincibleTimer > 0)
        {
            _invincibleTimer -= Time.deltaTime;
            if (OnUpdateInvincible != null)
            {
                OnUpdateInvincible();
            }
            if (_invincibleTimer <= 0)
            {
                StopInvencibility();
            }
        }
    }

    public bool IsInvincible()
    {
        return _invincibleTimer > 0 || _invincibleForever;
    }

    public void SetInvencible(float duration)
    {
        // The new duration replaces the old one, so a shorter duration can shorten invincibility
        // that is already running.
        _invincibleTimer = duration;
        if (OnStartInvincible != null)
        {
            OnStartInvincible(this);
        }
    }

    public void StopInvencibility()
    {
        if (OnFinishInvincible != null)
        {
            OnFinishInvincible(this);
        }
        _invincibleTimer = 0;
    }

    public void SetInvincibleForever(bool enabled)
    {
        // The event fires only on an actual change of the flag.
        if (_invincibleForever != enabled)
        {
            _invincibleForever = enabled;
            if (OnInvincibleForeverChange != null)
            {
                OnInvincibleForeverChange(enabled);
            }
        }
    }

    public bool IsInvincibleForever()
    {
        return _invincibleForever;
    }

    public virtual void Die(HealthEffectType type)
    {
        if (IsDead)
        {
            return;
        }
        IsDead = true;

        if(onDieParticles != VFXManager.VFXType.None && PersistentSingleton<VFXManager>.instance != null)
            PersistentSingleton<VFXManager>.instance.Play(GetTargetPosition(), onDieParticles);
        if (instantiateAfterDeath != null)
            instantiateAfterDeath.Instantiate(GetTargetPosition(), transform);
        if (sfxOnDie != null)
            sfxOnDie.PlaySound(transform);

        if (OnDie != null)
        {
            OnDie(type, this);
        }
        
        if (destroySelfOnDie)
        {
            // Unity delays destruction until the end of the frame, so the loop below still runs.
            Destroy(gameObject);
        }

        foreach (var obj in destroyOnDie)
        {
            if(obj == null)
                continue;

            Destroy(obj);
        }
    }

    /// <summary>
    /// Removes the objects without running Die, so no effects or OnDie fire.
    /// </summary>
    public virtual void Destroy()
    {
        foreach (var obj in destroyOnDie)
        {
            if (obj == null)
                continue;

            Destroy(obj);
        }

        Destroy(gameObject);
    }

    public virtual Vector2 GetTargetPosition()
    {
        if (_collider != null)
        {
            return _collider.bounds.center;
        }
        return transform.position;
    }
    
    [ContextMenu("Damage")]
    public void InspectorDamage()
    {
        Change(1);
    }

    /// <summary>
    /// Kills all HealthContainers but those that contain the tags stated in the string list.
    /// </summary>
    /// <param name="tagExceptions"></param>
    public static void KillAllHealthContainers(string[] tagExceptions)
    {
        var healthContainers = new IHealthContainer[allHealthContainers.Count];
        // The loop works on a copy, because containers disabled during it remove their own nodes
        // from the live list.
        allHealthContainers.CopyTo(healthContainers, 0);
        for (int i = 0; i < healthContainers.Length; i++)
        { 
            bool skip = false;
            for(int j = 0; j < tagExceptions.Length; j++)
            {
                // Tags must match exactly, and an empty exceptions array kills every container.
                // Die is called directly, so invincibility is not checked and health stays as it
                // was.
                if (healthContainers[i].GetTag() == tagExceptions[j])
                {
                    skip = true;
                    break;
                }
            }

            if (skip)
                continue;

            healthContainers[i].Die(HealthEffectType.InstantDeath);
        }
    }
}
