using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the powerups and their unlock counts, saved under "PowerupManager.State" with the player level
/// (1 plus every unlock). Unlocking a powerup also unlocks its story event.
/// </summary>
public class PowerupManager : PersistentSingleton<PowerupManager>
{
    public const string SAVE_ID_STATE = "PowerupManager.State";

    [Serializable]
    public class State
    {
        public int CurrentPlayerLevel = 1;
        public Dictionary<StoryEvent, Powerup.State> powerupStates = new Dictionary<StoryEvent, Powerup.State>();
    }

    public delegate void DelPowerupUnlock(StoryEvent powerup, int timesUnlocked);

    /// <summary>
    /// Raised after an unlock with the powerup's event and how many times it has been unlocked.
    /// </summary>
    public event DelPowerupUnlock onPowerupUnlock;

    public List<Powerup> powerups = new List<Powerup>();

    private State _state;

    protected override void Awake()
    {
        base.Awake();
        if (_instance == this)
        {
            EnsureState();
        }
    }

    public List<Powerup> GetPowerups()
    {
        EnsureState();
        return powerups;
    }

    /// <summary>
    /// The powerup of this story event, or null.
    /// </summary>
    public Powerup GetPowerup(StoryEvent storyEvent)
    {
        EnsureState();
        return powerups.Find(p => p.storyEvent == storyEvent);
    }

    /// <summary>
    /// The powerup's initial count plus its unlocks; 0 for an unknown event.
    /// </summary>
    public int GetPowerupAmount(StoryEvent storyEvent)
    {
        Powerup powerup = GetPowerup(storyEvent);
        return powerup != null ? powerup.initialCount + powerup.state.currentCount : 0;
    }

    public int GetCurrentPlayerLevel()
    {
        EnsureState();
        return _state.CurrentPlayerLevel;
    }

    /// <summary>
    /// Unlocks the powerup at once, tied to no chest. Returns whether it was unlocked.
    /// </summary>
    public bool TryUnlockWithoutShow(Powerup powerup)
    {
        EnsureState();
        if (powerup == null || !powerup.CanUnlock(null))
        {
            return false;
        }
        Unlock(powerup, null);
        return true;
    }

    /// <summary>
    /// Unlocks the powerup from the chest with this unique id, if that chest can still give it, and shows it:
    /// onShow runs during the zoom (at once without a zoom).
    /// </summary>
    public void TryUnlockCustomShow(Powerup powerup, string uniqueID, DramaticZoomController zoom, Action onShow)
    {
        EnsureState();
        if (powerup == null || !powerup.CanUnlock(uniqueID))
        {
            return;
        }
        Unlock(powerup, uniqueID);
        if (zoom != null)
        {
            zoom.DoFunctionDuringZoom(() =>
            {
                if (onShow != null)
                {
                    onShow();
                }
            });
        }
        else if (onShow != null)
        {
            onShow();
        }
    }

    private void Unlock(Powerup powerup, string uniqueID)
    {
        powerup.state.currentCount++;
        if (uniqueID != null)
        {
            powerup.state.unlockedFrom.Add(uniqueID);
        }
        _state.CurrentPlayerLevel++;
        StateUpdated();
        if (PersistentSingleton<StoryManager>.instance != null)
        {
            PersistentSingleton<StoryManager>.instance.UnlockEvent(powerup.storyEvent);
        }
        if (onPowerupUnlock != null)
        {
            onPowerupUnlock(powerup.storyEvent, powerup.state.currentCount);
        }
    }

    /// <summary>
    /// Loads the saved state (or a new one) on first use, and links every powerup to its entry
    /// (powerups added later get one too).
    /// </summary>
    private void EnsureState()
    {
        if (_state == null)
        {
            SaveManager save = PersistentSingleton<SaveManager>.instance;
            _state = save != null && save.Has(SAVE_ID_STATE) ? (State)save.Get(SAVE_ID_STATE) : new State();
            StateUpdated();
        }
        foreach (Powerup powerup in powerups)
        {
            Powerup.State powerupState;
            if (!_state.powerupStates.TryGetValue(powerup.storyEvent, out powerupState))
            {
                powerupState = new Powerup.State();
                _state.powerupStates[powerup.storyEvent] = powerupState;
            }
            powerup.state = powerupState;
        }
    }

    private void StateUpdated()
    {
        if (PersistentSingleton<SaveManager>.instance != null)
        {
            PersistentSingleton<SaveManager>.instance.Set(SAVE_ID_STATE, _state, false);
        }
    }
}
