/*
 * Base for AI components that can be tied to a HealthContainer, so the agent disables itself when
 * that container dies; it also offers a signed axis distance. Overrides must call the base
 * OnEnable and OnDisable to keep the OnDie subscription paired.
 */
using UnityEngine;

public abstract class AI_Agent : MonoBehaviour {
    public HealthContainer disableWhenDead;
    public bool pausableWhenPauseAllAgents = true;

    private delegate void DelAgentEvent ();

    private static event DelAgentEvent OnPause;
    private static event DelAgentEvent OnResume;

    protected virtual void Awake () { }

    /// <summary>
    /// Searches children, including this object, first, then parents.
    /// </summary>
    protected virtual void Reset () {
        if (disableWhenDead == null) {
            disableWhenDead = GetComponentInChildren<HealthContainer> ();
        }
        if (disableWhenDead == null) {
            disableWhenDead = GetComponentInParent<HealthContainer> ();
        }
    }

    protected virtual void OnEnable () {
        if (disableWhenDead != null) {
            disableWhenDead.OnDie += WhenDisablerHealthIsDead;
        }
    }
    protected virtual void OnDisable () {
        if (disableWhenDead != null) {
            disableWhenDead.OnDie -= WhenDisablerHealthIsDead;
        }
    }

    /// <summary>
    /// Disabling runs OnDisable, which removes this handler.
    /// </summary>
    private void WhenDisablerHealthIsDead (HealthEffectType type, IHealthContainer health) {
        enabled = false;
    }

    /// <summary>
    /// Signed distance along a unit axis: offsets (3,4) and (-3,4) on axis right give 3 and -3. The
    /// Vector2 conversion drops z.
    /// </summary>
    public float GetDistanceInAxis (Transform toFollow, Vector3 axis) {
        Vector3 distance = toFollow.position - transform.position;
        Vector2 distanceInAxis = Vector3.Project (distance, axis);

        return distanceInAxis.magnitude * Vector3.Dot (distanceInAxis.normalized, axis);
    }
}
