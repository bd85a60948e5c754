/*
 * After each frame's updates, turns this object so its up axis matches the main camera's.
 */
using UnityEngine;

public class AlignWithCamera : MonoBehaviour {
    void LateUpdate()
    {
        transform.up = Camera.main.transform.up;
    }
}
