/*
 * Triggers a screen overlay fade on the shared ScreenFXManager from inspector settings, on Start,
 * on enable or by hand. DoInversed runs the same fade back from toColor to fromColor.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ScreenFXController : MonoBehaviour {

    [Header("Fades")]
    public ScreenFXManager.ScreenOverlayStyle style;
    public bool doOnStart;
    public bool doOnEnable;
    public bool useCurrentFromColor;
    public bool useCurrentFromAlpha;
    public float duration = 1f;
    public Color fromColor = Color.white;
    public Color toColor = Color.black;
    public Ease easing = Ease.Linear;

    private void OnEnable() {
        if (doOnEnable)
            Do();
    }

    private void Start() {
        if (doOnStart)
            Do();
    }

    [Button]
    public void Do() {
        // Needs the GameManager, and the ScreenFXManager that it uses.
        if (PersistentSingleton<GameManager>.instance == null || PersistentSingleton<ScreenFXManager>.instance == null) return;

        // A duration of zero or less sets toColor at once instead of tweening.
        if (duration > 0) {
            // Starts from the overlay's present colour, so fromColor and useCurrentFromAlpha are
            // ignored in this branch.
            if (useCurrentFromColor)
                PersistentSingleton<ScreenFXManager>.instance.OverlayFade(duration, toColor, easing, style);
            else 
                PersistentSingleton<ScreenFXManager>.instance.OverlayFade(duration, fromColor, toColor, easing, style, useCurrentFromAlpha);
        }
        else 
            PersistentSingleton<ScreenFXManager>.instance.SetOverlayColor(toColor, style);
    }

    [Button]
    public void DoInversed() {
        // Unlike Do, only the ScreenFXManager is checked here.
        if (PersistentSingleton<ScreenFXManager>.instance == null) return;

        if (duration > 0) {
            // Same start-from-current choice as Do, but the target is fromColor.
            if (useCurrentFromColor)
                PersistentSingleton<ScreenFXManager>.instance.OverlayFade(duration, fromColor, easing, style);
            else
                PersistentSingleton<ScreenFXManager>.instance.OverlayFade(duration, toColor, fromColor, easing, style, useCurrentFromAlpha);
        }
        else
            PersistentSingleton<ScreenFXManager>.instance.SetOverlayColor(fromColor, style);
    }
}
