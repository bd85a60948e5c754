/*
 * Breaks an amount of money into pooled coin pickups and flings each one out from a point.
 * InstanceMoney walks orderedMoneyPrefabs from the end, spawning the largest pickups first, and
 * sorts the list by value afterward when it finds it out of order; Instance takes each coin from
 * the object pool and gives it a random spin and push.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

public class MoneyManager : PersistentSingleton<MoneyManager>
{
    public float spawnForce;
    public float spawnMaxRotation;

    public List<MoneyPickup> orderedMoneyPrefabs;

    [Button]
    public void Reorder()
    {
        orderedMoneyPrefabs = orderedMoneyPrefabs.OrderBy(pickup => pickup.value).ToList();
    }

    public void InstanceMoney(int value, IHealthContainer healthOrigin, float forceMultiplier = 1)
    {
        InstanceMoney(value, healthOrigin.GetTargetPosition(), forceMultiplier);
    }

    public void InstanceMoney(int value, Vector2 instantiatePosition, float forceMultiplier = 1)
    {
        float minValue = float.MaxValue;
        bool shouldReorder = false;
        
        // Example with values 1, 5, 10 and an amount of 23: two 10s leave 3, 3 is not above 5, and
        // the value-1 pickup spawns the last three.
        for (int i = orderedMoneyPrefabs.Count - 1; i >= 0; i--)
        {
            MoneyPickup moneyPickup = orderedMoneyPrefabs[i];

            if (moneyPickup.value == 1 && value > 0)
            {
                for (int qty = 0; qty < value; qty++)
                {
                    Instance(moneyPickup, instantiatePosition, forceMultiplier);    
                }

                value = 0;
            }
            else
            {
                // The comparison is strict, so an exact remainder is left for smaller pickups.
                while (value > moneyPickup.value)
                {
                    Instance(moneyPickup, instantiatePosition, forceMultiplier);
                    value -= moneyPickup.value;
                }

                // Walking from the end, values should fall; one larger than the last seen means
                // the list is out of order.
                if (moneyPickup.value > minValue)
                {
                    shouldReorder = true;
                }

                minValue = moneyPickup.value;
            }
        }

        if (shouldReorder)
        {
            Reorder();
        }
    }

    void Instance(MoneyPickup prefab, Vector2 instantiatePosition, float forceMultiplier)
    {
        Rigidbody2D coin = PersistentSingleton<ObjectPoolingManager>.instance.GetFromPool(prefab.gameObject, instantiatePosition,
                                                                                        Quaternion.Euler(0, 0, Random.Range( 0f, 360f ) ),
                                                                                        this.transform, false).transform.GetComponent<Rigidbody2D>();
        coin.transform.position = instantiatePosition;
        coin.transform.rotation = Quaternion.Euler(0, 0, Random.Range(0f, 360f));
        
        // Pushes along a random direction with a random strength up to spawnForce times the
        // multiplier.
        coin.AddForce(new Vector2(Random.Range(0, spawnForce * forceMultiplier), 0).Rotate(Random.Range(0f, 360f)), ForceMode2D.Impulse);
        coin.AddTorque(Random.Range(-spawnMaxRotation, spawnMaxRotation));
    }
}
