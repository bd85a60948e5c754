/*
 * Event-callable helpers that destroy this object or move it to float.MaxValue on both axes.
 */
using UnityEngine;

public class DestroyFunction : MonoBehaviour {
  public void DestroyThisObject() {
    Destroy(gameObject);
  }

  public void MoveToInfinity() {
    transform.position = new Vector2(float.MaxValue, float.MaxValue);
  }
}
