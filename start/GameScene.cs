/*
 * Builds the Game scene's objects in code: app managers, canvases, camera, player and the links
 * between them. Game creates them in an order where later builders take earlier results (the
 * inactive prefab holder, the VFX manager for money, the camera for rumble, the player for the
 * world, the camp menu for the extras), then lists most of them in
 * GameManager.objectsToDeleteOnQuit so they are removed together on quit. Private fields the
 * builders cannot assign are filled through Set with the field's name. The helpers at the end make
 * plain children, silent audio clips, character assets and Switchables whose on and off events
 * drive a CanvasGroup's alpha or an object's activity.
 */
using Dandara.Analytics;
using Dandara.Audio;
using Dandara.Input;
using Dandara.Inventory;
using Dandara.Rumble;
using DialogueSystem;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// Scene 3 `Game`: the persistent objects a player needs (managers, transitions, map, camp menu, HUD, pause menu,
/// camera and the player), as the scene file held them. The rooms are in Rooms.cs.
/// </summary>
public static partial class Scenes
{
    // Physics layers of the start's scenes (the game names none; these are the start's choice).
    public const int PlayerLayer = 8;
    /// <summary>
    /// Each layer becomes a mask bit by 1 &lt;&lt; layer, e.g. PlatformLayer 9 gives 512 and
    /// WallLayer 10 gives 1024.
    /// </summary>
    public const int PlatformLayer = 9;
    public const int WallLayer = 10;
    public const int InteractableLayer = 11;
    public const int EnemyLayer = 12;

    static void Game()
    {
        // Prefabs are assets: kept under an inactive holder that lives as long as the game objects that use them.
        Transform prefabs = new GameObject("GamePrefabs").transform;
        prefabs.gameObject.SetActive(false);
        // Kept across scene loads, so the prefabs referenced by the player and GameManager stay
        // reachable.
        Object.DontDestroyOnLoad(prefabs.gameObject);

        GameObject eventSystem = new GameObject("EventSystem");
        eventSystem.AddComponent<UnityEngine.EventSystems.EventSystem>();
        // The single EventSystem is kept with PersistentObject, like the camera and menus.
        eventSystem.AddComponent<PersistentObject>();

        AppWideManagers();
        SaveManager save = GameSaveManager();
        StoryManager story = new GameObject("StoryManager").AddComponent<StoryManager>();
        PowerupManager powerups = GamePowerupManager();
        PlayerStatisticsManager statistics = new GameObject("PlayerStatisticsManager").AddComponent<PlayerStatisticsManager>();
        VFXManager vfx = new GameObject("VFXManager").AddComponent<VFXManager>();
        // Both money objects go into the quit list below as money[0] and money[1].
        GameObject[] money = PlayerMoney(prefabs, vfx);
        TeleportPointManager teleports = new GameObject("TeleportPointManager").AddComponent<TeleportPointManager>();
        HUDManager hud = GameHud();
        GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
        manager.blackScreenPrefab = BlackScreenPrefab(prefabs);
        ScreenTransitionManager transitions = GameTransitions();
        Camera camera = GameCamera();
        ScreenFXManager screenFX = DramaticZoomSettings();
        PlayerController player = GamePlayer(prefabs);
        GameRumble(camera);
        AnalyticsManager analytics = new GameObject("AnalyticsManager").AddComponent<AnalyticsManager>();
        WorldInGame(player);
        MapManager map = GameMap();
        CampMenuManager camp = GameCampMenu(prefabs);
        GameObject pause = GamePauseMenu();
        DialoguePanel dialogues = GameDialoguePanel();
        DialogueContinue(dialogues);

        // The list is replaced whole here; GameExtras runs afterwards and appends the cheats
        // canvas to a copy of it, so this assignment must come first or the cheats canvas would be
        // left out.
        manager.objectsToDeleteOnQuit = new[]
        {
            analytics.gameObject, prefabs.gameObject, eventSystem, save.gameObject, story.gameObject, powerups.gameObject, statistics.gameObject, vfx.gameObject,
            teleports.gameObject, hud.gameObject, transitions.gameObject, camera.gameObject, player.gameObject,
            map.gameObject, camp.gameObject, pause, dialogues.gameObject, money[0], money[1], screenFX.gameObject
        };
        GameExtras(manager, camp);
    }

