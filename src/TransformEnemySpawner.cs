/*
 * Spawns an enemy at this object's position, with its local rotation and scale, each time the base
 * spawner's timer fires.
 */
using UnityEngine;

public class TransformEnemySpawner : FighterSpawner {

    protected override void Spawn() {
        var monster = Instantiate(enemyToCreate);
        monster.transform.position = transform.position;
        monster.transform.localRotation = transform.localRotation;
        monster.transform.localScale = transform.localScale;
    }

}
