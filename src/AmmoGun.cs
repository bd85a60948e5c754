using UnityEngine;

/// <summary>
/// The player's gun: a Gun with ammo that its secondary shots spend, and a charged shot fired when aiming is
/// released after chargeTime (chargedPellets copies of the projectile spread over chargedSpread degrees).
/// The maximum ammo is a number of increases times ammoPerIncrease.
/// </summary>
public class AmmoGun : Gun
{
    public delegate void DelAmmoEvent(AmmoGun gun);

    public event DelAmmoEvent OnAmmoChange;
    /// <summary>
    /// Raised when aiming begins.
    /// </summary>
    public event DelGunEvent OnBegin;
    public event DelGunEvent OnSecondaryShot;

    [Header("Ammo")]
    public float ammoPerIncrease = 10f;
    public int initialIncreases = 1;

    [Header("Secondary shot")]
    public Projectile secondaryProjectile;
    public float secondaryShotCost = 1f;

    [Header("Charged shot")]
    public float chargeTime;
    public int chargedPellets;
    public float chargedSpread;

    private bool _stateSet;
    private float _aimStartTime;

    public float ammo { get; private set; }
    public float maxAmmo { get; private set; }

    /// <summary>
    /// True while the primary fire is on.
    /// </summary>
    public bool IsShooting
    {
        get { return IsFiring(); }
    }

    protected override void Awake()
    {
        base.Awake();
        // A state set before Awake (by the player loading its save) is kept.
        if (!_stateSet)
        {
            maxAmmo = initialIncreases * ammoPerIncrease;
            ammo = maxAmmo;
        }
    }

    /// <summary>
    /// Firing or aiming.
    /// </summary>
    public bool IsActive()
    {
        return IsFiring() || IsAiming;
    }

    public override void StartAiming()
    {
        if (IsAiming)
        {
            return;
        }
        base.StartAiming();
        _aimStartTime = Time.time;
        if (OnBegin != null)
        {
            OnBegin(this);
        }
    }

    /// <summary>
    /// Ends aiming. With shoot true and the aim held for chargeTime, fires the charged shot.
    /// </summary>
    public void StopAiming(bool shoot)
    {
        if (!IsAiming)
        {
            return;
        }
        EndAiming();
        if (shoot && chargedPellets > 0 && Time.time - _aimStartTime >= chargeTime)
        {
            for (int i = 0; i < chargedPellets; i++)
            {
                // Pellets are spread evenly across the cone, centred on the aim.
                float angle = chargedPellets == 1 ? 0f : -chargedSpread * 0.5f + chargedSpread * i / (chargedPellets - 1);
                Shoot(projectile, angle, 0f);
            }
        }
    }

    /// <summary>
    /// Sets the ammo and the maximum (increases × ammoPerIncrease) without raising OnAmmoChange. The ammo is clamped to the maximum.
    /// </summary>
    public void SetInitialState(float currentAmmo, int increases)
    {
        _stateSet = true;
        maxAmmo = increases * ammoPerIncrease;
        ammo = Mathf.Clamp(currentAmmo, 0f, maxAmmo);
    }

    /// <summary>
    /// Refills the ammo to the maximum.
    /// </summary>
    public void ResetState()
    {
        ammo = maxAmmo;
        AmmoChanged();
    }

    public void RefillAmmo(float amount)
    {
        ammo = Mathf.Min(ammo + amount, maxAmmo);
        AmmoChanged();
    }

    public void TakeAmmo(float amount)
    {
        ammo = Mathf.Max(ammo - amount, 0f);
        AmmoChanged();
    }

    public bool HasAmmo()
    {
        return ammo > 0f;
    }

    public bool HasAmmo(float cost)
    {
        return ammo >= cost;
    }

    public bool HasFullAmmo()
    {
        return ammo >= maxAmmo;
    }

    public bool HasAnySpecialShot()
    {
        return secondaryProjectile != null;
    }

    public float GetAmmoCostForSecondaryShots()
    {
        return secondaryShotCost;
    }

    /// <summary>
    /// Fires the secondary projectile if there is one and the ammo pays for it.
    /// </summary>
    public void ShootSecondaryShot()
    {
        if (!HasAnySpecialShot() || !HasAmmo(secondaryShotCost))
        {
            return;
        }
        TakeAmmo(secondaryShotCost);
        Shoot(secondaryProjectile);
        if (OnSecondaryShot != null)
        {
            OnSecondaryShot(this);
        }
    }

    private void AmmoChanged()
    {
        if (OnAmmoChange != null)
        {
            OnAmmoChange(this);
        }
    }
}
