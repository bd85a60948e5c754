/*
 * A save-slot entry that either loads or offers to delete the save named by saveSlotName,
 * depending on a static mode shared by every instance. ChangeCurrentBehaviour sets that mode and
 * raises a static event, and each enabled widget subscribes in OnEnable and updates its delete
 * feedback in WhenChangeCurrentBehaviour. The first Rewired player's delete action and the load
 * button both check HasSaveState before showing the removal prompt. UpdateInfo adds loading,
 * new-game and no-file objects on top of the base preview.
 */
using Dandara.Audio;
using DialogueSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Dandara.Save;
using UnityEngine.EventSystems;

public class GameSaveWidget : FileMenuWidget
{
    public enum GameSaveButtonBehaviour
    {
        Load,
        Try_Delete
    }

    public delegate void DelGameSaveWidgetEvent();
    /// <summary>
    /// Because the event is static, one raise reaches every subscribed widget at once; it is raised
    /// only from ChangeCurrentBehaviour.
    /// </summary>
    public static event DelGameSaveWidgetEvent OnChangeCurrentBehaviour;

    public static GameSaveButtonBehaviour CurrentBehaviour;

    public string saveSlotName;

    public GameObject newGameObject;
    public GameObject loadingObject;

    [Space]
    public UISoundID sfxWhenPreDelete;
    public UISoundID sfxWhenCancelDelete;

    [Space]
    public Switchable preRemovalFeedback;
    public Switchable whenRemoveSwitchable;

    [Space]
    public GameObject deactivateWhenNoFile;
    public GameObject activateWhenNoFile;

    private void OnEnable()
    {
        OnChangeCurrentBehaviour += WhenChangeCurrentBehaviour;

        Rewired.ReInput.players.GetPlayer(0).AddInputEventDelegate(OnActionDelete, Rewired.UpdateLoopType.Update, Rewired.InputActionEventType.ButtonJustPressed, RewiredConsts.Action.MENU_DELETE);
    }

    private void OnDisable()
    {
        OnChangeCurrentBehaviour -= WhenChangeCurrentBehaviour;

        if (Rewired.ReInput.isReady)
        {
            Rewired.ReInput.players.GetPlayer(0).RemoveInputEventDelegate(OnActionDelete);
        }
    }

    private void OnActionDelete(Rewired.InputActionEventData data)
    {
        // Resetting to Load first clears the pre-delete feedback on every widget; only the widget
        // whose load button is selected then shows its prompt.
        ChangeCurrentBehaviour(GameSaveButtonBehaviour.Load);

        if(loadButton.gameObject == EventSystem.current.currentSelectedGameObject)
        {
            if (HasSaveState())
            {
                SetPromptToRemove(true);
                PersistentSingleton<SoundFXManager>.instance.PlaySound(sfxWhenPreDelete);
            }
            else
            {
                PersistentSingleton<SoundFXManager>.instance.PlaySound(sfxWhenCancelDelete);
            }
        }
    }

    protected override SaveManager.SaveState GetSaveState()
    {
        return FileSystemManager.LoadSaveState(saveSlotName); 
    }

    protected override bool HasSaveState()
    {
        return FileSystemManager.HasSave(saveSlotName);
    }

    public static void ChangeCurrentBehaviour(GameSaveButtonBehaviour behaviour)
    {
        CurrentBehaviour = behaviour;
        if (OnChangeCurrentBehaviour != null)
        {
            OnChangeCurrentBehaviour.Invoke();
        }
    }

    /// <summary>
    /// Try_Delete shows the pre-delete feedback and hides any open removal prompt; Load hides the
    /// pre-delete feedback but leaves the prompt as it is.
    /// </summary>
    private void WhenChangeCurrentBehaviour()
    {
        //handle notifications
        switch (CurrentBehaviour)
        {
            case GameSaveButtonBehaviour.Load:
                SetPrepromptToRemove(false);
                break;
            case GameSaveButtonBehaviour.Try_Delete:
                SetPrepromptToRemove(true);
                SetPromptToRemove(false);
                break;
            default:
                break;
        }
    }

