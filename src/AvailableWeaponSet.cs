using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The list of weapons the player can have, shared by the player and the menus.
/// </summary>
public class AvailableWeaponSet : ScriptableObject
{
    public List<PlayerWeapons.Weapon> weapons = new List<PlayerWeapons.Weapon>();
}