    /// <summary>Managers the whole app shares (the menu may have made them already: a second copy removes itself).</summary>
    static void AppWideManagers()
    {
        PlayerPrefsManager prefs = new GameObject("PlayerPrefsManager").AddComponent<PlayerPrefsManager>();
        // The save icon is a child Image of the prefs manager's object.
        prefs.icon = UI<Image>(prefs.transform, "SaveIcon");
        new GameObject("RewiredCategoryAndLayoutManager").AddComponent<RewiredCategoryAndLayoutManager>();
        new GameObject("AudioManager").AddComponent<AudioManager>();

        MusicManager music = new GameObject("MusicManager").AddComponent<MusicManager>();
        // The AudioSource is read back right after AddComponent and turned off on awake, so
        // nothing plays until the manager plays it.
        music.GetComponent<AudioSource>().playOnAwake = false;
        // Only the main theme is listed, as a silent 90-second clip.
        music.musics = new[] { new MusicManager.Music { id = MusicID.MainTheme, clip = Clip("MainTheme", 90f) } };

        SoundFXManager sfx = new GameObject("SoundFXManager").AddComponent<SoundFXManager>();
        // One UISound per UISoundID value in enum order, each a half-second clip named after its
        // id, so every id has an entry.
        var ids = (UISoundID[])System.Enum.GetValues(typeof(UISoundID));
        sfx.uiSounds = new SoundFXManager.UISound[ids.Length];
        for (int i = 0; i < ids.Length; i++)
            sfx.uiSounds[i] = new SoundFXManager.UISound { id = ids[i], clip = Clip(ids[i].ToString(), 0.5f) };

        InputModeManager input = new GameObject("InputModeManager").AddComponent<InputModeManager>();
        // Both controller children must exist before TouchControls builds its overlay inside
        // touchScreenController.
        input.touchScreenController = Child(input.transform, "TouchScreenController");
        input.mouseScreenController = Child(input.transform, "MouseScreenController");
        TouchControls(input);
    }

    static SaveManager GameSaveManager()
    {
        Transform canvas = Canvas("SaveCanvas");
        SaveManager save = canvas.gameObject.AddComponent<SaveManager>();
        save.icon = UI<Image>(canvas, "SaveIcon");
        return save;
    }

    static PowerupManager GamePowerupManager()
    {
        PowerupManager powerups = new GameObject("PowerupManager").AddComponent<PowerupManager>();
        // Each powerup pairs its story event with a character unlocked by the same event.
        powerups.powerups.Add(new Powerup { storyEvent = StoryEvent.PU_Health, character = Character("Health", StoryEvent.PU_Health), initialCount = 4 });
        powerups.powerups.Add(new Powerup { storyEvent = StoryEvent.PU_Ammo, character = Character("Ammo", StoryEvent.PU_Ammo), initialCount = 1 });
        PlayerPowerups(powerups);
        return powerups;
    }

    /// <summary>The HUD: room name, area banner, small messages, boss title; hidden while the player is locked.</summary>
    static HUDManager GameHud()
    {
        Transform canvas = Canvas("HUD");
        HUDManager hud = canvas.gameObject.AddComponent<HUDManager>();
        // The whole panel fades through its CanvasGroup alpha.
        hud.HUDSwitchable = FadeSwitchable(UI<RectTransform>(canvas, "Panel"));
        hud.roomNameContainer = FadeSwitchable(UI<RectTransform>(canvas, "RoomName"));
        hud.roomName = Label(hud.roomNameContainer.transform, "Text", "");
        hud.bigText = Label(canvas, "BigText", "");
        hud.smallText = Label(canvas, "SmallText", "");
        hud.bossTitleContainer = UI<RectTransform>(canvas, "BossTitle").gameObject;
        hud.bossTitleText = Label(hud.bossTitleContainer.transform, "Title", "");
        hud.bossSubtitleText = Label(hud.bossTitleContainer.transform, "Subtitle", "");
        // One interact icon per InteractIconID value, its sprite named "Interact" followed by the
        // id's name.
        foreach (HUDManager.InteractIconID id in System.Enum.GetValues(typeof(HUDManager.InteractIconID)))
            hud.listOfInteractIcons.Add(new HUDManager.HUDInteractIcon { id = id, sprite = new Sprite("Interact" + id) });
        PlayerHud(hud);
        return hud;
    }

