using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Links this object to a HealthContainer found in the scene, by tag or by name, so both share the same health.
/// </summary>
public class HealthContainerShared : MonoBehaviour, IHealthContainer
{
    public string targetTag = string.Empty;
    public string objectName = string.Empty;
    public Collider2D targetCollider;
    public HealthContainer share;
    
    public event DelOnHealthChange OnHealthChange;
    public event DelOnDie OnDie;
    public event DelHealthEvent OnStartInvincible;
    public event DelHealthEvent OnFinishInvincible;
    public event DelHealthEventVoid OnUpdateInvincible;

    private LinkedListNode<IHealthContainer> node;

    public event DelHealthEvent OnJustBeenDisabled;

    // Do nothing.
    public event DelOnHealthChange OnParry
    {
        add
        {

        }
        remove
        {

        }
    }

    void Awake()
    {
        GetSharedHealth();
        if (targetCollider == null)
        {
            targetCollider = GetComponent<Collider2D>();
        }
    }

    void GetSharedHealth()
    {
        // When both are set, the name lookup wins because it runs second. Lookups run in Awake,
        // and again in OnEnable if share is still null.
        if (targetTag != string.Empty)
        {
            share = GameObject.FindGameObjectWithTag(targetTag).GetComponent<HealthContainer>();
        }
        if (objectName != string.Empty)
        {
            share = GameObject.Find(objectName).GetComponent<HealthContainer>();
        }
    }

    void OnEnable()
    {
        if (share == null)
        {
            GetSharedHealth();
        }
        share.OnStartInvincible += StartInvincibleFeedback;
        share.OnFinishInvincible += FinishInvincibleFeedback;
        share.OnUpdateInvincible += UpdateInvincibleFeedback;
        node = HealthContainer.allHealthContainers.AddLast(this);
    }

    void OnDisable()
    {
        share.OnStartInvincible -= StartInvincibleFeedback;
        share.OnFinishInvincible -= FinishInvincibleFeedback;
        share.OnUpdateInvincible -= UpdateInvincibleFeedback;
        HealthContainer.allHealthContainers.Remove(node);
        if (OnJustBeenDisabled != null)
        {
            OnJustBeenDisabled(this);
        }
    }

    void StartInvincibleFeedback(IHealthContainer main)
    {
        if (OnStartInvincible != null)
        {
            OnStartInvincible(main);
        }
    }

    void UpdateInvincibleFeedback()
    {
        if (OnUpdateInvincible != null)
        {
            OnUpdateInvincible();
        }
    }

    void FinishInvincibleFeedback(IHealthContainer main)
    {
        if (OnFinishInvincible != null)
        {
            OnFinishInvincible(main);
        }
    }

    public bool Change(int amount, HealthEffectType type = HealthEffectType.Damage, HealthChanger origin = null)
    {
        if (OnHealthChange != null)
        {
            // Raised before forwarding, whether or not the shared container accepts the change.
            OnHealthChange(type, amount, share, origin);
        }
        
        return share.Change(amount, type, origin);
    }

    public void Die(HealthEffectType type)
    {
        if (OnDie != null)
        {
            // If KillAllHealthContainers reaches both this object and the shared container, the
            // second Die returns early on IsDead, but this OnDie still fires.
            OnDie(type, share);
        }
        share.Die(type);
    }

    public bool IsDead
    {
        get { return share.IsDead; }
    }

    public int GetCurrentHealth()
    {
        return share.GetCurrentHealth();
    }

    public int GetMaxHealth()
    {
        return share.GetMaxHealth();
    }

    public float GetHealthPercentage()
    {
        return share.GetHealthPercentage();
    }

    public bool IsAlliedToPlayer()
    {
        return share.IsAlliedToPlayer();
    }

    public string GetTag()
    {
        return share.GetTag();
    }

    public virtual Vector2 GetTargetPosition()
    {
        // Uses this object's own collider, so aiming targets this object rather than the shared
        // one.
        if (targetCollider != null)
        {
            return targetCollider.bounds.center;
        }
        return transform.position;
    }

    public void RefillPlayerAmmo()
    {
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
}
