/*
 * Requests camera shakes from the CameraMovement instance on Start, on enable or through Shake. A
 * constant shake adds its strength to the camera's ongoing shake once, and StopShake or disabling
 * removes it. Otherwise each Shake completes any unfinished previous shake and starts a timed one,
 * using ScreenShakeIn when shakeIn is set. Nothing happens when no CameraMovement instance exists.
 */
using DG.Tweening;
using UnityEngine;

public class ScreenShakeHelper
{
    public void DoCameraShake()
    {
    
    }
}


/// <summary>
/// Shake the camera when this object is toggled.
/// </summary>
public class ScreenShake : MonoBehaviour, CameraMovement.ICameraShake
{
    public Vector3 strength;
    public float duration = 1f;
    public Ease shakeEase = Ease.OutCirc;
    public bool constantShake = false;
    public bool shakeIn = false;
    public bool shakeOnStart = false;
    public bool shakeOnEnable = false;
    public bool stopShakeOnDisable = false;

    private Tweener currentShake;
    bool addedConstantShake = false;

    private void OnEnable()
    {
        if (shakeOnEnable)
        {
            Shake();
        }
    }

    private void OnDisable()
    {
        // A constant shake added by this component is removed on disable even when
        // stopShakeOnDisable is false.
        if (stopShakeOnDisable || addedConstantShake)
        {
            StopShake();
        }
    }

    private void Start()
    {
        if (shakeOnStart)
        {
            Shake();
        }
    }

    [Button]
    public void Shake()
    {
        var cameraMovement = CameraMovement.instance;
        if (cameraMovement == null)
            return;

        if (IsConstantShake() && !addedConstantShake) //Constant Shake need to be call only once
        {
            cameraMovement.AddConstantScreenShake(strength);
            addedConstantShake = true;
        }
        else
        {
            if (currentShake != null && !currentShake.IsComplete())
                currentShake.Complete();

            if (shakeIn)
                currentShake = cameraMovement.ScreenShakeIn(strength, duration, shakeEase);
            else
                currentShake = cameraMovement.ScreenShake(strength, duration, shakeEase);
        }
    }

    [Button]
    public void StopShake()
    {
        // The added flag is cleared even when the camera instance no longer exists.
        if (IsConstantShake() && addedConstantShake)
        {
            var camera = CameraMovement.instance;
            if (camera != null)
                camera.RemoveConstantScreenShake(strength);
            addedConstantShake = false;
        }
        else
        {
            if (currentShake != null)
                currentShake.Complete();
        }
    }

    public bool IsConstantShake()
    {
        return constantShake;
    }

    public Vector3 GetStrength()
    {
        return this.strength;
    }
}
