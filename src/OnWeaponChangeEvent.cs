/*
 * Invokes its GeneralUnityEvent whenever the player's weapon changes, ignoring the new character.
 * It subscribes only if GameManager and the player exist at enable time, and unsubscribes on
 * disable.
 */
using UnityEngine;
using DialogueSystem;

	public class OnWeaponChangeEvent : GeneralUnityEvent {

		void OnEnable()
		{
			if(PersistentSingleton<GameManager>.instance)
			{
				PlayerController player = PersistentSingleton<GameManager>.instance.GetPlayer();
				if(player)
				{
					player.Weapons.OnWeaponChange += OnWeaponChange;
				}
			}
		}
		
		void OnDisable()
		{
			if(PersistentSingleton<GameManager>.instance)
			{
				PlayerController player = PersistentSingleton<GameManager>.instance.GetPlayer();
				if(player)
				{
					player.Weapons.OnWeaponChange -= OnWeaponChange;
				}
			}
		}

		void OnWeaponChange(DialogueCharacter newStyle)
		{
			InvokeEvent();
		}
	}
