using UnityEngine;

public class AI_Single_InstantiatePrefab : AI_SingleMove {
	public InstantiatePrefabsHelper toInstantiate;

    #region Monobehaviour Events
    /// <summary>
    /// Spawns each time the component is enabled.
    /// </summary>
    public void OnEnable() {
		toInstantiate.Instantiate(transform);
    }
    #endregion

    /// <summary>
    /// Finishes at once, after Activate has turned the joint objects on and told its start.
    /// </summary>
    public override void Activate(MonoBehaviour origin, Transform target) {
		base.Activate(origin, target);
		Deactivate();
    }

    public virtual void Instantiate() {
		
	}
}
