using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Camera options that apply while a player collider is inside this zone. CameraTriggerDetector on
/// the player reports enters and exits; the options apply from the first collider in until the last
/// one is out.
/// </summary>
public class CameraChangerTrigger : CameraChanger
{
    private readonly HashSet<Collider2D> inside = new HashSet<Collider2D>();
    private CameraMovement appliedTo;

    public void OnEnter(Collider2D other)
    {
        if (!inside.Add(other) || inside.Count != 1)
        {
            return;
        }
        appliedTo = CameraMovement.instance;
        if (appliedTo != null)
        {
            appliedTo.AddCameraChanger(this);
        }
    }

    public void OnExit(Collider2D other)
    {
        if (!inside.Remove(other) || inside.Count != 0)
        {
            return;
        }
        Release();
    }

    private void OnDisable()
    {
        inside.Clear();
        Release();
    }

    private void Release()
    {
        if (appliedTo != null)
        {
            appliedTo.RemoveCameraChanger(this);
        }
        appliedTo = null;
    }
}
