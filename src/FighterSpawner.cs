using UnityEngine;

/// <summary>
/// Base class for spawners that call Spawn every timeBetweenGenerations seconds while enabled.
/// </summary>
public abstract class FighterSpawner : MonoBehaviour {

    public HealthContainer enemyToCreate;

    public int maxMonsters;
    public float timeBetweenGenerations;

    protected float timeCount;

    protected abstract void Spawn();

	private void Start () {
        // A period of zero or less would make the catch-up loop in Update never end, so the
        // spawner switches off (Update still runs this frame before Destroy takes effect) and removes itself.
        if(timeBetweenGenerations <= 0) {
            enabled = false;
            Destroy(this);
            return;
        }
	}

	void Update () {

        timeCount -= Time.deltaTime; 
        // Catches up on missed periods: a frame long enough to cover several periods spawns
        // several times. maxMonsters is never checked here.
        while (timeCount < 0) {
            timeCount += timeBetweenGenerations;
            Spawn();
        }

	}

    public void Activate() {
        this.enabled = true;
    }

    public void Deactivate() {
        this.enabled = false;
    }
}
