/*
 * Drives an Animator and a sprite's facing from a Walker's movement state. Each inspector entry
 * names an animator parameter and a state. In Awake, each entry is bound into a delegate that sets
 * its trigger, bool, int or float only while the walker is in that state. These delegates, plus a
 * flip delegate when a sprite is set, are added to the walker's OnWalkerStateUpdated on enable and
 * removed on disable.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

public class WalkerFeedback : MonoBehaviour {

    [System.Serializable]
    public class TriggerFeedbackEvent : WalkerFeedbackEvent {

        public override System.Action GetAnimatorFunction(Animator anim) {
            return () => {
                anim.SetTrigger(hash);
            };
        }

    }

    [System.Serializable]
    public class BoolFeedbackEvent : WalkerFeedbackEvent {

        public bool value;

        public override System.Action GetAnimatorFunction(Animator anim) {
            return () => {
                anim.SetBool(hash, value);
            };
        }
    }

    [System.Serializable]
    public class IntFeedbackEvent : WalkerFeedbackEvent {

        public int value;

        public override System.Action GetAnimatorFunction(Animator anim) {
            return () => {
                anim.SetInteger(hash, value);
            };
        }
    }

    [System.Serializable]
    public class FloatFeedbackEvent : WalkerFeedbackEvent {

        public float value;

        public override System.Action GetAnimatorFunction(Animator anim) {
            return () => {
                anim.SetFloat(hash, value);
            };
        }
    }

    [System.Serializable]
    public abstract class WalkerFeedbackEvent {
        public Walker.Movement when;
        public string ID;
        protected int hash;
        Platformer.DelOnStateUpdated function;

        /// <summary>
        /// Must run before GetFunction is used; when there is no walker, the delegate stays null.
        /// </summary>
        public void SetFunction(Animator anim, Walker walker) {
            if(walker == null) {
                return;
            }

            hash = Animator.StringToHash(ID);
            // The animator action is built once, and the state check runs on each update.
            var animatorFunc = GetAnimatorFunction(anim);
            function = () => {
                if (walker.movingState == when) {
                    animatorFunc();
                }
            };
        }

        public Platformer.DelOnStateUpdated GetFunction() {
            return function;
        }

        public abstract System.Action GetAnimatorFunction(Animator anim);

    }

    public enum EventKind {
        FLOAT,
        INT,
        BOOL,
        TRIGGER
    }

    public Walker walker;

    public Animator animator;

    public Transform spriteToFlip;
    public bool invertFlipDirection;

    public IntFeedbackEvent[] intEvents;
    public FloatFeedbackEvent[] floatEvents;
    public TriggerFeedbackEvent[] triggerEvents;
    public BoolFeedbackEvent[] boolEvents;

    List<WalkerFeedbackEvent> events;

    Platformer.DelOnStateUpdated flipFunc;

    private void Reset() {
        if (!walker) {
            walker = GetComponent<Walker>();
        }
    }

    void Awake() {
        if (!walker) {
            walker = GetComponent<Walker>();
        }
        if (animator == null) {
            animator = GetComponentInChildren<Animator>();
        }

        InitializeList();

        if (animator != null) {
            // Without an animator the entries are never bound, and GetFunction returns null for
            // them.
            for (int i = 0, n = events.Count; i < n; i++) {
                events[i].SetFunction(animator, walker);
            }
        }

        flipFunc = FlipFunction(walker);
    }

    void InitializeList() {
        // Entries are added as int, float, trigger, then bool, which is the order they fire in on
        // the same update.
        events = new List<WalkerFeedbackEvent>(intEvents.Length + floatEvents.Length + triggerEvents.Length + boolEvents.Length);
        events.AddRange(intEvents);
        events.AddRange(floatEvents);
        events.AddRange(triggerEvents);
        events.AddRange(boolEvents);
    }

    void OnEnable() {

        if (!walker)
            return;

        for (int i = 0, n = events.Count; i < n; i++) {
            WalkerFeedbackEvent fb = events[i];
            // GetFunction returns the same delegate instance each time, so the removal in
            // OnDisable matches this subscription.
            walker.OnWalkerStateUpdated += fb.GetFunction();
        }

        if (spriteToFlip != null) {
            walker.OnWalkerStateUpdated += flipFunc;
        }

    }

    void OnDisable() {

        if (!walker)
            return;

        for (int i = 0, n = events.Count; i < n; i++) {
            WalkerFeedbackEvent fb = events[i];
            walker.OnWalkerStateUpdated -= fb.GetFunction();
        }

        if (spriteToFlip != null) {
            walker.OnWalkerStateUpdated -= flipFunc;
        }

    }

    /// <summary>
    /// Facing is set by the sign of x. With invertFlipDirection off, left is (-1,1,1) and right is
    /// (1,1,1), and inverting swaps them. The whole scale is replaced, so y and z become 1, and
    /// other states keep the current facing.
    /// </summary>
    Platformer.DelOnStateUpdated FlipFunction(Walker walker) {
        var leftVector = new Vector3(-1, 1, 1);
        if (invertFlipDirection) leftVector.x *= -1;
        var rightVector = leftVector;
        rightVector.x *= -1;
        return () => {
            // Completing any running DOTween tween on the sprite first stops it from overwriting
            // the new scale later.
            spriteToFlip.DOComplete();
            if (walker.movingState == Walker.Movement.LEFT) {
                spriteToFlip.localScale = leftVector;
            } else if (walker.movingState == Walker.Movement.RIGHT) {
                spriteToFlip.localScale = rightVector;
            }
        };
    }

    [Button]
    public void FlipLikeWalker() {
        // Builds a fresh delegate from the Walker on this object, not from the walker field, and
        // runs it once.
        FlipFunction(GetComponent<Walker>())();
    }

    [Button]
    public void Flip() {
        spriteToFlip.DOComplete();
        Vector3 scale = spriteToFlip.localScale;
        scale.x *= -1;
        spriteToFlip.localScale = scale;
    }

}
