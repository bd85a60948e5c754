using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// An element with an on and an off state (a menu, a HUD piece, a lit pip, a flag). The state
/// shows through the object's Animator as the bool parameter onParameter; eventOn and eventOff
/// fire whenever the state changes.
/// TurnOn, TurnOff and SwitchTo change the state only when it differs; SetState always applies
/// the given state at once (for set-up), firing the events only on a change.
/// </summary>
public class Switchable : MonoBehaviour
{
    public bool startsOn;

    [Tooltip("Animator showing the state; taken from this object when left empty.")]
    public Animator animator;
    public string onParameter = "On";

    public UnityEvent eventOn = new UnityEvent();
    public UnityEvent eventOff = new UnityEvent();

    private bool _isOn;
    private bool _stateSet;

    protected virtual void Awake()
    {
        if (animator == null)
            animator = GetComponent<Animator>();
        // A state set before Awake (e.g. on an inactive object) is kept.
        if (!_stateSet)
        {
            _isOn = startsOn;
            _stateSet = true;
        }
        ShowState();
    }

    /// <summary>
    /// An Animator loses its parameters while its object is inactive, so the state is shown
    /// again each time this is enabled.
    /// </summary>
    public virtual void OnEnable()
    {
        ShowState();
    }

    /// <summary>
    /// Nothing to undo here: the state is kept while disabled. Subclasses unhook their own
    /// listeners.
    /// </summary>
    public virtual void OnDisable()
    {
    }

    public bool IsOn()
    {
        return _isOn;
    }

    public void TurnOn()
    {
        SwitchTo(true);
    }

    public void TurnOff()
    {
        SwitchTo(false);
    }

    public void SwitchTo(bool on)
    {
        if (_stateSet && _isOn == on)
            return;
        Apply(on);
    }

    public void SetState(bool on)
    {
        Apply(on);
    }

    private void Apply(bool on)
    {
        bool changed = !_stateSet || _isOn != on;
        _stateSet = true;
        _isOn = on;
        ShowState();
        if (!changed)
            return;
        UnityEvent evt = on ? eventOn : eventOff;
        if (evt != null)
            evt.Invoke();
    }

    private void ShowState()
    {
        if (animator != null && !string.IsNullOrEmpty(onParameter))
            animator.SetBool(onParameter, _isOn);
    }
}
