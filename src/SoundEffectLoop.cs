using System;
using Dandara.Audio;
using UnityEngine;

/// <summary>
/// A looping inspector sound with an optional start and end clip. BeginSound plays the start clip
/// and starts the loop; EndSound stops the loop and plays the end clip; EndLoop only stops the
/// loop. Plays through SoundFXManager's sources.
/// </summary>
[Serializable]
public class SoundEffectLoop
{
    public AudioClip beginClip;
    public AudioClip loopClip;
    public AudioClip endClip;
    public float volume = 1f;

    [NonSerialized]
    private SoundSource _loopSource;

    public bool IsPlaying
    {
        get { return _loopSource != null && _loopSource.IsPlayingFor(this); }
    }

    public void BeginSound(Transform where)
    {
        if (IsPlaying || SoundFXManager.instance == null)
            return;
        Vector3 position = Position(where);
        if (beginClip != null)
            SoundFXManager.instance.Play(beginClip, position, volume, 1f, false, this);
        if (loopClip != null)
            _loopSource = SoundFXManager.instance.Play(loopClip, position, volume, 1f, true, this);
    }

    /// <summary>
    /// Stops the loop and, if it was playing, plays the end clip.
    /// </summary>
    public void EndSound(Transform where)
    {
        if (!IsPlaying)
            return;
        EndLoop(where);
        if (endClip != null && SoundFXManager.instance != null)
            SoundFXManager.instance.Play(endClip, Position(where), volume, 1f, false, this);
    }

    public void EndLoop(Transform where)
    {
        if (IsPlaying)
            _loopSource.Stop();
        _loopSource = null;
    }

    private static Vector3 Position(Transform where)
    {
        return where != null ? where.position : SoundFXManager.instance.transform.position;
    }
}
