using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The game camera: follows the player (the object tagged "Player") or a changer's followee
/// smoothly, looks ahead where the player aims, keeps the view inside the active restriction area,
/// and adds screen shakes and dramatic zooms on top. Camera changers entered by the player override
/// the base options; the last one entered wins.
/// </summary>
[RequireComponent(typeof(Camera))]
public class CameraMovement : MonoBehaviour
{
    /// <summary>
    /// Something that shakes the camera, timed or constant.
    /// </summary>
    public interface ICameraShake
    {
        bool IsConstantShake();
        Vector3 GetStrength();
    }

    public delegate void DelCameraMove(Vector3 movement);

    /// <summary>
    /// Raised with how far the camera moved since the last report (see LerpParallaxCamera).
    /// </summary>
    public event DelCameraMove OnCameraMove;

    private static CameraMovement _instance;

    public static CameraMovement instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<CameraMovement>();
            }
            return _instance;
        }
    }

    [Header("Follow")]
    public string playerTag = "Player";
    /// <summary>
    /// How fast the camera closes in on its target: the remaining distance shrinks by a factor of
    /// e every 1/followSharpness seconds. Zero or less snaps.
    /// </summary>
    public float followSharpness = 6f;
    public float sizeSharpness = 4f;
    public float rotationSharpness = 4f;

    [Header("Base options")]
    public CameraChanger.CameraParameters baseOptions = new CameraChanger.CameraParameters();
    /// <summary>
    /// Orthographic size used when no option gives one.
    /// </summary>
    public float baseSize = 8.25f;

    [Header("Aim")]
    /// <summary>
    /// World distance the camera looks ahead for an aim vector of length 1.
    /// </summary>
    public float aimDistance = 4f;

    private Camera cam;
    private Color originalClearColor;
    private Quaternion baseRotation;
    private Transform player;
    private readonly List<CameraChanger> changers = new List<CameraChanger>();

    private Vector3 basePosition;
    private Vector3 lastReportedPosition;

    private Vector2 aimVector;
    private Vector2 aimTarget;
    private bool aiming;
    private float aimBackDelayLeft;

    private class ActiveShake
    {
        public Vector3 strength;
        public float amount;
        public Tweener tween;
    }

    private readonly List<ActiveShake> shakes = new List<ActiveShake>();
    private readonly List<Vector3> constantShakes = new List<Vector3>();

    private CameraDramaticZoom dramaticZoom;

    public Color ClearColor
    {
        get { return cam.backgroundColor; }
        set { cam.backgroundColor = value; }
    }

    /// <summary>
    /// The background colour the camera had when it woke up.
    /// </summary>
    public Color OriginalClearColor
    {
        get { return originalClearColor; }
    }

    private void Awake()
    {
        if (_instance == null || _instance == this)
        {
            _instance = this;
        }
        cam = GetComponent<Camera>();
        originalClearColor = cam.backgroundColor;
        baseRotation = transform.rotation;
        basePosition = transform.position;
        lastReportedPosition = transform.position;
        if (cam.orthographicSize > 0 && baseSize <= 0)
        {
            baseSize = cam.orthographicSize;
        }
    }

    private void OnEnable()
    {
        // Someone else (e.g. the free camera) may have moved the camera while this was off.
        basePosition = transform.position;
    }

    private void OnDestroy()
    {
        foreach (ActiveShake shake in shakes.ToArray())
        {
            if (shake.tween != null)
            {
                shake.tween.Kill();
            }
        }
        if (dramaticZoom != null)
        {
            dramaticZoom.Kill();
        }
        if (_instance == this)
        {
            _instance = null;
        }
    }

    private void LateUpdate()
    {
        float dt = Time.deltaTime;
        UpdateAim(dt);

        Vector3 targetPosition;
        float targetSize;
        Quaternion targetRotation;
        ComputeTarget(out targetPosition, out targetSize, out targetRotation);

        basePosition = Vector3.Lerp(basePosition, targetPosition, Smoothing(followSharpness, dt));
        cam.orthographicSize = Mathf.Lerp(cam.orthographicSize, targetSize, Smoothing(sizeSharpness, dt));
        float angle = transform.rotation.eulerAngles.z;
        angle += Mathf.DeltaAngle(angle, targetRotation.eulerAngles.z) * Smoothing(rotationSharpness, dt);
        transform.rotation = Quaternion.Euler(0f, 0f, angle);
        transform.position = basePosition + transform.rotation * ShakeOffset();

        LerpParallaxCamera();
    }

    /// <summary>
    /// Reports to the parallax listeners (OnCameraMove) how far the camera moved since the last
    /// report, then takes the present position as the new reference. Runs every frame this
    /// component moves the camera; a camera that takes over (FreeCamera) calls it itself.
    /// </summary>
    public void LerpParallaxCamera()
    {
        Vector3 movement = transform.position - lastReportedPosition;
        lastReportedPosition = transform.position;
        if (movement != Vector3.zero && OnCameraMove != null)
        {
            OnCameraMove(movement);
        }
    }

    #region Options
    public void AddCameraChanger(CameraChanger changer)
    {
        changers.Remove(changer);
        changers.Add(changer);
    }

    public void RemoveCameraChanger(CameraChanger changer)
    {
        changers.Remove(changer);
    }

    /// <summary>
    /// Replaces the base options (used when no changer is active) and puts the camera at once
    /// where they place it. Their size and orientation, when given, become the base ones.
    /// </summary>
    public void OverrideBaseOptions(CameraChanger.CameraParameters options)
    {
        baseOptions = options ?? new CameraChanger.CameraParameters();
        if (baseOptions.orthogonalSize > 0)
        {
            baseSize = baseOptions.orthogonalSize;
        }
        if (baseOptions.positionAndOrientation != null)
        {
            baseRotation = baseOptions.positionAndOrientation.rotation;
        }
        SnapToTarget();
    }

    /// <summary>
    /// Sets the base size and gives it to the camera at once.
    /// </summary>
    public void OverrideInitialSize(float size)
    {
        baseSize = size;
        Vector3 position;
        float targetSize;
        Quaternion rotation;
        ComputeTarget(out position, out targetSize, out rotation);
        cam.orthographicSize = targetSize;
    }

    /// <summary>
    /// Puts the camera at the transform's position (depth kept); it then follows as usual.
    /// </summary>
    public void OverrideInitialPosition(Transform where)
    {
        if (where == null)
        {
            return;
        }
        basePosition = new Vector3(where.position.x, where.position.y, transform.position.z);
        transform.position = basePosition;
    }

    /// <summary>
    /// Sets the base rotation and turns the camera to it at once.
    /// </summary>
    public void OverrideInitialRotation(Quaternion rotation)
    {
        baseRotation = rotation;
        Vector3 position;
        float size;
        Quaternion targetRotation;
        ComputeTarget(out position, out size, out targetRotation);
        transform.rotation = targetRotation;
    }

    private void SnapToTarget()
    {
        Vector3 position;
        float size;
        Quaternion rotation;
        ComputeTarget(out position, out size, out rotation);
        basePosition = position;
        cam.orthographicSize = size;
        transform.rotation = rotation;
        transform.position = basePosition;
    }

    private CameraChanger ActiveChanger()
    {
        for (int i = changers.Count - 1; i >= 0; i--)
        {
            if (changers[i] == null)
            {
                changers.RemoveAt(i);
                continue;
            }
            if (changers[i].isActiveAndEnabled)
            {
                return changers[i];
            }
        }
        return null;
    }

    private Transform Followee(CameraChanger.CameraParameters options)
    {
        if (options.notPlayerFollowee != null)
        {
            return options.notPlayerFollowee;
        }
        if (player == null || !player.gameObject.activeInHierarchy)
        {
            GameObject found = GameObject.FindWithTag(playerTag);
            player = found != null ? found.transform : null;
        }
        return player;
    }

    /// <summary>
    /// Where the camera wants to be this frame, before smoothing and shakes.
    /// </summary>
    private void ComputeTarget(out Vector3 position, out float size, out Quaternion rotation)
    {
        CameraChanger changer = ActiveChanger();
        CameraChanger.CameraParameters options = changer != null ? changer.GetCameraParameters() : baseOptions;

        size = options.orthogonalSize > 0 ? options.orthogonalSize : baseSize;
        size *= GlobalParameters().cameraZoomMultiplier;

        Transform frame = options.positionAndOrientation;
        rotation = changer != null && frame != null ? frame.rotation : baseRotation;

        position = basePosition;
        Transform followee = Followee(options);
        if (followee != null)
        {
            Vector2 followed = (Vector2)followee.position + aimVector * aimDistance;
            position = new Vector3(followed.x, followed.y, transform.position.z);
        }

        if (options.cameraRestriction != null)
        {
            Vector3 framePosition = frame != null ? frame.position : Vector3.zero;
            Quaternion frameRotation = frame != null ? frame.rotation : Quaternion.identity;
            position += (Vector3)options.cameraRestriction.CorrectToRestriction(position, framePosition, frameRotation, cam.aspect, size);
        }

        if (dramaticZoom != null)
        {
            dramaticZoom.Apply(ref position, ref size);
        }
    }

    private static float Smoothing(float sharpness, float dt)
    {
        if (sharpness <= 0)
        {
            return 1f;
        }
        return 1f - (float)System.Math.Exp(-sharpness * dt);
    }

    private static ScreenFXManager.CameraData defaultGlobalParameters;

    private static ScreenFXManager.CameraData GlobalParameters()
    {
        ScreenFXManager fx = ScreenFXManager.instance;
        ScreenFXManager.CameraData data = fx != null ? fx.GlobalCameraParameters : null;
        if (data == null)
        {
            if (defaultGlobalParameters == null)
            {
                defaultGlobalParameters = new ScreenFXManager.CameraData();
            }
            data = defaultGlobalParameters;
        }
        return data;
    }
    #endregion

    #region Aim
    /// <summary>
    /// Makes the camera look ahead toward a world point (the player's position plus the aim). The
    /// look-ahead is the offset from the followed object, limited to the aim vector's maximum
    /// length, reached at the aim sensitivity's speed.
    /// </summary>
    public void SetAim(Vector2 aimPoint)
    {
        Transform followee = Followee(CurrentOptions());
        Vector2 origin = followee != null ? (Vector2)followee.position : (Vector2)basePosition;
        aimTarget = Vector2.ClampMagnitude(aimPoint - origin, GlobalParameters().cameraAimVectorMaxLength);
        aiming = true;
    }

    /// <summary>
    /// Stops looking ahead. With returnToZero the look-ahead goes back at once (at the back
    /// velocity); without it (the stick was let go) it holds for the back delay first.
    /// </summary>
    public void StopAim(bool returnToZero = true)
    {
        if (aiming)
        {
            aimBackDelayLeft = returnToZero ? 0f : GlobalParameters().cameraAimVectorBackDelay;
        }
        else if (returnToZero)
        {
            aimBackDelayLeft = 0f;
        }
        aiming = false;
        aimTarget = Vector2.zero;
    }

    private CameraChanger.CameraParameters CurrentOptions()
    {
        CameraChanger changer = ActiveChanger();
        return changer != null ? changer.GetCameraParameters() : baseOptions;
    }

    private void UpdateAim(float dt)
    {
        ScreenFXManager.CameraData data = GlobalParameters();
        if (aiming)
        {
            aimVector = MoveTowards(aimVector, aimTarget, data.cameraAimVectorSensitivity * dt);
        }
        else if (aimBackDelayLeft > 0)
        {
            aimBackDelayLeft -= dt;
        }
        else
        {
            aimVector = MoveTowards(aimVector, Vector2.zero, data.cameraAimVectorBackVelocity * dt);
        }
    }

    private static Vector2 MoveTowards(Vector2 current, Vector2 target, float maxDelta)
    {
        Vector2 delta = target - current;
        float distance = delta.magnitude;
        if (distance <= maxDelta || distance == 0)
        {
            return target;
        }
        return current + delta / distance * maxDelta;
    }
    #endregion

    #region Shakes
    /// <summary>
    /// A shake at full strength that dies down over duration with the ease. Strength is per
    /// camera axis (x across the screen, y up it). Completing or killing the tween ends it.
    /// </summary>
    public Tweener ScreenShake(Vector3 strength, float duration, Ease ease)
    {
        return AddShake(strength, duration, ease, 1f, 0f);
    }

    /// <summary>
    /// A shake that grows from nothing to full strength over duration, then stops.
    /// </summary>
    public Tweener ScreenShakeIn(Vector3 strength, float duration, Ease ease)
    {
        return AddShake(strength, duration, ease, 0f, 1f);
    }

    /// <summary>
    /// A shake that lasts until removed with the same strength.
    /// </summary>
    public void AddConstantScreenShake(Vector3 strength)
    {
        constantShakes.Add(strength);
    }

    /// <summary>
    /// Removes one constant shake added with this strength; nothing if there is none.
    /// </summary>
    public void RemoveConstantScreenShake(Vector3 strength)
    {
        constantShakes.Remove(strength);
    }

    private Tweener AddShake(Vector3 strength, float duration, Ease ease, float from, float to)
    {
        ActiveShake shake = new ActiveShake();
        shake.strength = strength;
        shake.amount = from;
        shake.tween = DOVirtual.Float(from, to, duration, value => shake.amount = value).SetEase(ease);
        shake.tween.OnKill(() => shakes.Remove(shake));
        shakes.Add(shake);
        return shake.tween;
    }

    /// <summary>
    /// This frame's shake offset in the camera's axes: each shake moves the camera a random amount
    /// up to its present strength on each axis.
    /// </summary>
    private Vector3 ShakeOffset()
    {
        Vector3 total = Vector3.zero;
        foreach (ActiveShake shake in shakes)
        {
            total += shake.strength * shake.amount;
        }
        foreach (Vector3 strength in constantShakes)
        {
            total += strength;
        }
        if (total == Vector3.zero)
        {
            return Vector3.zero;
        }
        return new Vector3(total.x * Random.Range(-1f, 1f), total.y * Random.Range(-1f, 1f), total.z * Random.Range(-1f, 1f));
    }
    #endregion

    #region Dramatic zoom
    /// <summary>
    /// Zooms toward target with the style's parameters (from ScreenFXManager); a zoom already
    /// running is replaced. A style without parameters does nothing.
    /// </summary>
    public void StartDramaticZoom(ScreenFXManager.DramaticZoomStyle style, Transform target)
    {
        if (dramaticZoom != null)
        {
            dramaticZoom.Kill();
            dramaticZoom = null;
        }
        ScreenFXManager fx = ScreenFXManager.instance;
        CameraDramaticZoom.ZoomParameters parameters = fx != null ? fx.GetDramaticZoomParameters(style) : null;
        if (parameters == null || target == null)
        {
            return;
        }
        dramaticZoom = new CameraDramaticZoom(parameters, target);
        dramaticZoom.ZoomIn();
    }

    /// <summary>
    /// Zooms back out; the zoom is dropped once fully out.
    /// </summary>
    public void StopDramaticZoom()
    {
        CameraDramaticZoom zoom = dramaticZoom;
        if (zoom == null)
        {
            return;
        }
        zoom.ZoomOut(() =>
        {
            if (dramaticZoom == zoom)
            {
                dramaticZoom = null;
            }
        });
    }
    #endregion
}
