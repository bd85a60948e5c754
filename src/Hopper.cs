using DG.Tweening;
using UnityEngine;

/// <summary>
/// A platformer that hops, when told, onto the platform met on the way from its center to a
/// position: after delayBeforeHop it flies there in a straight line at hopSpeed and lands with its
/// up along the surface normal. It fails when nothing to land on is found within maxHopDistance.
/// New commands are ignored until the current hop ends. It takes the ground under it on Start.
/// </summary>
public class Hopper : Platformer
{
    public delegate void DelHopEvent();
    public delegate void DelHopTarget(Vector3 target);

    public event DelHopTarget OnCommandedHop;
    public event DelHopTarget OnStartHop;
    public event DelHopEvent OnFailHop;
    public event DelHopEvent OnFinishHop;

    /// <summary>
    /// The center in local space, relative to the feet.
    /// </summary>
    public Vector2 centerOffset = new Vector2(0, 0.5f);
    public float delayBeforeHop = 0.3f;
    public float hopSpeed = 12f;
    public float maxHopDistance = 15f;
    /// <summary>
    /// How far past the commanded position the landing is still searched.
    /// </summary>
    public float reachPastTarget = 1f;

    private bool _commanded;
    private float _delayCount;
    private Vector3 _commandedTarget;
    private Tween _hopTween;

    public Vector3 Center
    {
        get
        {
            return transform.TransformPoint(centerOffset);
        }
    }

    private void Start()
    {
        Teleport(transform.position, transform.rotation);
    }

    public void HopOn(Vector3 position)
    {
        if (_commanded || IsMoving())
        {
            return;
        }
        _commanded = true;
        _commandedTarget = position;
        _delayCount = delayBeforeHop;
        if (OnCommandedHop != null)
        {
            OnCommandedHop(position);
        }
    }

    private void Update()
    {
        if (!_commanded)
        {
            return;
        }
        _delayCount -= Time.deltaTime;
        if (_delayCount > 0)
        {
            return;
        }
        _commanded = false;
        Hop(_commandedTarget);
    }

    private void Hop(Vector3 target)
    {
        Vector3 center = Center;
        Vector3 toTarget = target - center;
        float distance = Mathf.Min(toTarget.magnitude + reachPastTarget, maxHopDistance);
        RaycastHit2D hit = RaycastPlatforms(center, toTarget, distance);
        Platform platform = hit.collider != null ? hit.collider.GetComponentInParent<Platform>() : null;
        if (platform == null || hit.distance <= 0 || !HitHasPlatformLayer(hit) || toTarget.sqrMagnitude == 0)
        {
            if (OnFailHop != null)
            {
                OnFailHop();
            }
            return;
        }

        Vector3 landing = hit.point;
        Quaternion landingRotation = Quaternion.Euler(0, 0, Mathf.Atan2(hit.normal.y, hit.normal.x) * Mathf.Rad2Deg - 90);
        Transform parent = platform.gameObject != hit.collider.gameObject ? hit.collider.transform.parent : platform.transform;
        if (OnStartHop != null)
        {
            OnStartHop(landing);
        }

        // Like a jump: off the old ground, moving, and already on the new ground, so the flight is
        // made in its space and follows it if it moves.
        RemoveFromGround();
        SetMovingState(true);
        ChangeGround(platform, parent);
        Vector3 localLanding = parent.InverseTransformPoint(landing);
        Quaternion localRotation = Quaternion.Inverse(parent.rotation) * landingRotation;
        float duration = Vector3.Distance(transform.position, landing) / hopSpeed;
        _hopTween = transform.DOLocalMove(localLanding, duration)
            .SetEase(Ease.Linear)
            .OnComplete(() =>
            {
                transform.localRotation = localRotation;
                _hopTween = null;
                SetMovingState(false);
                if (OnFinishHop != null)
                {
                    OnFinishHop();
                }
            });
    }

    /// <summary>
    /// Cancels a pending command and stops a hop where it is (without its finish).
    /// </summary>
    public override void StopMoving()
    {
        _commanded = false;
        if (_hopTween != null)
        {
            _hopTween.Kill(false);
            _hopTween = null;
        }
        SetMovingState(false);
    }
}