    protected override void OnPressLoadButton()
    {
        // Nothing happens in either mode while the file system is not ready.
        if (!FileSystemManager.IsReady())
        {
            return;
        }

        switch (CurrentBehaviour)
        {
            case GameSaveButtonBehaviour.Load:

                ChangeDefaultSpriteButton();
                Singleton<MainMenuManager>.instance.TurnOffCurrentMenu();

                // The base press silences music, plays the click animation and plays the load
                // sound; clearing both feedbacks afterwards leaves the entry plain during the
                // animation.
                base.OnPressLoadButton();

                SetPrepromptToRemove(false);
                SetPromptToRemove(false);

                break;
            case GameSaveButtonBehaviour.Try_Delete:

                if (HasSaveState())
                {
                    SetPromptToRemove(true);
                    PersistentSingleton<SoundFXManager>.instance.PlaySound(sfxWhenPreDelete);
                }
                else
                {
                    PersistentSingleton<SoundFXManager>.instance.PlaySound(sfxWhenCancelDelete);
                }

                // Switching back to Load notifies every widget, which turns off their pre-delete
                // feedback but not the removal prompt just opened here, so that prompt stays on.
                ChangeCurrentBehaviour(GameSaveButtonBehaviour.Load);

                break;
            default:
                break;
        }
    }

    public override void UpdateInfo()
    {
        Debug.LogWarning("Initing widget IN: " + saveSlotName);
        base.UpdateInfo();

        // Not ready means the loading object is shown and new game hidden; ready with no save
        // means loading is hidden and new game shown; in both cases the no-file objects are
        // swapped in.
        if (!HasSaveState() || !FileSystemManager.IsReady())
        {
            if (!FileSystemManager.IsReady())
            {
                if(loadingObject != null)
                {
                    loadingObject.SetActive(true);
                }
                if (newGameObject != null)
                {
                    newGameObject.SetActive(false);
                }
            }
            else
            {
                if (loadingObject != null)
                {
                    loadingObject.SetActive(false);
                }
                if (newGameObject != null)
                {
                    newGameObject.SetActive(true);
                }
            }

            if (activateWhenNoFile)
            {
                activateWhenNoFile.SetActive(true);
            }
            if (deactivateWhenNoFile)
            {
                deactivateWhenNoFile.SetActive(false);
            }
        }
        else
        {
            if (loadingObject != null)
            {
                loadingObject.SetActive(false);
            }
            if (activateWhenNoFile)
            {
                activateWhenNoFile.SetActive(false);
            }
            if (deactivateWhenNoFile)
            {
                deactivateWhenNoFile.SetActive(true);
            }
        }
    }

    public override void Load()
    {
        if (!FileSystemManager.IsReady())
        {
            return;
        }

        // The slot name is stored as the current save before InitGame is loaded.
        SaveManager.SetCurrentSaveName(saveSlotName);

        GoToInitScene();
    }

    public void Remove()
    {
        // Removes the slot's save through FileSystemManager; the widget's display is not redrawn
        // here.
        FileSystemManager.RemoveSave(saveSlotName);
    }

    /// <summary>
    /// Has no effect without a save or a feedback object; the feedback turns on only while the
    /// click animation is not playing.
    /// </summary>
    public void SetPrepromptToRemove(bool value)
    {
        if (HasSaveState() && preRemovalFeedback != null)
        {
            if (value && !clickedOnButtonAnimator.IsPlaying())
            {
                preRemovalFeedback.TurnOn();
            }
            else
            {
                preRemovalFeedback.TurnOff();
            }
        }
    }

    /// <summary>
    /// Uses the same save check as above but without the animation condition.
    /// </summary>
    public void SetPromptToRemove(bool value)
    {
        if (HasSaveState() && whenRemoveSwitchable != null)
        {
            if (value)
            {
                whenRemoveSwitchable.TurnOn();
            }
            else
            {
                whenRemoveSwitchable.TurnOff();
            }
        }
    }
}
