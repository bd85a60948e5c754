/*
 * Plays a full-screen, Animator-driven cutscene, or destroys itself at once if its story event is
 * already unlocked. While it runs, the player is locked and the continue and skip actions are
 * listened for. SetReadyForNext pauses the animator and shows the ready feedbacks, and a continue
 * press then resumes it and fires its "Next" trigger. A skip press or Finish unlocks the player,
 * unlocks the story event, invokes onFinish and destroys the object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;
using SmartLocalization;
using UnityEngine.Events;
using Rewired;

public class FullScreenCutscene : MonoBehaviour {

    public StoryEvent storyEvent;

    public Animator animatorToControl;

    public Switchable[] isReadyFeedbacks;

    public UnityEvent onFinish;

    private bool _isReady;

    private PlayerController _player;

    /// <summary>
    /// Setting the property also switches every feedback to the new value; Start writes the field
    /// directly and calls SetState instead.
    /// </summary>
    public bool IsReady {
        get {
            return _isReady;
        }
        set {
            _isReady = value;
            foreach (var item in isReadyFeedbacks) {
                item.SwitchTo(value);
            }
        }
    }

    private void Start() {
        // A None event is never treated as already seen, so such a cutscene always plays.
        if (storyEvent != StoryEvent.None && PersistentSingleton<StoryManager>.instance != null && PersistentSingleton<StoryManager>.instance.GetEvent(storyEvent)) {
            Destroy(this.gameObject);
            return;
        }

        if (PersistentSingleton<GameManager>.instance != null) {
            _player = PersistentSingleton<GameManager>.instance.GetPlayer();
            // Added here and removed in OnDestroy, so presses keep reaching this object until it
            // is destroyed.
            _player.RewiredPlayer.AddInputEventDelegate(OnNextDialoguePressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, RewiredConsts.Action.CONTINUE);
            _player.RewiredPlayer.AddInputEventDelegate(OnSkipDialoguePressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, RewiredConsts.Action.SKIP);
        }
        _isReady = false;
        foreach (var item in isReadyFeedbacks) {
            item.SetState(false);
        }

        if (_player != null) {
            // The lock and the continue map enabled here are released in Finish under the same key
            // "FullScreenCutscene".
            _player.Lock("FullScreenCutscene", true, true);
            PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.SetMapsEnabled(true, RewiredConsts.Category.CONTINUE);
        }
    }

    private void OnDestroy() {
        if (_player != null) {
            _player.RewiredPlayer.RemoveInputEventDelegate(OnNextDialoguePressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, RewiredConsts.Action.CONTINUE);
            _player.RewiredPlayer.RemoveInputEventDelegate(OnSkipDialoguePressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, RewiredConsts.Action.SKIP);
        }
    }

    [Button]
    public void Finish() {
        if (_player != null) {
            _player.Unlock("FullScreenCutscene");
            PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.SetMapsEnabled(false, RewiredConsts.Category.CONTINUE);
        }
        if (PersistentSingleton<StoryManager>.instance) {
            PersistentSingleton<StoryManager>.instance.UnlockEvent(storyEvent);
        }
        onFinish.Invoke();
        // Destroying the object runs OnDestroy, which removes the input delegates.
        Destroy(this.gameObject);
    }

    public void OnSkipDialoguePressed(InputActionEventData data) {
        Finish();
    }

    public void SetReadyForNext() {
        // Disabling the animator holds the scene on its current frame until Next enables it again.
        IsReady = true;
        if (animatorToControl != null) {
            animatorToControl.enabled = false;
        }
    }

    [Button]
    public void Next() {
        if (animatorToControl != null) {
            animatorToControl.enabled = true;
            animatorToControl.SetTrigger("Next");
        }
        IsReady = false;
    }

    public void OnNextDialoguePressed(InputActionEventData data) {
        NextIfReady();
    }

    [Button]
    public void NextIfReady() {
        // Presses that come before the ready point are ignored, so mashing continue cannot jump
        // ahead of the animation.
        if (_isReady) {
            Next();
        }
    }

}