    static Canvas BlackScreenPrefab(Transform prefabs)
    {
        Transform black = Canvas("BlackScreen");
        // Parented under the inactive holder without keeping world position, so the black screen
        // stays inactive as a prefab.
        black.SetParent(prefabs, false);
        UI<Image>(black, "Black").color = Color.black;
        // Canvas() left a Canvas on the object, which is returned as the prefab.
        return black.GetComponent<Canvas>();
    }

    // ---- screen transitions ----
    static ScreenTransitionManager GameTransitions()
    {
        Transform canvas = Canvas("ScreenTransition");
        ScreenTransitionManager manager = canvas.gameObject.AddComponent<ScreenTransitionManager>();
        // The transitions go into the manager's private fields by name.
        Set(manager, "_doorTransition", ScreenTransition(canvas, "DoorTransition", 1.2f, 0.5f, false));
        // Only the dead and game over transitions clear locks afterwards (cleanUnlockAfterwards).
        Set(manager, "_deadTransition", ScreenTransition(canvas, "DeadTransition", 1f, 0.5f, true));
        Set(manager, "_gameOverTransition", ScreenTransition(canvas, "GameOverTransition", 2f, 1f, true));
        Set(manager, "_sleepTransition", ScreenTransition(canvas, "SleepTransition", 1.5f, 1f, false));
        return manager;
    }

    /// <summary>
    /// A Transition off until IN: the "On" bool fades in (InCompleted at the black frame, when the room loads) and,
    /// once the new room is loaded, fades out (OutCompleted at its end).
    /// </summary>
    static Transition ScreenTransition(Transform parent, string name, float fadeIn, float fadeOut, bool unlockAll)
    {
        GameObject go = UI<RectTransform>(parent, name).gameObject;
        var controller = new RuntimeAnimatorController(name);
        // Traced for the door transition: On set true moves Off to In, which lasts 1.2 s and fires
        // InCompleted at its end; it stays there while On is true, and On set false moves to Out,
        // 0.5 s ending with OutCompleted.
        controller.AddParameter("On", AnimatorControllerParameterType.Bool);
        controller.AddState("Off", 0f);
        controller.AddState("In", fadeIn).AddEvent(fadeIn, "InCompleted");
        controller.AddState("Out", fadeOut).AddEvent(fadeOut, "OutCompleted");
        controller.AddTransition("Off", "In").When("On", AnimatorConditionMode.If);
        controller.AddTransition("In", "Out").When("On", AnimatorConditionMode.IfNot);
        // Setting On again during Out goes straight back to In, without waiting for Off.
        controller.AddTransition("Out", "In").When("On", AnimatorConditionMode.If);
        // Out's transition to Off has no condition, only the extra flag.
        controller.AddTransition("Out", "Off", true);
        go.AddComponent<Animator>().runtimeAnimatorController = controller;
        Transition transition = go.AddComponent<Transition>();
        Image black = UI<Image>(go.transform, "Black");
        black.color = Color.black;
        // The black image is named here so the transition can reset its alpha.
        transition.imagesToResetAlpha = new[] { black };
        transition.muffleSoundStyle = SoundFXManager.MuffleSoundStyle.FadeOut;
        transition.cleanUnlockAfterwards = unlockAll;
        // Starts inactive, so nothing shows until the transition is used.
        go.SetActive(false);
        return transition;
    }

    static Camera GameCamera()
    {
        GameObject go = new GameObject("Main Camera");
        go.tag = "MainCamera";
        // At z -10 the camera sits in front of the z 0 plane the game uses.
        go.transform.position = new Vector3(0f, 4f, -10f);
        Camera camera = go.AddComponent<Camera>();
        // An orthographic size of 8.25 shows 16.5 units of height.
        camera.orthographicSize = 8.25f;
        go.AddComponent<CameraMovement>();
        go.AddComponent<PersistentObject>();
        return camera;
    }

