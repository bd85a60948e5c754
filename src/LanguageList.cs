/*
 * Builds one LanguagePage per supported language inside a vertical scroll snap and applies the
 * language on the current page when confirmed. ChangeLanguage checks the choice, hides the current
 * main menu and schedules ConfirmAfterHideScreen 0.2 seconds later, which changes the language,
 * saves its code under the shared player-prefs key and reloads through the GameManager or by
 * reloading the active scene. The changingLanguage flag stays set between those two calls.
 */
using System.Collections.Generic;
using Dandara.Audio;
using SmartLocalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public class LanguageList : MonoBehaviour
{
    public UISoundID sfxChangeLanguage;
    public UISoundID sfxLanguageNotAccepted = UISoundID.ButtonDisabled;
    public VerticalScrollSnap verticalScrollSnap;
    public LanguagePage languagePagePrefab;
    public Transform container;
    public Color languageInUsedColor;
    private bool alreadyStarted;
    private bool changingLanguage;
    void Start()
    {
        SetLanguageContent();
        alreadyStarted = true;
    }

    public void SetLanguageContent()
    {
        List<SmartCultureInfo> supportedLanguages = LanguageManager.Instance.GetSupportedLanguages();
       
       // Languages are added last to first, so language i becomes child Count - 1 - i; with three
       // languages, index 2 is the top page and index 0 the bottom, which is the index
       // StartingScreen receives below.
       for (int i = supportedLanguages.Count - 1 ; i >= 0; i--)
        {
            LanguagePage page = Instantiate(languagePagePrefab);
            page.transform.SetParent( verticalScrollSnap._screensContainer.transform);
            // Activation comes after SetParent so that, for an inactive prefab,
            // ScrollSnapPage.OnEnable finds the scroll snap among its new parents.
            page.gameObject.SetActive(true);
            page.transform.localScale = new Vector3(1,1,1);
            page.SetPage(supportedLanguages[i]);
            if (supportedLanguages[i] == LanguageManager.Instance.CurrentlyLoadedCulture)
            {
                page.textLanguage.color = languageInUsedColor;
                verticalScrollSnap.StartingScreen = supportedLanguages.Count - 1 - i;
            }
        }
        verticalScrollSnap.enabled = true;
    }

    public void ChangeLanguage()
    {
        // A press is accepted only when no change is pending and the current page shows a language
        // other than the loaded one; otherwise the not-accepted sound plays.
        if (!changingLanguage && verticalScrollSnap.ChildObjects[verticalScrollSnap.CurrentPage].GetComponent<LanguagePage>().cultureInfo != LanguageManager.Instance.CurrentlyLoadedCulture)
        {
            if (SoundFXManager.instance != null)
            {
                SoundFXManager.instance.PlaySound(sfxChangeLanguage);
            }
            Singleton<MainMenuManager>.instance.TurnOffCurrentMenu();
            changingLanguage = true;
            Debug.Log("CHANGING LANGUAGE");
            Invoke("ConfirmAfterHideScreen", 0.2f);
        }
        else
        {
            SoundFXManager.instance.PlaySound(sfxLanguageNotAccepted);
        }
    }
    void ConfirmAfterHideScreen()
    {
        // The page is read again after the delay, so the language used is the one shown when the
        // confirm runs.
        SmartCultureInfo info = verticalScrollSnap.ChildObjects[verticalScrollSnap.CurrentPage].GetComponent<LanguagePage>().cultureInfo;
        Debug.Log("CHANGING LANGUAGE TO: " + info.languageCode);
        LanguageManager.Instance.ChangeLanguage(info);
        PersistentSingleton<PlayerPrefsManager>.instance.SetString(LanguageSystemInit.PLAYER_PREFS_LANGCODE, info.languageCode);
        if (PersistentSingleton<GameManager>.instance != null)
        {
            PersistentSingleton<GameManager>.instance.LeaveToMenu(shouldSave: true);
        }
        else
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
        changingLanguage = false;
    }
}
