using Dandara.Audio;
using UnityEngine;

/// <summary>
/// An inspector sound: one of its clips, picked at random, played once at a transform's position
/// (or at the sound manager's without one) through SoundFXManager's sources.
/// </summary>
[System.Serializable]
public class SoundEffect
{
    public AudioClip[] clips = new AudioClip[0];
    public float volume = 1f;
    public float minPitch = 1f;
    public float maxPitch = 1f;

    public void PlaySound(Transform where = null)
    {
        if (clips == null || clips.Length == 0 || SoundFXManager.instance == null)
            return;
        AudioClip clip = clips[Random.Range(0, clips.Length)];
        if (clip == null)
            return;
        Vector3 position = where != null ? where.position : SoundFXManager.instance.transform.position;
        SoundFXManager.instance.Play(clip, position, volume, Random.Range(minPitch, maxPitch), false, this);
    }
}
