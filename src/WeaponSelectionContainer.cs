/*
 * Fills this object with one WeaponSelectButton for each weapon whose story event is unlocked.
 * Every time it is enabled it scans the player's available weapons again. addedWeapons skips
 * weapons that already have a button, so newly unlocked ones are appended without duplicates.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponSelectionContainer : MonoBehaviour
{
    public WeaponSelectButton buttonPrefab;

    HashSet<StoryEvent> addedWeapons = new HashSet<StoryEvent>();

    private void OnEnable()
    {
        foreach (PlayerWeapons.Weapon weapon in PersistentSingleton<GameManager>.instance.GetPlayer().Weapons.availableWeaponSet.weapons)
        {
            if (PersistentSingleton<StoryManager>.instance.GetEvent(weapon.character.storyEvent) && !addedWeapons.Contains(weapon.character.storyEvent))
            {
                WeaponSelectButton w = Instantiate(buttonPrefab);
                w.transform.SetParent(transform);
                w.SetChar(weapon.character);
                w.transform.localScale = new Vector3(1, 1, 1);

                addedWeapons.Add(weapon.character.storyEvent);
            }
        }
    }
}
