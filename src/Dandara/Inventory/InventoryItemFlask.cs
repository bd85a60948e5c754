/*
 * Flask item whose effect asks the current player, through GameManager, to use a flask of
 * flaskType; it is usable only with a positive count and while the player can use a flask.
 */
using UnityEngine;


namespace Dandara.Inventory
{
    public class InventoryItemFlask : InventoryItem
    {
        public FlaskController.FlaskType flaskType;

        protected override bool ItemEffect()
        {
            return PersistentSingleton<GameManager>.instance.GetPlayer().UseFlask(flaskType);
        }

        public override bool IsCurrentlyAbleToBeUsed()
        {
            return base.IsCurrentlyAbleToBeUsed() && PersistentSingleton<GameManager>.instance.GetPlayer().CanUseFlask();
        }
    }
}
