/*
 * Toggles an Enabler when its key is pressed while the optional Ctrl or Alt is held, and saves the
 * state through PlayerPrefsManager under an id built from the key, so that Awake restores it.
 */
using UnityEngine;

public class KeyboardCheat : MonoBehaviour {

    private const string PlayerPrefsKey = "KeyboardCheat";

    public KeyCode key;
    public bool pressingCtrl;
    public bool pressingAlt;

    public Enabler enabledWhenPressed;

    void Awake() {
        enabledWhenPressed.SetEnabled(GetPrefs());
    }

    void Update() {
        bool pressed = true;
        // A set modifier flag needs its left or right key held, and an unset flag adds no
        // condition, so holding extra modifiers does not block the toggle.
        pressed = pressed && (!pressingCtrl || (Input.GetKey (KeyCode.LeftControl) || Input.GetKey (KeyCode.RightControl)));
        pressed = pressed && (!pressingAlt || (Input.GetKey (KeyCode.LeftAlt) || Input.GetKey (KeyCode.RightAlt)));

        if (pressed && Input.GetKeyDown (key)) {
            Toggle ();
        }
    }

    /***********************/
    bool GetPrefs() {

        string id = GetPrefsID ();

        if (PersistentSingleton<PlayerPrefsManager>.instance.HasKey (id) ) {
            // Any nonzero stored int reads as enabled, and a missing key reads as disabled.
            return (PersistentSingleton<PlayerPrefsManager>.instance.GetInt (id) == 0) ? false : true;
        }

        return false;
    }

    string GetPrefsID() {
        return PlayerPrefsKey + key.ToString ();
    }

    void SavePrefs(bool what) {
        PersistentSingleton<PlayerPrefsManager>.instance.SetInt (GetPrefsID (), what ? 1 : 0);
    }

    void Toggle() {
        enabledWhenPressed.SetEnabled (!enabledWhenPressed.Enabled);
        SavePrefs (enabledWhenPressed.Enabled);
    }

}
