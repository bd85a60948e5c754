using UnityEngine;

/// <summary>
/// Instantiates money of certain amount (will be converted into multiple pickups if needed) in a position and force multiplier.
/// If there is no position set, it uses transform as position.
/// </summary>
public class MoneyDropCommand : MonoBehaviour
{
    public Transform dropMoneyPosition;
    public int amount = 150;
    public float forceMultiplier = 1f;

    public void Awake()
    {
        if (dropMoneyPosition == null)
        {
            dropMoneyPosition = transform;
        }
    }

    /// <summary>
    /// Reset also runs in the editor, so the default position shows there before play.
    /// </summary>
    public void Reset()
    {
        if (dropMoneyPosition == null)
        {
            dropMoneyPosition = transform;
        }
    }

    public void DropMoney()
    {
        MoneyManager moneyManager = PersistentSingleton<MoneyManager>.instance;
        // The amount is passed whole; the manager splits it into pickups.
        moneyManager.InstanceMoney(amount, dropMoneyPosition.position, forceMultiplier);
    }
}
