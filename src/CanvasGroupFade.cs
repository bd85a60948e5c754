/*
 * Fades a CanvasGroup between two alpha values with DOTween. Awake caches the group and applies
 * awakeState at once (off, on, or left untouched), so the group starts from a known alpha. TurnOn
 * and TurnOff tween toward fadeOn or fadeOff over fadeDuration. The Immediate variants set the
 * alpha with no tween. Switch chooses a direction from the current alpha.
 */
using DG.Tweening;

using UnityEngine;

[RequireComponent (typeof (CanvasGroup))]
public class CanvasGroupFade : MonoBehaviour, ISwitchable {
    CanvasGroup group;

    [Space]
    public AwakeMode awakeState = AwakeMode.Off;
    public float fadeOff = 0f;
    public float fadeOn = 1f;
    public float fadeDuration = 1f;
    public Ease fadeEase = Ease.Linear;

    void Awake () {
        group = GetComponent<CanvasGroup> ();
        CheckAwake (awakeState);
    }

    /// <summary>
    /// Checks the awake mode.
    /// </summary>
    void CheckAwake (AwakeMode mode) {
        switch (mode) {
            case AwakeMode.Off:
                TurnOffImmediate ();
                break;
            case AwakeMode.On:
                TurnOnImmediate ();
                break;
            case AwakeMode.DoNothing:
                return;
        }
    }

    /// <summary> Checks if this script's enable and gameObject active </summary>
    public bool isEnabledAndActive () { return enabled && gameObject.activeInHierarchy; }

    public void TurnOn () {
        // The null check covers calls made before Awake has cached the group.
        if (group != null) group.DOFade (fadeOn, fadeDuration).SetEase (fadeEase);
    }
    public void TurnOff () {
        if (group != null) group.DOFade (fadeOff, fadeDuration).SetEase (fadeEase);
    }
    /// <summary>
    /// During a fade toward fadeOff, at an alpha of 0.4 with fadeOn 1, a call turns the group back
    /// on, and DOFade starts a new tween from the current alpha.
    /// </summary>
    public void Switch () {
        // Turns on from any alpha short of fadeOn, off from fadeOn.
        if (group != null && group.alpha != fadeOn) TurnOn (); else TurnOff ();
    }
    public void TurnOnImmediate () {
        if (group != null) group.alpha = fadeOn;
    }
    public void TurnOffImmediate () {
        if (group != null) group.alpha = fadeOff;
    }

    public enum AwakeMode {
        Off,
        On,
        DoNothing
    }
}