    /// <summary>The rumble listeners, one a motor (left and right of the view's centre), under the camera on the game's plane.</summary>
    static void GameRumble(Camera camera)
    {
        // Local z 10 under the camera at z -10 puts the listeners back on the game's z 0 plane;
        // the motors sit 1 unit to either side.
        Transform rumble = Child(camera.transform, "RumbleListenerManager", new Vector3(0f, 0f, 10f)).transform;
        Child(rumble, "Left", new Vector3(-1f, 0f, 0f)).AddComponent<RumbleListener>().positions = new[] { SerializedVibrationDevicePosition.Left };
        Child(rumble, "Right", new Vector3(1f, 0f, 0f)).AddComponent<RumbleListener>().positions = new[] { SerializedVibrationDevicePosition.Right };
        rumble.gameObject.AddComponent<RumbleListenerManager>();
    }

    // ---- the player ----
    /// <summary>
    /// The player, tagged "Player": PlayerController with the Jumper (and its kinematic Rigidbody2D), health, gun,
    /// weapons, shield, flasks, interactor, inventory, feedback animator and the death money token.
    /// </summary>
    static PlayerController GamePlayer(Transform prefabs)
    {
        GameObject go = new GameObject("Player");
        go.tag = "Player";
        go.layer = PlayerLayer;
        Rigidbody2D body = go.AddComponent<Rigidbody2D>();
        // Kinematic with zero gravity, so gravity and collisions do not move the body.
        body.bodyType = RigidbodyType2D.Kinematic;
        body.gravityScale = 0f;
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(0.8f, 1.8f);
        // The 1.8-high box offset by 0.9 runs from y 0 to 1.8, so its bottom sits at the player's
        // pivot.
        box.offset = new Vector2(0f, 0.9f);

        Jumper jumper = go.AddComponent<Jumper>();
        // The raycast origin is at y 0.9, the box's centre.
        jumper.raycastOrigin = Child(go.transform, "RaycastOrigin", new Vector3(0f, 0.9f, 0f)).transform;
        Set(jumper, "_platformLayers", (LayerMask)(1 << PlatformLayer));
        Set(jumper, "_wallLayers", (LayerMask)(1 << WallLayer));
        // The cone tests angles 0, 5 and 10 degrees, and the same settings are used whether or not
        // there is a target.
        jumper.whenNoTarget = new Jumper.RaycastConeData { angles = new[] { 0f, 5f, 10f }, testSymmetricAngles = true };
        jumper.whenHasTarget = jumper.whenNoTarget;

        HealthContainer health = go.AddComponent<HealthContainer>();
        // The player starts with 4 of 4 health.
        health.initialMaxHealth = 4;
        health.initialHealth = 4;
        health.isAlly = true;
        health.destroySelfOnDie = false;
        health.hurtInvencibilityTime = 1f;
        // Health uses the same box as the physics collider.
        health._collider = box;

        Animator animator = go.AddComponent<Animator>();
        animator.runtimeAnimatorController = PlayerAnimator();

        AmmoGun gun = Child(go.transform, "Gun", new Vector3(0f, 0.9f, 0f)).AddComponent<AmmoGun>();
        // Shots leave from the gun object itself, at y 0.9.
        gun.shootPoint = gun.transform;
        PlayerWeapons weapons = go.AddComponent<PlayerWeapons>();
        weapons.gun = gun;
        // A fresh, empty AvailableWeaponSet instance is made at runtime.
        weapons.availableWeaponSet = ScriptableObject.CreateInstance<AvailableWeaponSet>();
        ChargedShotgunStylePowerupController charged = go.AddComponent<ChargedShotgunStylePowerupController>();
        charged.gun = gun;
        // A single charge level: 3 pellets over 30 degrees after 1 s.
        charged.levels = new[] { new ChargedShotgunStylePowerupController.Level { pellets = 3, spread = 30f, chargeTime = 1f } };

        ShieldController shield = go.AddComponent<ShieldController>();
        shield.animatorBody = animator;
        // The shield has its own animator on a child, while animatorBody is the body's animator.
        shield.animator = Child(go.transform, "Shield", new Vector3(0f, 0.9f, 0f)).AddComponent<Animator>();
        var shieldLook = new RuntimeAnimatorController("Shield");
        shieldLook.AddParameter("Force", AnimatorControllerParameterType.Float);
        shieldLook.AddParameter("Ready", AnimatorControllerParameterType.Bool);
        shieldLook.AddParameter("Yes", AnimatorControllerParameterType.Trigger);
        shieldLook.AddState("Shield", 1f, true);
        shield.animator.runtimeAnimatorController = shieldLook;
        FlaskController flask = go.AddComponent<FlaskController>();
        InteractorController interactor = go.AddComponent<InteractorController>();
        // Only the interactable layer, bit 1 << 11 = 2048, is used by the interactor.
        interactor.interactMask = 1 << InteractableLayer;

        InventoryManager inventory = Child(go.transform, "Inventory").AddComponent<InventoryManager>();
        // Each flask starts full: the health flask holds 2 at level 1 and the mana flask 1 at
        // level 5.
        Flask(inventory.transform, "HealthFlask", StoryEvent.PU_HealthFlask, FlaskController.FlaskType.HealthFlask, 2, 1);
        Flask(inventory.transform, "ManaFlask", StoryEvent.PU_ManaFlask, FlaskController.FlaskType.ManaFlask, 1, 5);

        DandaraFeedback feedback = go.AddComponent<DandaraFeedback>();
        feedback.animator = animator;

        // PlayerController is added after every part it links, and the shield and feedback get
        // their back-reference right after.
        PlayerController player = go.AddComponent<PlayerController>();
        shield.player = player;
        feedback.player = player;
        player.powerupHealth = StoryEvent.PU_Health;
        player.powerupAmmo = StoryEvent.PU_Ammo;
        player.eventNeededForShield = StoryEvent.PU_Shield;
        player.inventoryManager = inventory;
        player.feedback = feedback;
        player.lockSwitchable = Child(go.transform, "LockFeedback").AddComponent<Switchable>();
        // The player has one life, and it is the current one.
        player.state.maxLives = 1;
        player.state.currentLife = 1;
        player.moneyRetriavalTokenPrefab = MoneyTokenPrefab(prefabs);
        // The player's private parts are filled by field name, as its inspector would.
        Set(player, "_gun", gun);
        Set(player, "_weapons", weapons);
        Set(player, "_mainWeaponPower", charged);
        Set(player, "_shield", shield);
        Set(player, "_flask", flask);
        Set(player, "_interactor", interactor);
        // Extra gear comes last, once the player is fully wired.
        PlayerGear(player, prefabs);
        return player;
    }

