/*
 * Mirrors a Platformer's grounded and moving states into Animator bools and plays a sound whenever
 * either state changes. It subscribes to OnStateUpdated while enabled and calls the handler once
 * on enable so the animator matches at once. The last seen states are kept in wasGrounded and
 * wasMoving to detect changes.
 */
using UnityEngine;

public class PlatformerFeedback : MonoBehaviour {

    public Platformer platformer;
    public Animator animator;

    public bool invertMovingBool = false;

    public string animatorBoolGrounded = "Grounded";
    public string animatorBoolMoving = "Moving";

    public SoundEffect sfx_grounded;
    public SoundEffect sfx_notGrounded;

    public SoundEffect sfx_moving;
    public SoundEffect sfx_notMoving;

    protected int animParamGrounded;
    protected int animParamMoving;
    private int animParamNothing;

    private bool wasGrounded;
    private bool wasMoving;

    private void Reset() {
        if (platformer == null) platformer = this.GetComponentInParent<Platformer>();
        if (animator == null) animator = this.GetComponentInChildren<Animator>();
    }

    public void Awake() {
        if (platformer == null) platformer = this.GetComponentInParent<Platformer>();
        if (animator == null) animator = this.GetComponentInChildren<Animator>();
        // MakeParams is virtual so subclasses can hash more names; it runs here, before OnEnable
        // first uses the hashes.
        MakeParams();
    }

    public void OnEnable() {
        platformer.OnStateUpdated += OnStateUpdated;
        OnStateUpdated();
    }

    public void OnDisable() {
        platformer.OnStateUpdated -= OnStateUpdated;
    }

    protected virtual void MakeParams() {
        animParamGrounded = Animator.StringToHash(animatorBoolGrounded);
        animParamMoving = Animator.StringToHash(animatorBoolMoving);
        // Hash of the empty name, used as a marker: a parameter name left empty hashes to this
        // value and is then never set.
        animParamNothing = Animator.StringToHash(string.Empty);
    }

    protected virtual void OnStateUpdated() {
        var isMoving = platformer.IsMoving();
        var isGrounded = platformer.IsGrounded();

        if (animator != null) {

            if (animParamGrounded != animParamNothing) {
                animator.SetBool(animParamGrounded, isGrounded);
            }

            if (animParamMoving != animParamNothing) {
                // invertMovingBool lets an animator whose bool means idle be driven by the same
                // state.
                animator.SetBool(animParamMoving, invertMovingBool ? !isMoving : isMoving);
            }
        }

        // wasGrounded and wasMoving start false, so the first update plays the grounded or moving
        // sound if the platformer is already in that state.
        if(isGrounded != wasGrounded) {
            if (isGrounded) {
                sfx_grounded.PlaySound(platformer.transform);
            } else {
                sfx_notGrounded.PlaySound(platformer.transform);
            }
        }

        if (isMoving != wasMoving) {
            if (isMoving) {
                sfx_moving.PlaySound(platformer.transform);
            } else {
                sfx_notMoving.PlaySound(platformer.transform);
            }
        }

        wasGrounded = isGrounded;
        wasMoving = isMoving;
    }

}
