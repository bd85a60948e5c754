/*
 * Static registry of active markers. Each instance joins targets when enabled and leaves when
 * disabled. It caches the nearest BehaviorTree in its parents, or on itself, so that
 * ForceRelativeToOthers can skip its own tree. GetPosition drops z.
 */
using BehaviorDesigner.Runtime;
using System.Collections.Generic;
using UnityEngine;

public class TargetToBehaviorDesign : MonoBehaviour {

    public static List<TargetToBehaviorDesign> targets = new List<TargetToBehaviorDesign>(5);
    BehaviorDesigner.Runtime.Behavior _parentBehavior;

    void OnEnable() {
        if (_parentBehavior == null) {
            _parentBehavior = GetComponentInParent<BehaviorTree>();
        }
        targets.Add(this);
    }

    void OnDisable() {
        targets.Remove(this);
    }

    public Vector2 GetPosition() {
        return transform.position;
    }

    public Behavior GetParentBehavior() {
        return _parentBehavior;
    }
}
