/*
 * Binds a UI Toggle both ways to one saved boolean in PlayerPrefsManager, optionally shown
 * inverted. User clicks write through SetBool, and manager change events move the toggle. The
 * _ignoreChanges flag stops the toggle from writing its own programmatic update back to the
 * manager.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class PlayerPrefsToggle : MonoBehaviour
{
    public PlayerPrefsManager.PlayerPrefsBoolEnum playerPrefsBool;
    public bool invertedShow;

    private Toggle _toggle;
    private bool _ignoreChanges;
    private void Start()
    {
        _toggle = GetComponent<Toggle>();
        _toggle.onValueChanged.AddListener(OnToggled);
        if (PersistentSingleton<PlayerPrefsManager>.instance != null)
        {
            PersistentSingleton<PlayerPrefsManager>.instance.OnBoolPlayerPrefsChanged += OnBoolPlayerPrefsChanged;
            OnBoolPlayerPrefsChanged(playerPrefsBool, PersistentSingleton<PlayerPrefsManager>.instance.GetBool(playerPrefsBool));
        }
    }

    private void OnDestroy()
    {
        if (PersistentSingleton<PlayerPrefsManager>.instance != null)
        {
            PersistentSingleton<PlayerPrefsManager>.instance.OnBoolPlayerPrefsChanged -= OnBoolPlayerPrefsChanged;
        }
    }

    void OnBoolPlayerPrefsChanged(PlayerPrefsManager.PlayerPrefsBoolEnum boolEnum, bool val)
    {
        if (playerPrefsBool == PlayerPrefsManager.PlayerPrefsBoolEnum.None) return;

        if (boolEnum == PlayerPrefsManager.PlayerPrefsBoolEnum.None)
        {
            // A None broadcast recurses with the bound key and its current value, which then takes
            // the branch below. Back here, the second check fails, so the toggle is not set twice.
            OnBoolPlayerPrefsChanged(playerPrefsBool, PersistentSingleton<PlayerPrefsManager>.instance.GetBool(playerPrefsBool));
        }
        if (boolEnum == playerPrefsBool)
        {
            // Setting isOn raises onValueChanged synchronously, so the flag must be raised before
            // the assignment and cleared after it.
            _ignoreChanges = true;
            _toggle.isOn = (invertedShow ? !val : val);
            _ignoreChanges = false;
        }
    }

    private void OnToggled(bool newValue)
    {
        if (_ignoreChanges) return;

        // The inversion is undone before storing. For example, with invertedShow set, checking the
        // box stores false.
        PersistentSingleton<PlayerPrefsManager>.instance.SetBool(playerPrefsBool, invertedShow ? !newValue : newValue);
    }
}
