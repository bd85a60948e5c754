/*
 * Persistent singleton holding the scenes discovered as teleport points. The list is loaded from
 * SaveManager under TELEPORT_STATE_ID, or started empty, by the first Load call from Awake or any
 * public method; later calls reuse it. SaveNewTeleportPoint appends a scene once, writes the whole
 * state back and raises onTeleportPointDiscovered with the scene name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class TeleportPointManager : PersistentSingleton<TeleportPointManager>
{
    public const string TELEPORT_STATE_ID = "TeleportPointState";

    [ReadOnly]
    TeleportPointState _currentState;
    public TeleportPointDiscoveredEvent onTeleportPointDiscovered;

    bool _isLoaded;

    protected override void Awake()
    {
        base.Awake();

        Load();
    }
    
    void Load()
    {
        if (_isLoaded)
        {
            return;
        }

        if (PersistentSingleton<SaveManager>.instance != null && PersistentSingleton<SaveManager>.instance.Has(TELEPORT_STATE_ID))
        {
            _currentState = PersistentSingleton<SaveManager>.instance.Get(TELEPORT_STATE_ID) as TeleportPointState;
        }
        else
        {
            _currentState = new TeleportPointState();
        }

        _isLoaded = true;
    }

    public bool Has(string sceneName)
    {
        Load();

        return _currentState.teleportPointToGoTo.Contains(sceneName);
    }

    public IList<string> GetAvailablePoints()
    {
        Load();

        // Callers get a read-only view over the live list, so later discoveries show up in it.
        return _currentState.teleportPointToGoTo.AsReadOnly();
    }

    public bool SaveNewTeleportPoint(string sceneName)
    {
        Load();

        // A scene is added only if it is new and a SaveManager exists; otherwise nothing changes,
        // even in memory, and false means no discovery feedback.
        if (!Has(sceneName) && PersistentSingleton<SaveManager>.instance)
        {
            _currentState.teleportPointToGoTo.Add(sceneName);
            PersistentSingleton<SaveManager>.instance.Set(TELEPORT_STATE_ID, _currentState, false);

            onTeleportPointDiscovered.Invoke(sceneName);
            return true;
        }
        return false;
    }

    [System.Serializable]
    public class TeleportPointState
    {
        public List<string> teleportPointToGoTo = new List<string>(3);

        public string GetLog()
        {
            string s = "Teleport point state! (";

            foreach (string pos in teleportPointToGoTo)
            {
                s += pos + ", ";
            }

            s += ")";

            return s;
        }
    }

    [System.Serializable]
    public class TeleportPointDiscoveredEvent : UnityEvent<string> { }
}
