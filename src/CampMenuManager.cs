/*
 * Singleton that runs the camp menu. TurnOn makes the camp the spawn point, locks the player under
 * the key "CampMenu", binds the back and exit buttons and enables the camp and UI input maps. It
 * then reloads the current scene with a sleep transition to the camp spawn, and the menu is shown
 * at end of frame after the load. TurnOff removes the bindings and maps and hides every menu,
 * while the player is unlocked and the menu object deactivated only by DisableObject. Submenus
 * open through ChangeToSubmenu, and back closes an open submenu or the whole menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using Rewired;
using Dandara.Audio;

public class CampMenuManager : PersistentSingleton<CampMenuManager> {

    [Header("Camp Stuff")]
    public Switchable campMenu;
    public Switchable mainMenu;
    public Switchable[] otherMenus;
    public Text backButtonText;
    [TranslationID]
    public string buttonSleepNameID;
    [TranslationID]
    public string buttonBackNameID;

    Switchable _currentSubMenu;

    [Header("Feedbacks")]
    public UISoundID sfxOnCampOpen = UISoundID.Camp_Open;
    public UISoundID sfxOnCampClose = UISoundID.Camp_Close;
    public UISoundID sfxOnReturn = UISoundID.Return;

    [Button]
    public void TurnOn(){

        // Returns early if the menu is already on, so the input delegates are not bound a second
        // time.
        if(campMenu.IsOn()) return;

        if(PersistentSingleton<SoundFXManager>.instance != null)
            PersistentSingleton<SoundFXManager>.instance.PlaySound(sfxOnCampOpen);

        PersistentSingleton<GameManager>.instance.SetCampAsSpawnPoint();
        PersistentSingleton<GameManager>.instance.GetPlayer().Lock("CampMenu", true, true);

        // Back and exit are bound here and unbound in TurnOff.
        PersistentSingleton<GameManager>.instance.GetPlayer().RewiredPlayer.AddInputEventDelegate(BackButtonAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, RewiredConsts.Action.CAMP_BACK);
        PersistentSingleton<GameManager>.instance.GetPlayer().RewiredPlayer.AddInputEventDelegate(ExitButtonAction, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, RewiredConsts.Action.CAMP_EXIT);

		// The camp and UI maps are enabled while the menu is open and disabled again in TurnOff.
		PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.SetMapsEnabled(true, RewiredConsts.Category.CAMP);
		PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.SetMapsEnabled(true, RewiredConsts.Category.UI);

        // When this room is not yet the base camp it becomes one, and the sleep starts one second
        // later through Invoke. Otherwise it starts at once.
        if(!PersistentSingleton<GameManager>.instance.IsInBaseCampRoom()){
            PersistentSingleton<GameManager>.instance.SetBaseCampRoom();
            Invoke("SleepAndEnableMenu", 1);
        } else{
            SleepAndEnableMenu();
        }
    }

    public void SleepAndEnableMenu()
    {
        // The handler removes itself after the next load, so it reacts to one scene load only.
        SceneManager.sceneLoaded += OnSceneLoadedEnableMenu;
        PersistentSingleton<GameManager>.instance.ChangeRoom(
            PersistentSingleton<GameManager>.instance.GetCurrentScene(),
            SpawnID.Camp,
            ScreenTransitionManager.TransitionStyle.Sleep,
            true);
    }

    void OnSceneLoadedEnableMenu(Scene arg0, LoadSceneMode arg1)
    {
        StartCoroutine(LoadSceneAfterEndOfFrame());
    }

    /// <summary>
    /// Waits for end of frame, detaches the sceneLoaded handler and sets the back button to the
    /// sleep label. It then shows the camp and main menus with every submenu off.
    /// </summary>
    IEnumerator LoadSceneAfterEndOfFrame()
    {
        yield return new WaitForEndOfFrame();
        SceneManager.sceneLoaded -= OnSceneLoadedEnableMenu;
        backButtonText.text = Translate.Get(buttonSleepNameID);
        campMenu.gameObject.SetActive(true);
        campMenu.TurnOn();
        mainMenu.TurnOn();
        foreach(Switchable s in otherMenus){
            s.TurnOff();
        }
    }

    [Button]
    public void TurnOff(){

        if(!campMenu.IsOn()) return;

		if (PersistentSingleton<SoundFXManager>.instance != null)
			PersistentSingleton<SoundFXManager>.instance.PlaySound(sfxOnCampClose);

		PersistentSingleton<GameManager>.instance.GetPlayer().RewiredPlayer.RemoveInputEventDelegate(BackButtonAction);
        PersistentSingleton<GameManager>.instance.GetPlayer().RewiredPlayer.RemoveInputEventDelegate(ExitButtonAction);

		PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.SetMapsEnabled(false, RewiredConsts.Category.CAMP);
		PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.SetMapsEnabled(false, RewiredConsts.Category.UI);

        campMenu.TurnOff();
        mainMenu.TurnOff();
        foreach(Switchable s in otherMenus){
            s.TurnOff();
        }
    }

    void ExitButtonAction(InputActionEventData data)
    {
        Debug.Log("Exit Action");
        this.TurnOff();
    }

    void BackButtonAction(InputActionEventData data)
    {
        Debug.Log("Back ACtion");
        TurnOffCurrentMenu();
    }

    /// <summary>
    /// If any submenu is on, every open one is turned off, the main menu returns, the back label
    /// resets and the return sound plays. With none open, the whole camp menu closes.
    /// </summary>
    void TurnOffCurrentMenu(){
        bool found = false;
        foreach(Switchable s in otherMenus){
            if(s.IsOn()) {
                found = true;
                s.TurnOff();
            }
        }
        if(!found){
            TurnOff();
        } else{
            backButtonText.text = Translate.Get(buttonSleepNameID);
            mainMenu.TurnOn();
            if(PersistentSingleton<SoundFXManager>.instance != null)
	            PersistentSingleton<SoundFXManager>.instance.PlaySound(sfxOnReturn);
        }
    }

    /// <summary>
    /// Choosing the submenu that is already open acts like pressing back. Otherwise every submenu
    /// is closed first so only one is open, and the main menu hides only when turnsOffMain is true.
    /// </summary>
    public void ChangeToSubmenu(Switchable menu, bool turnsOffMain){
        if(menu.IsOn()) {
            TurnOffCurrentMenu();
            return;
        }

        foreach(Switchable s in otherMenus){
            s.TurnOff();
        }

        if(turnsOffMain) mainMenu.TurnOff();
        menu.TurnOn();
        backButtonText.text = Translate.Get(buttonBackNameID);
    }

    /// <summary>
    /// Pairs with the Lock in TurnOn. TurnOff does not unlock, so the player stays locked until
    /// this runs.
    /// </summary>
    public void DisableObject(){
        campMenu.gameObject.SetActive(false);
        PersistentSingleton<GameManager>.instance.GetPlayer().Unlock("CampMenu");
    }

}
