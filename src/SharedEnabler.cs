/*
 * Shared variable for Enabler; assigning an Enabler creates a new wrapper.
 */
using BehaviorDesigner.Runtime;

[System.Serializable]
public class SharedEnabler : SharedVariable<Enabler> {
    public static implicit operator SharedEnabler(Enabler value) { return new SharedEnabler { Value = value }; }
}
