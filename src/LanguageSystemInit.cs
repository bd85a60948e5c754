/*
 * Picks the starting language once in Awake and applies it through LanguageManager, which is kept
 * across scene loads. Sources override in order: defaultLanguage, then the device culture if
 * supported (else "pt-BR" when the system language is Portuguese), then the code saved under
 * PLAYER_PREFS_LANGCODE, and finally defaultLanguage again if forceDefaultLanguage is set.
 */
using Dandara.Save;
using SmartLocalization;
using UnityEngine;

public class LanguageSystemInit : MonoBehaviour 
{
	public const string PLAYER_PREFS_LANGCODE = "SelectedLanguageCode";

	public bool forceDefaultLanguage;
	public string defaultLanguage = "en";

	void Awake() 	
	{
		LanguageManager.SetDontDestroyOnLoad();

		string languageToInit = defaultLanguage;

		Debug.Log("System Language'" + Application.systemLanguage + "'");

		SmartCultureInfo deviceCulture = LanguageManager.Instance.GetDeviceCultureIfSupported();
		if (deviceCulture != null)
		{
			languageToInit = deviceCulture.languageCode;
			Debug.Log("Device culture language'" + languageToInit + "'");
		}
		else if(Application.systemLanguage == SystemLanguage.Portuguese)
		{
			languageToInit = "pt-BR";
		}

		//restore language from playerPrefs if we stored it in there
		if (PlayerPrefsManager.instance.HasKey(PLAYER_PREFS_LANGCODE))
		{
			languageToInit = PlayerPrefsManager.instance.GetString(PLAYER_PREFS_LANGCODE, languageToInit);
			
			Debug.Log("Player prefs language'" + languageToInit + "'");
		}

		Debug.Log("Should initialize language with: '" + languageToInit + "'");

		if (forceDefaultLanguage)
		{
			languageToInit = defaultLanguage;
			Debug.Log("Forcing to intialize language with: '" + languageToInit + "'");
		}

		//select appropriate language
		if(languageToInit != string.Empty && LanguageManager.Instance.IsCultureSupported(languageToInit))
		{
			LanguageManager.Instance.ChangeLanguage(languageToInit);
		}
	}
}
