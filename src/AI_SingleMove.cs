/*
 * Base for a one-off action that takes control from another AI component. Activate disables the
 * caller, enables this component and its Enabler, and raises OnStartAttack. Deactivate undoes this
 * and raises OnFinishAttack before the caller is re-enabled.
 */
using UnityEngine;
public abstract class AI_SingleMove : MonoBehaviour {
    public delegate void DelSingleMove (AI_SingleMove move);
    public event DelSingleMove OnStartAttack;
    public event DelSingleMove OnFinishAttack;

    [Header ("Joint objects and behaviours")]
    public Enabler enableWhenActive;
    /// <summary>
    /// When set, the Enabler stays on after Deactivate.
    /// </summary>
    public bool dontDisableWhenNotActive;

    private MonoBehaviour parentAI;
    protected Transform target;
    protected HealthContainer container;
    protected virtual void Awake () {
        // Starts disabled so it runs only after Activate.
        enabled = false;
    }

    public virtual void Activate (MonoBehaviour origin, Transform target) {
        parentAI = origin;
        this.target = target;
        origin.enabled = false;
        enabled = true;
        enableWhenActive.SetEnabled (true);
        if (OnStartAttack != null) {
            OnStartAttack.Invoke (this);
        }
    }

    public virtual void Deactivate () {
        if (!dontDisableWhenNotActive) {
            enableWhenActive.SetEnabled (false);
        }
        if (OnFinishAttack != null) {
            OnFinishAttack.Invoke (this);
        }

        enabled = false;
        if (parentAI != null) {
            parentAI.enabled = true;
        }
    }
}
