/*
 * Forwards 2D trigger enter and exit events from this object's collider to any
 * CameraChangerTrigger found on the other collider or its parents. While locked, events are not
 * forwarded. Instead they are recorded in two pending sets. Unlocking replays them, exits first
 * and then enters, and clears both sets. An enter and an exit for the same trigger during one lock
 * cancel each other, so only the net change is applied.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// CameraTriggerDetector is the component responsible to detect when a <see cref="CameraChangerTrigger"/> is hit
/// and send that info to it. Put as component in main character. If you have multiple main characters use in each.
/// </summary>
[RequireComponent(typeof(Collider2D))]
public class CameraTriggerDetector : MonoBehaviour
{
    private Collider2D myCol;

    [ReadOnly]
    [SerializeField]
    private bool locked;

    /// <summary>
    /// Triggers exited while locked. ApplyLockedChanges iterates them as CameraChangerTrigger and
    /// calls OnExit on each when the lock is released.
    /// </summary>
    private HashSet<CameraChanger> afterUnlockRemove;
    /// <summary>
    /// Triggers entered while locked, replayed as OnEnter after the pending exits.
    /// </summary>
    private HashSet<CameraChanger> afterUnlockAdd;

    private void Awake()
    {
        myCol = GetComponent<Collider2D>();
        afterUnlockRemove = new HashSet<CameraChanger>();
        afterUnlockAdd = new HashSet<CameraChanger>();
    }

    internal void OnTriggerEnter2D(Collider2D collision)
    {
        CameraChangerTrigger changer = collision.GetComponentInParent<CameraChangerTrigger>();
        if (changer == null)
            return;
        if (locked)
        {
            AddAfterUnlock(changer);
            return;
        }
        changer.OnEnter(myCol);
    }

    internal void OnTriggerExit2D(Collider2D collision)
    {
        CameraChangerTrigger changer = collision.GetComponentInParent<CameraChangerTrigger>();
        if (changer == null)
            return;
        if (locked)
        {
            RemoveAfterUnlock(changer);
            return;
        }
        changer.OnExit(myCol);

    }

    /// <summary>
    /// Setting false applies and clears the pending changes at once. Setting true again while
    /// already locked keeps whatever is pending.
    /// </summary>
    public void SetLockCameraConfiguration(bool isLocked)
    {
        locked = isLocked;
        if (!locked)
            ApplyLockedChanges();
    }

    private void ApplyLockedChanges()
    {
        foreach (CameraChangerTrigger changer in afterUnlockRemove)
            changer.OnExit(myCol);
        foreach (CameraChangerTrigger changer in afterUnlockAdd)
            changer.OnEnter(myCol);
        FlushLockedData();
    }

    /// <summary>
    /// Example: exit, then enter the same trigger while locked. The exit adds it to
    /// afterUnlockRemove, and the enter removes it from there without adding it, so nothing is
    /// replayed for it.
    /// </summary>
    private void AddAfterUnlock(CameraChangerTrigger changer)
    {
        if (afterUnlockRemove.Contains(changer))
        {
            afterUnlockRemove.Remove(changer);
            return;
        }
        afterUnlockAdd.Add(changer);
    }

    private void RemoveAfterUnlock(CameraChangerTrigger changer)
    {
        if (afterUnlockAdd.Contains(changer))
        {
            afterUnlockAdd.Remove(changer);
            return;
        }
        afterUnlockRemove.Add(changer);
    }

    private void FlushLockedData()
    {
        afterUnlockRemove.Clear();
        afterUnlockAdd.Clear();
    }
}
