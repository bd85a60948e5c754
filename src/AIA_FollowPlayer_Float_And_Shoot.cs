/*
 * Extends the floating follower with a gun that fires at a fixed interval while the target is
 * detected. The shot timer runs before the rotation check, so shots can be fired while the body is
 * still turning. Shoot aims the gun through GetShootDirection, fires, optionally pushes the body
 * back and restarts the timer.
 */
using UnityEngine;

public class AIA_FollowPlayer_Float_And_Shoot : AIA_FollowPlayer_Float
{

    [Header("Shooting logic")]
    public Gun gun;
    public Projectile projectilePrefab;
    public bool shootToRotation = false;
    public float timeBetweenShots = 2f;
    public float knockBackShootForce;

    public float shootingAngleOffset;
    public float shootingAngleRandomCone;

    private float betweenShotCount;

    protected virtual void Start()
    {
        if (gun == null)
        {
            Debug.LogWarning("No Gun in " + name);
        }

        // The first shot waits one full interval after Start.
        betweenShotCount = timeBetweenShots;
    }

    protected override void BehaviourFixedUpdate()
    {
        if (IsDetecting())
        {
            Vector3 distanceToPlayer = GetDistance();

            betweenShotCount -= Time.deltaTime;
            if (betweenShotCount <= 0)
            {
                Shoot();
            }

            RotateTowardsFollowee(distanceToPlayer);
            if (needToRotateBeforeMoving && !IsRotatedTowardsPlayer())
            {
                return;
            }

            FloatUpdate(distanceToPlayer);
        }
    }
    protected void Shoot()
    {
        Vector2 aimDir = GetShootDirection();
        gun.SetAim(aimDir);

        gun.Shoot(projectilePrefab, 0, 0);

        if (knockBackShootForce > 0)
        {
            // Impulse opposite to the aim direction, giving recoil.
            body.AddForce(aimDir * -1 * knockBackShootForce, ForceMode2D.Impulse);
        }

        betweenShotCount = timeBetweenShots;
    }

    protected Vector2 GetShootDirection()
    {
        Vector2 aimDir;

        if (shootToRotation)
        {
            aimDir = transform.up;
        }
        else
        {
            aimDir = GetDistance();
            Debug.LogFormat("Shooting direction is {0}", aimDir);
        }

        // Only positive offsets are applied; zero or negative values leave the aim unchanged.
        if (shootingAngleOffset > 0)
        {
            aimDir = Quaternion.Euler(0, 0, shootingAngleOffset) * aimDir;
        }

        if (shootingAngleRandomCone > 0)
        {
            // Spread is uniform within half the cone on each side: a cone of 30 gives a rotation
            // between -15 and 15 degrees.
            float coneHalf = (shootingAngleRandomCone * 0.5f);
            float randomCone = Random.Range(-coneHalf, coneHalf);
            aimDir = Quaternion.Euler(0, 0, randomCone) * aimDir;
        }

        return aimDir;
    }
}
