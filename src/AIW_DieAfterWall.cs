using UnityEngine;

/// <summary>
/// Counts every walker state update, not only walls. The default of 2 dies on the second one, and
/// the count restarts on each enable.
/// </summary>
public class AIW_DieAfterWall : AI_Walker {
    public InstantiatePrefabsHelper instantiateWhenDie;
    public HealthContainer leaveNullToDestroy; // Enemy can have an hp thingy, that when hp is 0, just destroys the enemy instead of invoking the die system.
    public int numberOfChangesToDie = 2;

    private int changesLeft = 999;

    protected override void OnEnable () {
        base.OnEnable ();
        changesLeft = numberOfChangesToDie;
        walker.OnStateUpdated += CountWall;
    }
    protected override void OnDisable () {
        base.OnDisable ();
        walker.OnStateUpdated -= CountWall;
    }
    private void CountWall () {
        changesLeft--;
        if (changesLeft <= 0) {
            Die ();
        }
    }
    private void Die () {
        if (leaveNullToDestroy == null) {
            // Destroy takes effect after the frame, so the spawn below still uses this transform.
            Destroy (gameObject);
        } else {
            leaveNullToDestroy.Die (HealthEffectType.Damage);
        }

        if (instantiateWhenDie != null) { instantiateWhenDie.Instantiate (transform); }
    }
}
