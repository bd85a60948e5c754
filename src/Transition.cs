/*
 * Plays one full-screen scene transition with its Animator. IN zeroes the alpha of the listed
 * images and locks the player. It then activates the object, sets the animator bool and may change
 * the music for the target room. InCompleted runs the black-screen callback, notifies
 * ScreenTransitionManager and loads the scene. A later scene load while the object is active
 * triggers OUT. OutCompleted unlocks the player, deactivates the object and runs the end callback.
 * The object's active state acts as the busy flag.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Dandara.Audio;

[RequireComponent(typeof(Animator))]
public class Transition : MonoBehaviour
{
    public delegate void DelTransitionEvent();
    /// <summary>
    /// Key under which IN locks the player and OutCompleted unlocks it.
    /// </summary>
    const string lockID = "Transition";

    public bool forceChangeMusic = false;
    /// <summary>
    /// When set, a target room marked NoChange stops the music instead of keeping it.
    /// </summary>
    public bool countsNoChangeMusicAsNothing = false;

    private Animator _anim;

    public MusicTransitionParameters musicTransition;

    public SoundFXManager.MuffleSoundStyle muffleSoundStyle;
    
    public string animBoolOn = "On";

    public bool returnToNormalSnapshotAfter = true;

    private void Reset()
    {
        imagesToResetAlpha = GetComponentsInChildren<Image>();
    }

    public Image[] imagesToResetAlpha;

    public bool cleanUnlockAfterwards = false;

    void Awake()
    {
        _anim = GetComponent<Animator>();
        // Subscribed in Awake rather than OnEnable, so the handler keeps firing while the object
        // is deactivated; OnDestroy removes it.
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    public void OnDestroy()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
    }

    public bool IsOn()
    {
        return gameObject.activeSelf;
    }

    private string _sceneToGo;
    private DelTransitionEvent _onEndCallback = null;
    private DelTransitionEvent _onBlackScreenCallback = null;

    public bool IN(string sceneToGo, DelTransitionEvent onBlackScreenCallback = null, DelTransitionEvent onEndCallback = null)
    {
        // A transition already running makes IN refuse with false.
        if(IsOn())
            return false;

        foreach(var img in imagesToResetAlpha)
        {
            var aux = img.color;
            aux.a = 0;
            img.color = aux;
        }

        //BE CAREFUL LOCK "ALL", since some behavior are changing the LOCK at their own. This should only lock the Player but the behaviors that are holding the unlock to somewhere else
        GameManager.instance.GetPlayer().Lock(lockID, true, true);
        
        gameObject.SetActive(true);
        _anim.SetBool(animBoolOn, true);

        _sceneToGo = sceneToGo;
        _onBlackScreenCallback = onBlackScreenCallback;
        _onEndCallback = onEndCallback;

        //Change Music
        if(MusicManager.instance != null && SoundFXManager.instance != null)
        {
            MapRoom targetRoom = MapManager.instance.map.GetRelatedMapRoom(sceneToGo);
            if(targetRoom != null)
            {
                MusicID targetMusicID = targetRoom.roomMusicID;
                if(countsNoChangeMusicAsNothing && targetMusicID == MusicID.NoChange)
                {
                    targetMusicID = MusicID.Nothing;
                }

                // Example: with music A playing and room music B, the music switches to B. If the
                // room music is A or NoChange, the music stays as it is unless forceChangeMusic is
                // set.
                if(forceChangeMusic || (MusicManager.instance.GetCurrentMusic() != targetMusicID && targetMusicID != MusicID.NoChange))
                {
                    MusicManager.instance.ChangeMusic(targetMusicID, musicTransition, forceChangeMusic);
                }
            }

            // Muffling happens even when no map room matches the scene.
            SoundFXManager.instance.MuffleSoundToChangeScene(muffleSoundStyle, musicTransition.volumeFadeOutTime);
        }

        return true;
    }

    public void InCompleted()
    {
        if (_onBlackScreenCallback != null)
        {
            _onBlackScreenCallback();
            // Cleared so the callback runs only once per IN.
            _onBlackScreenCallback = null;
        }

        ScreenTransitionManager.instance.BlackScreenHappened(_sceneToGo);

        // If this object survives the load, the sceneLoaded handler then starts OUT.
        SceneManager.LoadScene(_sceneToGo);
    }

    void OnSceneLoaded(Scene arg0, LoadSceneMode arg1)
    {
        if (IsOn())
            OUT();
    }

    void OUT()
    {
        if(!IsOn())
            return;

        _anim.SetBool(animBoolOn, false);

        //Change Music
        if(returnToNormalSnapshotAfter && AudioManager.instance != null)
        {
            AudioManager.instance.TransitionToNormal(musicTransition.volumeFadeTime);
        }
    }

    public void OutCompleted()
    {
        // A completion that arrives after the object is already off is ignored.
        if(!IsOn())
            return;

        PlayerController player = GameManager.instance.GetPlayer();
        if (player != null)
        {
            // Releases every lock on the player, not only the one IN took.
            if (cleanUnlockAfterwards)
                player.UnlockAll();
            else
                player.Unlock(lockID);
        }

        gameObject.SetActive(false);

        if (_onEndCallback != null)
            _onEndCallback();
    }
}