    /// <summary>
    /// The player's animations, by DandaraFeedback's triggers: sitting, going in and out of doors. Their events call
    /// the player back (EnteredDoor at the end of going in, LeftDoor at the end of coming out).
    /// </summary>
    static RuntimeAnimatorController PlayerAnimator()
    {
        var c = new RuntimeAnimatorController("Dandara");
        // Each DandaraFeedback trigger becomes a trigger parameter.
        foreach (string trigger in new[] { "SitDown", "TurnBack", "WakeUp", "DoorEnterPrepare", "DoorEnter", "DoorLeavePrepare", "DoorLeave", "DoorLeaveStep", "FlaskStep", "TakePotionHealth", "TakePotionMana", "Evade" })
            c.AddParameter(trigger, AnimatorControllerParameterType.Trigger);
        c.AddParameter("Shield", AnimatorControllerParameterType.Bool);
        c.AddState("Idle", 1f, true);
        c.AddState("SitDown", 1f, true);
        c.AddState("TurnBack", 1f, true);
        c.AddState("DoorEnterPrepare", 1f, true);
        // Going in lasts 0.3 s and fires EnteredDoor at its end; going out at 627 does the same
        // with LeftDoor.
        c.AddState("DoorEnter", 0.3f).AddEvent(0.3f, "EnteredDoor");
        c.AddState("DoorLeavePrepare", 1f, true);
        c.AddState("DoorLeave", 0.3f).AddEvent(0.3f, "LeftDoor");
        // Transitions with no source state; WakeUp and DoorLeaveStep both lead back to Idle.
        c.AddTransition(null, "SitDown").When("SitDown", AnimatorConditionMode.If);
        c.AddTransition(null, "TurnBack").When("TurnBack", AnimatorConditionMode.If);
        c.AddTransition(null, "Idle").When("WakeUp", AnimatorConditionMode.If);
        c.AddTransition(null, "DoorEnterPrepare").When("DoorEnterPrepare", AnimatorConditionMode.If);
        c.AddTransition(null, "DoorEnter").When("DoorEnter", AnimatorConditionMode.If);
        c.AddTransition(null, "DoorLeavePrepare").When("DoorLeavePrepare", AnimatorConditionMode.If);
        c.AddTransition(null, "DoorLeave").When("DoorLeave", AnimatorConditionMode.If);
        c.AddTransition(null, "Idle").When("DoorLeaveStep", AnimatorConditionMode.If);
        return c;
    }

