/*
 * Shows or hides its object to match one saved boolean from the shared PlayerPrefsManager. Start
 * subscribes to the manager's change event and applies the current value at once, and OnDestroy
 * unsubscribes. Both steps are skipped when no manager exists, and offWhenSet inverts the result.
 */
using UnityEngine;

namespace Dandara
{
    public class PlayerPrefsDependency : MonoBehaviour
    {
        public PlayerPrefsManager.PlayerPrefsBoolEnum playerPrefsBool;
        public bool offWhenSet;
        private void Start()
        {
            if (PersistentSingleton<PlayerPrefsManager>.instance != null)
            {
                // The subscription lasts until destruction rather than disable, so an object that
                // hid itself still hears later changes and can show itself again.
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
            // With no bound key, the component never touches its object's active state.
            if (playerPrefsBool == PlayerPrefsManager.PlayerPrefsBoolEnum.None) return;

            // A None broadcast is treated as "everything changed": the bound value is re-read and
            // applied.
            if (boolEnum == PlayerPrefsManager.PlayerPrefsBoolEnum.None)
            {
                val = PersistentSingleton<PlayerPrefsManager>.instance.GetBool(playerPrefsBool);
            }
            // Broadcasts for any other key are ignored.
            if (boolEnum == playerPrefsBool || boolEnum == PlayerPrefsManager.PlayerPrefsBoolEnum.None)
            {
                if (!offWhenSet)
                    gameObject.SetActive(val);
                else
                    gameObject.SetActive(!val);
            }
        }
    }
}
