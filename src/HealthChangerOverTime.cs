/*
 * Damages health containers when they first touch the trigger, then again on a repeating pulse
 * while they stay. Each overlapping container has one HittingEnemyCollider entry that counts how
 * many of its colliders are inside. Enter increments that count, and Leave decrements it and drops
 * the entry at zero. A container being disabled also runs Leave. Update runs one timer shared by
 * all entries: the first pulse comes after initialTimeToHit, then one every timeBetweenEachPulse.
 * Each pulse damages each tracked container once, or once per overlapping collider, depending on
 * damageMode.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class HealthChangerOverTime : HealthChanger 
{
    /// <summary>
    /// Tracks one container, how many of its colliders are currently inside the trigger, and its
    /// own countdown, which starts at initialTimeToHit.
    /// </summary>
    class HittingEnemyCollider
    {
        private float timeCount;
        private IHealthContainer container;
        private int hittingCount;

        public HittingEnemyCollider(IHealthContainer health, float initialCount)
        {
            container = health;
            timeCount = initialCount;
            hittingCount = 1;
        }

        public void AddCount()
        {
            hittingCount++;
        }

        /// <summary>
        /// Returns whether it should be removed.
        /// </summary>
        public bool RemoveCount()
        {
            hittingCount--;
            // For example, a count of 2 needs two exits before this returns true.
            return hittingCount <= 0;
        }

        public int Count
        {
            get
            {
                return hittingCount;
            }
        }

        /// <summary>
        /// Leftover time is discarded: with a countdown of 0.1, a delta of 0.3 and pulseTime 1,
        /// this returns true and the countdown becomes exactly 1.
        /// </summary>
        public bool IsItTimeToHit(float timeDelta, float pulseTime)
        {
            timeCount -= timeDelta;
            if (timeCount <= 0)
            {
                timeCount = pulseTime;
                return true;
            }

            return false;
        }

        public IHealthContainer GetHealthContainer()
        {
            return container;
        }

        public bool IsThis(IHealthContainer health)
        {
            return container == health;
        }
    }

    [System.Serializable]
    public enum StayDamageMode
    {
        /// <summary>
        /// Per_Collider damages a container once for each of its colliders inside at pulse time;
        /// Per_HealthContainer damages each container once.
        /// </summary>
        Per_Collider,
        Per_HealthContainer
    }

    [System.Serializable]
    public enum PulseTimeMode
    {
        Distributed,
        Concentrated
    }

    /// <summary>
    /// OnPulse is raised on every pulse, before that pulse's damage is applied.
    /// </summary>
    public delegate void DelPulse(HealthChangerOverTime changer);

    [Header("Over time logic")]
    public StayDamageMode damageMode;
    public float initialTimeToHit;
    public float timeBetweenEachPulse = 1;
    /// <summary>
    /// When set, a new touch deals damage immediately, on top of the later pulses.
    /// </summary>
    public bool hitAnywayInInitialTouch = true;

    /// <summary>
    /// Shared by all containers, so a container that enters just before a pulse is hit by that
    /// pulse no matter when it arrived.
    /// </summary>
    private float concentratedPulseCount;

    private List<HittingEnemyCollider> _hittingEnemies;

    public event DelPulse OnPulse;

    protected override void Awake()
    {
        base.Awake();

        _hittingEnemies = new List<HittingEnemyCollider>();
        concentratedPulseCount = initialTimeToHit;
    }

    /// <summary>
    /// Each entry's OnJustBeenDisabled subscription is removed before the list is cleared.
    /// </summary>
    private void OnDisable()
    {
        if (_hittingEnemies != null)
        {
            // Removing these handlers stops disabled containers from calling back into Leave after
            // the list is gone.
            foreach (var hittingEnemy in _hittingEnemies)
                hittingEnemy.GetHealthContainer().OnJustBeenDisabled -= OnEnteredHealthJustDisabled;
            _hittingEnemies.Clear();
        }
    }

    public override void OnTriggerEnter2D(Collider2D col)
    {
        var health = col.GetComponentInParent<IHealthContainer>();
        if (health == null)
            return;

        // The check runs before both the immediate hit and tracking, so a rejected container is
        // never tracked.
        if (!IsPossibleToHit(health))
            return;

        if (hitAnywayInInitialTouch)
        {
            DamageHealthContainer(health);
        }

        Enter(health);
    }

    protected override void OnTriggerExit2D(Collider2D collision)
    {
        Leave(collision);
    }

    private string GetRootName(Transform tr)
    {
        while (tr.parent != null)
        {
            tr = tr.parent;
        }

        return tr + "";
    }

    private void Enter(IHealthContainer health)
    {
        // Entries are matched by reference to the container, so several colliders under one
        // container share one entry.
        var coll = _hittingEnemies.FirstOrDefault(x => x.GetHealthContainer() == health);
        if (coll != null)
        {
            coll.AddCount();
        }
        else
        {
            _hittingEnemies.Add(
                new HittingEnemyCollider(health, initialTimeToHit)
                );

            // The handler is subscribed only when an entry is created, which matches the single
            // unsubscribe in Leave.
            health.OnJustBeenDisabled += OnEnteredHealthJustDisabled;
        }
    }

    private void OnEnteredHealthJustDisabled(IHealthContainer health)
    {
        Leave(health);
    }

    private void Leave(Collider2D col)
    {
        // Passing true includes inactive objects, so a collider under a just-deactivated container
        // still resolves to it.
        var c = col.gameObject.GetComponentInParent<IHealthContainer>(true);
        if (c != null)
        {
            Leave(c);
        }
    }

    private void Leave(IHealthContainer health)
    {
        var coll = _hittingEnemies.FirstOrDefault(x => x.GetHealthContainer() == health);
        // Leave on a container that has no entry does nothing.
        if (coll != null && coll.RemoveCount())
        {
            _hittingEnemies.Remove(coll);
            health.OnJustBeenDisabled -= OnEnteredHealthJustDisabled;
        }
    }

    private void PulsePerHealth()
    {
        // Targets are collected before any damage is dealt. Damage can disable a container, which
        // runs Leave and edits _hittingEnemies, and collecting first keeps that from affecting the
        // loop.
        var containersToDamage = new List<IHealthContainer>(_hittingEnemies.Count);

        for (int i = 0, n = _hittingEnemies.Count; i < n; i++)
        {
            var hittingEnemy = _hittingEnemies[i];
            if (hittingEnemy != null)
            {
                var container = hittingEnemy.GetHealthContainer();
                // Equals(null) catches a destroyed Unity object behind the interface, which a
                // plain == null check on the interface does not detect.
                if (container == null || container.Equals(null)
                    || !IsPossibleToHit(container))
                {
                    continue;
                }
                containersToDamage.Add(container);
            }
        }

        foreach (var container in containersToDamage)
        {
            DamageHealthContainer(container);
        }
    }

    private void PulsePerCollider()
    {
        var containersToDamage = new List<IHealthContainer>(_hittingEnemies.Count);

        for (int i = 0, n = _hittingEnemies.Count; i < n; i++)
        {
            var hittingEnemy = _hittingEnemies[i];

            // For example, a count of 3 queues the same living container three times this pulse.
            for (int j = 0, m = hittingEnemy.Count; j < m; j++)
            {
                if (!hittingEnemy.GetHealthContainer().IsDead)
                {
                    containersToDamage.Add(hittingEnemy.GetHealthContainer());
                }
            }
        }

        foreach (var container in containersToDamage)
        {
            DamageHealthContainer(container);
        }
    }

    public void Update()
    {
        concentratedPulseCount -= Time.deltaTime;
        if (concentratedPulseCount <= 0)
        {
            RefreshAlreadyDamaged();
            if (OnPulse != null)
            {
                OnPulse(this);
            }
            // The timer is reset to a full period rather than added to, so any overshoot from this
            // frame is dropped.
            concentratedPulseCount = timeBetweenEachPulse;

            switch (damageMode)
            {
                case StayDamageMode.Per_Collider:
                    PulsePerCollider();
                    break;
                case StayDamageMode.Per_HealthContainer:
                    PulsePerHealth();
                    break;
                default:
                    break;
            }
        }
    }
}
