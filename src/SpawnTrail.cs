/*
 * Makes a trail of copies of its own object. When more than one item and a positive delay are set,
 * a coroutine clones the object under the same parent once per delay until the trail, counting the
 * original, holds totalAmountInTheTrail objects. Each clone's ISpawneable components are told it
 * was just spawned, optional effects are created on it, and OnSpawn reports its index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class SpawnTrail : MonoBehaviour {

    [System.Serializable]
    public class SpawnEvent : UnityEvent<int> { }

    public int totalAmountInTheTrail;
    public float delayBetweenSpawns;

    private Vector3 initialPosition;

    public SpawnEvent OnSpawn;

    public InstantiatePrefabsHelper vfxsOnSpawn;

    private void Start() {
        if(WillSpawn()) {
            StartCoroutine(SpawnRoutine());
        }
    }

    private bool WillSpawn() {
        // A total of 1 or less, or a delay of zero or less, spawns nothing.
        return totalAmountInTheTrail > 1 && delayBetweenSpawns > 0;
    }

    public IEnumerator SpawnRoutine() {
        // The original counts as one, so a total of 4 makes 3 clones with indices 0 to 2.
        int amount = totalAmountInTheTrail - 1;
        // Set to 1 before any clone is made, so clones copy 1 and never start trails of their own;
        // Spawn repeats this for safety.
        totalAmountInTheTrail = 1;
        for (int i = 0; i < amount; i++) {
            yield return new WaitForSeconds(delayBetweenSpawns);
            Spawn(i);
        }
    }

    private void Spawn(int index) {
        var newTrail = Instantiate(this, this.transform.parent);
        newTrail.totalAmountInTheTrail = 1;
        var events = newTrail.GetComponents<ISpawneable>();
        foreach (var item in events) {
            item.OnJustSpawned();
        }
        if (vfxsOnSpawn != null) {
            vfxsOnSpawn.Instantiate(newTrail.transform);
        }
        OnSpawn.Invoke(index);

    }
}
