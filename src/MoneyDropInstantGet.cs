/*
 * Adds the amount straight to the player instead of spawning money, and does nothing when
 * GetPlayer returns null.
 */
using UnityEngine;

public class MoneyDropInstantGet : MoneyDrop {
    protected override void GetMoney()
    {
        PlayerController player = PersistentSingleton<GameManager>.instance.GetPlayer();
        if (player != null)
        {
            player.AddMoney(amount);
        }
    }
}
