/*
 * SpawnAll fills the bounds of every 2D collider on the chosen layers with copies of toSpawn, one
 * per whole unit cell, each placed at the cell's centre.
 */
using UnityEngine;

public class SpawnOnAllColliders : MonoBehaviour
{
    public Transform toSpawn;
    public LayerMask layerToSpawn;

    public void SpawnAll()
    {
        Collider2D[] colliders = FindObjectsOfType<Collider2D>();
        foreach(var c in colliders)
        {
            // Bit test: a collider on layer 3 counts when bit 1 << 3 = 8 is set in the mask.
            if((layerToSpawn.value & (1 << c.gameObject.layer)) > 0 )
                SpawnOnRect(c.bounds);
        }
    }

    private void SpawnOnRect(Bounds boundaries)
    {
        // Partial cells are dropped: a 2.7 by 1.2 box gives 2 by 1 = 2 spawns, at min plus (0.5,
        // 0.5) and min plus (1.5, 0.5).
        int xSize = Mathf.FloorToInt(boundaries.size.x);
        int ySize = Mathf.FloorToInt(boundaries.size.y);
        for(int i =0; i< xSize; i++)
        {
            for(int j =0; j< ySize; j++)
            {
                Debug.LogFormat("Spawning on {0}", (boundaries.min + new Vector3(i+0.5f, j+0.5f)));
                Spawn(boundaries.min + new Vector3(i+0.5f, j+0.5f));
            }
        }
    }

    private void Spawn(Vector3 position)
    {
        Transform t = GameObject.Instantiate(toSpawn);
        t.position = position;
    }
}
