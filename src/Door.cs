/*
 * Spawn point that is also a door to _otherSideScene. Going in: Interact on an unlocked door
 * records the entering player, starts its door-enter state, raises OnInteractWithDoor and opens
 * the door; when the "Opening" state exits, the player is told the door is open, and PlayerEntered
 * then changes room. Coming out: Spawn puts the player into a leaving state and waits for
 * OnSceneVisible to open the door; PlayerLeft closes it, and when "Closing" exits the leaving
 * player is released. A locked door plays its DialogueController, if one exists, instead.
 */
using DialogueSystem;
using UnityEngine;

public class Door : SpawnPoint, IInteractable
{
    [Header("Door Stuff")]
    public StoryEvent unlockedIfEvent;

    public Animator skin;

    public SoundEffect doorOpeningSFX;
    public SoundEffect doorClosingSFX;
    public SoundEffect doorClosedSFX;

    public Sprite interactIcon;

    /// <summary>
    /// Passed through to ChangeRoom.
    /// </summary>
    public bool save = true;

    /// <summary>
    /// When not None, used instead of this door's spawnID for the room change.
    /// </summary>
    public SpawnID fakeSpawnID;

    [SerializeField]
    [SceneInfo]
    public string _fakeCurrentScene = string.Empty;

    [Header("- Other Side Setup -")]
    [SerializeField]
    [SceneInfo]
    public string _otherSideScene = string.Empty;

    private CheckStateBehaviour _stateBehaviour;
    /// <summary>
    /// _enteringPlayer and _leavingPlayer are non-null while a transition runs; Interact is ignored
    /// until both clear.
    /// </summary>
    private PlayerController _enteringPlayer;
    private PlayerController _leavingPlayer;

    public event DelSpawnPointEvent OnInteractWithDoor, OnPlayerEnteredDoor;
    public event DelInteractableEvent OnDisabled;

    private DialogueController _lockedDoorDialogue;

    /// <summary>
    /// Allowed when the base check passes or GameManager's current spawn point is None, and in
    /// either case only if the last scene equals _otherSideScene.
    /// </summary>
    public override bool CheckForRightToSpawn()
    {
        return (base.CheckForRightToSpawn() || PersistentSingleton<GameManager>.instance.GetCurrentSpawnPoint() == SpawnID.None) && PersistentSingleton<GameManager>.instance.GetLastScene() == _otherSideScene;
    }

    public bool IsUnlocked()
    {
        return PersistentSingleton<StoryManager>.instance.GetEvent(unlockedIfEvent);
    }

    protected virtual void OnDisable()
    {
        if (OnDisabled != null)
            OnDisabled(this);
    }

    public void Start()
    {
        // Before the game has started, no lock state, dialogue or animator listeners are set up.
        if (!GameManager.gameHasStarted) return;
        if (IsUnlocked())
        {
            AnimationUnlock();
        }
        else
        {
            AnimationLock();
        }

        _lockedDoorDialogue = GetComponent<DialogueController>();

        if (skin != null)
        {
            // The listeners drive the enter and leave handshakes; without a CheckStateBehaviour
            // those players are never told the door opened or closed.
            _stateBehaviour = skin.GetBehaviour<CheckStateBehaviour>();

            if (_stateBehaviour != null)
            {
                _stateBehaviour.AddEventListener("Opening", StateOpenChanged);
                _stateBehaviour.AddEventListener("Closing", StateClosedChanged);
            }
        }
    }

    public void Interact(PlayerController player)
    {
        if (_leavingPlayer != null || _enteringPlayer != null)
            return;

        if (IsUnlocked())
        {
            // An unlocked door with no target scene logs an error and does nothing.
            if (_otherSideScene == string.Empty)
            {
                Debug.LogError("No Scene to GO set!!");
                return;
            }

            _enteringPlayer = player;
            _enteringPlayer.StartDoorEnter(this);

            if (OnInteractWithDoor != null)
                OnInteractWithDoor(this);

            AnimationOpen();
        }
        else
        {
            if (_lockedDoorDialogue != null)
            {
                _lockedDoorDialogue.Play();
            }
        }
    }

    public void InteractAnimationCallback()
    {
    }

