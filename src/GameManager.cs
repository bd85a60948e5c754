/*
 * Keeps the saved run state (current, last and base-camp scenes, spawn point, room name ID, played
 * seconds), moves between rooms through the screen transition manager, and owns pause and time
 * scale. Start reads the state from the save manager and, when it names a scene, replays the move
 * into it; each ChangeRoom updates the state first and saves it once the screen is black. Pause
 * stores the running time scale and halts any time-scale tween, and Unpause restores both. Leaving
 * to the menu also resets time and audio and destroys the listed persistent objects with this one.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using DG.Tweening;
using Dandara.Audio;
using Rewired;

public class GameManager : PersistentSingleton<GameManager>
{
	/// <summary>
	/// Key under which GameState is stored in, and read back from, the save manager.
	/// </summary>
	public const string SAVE_ID_GAME_STATE = "GameManager.GameState";
	
	[System.Serializable]
	public struct GameState
	{
		/// <summary>
		/// Updated only when the map returns a room for the target scene; otherwise it keeps the
		/// previous room's ID.
		/// </summary>
		public string currentRoomNameID;
		public string currentScene;
		public SpawnID currentSpawnID;

		/// <summary>
		/// Scene left by the latest ChangeRoom; Start replays the move from it into currentScene.
		/// </summary>
		public string lastScene;
		/// <summary>
		/// Scene PlayerDied returns to when no lives remain; set whenever a Camp spawn lands in
		/// another scene or SetBaseCampRoom runs.
		/// </summary>
		public string baseCampScene;

		/// <summary>
		/// Real seconds of unpaused play, summed in Update.
		/// </summary>
		public float playedTime;
	}

    public UnityEvent OnGameBeaten;
    
    public Canvas blackScreenPrefab;
    public GameObject[] objectsToDeleteOnQuit;
    
    [Tooltip("All Damage Changers should check this out before trying to find a HealthContainer to damage in it's trigger.")]
    public LayerMask objectsThatNeverTakeDamage;

    public delegate void PausedStateChange(bool isPaused);
    public event PausedStateChange OnPausedStateChange;

    public delegate void BaseCampChange();
    public event BaseCampChange OnBaseCampChange;

    /// <summary>
    /// Raised at the end of each screen transition, once the new scene shows.
    /// </summary>
    public delegate void DelOnSceneVisible();
    public event DelOnSceneVisible OnSceneVisible;

    /// <summary>
    /// Raised at the black screen of GameOver transitions only, after the save.
    /// </summary>
    public delegate void DelGameOver();
    public event DelGameOver OnGameOverBlackScreen;

    public static bool gameHasStarted;

    GameState _gameState;
    PlayerController _player;
    Sequence _timeScaleSequence;

    /// <summary>
    /// Time scale in force when Pause ran, put back by Unpause.
    /// </summary>
    float _unpausedTimeScale;
    /// <summary>
    /// Fixed step read at Start; every time-scale change sets fixedDeltaTime to the scale times
    /// this value, so physics steps shrink with time.
    /// </summary>
    float _originalFixedDeltaTime;
    bool _isPaused;

    bool _isTransitioning;
    /// <summary>
    /// Set by the leave-to-menu methods and checked when a transition ends.
    /// </summary>
    bool _shouldLeaveToMainMenuOnTransitionEnd;

	[Space(10)]
	public bool hideCursor;

    public void Start()
    {
        // Read before any SetTimeScale or Pause call can change it, since every later fixed step
        // is derived from it.
        _originalFixedDeltaTime = Time.fixedDeltaTime;
        gameHasStarted = true;
        GetState();

        // Empty only when no MapManager exists and no save is present.
        if (_gameState.currentScene != String.Empty)
        {
            GetPlayer().Lock("GameStart", true, true);
            // The five-argument overload first sets currentScene to lastScene, so ChangeRoom moves
            // it back into lastScene: a saved last A and current B are still A and B after the
            // replay.
            ChangeRoom(_gameState.lastScene, _gameState.currentScene, _gameState.currentSpawnID, ScreenTransitionManager.TransitionStyle.Door, true);
        }


        // Pause and unpause both fire on button release.
        GetPlayer().RewiredPlayer.AddInputEventDelegate(OnPauseAction, UpdateLoopType.Update,
                                          InputActionEventType.ButtonJustReleased, RewiredConsts.Action.PAUSE);
        GetPlayer().RewiredPlayer.AddInputEventDelegate(OnUnpauseAction, UpdateLoopType.Update,
                                          InputActionEventType.ButtonJustReleased, RewiredConsts.Action.RESUME);
    }

    void OnDestroy()
    {
        // Relies on _player having been cached, which GetPlayer in Start does.
        _player.RewiredPlayer.RemoveInputEventDelegate(OnPauseAction);
        _player.RewiredPlayer.RemoveInputEventDelegate(OnUnpauseAction);
    }

    void OnPauseAction(InputActionEventData data)
    {
        Pause();
    }

    void OnUnpauseAction(InputActionEventData data)
    {
        Unpause();
    }

    public void Update()
    {
        if(gameHasStarted && !IsPaused())
        {
            float unscaledDeltaTime = Time.unscaledDeltaTime;

            // Skips frames longer than 5 real seconds, such as a hitch or a return from
            // background; a time scale of 0 still counts.
            if(unscaledDeltaTime <= 5f)
            {
                _gameState.playedTime += unscaledDeltaTime;
            }
        }
    }

    void GetState()
    {
        // Defaults: every scene field is the map's initial room scene, or empty without a
        // MapManager, and the spawn is Camp.
        _gameState = new GameState();

        string initialRoomScene = String.Empty;
        if (PersistentSingleton<MapManager>.instance != null)
        {
            initialRoomScene = PersistentSingleton<MapManager>.instance.map.initialRoom.GetMainScene();
        }

        SpawnID spawnID = SpawnID.Camp;

        _gameState.baseCampScene = _gameState.currentScene = _gameState.lastScene = initialRoomScene;
        _gameState.currentSpawnID = spawnID;

        // A saved state replaces the defaults whole, including playedTime.
        if (PersistentSingleton<SaveManager>.instance.Has(SAVE_ID_GAME_STATE))
        {
            _gameState = ((GameState)PersistentSingleton<SaveManager>.instance.Get(SAVE_ID_GAME_STATE));
        }

        return;
    }

    void CallGameSave()
    {
        // Stores the struct, then writes the save at once; called at each saving transition's
        // black screen, at pause, at quit and, when asked, on menu exit.
        PersistentSingleton<SaveManager>.instance.Set(SAVE_ID_GAME_STATE, _gameState, false);
        PersistentSingleton<SaveManager>.instance.Save();
    }

    public SpawnID GetCurrentSpawnPoint()
    {
        return _gameState.currentSpawnID;
    }

    public string GetCurrentScene()
    {
        return _gameState.currentScene;
    }

    /// <summary>
    /// Both branches clear the playthrough-only records and all the player's money after ChangeRoom
    /// returns.
    /// </summary>
    public void PlayerDied(bool stillHasLives)
    {
        if(stillHasLives)
        {
            _player.ConsumeLife();
            // Same scene and spawn with the Dead style; the four-argument overload also copies
            // currentScene into lastScene.
            ChangeRoom(_gameState.currentScene, _gameState.currentSpawnID, ScreenTransitionManager.TransitionStyle.Dead);
        }
        else
        {
            // Since the target equals baseCampScene, ChangeRoom leaves the base camp as it is.
            ChangeRoom(_gameState.baseCampScene, SpawnID.Camp, ScreenTransitionManager.TransitionStyle.GameOver);
        }

        PlaythroughOnlySaver.ClearRecords();
        _player.LoseAllMoney();
    }

    /// <summary>
    /// Looks the player up by tag only while none is cached; logs an error and returns null when
    /// none is found.
    /// </summary>
    public PlayerController GetPlayer()
    {
        if (_player == null)
        {
            GameObject player = GameObject.FindGameObjectWithTag("Player");

            if (player != null)
            {
                _player = player.GetComponent<PlayerController>();
            }
        }

        if(_player == null)
        {
            Debug.LogError("Ops! There should be a player tagged as Player and a Platformer component on it!");
        }

        return _player;
    }

    public void RefillAmmo(float amount)
    {
        PlayerController player = GetPlayer();
        
        if(player != null)
        {
            player.RefillAmmo(amount);
        }
    }

    public int AddMoney(int amount)
    {
        PlayerController player = GetPlayer();

        if(player != null)
        {
            return player.AddMoney(amount);
        }
        else
        {
            // -1 tells callers no player was found.
            return -1;
        }
    }

    /// <summary>
    /// State is changed before the transition starts, so the save made at the black screen already
    /// holds the new room.
    /// </summary>
    public void ChangeRoom(string sceneToGo, SpawnID spawnID, ScreenTransitionManager.TransitionStyle style = ScreenTransitionManager.TransitionStyle.Door, bool saveNextRoom = true)
    {
        _isTransitioning = true;

        _gameState.lastScene = _gameState.currentScene;
        _gameState.currentScene = sceneToGo;
        _gameState.currentSpawnID = spawnID;

        MapRoom mapRoom = PersistentSingleton<MapManager>.instance.map.ChangingToScene(sceneToGo);
        if(mapRoom != null)
        {
            _gameState.currentRoomNameID = mapRoom.GetRoomNameID();
        }

        // A Camp spawn in any scene other than the current base camp makes that scene the new base
        // camp.
        if (spawnID == SpawnID.Camp && sceneToGo != _gameState.baseCampScene)
        {
            SaveSceneAsBaseCamp(sceneToGo);
        }

        Transition.DelTransitionEvent onReachedBlackScreen = null;
        onReachedBlackScreen += OnTransitionBlackScreen;

        // Multicast handlers run in the order added, so the game-over listeners run after the
        // save.
        if(style == ScreenTransitionManager.TransitionStyle.GameOver && OnGameOverBlackScreen != null)
        {
            onReachedBlackScreen += () => { OnGameOverBlackScreen();};
        }

        if (saveNextRoom)
        {
            ScreenTransitionManager.instance.Transition(sceneToGo, style, onReachedBlackScreen, OnTransitionEnded);
        }
        else
        {
            // Without saveNextRoom the black screen runs no callback, so neither the save nor the
            // game-over event happens.
            ScreenTransitionManager.instance.Transition(sceneToGo, style, null, OnTransitionEnded);
        }

    }

    public void ChangeRoom(string sceneToComeFrom, string sceneToGo, SpawnID spawnID, ScreenTransitionManager.TransitionStyle style = ScreenTransitionManager.TransitionStyle.Door, bool saveNextRoom = true)
    {
        _gameState.currentScene = sceneToComeFrom;
        ChangeRoom(sceneToGo, spawnID, style, saveNextRoom);
    }

    void OnTransitionBlackScreen()
    {
        CallGameSave();
    }

    void OnTransitionEnded()
    {
        _isTransitioning = false;

        if (OnSceneVisible != null)
        {
            OnSceneVisible();
        }

        // When a transition ends while a leave to the menu is pending, LeaveToMenu runs again
        // without saving.
        if (_shouldLeaveToMainMenuOnTransitionEnd)
        {
            LeaveToMenu(false);
        }
    }

    public void SaveSceneAsBaseCamp(string scene)
    {
        _gameState.baseCampScene = scene;
    }

    public void SetBaseCampRoom()
    {
        SaveSceneAsBaseCamp(_gameState.currentScene);

        if (SoundFXManager.instance != null)
        {
            SoundFXManager.instance.PlaySound(UISoundID.Rise_Flag);
        }

        if (OnBaseCampChange != null)
        {
            OnBaseCampChange();
        }
    }

    /// <summary>
    /// Only the pause side acts; on resume the game stays paused until the player unpauses.
    /// </summary>
    public void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            Pause();
        }
    }

    public void OnApplicationQuit()
    {
        CallGameSave();
    }

    public string GetLastScene()
    {
        return _gameState.lastScene;
    }

    public string GetBaseCampScene()
    {
        return _gameState.baseCampScene;
    }

    public bool IsInBaseCampRoom()
    {
        return _gameState.baseCampScene == _gameState.currentScene;
    }

    void BackToMenuPreparation(bool destroyObjects, bool shouldSave)// call this method when leaving a gameplay, to ensure everything will be okay
    {
        if (shouldSave)
        {
            CallGameSave();
        }

        // Unpause does nothing when not paused; the next line then forces scale 1, dropping any
        // slow motion Unpause restored.
        Unpause();
        Time.timeScale = 1;

        AudioManager.instance.TransitionToNormal();
    }

    void TransitionToMenuScene(string sceneName)
    {
        MusicManager.instance.ChangeMusic(MusicID.Nothing);

        if (ScreenTransitionManager.instance)
        {
            // With the transition manager, the black screen prefab and the deferred destroy run
            // only once the screen is black.
            ScreenTransitionManager.instance.Transition(sceneName, ScreenTransitionManager.TransitionStyle.Door,
                                         delegate {                                             
                                                     Instantiate(blackScreenPrefab);
                                                     DestroyEveryPersistentObject(false);
                                            },
                                         null);
        }
        else
        {
            // Without it, objects go at once and the scene loads directly.
            Instantiate(blackScreenPrefab);
            DestroyEveryPersistentObject();
            SceneManager.LoadScene(sceneName);
        }
    }

    public void BeatTheGame()
    {
        PlayerPrefsManager.instance.SetBool(PlayerPrefsManager.PlayerPrefsBoolEnum.GameBeaten, true);
        StoryManager.instance.UnlockEvent(StoryEvent.Ended);
        
        OnGameBeaten.Invoke();
    }

    public void LeaveToMenu(bool shouldSave)
    {
        _shouldLeaveToMainMenuOnTransitionEnd = true;
        BackToMenuPreparation(false, shouldSave);

        TransitionToMenuScene("MainMenu");
    }

    public void LeaveToTitleScreen(bool shouldSave)
    {
        _shouldLeaveToMainMenuOnTransitionEnd = true;

        BackToMenuPreparation(false, shouldSave);
        
        TransitionToMenuScene("MainMenu");
    }

    /// <summary>
    /// Destroys each listed object and then this manager's own GameObject; immediate mode uses
    /// DestroyImmediate, otherwise Destroy, which takes effect at the end of the frame.
    /// </summary>
    public void DestroyEveryPersistentObject(bool immediate = true)
    {
        foreach(GameObject item in objectsToDeleteOnQuit)
        {
            if (immediate)
            {
                DestroyImmediate(item);
            }
            else
            {
                Destroy(item);
            }
        }

        if(gameObject != null)
        {
            if (immediate)
            {
                DestroyImmediate(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }

    [Button]
    public void Pause()
    {
        // A second Pause returns here, so the stored time scale is not overwritten with 0.
        if (IsPaused())
        {
            return;
        }

        AudioListener.pause = true;

        _player.Lock("Pause", false, false);

        AudioManager.instance.TransitionToPause();
        SoundFXManager.instance.PlaySound(UISoundID.Pause);

        CallGameSave();

        // Stops a running time-scale tween from writing Time.timeScale while frozen; Unpause plays
        // it again.
        if(_timeScaleSequence != null)
        {
            _timeScaleSequence.Pause();
        }

        // Example: in slow motion at 0.5 with an original step of 0.02, Pause stores 0.5 and sets
        // scale and fixed step to 0; Unpause puts back 0.5 and 0.01.
        _unpausedTimeScale = Time.timeScale;
        Time.timeScale = 0;
        Time.fixedDeltaTime = Time.timeScale * _originalFixedDeltaTime;
        _isPaused = true;

        if(OnPausedStateChange != null)
        {
            OnPausedStateChange(IsPaused());
        }

        // The pause and UI maps take input only while paused.
        RewiredCategoryAndLayoutManager.instance.SetMapsEnabled(true, RewiredConsts.Category.PAUSE);
        RewiredCategoryAndLayoutManager.instance.SetMapsEnabled(true, RewiredConsts.Category.UI);
    }

    [Button]
    public void Unpause()
    {
        if (!IsPaused())
        {
            return;
        }

        AudioListener.pause = false;

        // Undoes Pause in roughly reverse order, unlocking the player last.
        RewiredCategoryAndLayoutManager.instance.SetMapsEnabled(false, RewiredConsts.Category.PAUSE);
        RewiredCategoryAndLayoutManager.instance.SetMapsEnabled(false, RewiredConsts.Category.UI);

        AudioManager.instance.TransitionToUnpause();
        SoundFXManager.instance.PlaySound(UISoundID.Unpause);

        Time.timeScale = _unpausedTimeScale;
        Time.fixedDeltaTime = Time.timeScale * _originalFixedDeltaTime;

        if (_timeScaleSequence != null)
        {
            _timeScaleSequence.Play();
        }

        _isPaused = false;

        if (OnPausedStateChange != null)
        {
            OnPausedStateChange(IsPaused());
        }

        _player.Unlock("Pause");
    }

    public bool IsPaused()
    {
        return _isPaused;
    }

    public void SetTimeScale(float timeScale, float timeToAchieveTimeScale = 0)
    {
        // A change during pause is refused, as Unpause would restore the stored scale over it.
        if (IsPaused())
        {
            Debug.LogError("Trying to change time scale during pause NO NO NO NO!!!");
            return;
        }

        if (_timeScaleSequence != null)
        {
            // Kill(false) stops the old tween without completing it, so values stay where it left
            // them.
            _timeScaleSequence.Kill(false);
        }

        // A duration of zero or less applies the scale and fixed step at once.
        if (timeToAchieveTimeScale <= 0)
        {
            Time.timeScale = timeScale;
            Time.fixedDeltaTime = Time.timeScale * _originalFixedDeltaTime;
        }
        else
        {
            // Tweens timeScale and fixedDeltaTime together over the same duration: going to 0.2
            // with an original step of 0.02 ends the fixed step at 0.004.
            _timeScaleSequence = DOTween.Sequence();
            _timeScaleSequence.Append(DOTween.To(() => Time.timeScale,
                                                    x => Time.timeScale = x,
                                                    timeScale,
                                                    timeToAchieveTimeScale));
            // fixedDeltaTime follows timeScale to the new scale's step.
            _timeScaleSequence.Join(DOTween.To(() => Time.fixedDeltaTime,
                                                    x => Time.fixedDeltaTime = x,
                                                    timeScale * _originalFixedDeltaTime,
                                                    timeToAchieveTimeScale));
        }
    }

    public void SetBackToRegularTimeScale(float timeToAchieveTimeScale = 0)
    {
        SetTimeScale(1, timeToAchieveTimeScale);
    }
    
    public void SetCampAsSpawnPoint()
    {
        _gameState.currentSpawnID = SpawnID.Camp;
    }

    public string GetCurrentTimePlayed()
    {
        // TimeSpan's default text; for example, 3725 seconds gives 01:02:05.
        return TimeSpan.FromSeconds(_gameState.playedTime).ToString();
    }

    public float GetCurrentTimePlayedFloat()
    {
        return _gameState.playedTime;
    }
}
