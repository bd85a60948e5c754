/*
 * Adds on/off feedback to an AnimatorEventsManager. Awake pairs the configured state numbers with
 * callbacks in functions before calling base.Awake. On and off states toggle the whileOn enabler
 * and swap the looping on and off sounds. Oning, offing, single and pre-single states play
 * one-shot sounds. The object starts in the off state, and disabling it returns it to off when
 * offOnDisable is set.
 */
using UnityEngine;

public class OnOffAnimatorEventsManagerFeedback : AnimatorEventsManager {
    [Header ("OnOff")]
    public bool hasOnAndOff = true;
    public bool offOnDisable = true;

    /// <summary>
    /// These state numbers are paired with the callbacks below, and the defaults 0 to 5 keep each
    /// state distinct.
    /// </summary>
    public int stateOn;
    public int stateOff = 1;
    public int stateSingle = 2;
    public int statePreSingle = 3;
    public int stateOning = 4;
    public int stateOffing = 5;

    public bool hasSingle;
    public bool hasPreSingle;
    public bool hasOning;
    public bool hasOffing;

    [Space]
    public Enabler whileOn;

    [Space]
    public SoundEffect sfx_oning;
    public SoundEffect sfx_offing;
    public SoundEffect sfx_single;
    public SoundEffect sfx_preSingle;
    public SoundEffectLoop sfxWhileOn;
    public SoundEffectLoop sfxWhileOff;

    protected override void Awake () {
        functions.Capacity += 4;

        if (hasOnAndOff) {
            functions.Add (new AnimatorStateAndEvent (stateOn, OnChangeToOn));
            functions.Add (new AnimatorStateAndEvent (stateOff, OnChangeToOff));
        }
        if (hasOning) functions.Add (new AnimatorStateAndEvent (stateOning, OnOning));
        if (hasOffing) functions.Add (new AnimatorStateAndEvent (stateOffing, OnOffing));
        if (hasSingle) {
            functions.Add (new AnimatorStateAndEvent (stateSingle, OnSingle));
            // The pre-single callback is registered only when single is enabled.
            if (hasPreSingle) functions.Add (new AnimatorStateAndEvent (statePreSingle, OnPreSingle));
        }

        // Forcing the off state here leaves whileOn inactive and the off loop playing before any
        // state event arrives.
        OnChangeToOff ();
        base.Awake ();
    }

    protected override void OnDisable () {
        base.OnDisable ();
        if (offOnDisable) OnChangeToOff ();
    }

    void OnChangeToOn () { OnChangeState (true); }
    void OnChangeToOff () { OnChangeState (false); }

    /// <summary>
    /// Turning on ends the off loop and begins the on loop, and turning off does the reverse, so
    /// only one loop plays at a time.
    /// </summary>
    void OnChangeState (bool on) {
        whileOn.SetActive (on);
        if (on) {
            sfxWhileOn.BeginSound (transform);
            sfxWhileOff.EndSound (transform);
        } else {
            sfxWhileOn.EndSound (transform);
            sfxWhileOff.BeginSound (transform);
        }
    }

    void OnPreSingle () {
        sfx_preSingle.PlaySound (transform);
    }
    void OnSingle () {
        sfx_single.PlaySound (transform);
    }
    void OnOning () {
        sfx_oning.PlaySound (transform);
    }
    void OnOffing () {
        sfx_offing.PlaySound (transform);
    }
}
