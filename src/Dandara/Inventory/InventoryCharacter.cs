/*
 * Dialogue character that also carries translation IDs for an inventory refill name and
 * description, looked up through Translate.Get on every read.
 */
using DialogueSystem;
using UnityEngine;

namespace Dandara.Inventory
{
    public class InventoryCharacter : DialogueCharacter
    {
        [Header("Inventory Item stuff")]
        [TranslationID]
        public string refillNameID;

        [TranslationID]
        public string refillInfoID;

        public string refillName { get { return Translate.Get(refillNameID, "InventoryRefillNAme"); } }
        public string refillInfo { get { return Translate.Get(refillInfoID, "InventoryRefillInfo"); } }
    }
}
