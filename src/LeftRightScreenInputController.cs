/*
 * Feeds two touch areas into a Rewired custom controller found by tag. Every input-source update
 * writes each area's drag as two axes and its press, release and tap as buttons, plus two combined
 * chords. When a player-pref bool is chosen, it swaps which physical area counts as left and which
 * as right. The pref is read again on each enable and whenever it changes.
 */
using UnityEngine;
using Rewired;

public class LeftRightScreenInputController : MonoBehaviour 
{
	public string customControllerTag;

	[Space]
	public Dandara.Input.ScreenInputArea leftArea;
	public Dandara.Input.ScreenInputArea rightArea;
	
	public PlayerPrefsManager.PlayerPrefsBoolEnum playerPrefsInvert = PlayerPrefsManager.PlayerPrefsBoolEnum.None;

    Rewired.CustomController _controller;

    /// <summary>
    /// Makes button 9 read pressed for the first update after each enable, whatever the right area
    /// reports.
    /// </summary>
    bool _forceOnEnableActivate = false;

    Dandara.Input.ScreenInputArea _currentLeftArea;
    Dandara.Input.ScreenInputArea _currentRightArea;

	void OnEnable()
	{
		_controller = ReInput.controllers.GetFirstCustomControllerWithTag(customControllerTag);

		if (PersistentSingleton<PlayerPrefsManager>.instance != null && 
		    playerPrefsInvert != PlayerPrefsManager.PlayerPrefsBoolEnum.None)
		{
			PersistentSingleton<PlayerPrefsManager>.instance.OnBoolPlayerPrefsChanged += OnBoolPlayerPrefsChanged;
			OnBoolPlayerPrefsChanged(playerPrefsInvert, PersistentSingleton<PlayerPrefsManager>.instance.GetBool(playerPrefsInvert));
		}
		else
		{
			// Without a pref manager or a chosen pref, the areas are never swapped.
			_currentLeftArea = leftArea;
			_currentRightArea = rightArea;
		}

		ReInput.InputSourceUpdateEvent += OnInputSourceUpdate;
        _forceOnEnableActivate = true;
    }

	void OnDisable()
	{
		ReInput.InputSourceUpdateEvent -= OnInputSourceUpdate;

		if (PersistentSingleton<PlayerPrefsManager>.instance != null)
		{
			PersistentSingleton<PlayerPrefsManager>.instance.OnBoolPlayerPrefsChanged -= OnBoolPlayerPrefsChanged;
		}
	}

	void OnBoolPlayerPrefsChanged(PlayerPrefsManager.PlayerPrefsBoolEnum boolEnum, bool inverted)
	{
		if(playerPrefsInvert == PlayerPrefsManager.PlayerPrefsBoolEnum.None)
			return;
		
		// None acts as a refresh request: it reads the chosen pref again and applies it through
		// the branch below.
		if (boolEnum == PlayerPrefsManager.PlayerPrefsBoolEnum.None)
		{
			OnBoolPlayerPrefsChanged(playerPrefsInvert, PersistentSingleton<PlayerPrefsManager>.instance.GetBool(playerPrefsInvert));
		}

		if (boolEnum == playerPrefsInvert)
		{
			if (inverted)
			{
				_currentLeftArea = rightArea;
				_currentRightArea = leftArea;
			}
			else
			{
				_currentLeftArea = leftArea;
				_currentRightArea = rightArea;
			}
		}
	}

	void OnInputSourceUpdate()
	{
		_controller.SetAxisValueById(0, 	_currentLeftArea.DragValue.x);
		_controller.SetAxisValueById(1, 	_currentLeftArea.DragValue.y);
		
		_controller.SetAxisValueById(2, _currentRightArea.DragValue.x);
		_controller.SetAxisValueById(3, _currentRightArea.DragValue.y);

		_controller.SetButtonValueById(4, 		_currentLeftArea.ButtonValue);
		_controller.SetButtonValueById(5, _currentLeftArea.ReleaseValue);
		_controller.SetButtonValueById(6, 	_currentLeftArea.TapValue);
		
		_controller.SetButtonValueById(7, 		_currentRightArea.ButtonValue);
		_controller.SetButtonValueById(8, _currentRightArea.ReleaseValue);
		_controller.SetButtonValueById(9, 	(_currentRightArea.TapValue || _forceOnEnableActivate));
		_forceOnEnableActivate = false;
		
		// Chords: 10 is a left tap while the right is held, 11 a right tap while the left is held.
		_controller.SetButtonValueById(10, _currentLeftArea.TapValue && _currentRightArea.ButtonValue);
        _controller.SetButtonValueById(11, _currentRightArea.TapValue && _currentLeftArea.ButtonValue); 
    }
}
