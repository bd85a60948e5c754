using Dandara.Inventory;
using UnityEngine;

/// <summary>
/// The player's inventory: the InventoryItems on this object and its children, found by their character's story event.
/// </summary>
public class InventoryManager : MonoBehaviour
{
    /// <summary>
    /// The item whose character has this story event, or null.
    /// </summary>
    public InventoryItem GetItem(StoryEvent storyEvent)
    {
        foreach (InventoryItem item in GetComponentsInChildren<InventoryItem>(true))
        {
            if (item.itemCharacter != null && item.itemCharacter.storyEvent == storyEvent)
            {
                return item;
            }
        }
        return null;
    }

    public void RefillAllToMax()
    {
        foreach (InventoryItem item in GetComponentsInChildren<InventoryItem>(true))
        {
            item.RefillItemToMax();
        }
    }
}
