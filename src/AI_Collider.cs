/*
 * Re-raises Unity's 2D collision and trigger messages for this object as C# events, so other
 * components can subscribe to its contacts.
 */
using UnityEngine;
public class AI_Collider : MonoBehaviour {
    public delegate void DelRigidbodyCollisionEvent (Collision2D collision);
    public delegate void DelTriggerEvent (Collider2D collided);

    public event DelRigidbodyCollisionEvent onEnterCollision;
    public event DelRigidbodyCollisionEvent onExitCollision;
    public event DelRigidbodyCollisionEvent onStayCollision;

    public event DelTriggerEvent onEnterTrigger;
    public event DelTriggerEvent onExitTrigger;
    public event DelTriggerEvent onStayTrigger;

    /// <summary>
    /// An event with no subscribers is null, so each message is passed on only when someone is
    /// listening.
    /// </summary>
    public void OnCollisionEnter2D (Collision2D collision) {
        if (onEnterCollision != null) { onEnterCollision.Invoke (collision); }
    }

    public void OnCollisionExit2D (Collision2D collision) {
        if (onExitCollision != null) { onExitCollision.Invoke (collision); }
    }

    public void OnCollisionStay2D (Collision2D collision) {
        if (onStayCollision != null) { onStayCollision.Invoke (collision); }
    }

    public void OnTriggerEnter2D (Collider2D collider) {
        if (onEnterTrigger != null) { onEnterTrigger.Invoke (collider); }
    }

    public void OnTriggerExit2D (Collider2D collider) {
        if (onExitTrigger != null) { onExitTrigger.Invoke (collider); }
    }

    public void OnTriggerStay2D (Collider2D collider) {
        if (onStayTrigger != null) { onStayTrigger.Invoke (collider); }
    }
}