    static void Flask(Transform parent, string name, StoryEvent storyEvent, FlaskController.FlaskType type, int max, int level)
    {
        InventoryItemFlask flask = Child(parent, name).AddComponent<InventoryItemFlask>();
        flask.itemCharacter = Character(name, storyEvent);
        flask.flaskType = type;
        // Count starts equal to max, so each flask is full.
        flask.startingState = new InventoryItem.ItemState { itemMax = max, itemCount = max, level = level };
    }

    /// <summary>The money token left where the player died: shot, it gives the money back.</summary>
    static MoneyDrop MoneyTokenPrefab(Transform prefabs)
    {
        GameObject go = Child(prefabs, "MoneyToken");
        // On the enemy layer with a trigger collider and one point of health.
        go.layer = EnemyLayer;
        go.AddComponent<CircleCollider2D>().isTrigger = true;
        HealthContainer health = go.AddComponent<HealthContainer>();
        health.initialMaxHealth = 1;
        health.initialHealth = 1;
        return go.AddComponent<MoneyDrop>();
    }

    // ---- the map ----
    /// <summary>
    /// The map (actions 11/13, once PU_Map is unlocked): a Map under a ScrollRect, with one MapRoom per room scene;
    /// the canvas fades in and out with the MapManager's Switchable.
    /// </summary>
    static MapManager GameMap()
    {
        Transform canvas = Canvas("MapCanvas");
        CanvasGroup group = canvas.gameObject.AddComponent<CanvasGroup>();
        MapManager manager = canvas.gameObject.AddComponent<MapManager>();
        // The Switchable is read back from the canvas, not added here.
        Switchable switchable = canvas.GetComponent<Switchable>();
        // The map starts at alpha 0 and shows only while its Switchable is on.
        ShowAsAlpha(switchable, group);

        ScrollRect scroll = UI<ScrollRect>(canvas, "View");
        scroll.viewport = UI<RectTransform>(scroll.transform, "Viewport");
        manager.scrollRect = scroll;
        MapAlignToCamera align = scroll.gameObject.AddComponent<MapAlignToCamera>();
        // The viewport is the centre the map aligns to the camera by.
        align.viewCenter = scroll.viewport;
        align.cameraCanvasGroupFeedback = UI<CanvasGroup>(scroll.transform, "CameraIcon");

        Map map = UI<Map>(canvas, "Map");
        map.mapContent = UI<RectTransform>(map.transform, "Content");
        map.changeOrderContainer = UI<RectTransform>(map.mapContent, "Rooms");
        map.playerPositionIndicator = UI<Image>(map.mapContent, "PlayerIndicator").rectTransform;
        map.playerDeathIndicator = UI<Image>(map.mapContent, "DeathIndicator").rectTransform;
        // Dark foreground on a light background; the highlighted room is white.
        map.mapFGColor = new Color(0.2f, 0.2f, 0.2f);
        map.mapBGColor = new Color(0.8f, 0.8f, 0.7f);
        map.roomHightlghtColor = Color.white;
        // Rooms are 100 wide and 120 apart, leaving 20-unit gaps; Room1 is the first room and
        // starts the main theme, Room2 keeps the music, Room3 plays nothing.
        map.initialRoom = MapRoom(map.changeOrderContainer, "Room1", new Vector2(0f, 0f), MusicID.MainTheme, "Map.Area.Village");
        MapRoom(map.changeOrderContainer, "Room2", new Vector2(120f, 0f), MusicID.NoChange, "Map.Area.Village");
        MapRoom(map.changeOrderContainer, "Room3", new Vector2(240f, 0f), MusicID.Nothing, "Map.Area.End");
        return manager;
    }

