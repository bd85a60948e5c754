using UnityEngine;

/// <summary>
/// A platformer that walks along its ground, left or right of its own up, at groundSpeed. It
/// follows the surface (snapping to it and turning with its normal) and passes onto touching
/// platforms; a wall ahead or the end of the ground blocks it (it keeps its state but stops
/// moving). Without ground it falls along its down until it lands, then takes up again the last
/// movement it was given.
/// </summary>
public class Walker : Platformer
{
    public enum Movement
    {
        STOP,
        LEFT,
        RIGHT,
        FALL
    }

    public float groundSpeed = 3f;
    public float fallSpeed = 8f;
    /// <summary>
    /// Height above the feet from which the ground ahead is searched and at which walls are felt.
    /// </summary>
    public float probeHeight = 0.5f;
    /// <summary>
    /// How far ahead of the feet a wall stops the walker.
    /// </summary>
    public float wallDistance = 0.5f;

    /// <summary>
    /// Fired on every change of movingState, before OnStateUpdated.
    /// </summary>
    public event DelOnStateUpdated OnWalkerStateUpdated;

    private Movement _movingState = Movement.STOP;
    private Movement _resumeMovement = Movement.STOP;

    public Movement movingState
    {
        get
        {
            return _movingState;
        }
    }

    /// <summary>
    /// FALL drops the walker off its ground. Any other movement is applied at once, or, while
    /// falling, kept for when it lands.
    /// </summary>
    public void SetMovement(Movement movement)
    {
        if (movement == Movement.FALL)
        {
            if (IsGrounded())
            {
                RemoveFromGround();
            }
            ChangeState(Movement.FALL);
            return;
        }
        _resumeMovement = movement;
        if (_movingState == Movement.FALL && !IsGrounded())
        {
            return;
        }
        ChangeState(movement);
    }

    public override void StopMoving()
    {
        SetMovement(Movement.STOP);
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        OnGroundBeingDestroyed += FallFromGround;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        OnGroundBeingDestroyed -= FallFromGround;
    }

    private void FallFromGround()
    {
        RemoveFromGround();
        ChangeState(Movement.FALL);
    }

    /// <summary>
    /// Walking counts as moving until a step is blocked; STOP is not moving; falling is.
    /// </summary>
    private void ChangeState(Movement movement)
    {
        if (_movingState == movement)
        {
            return;
        }
        _movingState = movement;
        _isMoving = movement != Movement.STOP;
        if (OnWalkerStateUpdated != null)
        {
            OnWalkerStateUpdated();
        }
        DispatchStateUpdated();
    }

    private void FixedUpdate()
    {
        if (!IsGrounded())
        {
            FallStep();
        }
        else if (_movingState == Movement.LEFT || _movingState == Movement.RIGHT)
        {
            WalkStep();
        }
    }

    private void FallStep()
    {
        Vector2 down = -transform.up;
        Vector2 feet = transform.position;
        float step = fallSpeed * Time.deltaTime;
        // Starts a little up so ground right under the feet is found too.
        RaycastHit2D hit = RaycastPlatforms(feet - down * probeHeight, down, probeHeight + step);
        if (hit.collider != null && hit.distance > 0)
        {
            if (StickTo(hit))
            {
                ChangeState(_resumeMovement);
            }
            return;
        }
        if (_movingState != Movement.FALL)
        {
            ChangeState(Movement.FALL);
        }
        transform.position += (Vector3)(down * step);
    }

    private void WalkStep()
    {
        float step = groundSpeed * Time.deltaTime;
        if (step <= 0)
        {
            return;
        }
        Vector2 ahead = transform.right * (_movingState == Movement.RIGHT ? 1 : -1);
        Vector2 up = transform.up;
        Vector2 feet = transform.position;

        RaycastHit2D wall = RaycastPlatforms(feet + up * probeHeight, ahead, step + wallDistance);
        if (wall.collider != null)
        {
            SetMovingState(false);
            return;
        }
        Vector2 next = feet + ahead * step;
        RaycastHit2D ground = RaycastPlatforms(next + up * probeHeight, -up, probeHeight * 2 + groundCheckDistance);
        if (ground.collider == null || ground.distance <= 0 || !StickTo(ground))
        {
            SetMovingState(false);
            return;
        }
        SetMovingState(true);
    }

    /// <summary>
    /// Stands on the hit: on the same ground it only snaps to the point and normal; on another it
    /// changes ground (stepping off and on). False for a hit that is no platform.
    /// </summary>
    private bool StickTo(RaycastHit2D hit)
    {
        Platform platform = hit.collider.GetComponentInParent<Platform>();
        if (platform == null || !HitHasPlatformLayer(hit))
        {
            return false;
        }
        Transform parent = platform.gameObject != hit.collider.gameObject ? hit.collider.transform.parent : platform.transform;
        if (IsGrounded() && platform == currentPlatform && parent == transform.parent)
        {
            transform.position = hit.point;
            transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(hit.normal.y, hit.normal.x) * Mathf.Rad2Deg - 90);
            return true;
        }
        return CheckGround(hit);
    }
}
