/*
 * Turns transformToRotate about its local Z axis so its up axis points at a target, optionally
 * smoothed and clamped to an angle range. The target point is the HealthContainer's target
 * position when the target has a HealthContainer, and otherwise the target transform's position.
 * Awake and SetTarget pick the target and cache its HealthContainer; Update does the aiming.
 */
using UnityEngine;

public class AI_LookAt : AI_Agent {

    public Transform transformToRotate;
    
    public float smoothTime = 0.5f;
    public float maxSpeed = 5f;

    public float offsetZ = 0f;
    
    public float minAngle = -179.9f;

    public float maxAngle = 180f;

    public bool instantFollow;
    public bool enableMinMax = false;

    public HealthContainer healthContainerTarget;
    public Transform target;
    public string targetTag = "Player";

    /// <summary>
    /// Angular velocity for SmoothDampAngle, carried between frames.
    /// </summary>
    private float _speed = 1f;

    private void OnDrawGizmos()
    {
        if (enableMinMax)
        {
            // Draws 10-unit lines at the min and max angles, measured from the parent's up axis,
            // or from world up when there is no parent.
            Vector3 minRotation = Quaternion.AngleAxis(0, Vector3.forward) * Quaternion.AngleAxis(minAngle, Vector3.forward) * (transformToRotate.parent != null ? transformToRotate.parent.up : Vector3.up);
            Vector3 maxRotation = Quaternion.AngleAxis(0, Vector3.forward) * Quaternion.AngleAxis(maxAngle, Vector3.forward) * (transformToRotate.parent != null ? transformToRotate.parent.up : Vector3.up);

            Gizmos.DrawLine(transformToRotate.position, transformToRotate.position + minRotation * 10);
            Gizmos.DrawLine(transformToRotate.position, transformToRotate.position + maxRotation * 10);
        }
    }

    protected override void Awake()
    {
        base.Awake();

        if (target == null)
        {
            target = GameObject.FindWithTag(targetTag).transform;
        }

        if (target != null)
        {
            healthContainerTarget = target.GetComponent<HealthContainer>();
        }
    }

    public void SetTarget(Transform t)
    {
        target = t;

        if (target != null)
        {
            healthContainerTarget = target.GetComponent<HealthContainer>();
        }
    }

    void Update()
    {
        // Frames with zero delta time, such as when the game is paused, are skipped.
        if ((target == null && healthContainerTarget == null) || Time.deltaTime <= 0f)
            return;

        Vector3 targetPos = healthContainerTarget != null ? (Vector3)healthContainerTarget.GetTargetPosition() : target.position;
        
        // Converted into the parent's local space, so the direction is measured from the parent's
        // origin.
        Vector3 targetPosition = transformToRotate.parent != null ? transformToRotate.parent.InverseTransformPoint(targetPos) : targetPos;
        
        targetPosition.Normalize();
        
        // The 90 degree offset makes local up face the target: a target straight to the right, (1,
        // 0), gives 0 - 90 = -90.
        float rotationZ = Mathf.Atan2(targetPosition.y, targetPosition.x) * Mathf.Rad2Deg - 90f;
        
        // Clamping runs whether or not enableMinMax is set, and with the default limits it changes
        // almost nothing. offsetZ is added afterwards, so the result can go past the limits by
        // that amount.
        rotationZ = ClampAngle(rotationZ, minAngle, maxAngle);
        rotationZ += offsetZ;


        if (!instantFollow)
        {
            rotationZ = Mathf.SmoothDampAngle(transformToRotate.localEulerAngles.z, rotationZ, ref _speed, smoothTime, maxSpeed, Time.deltaTime);
        }

        transformToRotate.localRotation = Quaternion.Euler(0f, 0f, rotationZ);
    }

    // angles: -179.9f to 180f
    protected float ClampAngle(float angle, float min, float max)
    {
        // Each value is brought into 0 to 360 and then into -180 to 180 before clamping: 270
        // becomes -90, and the default min of -179.9 passes through 180.1 back to -179.9.
        angle = NormalizeAngle(angle); // normalize to a 360 degrees scale
        if (angle > 180f)
        {
            angle -= 360f;
        }
        else if (angle < -180f)
        {
            angle += 360f;
        }

        min = NormalizeAngle(min);
        if (min > 180f)
        {
            min -= 360f;
        }
        else if (min < -180f)
        {
            min += 360f;
        }

        max = NormalizeAngle(max);
        if (max > 180f)
        {
            max -= 360f;
        }
        else if (max < -180f)
        {
            max += 360f;
        }

        return Mathf.Clamp(angle, min, max);
    }

    protected float NormalizeAngle(float angle)
    {
        // A value of exactly 360 stays 360; ClampAngle then maps it to 0.
        while (angle > 360)
            angle -= 360;
        while (angle < 0)
            angle += 360;
        return angle;
    }
}
