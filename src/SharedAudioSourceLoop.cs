/*
 * Behavior Designer shared variable for a SoundEffectLoop; assigning a SoundEffectLoop implicitly
 * wraps it.
 */
using BehaviorDesigner.Runtime;

[System.Serializable]
public class SharedAudioSourceLoop : SharedVariable<SoundEffectLoop> {
    public static implicit operator SharedAudioSourceLoop(SoundEffectLoop value) { return new SharedAudioSourceLoop { Value = value }; }
}
