/*
 * Moves an Animator-driven object through Off, Pre and On and back to Off, staying in each state
 * for its duration. Each Set method records the state, restarts the timer and fires the animator
 * trigger, the UnityEvent and an optional sound, while Update counts down and advances. A zero
 * duration holds that state until a Set method is called, and a negative one skips the state.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class OffPreOn : MonoBehaviour {

    public enum State {Off, Pre, On};

    public State starts;
    public float offDuration, preDuration, onDuration;

    [Header("Animation")]
    public string offTrigger = "Off";
    public string preTrigger = "Pre";
    public string onTrigger = "On";
    private int _offHash, _preHash, _onHash;

    [Header("Audio")]
    public SoundEffect sfx_off;
    public SoundEffect sfx_pre;
    public SoundEffect sfx_on;

    [Header("Events")]
    public UnityEngine.Events.UnityEvent turnedOn;
    public UnityEngine.Events.UnityEvent turnedPre;
    public UnityEngine.Events.UnityEvent turnedOff;


    private Animator _anim;

    private float _timer;

    private State _state;

    public void Start() {
        _anim = GetComponent<Animator> ();

        //reinicia os timers
        _timer = offDuration;

        // The trigger names are hashed once here, so renaming them after Start has no effect.
        _offHash = Animator.StringToHash (offTrigger);
        _preHash = Animator.StringToHash (preTrigger);
        _onHash = Animator.StringToHash (onTrigger);

        switch (starts) {
            case State.Off:
                SetOff ();
                break;
            case State.Pre:
                SetPre ();
                break;
            case State.On:
                SetOn ();
                break;
            default:
                break;
        }
    }

    void Update() {
        switch (_state) {
            case State.Off:
                // A zero duration is never counted down, so the state lasts until a Set method is
                // called.
                if (offDuration != 0f) {
                    _timer -= Time.deltaTime;
                    if (_timer <= 0f) {
                        SetPre ();
                    }
                }
                break;
            case State.Pre:
                if (preDuration != 0f) {
                    _timer -= Time.deltaTime;
                    if (_timer <= 0f) {
                        SetOn ();
                    }
                }
                break;
            case State.On:
                if (onDuration != 0f) {
                    _timer -= Time.deltaTime;
                    if (_timer <= 0f) {
                        SetOff ();
                    }
                }
                break;
            default:
                break;
        }
    }

    [Button]
    public void SetOn() {
        // A negative onDuration passes straight to Off.
        if (onDuration >= 0f) {
            _state = State.On;
            _timer = onDuration;
            _anim.SetTrigger (_onHash);
            turnedOn.Invoke ();
            if (sfx_on != null) {
                sfx_on.PlaySound (transform);
            }
        } else {
            SetOff ();
        }
    }

    [Button]
    public void SetPre() {
        // A negative preDuration passes straight to On.
        if (preDuration >= 0f) {
            _state = State.Pre;
            _timer = preDuration;
            _anim.SetTrigger (_preHash);
            turnedPre.Invoke ();
            if (sfx_pre != null) {
                sfx_pre.PlaySound (transform);
            }
        } else {
            SetOn ();
        }
    }

    [Button]
    public void SetOff() {
        // A negative offDuration jumps to On rather than Pre; e.g. off -1, pre 2 and on 3 make On
        // time out after 3 seconds, bounce through Off back to On, and never reach Pre.
        if (offDuration >= 0f) {
            _state = State.Off;
            _timer = offDuration;
            _anim.SetTrigger (_offHash);
            turnedOff.Invoke ();
            if (sfx_off != null) {
                sfx_off.PlaySound (transform);
            }
        } else {
            SetOn ();
        }
    }

}
