/*
 * Each LateUpdate pushes toRestrict back inside the limits of a Restriction and keeps an optional
 * Rigidbody2D in step. Without restrictBounds only the position is corrected; with it, the
 * combined bounds of its colliders form a box that follows toRestrict, and both corners of that
 * box are corrected. The correction is added to the position and the body's velocity, and can be
 * passed to child IForceable2D as an impulse.
 */
using UnityEngine;

public class MovementRestriction : MonoBehaviour {

    public Transform toRestrict;
    public Rigidbody2D toRestrictBody;

    public Restriction restriction;

    /**
     * Objeto dentro do qual a camera deve ficar
     */
    public Rigidbody2D restrictBounds;

    public bool useOnlyNonTriggersAsBounds = true;

    private Bounds bounds;

    private Vector3 centerBoundsOffset;

    public bool forceForceables;

    private IForceable2D[] forceables;

    [Header("Feedback")]

    private Vector3 oldRestriction;
    public FastTrigger onRestricted;

    private Collider2D[] _childrenColliders;

    /// <summary>
    /// Collected once from the active child colliders of restrictBounds and then cached; it stays
    /// null while restrictBounds is unset.
    /// </summary>
    private Collider2D[] ChildrenColliders {
        get {
            if (_childrenColliders != null) {
                return _childrenColliders;
            }
            if (restrictBounds == null) {
                return null;
            }

            _childrenColliders = restrictBounds.GetComponentsInChildren<Collider2D> (false);
            return _childrenColliders;
        }
    }

    void Reset() {
        toRestrict = transform;
    }

    void Awake() {
        GetBounds ();

        if (forceForceables) {
            forceables = GetComponentsInChildren<IForceable2D> ();
        }
    }

    void OnEnable() {
        GetBounds ();
    }

    private void GetBounds() {
        // Starts as a zero-size box at toRestrict, so the position always lies inside, and then
        // grows to cover each qualifying collider.
        bounds = new Bounds (toRestrict.position, Vector3.zero);
        Collider2D[] colliders = ChildrenColliders;
        if (colliders != null) {
            foreach (Collider2D child in colliders) {
                if (IsValidBounds(child)) {
                    bounds.Encapsulate (child.bounds);
                }
            }
        }
        // The offset lets the box follow toRestrict as it moves without recomputing collider
        // bounds each frame.
        centerBoundsOffset = bounds.center - toRestrict.position;
    }

    private bool IsValidBounds(Collider2D col) {
        if (col == null) {
            return false;
        }
        if (useOnlyNonTriggersAsBounds) {
            return !col.isTrigger;
        }

        return true;
    }

    void LateUpdate() {

        Vector3 restriction = Vector3.zero;

        if (restrictBounds != null) {
            restriction = RestrictCorrectionBounds ();
        } else {
            restriction = RestrictCorrectionPosition ();
        }

        toRestrict.position += restriction;

        if (toRestrictBody != null) {
            toRestrictBody.MovePosition (toRestrict.position);
            toRestrictBody.velocity += (Vector2) restriction;
        }

        float sqrMagnitude = restriction.sqrMagnitude;
        float oldSqrMagnitude = oldRestriction.sqrMagnitude ;
        // Fires only on the first frame of a correction, when the previous frame had none and this
        // one has some.
        if (oldSqrMagnitude == 0f && sqrMagnitude > oldSqrMagnitude) {
            onRestricted.Trigger ();
        }
        oldRestriction = restriction;

        if (forceForceables && restriction.sqrMagnitude > 0f) {
            foreach (IForceable2D f in forceables) {
                if (!f.Equals (null)) {
                    f.ApplyForce (restriction, ForceMode2D.Impulse);
                }
            }
        }
    }

    Vector3 RestrictCorrectionPosition() {
        return restriction.GetRestrictionVector (toRestrict.position);
    }

    Vector3 RestrictCorrectionBounds() {
        Vector3 myPos = toRestrict.position + centerBoundsOffset;

        Debug.DrawLine (myPos - bounds.size * 0.5f, myPos + bounds.size * 0.5f, Color.red);

        // Sums the corrections computed separately for the box's minimum and maximum corners.
        return restriction.GetRestrictionVector (myPos - bounds.size * 0.5f) + restriction.GetRestrictionVector (myPos + bounds.size * 0.5f);
    }

    public void OnDrawGizmosSelected() {
        restriction.DrawGizmos ();

        // Recomputes the box around toRestrict's current position so the gizmo matches it.
        GetBounds ();

        Gizmos.color = Color.red;
        Gizmos.DrawWireCube (toRestrict.position + centerBoundsOffset, bounds.size);
    }
}
