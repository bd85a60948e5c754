/*
 * Overrides the base money drop with a chance roll and a spread around amount, then asks the
 * MoneyManager singleton to spawn the result.
 */
using UnityEngine;

public class MoneyDropRandom : MoneyDrop
{
	[Header("Chance logic")]
	[Range(0, 1)]
	public float chanceToDrop = 1;

	public int randomAmountVariance;

	protected override void GetMoney()
	{
		if (Random.Range(0,1f) < chanceToDrop)
		{
			MoneyManager manager = PersistentSingleton<MoneyManager>.instance;
			// Half the variance is truncated to an int: variance 5 gives 2, so amount 10 draws
			// from the range 8 to 12.
			manager.InstanceMoney(Random.Range(amount - (int)(randomAmountVariance * .5f), amount + (int)(randomAmountVariance * .5f)), health, 1f);
		}
	}
}
