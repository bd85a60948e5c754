/*
 * Lets scene objects and UI events drive GameSaveWidget's shared mode. One chosen Change is
 * applied when this object is enabled and another when it is disabled, and public methods set or
 * toggle the mode directly. Every change goes through GameSaveWidget.ChangeCurrentBehaviour, so
 * all subscribed widgets react.
 */
using UnityEngine;
using Dandara.Audio;
using UnityEngine.Events;

public class GameSaveWidgetProxy : MonoBehaviour
{
    public enum Change
    {
        DoNothing,

        ChangeToLoad,
        ChangeToTryDelete,
        ChangeToTryDeleteThenLoad,
        
        Toggle
    }

    public Change doOnEnable;
    public Change doOnDisable;

    public bool playSoundsOnToggle;
    public UISoundID sfxOnPreDelete;
    public UISoundID sfxOnCancelDelete;

    private void MakeChange(Change change)
    {
        switch (change)
        {
            case Change.DoNothing:
                break;
            // ChangeToLoad and ChangeToTryDelete always play their sound, whatever
            // playSoundsOnToggle holds.
            case Change.ChangeToLoad:
                GameSaveWidget.ChangeCurrentBehaviour(GameSaveWidget.GameSaveButtonBehaviour.Load);
                PersistentSingleton<SoundFXManager>.instance.PlaySound(sfxOnCancelDelete);
                break;
            case Change.ChangeToTryDelete:
                GameSaveWidget.ChangeCurrentBehaviour(GameSaveWidget.GameSaveButtonBehaviour.Try_Delete);
                PersistentSingleton<SoundFXManager>.instance.PlaySound(sfxOnPreDelete);
                break;
            // No sound plays here; the two notifications in a row leave every widget with both the
            // pre-delete feedback and the removal prompt turned off.
            case Change.ChangeToTryDeleteThenLoad:
                GameSaveWidget.ChangeCurrentBehaviour(GameSaveWidget.GameSaveButtonBehaviour.Try_Delete);
                GameSaveWidget.ChangeCurrentBehaviour(GameSaveWidget.GameSaveButtonBehaviour.Load);
                break;
            case Change.Toggle:
                ToggleCurrentBehaviour();
                break;
            default:
                break;
        }
    }

    private void OnEnable()
    {
        MakeChange(doOnEnable);
    }
    private void OnDisable()
    {
        MakeChange(doOnDisable);
    }

    /// <summary>
    /// Sets the mode without playing any sound.
    /// </summary>
    public void ChangeCurrentButtonBehaviour(GameSaveWidget.GameSaveButtonBehaviour behaviour)
    {
        GameSaveWidget.ChangeCurrentBehaviour(behaviour);
    }

    /// <summary>
    /// Load becomes Try_Delete and any other mode becomes Load; the sound follows the new mode and
    /// plays only when playSoundsOnToggle is set.
    /// </summary>
    public void ToggleCurrentBehaviour()
    {
        //can only toggle between Load and Try_Delete

        GameSaveWidget.GameSaveButtonBehaviour behaviour = GameSaveWidget.CurrentBehaviour == GameSaveWidget.GameSaveButtonBehaviour.Load ? GameSaveWidget.GameSaveButtonBehaviour.Try_Delete : GameSaveWidget.GameSaveButtonBehaviour.Load;

        if (playSoundsOnToggle)
        {
            if(behaviour == GameSaveWidget.GameSaveButtonBehaviour.Load)
            {
                PersistentSingleton<SoundFXManager>.instance.PlaySound(sfxOnCancelDelete);
            }
            else if(behaviour == GameSaveWidget.GameSaveButtonBehaviour.Try_Delete)
            {
                PersistentSingleton<SoundFXManager>.instance.PlaySound(sfxOnPreDelete);
            }
        }

        GameSaveWidget.ChangeCurrentBehaviour(behaviour);
    }
}
