/*
 * Shared variable for Gun; assigning a Gun creates a new wrapper.
 */
using BehaviorDesigner.Runtime;

[System.Serializable]
public class SharedGun : SharedVariable<Gun> {
    public static implicit operator SharedGun(Gun value) { return new SharedGun { Value = value }; }
}
