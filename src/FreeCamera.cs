/*
 * Debug camera moved with the arrow keys. Enabling it disables the CameraMovement on the same
 * object and disabling restores it, while LateUpdate still calls its LerpParallaxCamera. Space
 * records the current position and keeps the previous mark. Keys 0 to 9 tween from the older mark
 * to the newer one over that many seconds, with 0 meaning 10. Shift and Alt choose the easing, and
 * Shift or Alt with F turns the camera off.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Only for debugging - free camera controlled by player
/// </summary>
public class FreeCamera : MonoBehaviour, ICameraOverrider
{
    private Tween currentTween;
    private CameraMovement movement;

    public float maxSpeed = 20;
    public float acceleration = 5;
    private Vector2 currentSpeed = Vector2.zero;

    /// <summary>
    /// Index 0 holds the latest mark and index 1 the one before it. Both start at the origin.
    /// </summary>
    private Vector3[] markedPositions = new Vector3[2];

    private void Move(Vector2 speed)
    {
        transform.Translate(speed * Time.deltaTime);
    }

    private void Awake()
    {
        movement = GetComponent<CameraMovement>();
    }

    private void OnEnable()
    {
        LogMessage("Free camera mode on.");
        if (movement)
        {
            movement.enabled = false;
        }
    }

    private void OnDisable()
    {
        LogMessage("Free camera mode off.");
        if (movement)
        {
            movement.enabled = true;
        }
    }

    private void LogMessage(string message)
    {
        if (PersistentSingleton<HUDManager>.instance)
        {
            PersistentSingleton<HUDManager>.instance.ShowSmallText(message);
        }
    }

    [Button]
    private void MarkPlace()
    {
        // The old mark moves down to index 1 before the new one is stored.
        markedPositions[1] = markedPositions[0];
        markedPositions[0] = transform.position;
        LogMessage("Translation position marked.");
    }

    private Tween TweenBetweenMarkedPlaces(float time, Ease ease)
    {
        // Only a tween still playing is killed. The camera then jumps to the older mark and moves
        // to the newer one.
        if (currentTween != null && currentTween.IsPlaying())
            currentTween.Kill();
        transform.position = markedPositions[1];
        currentTween = transform.DOMove(markedPositions[0], time).SetEase(ease);
        return currentTween;
    }

    /// <summary>
    /// Shift and Alt give Linear, Shift alone gives InQuad, Alt alone gives OutQuad, and neither
    /// gives InOutQuad.
    /// </summary>
    private Ease GetEase(bool holdingShift, bool holdingAlt)
    {
        if (holdingShift && holdingAlt)
        {
            return Ease.Linear;
        }
        if (holdingShift && !holdingAlt)
        {
            return Ease.InQuad;
        }
        if (!holdingShift && holdingAlt)
        {
            return Ease.OutQuad;
        }
        return Ease.InOutQuad;
    }

    private void LateUpdate()
    {
        LateUpdateMovement();
        LateUpdateMarks();
        LateUpdateTweens();
        if (movement)
        {
            movement.LerpParallaxCamera();
        }
    }

    private void LateUpdateMarks()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            MarkPlace();
        }
    }

    /// <summary>
    /// Each frame a held direction adds acceleration to its axis, and holding both opposite keys
    /// counts as neither. An axis with no key keeps its speed while the other axis is held, but
    /// releasing every arrow resets speed to zero. Example with acceleration 5 and maxSpeed 20,
    /// holding right: x goes 5, 10, 15, 20 and stays there. Holding up as well, (20, 20) clamps to
    /// about (14.1, 14.1). Move then scales the speed by deltaTime.
    /// </summary>
    private void LateUpdateMovement()
    {
        bool leftPressed = Input.GetKey(KeyCode.LeftArrow);
        bool rightPressed = Input.GetKey(KeyCode.RightArrow);
        bool downPressed = Input.GetKey(KeyCode.DownArrow);
        bool upPressed = Input.GetKey(KeyCode.UpArrow);
        bool pressed = false;
        if (leftPressed != rightPressed)
        {
            pressed = true;
            if (leftPressed)
            {
                currentSpeed.x -= acceleration;
            }
            else
            {
                currentSpeed.x += acceleration;
            }
        }
        if (upPressed != downPressed)
        {
            pressed = true;
            if (downPressed)
            {
                currentSpeed.y -= acceleration;
            }
            else
            {
                currentSpeed.y += acceleration;
            }
        }
        if (!pressed)
        {
            currentSpeed = Vector2.zero;
        }

        currentSpeed = Vector2.ClampMagnitude(currentSpeed, maxSpeed);
        Move(currentSpeed);
    }

    private void LateUpdateTweens()
    {
        bool holdingShift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
        bool holdingAlt = Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt) || Input.GetKey(KeyCode.AltGr);

        // Only the first matching number key in this chain is handled in a frame.
        if (Input.GetKeyDown(KeyCode.Alpha0))
        {
            TweenBetweenMarkedPlaces(10, GetEase(holdingShift, holdingAlt));
        }
        else if (Input.GetKeyDown(KeyCode.Alpha1))
        {
            TweenBetweenMarkedPlaces(1, GetEase(holdingShift, holdingAlt));
        }
        else if (Input.GetKeyDown(KeyCode.Alpha2))
        {
            TweenBetweenMarkedPlaces(2, GetEase(holdingShift, holdingAlt));
        }
        else if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            TweenBetweenMarkedPlaces(3, GetEase(holdingShift, holdingAlt));
        }
        else if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            TweenBetweenMarkedPlaces(4, GetEase(holdingShift, holdingAlt));
        }
        else if (Input.GetKeyDown(KeyCode.Alpha5))
        {
            TweenBetweenMarkedPlaces(5, GetEase(holdingShift, holdingAlt));
        }
        else if (Input.GetKeyDown(KeyCode.Alpha6))
        {
            TweenBetweenMarkedPlaces(6, GetEase(holdingShift, holdingAlt));
        }
        else if (Input.GetKeyDown(KeyCode.Alpha7))
        {
            TweenBetweenMarkedPlaces(7, GetEase(holdingShift, holdingAlt));
        }
        else if (Input.GetKeyDown(KeyCode.Alpha8))
        {
            TweenBetweenMarkedPlaces(8, GetEase(holdingShift, holdingAlt));
        }
        else if (Input.GetKeyDown(KeyCode.Alpha9))
        {
            TweenBetweenMarkedPlaces(9, GetEase(holdingShift, holdingAlt));
        }

        if (holdingShift || holdingAlt)
        {
            if (Input.GetKeyDown(KeyCode.F))
            {
                enabled = false;
            }
        }
    }

    public void Activate()
    {
        this.enabled = true;       
    }

    /// <summary>
    /// Maps the interface property onto the component's own enabled flag.
    /// </summary>
    bool ICameraOverrider.enabled
    {
        get
        { return enabled; }
        set
        { enabled = value; }
    }
}
