/*
 * Flashes a set of SpriteRenderers to a highlight colour and back with DOTween, either once or in
 * an endless loop. Interrupt kills the looping sequence, resets the colours to normalColor and
 * creates a fresh empty sequence. StartFlicking fills that sequence with one sub-sequence per
 * renderer.
 */
using UnityEngine;
using DG.Tweening;

public class FlickerColor : MonoBehaviour {
  public SpriteRenderer[] toChangeColor;
  private Sequence flick;

  public Color normalColor = Color.white;
  public Color weirdColor = Color.white;

  public float flickInTime = 0.5f;
  public float flickOutTime = 0.5f;
  public Ease ease = Ease.InOutCirc;

  public void FlickOnce(Color newWeirdColor, float inTime, float outTime, bool doInterrupt = false) {
    if (doInterrupt) {
      Interrupt();
    }

    // One-shot flashes use their own sequences rather than flick, so Interrupt does not stop them.
    foreach (var item in toChangeColor) {
      var seq = DOTween.Sequence();
      // With a zero in-time the colour jumps straight to the highlight, and only the fade back is
      // animated.
      if (inTime > 0)
        seq.Append(item.DOBlendableColor(newWeirdColor, inTime).SetEase(ease));
      else
        item.color = newWeirdColor;

      seq.Append(item.DOBlendableColor(normalColor, outTime).SetEase(ease));
      seq.Play();
    }
  }

  public void FlickOnce(float inTime, float outTime, bool doInterrupt = false) {
    FlickOnce(weirdColor, inTime, outTime, doInterrupt);
  }

  public void FlickOnce() {
    FlickOnce(weirdColor, flickInTime, flickOutTime, true);
  }

  public void StartFlicking() {
    Interrupt();
    foreach (var item in toChangeColor) {
      var seq = DOTween.Sequence();
      seq.Append(item.DOBlendableColor(weirdColor, flickInTime).SetEase(ease));
      seq.Append(item.DOBlendableColor(normalColor, flickOutTime).SetEase(ease));
      // Inserting every sub-sequence at time 0 runs all renderers in parallel.
      flick.Insert(0, seq);
    }
    flick.SetLoops(-1);
    flick.Play();
  }

  public void StopFlicking() {
    Interrupt();
  }

  private void Interrupt() {
    // Kill(true) completes the sequence before killing it.
    flick.Kill(true);
    ReturnToNormalColor();
    flick = DOTween.Sequence();
  }

  public void ReturnToNormalColor() {
    foreach (var item in toChangeColor) {
      item.color = normalColor;
    }
  }

  private void OnDestroy() {
    if (flick != null)
      flick.Kill();
  }
}
