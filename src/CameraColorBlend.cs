/*
 * Tints the camera's clear color toward color by the blend ratio: 0 keeps CameraMovement's
 * original clear color and 1 gives color. StartBlending runs a coroutine that reapplies the lerp
 * at the end of every frame. Because of that, changes to blend, including a DOTween tween from
 * TweenBlend, show while it runs. Awake caches the CameraMovement instance, so that instance must
 * exist first.
 */
using System.Collections;

using DG.Tweening;

using UnityEngine;

public class CameraColorBlend : MonoBehaviour {
    public float blend;
    public Color color = Color.white;
    public bool startBlendWhileEnabled;

    [Space]
    public Ease easeWhenTweening = Ease.OutCubic;

    private Coroutine blending;
    private CameraMovement cam;
    private Tweener tween;

    private void Awake () {
        cam = CameraMovement.instance;
    }

    private void OnEnable () { }

    private void OnDisable () { }

    public void StartBlending () {
        blending = StartCoroutine (BlendRoutine ());
    }

    public void StopBlending () {
        if (blending != null) StopCoroutine (blending);
        blending = null;
    }

    public void TweenBlend (float to, float duration, bool stopOnComplete) {
        tween = DOTween.To (() => blend, x => blend = x, to, duration);
        // With stopOnComplete, the per-frame update stops when the tween ends, leaving the last
        // applied color in place.
        if (stopOnComplete) tween.OnComplete (StopBlending);
    }

    IEnumerator BlendRoutine () {
        while (true) { SetCameraColor (blend); yield return new WaitForEndOfFrame (); }
    }

    void SetCameraColor (float ratio) {
        cam.ClearColor = Color.Lerp (cam.OriginalClearColor, color, ratio);
    }

    public void TurnOn () { StartBlending (); }
    public void TurnOff () { StopBlending (); }
}
