using UnityEngine;

/// <summary>
/// A jumper driven by an AI instead of input. Each frame it first raises OnJumperPreUpdate (the AI
/// aims then), and once it has held an aim with a jump target for aimTime seconds it jumps there.
/// It takes the ground under it on Start.
/// </summary>
public class JumperEnemy : Jumper
{
    public delegate void DelJumperEvent();

    public event DelJumperEvent OnJumperPreUpdate;

    /// <summary>
    /// The aim force used by StartAim/UpdateAim without one; it scales the search cone.
    /// </summary>
    public float aimForce = 1f;
    public float aimTime = 0.5f;

    private float _aimedTime;

    protected override void Awake()
    {
        if (raycastOrigin == null)
        {
            raycastOrigin = transform;
        }
        base.Awake();
    }

    private void Start()
    {
        Teleport(transform.position, transform.rotation);
    }

    public void StartAim(Vector2 direction)
    {
        StartAim(direction, aimForce);
    }

    public void UpdateAim(Vector2 direction)
    {
        UpdateAim(direction, aimForce);
    }

    private void Update()
    {
        if (OnJumperPreUpdate != null)
        {
            OnJumperPreUpdate();
        }
        if (!IsAiming() || !IsJumpTargeted() || IsMoving())
        {
            _aimedTime = 0;
            return;
        }
        _aimedTime += Time.deltaTime;
        if (_aimedTime >= aimTime)
        {
            _aimedTime = 0;
            JumpAttempt(AimDirection, AimForce);
        }
    }
}
