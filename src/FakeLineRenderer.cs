/*
 * Fakes a line by positioning, scaling and rotating a sprite transform whose pivot sits at its
 * bottom, so the sprite stretches from beginning toward end.
 */
using UnityEngine;
using DG.Tweening;

public class FakeLineRenderer : MonoBehaviour {
  [Header("This has to have it's pivot in the bottom.")]
  public Transform toMakeALine;
  public Transform beginningOfLine;
  public Transform endOfLine;

  public float percentageLength = 1;
  public float pixelToUnitRatio = 15.38461538461538f;

  public void SetPosition(Vector2 beginning, Vector2 end) {
    Vector2 dif = end - beginning;
    // percentageLength scales the line from its beginning; 0.5 moves the end halfway.
    if (percentageLength != 1) {
      dif *= percentageLength;
      end = beginning + dif;
    }

    if (beginningOfLine != null)
      beginningOfLine.position = beginning;

    if (endOfLine != null)
      endOfLine.position = end;


    toMakeALine.position = beginning;
    // The Y scale is the line length times pixelToUnitRatio.
    toMakeALine.localScale = new Vector3(1, dif.magnitude * pixelToUnitRatio, 1);
    // Atan2 gives the angle from +x, and subtracting 90 points the sprite's local up along the
    // line; a line straight up gives 0.
    toMakeALine.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(dif.y, dif.x) * Mathf.Rad2Deg - 90);
  }
}
