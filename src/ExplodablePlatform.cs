/*
 * Explode tears the platform down in a fixed order: optionally runs the inherited OnDestroy
 * handling, disables the listed behaviours, destroys then deactivates the listed objects, and
 * finally spawns the helper's prefabs at this transform.
 */
using UnityEngine;

public class ExplodablePlatform : Platform {

    [Header("OnExplode")]
    public bool doOnDestroy = true;

    public GameObject[] objectsToDestroy;
    public GameObject[] objectsToDeactivate;
    public Behaviour[] behavioursToDeactivate;

    public InstantiatePrefabsHelper toInstantiate;

    public void Explode()
    {
        if (doOnDestroy)
            OnDestroy();

        foreach(var aux in behavioursToDeactivate)
        {
            aux.enabled = false;
        }
        foreach (var aux in objectsToDestroy)
        {
            DestroyObject(aux);
        }
        foreach (var aux in objectsToDeactivate)
        {
            aux.SetActive(false);
        }
        toInstantiate.Instantiate(transform);

    }
}
