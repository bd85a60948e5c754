using System;
using DialogueSystem;
using UnityEngine;

/// <summary>
/// The player's equipped weapon, chosen from availableWeaponSet by the weapon character's story event.
/// Equipping a weapon gives the player's gun that weapon's secondary shot and its ammo cost.
/// </summary>
public class PlayerWeapons : MonoBehaviour
{
    [Serializable]
    public class Weapon
    {
        public DialogueCharacter character;
        public Projectile secondaryProjectile;
        public float secondaryShotCost = 1f;
    }

    public delegate void DelWeaponChange(DialogueCharacter newStyle);

    /// <summary>
    /// Raised with the new weapon's character after the gun was set up for it.
    /// </summary>
    public event DelWeaponChange OnWeaponChange;

    public AvailableWeaponSet availableWeaponSet;
    public AmmoGun gun;

    private Weapon _current;

    public Weapon CurrentEquippedWeapon
    {
        get { return _current; }
    }

    /// <summary>
    /// The equipped weapon's story event, or StoryEvent.None with no weapon.
    /// </summary>
    public StoryEvent CurrentEquippedWeaponStoryEvent
    {
        get { return _current != null && _current.character != null ? _current.character.storyEvent : StoryEvent.None; }
    }

    /// <summary>
    /// Equips the weapon of the set whose character has this story event. Events of no weapon in the set change nothing.
    /// </summary>
    public void AddNewWeapon(StoryEvent weaponEvent)
    {
        if (availableWeaponSet == null)
        {
            return;
        }
        Weapon found = availableWeaponSet.weapons.Find(w => w.character != null && w.character.storyEvent == weaponEvent);
        if (found == null || found == _current)
        {
            return;
        }
        _current = found;
        if (gun != null)
        {
            gun.secondaryProjectile = found.secondaryProjectile;
            gun.secondaryShotCost = found.secondaryShotCost;
        }
        if (OnWeaponChange != null)
        {
            OnWeaponChange(found.character);
        }
    }
}
