/*
 * Puts game settings storage behind one API that writes either to Unity PlayerPrefs or to a
 * SaveState file, chosen by _useSaveManager. Every setter writes the value and then calls Save,
 * which flushes the chosen store and shows a save icon that fades in and back out. Boolean options
 * are stored as 0/1 ints under keys built from the enum's number, and GetBool falls back to
 * per-option defaults when a key is absent. Awake hides the icon, loads the file store when that
 * store is in use, and moves values from older key names to the enum keys.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Dandara.Save;
public class PlayerPrefsManager : PersistentSingleton<PlayerPrefsManager> {
	public enum PlayerPrefsBoolEnum {
		None = 0,
		/// <summary>
		/// Invalid shares the value 0 with None; SetBool ignores it and GetBool returns false for
		/// it.
		/// </summary>
		Invalid = None,
		StatisticsShowEnabled = 1,
		LowGraphics = 2,
		GameBeaten = 3,

		RumbleDisabled = 4,
		InvertTouchControll = 5,

		/// <summary>
		/// Keys are built from the number, so this option is stored under BoolEnum100; renumbering
		/// a member leaves its saved value under the old key.
		/// </summary>
		CloudSaveEnabled = 100,
	}

	private const string PLAYER_PREFS_SAVE_NAME = "PlayerPrefs";
	public Image icon;
	public float iconFadeInTime = 1f;
	public float iconFadeOutTime = 2f;

	public delegate void DelPlayerBoolPrefsChanged(PlayerPrefsBoolEnum boolEnum, bool val);
	public event DelPlayerBoolPrefsChanged OnBoolPlayerPrefsChanged;

	private SaveManager.SaveState _currentState;
	private Tweener _iconFadeTweener;
	private bool _useSaveManager = false;

	protected override void Awake() {
		base.Awake();
		Color color = icon.color;
		color.a = 0f;
		icon.color = color;
		icon.gameObject.SetActive(false);

		// Loading must come before the migration below, because in file mode HasKey and SetBool
		// read and write _currentState.
		if (_useSaveManager) {
			Load();
		}
		// The mere presence of an old key turns the new flag on, whatever value it held; the old
		// key is then deleted, so this runs only once.
		if (HasKey("GameBeaten")) {
			SetBool(PlayerPrefsBoolEnum.GameBeaten, true);
			DeleteKey("GameBeaten");
		}

		if (HasKey("ShowStatistics")) {
			SetBool(PlayerPrefsBoolEnum.StatisticsShowEnabled, true);
			DeleteKey("ShowStatistics");
		}

		if (HasKey("ParallaxDisabled")) {
			SetBool(PlayerPrefsBoolEnum.LowGraphics, true);
			DeleteKey("ParallaxDisabled");
		}
	}

	private void Load() {
		_currentState = FileSystemManager.LoadSaveState(PLAYER_PREFS_SAVE_NAME);
	}

	private void Save() {
		TurnIconOn();
		if (_useSaveManager) {
			FileSystemManager.SaveSaveState(PLAYER_PREFS_SAVE_NAME, _currentState);
		} else {
			PlayerPrefs.Save();
		}
		TurnIconOff();
	}

	/// <summary>
	/// Defaults that GetBool uses when nothing is stored: CloudSaveEnabled and InvertTouchControll
	/// start true, and every other option starts false.
	/// </summary>
	private bool GetBoolEnumStandard(PlayerPrefsBoolEnum boolEnum) {
		switch (boolEnum) {
		case PlayerPrefsBoolEnum.CloudSaveEnabled:
			return true;
		case PlayerPrefsBoolEnum.InvertTouchControll:
			return true;
		}
		return false;
	}

	public void SetBool(PlayerPrefsBoolEnum boolEnum, bool value) {
		if (boolEnum == PlayerPrefsBoolEnum.None) {
			return;
		}



		// Example: LowGraphics (2) is stored under BoolEnum2.
		string saveKey = "BoolEnum" + ((int)boolEnum);

		if (value) {
			if (_useSaveManager) {
				_currentState.savedObjects[saveKey] = 1;
			} else {
				PlayerPrefs.SetInt(saveKey, 1);
			}
		} else {
			if (_useSaveManager) {
				_currentState.savedObjects[saveKey] = 0;
			} else {
				PlayerPrefs.SetInt(saveKey, 0);
			}
		}

		// Save runs before listeners are told, so a listener that reads the value back sees it
		// already stored.
		Save();
		if (OnBoolPlayerPrefsChanged != null) {
			OnBoolPlayerPrefsChanged(boolEnum, value);
		}
	}

	public void SetInt(string key, int value) {
		if (_useSaveManager) {
			_currentState.savedObjects[key] = value;
		} else {
			PlayerPrefs.SetInt(key, value);
		}
		Save();
	}

	public void SetFloat(string key, float value) {
		if (_useSaveManager) {
			_currentState.savedObjects[key] = value;
		} else {
			PlayerPrefs.SetFloat(key, value);
		}
		Save();
	}

	public void SetString(string key, string value) {
		if (_useSaveManager) {
			_currentState.savedObjects[key] = value;
		} else {
			PlayerPrefs.SetString(key, value);
		}
		Save();
	}

	public void DeleteKey(string key) {
		if (_useSaveManager) {
			_currentState.savedObjects.Remove(key);
		} else {
			PlayerPrefs.DeleteKey(key);
		}
		Save();
	}

	public void DeleteAll() {
		if (_useSaveManager) {
			_currentState = new SaveManager.SaveState();
		} else {
			PlayerPrefs.DeleteAll();
		}
		Save();
		if (OnBoolPlayerPrefsChanged != null) {
			// None with false is sent to signal that everything was reset, not that one option
			// changed.
			OnBoolPlayerPrefsChanged(PlayerPrefsBoolEnum.None, false);
		}
	}

	public bool GetBool(PlayerPrefsBoolEnum boolEnum) {
		if (boolEnum == PlayerPrefsBoolEnum.None) {
			return false;
		}

		string saveKey = "BoolEnum" + ((int)boolEnum);
		if (HasKey(saveKey)) {
			// Any stored number other than 1 reads as false.
			return (GetInt(saveKey) == 1);
		}
		return GetBoolEnumStandard(boolEnum);
	}

	public int GetInt(string key) {
		if (_useSaveManager) {
			if (_currentState.savedObjects.ContainsKey(key)) {
				// The stored object is unboxed directly, so a key must be read with the same type
				// it was written with; an int read through GetFloat throws InvalidCastException.
				return (int)_currentState.savedObjects[key];
			}
			return 0;
		} else {
			return PlayerPrefs.GetInt(key);
		}
	}

	public float GetFloat(string key) {
		if (_useSaveManager) {
			if (_currentState.savedObjects.ContainsKey(key)) {
				return (float)_currentState.savedObjects[key];
			}
			return 0;
		} else {
			return PlayerPrefs.GetFloat(key);
		}
	}

	public string GetString(string key) {
		if (_useSaveManager) {
			if (_currentState.savedObjects.ContainsKey(key)) {
				return (string)_currentState.savedObjects[key];
			}
			// In file mode a missing string comes back as null, while PlayerPrefs.GetString
			// returns an empty string for a missing key.
			return null;
		} else {
			return PlayerPrefs.GetString(key);
		}
	}

	public int GetInt(string key, int defaultValue) {
		if (_useSaveManager) {
			if (_currentState.savedObjects.ContainsKey(key)) {
				return (int)_currentState.savedObjects[key];
			}
			return defaultValue;
		} else {
			return PlayerPrefs.GetInt(key, defaultValue);
		}
	}

	public float GetFloat(string key, float defaultValue) {
		if (_useSaveManager) {
			if (_currentState.savedObjects.ContainsKey(key)) {
				return (float)_currentState.savedObjects[key];
			}
			return defaultValue;
		} else {
			return PlayerPrefs.GetFloat(key, defaultValue);
		}
	}

	public string GetString(string key, string defaultValue) {
		if (_useSaveManager) {
			if (_currentState.savedObjects.ContainsKey(key)) {
				return (string)_currentState.savedObjects[key];
			}
			return defaultValue;
		} else {
			return PlayerPrefs.GetString(key, defaultValue);
		}
	}

	public bool HasKey(string key) {
		if (_useSaveManager) {
			return _currentState.savedObjects.ContainsKey(key);
		} else {
			return PlayerPrefs.HasKey(key);
		}
	}

	private void TurnIconOn() {
		if (_iconFadeTweener != null) {
			// A fade still in progress is killed so that only one tween drives the icon's alpha.
			_iconFadeTweener.Kill();
		}

		icon.gameObject.SetActive(true);
		// Passing true to SetUpdate runs the fade on unscaled time, so it still plays while the
		// game is paused.
		_iconFadeTweener = icon.DOFade(1f, iconFadeInTime).SetUpdate(UpdateType.Normal, true);
	}

	private void TurnIconOff() {
		// Save calls this right after the fade-in starts, so the fade-out is chained onto the
		// fade-in's completion instead of cutting it short.
		if (_iconFadeTweener != null && !_iconFadeTweener.IsComplete()) {
			_iconFadeTweener.OnComplete(TurnIconOff);
			return;
		}

		_iconFadeTweener = icon.DOFade(0f, iconFadeOutTime).OnComplete(IconFadeOutComplete).SetUpdate(UpdateType.Normal, true);
	}

	private void IconFadeOutComplete() {
		icon.gameObject.SetActive(false);
		_iconFadeTweener = null;
	}
}
