/*
 * Drives an Animator's parameters from 2D trigger overlaps. Entering the collider fires the enter
 * trigger and sets the inside bool true and the outside bool false; leaving fires the exit trigger
 * and flips both bools. On enable, the in or out state is applied at once, depending on
 * setAsOutOnEnable. Any parameter whose name is empty is skipped, and nothing happens without an
 * animator.
 */
using UnityEngine;

[RequireComponent (typeof (Collider2D))]
public class AnimatorParameterCollider : MonoBehaviour {
    public Animator animator;

    public bool setAsOutOnEnable = true;

    public string enterTrigger = string.Empty;
    public string exitTrigger = string.Empty;
    public string insideBool = string.Empty;
    public string outsideBool = string.Empty;

    public void OnEnable () {
        if (setAsOutOnEnable) { SetAsOut (); } else { SetAsIn (); }
    }

    [Button]
    public void SetAsIn () {
        if (animator == null) return;

        if (enterTrigger != string.Empty) {
            animator.SetTrigger (enterTrigger);
        }
        if (insideBool != string.Empty) {
            animator.SetBool (insideBool, true);
        }
        if (outsideBool != string.Empty) {
            animator.SetBool (outsideBool, false);
        }

    }

    [Button]
    public void SetAsOut () {
        if (animator == null) return;

        if (exitTrigger != string.Empty) {
            animator.SetTrigger (exitTrigger);
        }
        if (insideBool != string.Empty) {
            animator.SetBool (insideBool, false);
        }
        if (outsideBool != string.Empty) {
            animator.SetBool (outsideBool, true);
        }
    }

    /// <summary>
    /// Any overlapping 2D collider counts, because the collision argument is never inspected.
    /// </summary>
    public void OnTriggerEnter2D (Collider2D collision) {
        SetAsIn ();
    }
    public void OnTriggerExit2D (Collider2D collision) {
        SetAsOut ();
    }
}
