/*
 * Bridges CheckBounds events to an Enabler. AIIF_InBounds subscribes while enabled and switches
 * the Enabler on or off as the bounds report inside or outside, through SetCondition, which
 * refuses to switch on while the component is disabled if neverTrueWhenDisabled is set.
 * PausableGetter passes Pause and Resume on to the IPausable components it found under a
 * GameObject at construction.
 */
using System;
using UnityEngine;

public class PausableGetter : IPausable {
    IPausable[] pausables;

    public PausableGetter(GameObject obj) {
        pausables = obj.GetComponentsInChildren<IPausable>();
    }
    public void Pause() {
        foreach (IPausable p in pausables) {
            // Equals(null) also skips components destroyed since construction, which Unity objects
            // report as equal to null.
            if (p == null || p.Equals(null)) continue;
            p.Pause();
        }
    }
    public void Resume() {
        foreach (IPausable p in pausables) {
            if (p == null || p.Equals(null)) continue;
            p.Resume();
        }
    }
}
#region Base class
public abstract class AIIF_If : AI_Agent {
    public Enabler enabler;

    public bool neverTrueWhenDisabled = true;

    public bool Enabled { get { return enabler.Enabled; } }

    public void SetCondition(bool made) {
        // A disabled component may still switch the Enabler off, just not on.
        if (neverTrueWhenDisabled && !enabled && made)      // enabled gets the value from the base: it needs to control wether this can change after being disabled or not
            return;
        enabler.SetActive(made);
    }

    #region MonoBehaviour Events
    protected override void OnDisable() {
        base.OnDisable();
        if (neverTrueWhenDisabled)
            SetCondition(false);
    }
    #endregion
}
#endregion

#region If in Detection
public class AIIF_InBounds : AIIF_If {
    public CheckBounds bounds;

    #region Monobehaviour Events
    protected override void Reset () {
		base.Reset();
		bounds = GetComponentInChildren<CheckBounds>();
	}
	protected override void OnEnable () {
		base.OnEnable();
		bounds.OnInsideBounds	+= OnInsideBounds;
		bounds.OnOutsideBounds	+= OnOutsideBounds;
	}
	protected override void OnDisable () {
		base.OnDisable();
		bounds.OnInsideBounds	-= OnInsideBounds;
		bounds.OnOutsideBounds	-= OnOutsideBounds;
	}
    #endregion

    void OnOutsideBounds() {
		SetCondition(false);
	}
	void OnInsideBounds() {
		SetCondition(true);
	}
}
#endregion
