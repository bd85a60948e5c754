/*
 * A page driven by PagesLayout: Show activates the object and sets the show trigger, and Hide sets
 * the hide trigger or, with no Animator, deactivates the object at once.
 */
using UnityEngine;
using UnityEngine.Events;

public class PagesLayoutElement : MonoBehaviour {

    public Animator animator;

    public string animShowTrigger = "Show";

    public string animHideTrigger = "Hide";

    public void Awake() {
        animator = GetComponent<Animator> ();
    }

	public void Show() {
        gameObject.SetActive (true);
        // The trigger is set only once the Animator reports it is initialized.
        if (animator != null && animator.isInitialized) {
            animator.SetTrigger (animShowTrigger);
        }
    }

    public void Hide() {
        if (animator != null) {
            animator.SetTrigger (animHideTrigger);
        } else {
            Deactivate ();
        }
    }

    public void Deactivate() {
        gameObject.SetActive (false);
    }

}
