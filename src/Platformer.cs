/*
 * Base for characters that stand on platforms: it tracks the current platform and the grounded and
 * moving flags, parents itself to its ground, raises OnStateUpdated on each state change and
 * relays OnGroundBeingDestroyed from the ground it stands on. Raycast and box-cast helpers search
 * the platform and wall layers, and the box cast picks the hit nearest a preferred point.
 * Subclasses call CheckGround or ChangeGround to land and RemoveFromGround to leave. Recoil from
 * child guns is passed on as a force to the current platform's IReactivePlatform, if it has one.
 */
using UnityEngine;

public abstract class Platformer : MonoBehaviour
{
    /// <summary>
    /// A default hit with no collider, returned as the no-hit result.
    /// </summary>
    public static RaycastHit2D EMPTY_RAYCAST = new RaycastHit2D();
    public  delegate void DelOnGroundBeingDestroyed();
    public delegate void DelOnStateUpdated();
    public delegate void DelOnStateUpdatedTransformInfo(Transform position);
    public event DelOnGroundBeingDestroyed OnGroundBeingDestroyed;
    public event DelOnStateUpdated OnStateUpdated;
    [SerializeField]
    protected LayerMask _platformLayers;
    [SerializeField]
    protected LayerMask _wallLayers;
    public abstract void StopMoving();

    Gun[] recoilGuns;
    Platform _currentPlatform;
    IReactivePlatform _currentReactivePlatform;
    public float groundCheckDistance = 0.1f;
    public bool _isGrounded;
    public bool _isMoving;
    protected bool DebugCasts { get { return false; } }
    RaycastHit2D[] _boxcastResultsCache;
    protected LayerMask raycastLayers
    {
        get
        {
            // Bitwise OR, so casts see both layer sets.
            return _platformLayers | _wallLayers;
        }
    }

