/*
 * Shared variable for Switchable; an implicit conversion wraps a value in a new instance.
 */
using BehaviorDesigner.Runtime;

[System.Serializable]
public class SharedSwitchable : SharedVariable<Switchable> {
	public static implicit operator SharedSwitchable(Switchable value) { return new SharedSwitchable { Value = value }; }
}
