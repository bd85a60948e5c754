/*
 * Replays chosen entries of the sibling AnimatorParameterOnInspector when this component is
 * enabled or disabled. Each FunctionSet holds two lists of indexes into the matching event array.
 * OnEnable runs every onEnable index and OnDisable every onDisable index, in the order triggers,
 * bools, ints, floats. MountBools can fill the bool lists automatically from bool events with a
 * given name. Awake caches the inspector component and optionally mounts boolName.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

[RequireComponent (typeof (AnimatorParameterOnInspector))]
public class AnimatorParameterOnEnable : MonoBehaviour {

    public FunctionSet triggers;
    public FunctionSet bools;
    public FunctionSet floats;
    public FunctionSet ints;

    [Header ("If you want to use a bool automatically")]
    public string boolName;
    public bool inverted;
    public bool mountOnAwake;

    [Button]
    public void MountBools () { MountBools (boolName, inverted); }

    /// <summary>
    /// Each bool event with a matching name sets either true or false. Events that set true go to
    /// onEnable and events that set false go to onDisable, and shouldInvert swaps the two. For
    /// example, events [A=true, B=true, A=false] mounted for A without inverting give onEnable {0}
    /// and onDisable {2}. Indexes are appended without a duplicate check, so mounting twice lists
    /// each index twice.
    /// </summary>
    public void MountBools (string boolNameToMount, bool shouldInvert) {
        int index = 0;
        // The component is fetched here as well because this can be called before Awake has cached
        // it, for example from the inspector button.
        if (parameterManager == null) parameterManager = GetComponent<AnimatorParameterOnInspector> ();

        foreach (var boolEvent in parameterManager.boolEvents) {
            if (boolEvent.parameterName == boolNameToMount) {
                if (boolEvent.value) {
                    if (shouldInvert) {
                        bools.onDisable.Add (index);
                    } else {
                        bools.onEnable.Add (index);
                    }
                } else {
                    if (shouldInvert) {
                        bools.onEnable.Add (index);
                    } else {
                        bools.onDisable.Add (index);
                    }
                }
            }
            // Counts every event, matching or not, so index stays equal to the array index.
            index++;
        }
    }

    private AnimatorParameterOnInspector parameterManager;

    [Serializable]
    public class FunctionSet {
        /// <summary>
        /// These are indexes into the matching event array of AnimatorParameterOnInspector; an
        /// index outside that array is ignored there.
        /// </summary>
        public List<int> onEnable = new List<int> ();
        public List<int> onDisable = new List<int> ();
    }

    private void Awake () {
        parameterManager = GetComponent<AnimatorParameterOnInspector> ();
        if (mountOnAwake) MountBools ();
    }

    private void OnEnable () {
        Do (triggers, true, AnimatorParameterType.Trigger);
        Do (bools, true, AnimatorParameterType.Bool);
        Do (ints, true, AnimatorParameterType.Int);
        Do (floats, true, AnimatorParameterType.Float);
    }

    private void OnDisable () {
        Do (triggers, false, AnimatorParameterType.Trigger);
        Do (bools, false, AnimatorParameterType.Bool);
        Do (ints, false, AnimatorParameterType.Int);
        Do (floats, false, AnimatorParameterType.Float);
    }

    /// <summary>
    /// Picks the onEnable or onDisable list by isEnabling and runs its indexes in list order.
    /// </summary>
    private void Do (FunctionSet set, bool isEnabling, AnimatorParameterType type) {
        if (isEnabling) {
            foreach (int fun in set.onEnable) {
                ExecuteFunction (type, fun);
            }
        } else {
            foreach (int fun in set.onDisable) {
                ExecuteFunction (type, fun);
            }
        }
    }

    /// <summary>
    /// Routes an index to the inspector method for the given parameter type.
    /// </summary>
    private void ExecuteFunction (AnimatorParameterType parameterType, int function) {
        switch (parameterType) {
            case AnimatorParameterType.Trigger:
                parameterManager.ExecuteTriggerEvent (function);
                break;
            case AnimatorParameterType.Bool:
                parameterManager.ExecuteBoolEvent (function);
                break;
            case AnimatorParameterType.Int:
                parameterManager.ExecuteIntEvent (function);
                break;
            case AnimatorParameterType.Float:
                parameterManager.ExecuteFloatEvent (function);
                break;
            default:
                break;
        }
    }

    private enum AnimatorParameterType {
        Trigger,
        Bool,
        Int,
        Float
    }
}
