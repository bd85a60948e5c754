using UnityEngine;

public class AI_Single_InstantiatePrefab : AI_SingleMove {
	public InstantiatePrefabsHelper toInstantiate;

    #region Monobehaviour Events
    /// <summary>
    /// Spawns and finishes at once, each time the component is enabled.
    /// </summary>
    public void OnEnable() {
		toInstantiate.Instantiate(transform);
		Deactivate();
    }
    #endregion

    public virtual void Instantiate() {
		
	}
}
