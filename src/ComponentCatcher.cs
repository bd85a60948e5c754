/*
 * Caches a component of type T from a GameObject: Get looks it up once and reuses the result until
 * SetGameObject swaps the object and clears the flag.
 */
using UnityEngine;

[System.Serializable]
public class ComponentCatcher<T> {

    public GameObject gameObject;

    public T obj;

    private bool got;

    public T Get() {

        if (!got) {
            obj = gameObject.GetComponent<T> ();
        }
        got = true;

        return obj;
    }

    public void SetGameObject(GameObject obj) {
        gameObject = obj;
        got = false;
    }

    public Transform transform {
        get {
            return gameObject.transform;
        }
    }

    public bool IsNull() {
        if (!got) {
            Get ();
        }

        // For an unconstrained T, == is only a reference check, so Equals(null) is what makes a
        // destroyed Unity component count as null.
        return (obj == null || obj.Equals(null));
    }

}
