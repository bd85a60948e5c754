using UnityEngine;

/// <summary>
/// An object the ObjectPoolingManager can hand out again: free while it is not playing.
/// </summary>
public interface IReusable
{
    /// <summary>
    /// Raised when the object finishes playing by itself.
    /// </summary>
    event IReusableEvent OnFinish;

    Transform transform { get; }

    bool IsPlaying();
    /// <summary>
    /// Puts the object back in its fresh state before it is played again.
    /// </summary>
    void MakeItReusable();
    void Play();
    void Stop();
}
