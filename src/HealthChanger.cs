using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(Collider2D))]
public class HealthChanger : MonoBehaviour
{
    //Delegate type for this class.
    public delegate void DelHitEvent(HealthChanger damager, IHealthContainer damaged);

    //Triggered when this object hit an enemy and it was damaged.
    public event DelHitEvent OnHit;
    
    //Triggered when this object hit an enemy but the damage was parried for any reason.
    public event DelHitEvent OnParried;


    [Header("Effect setup")]
    public HealthEffectType effectType = HealthEffectType.Damage;
    public int effectAmount = 1;

    public int instaKillIfLessThan = 0;

    [Space(5)]
    public bool affectAlly = true;
    public bool affectEnemy = false;


    public bool rechargePlayerAmmoOnKill = false;

    [Header("Behaviour setup")]
    public bool autoDestroyWhenParried = false;
    public LayerMask autoDestroyWhenCollide;
    public bool onlyDeactivateInsteadOfDestroy = true;
    public bool neverHitAnythingTwice = false;

    [Header("Audio")]
    public SoundEffect sfxOnChangeHealth;
    public SoundEffect sfxOnHitWall;
    public SoundEffect sfxOnParried;


    [Header("After destroy instantiation")]
    public InstantiatePrefabsHelper instantiateAfterContact;


    [Header("Debug")]
    public bool debugDestroy;


    private HashSet<GameObject> _objectsToIgnore;
    /// <summary>
    /// The set of containers already affected during the current contact. Entries are removed on
    /// trigger exit unless neverHitAnythingTwice is set.
    /// </summary>
    private HashSet<IHealthContainer> _alreadyDamaged;
    private bool _destroyed;

    
    
    #region Callbacks 

    

    protected virtual void Awake()
    {
        _alreadyDamaged = new HashSet<IHealthContainer>();
    }

    protected virtual void OnEnable()
    {
        // The changer is re-armed when it is enabled again, for example after a deactivate instead
        // of a destroy.
        _destroyed = false;
        RefreshAlreadyDamaged();

    }





    /// <summary>
    /// This will be called when this object collides with any object inside it's collider2D 
    /// This method will check if it needs to call the HealthChanger / HealthContainer behaviour
    /// after it also do the auto destroy and the instantiation of effect on contact
    /// </summary>
    /// <param name="col">Colliders2D that stays in contact with this object</param>
    public virtual void OnTriggerEnter2D(Collider2D col)
    {
        // Ignored objects skip everything, including the wall and auto-destroy handling.
        if (_objectsToIgnore != null && _objectsToIgnore.Contains(col.gameObject))
        {
            return;
        }

        bool canCollideWithTheObject = false;

        // Without a GameManager instance, canCollideWithTheObject stays false, so nothing is
        // damaged and only the layer destroy check runs.
        if (PersistentSingleton<GameManager>.instance)
        {
            canCollideWithTheObject = !PersistentSingleton<GameManager>.instance.objectsThatNeverTakeDamage.Contains(col.gameObject.layer);
        }

        bool tryToChanger = false;
        bool hitWall = false;

        IHealthContainer receptor = null;

        //GetHealthContainer
        if (canCollideWithTheObject)
        {
            receptor = col.gameObject.GetComponentInParent<IHealthContainer>();
        }

        if (receptor != null)
        {
            // A dead target, or one not allowed by ally/enemy settings, returns early and also
            // skips the auto-destroy-on-layer check.
            if (receptor.IsDead || !IsPossibleToHit(receptor)) return;

            tryToChanger = true; 

            var parry = DamageHealthContainer(receptor);

            if (parry)
            {
                if(sfxOnParried != null) sfxOnParried.PlaySound(transform);

                if (autoDestroyWhenParried)
                {

                    // On auto-destroy the hit sound is skipped, because the method returns before
                    // it.
                    DestroyObjectAndInstantiate();
                    return;
                }
            }
        }



        // Tests whether the collider's layer bit is set in the mask.
        if ((autoDestroyWhenCollide.value & 1 << col.gameObject.layer) == 1 << col.gameObject.layer)
        {
            hitWall = true;

            DestroyObjectAndInstantiate();
        }

        // The hit sound takes priority over the wall sound when both apply.
        if (tryToChanger)
        {
            if (sfxOnChangeHealth != null)
                sfxOnChangeHealth.PlaySound(transform);
        }
        else if (hitWall)
        {
            if (sfxOnHitWall != null)
                sfxOnHitWall.PlaySound(transform);
        }
    }

    protected virtual void OnTriggerExit2D(Collider2D col)
    {

        // With neverHitAnythingTwice set, exiting does not clear the target, so it stays
        // unhittable until the next OnEnable.
        if (neverHitAnythingTwice) return;

        // Passes true to the lookup, unlike the enter path, so an inactive container can still be
        // found and removed.
        IHealthContainer receptor = col.gameObject.GetComponentInParent<IHealthContainer>(true);
        if (receptor != null)
        {
            _alreadyDamaged.Remove(receptor);
        }
    }

    protected virtual void OnCollisionExit2D(Collision2D collision)
    {
        var col = collision.collider;
        OnTriggerExit2D(col);
    }

