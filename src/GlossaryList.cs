/*
 * Builds the scrolling glossary at Start the same way as GlossarryList, except that powerups are
 * added only when addsToGlossary is set and the HorizontalScrollSnap is enabled once every sublist
 * has been laid out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DialogueSystem;
using UnityEngine.UI.Extensions;

public class GlossaryList : MonoBehaviour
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
    public HorizontalScrollSnap horizontalScrollSnap;

    // Use this for initialization
    void Start ()
	{
        foreach (ClossarySublist s in sublists)
        {
            if (s.addWeapons)
            {
                foreach (PlayerWeapons.Weapon w in PersistentSingleton<GameManager>.instance.GetPlayer().Weapons.availableWeaponSet.weapons)
                {
                    // Additions go into the sublist's shared list object, so they remain in the
                    // serialized data.
                    s.characters.Add(w.character);
                }
            }
            if (s.addPowerups)
            {
                foreach (Powerup p in PersistentSingleton<PowerupManager>.instance.GetPowerups())
                {
                    if (p.addsToGlossary)
                    {
                        s.characters.Add(p.character);
                    }
                }
            }

            foreach (DialogueCharacter c in s.characters)
            {
                CharacterInfoShow infoObj = Instantiate(infoShowPrefab);
                infoObj.transform.SetParent(container);
                // The item is active before SetCharacter runs, and SetCharacter then redraws it
                // for c.
                infoObj.gameObject.SetActive(true);
                infoObj.transform.localScale = new Vector3(1, 1, 1);

                infoObj.SetCharacter(c);
            }
        }

        // Enabled only after every entry has been added to the container.
        horizontalScrollSnap.enabled = true;
	}
}
