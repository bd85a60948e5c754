using UnityEngine;

/// <summary>
/// Watches one target (the object tagged targetTag, the player by default) and tells whether it is
/// inside this object's bounds: the bounds of a collider when one is set, else a box of the given
/// size around offset, in this object's space. Checked every frame; the events fire on each change.
/// A dead target counts as outside.
/// </summary>
public class CheckBounds : MonoBehaviour
{
    public delegate void DelBoundsEvent();

    public event DelBoundsEvent OnInsideBounds;
    public event DelBoundsEvent OnOutsideBounds;

    public string targetTag = "Player";
    public Collider2D area;
    public Vector2 size = new Vector2(10, 10);
    public Vector2 offset;

    private Transform _target;
    private HealthContainer _targetHealth;
    private bool _inBounds;

    public bool InBounds
    {
        get
        {
            return _inBounds;
        }
    }

    /// <summary>
    /// The target while it exists and is alive, else null.
    /// </summary>
    public Transform Target
    {
        get
        {
            return IsTargetAlive() ? _target : null;
        }
    }

    public HealthContainer TargetHealth
    {
        get
        {
            return _target != null ? _targetHealth : null;
        }
    }

    /// <summary>
    /// The target's health target point when it has health, else its position; with no target,
    /// the center of the bounds.
    /// </summary>
    public Vector3 GetTargetPosition()
    {
        if (_target == null)
        {
            return GetCenter();
        }
        if (_targetHealth != null)
        {
            return _targetHealth.GetTargetPosition();
        }
        return _target.position;
    }

    /// <summary>
    /// From this object to the target; zero with no target.
    /// </summary>
    public Vector2 DistanceVector()
    {
        if (_target == null)
        {
            return Vector2.zero;
        }
        Vector3 distance = GetTargetPosition() - transform.position;
        return distance;
    }

    public Vector2 GetCenter()
    {
        if (area != null)
        {
            return area.bounds.center;
        }
        return transform.TransformPoint(offset);
    }

    private void Update()
    {
        FindTarget();
        SetInBounds(IsTargetAlive() && Contains(GetTargetPosition()));
    }

    /// <summary>
    /// A disabled checker sees nothing, so its listeners hear the target leave.
    /// </summary>
    private void OnDisable()
    {
        SetInBounds(false);
    }

    private void FindTarget()
    {
        if (_target != null)
        {
            return;
        }
        _targetHealth = null;
        GameObject found = GameObject.FindGameObjectWithTag(targetTag);
        if (found != null)
        {
            _target = found.transform;
            _targetHealth = found.GetComponentInChildren<HealthContainer>();
        }
    }

    private bool IsTargetAlive()
    {
        if (_target == null)
        {
            return false;
        }
        return _targetHealth == null || !_targetHealth.IsDead;
    }

    private bool Contains(Vector2 point)
    {
        if (area != null)
        {
            Bounds bounds = area.bounds;
            return point.x >= bounds.min.x && point.x <= bounds.max.x && point.y >= bounds.min.y && point.y <= bounds.max.y;
        }
        Vector3 local = transform.InverseTransformPoint(point);
        return Mathf.Abs(local.x - offset.x) <= size.x * 0.5f && Mathf.Abs(local.y - offset.y) <= size.y * 0.5f;
    }

    private void SetInBounds(bool value)
    {
        if (_inBounds == value)
        {
            return;
        }
        _inBounds = value;
        if (value)
        {
            if (OnInsideBounds != null)
            {
                OnInsideBounds();
            }
        }
        else if (OnOutsideBounds != null)
        {
            OnOutsideBounds();
        }
    }
}
