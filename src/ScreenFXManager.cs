/*
 * Persistent singleton owning three full-screen overlay images and the camera tuning data.
 * Overlays are faded or set through DOTween; each is activated before a change and deactivated
 * whenever its alpha lands exactly on 0, and every scene load resets all three to transparent.
 * Camera parameters are kept per input mode, indexed by a dictionary built in Awake, and dramatic
 * zoom parameters are looked up by kind.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;
using Dandara.Input;

public class ScreenFXManager : PersistentSingleton<ScreenFXManager> {

    #region CameraData:GlobalParameters
    public DramaticZoomStyleParameter[] dramaticZoomTypes;

    [Space]
    public CameraData[] cameraGlobalParameters;
    /// <summary>
    /// Maps each input mode to its position in cameraGlobalParameters; because it is built from
    /// that array, a duplicate mode makes Add throw.
    /// </summary>
    Dictionary<InputModeManager.InputMode, int> cameraGlobalParametersIndex;
    public InputModeManager.InputMode defaultCameraGlobalParameterSet;
    #endregion

    [SerializeField] Image _environmentFullScreen;
    [SerializeField] Image _environmentVignette;
    [SerializeField] Image _playerHitVignette;

    public enum ScreenOverlayStyle {
        EnvironmentFullScreen,
        EnvironmentVignette,
        PlayerHitVignette
    }

    public enum DramaticZoomStyle {
        Interact,
        Lever,
        MoneyGrab,
        None
    }

    #region Component style
    /// <summary>
    /// Any unlisted style falls back to the full-screen image.
    /// </summary>
    Image GetImage(ScreenOverlayStyle style) {
        switch (style) {
            case ScreenOverlayStyle.EnvironmentFullScreen:
                return _environmentFullScreen;
            case ScreenOverlayStyle.EnvironmentVignette:
                return _environmentVignette;
            case ScreenOverlayStyle.PlayerHitVignette:
                return _playerHitVignette;
            default:
                return _environmentFullScreen;
        }
    }
    #endregion

    protected override void Awake() {
        base.Awake();
        // Paired with the unsubscribe in OnDestroy, since sceneLoaded is a static event that would
        // otherwise keep calling a destroyed manager.
        SceneManager.sceneLoaded += OnSceneLoaded;

        MakeCameraModesDictionary();
    }

    void MakeCameraModesDictionary() {
        cameraGlobalParametersIndex = new Dictionary<InputModeManager.InputMode, int>();
        var index = 0;
        foreach (var param in cameraGlobalParameters) {
            cameraGlobalParametersIndex.Add(param.inputMode, index);
            index++;
        }
    }

    /// <summary>
    /// Clears all three overlays to transparent black; going through SetColor, this also
    /// deactivates them.
    /// </summary>
    private void OnSceneLoaded(Scene arg0, LoadSceneMode arg1) {
        SetOverlayColor(new Color(0, 0, 0, 0), ScreenOverlayStyle.EnvironmentFullScreen);
        SetOverlayColor(new Color(0, 0, 0, 0), ScreenOverlayStyle.EnvironmentVignette);
        SetOverlayColor(new Color(0, 0, 0, 0), ScreenOverlayStyle.PlayerHitVignette);
    }

    public void OnDestroy() {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    /// <summary>
    /// A null image is ignored. DOKill stops any fade already running on this image, so two tweens
    /// never fight over its colour, and the completion check deactivates the image if the fade
    /// ended at alpha 0.
    /// </summary>
    private void Fade(Image img, float duration, Color from, Color to, Ease easing, bool useCurrentFromAlpha) {
        if (img == null) return;
        if (!img.gameObject.activeSelf)
            img.gameObject.SetActive(true);

        // Keeps the given RGB but starts from the image's present alpha: a fade from white at 1,
        // while the image sits at 0.4, starts at white 0.4.
        if (useCurrentFromAlpha) {
            from.a = img.color.a;
        }

        img.DOKill();
        img.color = from;
        img.DOColor(to, duration).SetEase(easing).OnComplete(() => { CheckImageDisable(img); });
    }

    private void SetColor(Image img, Color color) {
        if (img == null) return;
        if (!img.gameObject.activeSelf)
            img.gameObject.SetActive(true);

        img.DOKill();
        img.color = color;
        CheckImageDisable(img);
    }

    private void CheckImageDisable(Image img) {
        // Exact comparison; a finished tween ends on its target, so fading to alpha 0 still
        // matches.
        if (img.color.a == 0) {
            img.gameObject.SetActive(false);
        }
    }

    #region Overlay Fades
    public void OverlayFade(float duration, Color from, Color to, Ease easing, ScreenOverlayStyle style, bool useCurrentFromAlpha) {
        Fade(GetImage(style), duration, from, to, easing, useCurrentFromAlpha);
    }

    public void OverlayFade(float duration, Color to, Ease easing, ScreenOverlayStyle style) {
        // The starting colour is the targeted image's present colour.
        Fade(GetImage(style), duration, GetImage(style).color, to, easing, false);
    }

    public void SetOverlayColor(Color color, ScreenOverlayStyle style) {
        SetColor(GetImage(style), color);
    }
    #endregion

    #region Camera Dramatic Zoom Functions

    [Serializable]
    public class DramaticZoomStyleParameter {
        public DramaticZoomStyle kind;
        public CameraDramaticZoom.ZoomParameters parameter;
    }

    /// <summary>
    /// Linear search returning the first entry of that kind, or null when none matches.
    /// </summary>
    public CameraDramaticZoom.ZoomParameters GetDramaticZoomParameters(DramaticZoomStyle kind) {
        foreach (var zoomType in dramaticZoomTypes)
            if (zoomType.kind == kind)
                return zoomType.parameter;
        return null;
    }
    #endregion

    [Serializable]
    public class CameraData {
        public InputModeManager.InputMode inputMode;

        public float cameraZoomMultiplier = 1.0296296f;

        public float cameraAimVectorBackDelay = 0.25f;
        public float cameraAimVectorBackVelocity = 8;
        public float cameraAimVectorSensitivity = 20;
        public float cameraAimVectorMaxLength = 1;
    }

    /// <summary>
    /// Builds the index lazily if read before Awake, then takes the set for InputModeManager's
    /// current mode. With no InputModeManager, or no set for that mode, it uses the default mode's
    /// set, which is also null if that one is missing.
    /// </summary>
    public CameraData GlobalCameraParameters {
        get {
            if (cameraGlobalParametersIndex == null) MakeCameraModesDictionary();

            if (PersistentSingleton<InputModeManager>.instance == null) {
                return GetGlobalParameter(defaultCameraGlobalParameterSet);
            }

            var data = GetGlobalParameter(PersistentSingleton<InputModeManager>.instance.Mode);
            if (data == null) {
                return GetGlobalParameter(defaultCameraGlobalParameterSet);
            }

            return data;
        }
    }

    CameraData GetGlobalParameter(InputModeManager.InputMode mode) {
        int index;
        if (!cameraGlobalParametersIndex.TryGetValue(mode, out index))
            return null;
        return cameraGlobalParameters[index];
    }
}