    public bool useGunsRecoilToReactivePlatforms = true;
    [SerializeField]
    bool _debugCasts = true;
    public Enabler enabledWhenUngrounded;
    public Enabler enabledWhenGrounded;
    #region Platform Detection
    #region Raycast
    protected RaycastHit2D RaycastPlatforms(Vector2 origin, Vector2 direction, float distance)
    {
        if (DebugCasts)
            Debug.DrawRay(origin, direction.normalized * distance, Color.red);
        return Physics2D.Raycast(origin, direction, distance, raycastLayers);
    }
    #endregion
    #region BoxCast
    protected RaycastHit2D BoxCastBasedOnRaycastPlatforms(RaycastHit2D oldHit, Vector2 oldDirection, Transform origin, Vector2 size, float distance, bool dontLetBoxCastToGround = true, bool pivotOnCenter = false)
    {

        bool hasOldHit = oldHit.collider != null;
        float angle = 0;
        if (hasOldHit)
        {
            // The box is turned so its up faces the hit normal: normal (0,1) gives atan2 of 90
            // degrees, so an angle of 0.
            angle = Mathf.Atan2(oldHit.normal.y, oldHit.normal.x) * Mathf.Rad2Deg - 90;
        }
        else
        {
            angle = Mathf.Atan2(oldDirection.y, oldDirection.x) * Mathf.Rad2Deg - 90;
        }
        Vector2 offset = Vector2.zero;
        Vector2 up = origin.up;
        Vector2 originPos = (Vector2)origin.position + offset;
        
        Vector2 dir = Vector2.up;
        if (hasOldHit)
        {
            // Aims from the origin toward the earlier hit point; with no hit, the earlier
            // direction is used.
            dir = oldHit.point - originPos;
        }
        else
        {
            dir = oldDirection;
        }
        dir *= distance;
        var xa = Mathf.Abs(dir.x);
        var ya = Mathf.Abs(dir.y);
        //fix as "difference of the diffs", to have it straight.
        if (xa > ya)
        {
            // The dominant axis is lengthened by half the gap between the axes, so (4,2) becomes
            // (5,2).
            dir.x += Mathf.Sign(dir.x) * (xa - ya) * 0.5f;
        }
        else if (ya > xa)
        {
            dir.y += Mathf.Sign(dir.y) * (ya - xa) * 0.5f;
        }
        if (hasOldHit)
        {
            //give the boxcast the normal so it can always be left from the platform.
            dir += oldHit.normal;
        }
        // Used only to choose among several hits: the earlier hit point, or a point distance away
        // along the adjusted direction.
        Vector2 mostWantedPos;
        if (hasOldHit)
        {
            mostWantedPos = oldHit.point;
        }
        else
        {
            mostWantedPos = (Vector2)origin.position + dir.normalized * distance;
        }
        // While grounded, the cast direction is kept within 90 degrees of the character's up so it
        // does not reach into the surface it stands on.
        if (dontLetBoxCastToGround && IsGrounded())
        {
            return BoxCastPlatformsMaxAngle(originPos, size, angle, dir, distance, mostWantedPos, up, 90, true);
        }
        else
        {
            return BoxCastPlatforms(originPos, size, angle, dir, distance, mostWantedPos, true);
        }

    }
    protected RaycastHit2D BoxCastPlatformsMaxAngle(Vector2 origin, Vector2 size, float boxAngle, Vector2 direction, float distance, Vector2 mostWantedPosition, Vector2 maxAngleWith, float directionMaxAngle, bool onlyPlatforms)
    {
        float angle = Vector2.Angle(maxAngleWith, direction);
        if (angle > directionMaxAngle)
        {
            // With a max magnitude change of 0 the result keeps maxAngleWith's length, and only
            // the direction matters to the cast; up (0,1) and direction (1,-1), 135 degrees apart,
            // become (1,0).
            direction = Vector3.RotateTowards(maxAngleWith, direction, directionMaxAngle * Mathf.Deg2Rad, 0);
        }
        return BoxCastPlatforms(origin, size, boxAngle, direction, distance, mostWantedPosition, onlyPlatforms);
    }
    protected RaycastHit2D BoxCastPlatforms(Vector2 origin, Vector2 size, float boxAngle, Vector2 direction, float distance, Vector2 mostWantedPosition, bool onlyPlatforms)
    {
        if (DebugCasts)
        {
            var quat = Quaternion.Euler(0, 0, boxAngle);
            var secondSize = new Vector2(-size.x, size.y);
            var color = Color.magenta;
            color.b += 0.2f;
            color.g += 0.1f;
            color.a = 0.6f;
            Debug.DrawRay(origin - (Vector2)(quat * size * 0.5f), direction.normalized * distance, color);
            Debug.DrawRay(origin + (Vector2)(quat * size * 0.5f), direction.normalized * distance, color);
            Debug.DrawRay(origin - (Vector2)(quat * secondSize * 0.5f), direction.normalized * distance, color);
            Debug.DrawRay(origin + (Vector2)(quat * secondSize * 0.5f), direction.normalized * distance, color);
        }
        if (_boxcastResultsCache == null)
        {
            // A four-slot buffer allocated once per instance; any hits beyond four are not
            // returned.
            _boxcastResultsCache = new RaycastHit2D[4];
        }
        int hitStranspassing = Physics2D.BoxCastNonAlloc(origin, size, boxAngle, direction, _boxcastResultsCache, distance, onlyPlatforms?_platformLayers : raycastLayers);

        if (hitStranspassing == 0)
        {
            return EMPTY_RAYCAST;
        }
        else if (hitStranspassing == 1)
        {
            return _boxcastResultsCache[0];
        }

        // The hit nearest mostWantedPosition wins, and a tie keeps the earlier one.
        float dist = Vector2.Distance(_boxcastResultsCache[0].point, mostWantedPosition);
        var minDistHit = _boxcastResultsCache[0];
        for (int i = 1; i < hitStranspassing; i++)
        {
            // This line is drawn for every extra hit, whatever DebugCasts returns.
            Debug.DrawLine(origin, _boxcastResultsCache[i].point, Color.green, 0.2f);
            float auxDist = Vector2.Distance(_boxcastResultsCache[i].point, mostWantedPosition);
            if (auxDist < dist)
            {
                dist = auxDist;
                minDistHit = _boxcastResultsCache[i];
            }
        }
        return minDistHit;
    }
    #endregion
    protected bool HitHasPlatformLayer(RaycastHit2D hit)
    {
        if (hit.collider == null)
            return false;
        return _platformLayers.Contains(hit.collider.gameObject.layer);
    }
    #endregion
    protected virtual  void Awake()
    {
        if (useGunsRecoilToReactivePlatforms)
        {
            // Guns are gathered once here, and OnEnable and OnDisable check the same flag before
            // using the array.
            recoilGuns = GetComponentsInChildren<Gun>();
        }
    }

    #region Moving
    protected virtual void OnEnable()
    {
        if (useGunsRecoilToReactivePlatforms)
        {
            foreach (var gun in recoilGuns)
            {
                gun.OnRecoil += OnGunRecoil;
            }
        }
    }
    protected virtual void OnDisable()
    {
        if (useGunsRecoilToReactivePlatforms)
        {
            foreach (var gun in recoilGuns)
            {
                gun.OnRecoil -= OnGunRecoil;
            }
        }
    }
    public bool IsMoving()
    {
        return _isMoving;
    }
    protected void SetMovingState(bool val)
    {
        // A repeated value raises no event.
        if (_isMoving == val)
            return;

        _isMoving = val;

        DispatchStateUpdated();
    }
    #endregion

