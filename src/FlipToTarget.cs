using UnityEngine;

/// <summary>
/// This component aims a flip tool at the target, given the target is in range
/// </summary>
public class FlipToTarget : MonoBehaviour {
	public FlipTool toFlip;
    public CheckBounds checker;

	#region Monobehaviour Events
	void Update() {
		// Aims only while the target is in bounds, otherwise it keeps the last aim.
		if (checker.InBounds)
			toFlip.CheckFlipAim(transform, checker.DistanceVector().normalized);
    }
    #endregion
}
