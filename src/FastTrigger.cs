using UnityEngine;

/// <summary>
/// A light-weight inspector event: Trigger sets a trigger parameter on an Animator and plays a
/// particle system, whichever of them is set.
/// </summary>
[System.Serializable]
public class FastTrigger
{
    public Animator animator;
    public string triggerName = string.Empty;
    public ParticleSystem particles;

    public void Trigger()
    {
        if (animator != null && !string.IsNullOrEmpty(triggerName))
            animator.SetTrigger(triggerName);
        if (particles != null)
            particles.Play();
    }
}
