/*
 * Behavior Designer shared variable for a SoundSource; assigning a SoundSource implicitly wraps
 * it.
 */
using BehaviorDesigner.Runtime;

[System.Serializable]
public class SharedAudioSource : SharedVariable<Dandara.Audio.SoundSource> {
    public static implicit operator SharedAudioSource(Dandara.Audio.SoundSource value) { return new SharedAudioSource { Value = value }; }
}
