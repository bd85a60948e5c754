using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

/// <summary>
/// Moves a layer by a fraction of the camera's movement to imitate parallax.
/// </summary>
public class FakeParallax : MonoBehaviour {

    CameraMovement cameraMove;

    [Header("Relative to the camera how")]
    public Vector3 initialCameraPositionRelative;
    public float cameraSize;
    public float cameraRotation;
    public Vector3 movementMultiplier = Vector3.one;

    private void OnDrawGizmosSelected() {
        if (!enabled) {
            return;
        }
        {
            Color cameraColorView = Color.blue;
            cameraColorView.a = 0.25f;
            Gizmos.color = cameraColorView;
            CameraGizmoHelper.DrawCameraGizmos(GetInitialCameraPosition(), Quaternion.Euler(0, 0, cameraRotation), cameraSize * 2, 4f / 3f, 16f / 9f);
        }
    }

    void Awake() {
        cameraMove = CameraMovement.instance;
    }

    void Start() {

    }

    private Vector3 GetInitialCameraPosition() {
        return transform.position + initialCameraPositionRelative;
    }

    private void OnEnable() {

        var deltaToCamera = GetInitialCameraPosition() - cameraMove.transform.position;
        // On enable the layer is placed as if the camera had moved from the configured start
        // point; for example, with a multiplier of 0.5 and a camera 10 units right of it, the
        // layer moves 5 units right.
        transform.position -= new Vector3(deltaToCamera.x * movementMultiplier.x, deltaToCamera.y * movementMultiplier.y, deltaToCamera.z * movementMultiplier.z);

        cameraMove.OnCameraMove += OnCameraMove;
    }

    private void OnDisable() {
        cameraMove.OnCameraMove -= OnCameraMove;
    }

    private void OnCameraMove(Vector3 movement) {
        // A multiplier of 1 makes the layer move with the camera; 0 keeps it fixed in the world.
        transform.position += new Vector3(movement.x * movementMultiplier.x, movement.y * movementMultiplier.y, movement.z * movementMultiplier.z);
    }
}