    /// <summary>A room on the map: its main scene, music and area; the room name is "Map." + the scene.</summary>
    static MapRoom MapRoom(Transform parent, string scene, Vector2 position, MusicID music, string areaID)
    {
        Image image = UI<Image>(parent, scene);
        // Each room is a 100 by 60 image at its given position.
        image.rectTransform.sizeDelta = new Vector2(100f, 60f);
        image.rectTransform.localPosition = position;
        MapRoom room = image.gameObject.AddComponent<MapRoom>();
        room.roomMusicID = music;
        // The scene and area id go into private fields by name.
        Set(room, "_mainScene", scene);
        Set(room, "areaNameID", areaID);
        return room;
    }

    // ---- the camp menu ----
    /// <summary>
    /// The camp menu (opened by resting at a camp): a main page with the teleport and base camp buttons, and the
    /// teleport page listing the discovered camps (click one, or SleepButton for the one shown); action 36 goes back,
    /// 35 leaves.
    /// </summary>
    static CampMenuManager GameCampMenu(Transform prefabs)
    {
        Transform canvas = Canvas("CampMenu");
        CampMenuManager manager = canvas.gameObject.AddComponent<CampMenuManager>();
        // The rest and back labels are given as text ids.
        manager.buttonSleepNameID = "UI.Menu.Command.Rest";
        manager.buttonBackNameID = "UI.Menu.Command.Back";

        Switchable menu = UI<Switchable>(canvas, "Menu");
        // Switching the menu off calls the manager's DisableObject.
        menu.eventOff.AddListener(manager.DisableObject);
        manager.campMenu = menu;
        manager.backButtonText = Label(menu.transform, "BackText", "");

        Switchable main = ShownWhenOn(UI<RectTransform>(menu.transform, "Main"));
        manager.mainMenu = main;
        Switchable teleportPage = ShownWhenOn(UI<RectTransform>(menu.transform, "Teleport"));
        // Only the teleport page is listed here; CampGlossary later appends the glossary page to a
        // copy of this array.
        manager.otherMenus = new[] { teleportPage };

        ChangeMenuButton toTeleport = Button(main.transform, "TeleportButton", "Teleport").gameObject.AddComponent<ChangeMenuButton>();
        toTeleport.menuToOpen = teleportPage;
        // Opening the teleport page turns the main page off.
        toTeleport.turnsOffMainMenu = true;
        SetBaseCampButton baseCamp = Button(main.transform, "BaseCampButton", "").gameObject.AddComponent<SetBaseCampButton>();
        baseCamp.setCheckpointText = "UI.Camp.SetAsBase";
        baseCamp.checkpointSetText = "UI.Camp.IsBase";

        TeleportList list = teleportPage.gameObject.AddComponent<TeleportList>();
        // Both prefabs live under the inactive holder, and the list builds under the teleport
        // page.
        list.verticalScrollSnapParent = teleportPage.transform;
        list.verticalScrollPrefab = TeleportScrollPrefab(prefabs);
        list.teleportPagePrefab = TeleportPagePrefab(prefabs, list);
        // The SleepButton and each page's own click both call list.Sleep.
        Button(teleportPage.transform, "SleepButton", "Sleep").onClick.AddListener(list.Sleep);
        WeaponsPage(manager, prefabs);
        // The menu starts inactive, after all its parts are built.
        menu.gameObject.SetActive(false);
        return manager;
    }

    static VerticalScrollSnap TeleportScrollPrefab(Transform prefabs)
    {
        VerticalScrollSnap snap = UI<VerticalScrollSnap>(prefabs, "Camps");
        // Pages are the snap's screens container.
        snap._screensContainer = UI<RectTransform>(snap.transform, "Pages");
        snap.gameObject.SetActive(false);
        return snap;
    }

    /// <summary>
    /// A page of the teleport list: the camp's room name; clicking it picks it and sleeps there. The page's SleepButton
    /// sleeps at the page shown (at first the camp discovered last).
    /// </summary>
    static TeleportPage TeleportPagePrefab(Transform prefabs, TeleportList list)
    {
        TeleportPage page = UI<TeleportPage>(prefabs, "Camp");
        page.textLocation = Label(page.transform, "Text", "");
        // Makes each camp page clickable.
        page.gameObject.AddComponent<Button>().onClick.AddListener(list.Sleep);
        page.gameObject.SetActive(false);
        return page;
    }

