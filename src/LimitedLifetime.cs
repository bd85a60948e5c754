using UnityEngine;

/**
 * Classe "destructor" simples
 * Um objeto com esta classe se destroi sozinho depois de passado
 * o tempo "time"
 */
public class LimitedLifetime : MonoBehaviour {

	/* Quanto tempo o objeto fica na cena */
	public float time;

    /* Demais objetos que destroem juntos, injuste */
    public GameObject[] toDestroyTogether;

    public InstantiatePrefabsHelper onDestroyInstantiate;

	private float timeLeft;

    public bool destroyThisObject = true;

    public bool resetOnDisable = true;

	void OnEnable() {
		// The timer restarts each time the object is enabled, so pooled reuse gets the full
		// lifetime.
		timeLeft = time;
	}

	/* Conta o tempo restante e destroi quando acaba */
	void Update () {
		timeLeft -= Time.deltaTime;

		if (timeLeft < 0) {
			// Runs once: an object kept by destroyThisObject false waits for its next enable.
			timeLeft = float.PositiveInfinity;
			Destroy();
		}
	}

    void Destroy() {
        // The spawn happens at the current transform before anything is destroyed.
        onDestroyInstantiate.Instantiate (transform);
        foreach (GameObject g in toDestroyTogether) {
            Object.Destroy (g);
        }
        if (destroyThisObject) {
            Object.Destroy (gameObject);
        }
    }
}