    #endregion

    
    /// <summary>
    /// This will call the instantiation effect and destroy the object.
    /// 
    /// If the onlyDeactivateInsteadOfDestroy is true this will only turn the object off.
    /// </summary>
    public void DestroyObjectAndInstantiate()
    {
        // Guards against running twice, for example a parry destroy followed by a layer destroy on
        // the same contact.
        if (_destroyed) return;
        _destroyed = true;

        if (instantiateAfterContact != null)
        {
            instantiateAfterContact.Instantiate(this.transform);
        }

        // Deactivating keeps the object, and OnEnable clears its hit list when it is reused.
        if (onlyDeactivateInsteadOfDestroy)
        {     
            gameObject.SetActive(false);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// This will add an object to a list of object that will be ignored in collision.
    /// </summary>
    /// <param name="obj"></param>
    public void AddObjectToIgnore(GameObject obj)
    {
        if (_objectsToIgnore == null) _objectsToIgnore = new HashSet<GameObject>();

        _objectsToIgnore.Add(obj);
    }

    /// <summary>
    /// This will add an array of objects to be ignore in collision.
    /// </summary>
    /// <param name="objs"></param>
    public void AddObjectsToIgnore(GameObject[] objs)
    {
        if (objs == null)
            return;

        if (_objectsToIgnore == null)
            _objectsToIgnore = new HashSet<GameObject>(objs);
        else
        {
            foreach (GameObject objectToIgnore in objs)
            {
                _objectsToIgnore.Add(objectToIgnore);
            }
        }
    }

    /// <summary>
    /// Return a string containing the READABLE full path in scene of all the damager already damaged. 
    /// This is debug utility only and will returns something like:
    /// 
    /// (Damaged entities means all the entities that this object already did effect)
    /// 
    /// [EntityCanvas/PlayerStatus, Player/ModularSprites/CharacterChest/HitBox]
    /// </summary>
    /// <returns></returns>
    protected string AlreadyDamagedContainerNames()
    {
        string names = "[";
        bool secondName = false;
        foreach (var dam in _alreadyDamaged)
        {
            if (secondName) names += ", ";
            secondName = true;
            names += dam.ToString();
        }
        names += "]";

        return names;
    }

    /// <summary>
    /// This will refresh the already damaged entities list
    /// </summary>
    protected void RefreshAlreadyDamaged()
    {
        _alreadyDamaged.Clear();
    }

    /// <summary>
    /// This return a bool if this healthChanger already heal / damage this IHealthContainer
    /// </summary>
    /// <param name="health"></param>
    /// <returns></returns>
    protected bool AlreadyHitThis(IHealthContainer health)
    {
        return _alreadyDamaged.Contains(health);
    }

    /// <summary>
    /// This will return a bool about if that IHealthContainer is possible to change 
    /// based in the settings we have: allyativity / already changed / if it is alive 
    /// </summary>
    /// <param name="health"></param>
    /// <returns></returns>
    protected bool IsPossibleToHit(IHealthContainer health)
    {
        // Ally is checked before enemy. A target matching neither enabled setting is never hit.
        if (affectAlly && health.IsAlliedToPlayer())
        {
            return !AlreadyHitThis(health) && health.isActiveAndEnabled;
        }

        if (affectEnemy && !health.IsAlliedToPlayer())
        {
            return !AlreadyHitThis(health) && health.isActiveAndEnabled;
        }

        return false;
    }


    /// <summary>
    /// Will effect the IHealthContainer setting the amount with the effect type.
    /// 
    /// If the amount of heal or damage is enough to heal/kill the receptor, this will
    /// trigger the correspondent callback for OnKill and OnHeal and also
    /// this will add the receptor in the list of already damaged
    /// </summary>
    /// <param name="health"></param>
    protected bool DamageHealthContainer(IHealthContainer health)
    {
        // Equals(null) also catches a destroyed Unity object behind the interface.
        if (health.Equals(null)) return false;
        
        int finalAmount = effectAmount;
        // The target is marked as hit before Change runs, so a parried hit still counts and is not
        // retried during this contact.
        _alreadyDamaged.Add(health);

        // Insta-kill adds the target's current health to the amount. For example, with health 3,
        // amount 1 and threshold 2, 3-1=2 <= 2 gives a final amount of 4.
        if (this.instaKillIfLessThan > 0 && effectType != HealthEffectType.Heal)
        {
            int currentHealth = health.GetCurrentHealth();
            if (currentHealth - effectAmount <= instaKillIfLessThan)
            {
                finalAmount = finalAmount + currentHealth;
            }
        }

        // The return value means the change was parried. OnParried or OnHit is raised to match.
        var parried = health.Change(finalAmount, effectType, this);

        if (parried)
        {
            OnParried?.Invoke(this, health);
        }
        else
        {
            OnHit?.Invoke(this, health);
        }
        return parried;


    }

    /// <summary>
    /// This will redirect the collision to the OnTriggerEnter2D method.
    /// </summary>
    /// <param name="collision"></param>
    public virtual void OnCollisionEnter2D(Collision2D collision)
    {
        // Solid collisions go through the same path as triggers.
        var col = collision.collider;
        OnTriggerEnter2D(col);
    }



    /// <summary>
    /// This will change if the HealthChanger should affect Ally or not.
    /// The difference between this one and changing the variable is that this will be
    /// more cleaner to use with events (UnityEvent)
    /// </summary>
    /// <param name="affect">Bool if it should affect or not</param>
    public void SetAffectAlly(bool affect)
    {
        affectAlly = affect;
    }

    /// <summary>
    /// This will change if the HealthChanger should affect Enemy or not.
    /// The difference between this one and changing the variable is that this will be
    /// more cleaner to use with events (UnityEvent)
    /// </summary>
    /// <param name="affect">Bool if it should affect or not</param>
    public void SetAffectEnemy(bool affect)
    {
        affectEnemy = affect;
    }
}
