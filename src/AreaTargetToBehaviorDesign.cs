/*
 * Marks a rectangle, sized by areaSize and centered on this object, that pushes rigidbodies back
 * inside it. When a collider with a PlayerController in its parents enters the trigger, the
 * rectangle is captured into _rect and this instance becomes the static currentTarget, which
 * ForceRelativeToAreaTarget reads. Leaving the trigger or disabling clears currentTarget only if
 * it still points here, so an area entered later stays current.
 */
using BehaviorDesigner.Runtime;
using UnityEngine;

public class AreaTargetToBehaviorDesign : MonoBehaviour {
    Rect _rect;
    [SerializeField]
    Vector2 areaSize = new Vector2(15, 10);

    public float strength = 10;

    public Rect GetRectInWorld() {
        return _rect;
    }

    /// <summary>
    /// Each axis is handled on its own: being outside on that axis adds strength toward the rect,
    /// and being inside adds nothing. With _rect from (-7.5,-5) to (7.5,5) and strength 10, (-10,0)
    /// gives (10,0) and (-10,8) gives (10,-10).
    /// </summary>
    public Vector2 GetForceAt(Vector2 position) {
        Vector2 v = Vector2.zero;
        if (position.x < _rect.xMin) {
            v += Vector2.right * strength;
        } else if (position.x > _rect.xMax) {
            v += Vector2.left * strength;
        }

        if (position.y < _rect.yMin) {
            v += Vector2.up * strength;
        } else if (position.y > _rect.yMax) {
            v += Vector2.down * strength;
        }

        return v;
    }

    protected virtual void OnDrawGizmos() {
        if (currentTarget == this) {
            OnDrawGizmosSelected();
        }
    }

    protected virtual void OnDrawGizmosSelected() {
        Rect rect = new Rect((Vector2)transform.position - areaSize / 2, areaSize);

        Vector2 first = new Vector2(rect.xMin, rect.yMin);
        Vector2 second = new Vector2(rect.xMin, rect.yMax);
        Vector2 third = new Vector2(rect.xMax, rect.yMax);
        Vector2 fourth = new Vector2(rect.xMax, rect.yMin);

        Gizmos.color = new Color(0.8f, 0.8f, 1f, 1f);
        Gizmos.DrawLine(first, second);
        Gizmos.DrawLine(second, third);
        Gizmos.DrawLine(third, fourth);
        Gizmos.DrawLine(fourth, first);

        // The diagonals' alpha follows strength and is fully opaque at 10.
        Gizmos.color = new Color(0.3f, 0.3f, 1f, strength / 10f);
        Gizmos.DrawLine(fourth, second);
        Gizmos.DrawLine(first, third);

    }

    public static AreaTargetToBehaviorDesign currentTarget = null;
    private void OnTriggerEnter2D(Collider2D collision) {
        if (collision.GetComponentInParent<PlayerController>() == null) {
            return;
        }

        // This is the only place _rect is set, so it keeps the position at entry time; before any
        // entry it is the default empty rect.
        _rect = new Rect((Vector2)transform.position - areaSize / 2, areaSize);
        currentTarget = this;

    }
    private void OnTriggerExit2D(Collider2D collision) {
        if (collision.GetComponentInParent<PlayerController>() == null) {
            return;
        }
        if (currentTarget == this) {
            currentTarget = null;
        }
    }

    void OnDisable() {
        if (currentTarget == this) {
            currentTarget = null;
        }
    }
}