    // ---- the pause menu ----
    /// <summary>The pause menu: shown while paused (GameManagerProxy), with resume and the ways back to the title.</summary>
    static GameObject GamePauseMenu()
    {
        Transform canvas = Canvas("PauseMenu");
        canvas.gameObject.AddComponent<PersistentObject>();
        GameManagerProxy proxy = canvas.gameObject.AddComponent<GameManagerProxy>();
        GameObject panel = UI<RectTransform>(canvas, "Panel").gameObject;
        Label(panel.transform, "Title", "Paused");
        Button(panel.transform, "ResumeButton", "Resume").onClick.AddListener(proxy.Unpause);
        Button(panel.transform, "MenuButton", "Leave to menu").onClick.AddListener(proxy.LeaveToMenu);
        Button(panel.transform, "TitleButton", "Leave to title").onClick.AddListener(proxy.LeaveToTitleScreen);
        // The panel follows the proxy's pause events and starts hidden.
        proxy.OnPaused.AddListener(() => panel.SetActive(true));
        proxy.OnUnpaused.AddListener(() => panel.SetActive(false));
        panel.SetActive(false);
        return canvas.gameObject;
    }

    /// <summary>The dialogue panel: one box per side (speaker name and line), hidden until a dialogue plays.</summary>
    static DialoguePanel GameDialoguePanel()
    {
        Transform canvas = Canvas("DialoguePanel");
        canvas.gameObject.AddComponent<PersistentObject>();
        DialoguePanel panel = canvas.gameObject.AddComponent<DialoguePanel>();
        // The box with no portrait side is separate from the left and right boxes.
        panel.noImageBox = DialogueBox(canvas, "NoImageBox");
        panel.leftBox = DialogueBox(canvas, "LeftBox");
        panel.rightBox = DialogueBox(canvas, "RightBox");
        return panel;
    }

    static DialogueBox DialogueBox(Transform parent, string name)
    {
        DialogueBox box = UI<DialogueBox>(parent, name);
        box.nameText = Label(box.transform, "Name", "");
        box.lineText = Label(box.transform, "Line", "");
        box.portrait = UI<Image>(box.transform, "Portrait");
        // Each box starts inactive.
        box.gameObject.SetActive(false);
        return box;
    }

    // ---- small blocks of the game's scenes ----
    public static GameObject Child(Transform parent, string name, Vector3 localPosition = default(Vector3))
    {
        GameObject go = new GameObject(name);
        // SetParent(parent, false) makes the position relative to the parent, so localPosition
        // places it; omitted, it sits at the parent's origin.
        go.transform.SetParent(parent, false);
        go.transform.localPosition = localPosition;
        return go;
    }

    public static AudioClip Clip(string name, float seconds)
    {
        // Mono at 44100 samples per second, truncated: 0.5 s gives 22050 samples and 90 s gives
        // 3969000.
        return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }

    public static DialogueCharacter Character(string name, StoryEvent storyEvent)
    {
        // Each call makes a new instance, so two calls with the same name give two distinct
        // characters.
        DialogueCharacter character = ScriptableObject.CreateInstance<DialogueCharacter>();
        character.name = name;
        character.storyEvent = storyEvent;
        return character;
    }

    /// <summary>A Switchable shown through a CanvasGroup's alpha (1 on, 0 off), as its fade animation would leave it.</summary>
    public static Switchable FadeSwitchable(Component target)
    {
        CanvasGroup group = target.gameObject.AddComponent<CanvasGroup>();
        Switchable switchable = target.gameObject.AddComponent<Switchable>();
        ShowAsAlpha(switchable, group);
        return switchable;
    }

    public static void ShowAsAlpha(Switchable switchable, CanvasGroup group)
    {
        // Alpha starts at 0, so the target is hidden until the first eventOn.
        group.alpha = 0f;
        switchable.eventOn.AddListener(() => group.alpha = 1f);
        switchable.eventOff.AddListener(() => group.alpha = 0f);
    }

    /// <summary>A Switchable whose object is active only while on (a menu page), starting off.</summary>
    public static Switchable ShownWhenOn(Component target)
    {
        GameObject go = target.gameObject;
        Switchable switchable = go.AddComponent<Switchable>();
        switchable.eventOn.AddListener(() => go.SetActive(true));
        switchable.eventOff.AddListener(() => go.SetActive(false));
        // Starts inactive until the Switchable is switched on.
        go.SetActive(false);
        return switchable;
    }
}
