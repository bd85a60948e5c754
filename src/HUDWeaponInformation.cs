/*
 * Keeps HUD weapon widgets in step with the player from GameManager. The equipped weapon's
 * character supplies the icon, name and description, and the gun's ammo drives a fill bar. Start
 * subscribes to the weapon and ammo change events, then refreshes once with the current state.
 */
using UnityEngine;
using UnityEngine.UI;
using DialogueSystem;

public class HUDWeaponInformation : MonoBehaviour 
{
	[Header("HUD Weapon")]
	public Image img;
	public Text title;
	public Text info;
	public HUDFillBar ammoFill;
	public DialogueCharacter.IconStyle whichIcon;

	void Start() 
	{
		if (ammoFill != null)
		{
			PersistentSingleton<GameManager>.instance.GetPlayer().Gun.OnAmmoChange += UpdateAmmoInfo;
			UpdateAmmoInfo(PersistentSingleton<GameManager>.instance.GetPlayer().Gun);
		}
		
		PersistentSingleton<GameManager>.instance.GetPlayer().Weapons.OnWeaponChange += UpdateWeaponInfo;
		PlayerWeapons.Weapon currentWeapon = PersistentSingleton<GameManager>.instance.GetPlayer().Weapons.CurrentEquippedWeapon;
		// No equipped weapon gives a null character, which clears the image and texts.
		UpdateWeaponInfo(currentWeapon != null ? currentWeapon.character : null);
	}

	void UpdateAmmoInfo(AmmoGun gun)
	{
		if(gun == null)
			return;
		
		ammoFill.SetBorderUnits(gun.maxAmmo);
		// Border count is maxAmmo and the fill is ammo over maxAmmo.
		ammoFill.SetRate(gun.ammo/gun.maxAmmo, true);
	}
	void UpdateWeaponInfo(DialogueCharacter character)
	{
		if (img != null)
			img.sprite = (character == null  ? null : GetIcon(character));
		
		if (title != null)
			title.text = (character == null  ? null : character.characterName);
		
		if (info != null)
			info.text = (character == null  ? null : character.characterInfo);

        if (ammoFill != null)
        {
            // The shot-cost marker is refreshed on weapon change by reading the secondary-shot
            // cost from the gun again.
            ammoFill.SetCostShow(PersistentSingleton<GameManager>.instance.GetPlayer().Gun.GetAmmoCostForSecondaryShots());
        }
	}

	Sprite GetIcon(DialogueCharacter character)
	{
		Sprite icon = character.GetIcon(whichIcon);

		return icon;
	}
}
