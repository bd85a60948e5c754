/*
 * Each time it is enabled, loads a saved boolean by ID into a UI Toggle, defaulting to off. Unless
 * onlyLoad is set, user changes are written back through SaveManager while the toggle is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class SavedBoolToggle : MonoBehaviour
{
    public string saveID;
    public bool onlyLoad;

    private Toggle toggle;

    void Awake()
    {
        toggle = GetComponent<Toggle>();
    }

    void OnEnable()
    {
        if (PersistentSingleton<SaveManager>.instance.Has(saveID))
        {
            toggle.isOn = (bool)PersistentSingleton<SaveManager>.instance.Get(saveID);
        }
        else
        {
            toggle.isOn = false;
        }

        if (onlyLoad) return;

        // The listener is added after the load, so the loaded isOn value is not saved back.
        toggle.onValueChanged.AddListener(OnToggled);
    }

    void OnDisable()
    {
        if (onlyLoad) return;

        toggle.onValueChanged.RemoveListener(OnToggled);
    }

    void OnToggled(bool newValue)
    {
        PersistentSingleton<SaveManager>.instance.Set(saveID, newValue, false);
    }
}
