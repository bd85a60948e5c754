/*
 * Runs the timed drink of a health or mana flask on the player's animator. StartFlaskAnimation
 * starts a coroutine that plays the start sound, fires the per-type animation trigger and waits
 * timeToReallyUseFlask. It then applies the effect through the parent PlayerController, spawns the
 * per-type VFX and SFX, and fires FlaskStep. After waiting timeLockedByFlask, it tells
 * PlayerController the drink has ended. InterruptFlaskAnimation can cut this short, and
 * EndFlaskAnimation is reached on both paths.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class FlaskController : MonoBehaviour
{
    public enum FlaskType { HealthFlask, ManaFlask}

    [Serializable]
    public class FlaskFeedback
    {
        public FlaskType type;
        public InstantiatePrefabsHelper vfxs;
        public SoundEffect sfx;
        public Transform whereToInstantiate;

        public string animationTrigger = "TakePotionHealth";
        private int animationTriggerHash;

        public int AnimationTriggerHash
        {
            get
            {
                // A hash of 0 marks "not computed yet", so the trigger string is hashed on first
                // access and cached.
                if (animationTriggerHash == 0)
                {
                    animationTriggerHash = Animator.StringToHash(animationTrigger);
                }
                return animationTriggerHash;
            }
        }
    }

    //This timer is the total time the player will be stoped to use the flask
    public float timeToReallyUseFlask =1f;

    //This timer is the time we are going to catch the player to use the flask, if he goes
    //that amount of time without pressing the flask, we will use it anyway.
    public float timeLockedByFlask = 0.6f;
    public string flaskStepTrigger = "FlaskStep";
    

    private Animator anim;
    private int flaskStepTriggerHash;
    private PlayerController playerController;


    [Header("Feedbacks")] 
    public SoundEffect sfx_startFlask;
    public FlaskFeedback[] feedbacksOfFlasks;

    private AnimatorEventsGetter getter;

    private Coroutine flaskRoutine;
    /// <summary>
    /// True only between the drink trigger and the effect, so an interrupt knows whether FlaskStep
    /// still has to be fired.
    /// </summary>
    private bool waitingForEndFlask;

    private void Awake()
    {
        playerController = GetComponentInParent<PlayerController>();
        anim = GetComponent<Animator>();
        getter = new AnimatorEventsGetter(anim);
        flaskStepTriggerHash = Animator.StringToHash(flaskStepTrigger);
    }

    public void StartFlaskAnimation(FlaskType type)
    {
        // The handle is kept so InterruptFlaskAnimation can stop this routine.
        flaskRoutine = StartCoroutine(FlaskRoutine(type));
    }

    public void InterruptFlaskAnimation()
    {
        if (flaskRoutine != null)
        {
            StopCoroutine(flaskRoutine);

            // The animator only gets FlaskStep here if the routine had not reached it yet, so it
            // receives the trigger exactly once either way.
            if (waitingForEndFlask)
            {
                anim.SetTrigger(flaskStepTriggerHash);
            }
        }

        // This runs even when no routine was active, so PlayerController is notified on every
        // interrupt call.
        EndFlaskAnimation();
    }

    IEnumerator FlaskRoutine(FlaskType type)
    {
        FeedbackStartFlask();

        // Returns null when no feedback entry matches type; the drink then runs without its
        // animation trigger and feedback.
        FlaskFeedback feedbackToUse = GetFlaskFeedback(type);

        if (feedbackToUse != null)
            anim.SetTrigger(feedbackToUse.AnimationTriggerHash);

        waitingForEndFlask = true;
        yield return new WaitForSeconds(timeToReallyUseFlask);

        // The effect is applied only after the full wait, so an interrupt before this point
        // cancels the flask's effect.
        FlaskEffect(type);
        FlaskEffectFeedback(feedbackToUse);
        //Trigger FlaskStep
        anim.SetTrigger(flaskStepTriggerHash);
        waitingForEndFlask = false;

        yield return new WaitForSeconds(timeLockedByFlask);
        EndFlaskAnimation();
    }

    public void FlaskEffectByAnimation()
    {
    }

    protected void FlaskEffect(FlaskType type)
    {
        playerController.FlaskEffect(type);
    }

    private void FlaskEffectFeedback(FlaskFeedback feedback)
    {

        if (feedback != null)
        {

            // Falls back to this object's transform when no spawn point is set.
            Transform whereToInstantiate = feedback.whereToInstantiate != null ? feedback.whereToInstantiate : transform;

            feedback.vfxs.Instantiate(whereToInstantiate);
            feedback.sfx.PlaySound(whereToInstantiate);
        }


    }

    private FlaskFeedback GetFlaskFeedback(FlaskType type)
    {
        // Takes the first entry with a matching type; later duplicates are ignored and null comes
        // back when none match.
        return feedbacksOfFlasks.FirstOrDefault(x => x.type == type);
    }

    private void FeedbackStartFlask()
    {
        sfx_startFlask.PlaySound(transform);
    }

    private void EndFlaskAnimation()
    {
        flaskRoutine = null;
        playerController.EndedFlaskAnimation();
    }
}
