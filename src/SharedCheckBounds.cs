/*
 * Shared variable for CheckBounds; an implicit conversion wraps a value in a new instance.
 */
using BehaviorDesigner.Runtime;

[System.Serializable]
public class SharedCheckBounds : SharedVariable<CheckBounds> {
    public static implicit operator SharedCheckBounds(CheckBounds value) { return new SharedCheckBounds { Value = value }; }
}
