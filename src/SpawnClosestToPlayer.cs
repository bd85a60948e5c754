/*
 * Moves this object onto whichever spawn point is nearest the player, copying the point's position
 * and rotation. The player transform comes from GameManager in Start and is looked up again in
 * Spawn if still missing, so Spawn also works when called later.
 */
using UnityEngine;

public class SpawnClosestToPlayer : MonoBehaviour
{
    public Transform[] spawnPoints;
    Transform player;
    public bool spawnOnStart = true;
    void Start()
    {
        if (PersistentSingleton<GameManager>.instance != null)
        {
            player = PersistentSingleton<GameManager>.instance.GetPlayer().transform;
        }

        if (spawnOnStart)
        {
            Spawn();
        }
    }

    public void Spawn()
    {
        if (player == null && PersistentSingleton<GameManager>.instance != null)
        {
            player = PersistentSingleton<GameManager>.instance.GetPlayer().transform;
        }

        // With no player or no spawn points, the object stays put. The empty check also guards the
        // index 0 read below.
        if (player == null || spawnPoints.Length == 0) return;

        Transform spawnPoint = GetLeastDistanceSpawnPoint();

        transform.position = spawnPoint.position;
        transform.rotation = spawnPoint.rotation;
    }

    Transform GetLeastDistanceSpawnPoint()
    {
        int closestIndex = 0;
        float closestDist = Distance(spawnPoints[0]);

        for (int i = 1; i < spawnPoints.Length; i++)
        {
            float dist = Distance(spawnPoints[i]);
            // Strict less-than keeps the earliest point on ties.
            if(dist < closestDist)
            {
                closestDist = dist;
                closestIndex = i;
            }
        }

        return spawnPoints[closestIndex];
    }

    float Distance(Transform t)
    {
        return (player.position - t.position).magnitude;
    }
}
