/*
 * Drives whole-game flow through Unity scene loads and a stepped engine loop. Each test loads
 * build index 0, then the Game scene with a chosen save slot, and advances frames with EngineLoop
 * while feeding Rewired buttons and axes. It then checks the active room, the player's position
 * and lock state, the managers' state and the save files on disk. The helpers share state only
 * through static singletons such as GameManager.instance, StoryManager.instance and
 * SaveManager.instance, and through scene objects found by path. LoadGameScene must run before any
 * helper reads Player or Manager, and most tests end with NoErrors so that any error the loop
 * logged fails them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Dandara.Audio;
using Dandara.Inventory;
using Dandara.Save;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The game flow: entering the game, rooms, pause, death, leaving, camps and flags, teleports, map and story, through
/// the start's Game scene and rooms with the player's input.
/// </summary>
public class GameFlowTests : GameTest
{
    /// <summary>
    /// Shared action ID for doors, camps, flags and the exit, all of which answer the same button.
    /// </summary>
    const int Interact = RewiredConsts.Action.INTERACT;

    /// <summary>
    /// xUnit builds a new instance for each test, so this runs before every fact: it clears the
    /// current save name so no slot leaks from an earlier test, and prepares the file system
    /// manager before anything saves or loads.
    /// </summary>
    public GameFlowTests()
    {
        SaveManager.SetCurrentSaveName(string.Empty);
        FileSystemManager.Init();
    }

    // ---- helpers: the start's joins ----
    /// <summary>
    /// Starts the app (Splash: language and preferences), loads the Game scene and plays until the player stands at
    /// the initial camp, free to move.
    /// </summary>
    static PlayerController EnterGame(string slot = "")
    {
        // Two seconds of play covers the spawn: the first test shows the player still locked one
        // step after load and unlocked at the camp after two seconds.
        LoadGameScene(slot);
        EngineLoop.Run(2f);
        return Player;
    }

    static void LoadGameScene(string slot = "")
    {
        // Loading build index 0 first takes the same start-up path as a launch, and the Step lets
        // that load take effect before the slot is chosen.
        SceneManager.LoadScene(0);
        EngineLoop.Step();
        // The slot is set after the start-up scene and before Game loads, so the Game scene reads
        // this slot when it starts.
        SaveManager.SetCurrentSaveName(slot);
        SceneManager.LoadScene("Game");
        EngineLoop.Step();
    }

    static void NoErrors()
    {
        // The failure message joins every logged error with newlines, so all of them show, not
        // only the first.
        Assert.True(EngineLoop.Errors.Count == 0, string.Join("\n", EngineLoop.Errors));
    }

    static PlayerController Player
    {
        // Looked up on every access, so it follows the player across room changes and respawns and
        // gives null once no PlayerController exists, as after leaving to the menu.
        get { return Object.FindObjectOfType<PlayerController>(); }
    }

    static GameManager Manager
    {
        get { return GameManager.instance; }
    }

    /// <summary>
    /// The button is held for one frame and released for one, so each call reads as a fresh press
    /// and release rather than a held button, and two calls in a row count as two presses.
    /// </summary>
    static void Press(int action)
    {
        Rewired.InputFeed.SetButton(action, true);
        EngineLoop.Step();
        Rewired.InputFeed.SetButton(action, false);
        EngineLoop.Step();
    }

    /// <summary>Aims the jump stick and presses jump, then plays the jump out.</summary>
    static void Jump(float x, float y)
    {
        // Both aim axes are set and two frames pass before jump is pressed, so the aim is already
        // in place when the press is read.
        Rewired.InputFeed.SetAxis(RewiredConsts.Action.AIM_JUMP_HORIZONTAL, x);
        Rewired.InputFeed.SetAxis(RewiredConsts.Action.AIM_JUMP_VERTICAL, y);
        EngineLoop.Step();
        EngineLoop.Step();
        Press(RewiredConsts.Action.JUMP);
        // The axes go back to zero after the press so later frames don't keep aiming; the 1.5
        // seconds let the flight and landing finish.
        Rewired.InputFeed.SetAxis(RewiredConsts.Action.AIM_JUMP_HORIZONTAL, 0f);
        Rewired.InputFeed.SetAxis(RewiredConsts.Action.AIM_JUMP_VERTICAL, 0f);
        EngineLoop.Run(1.5f);
    }

    /// <summary>Puts the player on a spot's JumpTarget the way a spawn point does (Platformer.Teleport).</summary>
    static void PlaceAt(string path)
    {
        // Uses the JumpTarget child's position and rotation, not the spot object itself, so the
        // player ends up on the surface point and facing the way a spawn would. A path with no
        // object or no JumpTarget throws here.
        Transform target = GameConsole.FindPath(path).GetComponentInChildren<JumpTarget>().transform;
        Player.GetComponent<Jumper>().Teleport(target.position, target.rotation);
        EngineLoop.Run(0.1f);
    }

    /// <summary>From Room1's camp through the door to Room2 (its map cutscene seen before, so it doesn't play).</summary>
    static void GoThroughTheDoorToRoom2()
    {
        // Unlocking PU_Map first marks Room2's map cutscene as seen; StoryEventsAreSaved... shows
        // that without it the cutscene plays and locks the player on arrival.
        StoryManager.instance.UnlockEvent(StoryEvent.PU_Map);
        PlaceAt("Room1/Door");
        Press(Interact);
        // Four seconds cover the door transition, the scene load and the arrival.
        EngineLoop.Run(4f);
    }

    static string ActiveRoom
    {
        // Rooms load as scenes, so the active scene's name is the room the player is in.
        get { return SceneManager.GetActiveScene().name; }
    }

    static Vector2 PositionOf(string path)
    {
        return GameConsole.FindPath(path).transform.position;
    }

    /// <summary>The player stands on that spot (the surface point the spot marks).</summary>
    static void AssertPlayerAt(string path)
    {
        Vector2 spot = PositionOf(path);
        // Within 0.1 world units counts as standing on the spot; the message gives both positions
        // so a miss can be measured.
        Assert.True(Vector2.Distance(spot, Player.transform.position) < 0.1f, "player at " + Player.transform.position + ", not at " + path + " " + spot);
    }

    static string TextAt(string path)
    {
        GameObject go = GameConsole.FindPath(path);
        // Returns null when the path finds nothing, which lets tests assert that a text is absent;
        // an object without a Text component throws instead.
        return go != null ? go.GetComponent<Text>().text : null;
    }

    static T Field<T>(object target, string name)
    {
        // Walks up from the runtime type with DeclaredOnly, because a non-public field declared on
        // a base class isn't returned by GetField on the derived type. The most derived match
        // wins, so a field of the same name in a subclass hides the base one.
        for (System.Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (f != null) return (T)f.GetValue(target);
        }
        // No type in the chain declares the name, so the field name is thrown back; a wrong T
        // fails at the cast above instead.
        throw new System.ArgumentException(name);
    }

    static bool Playing(string clip)
    {
        // True when any AudioSource in the scene is playing a clip whose asset name matches; the
        // clip name is checked, not the source's object.
        return Object.FindObjectsOfType<AudioSource>().Any(a => a.isPlaying && a.clip != null && a.clip.name == clip);
    }

    SaveManager.SaveState SavedFile(string slot)
    {
        // Checks the "<slot>.banana" file under dataPath first, so a save that was never written
        // fails with the slot's name before any load is tried.
        Assert.True(File.Exists(Path.Combine(dataPath, slot + ".banana")), "no save file for " + slot);
        return FileSystemManager.LoadSaveState(slot);
    }

    // ---- enter or resume ----
    [Fact]
    public void ANewSlotStartsAtTheInitialCampLockedUntilSpawnedAndCountsPlayedTime()
    {
        LoadGameScene();
        // One step after the load the manager already reports Room1 and the Camp spawn while the
        // player is still locked, before the room has finished arriving.
        EngineLoop.Step();
        Assert.True(Player.IsLocked());
        Assert.Equal("Room1", Manager.GetCurrentScene());
        Assert.Equal(SpawnID.Camp, Manager.GetCurrentSpawnPoint());

        // After two seconds the room is active and the player stands grounded and free at the
        // camp, with the map and base camp both on Room1.
        EngineLoop.Run(2f);
        Assert.Equal("Room1", ActiveRoom);
        AssertPlayerAt("Room1/Camp");
        Assert.True(Player.GetComponent<Jumper>().IsGrounded());
        Assert.False(Player.IsLocked());
        Assert.Equal("Room1", MapManager.instance.map.GetCurrentRoom().GetMainScene());
        Assert.Equal("Room1", Manager.GetBaseCampScene());

        // Played time is real time: slow motion doesn't shrink it, pause stops it.
        Manager.SetTimeScale(0.5f);
        // At time scale 0.5, one second of the loop adds 1.0 to the played time, to two decimals,
        // not 0.5, so the clock counts unscaled time; while paused, one more second adds nothing.
        float before = Manager.GetCurrentTimePlayedFloat();
        EngineLoop.Run(1f);
        Assert.Equal(before + 1f, Manager.GetCurrentTimePlayedFloat(), 2);
        Manager.Pause();
        EngineLoop.Run(1f);
        Assert.Equal(before + 1f, Manager.GetCurrentTimePlayedFloat(), 2);
        NoErrors();
    }

    [Fact]
    public void ASavedSlotResumesInItsSavedRoomAndSpawn()
    {
        // A hand-built save: in Room2 at Door1, coming from Room1, base camp Room1, 100 seconds
        // played. PU_Map in the story list keeps Room2's map cutscene from locking the player on
        // arrival.
        var state = new SaveManager.SaveState();
        state.savedObjects[GameManager.SAVE_ID_GAME_STATE] = new GameManager.GameState
        {
            currentScene = "Room2", lastScene = "Room1", currentSpawnID = SpawnID.Door1, baseCampScene = "Room1", playedTime = 100f
        };
        state.savedObjects[StoryManager.SAVE_ID_STORY_STATE] = new List<StoryEvent> { StoryEvent.PU_Map };
        // Written to slot1 before entering, so the Game scene finds it when it reads the slot.
        FileSystemManager.SaveSaveState("slot1", state);

        EnterGame("slot1");
        EngineLoop.Run(2f);
        Assert.Equal("Room2", ActiveRoom);
        AssertPlayerAt("Room2/Door");
        Assert.False(Player.IsLocked());
        // More than 100 shows the played time carries on from the saved value rather than
        // restarting.
        Assert.True(Manager.GetCurrentTimePlayedFloat() > 100f);
        NoErrors();
    }

    // ---- room transitions ----
    [Fact]
    public void ADoorTakesThePlayerToItsOtherSideThroughTheDoorTransition()
    {
        // Uses slot1 so the save made during the door transition can be read back from disk.
        EnterGame("slot1");
        var blackScreens = new List<string>();
        // The handler is kept in a variable so it can be removed after the trip;
        // OnTransitionBlackScreen is static, and a leftover handler would keep adding to this list
        // in later tests.
        ScreenTransitionManager.DelTransition onBlack = scene => blackScreens.Add(scene);
        ScreenTransitionManager.OnTransitionBlackScreen += onBlack;
        int visible = 0;
        Manager.OnSceneVisible += () => visible++;

        GoThroughTheDoorToRoom2();
        ScreenTransitionManager.OnTransitionBlackScreen -= onBlack;

        // Exactly one black screen, named after the destination, and exactly one visible notice: a
        // single door trip fires each once.
        Assert.Equal(new[] { "Room2" }, blackScreens);
        Assert.Equal(1, visible);
        Assert.Equal("Room2", ActiveRoom);
        Assert.Equal("Room1", Manager.GetLastScene());
        AssertPlayerAt("Room2/Door");
        Assert.False(Player.IsLocked());
        // The file on disk already holds Room2 and the Door1 spawn, so the transition saved the
        // game, not only the in-memory state.
        GameManager.GameState saved = (GameManager.GameState)SavedFile("slot1").savedObjects[GameManager.SAVE_ID_GAME_STATE];
        Assert.Equal("Room2", saved.currentScene);
        Assert.Equal(SpawnID.Door1, saved.currentSpawnID);
        Assert.Contains("Room2", (List<string>)SaveManager.instance.Get(Map.SAVE_ID_MAP_STATE));
        Assert.Equal("Room2", MapManager.instance.map.GetCurrentRoom().GetMainScene());
        Assert.Equal(MusicID.MainTheme, MusicManager.instance.GetCurrentMusic());
        Assert.True(Playing("MainTheme"));

        // Back through the same door: the player comes out of Room1's door.
        Press(Interact);
        EngineLoop.Run(3f);
        Assert.Equal("Room1", ActiveRoom);
        AssertPlayerAt("Room1/Door");
        NoErrors();
    }

    [Fact]
    public void TheExitChangesRoomByItsComponentAndALockedDoorPlaysItsDialogueInstead()
    {
        EnterGame();
        GoThroughTheDoorToRoom2();
        Assert.Equal("Exit (Last hall)", TextAt("Room2/ExitSign/Text"));

        // The locked door keeps the player in Room2 and shows its line in the image-less dialogue
        // box; CONTINUE closes it and gives control back.
        PlaceAt("Room2/LockedDoor");
        Press(Interact);
        EngineLoop.Run(1f);
        Assert.Equal("Room2", ActiveRoom);
        Assert.Equal("The door is locked.", TextAt("DialoguePanel/NoImageBox/Line"));
        Press(RewiredConsts.Action.CONTINUE);
        Assert.False(Player.IsLocked());

        // Places the player at x = Scenes.HalfWidth − 0.05 and height 9, rotated 90 degrees about
        // z, where Interact reaches the exit; the exit then moves to Room3 by its own component,
        // not by a door.
        Player.GetComponent<Jumper>().Teleport(new Vector3(Scenes.HalfWidth - 0.05f, 9f), Quaternion.Euler(0f, 0f, 90f));
        EngineLoop.Run(0.1f);
        Press(Interact);
        EngineLoop.Run(2f);
        Assert.Equal("Room3", ActiveRoom);
        AssertPlayerAt("Room3/Arrival");
        // Room3's arrival sets no music, unlike the main theme in Room2.
        Assert.Equal(MusicID.Nothing, MusicManager.instance.GetCurrentMusic());
        NoErrors();
    }

    // ---- pause and time scale ----
    [Fact]
    public void PauseStopsTimeLocksAndSavesAndResumeRestoresThePreviousScale()
    {
        EnterGame("slot1");
        // Nullable so "never raised" (null) differs from "raised with false".
        bool? pausedEvent = null;
        Manager.OnPausedStateChange += paused => pausedEvent = paused;
        // Half speed before pausing, so resume is seen restoring 0.5 rather than a default of 1.
        Manager.SetTimeScale(0.5f);

        Press(RewiredConsts.Action.PAUSE);
        Assert.True(Manager.IsPaused());
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Player.IsLocked());
        Assert.True(pausedEvent);
        // The PAUSE input category is read from the private _enabledCategories set through Field,
        // since it is only checked here.
        Assert.Contains(RewiredConsts.Category.PAUSE, Field<HashSet<int>>(RewiredCategoryAndLayoutManager.instance, "_enabledCategories"));
        Assert.NotNull(GameConsole.FindPath("PauseMenu/Panel"));
        // SavedFile asserts that pausing wrote slot1's save file.
        SavedFile("slot1");

        Press(RewiredConsts.Action.RESUME);
        Assert.False(Manager.IsPaused());
        Assert.Equal(0.5f, Time.timeScale);
        Assert.False(Player.IsLocked());
        Assert.False(pausedEvent);
        Assert.Null(GameConsole.FindPath("PauseMenu/Panel"));

        // The pause menu's proxy does the same from the UI.
        Press(RewiredConsts.Action.PAUSE);
        Click("PauseMenu/Panel/ResumeButton");
        Assert.False(Manager.IsPaused());
        Assert.Equal(0.5f, Time.timeScale);
        NoErrors();
    }

    [Fact]
    public void TimeScaleTweensIsRefusedWhilePausedAndTimeScaleControllerSetsIt()
    {
        EnterGame();
        // Tweens to 0.5 over one second: halfway through the scale is strictly between the two
        // values, and well after the end it is 0.5.
        Manager.SetTimeScale(0.5f, 1f);
        EngineLoop.Run(0.5f);
        Assert.InRange(Time.timeScale, 0.51f, 0.99f);
        EngineLoop.Run(2f);
        Assert.Equal(0.5f, Time.timeScale, 3);
        // 0.01 equals a 0.02 physics step scaled by 0.5.
        Assert.Equal(0.01f, Time.fixedDeltaTime, 4);     // the physics step follows to the new scale

        // Pausing twice then asking for scale 1 leaves the scale at 0. One Unpause brings back
        // 0.5, not the refused 1, and a second Unpause changes nothing, so pauses don't stack.
        Manager.Pause();
        Manager.Pause();
        Manager.SetTimeScale(1f);
        Assert.Equal(0f, Time.timeScale);
        Manager.Unpause();
        Assert.Equal(0.5f, Time.timeScale, 3);
        Manager.Unpause();
        Assert.Equal(0.5f, Time.timeScale, 3);

        // A controller on a fresh object sets its own scale when turned on; turning it off gives
        // 1, not the 0.5 that was in force before.
        TimeScaleController controller = new GameObject("SlowZone").AddComponent<TimeScaleController>();
        controller.timeScaleOn = 0.25f;
        controller.TurnOn();
        Assert.Equal(0.25f, Time.timeScale);
        controller.TurnOff();
        Assert.Equal(1f, Time.timeScale);
    }

    // ---- death, respawn, game over ----
    [Fact]
    public void DyingWithNoLivesLeftGoesToTheBaseCampAndTheTokenWaitsWhereThePlayerDied()
    {
        PlayerController player = EnterGame();
        GoThroughTheDoorToRoom2();
        // 40 money on hand makes the loss and the token's amount visible.
        player.AddMoney(40);

        // Aimed left and slightly up from Room2's door, this jump kills the player. The 40 money
        // leaves the wallet and is recorded with the death place in Room2, and the game-over
        // transition starts.
        Jump(-1f, 0.3f);
        Assert.True(player.Health.IsDead);
        Assert.Equal(0, player.GetCurrentMoney());
        Assert.Equal("Room2", player.GetPlayerDeathPlace().sceneName);
        Assert.Equal(40, player.GetPlayerDeathPlace().amountMoney);
        Assert.NotNull(GameConsole.FindPath("ScreenTransition/GameOverTransition"));

        // After four seconds the player is back at Room1's camp with health 4 and control. The
        // token is not in Room1, because it waits in the room of the death.
        EngineLoop.Run(4f);
        Assert.Equal("Room1", ActiveRoom);
        AssertPlayerAt("Room1/Camp");
        Assert.Equal(4, player.Health.GetCurrentHealth());
        Assert.False(player.IsLocked());
        Assert.Null(GameConsole.FindPath("MoneyToken(Clone)"));

        GoThroughTheDoorToRoom2();
        // Back in Room2 the token holds the 40 lost and sits at the recorded x, to two decimals.
        MoneyDrop token = GameConsole.FindPath("MoneyToken(Clone)").GetComponent<MoneyDrop>();
        Assert.Equal(40, token.amount);
        Assert.Equal(player.GetPlayerDeathPlace().positionX, token.transform.position.x, 2);
        NoErrors();
    }

    [Fact]
    public void DyingWithALifeLeftRespawnsInTheSameRoomWithTheDeadTransition()
    {
        PlayerController player = EnterGame();
        GoThroughTheDoorToRoom2();
        // Two lives left: the kill takes one (2 → 1) and plays the dead transition instead of game
        // over.
        player.state.currentLife = 2;

        player.Health.Kill();
        Assert.NotNull(GameConsole.FindPath("ScreenTransition/DeadTransition"));
        Assert.Equal(1, player.state.currentLife);
        EngineLoop.Run(3f);
        // The respawn stays in Room2 at the spawn the player entered by, and the money token
        // appears in that same room.
        Assert.Equal("Room2", ActiveRoom);
        AssertPlayerAt("Room2/Door");
        Assert.NotNull(GameConsole.FindPath("MoneyToken(Clone)"));
        NoErrors();
    }

    // ---- leave to menu, beat the game ----
    [Fact]
    public void LeavingToTheMenuSavesUnpausesAndDestroysThePersistentObjects()
    {
        EnterGame("slot1");
        Press(RewiredConsts.Action.PAUSE);
        // The menu button is clicked while paused, yet the scale is back to 1 at once and slot1
        // has been saved.
        Click("PauseMenu/Panel/MenuButton");
        Assert.Equal(1f, Time.timeScale);
        SavedFile("slot1");

        EngineLoop.Run(2f);
        Assert.Equal("MainMenu", ActiveRoom);
        Assert.Null(Object.FindObjectOfType<GameManager>());
        Assert.Null(Object.FindObjectOfType<PlayerController>());
        Assert.Null(GameConsole.FindPath("HUD"));
        // Every persistent object checked here is gone once MainMenu is active: manager, player,
        // HUD, money, pooling and screen effects.
        Assert.True(Object.FindObjectOfType<MoneyManager>() == null && Object.FindObjectOfType<ObjectPoolingManager>() == null && Object.FindObjectOfType<ScreenFXManager>() == null);
        NoErrors();
    }

    [Fact]
    public void TheEndingBeatsTheGameAndGoesBackToTheTitle()
    {
        EnterGame();
        int beaten = 0;
        Manager.OnGameBeaten.AddListener(() => beaten++);
        // Jumps straight to Room3 through the Door1 spawn. After 2.5 seconds the ending has locked
        // the player and waits for CONTINUE.
        Manager.ChangeRoom("Room3", SpawnID.Door1);
        EngineLoop.Run(2.5f);
        Assert.True(Player.IsLocked());

        Press(RewiredConsts.Action.CONTINUE);
        EngineLoop.Run(1.5f);
        // One CONTINUE raises OnGameBeaten exactly once and records the win both in player prefs
        // and as the Ended story event; two more seconds bring the title back.
        Assert.Equal(1, beaten);
        Assert.True(PlayerPrefsManager.instance.GetBool(PlayerPrefsManager.PlayerPrefsBoolEnum.GameBeaten));
        Assert.True(StoryManager.instance.GetEvent(StoryEvent.Ended));

        EngineLoop.Run(2f);
        Assert.Equal("MainMenu", ActiveRoom);
        NoErrors();
    }

    // ---- camps, flags, teleports ----
    [Fact]
    public void RestingAtTheCampRestoresTheStatusAndOpensTheCampMenu()
    {
        PlayerController player = EnterGame();
        // Lowers health, spends 5 ammo and uses a flask charge, and adds a save entry set with
        // true as its third argument, which the rest below is shown to remove.
        player.Health.Change(2);
        player.TakeAmmo(5f);
        InventoryItem flask = player.inventoryManager.GetItem(StoryEvent.PU_HealthFlask);
        flask.UseItem();
        player.EndedFlaskAnimation();
        SaveManager.instance.Set("Temporary", 1, true);
        // 2.5 seconds let the flask use play out; health is still below the maximum of 4
        // afterwards.
        EngineLoop.Run(2.5f);
        Assert.True(player.Health.GetCurrentHealth() < 4);
        PlaceAt("Room1/Camp");
        // Base camp is moved to Room2 so this camp is not yet the base camp, and the first press
        // goes through raising the flag.
        Manager.SaveSceneAsBaseCamp("Room2");
        int changes = 0;
        Manager.OnBaseCampChange += () => changes++;

        // Not yet the base camp: the flag rises first, and the sleep follows a second later.
        Press(Interact);
        Assert.True(player.IsLocked());
        Assert.Equal("Room1", Manager.GetBaseCampScene());
        Assert.Equal(1, changes);
        Assert.NotNull(GameConsole.FindPath("Room1/Camp/RaisedFlag"));
        EngineLoop.Run(1f);
        // The sleep transition begins one second after the flag is raised.
        Assert.NotNull(GameConsole.FindPath("ScreenTransition/SleepTransition"));
        EngineLoop.Run(3f);
        // After the rest, health is 4, ammo and flask charges are full, the temporary entry is
        // gone, the spawn is Camp, and the camp menu shows with the player still locked.
        Assert.Equal(4, player.Health.GetCurrentHealth());
        Assert.Equal(player.Gun.maxAmmo, player.Gun.ammo);
        Assert.Equal(flask.ItemMax(), flask.ItemCount());
        Assert.False(SaveManager.instance.Has("Temporary"));
        Assert.Equal(SpawnID.Camp, Manager.GetCurrentSpawnPoint());
        Assert.Equal("Rest", TextAt("CampMenu/Menu/BackText"));
        Assert.Equal("Base camp set", TextAt("CampMenu/Menu/Main/BaseCampButton/Text"));
        // Because this camp is now the base camp, the button reads "Base camp set" and can't be
        // pressed.
        Assert.False(GameConsole.FindPath("CampMenu/Menu/Main/BaseCampButton").GetComponent<Button>().interactable);
        Assert.True(player.IsLocked());

        Click("CampMenu/Menu/Main/TeleportButton");
        Assert.NotNull(GameConsole.FindPath("CampMenu/Menu/Teleport"));
        Assert.Equal("Back", TextAt("CampMenu/Menu/BackText"));
        // The base camp is moved away while the teleport page is open. Going back to the main page
        // shows "Set as base camp" again, so the page re-reads the base camp each time it is
        // shown.
        Manager.SaveSceneAsBaseCamp("Room2");
        Press(RewiredConsts.Action.CAMP_BACK);
        Assert.Null(GameConsole.FindPath("CampMenu/Menu/Teleport"));
        Assert.Equal("Set as base camp", TextAt("CampMenu/Menu/Main/BaseCampButton/Text"));
        Click("CampMenu/Menu/Main/BaseCampButton");
        Assert.Equal("Room1", Manager.GetBaseCampScene());
        Assert.Equal("Base camp set", TextAt("CampMenu/Menu/Main/BaseCampButton/Text"));
        // CAMP_EXIT closes the whole menu and gives back control; CAMP_BACK above only leaves a
        // sub-page.
        Press(RewiredConsts.Action.CAMP_EXIT);
        Assert.Null(GameConsole.FindPath("CampMenu/Menu"));
        Assert.False(player.IsLocked());
        NoErrors();
    }

    [Fact]
    public void RaisingTheFlagMakesTheRoomTheBaseCamp()
    {
        EnterGame();
        GoThroughTheDoorToRoom2();
        int changes = 0;
        Manager.OnBaseCampChange += () => changes++;
        // Room2's flag starts lowered and interactable.
        Checkpoint flag = GameConsole.FindPath("Room2/Flag").GetComponent<Checkpoint>();
        Assert.Null(GameConsole.FindPath("Room2/Flag/RaisedFlag"));

        PlaceAt("Room2/Flag");
        Assert.True(flag.CanInteract());
        Press(Interact);
        // One press sets the base camp, raises the flag, raises OnBaseCampChange once, shows the
        // HUD text and plays Rise_Flag; after that the flag no longer accepts interaction.
        Assert.Equal("Room2", Manager.GetBaseCampScene());
        Assert.Equal(1, changes);
        Assert.NotNull(GameConsole.FindPath("Room2/Flag/RaisedFlag"));
        Assert.Equal("Flag raised", TextAt("HUD/SmallText"));
        Assert.True(Playing("Rise_Flag"));
        Assert.False(flag.CanInteract());
        NoErrors();
    }

    [Fact]
    public void CampsAreDiscoveredOnArrivalAndTheCampMenuTeleportsToThem()
    {
        PlayerController player = EnterGame();
        // At the start only Room1 is a teleport point, and the list is already stored under
        // TELEPORT_STATE_ID.
        Assert.Equal(new[] { "Room1" }, TeleportPointManager.instance.GetAvailablePoints());
        Assert.True(SaveManager.instance.Has(TeleportPointManager.TELEPORT_STATE_ID));
        GoThroughTheDoorToRoom2();

        // Standing on Room2's flag is enough to discover it, with no Interact, and the HUD says
        // so.
        PlaceAt("Room2/Flag");
        Assert.Equal(new[] { "Room1", "Room2" }, TeleportPointManager.instance.GetAvailablePoints());
        Assert.Equal("Camp discovered", TextAt("HUD/SmallText"));

        Manager.ChangeRoom("Room1", SpawnID.Camp);
        EngineLoop.Run(2f);
        // Interacting at Room1's camp, then three seconds for the sleep, opens the camp menu,
        // whose teleport page is then filled one frame after the click.
        Press(Interact);
        EngineLoop.Run(3f);
        Click("CampMenu/Menu/Main/TeleportButton");
        EngineLoop.Step();
        Assert.Equal("Camp hall", TextAt("CampMenu/Menu/Teleport/Camps(Clone)/Pages/Camp(Clone)/Text"));
        GameObject[] pages = GameConsole.FindPath("CampMenu/Menu/Teleport/Camps(Clone)/Pages").transform.Cast<Transform>().Select(t => t.gameObject).ToArray();
        // The pages list the camps in discovery order, Room1's "Camp hall" then Room2's "Flag
        // hall".
        Assert.Equal(new[] { "Camp hall", "Flag hall" }, pages.Select(p => p.GetComponentInChildren<Text>().text));

        // Choosing the second page teleports to Room2's flag, makes Room2 the base camp and frees
        // the player.
        UnityEngine.EventSystems.EventSystem.Click(pages[1]);
        EngineLoop.Run(3f);
        Assert.Equal("Room2", ActiveRoom);
        AssertPlayerAt("Room2/Flag");
        Assert.Equal("Room2", Manager.GetBaseCampScene());
        Assert.False(player.IsLocked());
        NoErrors();
    }

    // ---- map ----
    [Fact]
    public void TheMapOpensOnceUnlockedShowsTheRoomsAndAlignsWhileHeld()
    {
        PlayerController player = EnterGame();
        CanvasGroup mapView = GameConsole.FindPath("MapCanvas").GetComponent<CanvasGroup>();
        // Before PU_Map is unlocked, MAP_OPEN leaves the map invisible.
        Press(RewiredConsts.Action.MAP_OPEN);
        Assert.Equal(0f, mapView.alpha);

        StoryManager.instance.UnlockEvent(StoryEvent.PU_Map);
        Press(RewiredConsts.Action.MAP_OPEN);
        // Once unlocked, the map shows, locks the player and enables the MAP input category. Only
        // the current room is explored, and the saved map state lists Room1 alone.
        Assert.Equal(1f, mapView.alpha);
        Assert.True(player.IsLocked());
        Assert.Contains(RewiredConsts.Category.MAP, Field<HashSet<int>>(RewiredCategoryAndLayoutManager.instance, "_enabledCategories"));
        Map map = MapManager.instance.map;
        Assert.True(map.GetCurrentRoom().IsExplored());
        Assert.False(map.GetRelatedMapRoom("Room2").IsExplored());
        CanvasGroup current = map.GetCurrentRoom().GetComponent<CanvasGroup>();
        // The current room's alpha differs after 0.1 seconds, so its map tile is animated while
        // the map is open.
        float pulse = current.alpha;
        EngineLoop.Run(0.1f);
        Assert.NotEqual(pulse, current.alpha);
        Assert.Equal(new List<string> { "Room1" }, SaveManager.instance.Get(Map.SAVE_ID_MAP_STATE));

        CanvasGroup cameraIcon = GameConsole.FindPath("MapCanvas/View/CameraIcon").GetComponent<CanvasGroup>();
        // The camera icon shows only while MAP_ALIGN is held and hides half a second after
        // release.
        Rewired.InputFeed.SetButton(RewiredConsts.Action.MAP_ALIGN, true);
        EngineLoop.Run(0.5f);
        Assert.Equal(1f, cameraIcon.alpha);
        Rewired.InputFeed.SetButton(RewiredConsts.Action.MAP_ALIGN, false);
        EngineLoop.Run(0.5f);
        Assert.Equal(0f, cameraIcon.alpha);

        // Closing hides the map, turns off the MAP category and unlocks the player.
        Press(RewiredConsts.Action.MAP_CLOSE);
        Assert.Equal(0f, mapView.alpha);
        Assert.DoesNotContain(RewiredConsts.Category.MAP, Field<HashSet<int>>(RewiredCategoryAndLayoutManager.instance, "_enabledCategories"));
        Assert.False(player.IsLocked());

        // A death is marked on the map where it happened.
        Assert.Null(GameConsole.FindPath("MapCanvas/View/Viewport/Map/Content/DeathIndicator"));
        // A kill adds a death indicator to the map content right away, before any respawn.
        player.Health.Kill();
        Assert.NotNull(GameConsole.FindPath("MapCanvas/View/Viewport/Map/Content/DeathIndicator"));
        NoErrors();
    }

    // ---- story flags and cutscenes ----
    [Fact]
    public void StoryEventsAreSavedOnceAndACutsceneLocksSkipsAndDoesNotPlayAgain()
    {
        EnterGame();
        var unlocked = new List<StoryEvent>();
        StoryManager.instance.OnEventUnlocked += e => unlocked.Add(e);
        // UnlockEvent gives true only on the first unlock. A repeat or None gives false, None
        // always reads as set, and the new event goes straight into the saved story list.
        Assert.True(StoryManager.instance.UnlockEvent(StoryEvent.PU_Shield));
        Assert.False(StoryManager.instance.UnlockEvent(StoryEvent.PU_Shield));
        Assert.False(StoryManager.instance.UnlockEvent(StoryEvent.None));
        Assert.True(StoryManager.instance.GetEvent(StoryEvent.None));
        Assert.Contains(StoryEvent.PU_Shield, (List<StoryEvent>)SaveManager.instance.Get(StoryManager.SAVE_ID_STORY_STATE));

        EngineLoop.Step();                                      // the arrival falls on a frame with a physics step
        PlaceAt("Room1/Door");
        Press(Interact);
        // PU_Map is not unlocked here, so Room2's map cutscene plays on arrival and locks the
        // player.
        EngineLoop.Run(4f);
        Assert.NotNull(GameConsole.FindPath("Room2/MapCutscene"));
        Assert.True(Player.IsLocked());
        // SKIP removes the cutscene within a step and frees the player; the skipped cutscene still
        // unlocks PU_Map, after PU_Shield.
        Press(RewiredConsts.Action.SKIP);
        EngineLoop.Step();
        Assert.Null(GameConsole.FindPath("Room2/MapCutscene"));
        Assert.False(Player.IsLocked());
        Assert.Equal(new[] { StoryEvent.PU_Shield, StoryEvent.PU_Map }, unlocked);

        // Going back to Room1 and again to Room2 does not replay the cutscene, since PU_Map is now
        // set.
        Press(Interact);
        EngineLoop.Run(4f);
        Assert.Equal("Room1", ActiveRoom);                      // the arrival door answers at once
        Press(Interact);
        EngineLoop.Run(4f);
        Assert.Equal("Room2", ActiveRoom);
        Assert.Null(GameConsole.FindPath("Room2/MapCutscene"));
        NoErrors();
    }

    // ---- rules and error paths ----
    [Fact]
    public void TransitionsRefuseOverlapsAndDoorsAndRoomChangesKeepTheirRules()
    {
        EnterGame();
        // While a transition is under way, IN accepts the first room and refuses a second request
        // for another.
        Transition door = GameConsole.FindPath("ScreenTransition").transform.Find("DoorTransition").GetComponent<Transition>();
        Assert.True(door.IN("Room1"));
        Assert.False(door.IN("Room2"));
        EngineLoop.Run(2f);
        Assert.Equal("Room1", ActiveRoom);

        // Without saving, the black screen writes nothing.
        StoryManager.instance.UnlockEvent(StoryEvent.PU_Map);
        // A sentinel value shows whether the black screen saves: with false as the last argument,
        // ChangeRoom leaves it untouched while the room still changes.
        SaveManager.instance.Set(GameManager.SAVE_ID_GAME_STATE, "untouched");
        Manager.ChangeRoom("Room2", SpawnID.Door1, ScreenTransitionManager.TransitionStyle.Door, false);
        EngineLoop.Run(3f);
        Assert.Equal("untouched", SaveManager.instance.Get(GameManager.SAVE_ID_GAME_STATE));
        Assert.Equal("Room2", ActiveRoom);

        // An unlocked door with no other side refuses; interaction needs a ready interactable.
        Door locked = GameConsole.FindPath("Room2/LockedDoor").GetComponent<Door>();
        // The door is interactable. With PU_Stone_Creation unlocked and its other-side scene
        // emptied, Interact does nothing and the player stays free.
        Assert.True(locked.CanInteract());
        StoryManager.instance.UnlockEvent(StoryEvent.PU_Stone_Creation);
        locked._otherSideScene = string.Empty;
        locked.Interact(Player);
        Assert.False(Player.IsLocked());
        // An unknown room name has no map room and gives null.
        Assert.Null(MapManager.instance.map.GetRelatedMapRoom("Nowhere"));

        // The camp menu opens once; the map doesn't open while the player is locked.
        Manager.ChangeRoom("Room1", SpawnID.Camp);
        EngineLoop.Run(2f);
        // The lock is taken and released under the same "Test" key; while it is held, TurnOnMap
        // leaves the map's Switchable off.
        Player.Lock("Test");
        MapManager.instance.TurnOnMap();
        Assert.False(MapManager.instance.GetComponent<Switchable>().IsOn());
        Player.Unlock("Test");
    }
}
