using UnityEngine;

/// <summary>
/// Draws an orthographic camera's view frame as gizmos.
/// </summary>
public static class CameraGizmoHelper
{
    /// <summary>
    /// Draws the frame of a camera at position and rotation whose view is height tall, once for
    /// each of the two aspect ratios (width over height), plus a ray from the centre to the top
    /// edge showing which way is up.
    /// </summary>
    public static void DrawCameraGizmos(Vector3 position, Quaternion rotation, float height, float aspectA, float aspectB)
    {
        GizmosUtils.DrawRotatedWireCube(position, new Vector3(height * aspectA, height), rotation);
        GizmosUtils.DrawRotatedWireCube(position, new Vector3(height * aspectB, height), rotation);
        Gizmos.DrawRay(position, rotation * Vector3.up * (height * 0.5f));
    }
}
