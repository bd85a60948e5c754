/*
 * Each call multiplies destinationRotation onto toRotate's current local rotation, so repeated
 * calls accumulate.
 */
using UnityEngine;

public class ChangeLocalRotation : MonoBehaviour {
  public Transform toRotate;
  public Vector3 destinationRotation;

  public void AddLocalRotation() {
    toRotate.localRotation = Quaternion.Euler(destinationRotation) * toRotate.localRotation;
  }
}
