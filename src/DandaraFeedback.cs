using UnityEngine;

/// <summary>
/// Drives the player's Animator for poses, waking up and going through doors, by setting its triggers.
/// When the player interacts with something that tells a pose, that pose is set too. The animations'
/// own events call back the player (entered the door, left it, interaction ended...).
/// </summary>
public class DandaraFeedback : MonoBehaviour
{
    public Animator animator;
    public PlayerController player;

    [Header("Triggers")]
    public string sitDownTrigger = "SitDown";
    public string turnBackTrigger = "TurnBack";
    public string wakeUpTrigger = "WakeUp";
    public string doorEnterPrepareTrigger = "DoorEnterPrepare";
    public string doorEnterTrigger = "DoorEnter";
    public string doorLeavePrepareTrigger = "DoorLeavePrepare";
    public string doorLeaveTrigger = "DoorLeave";
    public string doorLeaveStepTrigger = "DoorLeaveStep";

    private void OnEnable()
    {
        if (player != null)
        {
            player.OnInteract += OnPlayerInteract;
        }
    }

    private void OnDisable()
    {
        if (player != null)
        {
            player.OnInteract -= OnPlayerInteract;
        }
    }

    private void OnPlayerInteract(IInteractable interactable)
    {
        IInteractableWithFeedback withFeedback = interactable as IInteractableWithFeedback;
        if (withFeedback != null)
        {
            SetPose(withFeedback.HowToInteractWith());
        }
    }

    public void SetPose(IInteractFeedbackStyle style)
    {
        animator.SetTrigger(style == IInteractFeedbackStyle.SitDown ? sitDownTrigger : turnBackTrigger);
    }

    public void WakeUp()
    {
        animator.SetTrigger(wakeUpTrigger);
    }

    public void DoorEnterPrepare()
    {
        animator.SetTrigger(doorEnterPrepareTrigger);
    }

    public void DoorEnter()
    {
        animator.SetTrigger(doorEnterTrigger);
    }

    public void DoorLeavePrepare()
    {
        animator.SetTrigger(doorLeavePrepareTrigger);
    }

    public void DoorLeave()
    {
        animator.SetTrigger(doorLeaveTrigger);
    }

    public void DoorLeaveStep()
    {
        animator.SetTrigger(doorLeaveStepTrigger);
    }
}
