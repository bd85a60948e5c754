/*
 * While enabled, locks the player and listens for the continue button, turning each press into the
 * OnNext event. Disabling removes the listener, releases the lock and turns the dialogue input map
 * back off.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using Rewired;

public class GeneralDialogueController : MonoBehaviour
{
	public UnityEvent OnNext;

	PlayerController _player;

	#region MonoBehaviour implementation
	void OnEnable()
	{
		if(GameManager.instance != null)
		{
			_player = GameManager.instance.GetPlayer();
		}

		// When no GameManager exists, _player stays null and nothing is registered, so OnDisable
		// has nothing to undo.
		if (_player != null)
		{
			_player.RewiredPlayer.AddInputEventDelegate(OnNextDialoguePressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, RewiredConstsTD.Action.PromptContinue);

			// This lock key must match the string passed to Unlock in OnDisable, or the player
			// stays locked.
			_player.Lock("GeneralDialogueController", true, true);

			RewiredCategoryAndLayoutManager.instance.SetMapsEnabled(true, RewiredConstsTD.Category.ChooseNextDialogue);
		}
	}

	void OnDisable()
	{
		if (_player != null)
		{
			_player.RewiredPlayer.RemoveInputEventDelegate(OnNextDialoguePressed);

			_player.Unlock("GeneralDialogueController");

			RewiredCategoryAndLayoutManager.instance.SetMapsEnabled(false, RewiredConstsTD.Category.ChooseNextDialogue);
		}
	}
	#endregion

	[Button]
	public void Next()
	{
		OnNext.Invoke();
	}

	void OnNextDialoguePressed(InputActionEventData data)
	{
		Next();
	}
}