    /// <summary>
    /// Only the exit of the state registered as "Opening" acts, telling whichever player is
    /// entering or leaving that the door is open.
    /// </summary>
    private void StateOpenChanged(AnimatorStateEvent e)
    {
        if (e == AnimatorStateEvent.OnExit)
        {
            if (_enteringPlayer != null)
            {
                _enteringPlayer.EnterDoorIsOpen();
            }

            if (_leavingPlayer != null)
            {
                _leavingPlayer.LeaveDoorIsOpen();
            }
        }
    }

    public void PlayerEntered()
    {
        // Cleared before the room change, so a new Interact is no longer blocked by this player.
        _enteringPlayer = null;

        if (OnPlayerEnteredDoor != null)
            OnPlayerEnteredDoor(this);

        if (_fakeCurrentScene == string.Empty)
        {
            // E.g. fakeSpawnID None uses this door's own spawnID.
            PersistentSingleton<GameManager>.instance.ChangeRoom(_otherSideScene, (fakeSpawnID != SpawnID.None ? fakeSpawnID : spawnID), ScreenTransitionManager.TransitionStyle.Door, save);
        }
        else
        {
            PersistentSingleton<GameManager>.instance.ChangeRoom(_fakeCurrentScene, _otherSideScene, (fakeSpawnID != SpawnID.None ? fakeSpawnID : spawnID), ScreenTransitionManager.TransitionStyle.Door, save);
        }
    }

    public override void Spawn(Platformer platformer)
    {
        base.Spawn(platformer);

        _leavingPlayer = platformer.GetComponent<PlayerController>();
        if (_leavingPlayer != null)
            _leavingPlayer.StartLeaveDoor(this);

        // Opening is deferred until the scene is visible; AnimationOpen removes this handler when
        // it runs.
        PersistentSingleton<GameManager>.instance.OnSceneVisible += AnimationOpen;
    }

    public void PlayerLeft()
    {
        AnimationClose();
    }

    private void StateClosedChanged(AnimatorStateEvent e)
    {
        if (e == AnimatorStateEvent.OnExit)
        {
            // Releases the leaving player after the close animation, which unblocks Interact.
            doorClosedSFX.PlaySound(transform);

            if (_leavingPlayer != null)
            {
                _leavingPlayer.LeaveDoorIsClosed();
                _leavingPlayer = null;
            }
        }
    }

    public void TouchedFeedback()
    {
    }

    public void UntouchedFeedback()
    {
        // Walking away ends a locked-door dialogue.
        if (_lockedDoorDialogue != null)
        {
            _lockedDoorDialogue.Finish();
        }
    }

    public void PreInteractFeedback(float amountOfFeedback)
    {
    }

    public Sprite GetInteractIcon()
    {
        if (interactIcon != null)
        {
            return interactIcon;
        }
        else
        {
            HUDManager hud = PersistentSingleton<HUDManager>.instance;
            if (hud != null)
                return hud.GetInteractIcon(HUDManager.InteractIconID.Door);
        }
        return null;
    }

    public void AnimationOpen()
    {
        // Removing first makes the Spawn subscription run once; removing a handler that is not
        // subscribed, as when Interact calls this, does nothing.
        PersistentSingleton<GameManager>.instance.OnSceneVisible -= AnimationOpen;

        // Unity's bool conversion is false for a missing or destroyed Animator.
        if (!skin)
            return;

        doorOpeningSFX.PlaySound(transform);
        skin.SetBool("Open", true);
    }

    public void AnimationClose()
    {
        if (!skin)
            return;

        doorClosingSFX.PlaySound(transform);
        skin.SetBool("Open", false);
    }

    public void AnimationLock()
    {
        if (!skin)
            return;

        skin.SetTrigger("Lock");
    }

    public void AnimationUnlock()
    {
        if (!skin)
            return;

        skin.SetTrigger("Unlock");
    }

    /// <summary>
    /// A locked door still accepts interaction when it has a dialogue to show.
    /// </summary>
    public bool CanInteract()
    {
        return IsUnlocked() || _lockedDoorDialogue != null;
    }

    Transform IInteractable.transform { get { return this.transform; } }
}
