/*
 * Builds the glossary at Start. For each sublist it appends the player's available weapon
 * characters and all powerup characters when asked, then creates one CharacterInfoShow per
 * character under container.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DialogueSystem;

public class GlossarryList : MonoBehaviour
{
    [Serializable]
    public struct ClossarySublist
    {
        [TranslationID]
        public string sublistTitle;
        public bool addWeapons;
        public bool addPowerups;
        public List<DialogueCharacter> characters;
    }

    public List<ClossarySublist> sublists;
    public CharacterInfoShow infoShowPrefab;
    public Transform container;


	// Use this for initialization
	void Start ()
	{
		foreach(ClossarySublist s in sublists)
        {
            if (s.addWeapons)
            {
                foreach(PlayerWeapons.Weapon w in PersistentSingleton<GameManager>.instance.GetPlayer().Weapons.availableWeaponSet.weapons)
                {
                    // The struct is a copy, but its characters list is the same object, so these
                    // additions stay in the serialized sublist.
                    s.characters.Add(w.character);
                }
            }
            if (s.addPowerups)
            {
                foreach(Powerup p in PersistentSingleton<PowerupManager>.instance.GetPowerups())
                {
                    s.characters.Add(p.character);
                }
            }

            foreach (DialogueCharacter c in s.characters)
            {
                // Each copy is reparented, activated and given unit scale, then given its
                // character.
                CharacterInfoShow infoObj = Instantiate(infoShowPrefab);
                infoObj.transform.SetParent(container);
                infoObj.gameObject.SetActive(true);
                infoObj.transform.localScale = new Vector3(1,1,1);

                infoObj.SetCharacter(c);
            }
        }
	}
}
