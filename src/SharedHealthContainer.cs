/*
 * Behavior Designer shared variable for a HealthContainer; assigning one implicitly wraps it.
 */
using BehaviorDesigner.Runtime;

[System.Serializable]
public class SharedHealthContainer : SharedVariable<HealthContainer> {
    public static implicit operator SharedHealthContainer(HealthContainer value) { return new SharedHealthContainer { Value = value }; }
}
