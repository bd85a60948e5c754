/*
 * Base for particle effects used as reusable, switchable objects. Every on, off and switch call
 * maps onto the subclass's Play and Stop, the immediate forms do the same, and subclasses raise
 * OnFinish through CallFinishEvent.
 */
using UnityEngine;

public abstract class ParticleVFX : MonoBehaviour, IReusable, ISwitchable {

	ParticleSystem _part;
    /// <summary>
    /// Looked up on first use and cached, so subclasses can reach it from Awake.
    /// </summary>
    protected ParticleSystem ParticleSystem {
        get {
            if (_part == null)
                _part = GetComponent<ParticleSystem>();
            return _part;
        }
        private set { _part = value; }
    }

    static protected ParticleSystem.MinMaxCurve NoEmission = 0;

    public event IReusableEvent OnFinish;

    protected void CallFinishEvent() {
        if (OnFinish != null)
            OnFinish();
    }
    Transform IReusable.transform {
        get {
            return transform;
        }
    }

    protected virtual void Awake() {}

    public abstract bool IsPlaying();
    
    public abstract void MakeItReusable();
    
    public abstract void Play();
    
    public abstract void Stop();

    public void TurnOn() {
        Play();
    }

    public void TurnOff() {
        Stop();
    }

    public void Switch() {
        if (IsPlaying())
            Stop();
        else
            Play();
    }

    public void TurnOnImmediate() {
        Play();
    }

    public void TurnOffImmediate() {
        Stop();
    }
}
