/*
 * Button that, when clicked, asks the camp menu manager to open menuToOpen, optionally hiding the
 * main menu. Clicking it while that submenu is open closes it instead.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ChangeMenuButton : MonoBehaviour {

    public Switchable menuToOpen;

    public bool turnsOffMainMenu = false;

    private void Awake() {
        GetComponent<Button>().onClick.AddListener(ButtonClicked);
    }

    void ButtonClicked(){
        PersistentSingleton<CampMenuManager>.instance.ChangeToSubmenu(menuToOpen, turnsOffMainMenu);
    }

}
