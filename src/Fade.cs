/*
 * Fades an Image, SpriteRenderer and/or CanvasGroup between outColor and inColor with DOTween, and
 * builds ISwitchable on top of that. Awake and OnEnable can snap the colour to either end without
 * animating, following awakeMode and enableMode. The faded flag records which end was last
 * targeted, so ToggleFade knows which way to go. FadeIn and FadeOut complete any playing tween,
 * start one tween per target that is set, and can forward the call to child Fade components.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Fade : MonoBehaviour, ISwitchable {
  public bool signalsToChildFades;

  public Image img;
  public SpriteRenderer rend;
  public CanvasGroup canvasGroup;

  public float defaultDuration = 1f;
  private bool faded;

  public bool fadeInOnStart;
  public bool fadeInOnEnable;
  public bool disableImageAfterFadeOut;

  public bool loop;

  public enum AwakingMode {
    IN,
    OUT,
    DO_NOTHING
  }

  public Color outColor = Color.black;
  public Color inColor = Color.white;

  public Ease easingFunction = Ease.InOutCubic;

  public AwakingMode awakeMode = AwakingMode.OUT;
  public AwakingMode enableMode = AwakingMode.DO_NOTHING;

  private Fade[] childFades;

  private Tween _t;


  #region awake

  private void Awake() {
    if (img == null) {
      img = GetComponent<Image>();
    }

    if (rend == null) {
      rend = GetComponent<SpriteRenderer>();
    }

    if (signalsToChildFades) {
      // GetComponentsInChildren includes this component as well, which is why the forwarding loops
      // skip this.
      childFades = GetComponentsInChildren<Fade>();
    }

    // With DO_NOTHING, faded stays false and the colour is left as it is.
    if (awakeMode == AwakingMode.DO_NOTHING) {
      return;
    }

    switch (awakeMode) {
    case AwakingMode.IN:
      faded = true;
      break;
    case AwakingMode.OUT:
      faded = false;
      break;
    }

    // awakeMode decides this colour; OnEnable's follows enableMode.
    SetColor(GetAwakingColor());
  }

  private void OnEnable() {
    if (enableMode != AwakingMode.DO_NOTHING) {
      switch (enableMode) {
      case AwakingMode.IN:
        faded = true;
        break;
      case AwakingMode.OUT:
        faded = false;
        break;
      }

      SetColor(faded ? inColor : outColor);
    }
    if (fadeInOnEnable) {
      FadeIn();
    }
  }

  public void SetColor(Color c) {
    if (img != null)
      img.color = c;

    if (rend != null)
      rend.color = c;

    // A CanvasGroup takes only the alpha of the colour.
    if (canvasGroup != null)
      canvasGroup.alpha = c.a;
  }

  private Color GetAwakingColor() {
    switch (awakeMode) {
    case AwakingMode.IN:
      return inColor;
    case AwakingMode.OUT:
      return outColor;
    default:
      // Awake returns early for DO_NOTHING, so this branch is not reached from there.
      return img.color;
    }
  }

  #endregion
  #region fading

  private void Start() {
    if (fadeInOnStart) {
      FadeIn();
    }
  }

  public void FadeIn() {
    FadeIn(defaultDuration);
  }

  public void FadeIn(float duration) {
    // Jumps the last started tween to its end value before a new fade begins.
    if (_t != null && _t.IsPlaying()) {
      _t.Complete();
    }

    // Turns back on renderers that an earlier FadeOut switched off.
    if (disableImageAfterFadeOut) {
      SetEnabledImage(true);
    }
    // When several targets are set, _t keeps only the last tween created, so looping, completion
    // and OnComplete apply to that tween alone.
    if (img != null)
      _t = img.DOColor(inColor, duration).SetEase(easingFunction);

    if (rend != null)
      _t = rend.DOColor(inColor, duration).SetEase(easingFunction);

    if (canvasGroup != null)
      _t = canvasGroup.DOFade(inColor.a, duration).SetEase(easingFunction);

    // With -1 loops and Yoyo, the fade repeats back and forth without end.
    if (loop) {
      _t.SetLoops(-1, LoopType.Yoyo);
    }

    // Children are called with their own defaultDuration, not the duration passed here, so
    // immediate fades may still animate children.
    if (childFades != null) {
      foreach (var item in childFades) {
        if (item != this) {
          item.FadeIn();
        }
      }
    }

    // faded is set when the tween starts rather than when it ends, so a toggle during a fade
    // reverses it.
    faded = true;
  }

  public void FadeOut() {
    FadeOut(defaultDuration);
  }

  public void FadeOut(float duration) {
    if (_t != null && _t.IsPlaying()) {
      _t.Complete();
    }

    if (img != null)
      _t = img.DOColor(outColor, duration).SetEase(easingFunction);

    if (rend != null)
      _t = rend.DOColor(outColor, duration).SetEase(easingFunction);

    if (canvasGroup != null)
      _t = canvasGroup.DOFade(outColor.a, duration).SetEase(easingFunction);

    // The renderers are switched off only when the last created tween finishes.
    if (disableImageAfterFadeOut)

      _t.OnComplete(OnCompleteDisable);

    if (childFades != null) {
      foreach (var item in childFades) {
        if (item != this) {
          item.FadeOut();
        }
      }

    }

    faded = false;
  }

  private void SetEnabledImage(bool set) {
    if (img != null)
      img.enabled = set;

    if (rend != null)
      rend.enabled = set;
  }

  private void OnCompleteDisable() {
    SetEnabledImage(false);
  }

  public void ToggleFade(float duration) {
    if (faded) {
      FadeOut(duration);
    } else {
      FadeIn(duration);
    }
  }

  public void ToggleFade() {
    ToggleFade(defaultDuration);
  }

  #endregion

  public void TurnOn() {
    FadeIn();
  }

  public void TurnOff() {
    FadeOut();
  }

  public void Switch() {
    ToggleFade();
  }

  public void TurnOnImmediate() {
    FadeIn(0);
  }

  public void TurnOffImmediate() {
    FadeOut(0);
  }
}
