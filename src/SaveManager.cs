/*
 * Holds one SaveState in memory for the current slot, loads it from FileSystemManager the first
 * time it is needed, and writes all of it back when Save is called. Set, Get and Has work on two
 * dictionaries, permanent and temporary. Both are fields of the serialized state, so temporary
 * entries are written too until ClearTemporary empties them. Save also fades a save icon in and
 * out, independent of time scale.
 */
using System.Collections.Generic;
using DG.Tweening;
using Dandara.Save;
using UnityEngine;
using UnityEngine.UI;

public class SaveManager : PersistentSingleton<SaveManager>
{
	public Image icon;
	public float iconFadeInTime = 1.0f;
	public float iconFadeOutTime = 2.0f;

	/// <summary>
	/// Empty until SetCurrentSaveName is called, and FileSystemManager ignores saves under an empty
	/// name.
	/// </summary>
	private static string _currentSaveName = string.Empty;

	private bool _loaded = false;
	private SaveState _currentState;
	private Tweener _iconFadeTweener;

	#region SaveStateData

	[System.Serializable]
	public class SaveState
	{
		public SaveState()
		{
			savedObjects = new Dictionary<string, object>();
			temporarelySavedObjects = new Dictionary<string, object>();
		}

		public Dictionary<string, object> savedObjects;
		public Dictionary<string, object> temporarelySavedObjects;
	}

	#endregion

	public static void SetCurrentSaveName(string saveName)
	{
		_currentSaveName = saveName;
	}

	/// <summary>
	/// Runs once per instance, so setting a different save name after the first load doesn't reload
	/// the state.
	/// </summary>
	private void Load()
	{
		if (_loaded)
		{
			return;
		}
		_loaded = true;
		_currentState = FileSystemManager.LoadSaveState(_currentSaveName);
	}

	public void Save()
	{
		Debug.LogWarning("SAVE MANAGER: Calling Save");
		TurnIconOn();
		FileSystemManager.SaveSaveState(_currentSaveName, _currentState);
		TurnIconOff();
	}

	public void Set(string uniqueID, object obj, bool temporary = false)
	{
		if (!_loaded)
		{
			Load();
		}
		if (temporary)
		{
			_currentState.temporarelySavedObjects[uniqueID] = obj;
		}
		else
		{
			_currentState.savedObjects[uniqueID] = obj;
		}
	}

	public object Get(string uniqueID)
	{
		if (!_loaded)
		{
			Load();
		}

		// A permanent entry wins over a temporary one with the same ID; a missing ID returns null.
		if (_currentState.savedObjects.ContainsKey(uniqueID))
		{
			return _currentState.savedObjects[uniqueID];
		}

		if (_currentState.temporarelySavedObjects.ContainsKey(uniqueID))
		{
			return _currentState.temporarelySavedObjects[uniqueID];
		}

		return null;
	}

	public bool Has(string uniqueID)
	{
		if (!_loaded)
		{
			Load();
		}
		return (_currentState.savedObjects.ContainsKey(uniqueID) || _currentState.temporarelySavedObjects.ContainsKey(uniqueID));
	}

	public bool Has(string uniqueID, bool temporary)
	{
		if (!_loaded)
		{
			Load();
		}

		if (temporary)
		{
			return _currentState.temporarelySavedObjects.ContainsKey(uniqueID);
		}

		return _currentState.savedObjects.ContainsKey(uniqueID);
	}

	private void TurnIconOn()
	{
		if (_iconFadeTweener != null)
		{
			// Killing the previous tween cancels a running fade-out before its completion callback
			// can hide the icon.
			_iconFadeTweener.Kill();
		}

		icon.gameObject.SetActive(true);
		_iconFadeTweener = icon.DOFade(1, iconFadeInTime).SetUpdate(UpdateType.Normal, true);
	}

	private void TurnIconOff()
	{
		Debug.LogWarning("SAVE MANAGER: Calling fade out");
		// Save calls this right after TurnIconOn, so the fade-in is usually still running. In that
		// case the method reruns itself when the fade-in completes, and only then fades out over
		// iconFadeOutTime and hides the icon.
		if (_iconFadeTweener != null && !_iconFadeTweener.IsComplete())
		{
			_iconFadeTweener.OnComplete(TurnIconOff);
		}
		else
		{
			_iconFadeTweener = icon.DOFade(0, iconFadeOutTime).OnComplete(IconFadeOutComplete).SetUpdate(UpdateType.Normal, true);
		}
	}

	private void IconFadeOutComplete()
	{
		icon.gameObject.SetActive(false);
		_iconFadeTweener = null;
	}

	[Button]
	public void ClearTemporary()
	{
		_currentState.temporarelySavedObjects.Clear();
	}

	protected override void Awake()
	{
		base.Awake();

		Color col = icon.color;
		// Starts the icon fully transparent so the first fade-in rises from zero.
		col.a = 0.0f;
		icon.color = col;

		icon.gameObject.SetActive(false);

		if (!_loaded)
		{
			Load();
		}

	}
}
