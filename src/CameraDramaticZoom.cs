using DG.Tweening;
using UnityEngine;

/// <summary>
/// One dramatic zoom of the camera toward a target: a weight tweened from 0 to 1 on zoom-in and
/// back to 0 on zoom-out blends the camera's position and size toward the zoomed ones.
/// </summary>
public class CameraDramaticZoom
{
    [System.Serializable]
    public class ZoomParameters
    {
        /// <summary>
        /// Orthographic size at full zoom, relative to the size the camera would have.
        /// </summary>
        public float sizeMultiplier = 0.6f;
        /// <summary>
        /// How far (0 to 1) the camera moves from its own target to the zoom target at full zoom.
        /// </summary>
        public float moveToTarget = 1f;
        public float zoomInDuration = 0.5f;
        public Ease zoomInEase = Ease.OutCubic;
        public float zoomOutDuration = 0.5f;
        public Ease zoomOutEase = Ease.InOutCubic;
        public bool ignoreTimeScale = true;
    }

    private readonly ZoomParameters parameters;
    private readonly Transform target;
    private Vector3 lastTargetPosition;
    private float weight;
    private Tweener tween;

    public CameraDramaticZoom(ZoomParameters parameters, Transform target)
    {
        this.parameters = parameters;
        this.target = target;
        if (target != null)
        {
            lastTargetPosition = target.position;
        }
    }

    public void ZoomIn()
    {
        TweenWeight(1f, parameters.zoomInDuration, parameters.zoomInEase, null);
    }

    /// <summary>
    /// Tweens back to no zoom; onDone runs when the camera is fully back.
    /// </summary>
    public void ZoomOut(TweenCallback onDone)
    {
        TweenWeight(0f, parameters.zoomOutDuration, parameters.zoomOutEase, onDone);
    }

    public void Kill()
    {
        if (tween != null)
        {
            tween.Kill();
        }
        tween = null;
    }

    /// <summary>
    /// Blends the camera's target position (z kept) and size toward the zoomed ones by the current
    /// weight. A destroyed target is taken at its last known position.
    /// </summary>
    public void Apply(ref Vector3 position, ref float size)
    {
        if (target != null)
        {
            lastTargetPosition = target.position;
        }
        Vector3 zoomed = new Vector3(lastTargetPosition.x, lastTargetPosition.y, position.z);
        position = Vector3.Lerp(position, zoomed, parameters.moveToTarget * weight);
        size = Mathf.Lerp(size, size * parameters.sizeMultiplier, weight);
    }

    private void TweenWeight(float to, float duration, Ease ease, TweenCallback onDone)
    {
        Kill();
        tween = DOTween.To(() => weight, x => weight = x, to, duration)
            .SetEase(ease)
            .SetUpdate(UpdateType.Normal, parameters.ignoreTimeScale);
        if (onDone != null)
        {
            tween.OnComplete(onDone);
        }
    }
}
