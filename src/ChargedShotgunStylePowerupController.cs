using System;
using UnityEngine;

/// <summary>
/// The level of the player's charged shot. Each level sets the gun's charged shot: how many pellets, over how
/// wide a spread, after how long a charge. The level is kept between 0 and the last level.
/// </summary>
public class ChargedShotgunStylePowerupController : MonoBehaviour
{
    [Serializable]
    public class Level
    {
        public int pellets;
        public float spread;
        public float chargeTime;
    }

    public AmmoGun gun;
    public Level[] levels;

    private int _level;

    public int GetLevel()
    {
        return _level;
    }

    public void SetLevel(int level)
    {
        _level = Mathf.Clamp(level, 0, Mathf.Max(levels.Length - 1, 0));
        if (gun != null && levels.Length > 0)
        {
            Level settings = levels[_level];
            gun.chargedPellets = settings.pellets;
            gun.chargedSpread = settings.spread;
            gun.chargeTime = settings.chargeTime;
        }
    }
}
