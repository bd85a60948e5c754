/*
 * Writes save slots to disk, drives the main menu's load screen over them, and checks the save
 * pieces directly. The menu facts store a SaveState from PlayedState with WriteSlot, open the load
 * screen with OpenLoadMenu and read slot widgets by path. The loading facts then step frames until
 * the InitGame and Game scenes are reached. Other facts build a SaveManager bound to a slot
 * through BuildSaveManager, or a bare preferences store. They check in-memory records, files with
 * their backups, world-object savers across rebuilt rooms, and the queued message dialog.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dandara.Audio;
using Dandara.Save;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class SaveTests : MainMenuTest
{
    /// <summary>A slot as the game leaves it: in Room2 at its door, 1:02:05 played, 3 of 5 hearts, half the ammo.</summary>
    static SaveManager.SaveState PlayedState()
    {
        // Each system's part is stored under that system's own save ID, which is the form the slot
        // summary reads back.
        var state = new SaveManager.SaveState();
        state.savedObjects[GameManager.SAVE_ID_GAME_STATE] = new GameManager.GameState
        {
            currentRoomNameID = "Map.Room2", currentScene = "Room2", lastScene = "Room1", baseCampScene = "Room1",
            currentSpawnID = SpawnID.Door1, playedTime = 3725f
        };
        state.savedObjects[PlayerController.SAVE_ID_PLAYER_STATE] = new PlayerController.PlayerState
        {
            currentHealth = 3, maxHealth = 5, currentAmmo = 5f, maxAmmo = 10f, currentMoney = 120, currentWeapon = StoryEvent.PU_Stone_Dreams
        };
        var powerups = new PowerupManager.State { CurrentPlayerLevel = 3 };
        // Only the health flask gets a count, so the summary shows it with 2 and has no mana flask
        // row.
        powerups.powerupStates[StoryEvent.PU_HealthFlask] = new Powerup.State { currentCount = 2 };
        state.savedObjects[PowerupManager.SAVE_ID_STATE] = powerups;
        // The story list holds the Stone of dreams and the map but not the Stone of intention,
        // which decides the weapon icons and markers in the summary.
        state.savedObjects[StoryManager.SAVE_ID_STORY_STATE] = new List<StoryEvent> { StoryEvent.PU_Ammo, StoryEvent.PU_HealthFlask, StoryEvent.PU_Stone_Creation, StoryEvent.PU_Stone_Dreams, StoryEvent.PU_Map };
        return state;
    }

    static void WriteSlot(string slot, SaveManager.SaveState state)
    {
        // Init runs before each write, and the slot file then lies in dataPath, where the menu and
        // the delete checks look for it.
        FileSystemManager.Init();
        FileSystemManager.SaveSaveState(slot, state);
    }

    static void OpenLoadMenu()
    {
        // Goes to the title, presses Play and requires that the load screen is showing.
        StartToTitle();
        Click("Canvas/Title/PlayButton");
        Assert.True(IsOn("Load"));
    }

    static SaveManager BuildSaveManager(string slot)
    {
        // The slot name is set before the component is built. Save() on the result then writes
        // that slot's file and backup, as the SaveManager fact checks for Slot2.
        SaveManager.SetCurrentSaveName(slot);
        SaveManager save = null;
        EngineLoop.Build(() =>
        {
            GameObject canvas = new GameObject("SaveCanvas");
            canvas.AddComponent<Canvas>();
            save = canvas.AddComponent<SaveManager>();
            // Save shows this icon, and the icon is hidden again a little over three seconds
            // later.
            save.icon = Scenes.UI<Image>(canvas.transform, "SaveIcon");
        });
        return save;
    }

    [Fact]
    public void SlotSummaryShowsTheSavedGameAndAnEmptySlotShowsNewGame()
    {
        WriteSlot("Slot1", PlayedState());
        OpenLoadMenu();
        // The 1.1 s run lets the slot widgets fill in before they are read.
        EngineLoop.Run(1.1f);

        const string slot = "Canvas/Load/Slots/Slot1/";
        const string info = slot + "Info/";
        Assert.Null(GameConsole.FindPath(slot + "Empty"));
        Assert.Equal("Flag hall", TextAt(info + "Room"));
        // 3725 s is 3600 + 120 + 5, which gives one hour, two minutes and five seconds: 1:02:05.
        Assert.Equal("1:02:05", TextAt(slot + "PlayTime"));
        Assert.Equal("120", TextAt(info + "Money"));
        Assert.Equal("3", TextAt(slot + "Level"));
        float[] hearts = Find(slot + "Hearts").GetComponentsInChildren<CanvasGroup>().Select(g => g.alpha).ToArray();
        // Health 3 of max 5 gives five hearts with the first three at alpha 1; ammo 5 of 10 gives
        // a fill of 0.5.
        Assert.Equal(new[] { 1f, 1f, 1f, 0f, 0f }, hearts);
        Assert.Equal(0.5f, Find(slot + "Ammo/Fill").GetComponent<Image>().fillAmount, 3);
        // Weapon icons are enabled only for stones in the story list, and powerup rows exist only
        // for saved powerups, each showing its count.
        Assert.True(Find(info + "Weapons/PU_Stone_Dreams").GetComponent<Image>().enabled);
        Assert.False(Find(info + "Weapons/PU_Stone_Intention").GetComponent<Image>().enabled);
        Assert.Equal("2", TextAt(info + "Powerups/PU_HealthFlask/Count"));
        Assert.Null(GameConsole.FindPath(info + "Powerups/PU_ManaFlask"));
        Find(slot + "StoneOfDreams");
        Assert.Null(GameConsole.FindPath(slot + "StoneOfIntention"));
        Find(slot + "Map");

        // Another summary of the save system (a resync) keeps one heart per max health.
        Dandara.Save.FileSystemManager.ReSync();
        EngineLoop.Step();
        Assert.Equal(5, Find(slot + "Hearts").transform.childCount);

        // Slot2 was never written, so it shows the new-game text with no info and no loading
        // marker, and the screen has no resync button.
        Assert.Equal("New game", TextAt("Canvas/Load/Slots/Slot2/Empty/NewGame"));
        Assert.Null(GameConsole.FindPath("Canvas/Load/Slots/Slot2/Info"));
        Assert.Null(GameConsole.FindPath("Canvas/Load/Slots/Slot2/Empty/Loading"));
        Assert.Null(GameConsole.FindPath("Canvas/Load/ReSyncButton"));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ClickingASlotPlaysTheLoadAnimationThenTheGameContinuesFromIt()
    {
        WriteSlot("Slot1", PlayedState());
        OpenLoadMenu();
        // The click shows Slot1's load animation, plays the button sound, silences the music and
        // hides the load screen before any scene changes.
        Click("Canvas/Load/Slots/Slot1/LoadButton");
        Find("Canvas/LoadAnimation/Slot1");
        Assert.Contains("Button", Playing());
        Assert.Equal(MusicID.Nothing, MusicManager.instance.GetCurrentMusic());
        Assert.False(IsOn("Load"));

        // After 1.05 s InitGame is active. The loop then steps at most 600 frames waiting for
        // Game, so a scene that never loads fails the next assertion instead of hanging.
        EngineLoop.Run(1.05f);
        Assert.Equal("InitGame", SceneManager.GetActiveScene().name);
        for (int i = 0; i < 600 && !SceneManager.GetSceneByName("Game").isLoaded; i++) EngineLoop.Step();
        Assert.True(SceneManager.GetSceneByName("Game").isLoaded);
        // Three more seconds bring the game to the saved scene, and the persistent SaveManager
        // holds the slot's game state with Room2 as its current scene.
        EngineLoop.Run(3f);
        SaveManager save = PersistentSingleton<SaveManager>.instance;
        Assert.Equal("Room2", ((GameManager.GameState)save.Get(GameManager.SAVE_ID_GAME_STATE)).currentScene);
        Assert.Equal("Room2", SceneManager.GetActiveScene().name);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void TheMenuToGameTransitionLoadsTheGameThroughInitGame()
    {
        OpenLoadMenu();
        GameObject slot = Find("Canvas/Load/Slots/Slot2");
        // The transition is called directly with the empty Slot2 widget. After one Step an object
        // named Slot2 sits under the transition's SelectedSlot, and 0.5 s later InitGame is
        // active.
        PersistentSingleton<GameMenuTransitionManager>.instance.TransitionMainMenuToGame(slot);
        EngineLoop.Step();
        Find("MenuToGame/Transition/SelectedSlot/Slot2");
        EngineLoop.Run(0.5f);
        Assert.Equal("InitGame", SceneManager.GetActiveScene().name);
        for (int i = 0; i < 600 && !SceneManager.GetSceneByName("Game").isLoaded; i++) EngineLoop.Step();
        Assert.True(SceneManager.GetSceneByName("Game").isLoaded);
    }

    [Fact]
    public void DeletingASlotAsksThenRemovesItsFilesAndShowsNewGame()
    {
        WriteSlot("Slot1", PlayedState());
        WriteSlot("Slot2", PlayedState());
        OpenLoadMenu();
        // Turning delete mode on plays the trash icon animation and marks only slots that hold a
        // save: Slot1 at alpha 1, the empty Slot3 at 0.
        Click("Canvas/Load/DeleteButton");
        Assert.Contains("TrashIcon", Playing());
        Assert.Equal(1f, Find("Canvas/Load/Slots/Slot1/DeleteMark").GetComponent<CanvasGroup>().alpha);
        Assert.Equal(0f, Find("Canvas/Load/Slots/Slot3/DeleteMark").GetComponent<CanvasGroup>().alpha);

        // Clicking a saved slot in delete mode opens the confirmation message, and the mode reads
        // Load again while the message is open.
        Click("Canvas/Load/Slots/Slot1/LoadButton");
        Assert.Equal(GameSaveWidget.GameSaveButtonBehaviour.Load, GameSaveWidget.CurrentBehaviour);
        Assert.Equal("Delete saved game", TextAt("UIMessage/Screen/Title"));
        Assert.Equal("Delete this saved game? It cannot be undone.", TextAt("UIMessage/Screen/Text"));
        // Confirming removes both the main file and the Backup-prefixed copy; Slot1 then shows the
        // new-game view while Slot2 keeps its info.
        Click("UIMessage/Screen/Buttons/Choice(Clone)");

        Assert.False(File.Exists(Path.Combine(dataPath, "Slot1.banana")));
        Assert.False(File.Exists(Path.Combine(dataPath, "BackupSlot1.banana")));
        Assert.Equal("New game", TextAt("Canvas/Load/Slots/Slot1/Empty/NewGame"));
        Assert.Null(GameConsole.FindPath("Canvas/Load/Slots/Slot1/Info"));
        Find("Canvas/Load/Slots/Slot2/Info");
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void DeleteModeRules()
    {
        WriteSlot("Slot1", PlayedState());
        OpenLoadMenu();

        // The menu selects slot 1 on opening: MENU_DELETE asks about it (and turns delete mode on); cancelling keeps it.
        Press(RewiredConsts.Action.MENU_DELETE);
        Assert.Contains("TrashIcon", Playing());
        Assert.Equal("Delete saved game", TextAt("UIMessage/Screen/Title"));
        // Child 2 of the buttons is the second choice, Cancel here; after the 0.6 s fade the
        // message is gone and the slot file is still there.
        Click(GameConsole.FindPath("UIMessage/Screen/Buttons").transform.GetChild(2).gameObject);
        EngineLoop.Run(0.6f);
        Assert.Null(GameConsole.FindPath("UIMessage/Screen"));
        Assert.True(File.Exists(Path.Combine(dataPath, "Slot1.banana")));
        Find("Canvas/Load/Slots/Slot1/Info");

        // The delete button flips the mode; with no slot selected MENU_DELETE turns delete mode on, marking the saved
        // slots, and pressed again keeps it on (each slot first puts the mode back to Load, then the menu flips it).
        Click("Canvas/Load/DeleteButton");
        // The cancelled question had left delete mode on, so this click turns it off, plays the
        // return animation and clears the marks.
        Assert.Equal(GameSaveWidget.GameSaveButtonBehaviour.Load, GameSaveWidget.CurrentBehaviour);
        Assert.Contains("TrashIcon_Return", Playing());
        Assert.Equal(0f, Find("Canvas/Load/Slots/Slot1/DeleteMark").GetComponent<CanvasGroup>().alpha);
        EngineLoop.Run(0.6f);
        Press(RewiredConsts.Action.MENU_DELETE);
        Assert.Equal(GameSaveWidget.GameSaveButtonBehaviour.Try_Delete, GameSaveWidget.CurrentBehaviour);
        Assert.Contains("TrashIcon", Playing());
        Assert.Equal(1f, Find("Canvas/Load/Slots/Slot1/DeleteMark").GetComponent<CanvasGroup>().alpha);
        Assert.Equal(0f, Find("Canvas/Load/Slots/Slot2/DeleteMark").GetComponent<CanvasGroup>().alpha);
        // The second press leaves the mode at Try_Delete and opens no message, because no slot is
        // selected.
        Press(RewiredConsts.Action.MENU_DELETE);
        Assert.Equal(GameSaveWidget.GameSaveButtonBehaviour.Try_Delete, GameSaveWidget.CurrentBehaviour);
        Assert.Null(GameConsole.FindPath("UIMessage/Screen"));

        // An empty slot in delete mode only answers with the disabled sound, and the mode goes back to Load.
        EngineLoop.Run(0.6f);
        Click("Canvas/Load/Slots/Slot3/LoadButton");
        Assert.Contains("ButtonDisabled", Playing());
        Assert.Null(GameConsole.FindPath("UIMessage/Screen"));
        Assert.Equal(GameSaveWidget.GameSaveButtonBehaviour.Load, GameSaveWidget.CurrentBehaviour);

        // Back leaves delete mode.
        Click("Canvas/Load/DeleteButton");
        Assert.Equal(GameSaveWidget.GameSaveButtonBehaviour.Try_Delete, GameSaveWidget.CurrentBehaviour);
        Click("Canvas/Load/BackButton");
        Assert.Equal(GameSaveWidget.GameSaveButtonBehaviour.Load, GameSaveWidget.CurrentBehaviour);
        Assert.True(IsOn("Title"));
        Assert.Empty(EngineLoop.Errors);
    }

    static void Click(GameObject go)
    {
        // Clicks the object and steps one frame so its effects show up in the next assertion; used
        // for buttons reached by child index rather than by path.
        UnityEngine.EventSystems.EventSystem.Click(go);
        EngineLoop.Step();
    }

    [Fact]
    public void SaveManagerKeepsTheSlotStateAndWritesItWithABackup()
    {
        FileSystemManager.Init();
        SaveManager save = BuildSaveManager("Slot2");
        // The third argument files "enemy" as temporary. Has with true finds it, Has with false
        // does not, and the plain Has finds it either way; Get returns null for an unknown key.
        save.Set("door", true);
        save.Set("enemy", true, true);
        Assert.True(save.Has("enemy") && save.Has("enemy", true) && !save.Has("enemy", false));
        Assert.Equal(true, save.Get("door"));
        Assert.Null(save.Get("nothing"));

        // Save writes the slot file and its backup and shows the icon, which is gone after 3.1 s.
        // ClearTemporary afterwards drops "enemy" from memory only, since the file read below
        // still has it.
        save.Save();
        Assert.True(File.Exists(Path.Combine(dataPath, "Slot2.banana")));
        Assert.True(File.Exists(Path.Combine(dataPath, "BackupSlot2.banana")));
        Assert.True(save.icon.gameObject.activeSelf);
        EngineLoop.Run(3.1f);
        Assert.False(save.icon.gameObject.activeSelf);
        save.ClearTemporary();
        Assert.False(save.Has("enemy"));

        // Reading the file back keeps permanent and temporary records apart and includes a
        // uniqueSaveID that starts with the slot name.
        SaveManager.SaveState read = FileSystemManager.LoadSaveState("Slot2");
        Assert.Equal(true, read.savedObjects["door"]);
        Assert.Equal(true, read.temporarelySavedObjects["enemy"]);
        Assert.StartsWith("Slot2", (string)read.savedObjects["uniqueSaveID"]);

        // A damaged main file is read from its backup; an empty slot name writes nothing.
        File.WriteAllBytes(Path.Combine(dataPath, "Slot2.banana"), new byte[] { 1, 2, 3 });
        Assert.Equal(true, FileSystemManager.LoadSaveState("Slot2").savedObjects["door"]);
        FileSystemManager.SaveSaveState(string.Empty, new SaveManager.SaveState());
        Assert.False(File.Exists(Path.Combine(dataPath, ".banana")));
        // A slot that was never written loads as a state with no saved objects.
        Assert.Empty(FileSystemManager.LoadSaveState("Slot3").savedObjects);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ThePreferencesStoreIsReadyAtOnceOrAfterItsFakeDelay()
    {
        // A store made without a delay is ready right after ReSync. One made with 0.5 returns null
        // until the delay has passed and then returns the bytes the first store saved, so both
        // read the same storage.
        FileSystemUnityPlayerPrefs store = new FileSystemUnityPlayerPrefs();
        store.ReSync();
        store.Save("Slot1", new byte[] { 1, 2, 3 });
        Assert.Equal(new byte[] { 1, 2, 3 }, store.Load("Slot1"));
        FileSystemUnityPlayerPrefs slow = new FileSystemUnityPlayerPrefs(0.5f);
        slow.ReSync();
        Assert.Null(slow.Load("Slot1"));
        EngineLoop.Run(0.6f);
        Assert.Equal(new byte[] { 1, 2, 3 }, slow.Load("Slot1"));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void SaversRememberTheWorldObjectsOnTheNextVisit()
    {
        FileSystemManager.Init();
        SaveManager save = BuildSaveManager("Slot1");
        HealthContainer enemy = null, bat = null;
        GameObject crate = null;
        Toggle lever = null;
        MoneyDropRandom rich = null;
        // Each call builds a fresh room and rebinds these locals to its new objects, so the
        // assertions after a visit look at that visit's objects.
        void Visit()
        {
            EngineLoop.Build(() =>
            {
                Transform room = new GameObject("Room").transform;
                enemy = Scenes.UI<HealthContainer>(room, "Enemy");
                // The enemy's record is written when its health container dies, and on later
                // visits it is removed through HealthContainer.
                Saver saver = enemy.gameObject.AddComponent<Saver>();
                saver.link = enemy;
                saver.saveOnContainerDeath = true;
                saver.whatToDoWhenDestroy = Saver.WhenDestroy.Use_HealthContainer_Destroy;

                crate = Scenes.UI<RectTransform>(room, "Crate").gameObject;
                Saver crateSaver = crate.AddComponent<Saver>();
                // The crate gets the fixed save ID "crate", is saved when destroyed as a permanent
                // record, and is only deactivated on later visits.
                Scenes.Set(crateSaver, "_customSaveID", "crate");
                crateSaver.saveOnDestroy = true;
                crateSaver.temporary = false;
                crateSaver.whatToDoWhenDestroy = Saver.WhenDestroy.Deactivate_GameObject;

                bat = Scenes.UI<HealthContainer>(room, "Bat");
                // The bat's record lasts until PlaythroughOnlySaver.ClearRecords.
                bat.gameObject.AddComponent<PlaythroughOnlySaver>().link = bat;

                lever = Scenes.UI<Toggle>(room, "Lever");
                lever.gameObject.AddComponent<SavedBoolToggle>().saveID = "lever";

                rich = Scenes.UI<HealthContainer>(room, "Rich").gameObject.AddComponent<MoneyDropRandom>();
                rich.amount = 100;
                // The drop of 100 has a saver that records its destruction.
                rich.gameObject.AddComponent<MoneyDroppedSaver>().saveOnDestroy = true;
            });
        }

        Visit();
        enemy.Kill();
        bat.Kill();
        lever.isOn = true;
        Object.Destroy(crate);
        Object.Destroy(rich.gameObject);
        // One Step lets the destroys happen. The enemy's key is the active scene's name plus
        // "Room.Enemy" and is temporary, while the crate's key "crate" is permanent.
        EngineLoop.Step();
        Assert.True(save.Has(SceneManager.GetActiveScene().name + "Room.Enemy", true));
        Assert.True(save.Has("crate", false));
        Object.Destroy(GameObject.Find("Room"));
        EngineLoop.Step();

        Visit();
        EngineLoop.Step();
        // On the revisit the killed enemy and bat are gone (Unity's == reports destroyed objects
        // as null), the crate is inactive and the lever is on. The drop is cut from 100 to 3 with
        // a 0.05 chance to drop.
        Assert.True(enemy == null && bat == null);
        Assert.False(crate.activeSelf);
        Assert.True(lever.isOn);
        Assert.Equal(3, rich.amount);
        Assert.Equal(0.05f, rich.chanceToDrop);
        Object.Destroy(GameObject.Find("Room"));
        EngineLoop.Step();

        // Temporary records go at camp, playthrough ones at the player's death; the rest stay.
        save.ClearTemporary();
        PlaythroughOnlySaver.ClearRecords();
        Visit();
        EngineLoop.Step();
        // After both clears the enemy and bat come back, while the permanent crate and the lever
        // stay as saved.
        Assert.True(enemy != null && bat != null);
        Assert.False(crate.activeSelf);
        Assert.True(lever.isOn);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void MessagesQueueShowTheirButtonsAndCallBackWithTheChoice()
    {
        StartToTitle();
        UIMessageManager messages = UIMessageManager.instance;
        var chosen = new List<string>();
        // Three messages are queued and only the first is shown; a message with no button texts
        // gets a single Confirm button.
        messages.ShowMessage("First", "one", id => chosen.Add("first " + id));
        messages.ShowMessage("Second", "two", id => chosen.Add("second " + id), "Yes", "No");
        messages.ShowMessage("Third", "three", null, new[] { "A", "B", "C" });
        EngineLoop.Run(0.5f);
        Assert.Equal(1f, Find("UIMessage/Screen").GetComponent<CanvasGroup>().alpha, 2);
        Assert.Equal("First", TextAt("UIMessage/Screen/Title"));
        Assert.Equal("Confirm", TextAt("UIMessage/Screen/Buttons/Choice(Clone)/Text"));

        // The second click comes while the first message is closing and adds no callback, so only
        // "first 0" is recorded, 0 being the chosen button's index.
        Click("UIMessage/Screen/Buttons/Choice(Clone)");
        Click("UIMessage/Screen/Buttons/Choice(Clone)");
        Assert.Equal(new[] { "first 0" }, chosen);
        EngineLoop.Run(0.6f);
        Assert.Equal("Second", TextAt("UIMessage/Screen/Title"));
        Transform buttons = Find("UIMessage/Screen/Buttons").transform;
        Assert.Equal(new[] { "Yes", "No" }, buttons.GetComponentsInChildren<Button>().Select(b => b.GetComponentInChildren<Text>().text));
        // Child 2 is the second button, No, so the callback receives 1.
        Click(buttons.GetChild(2).gameObject);
        EngineLoop.Run(0.6f);
        Assert.Equal(new[] { "first 0", "second 1" }, chosen);
        Assert.Equal("Third", TextAt("UIMessage/Screen/Title"));
        Assert.Equal(3, buttons.GetComponentsInChildren<Button>().Length);

        // A message set up on an object (UIMessageShow), chosen from a UI event: the chosen option's event runs.
        var picked = new List<int>();
        UIMessageShow show = null;
        EngineLoop.Build(() =>
        {
            show = new GameObject("Ask").AddComponent<UIMessageShow>();
            show.titleID = "UI.Menu.Delete.Title";
            show.messageID = "UI.Menu.Delete.Message";
            var yes = new UnityEngine.Events.UnityEvent();
            yes.AddListener(() => picked.Add(0));
            var no = new UnityEngine.Events.UnityEvent();
            no.AddListener(() => picked.Add(1));
            show.mainOption = new UIMessageShow.UIMessageOption { buttonTextID = "UI.Menu.Command.Confirm", onOptionChosen = yes };
            show.otherOptions = new[] { new UIMessageShow.UIMessageOption { buttonTextID = "UI.Menu.Command.Cancel", onOptionChosen = no } };
        });
        Button ask = Scenes.UI<Button>(show.transform, "Button");
        ask.onClick.AddListener(show.Show);
        Click(ask.gameObject);
        // The third message is still showing; picking its first choice closes it so the
        // UIMessageShow message queued behind it comes next.
        Click(buttons.GetChild(1).gameObject);
        EngineLoop.Run(0.6f);
        // The title and button IDs give the same delete texts the load screen shows, and choosing
        // the second option runs only that option's event.
        Assert.Equal("Delete saved game", TextAt("UIMessage/Screen/Title"));
        Assert.Equal(new[] { "Confirm", "Cancel" }, buttons.GetComponentsInChildren<Button>().Select(b => b.GetComponentInChildren<Text>().text));
        Click(buttons.GetChild(2).gameObject);
        EngineLoop.Run(0.6f);
        Assert.Equal(new[] { 1 }, picked);
        Assert.Null(GameConsole.FindPath("UIMessage/Screen"));
        Assert.Empty(EngineLoop.Errors);
    }
}
