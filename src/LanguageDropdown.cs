/*
 * Fills a Dropdown with each supported language and, when the player picks one, switches the
 * loaded language, stores its code under the shared player-prefs key and reloads the menu. Option
 * index i is mapped back to GetSupportedLanguages()[i], so the dropdown must start with no options
 * of its own and the list order must match between Awake and a change.
 */
using UnityEngine;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[RequireComponent(typeof(Dropdown))]
public class LanguageDropdown : MonoBehaviour
{
    Dropdown dropdown;

    void Awake()
    {
        dropdown = this.GetComponent<Dropdown>();
        List<SmartCultureInfo> supportedLanguages = LanguageManager.Instance.GetSupportedLanguages();

        for (int i = 0; i < supportedLanguages.Count; i++)
        {
            dropdown.options.Add(new Dropdown.OptionData(supportedLanguages[i].nativeName + " (" + supportedLanguages[i].languageCode + ")"));
            if (LanguageManager.Instance.CurrentlyLoadedCulture.languageCode == supportedLanguages[i].languageCode)
            {
                dropdown.value = i;
            }
        }

        // The listener is added only after dropdown.value was set, so selecting the current
        // language during setup does not fire a language change.
        dropdown.onValueChanged.AddListener(OnLanguageChange);
    }

    void OnLanguageChange(int i)
    {
        List<SmartCultureInfo> supportedLanguages = LanguageManager.Instance.GetSupportedLanguages();

        LanguageManager.Instance.ChangeLanguage(supportedLanguages[i]);
        //save language in preferences
        PersistentSingleton<PlayerPrefsManager>.instance.SetString(LanguageSystemInit.PLAYER_PREFS_LANGCODE, supportedLanguages[i].languageCode);

        if (PersistentSingleton<GameManager>.instance != null)
        {
            PersistentSingleton<GameManager>.instance.LeaveToMenu(shouldSave: true);
        }
        else
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
    }
}
