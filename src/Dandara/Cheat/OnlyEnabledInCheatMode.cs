/*
 * Keeps an object in step with cheat mode: enabledOnCheatMode.SetActive gets the flag and each
 * listed Behaviour is disabled while cheat mode is on and re-enabled when it is off. The current
 * value is applied in Awake, and OnCheatModeChange is followed until the object is destroyed.
 */
using UnityEngine;

namespace Dandara.Cheat
{
    public class OnlyEnabledInCheatMode : MonoBehaviour
    {
        public Enabler enabledOnCheatMode;
        public Behaviour[] scriptsDisabledOnCheatMode;

        void Awake()
        {
            CheatMode.OnCheatModeChange += OnCheatModeChange;
            SetCheatModeValue(CheatMode.IsInCheatMode);
        }

        public void OnDestroy()
        {
            CheatMode.OnCheatModeChange -= OnCheatModeChange;
        }

        void OnCheatModeChange(bool cheatModeIsOn)
        {
            SetCheatModeValue(cheatModeIsOn);
        }

        void SetCheatModeValue(bool value)
        {
            enabledOnCheatMode.SetActive(value);
            foreach (Behaviour b in scriptsDisabledOnCheatMode)
            {
                b.enabled = !value;
            }
        }
    }
}
