/*
 * Maps how far a target sits along a horizontal band to a value, and hands that value each frame
 * to a setter that a subclass supplies. The band runs from MinPos to MaxPos. It is centred on
 * origin plus offset and spans distance along origin.right. On enable, the target may be swapped
 * for the player, the setter is fetched once and applied, and Update repeats this while a target
 * exists.
 */
using UnityEngine;

public abstract class ChangeByDistance : MonoBehaviour {
  public Transform target;
  public bool usePlayerAsTarget;

  public Color debugColor = new Color(0.5f, 0.5f, 1f, 0.5f);

  private DelSetChange ChangeFunc;

  [Header("About the physical change. This transform says the direction.")]

  public Transform origin;
  public Vector3 offset;
  public float distance;

  private void Reset() {
    origin = transform;
  }

  protected abstract DelSetChange GetChangeFunction();
  protected abstract float MinDistanceValue();
  protected abstract float MaxDistanceValue();

  protected virtual void OnEnable() {
    if (usePlayerAsTarget) {
      var player = GameManager.instance.GetPlayer();
      // With no player the component disables itself, so Update does not run with ChangeFunc
      // unset.
      if (player == null) {
        enabled = false;
        return;
      }

      target = player.transform;
    }
    ChangeFunc = GetChangeFunction();
    // The value is applied here so it is correct before the first Update.
    ChangeFunc(Mathf.Lerp(MinDistanceValue(), MaxDistanceValue(), Distance(target)));
  }

  protected virtual void ChangeFunctionNothing(float value) {
    Debug.LogWarning("Warning, changing nothing on " + name);
  }



  private void OnDrawGizmos() {
    Gizmos.color = debugColor;
    // Draws a marker 40 units tall through each end of the band.
    Gizmos.DrawLine(MinPos() - transform.up * 20f, MinPos() + transform.up * 20f);
    Gizmos.DrawLine(MaxPos() - transform.up * 20f, MaxPos() + transform.up * 20f);
  }

  protected Vector3 MinPos() {
    return origin.position + offset - origin.right * distance * 0.5f;
  }

  protected Vector3 MaxPos() {
    return origin.position + offset + origin.right * distance * 0.5f;
  }

  /// <summary>
  /// Returns the target's position along the band as a value from 0 to 1. It is 0 with no target,
  /// or when the angle to transform.right exceeds 90 degrees (negative cosine), because the
  /// projected magnitude below has lost its sign. Otherwise it is the projected length over
  /// distance, clamped. Example: distance 10 and a target projected 4 units past MinPos gives 0.4,
  /// and 15 units gives 1.
  /// </summary>
  private float Distance(Transform followee) {
    if (!followee)
      return 0;

    Vector3 vector = (followee.position - MinPos());
    float angle = Vector2.Angle(vector, transform.right) * Mathf.Deg2Rad;
    float cos = Mathf.Cos(angle);
    if (cos < 0) {
      return 0;
    }

    float num = Vector3.Project(vector, transform.right).magnitude;
    return Mathf.Clamp01(Mathf.InverseLerp(0, distance, num));
  }


  public void Update() {
    if (!target) {
      return;
    }

    ChangeFunc(Mathf.Lerp(MinDistanceValue(), MaxDistanceValue(), Distance(target)));
  }


  public delegate void DelSetChange(float newValue);

}
