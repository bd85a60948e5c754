/*
 * Scene-side forwarder to the persistent GameManager: each public method checks that an instance
 * exists and passes the call on, and both leave methods ask for a save. While enabled, it listens
 * to the pause state event and turns it into the OnPaused or OnUnpaused UnityEvent, unsubscribing
 * when disabled.
 */
using UnityEngine;
using UnityEngine.Events;

// This class is a proxy class since GameManager is a persistent MonoBehaviour which doesn't work great with the editor
// GameManagerProxy can then be at the scene and call GameManager events
public class GameManagerProxy : MonoBehaviour
{
    public UnityEvent OnPaused;
    public UnityEvent OnUnpaused;

    public void OnEnable()
    {
        // Equals(null) uses Unity's object comparison, which also reports a destroyed instance as
        // null.
        if(GameManager.instance != null && !GameManager.instance.Equals(null))
        {
            GameManager.instance.OnPausedStateChange += OnPausedStateChange;
        }
    }

    public void OnDisable()
    {
        if(GameManager.instance != null && !GameManager.instance.Equals(null))
        {
            GameManager.instance.OnPausedStateChange -= OnPausedStateChange;
        }
    }

    /// <summary>
    /// Receives true after Pause and false after Unpause.
    /// </summary>
    private void OnPausedStateChange(bool isPaused)
    {
        if (isPaused)
        {
            OnPaused.Invoke();
        }
        else
        {
            OnUnpaused.Invoke();
        }
    }

    [Button]
    public void Pause()
    {
        if (GameManager.instance)
        {
            GameManager.instance.Pause();
        }
    }

    [Button]
    public void Unpause()
    {
        if (GameManager.instance)
        {
            GameManager.instance.Unpause();
        }
    }
    
    public void SetBaseCampRoom()
    {
        if (GameManager.instance)
        {
            GameManager.instance.SetBaseCampRoom();
        }
    }

    public void LeaveToTitleScreen()
    {
        if (GameManager.instance)
        {
            GameManager.instance.LeaveToTitleScreen(true);
        }
    }

    public void LeaveToMenu()
    {
        if (GameManager.instance)
        {
            GameManager.instance.LeaveToMenu(true);
        }
    }

    public void DeleteEveryPersistentObject()
    {
        if (GameManager.instance)
        {
            // Uses the default immediate destroy.
            GameManager.instance.DestroyEveryPersistentObject();
        }
    }

    public void BeatTheGame()
    {
        if (GameManager.instance)
        {
            GameManager.instance.BeatTheGame();
        }
    }
}
