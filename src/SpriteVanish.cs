/*
 * Fades a list of sprite renderers to alpha 0 and back to the alpha each had when first recorded,
 * running all fades in parallel in one DOTween sequence. Only one sequence is kept, so a new
 * vanish or reappear kills the previous one. Listeners get before and after events from the
 * sequence's start and completion. The listed animators are disabled when a vanish starts and
 * re-enabled when a reappear completes, and enabling or disabling the component can trigger either
 * behaviour.
 */
using DG.Tweening;
using UnityEngine;

public class SpriteVanish : MonoBehaviour {

    #region event handler
    public delegate void DelSpriteVanishEvent();

    public DelSpriteVanishEvent OnBeforeVanish;
    public DelSpriteVanishEvent OnAfterVanish;

    public DelSpriteVanishEvent OnBeforeAppear;
    public DelSpriteVanishEvent OnAfterAppear;

    #endregion event handler

    public enum Behaviour {
        Nothing,
        Vanish,
        Reappear
    }

    /// <summary>
    /// One faded renderer plus its remembered alpha, which is recorded once and then kept, so later
    /// fades never overwrite it: a sprite at 0.8 vanishes to 0 and reappears at 0.8, not 1.
    /// </summary>
    [System.Serializable]
    public class VanishedEntity {
        public SpriteRenderer sprite;
        private bool alphaSetted;
        private float initialAlpha = 1;

        public void SetInitialAlpha() {
            // A missing sprite is marked as recorded so no alpha is read from it; IsValid then
            // keeps it out of every fade.
            if (sprite == null) {
                alphaSetted = true;
            }

            if (alphaSetted) return;
            initialAlpha = sprite.color.a;
            alphaSetted = true;
        }

        public bool IsValid() {
            return sprite != null;
        }

        public float InitialAlpha {
            get {
                if (!alphaSetted) SetInitialAlpha();
                return initialAlpha;
            }
        }
    }

    public VanishedEntity[] toVanish;
    public Animator[] animatorsToLock;

    public Behaviour doOnEnable;
    public Behaviour doOnDisable;

    private Tween vanishTween;
    [Header("Default values")]
    public float vanishTime = 1f;
    public Ease vanishEase = Ease.OutCubic;

    private void OnEnable() {
        DoBehaviour(doOnEnable);
    }

    private void OnDisable() {
        DoBehaviour(doOnDisable);
    }

    [ContextMenu("Get from children")]
    void GetFromChildren() {
        SpriteRenderer[] foundSprites = GetComponentsInChildren<SpriteRenderer>();
        toVanish = new VanishedEntity[foundSprites.Length];
        int i = 0;
        foreach (SpriteRenderer s in foundSprites) {
            toVanish[i] = new VanishedEntity();
            toVanish[i].sprite = s;
            i++;
        }

        animatorsToLock = GetComponentsInChildren<Animator>();
    }

    public void DoBehaviour(Behaviour behaviour) {
        switch (behaviour) {
            case Behaviour.Vanish:
                Vanish();
                break;
            case Behaviour.Reappear:
                Reappear();
                break;
            case Behaviour.Nothing:
            default:
                return;
        }
    }

    [Button]
    public void Vanish() {
        Vanish(vanishTime, vanishEase);
    }

    [Button]
    public void Reappear() {
        Reappear(vanishTime, vanishEase);
    }

    public void Vanish(float time, Ease ease) {
        var sequence = DOTween.Sequence();
        foreach (VanishedEntity s in toVanish) {
            if (!s.IsValid()) continue;
            s.SetInitialAlpha();
            // Inserting at 0 makes every fade start together, so the sequence lasts time seconds.
            sequence.Insert(0, s.sprite.DOFade(0, time).SetEase(ease));
        }

        sequence.OnStart(WhenBeforeVanish);
        sequence.OnComplete(WhenAfterVanish);
        // A fade still running is killed, so only the newest one sets alpha and the animators.
        vanishTween.Kill();
        vanishTween = sequence;
    }

    public void Reappear(float time, Ease ease) {
        var sequence = DOTween.Sequence();
        foreach (VanishedEntity s in toVanish) {
            if (!s.IsValid()) continue;
            s.SetInitialAlpha();
            // If Reappear runs before any Vanish, the alpha recorded is the current one, so the
            // sprite fades to where it already is.
            sequence.Insert(0, s.sprite.DOFade(s.InitialAlpha, time).SetEase(ease));
        }

        sequence.OnStart(WhenBeforeAppear);
        sequence.OnComplete(WhenAfterAppear);
        vanishTween.Kill();
        vanishTween = sequence;
    }

    void SetAnimatorsOn(bool value) {
        foreach (var anim in animatorsToLock) {
            Debug.Log("Enabling animator " + anim.name + " as " + value);
            anim.enabled = value;
        }
    }

    void WhenBeforeVanish() {
        if (OnBeforeVanish != null)
            OnBeforeVanish();
        LockAnimators();
    }

    void WhenAfterVanish() {
        if (OnAfterVanish != null)
            OnAfterVanish();
    }

    void WhenBeforeAppear() {
        if (OnBeforeAppear != null)
            OnBeforeAppear();
    }

    void WhenAfterAppear() {
        if (OnAfterAppear != null)
            OnAfterAppear();
        UnlockAnimators();
    }

    void LockAnimators() {
        SetAnimatorsOn(false);
    }

    void UnlockAnimators() {
        SetAnimatorsOn(true);
    }
}
