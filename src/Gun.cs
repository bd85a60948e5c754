using UnityEngine;

/// <summary>
/// Fires projectiles from its shoot point along its aim. While firing it shoots every timeBetweenShots seconds;
/// aiming is a state its users start and stop (a gun can fire without aiming).
/// </summary>
public class Gun : MonoBehaviour
{
    public delegate void DelGunEvent(Gun gun);
    public delegate void DelRecoilEvent(Vector2 recoilForce);

    /// <summary>
    /// Raised for every projectile shot.
    /// </summary>
    public event DelGunEvent OnShoot;
    /// <summary>
    /// Raised for every projectile shot when recoilForce is not zero, with a force opposite to the shot.
    /// </summary>
    public event DelRecoilEvent OnRecoil;

    [Header("Shooting")]
    public Projectile projectile;
    public Transform shootPoint;
    public float timeBetweenShots = 0.5f;
    public float firstShotDelay;
    public float recoilForce;

    private Vector2 _aimDirection;
    private float _aimDistance;
    private bool _firing;
    private bool _aiming;
    private float _fireTimer;

    /// <summary>
    /// The unit direction of the aim (zero when the aim was cleared).
    /// </summary>
    public Vector2 AimDirection
    {
        get { return _aimDirection; }
    }

    /// <summary>
    /// The point aimed at: the shoot point moved along the aim by the aimed distance (or force).
    /// </summary>
    public Vector2 AimWorldPosition
    {
        get { return Origin + _aimDirection * _aimDistance; }
    }

    protected bool IsAiming
    {
        get { return _aiming; }
    }

    private Vector2 Origin
    {
        get { return shootPoint != null ? shootPoint.position : transform.position; }
    }

    protected virtual void Awake()
    {
        // A new gun points along its own up until someone aims it.
        if (_aimDirection == Vector2.zero)
        {
            _aimDirection = transform.up;
        }
    }

    protected virtual void Update()
    {
        if (!_firing)
        {
            return;
        }
        _fireTimer -= Time.deltaTime;
        if (_fireTimer <= 0f)
        {
            Shoot(projectile);
            _fireTimer += timeBetweenShots;
        }
    }

    /// <summary>
    /// Aims at a world position.
    /// </summary>
    public void SetAim(Vector2 worldPosition)
    {
        Vector2 delta = worldPosition - Origin;
        _aimDirection = delta.normalized;
        _aimDistance = delta.magnitude;
    }

    /// <summary>
    /// Aims along a direction; force is how far the aim reaches (a stick's strength). A zero direction clears the aim.
    /// </summary>
    public void SetAim(Vector2 direction, float force)
    {
        _aimDirection = direction.normalized;
        _aimDistance = force;
    }

    public virtual void StartAiming()
    {
        _aiming = true;
    }

    protected void EndAiming()
    {
        _aiming = false;
    }

    /// <summary>
    /// Starts shooting at the gun's rate; the first shot comes after firstShotDelay. Calling it while firing changes nothing.
    /// </summary>
    public void StartFiring()
    {
        if (_firing)
        {
            return;
        }
        _firing = true;
        _fireTimer = firstShotDelay;
    }

    public void StopFiring()
    {
        _firing = false;
    }

    public bool IsFiring()
    {
        return _firing;
    }

    /// <summary>
    /// Stops both; with shoot true a gun that was firing or aiming fires one last shot.
    /// </summary>
    public void StopFiringAndAiming(bool shoot)
    {
        bool wasActive = _firing || _aiming;
        _firing = false;
        _aiming = false;
        if (shoot && wasActive)
        {
            Shoot(projectile);
        }
    }

    public void Shoot(Projectile prefab)
    {
        Shoot(prefab, 0f, 0f);
    }

    /// <summary>
    /// Creates a copy of the projectile at the shoot point, flying along the aim turned by angle degrees,
    /// with speed added to its own. Without an aim it flies along the gun's up.
    /// </summary>
    public void Shoot(Projectile prefab, float angle, float speed)
    {
        if (prefab == null)
        {
            return;
        }
        Vector2 direction = _aimDirection != Vector2.zero ? _aimDirection : (Vector2)transform.up;
        if (angle != 0f)
        {
            direction = Quaternion.Euler(0f, 0f, angle) * direction;
        }

        Projectile shot = Instantiate(prefab, Origin, Quaternion.identity);
        shot.speed += speed;
        shot.Direction = direction;

        if (OnShoot != null)
        {
            OnShoot(this);
        }
        if (recoilForce != 0f && OnRecoil != null)
        {
            OnRecoil(-direction * recoilForce);
        }
    }
}