    #region Ground
    public Platform currentPlatform
    {
        get
        {
            return _currentPlatform;
        }
        private set
        {
            // The old platform is unhooked and told of the step-off before the new one is told of
            // the step-on; setting the same platform again runs both.
            if (_currentPlatform != null)
            {
                _currentPlatform.OnPlatformBeingDestroyed -= DispatchPlatformBeingDestroyed;
                _currentPlatform.JustSteppedOff(this);
            }
            _currentPlatform = value;
            if (value != null)
            {
                _currentPlatform.JustSteppedOn(this);
                _currentPlatform.OnPlatformBeingDestroyed += DispatchPlatformBeingDestroyed;
                // The reactive platform is looked up only on the platform's own GameObject.
                _currentReactivePlatform = value.GetComponent<IReactivePlatform>();
            }
            else
            {
                _currentReactivePlatform = null;
            }
        }
    }
    string GetPlatformFullName(Platform platform)
    {
        if (platform == null)
            return "<null>";
        var transform = platform.transform;
        var name = string.Empty;
        for (; transform != null; transform = transform.parent)
        {
            // Names go from leaf to root, each followed by a dot, for example "Rock.Level.".
            name += transform.name + ".";
        }

        return name;
    }

    protected IReactivePlatform currentReactivePlatform
    {
        get
        {
            return _currentReactivePlatform;
        }
    }



    public bool IsGrounded()
    {
        return _isGrounded;
    }
    void SetGroundedState(bool val)
    {
        if (_isGrounded == val)
            return;

        _isGrounded = val;
        // The two enablers always get opposite states, and the event fires once per actual change.
        enabledWhenGrounded.SetEnabled(val);
        enabledWhenUngrounded.SetEnabled(!val);
        DispatchStateUpdated();

    }
    protected void ChangeGround(Platform platform, Transform parent = null)
    {
        // A null platform is ignored and does not unground the character.
        if (platform == null) return;

        if (parent == null)
        {
            parent = platform.transform;
        }
        if (IsGrounded() && platform == _currentPlatform && parent == transform.parent) return; //we are already on this!
        transform.SetParent(parent);

        currentPlatform = platform;
        SetGroundedState(true);

    }
    public void RemoveFromGround()
    {
        if (!IsGrounded()) return;

        // Moves the character to the scene root before the platform is released.
        transform.SetParent(null);
        currentPlatform = null;
        SetGroundedState(false);
    }
    public void ForceAddToGround(Platform platform)
    {
        // Parents under the platform's parent rather than the platform itself, so platform must
        // not be null.
        ChangeGround(platform, platform.transform.parent);
    }

    protected virtual bool CheckGround(RaycastHit2D hit)
    {
        if (hit.collider != null)
        {

            Platform platform = hit.collider.GetComponentInParent<Platform>();
            if (platform != null)
            {
                if (HitHasPlatformLayer(hit))
                {
                    transform.position = hit.point;
                    // The character snaps to the hit and faces the normal, then its x and y
                    // rotation are zeroed to keep it turning only in the 2D plane.
                    transform.up = hit.normal;
                    var vector = transform.rotation.eulerAngles;
                    vector.y = 0;
                    vector.x = 0;
                    transform.rotation = Quaternion.Euler(vector);


                    // When the hit collider is a child of the platform, the character is parented
                    // to that collider's parent so it follows the sub-part it landed on.
                    ChangeGround(platform, platform.gameObject != hit.collider.gameObject ? hit.collider.transform.parent : null);
                    return true;
                }
                return false;
            }

        }

        return false;
    }

    public void Teleport(Vector3 position, Quaternion rotation)
    {
        transform.position = position;
        transform.rotation = rotation;
        
        
        // Probes straight down from the new up for groundCheckDistance; if nothing is found the
        // current ground is left as it was.
        CheckGround(RaycastPlatforms(transform.position, -transform.up, groundCheckDistance));

    }
    #endregion
    protected void DispatchStateUpdated()
    {
        if (OnStateUpdated != null)
            OnStateUpdated();

    }
    void DispatchPlatformBeingDestroyed()
    {
        if (OnGroundBeingDestroyed != null)
            OnGroundBeingDestroyed();
    }
    protected virtual void OnDestroy()
    {
        if (_currentPlatform)
            _currentPlatform.OnPlatformBeingDestroyed -= DispatchPlatformBeingDestroyed;
    }

    void OnGunRecoil(Vector2 recoilForce)
    {
        // Recoil is applied at the character's own position.
        ApplyForceToGround(recoilForce, transform.position);
    }

    public virtual void ApplyForceToGround(Vector2 force, Vector2 origin)
    {
        // The force is forwarded only while the reactive platform is enabled.
        if (_currentReactivePlatform != null && _currentReactivePlatform.enabled)
            _currentReactivePlatform.ApplyForce(force, origin);
    }
}
