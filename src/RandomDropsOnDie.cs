/*
 * Spawns prefabs from the drops table when the required HealthContainer raises OnDie; the handler
 * is attached only while enabled. In one style each entry is rolled in order and the first that
 * passes spawns. In the other, one entry is picked by a weighted choice over the chance sum from
 * Awake. Spawns appear at the health's target position, rotated by spawnRotation.
 */
using UnityEngine;

[RequireComponent(typeof(HealthContainer))]
public class RandomDropsOnDie : MonoBehaviour
{
	HealthContainer health;

	public enum DropStyle { Everyone_Got_One_Chance, Always_One_Drop }
	public DropStyle randomStyle;

	[System.Serializable]
	public class DropInfo
	{
		[Range(0, 1)] public float chance;
		public GameObject prefabToInstantiate;
	}
	public DropInfo[] drops;

	/// <summary>
	/// Summed once in Awake, so chances changed later are not reflected in the weighted pick.
	/// </summary>
	float allChancesSum;

	public enum RotationStyle { Just_Like_This_Transform, Identity, Random, UpFromCamera }
	public RotationStyle spawnRotation = RotationStyle.Identity;


	private void Awake()
	{
		health = GetComponent<HealthContainer>();

		allChancesSum = 0;
		foreach (DropInfo drop in drops)
		{
			allChancesSum += drop.chance;
		}
	}

	private void OnEnable()
	{
		health.OnDie += Drop;
	}
	private void OnDisable()
	{
		health.OnDie -= Drop;
	}

	void Drop(HealthEffectType type, IHealthContainer health)
	{
		switch (randomStyle)
		{
			case DropStyle.Everyone_Got_One_Chance:
				DropEveryone();
				break;
			case DropStyle.Always_One_Drop:
				DropAlways();
				break;
		}
	}

	void DropEveryone()
	{
		foreach (DropInfo drop in drops)
		{
			float r = Random.Range(0, 1f);
			// List order matters: the first entry that passes spawns and the remaining entries are
			// skipped.
			if (r <= drop.chance)
			{
				Generate(drop.prefabToInstantiate);

				return;
			}
		}
	}
	void DropAlways()
	{
		// Example: chances 0.2 and 0.6 give a sum of 0.8. A roll of 0.5 passes neither 0.2 nor
		// stops there, then reaches 0.8, so the second entry spawns. An empty table spawns
		// nothing.
		float r = Random.Range(0, allChancesSum);

		float probabilityAccumulated = 0;
		foreach (DropInfo drop in drops)
		{
			probabilityAccumulated += drop.chance;

			if (r <= probabilityAccumulated)
			{
				Generate(drop.prefabToInstantiate);

				return;
			}
		}
	}

	void Generate(GameObject prefab)
	{
		Instantiate(prefab, health.GetTargetPosition(), GetRotation());
	}
	Quaternion GetRotation()
	{
		switch (spawnRotation)
		{
			case RotationStyle.Identity:
				return Quaternion.identity;
			case RotationStyle.Just_Like_This_Transform:
				return transform.rotation;
			case RotationStyle.Random:
				// The random spin is only around Z.
				return Quaternion.Euler(0,0, Random.Range(0f,360f));
			case RotationStyle.UpFromCamera:
				return Camera.main.transform.rotation;
			default:
				return Quaternion.identity;
		}
	}
}
