/*
 * Hides and re-shows a set of sprite renderers while the health container is invincible. The
 * HealthContainerFeedback base wires OnInvincible, UpdateInvincible and OnNotInvincible to the
 * container's events. OnInvincible restarts the elapsed timer, each update switches visibility by
 * phase, and OnNotInvincible turns every non-null renderer back on.
 */
using UnityEngine;
using HealthContainerInvincibleFeedback = HealthContainerFeedback.HealthContainerInvincibleFeedback;

public class BlinkingOnInvincible : HealthContainerFeedback, HealthContainerInvincibleFeedback
{
    public SpriteRenderer[] feedbacks;
    private float count;
    public int flickerTime = 20;
    private bool appearing = true;

    public void OnInvincible(IHealthContainer container)
    {
        count = 0f;
    }

    public void OnNotInvincible(IHealthContainer container)
    {
        foreach (SpriteRenderer feedback in feedbacks)
        {
            if (feedback == null) continue;
            if (!feedback.enabled) feedback.enabled = true;
        }
        // Resetting appearing means the next invincibility period starts by hiding the renderers.
        appearing = true;
    }

    public void UpdateInvincible()
    {
        count += Time.deltaTime;
        // Because count is multiplied by 100, flickerTime is in hundredths of a second. With
        // flickerTime 20, num cycles through 0..39, so renderers are hidden for the first 0.2 s of
        // every 0.4 s and shown for the rest.
        int num = (int) (count * 100f) % (this.flickerTime * 2);

        // The appearing flag makes the loops run only when the phase changes, not on every update.
        if (num < flickerTime && appearing)
        {
            foreach (SpriteRenderer feedback in feedbacks)
            {
                if (feedback == null) continue;
                feedback.enabled = false;
            }

            appearing = false;
        }
        else if (num >= flickerTime && !appearing)
        {
            foreach (SpriteRenderer feedback in feedbacks)
            {
                if (feedback == null) continue;
                feedback.enabled = true;
            }
            appearing = true;
        }
    }
}
