/*
 * Hooks this button's click to the main menu manager, asking it to switch to the assigned menu.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ChangeMenuButtonMainMenu : MonoBehaviour {

	public Switchable menuToOpen;

	private void Awake(){
		GetComponent<Button>().onClick.AddListener(ButtonClicked);
	}

	private void ButtonClicked(){
		Singleton<MainMenuManager>.instance.ChangeMenu(menuToOpen);
	}
}
