/*
 * Wraps a callback in a dramatic camera zoom: DoZoom starts the zoom, plays a sound, can vanish or
 * lock the player and enables whileZooming; after timeAfterZoom the callback runs, and UndoZoom
 * reverses every step. Timing uses either DOTween delayed calls or a coroutine, chosen by
 * useDelayedCalls.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class DramaticZoomController : MonoBehaviour {

    /// <summary>
    /// The same key goes to Lock and Unlock so the two calls pair up.
    /// </summary>
    private const string lockID = "DramaticZoomController";

    [Header("Zoom")]
    public Transform zoomInto;
    public ScreenFXManager.DramaticZoomStyle zoomStyle;
    public bool vanishPlayer = false;
    public bool lockPlayer = true;
    public Enabler whileZooming;
    public SoundEffect sfx_onZoom;

    [Header("If called function from elsewhere")]
    public bool useDelayedCalls;
    public float timeAfterZoom;
    public float timeAfterExecutingFunction;

    /// <summary>
    /// E.g. both times 0 makes DoFunctionDuringZoom run the callback at once with no zoom.
    /// </summary>
    public bool HasZoomToDo()
    {
        return (timeAfterZoom + timeAfterExecutingFunction) > 0;
    }

    public void DoFunctionDuringZoom(TweenCallback whatToDo)
    {
        if (HasZoomToDo())
        {
            if (useDelayedCalls)
                ZoomFunctionDelayedCall(whatToDo);
            else
                StartCoroutine(ZoomFunctionRoutine(whatToDo));
        }
        else
        {
            whatToDo();
        }
    }

    /// <summary>
    /// Both timers start together, so undo comes timeAfterExecutingFunction after the zoom starts:
    /// times 1 and 2 run the callback at 1s and undo at 2s. The true argument makes DOTween ignore
    /// Time.timeScale.
    /// </summary>
    protected virtual void ZoomFunctionDelayedCall(TweenCallback whatToDo)
    {
        DoZoom();
        DOVirtual.DelayedCall(timeAfterZoom, whatToDo, true);
        DOVirtual.DelayedCall(timeAfterExecutingFunction, UndoZoom, true);
    }

    /// <summary>
    /// Waits are sequential and use scaled time: times 1 and 2 run the callback at 1s and undo at
    /// 3s.
    /// </summary>
    protected virtual IEnumerator ZoomFunctionRoutine(TweenCallback whatToDo)
    {
        DoZoom();
        yield return new WaitForSeconds(timeAfterZoom);
        if (whatToDo != null)
            whatToDo();

        yield return new WaitForSeconds(timeAfterExecutingFunction);
        UndoZoom();
    }

    public void DoZoom()
    {
        Debug.Log("Doing zoom " + name);
        sfx_onZoom.PlaySound(transform);
        CameraMovement.instance.StartDramaticZoom(zoomStyle, zoomInto);

        PlayerController _player = null;
        // The player is looked up only when a GameManager exists; zooming still works without one.
        if (PersistentSingleton<GameManager>.instance)
            _player = PersistentSingleton<GameManager>.instance.GetPlayer();

        if (_player != null)
        {
            if (vanishPlayer)
            {
                _player.spriteVanish.Vanish();
            }

            if (lockPlayer)
            {
                _player.Lock(lockID, true, true);
            }
        }

        whileZooming.SetEnabled(true);
    }

    public void UndoZoom()
    {
        Debug.Log("undoing zoom "+name);
        CameraMovement.instance.StopDramaticZoom();

        PlayerController _player = null;
        if (PersistentSingleton<GameManager>.instance)
            _player = PersistentSingleton<GameManager>.instance.GetPlayer();

        if (_player != null)
        {
            if (vanishPlayer)
            {
                _player.spriteVanish.Reappear();
            }

            if (lockPlayer)
            {
                _player.Unlock(lockID);
            }
        }

        whileZooming.SetEnabled(false);
    }
}
