using Dandara.Inventory;
using DialogueSystem;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the player's jobs need of the scenes, as the scene files held it: the player's gun, weapons, flask
/// feedbacks and timed parry; the HUD pieces (health pips, ammo, money, weapon, boss bar); the dialogue panel's
/// continue input; the powerups of the chests; the money pool; the camp menu's weapon page; and in Room1 the
/// places a player meets: a ledge that takes landings on its top only, a reactive platform, thorns, an elder to
/// talk to, two chests, a lookout that zooms and the Sentinel, a boss that drops money.
/// Room1 layout (floor top y=0, ceiling y=Height, walls x=±HalfWidth): Elder on the floor at x=-6, Ledge at
/// (-8.5,5), Thorns low on the left wall, ShieldChest on the floor at x=6, StoneChest on the ceiling at x=6, Swing
/// at (8.5,5), Lookout on the ceiling at x=-6, Sentinel floating over the camp at (0,4).
/// </summary>
public static partial class Scenes
{
    // ---- the player ----
    /// <summary>
    /// The player's arms and feedbacks: the jump cone data the input modes apply; the aim and landing markers; the
    /// gun's bullet, rate and recoil; the weapons (the stones of dreams and intention, each with its secondary
    /// shot); the flask feedbacks; and a ParryController with its own feedback animator for the timed parry.
    /// </summary>
    public static void PlayerGear(PlayerController player, Transform prefabs)
    {
        GameObject go = player.gameObject;
        Jumper jumper = go.GetComponent<Jumper>();
        var cone = new PlayerController.SearchConeData { whenNoAimData = jumper.whenNoTarget, whenHasAimData = jumper.whenHasTarget };
        player.jumperHelperDataIfDragging = cone;
        player.jumperHelperDataIfGamepad = cone;
        JumperFeedback marks = go.AddComponent<JumperFeedback>();
        marks.jumpPlaceFeedback = Child(go.transform, "LandingMarker").transform;
        marks.aimPositionFeedback = Child(go.transform, "AimMarker").transform;

        AmmoGun gun = player.Gun;
        gun.projectile = Bullet(prefabs, "Bullet", 1, 15f);
        gun.timeBetweenShots = 0.25f;
        gun.recoilForce = 4f;
        player.Weapons.availableWeaponSet.weapons.Add(new PlayerWeapons.Weapon
        {
            character = WeaponCharacter("Dreams", StoryEvent.PU_Stone_Dreams),
            secondaryProjectile = Bullet(prefabs, "DreamShot", 3, 20f),
            secondaryShotCost = 2f
        });
        player.Weapons.availableWeaponSet.weapons.Add(new PlayerWeapons.Weapon
        {
            character = WeaponCharacter("Intention", StoryEvent.PU_Stone_Intention),
            secondaryProjectile = Bullet(prefabs, "IntentionShot", 2, 25f),
            secondaryShotCost = 3f
        });

        FlaskController flask = go.GetComponent<FlaskController>();
        flask.feedbacksOfFlasks = new[]
        {
            new FlaskController.FlaskFeedback { type = FlaskController.FlaskType.HealthFlask, animationTrigger = "TakePotionHealth", vfxs = NoEffects(), sfx = new SoundEffect() },
            new FlaskController.FlaskFeedback { type = FlaskController.FlaskType.ManaFlask, animationTrigger = "TakePotionMana", vfxs = NoEffects(), sfx = new SoundEffect() },
        };

        ParryController parry = go.AddComponent<ParryController>();
        parry.timeToParry = 0.1f;
        parry.timeToButtonParry = 0.1f;
        parry.timeDuringParry = 0.4f;
        parry.timeAfterParry = 0.3f;
        parry.timeAfterError = 0.5f;
        var look = new RuntimeAnimatorController("Parry");
        look.AddParameter("Force", AnimatorControllerParameterType.Float);
        look.AddParameter("Ready", AnimatorControllerParameterType.Bool);
        foreach (string trigger in new[] { "Parry", "Yes", "No", "Return" })
            look.AddParameter(trigger, AnimatorControllerParameterType.Trigger);
        look.AddState("Idle", 1f, true);
        parry.animator = Child(go.transform, "Parry", new Vector3(0f, 0.9f, 0f)).AddComponent<Animator>();
        parry.animator.runtimeAnimatorController = look;
    }

    /// <summary>An effect spawner with nothing to spawn, as the inspector leaves a new one.</summary>
    static InstantiatePrefabsHelper NoEffects()
    {
        return new InstantiatePrefabsHelper { prefabsToInstantiate = new GameObject[0] };
    }

    /// <summary>A weapon's character: its translated name and info, its story event and its icons (the button shows the second).</summary>
    static DialogueCharacter WeaponCharacter(string name, StoryEvent storyEvent)
    {
        DialogueCharacter character = Character(name, storyEvent);
        character.nameID = "Weapon." + name;
        character.infoID = "Weapon." + name + ".Info";
        character.sprites = new[] { new Sprite(name + "Mini"), new Sprite(name + "Normal") };
        return character;
    }

    /// <summary>A shot of the player's gun: a small trigger that hurts enemies and stops on enemies, platforms and walls.</summary>
    static Projectile Bullet(Transform prefabs, string name, int damage, float speed)
    {
        GameObject go = Child(prefabs, name);
        Rigidbody2D body = go.AddComponent<Rigidbody2D>();
        body.bodyType = RigidbodyType2D.Kinematic;
        body.gravityScale = 0f;
        go.AddComponent<CircleCollider2D>().radius = 0.2f;
        go.GetComponent<CircleCollider2D>().isTrigger = true;
        HealthChanger changer = go.AddComponent<HealthChanger>();
        changer.effectAmount = damage;
        changer.affectAlly = false;
        changer.affectEnemy = true;
        changer.autoDestroyWhenCollide = (1 << EnemyLayer) | (1 << PlatformLayer) | (1 << WallLayer);
        changer.onlyDeactivateInsteadOfDestroy = false;
        Projectile projectile = go.AddComponent<Projectile>();
        projectile.speed = speed;
        projectile.lifeTime = 2f;
        return projectile;
    }

    /// <summary>The powerups the chests give: the shield and the stones of the weapons, once each.</summary>
    public static void PlayerPowerups(PowerupManager powerups)
    {
        powerups.powerups.Add(new Powerup { storyEvent = StoryEvent.PU_Shield, character = Character("Shield", StoryEvent.PU_Shield), maxCount = 1 });
        powerups.powerups.Add(new Powerup { storyEvent = StoryEvent.PU_Stone_Dreams, character = Character("Dreams", StoryEvent.PU_Stone_Dreams), maxCount = 1 });
        powerups.powerups.Add(new Powerup { storyEvent = StoryEvent.PU_Stone_Intention, character = Character("Intention", StoryEvent.PU_Stone_Intention), maxCount = 1 });
    }

    /// <summary>
    /// The money pool: coins of 1 and 5 that fall and are picked up by touching the player; and the sparkle the
    /// effects manager plays where money is picked up.
    /// </summary>
    public static GameObject[] PlayerMoney(Transform prefabs, VFXManager vfx)
    {
        var effects = new System.Collections.Generic.List<VFXManager.VFXStruct>(vfx.prefabsSetup ?? new VFXManager.VFXStruct[0]);
        effects.Add(new VFXManager.VFXStruct { type = VFXManager.VFXType.GetMoney, prefab = Child(prefabs, "MoneySparkle").AddComponent<DoEvent>() });
        vfx.prefabsSetup = effects.ToArray();

        ObjectPoolingManager pool = new GameObject("ObjectPoolingManager").AddComponent<ObjectPoolingManager>();
        MoneyManager money = new GameObject("MoneyManager").AddComponent<MoneyManager>();
        money.spawnForce = 0.5f;
        money.spawnMaxRotation = 90f;
        money.orderedMoneyPrefabs.Add(Coin(prefabs, "Coin1", 1));
        money.orderedMoneyPrefabs.Add(Coin(prefabs, "Coin5", 5));
        return new[] { pool.gameObject, money.gameObject };
    }

    static MoneyPickup Coin(Transform prefabs, string name, int value)
    {
        GameObject go = Child(prefabs, name);
        Rigidbody2D body = go.AddComponent<Rigidbody2D>();
        body.bodyType = RigidbodyType2D.Dynamic;
        body.gravityScale = 1f;
        go.AddComponent<CircleCollider2D>().radius = 0.25f;
        MoneyPickup pickup = go.AddComponent<MoneyPickup>();
        pickup.value = value;
        return pickup;
    }

    /// <summary>The screen effects' dramatic zoom: interacting with a chest or a lookout zooms the camera onto it.</summary>
    public static ScreenFXManager DramaticZoomSettings()
    {
        ScreenFXManager fx = new GameObject("ScreenFXManager").AddComponent<ScreenFXManager>();
        fx.dramaticZoomTypes = new[]
        {
            new ScreenFXManager.DramaticZoomStyleParameter
            {
                kind = ScreenFXManager.DramaticZoomStyle.Interact,
                parameter = new CameraDramaticZoom.ZoomParameters { sizeMultiplier = 0.5f, zoomInDuration = 0.3f, zoomOutDuration = 0.3f }
            }
        };
        return fx;
    }

    // ---- the HUD ----
    /// <summary>
    /// The HUD pieces under the HUD's panel: one health pip per point of max health (lit pips show alpha 1), the
    /// ammo bar, the money counter with its gain popup, the equipped weapon with its ammo bar, and the boss bar.
    /// </summary>
    public static void PlayerHud(HUDManager hud)
    {
        Transform panel = hud.HUDSwitchable.transform;
        Transform prefabs = UI<RectTransform>(hud.transform, "HudPrefabs");
        prefabs.gameObject.SetActive(false);

        HUDHealth health = UI<HUDHealth>(panel, "Health");
        Image pip = UI<Image>(prefabs, "Pip");
        pip.gameObject.AddComponent<CanvasGroup>();
        CanvasGroupFade pipFade = pip.gameObject.AddComponent<CanvasGroupFade>();
        Switchable pipSwitch = pip.gameObject.AddComponent<Switchable>();
        pipSwitch.eventOn.AddListener(pipFade.TurnOnImmediate);
        pipSwitch.eventOff.AddListener(pipFade.TurnOffImmediate);
        health.healthImgPrefab = pipSwitch;

        HUDAmmo ammo = UI<HUDAmmo>(panel, "Ammo");
        ammo.pixelsPerAmmo = 4f;
        ammo.border = UI<Image>(ammo.transform, "Border");
        ammo.fill = UI<Image>(ammo.transform, "Fill");

        HUDScore score = UI<HUDScore>(panel, "Money");
        score.score = Label(score.transform, "Score", "0");
        score.adder = Label(score.transform, "Adder", "");
        score.scoreVelocityPerSecond = 20f;
        score.maxShowDuration = 1f;
        score.timeShowingAdderOut = 1f;
        score.gameObject.AddComponent<HUDMoney>();

        HUDWeaponInformation weapon = UI<HUDWeaponInformation>(panel, "Weapon");
        weapon.img = UI<Image>(weapon.transform, "Icon");
        weapon.title = Label(weapon.transform, "Title", "");
        weapon.info = Label(weapon.transform, "Info", "");
        weapon.whichIcon = DialogueCharacter.IconStyle.Normal;
        weapon.ammoFill = FillBar(weapon.transform, "AmmoBar", true);

        HUDBossInfo boss = UI<HUDBossInfo>(hud.transform, "BossBar");
        boss.gameObject.AddComponent<CanvasGroup>();
        CanvasGroupFade bossFade = boss.gameObject.AddComponent<CanvasGroupFade>();
        boss.eventOn.AddListener(bossFade.TurnOnImmediate);
        boss.eventOff.AddListener(bossFade.TurnOffImmediate);
        boss.fillBar = FillBar(boss.transform, "Bar", false);
        hud.bossHealthInfo = boss;
    }

    /// <summary>A fill bar: its Fill shows the rate; the border's height holds 100 units at the start.</summary>
    static HUDFillBar FillBar(Transform parent, string name, bool withCost)
    {
        HUDFillBar bar = UI<HUDFillBar>(parent, name);
        bar.inverted = false;
        bar.startRate = 1f;
        bar.fillImg = UI<Image>(bar.transform, "Fill");
        bar.borderArea = UI<RectTransform>(bar.transform, "Border");
        bar.borderArea.sizeDelta = new Vector2(20f, 200f);
        if (withCost)
        {
            bar.costObject = UI<RectTransform>(bar.transform, "Cost");
            bar.minumumCostToAppear = 1f;
        }
        return bar;
    }

    /// <summary>While a dialogue plays, the panel's continue input locks the player and turns action 37 into the next line.</summary>
    public static void DialogueContinue(DialoguePanel panel)
    {
        panel.gameObject.AddComponent<GeneralDialogueController>().enabled = false;
    }

    /// <summary>The camp menu's weapon page: a button per unlocked weapon; clicking one equips it.</summary>
    public static void WeaponsPage(CampMenuManager manager, Transform prefabs)
    {
        Switchable page = ShownWhenOn(UI<RectTransform>(manager.campMenu.transform, "Weapons"));
        var others = new System.Collections.Generic.List<Switchable>(manager.otherMenus);
        others.Add(page);
        manager.otherMenus = others.ToArray();
        ChangeMenuButton open = Button(manager.mainMenu.transform, "WeaponsButton", "Weapons").gameObject.AddComponent<ChangeMenuButton>();
        open.menuToOpen = page;
        open.turnsOffMainMenu = true;

        WeaponSelectButton button = Button(prefabs, "WeaponButton", "").gameObject.AddComponent<WeaponSelectButton>();
        button.img = button.GetComponent<Image>();
        button.nameText = button.transform.Find("Text").GetComponent<Text>();
        page.gameObject.AddComponent<WeaponSelectionContainer>().buttonPrefab = button;
    }

    // ---- Room1 ----
    /// <summary>What the player meets in Room1 (see the class summary for the layout).</summary>
    public static void PlayerPlaces(Transform room)
    {
        // A ledge whose PlatformCollider takes landings on its top only: aimed at from below it gives no target.
        Platform ledge = Surface(room, "Ledge", new Vector2(-HalfWidth + 1.5f, 5f), new Vector2(3f, 1f));
        PlatformCollider top = ledge.gameObject.AddComponent<PlatformCollider>();
        top.landingNormal = Vector2.up;
        top.maxAngle = 45f;

        // A reactive platform: its body feels the take-off and landing pushes of the jumps.
        Platform swing = Surface(room, "Swing", new Vector2(HalfWidth - 1.5f, 5f), new Vector2(3f, 1f));
        Rigidbody2D body = swing.gameObject.AddComponent<Rigidbody2D>();
        body.bodyType = RigidbodyType2D.Kinematic;
        ReactivePlatformEvents reactive = swing.gameObject.AddComponent<ReactivePlatformEvents>();
        reactive.minimumForceToFeelAnything = 1f;
        swing.gameObject.AddComponent<PlatformEvents>();

        // Thorns low on the left wall: a hit knocks the player off.
        GameObject thorns = Spot(room, "Thorns", new Vector2(-HalfWidth, 2f), -90f);
        BoxCollider2D thornsBox = thorns.AddComponent<BoxCollider2D>();
        thornsBox.isTrigger = true;
        thornsBox.size = new Vector2(2f, 0.6f);
        thornsBox.offset = new Vector2(0f, 0.3f);
        thorns.AddComponent<HealthChanger>().effectAmount = 1;

        // The elder: touching shows it is there, interacting plays its two lines.
        GameObject elder = InteractSpot(room, "Elder", new Vector2(-6f, 0f), 0f);
        DialogueController talk = elder.AddComponent<DialogueController>();
        DialogueCharacter elderCharacter = Character("Elder", StoryEvent.None);
        elderCharacter.nameID = "Character.Elder";
        Dialogue greeting = new Dialogue();
        greeting.lines.Add(new DialogueLine { textID = "Dialogue.Greeting.1", character = elderCharacter, side = DialogueSide.LeftSide });
        greeting.lines.Add(new DialogueLine { textID = "Dialogue.Greeting.2", character = elderCharacter, side = DialogueSide.LeftSide });
        talk.dialogues.Add(greeting);
        elder.AddComponent<DialogueInteractable>();

        Chest(room, "ShieldChest", new Vector2(6f, 0f), 0f, StoryEvent.PU_Shield, "Powerup.Shield");
        Chest(room, "StoneChest", new Vector2(6f, Height), 180f, StoryEvent.PU_Stone_Dreams, "Powerup.Dreams");

        // A lookout on the ceiling: interacting zooms the camera onto the Sentinel for a moment.
        GameObject lookout = InteractSpot(room, "Lookout", new Vector2(-6f, Height), 180f);
        DramaticZoomController lookoutZoom = lookout.AddComponent<DramaticZoomController>();
        lookoutZoom.zoomStyle = ScreenFXManager.DramaticZoomStyle.Interact;
        lookoutZoom.timeAfterZoom = 0.5f;
        lookoutZoom.timeAfterExecutingFunction = 1f;
        lookout.AddComponent<ZoomInteractable>();

        // The Sentinel: a boss whose name and bar show in the HUD; shot down, it drops money over the camp.
        GameObject sentinel = Child(room, "Sentinel", new Vector3(0f, 4f, 0f));
        sentinel.layer = EnemyLayer;
        sentinel.AddComponent<CircleCollider2D>().radius = 0.6f;
        sentinel.GetComponent<CircleCollider2D>().isTrigger = true;
        BossHealthContainer boss = sentinel.AddComponent<BossHealthContainer>();
        boss.initialMaxHealth = 4;
        boss.initialHealth = 4;
        boss.showBossBarOnStart = true;
        boss.bossCharacter = Character("Sentinel", StoryEvent.None);
        boss.bossCharacter.nameID = "Character.Sentinel";
        boss.bossCharacter.infoID = "Character.Sentinel.Info";
        sentinel.AddComponent<MoneyDrop>().amount = 12;
        lookoutZoom.zoomInto = sentinel.transform;
    }

    /// <summary>A spot on the interactable layer with a 2x2 trigger standing on its surface.</summary>
    static GameObject InteractSpot(Transform room, string name, Vector2 position, float angle)
    {
        GameObject go = Spot(room, name, position, angle);
        go.layer = InteractableLayer;
        BoxCollider2D trigger = go.AddComponent<BoxCollider2D>();
        trigger.isTrigger = true;
        trigger.size = new Vector2(2f, 2f);
        trigger.offset = new Vector2(0f, 1f);
        return go;
    }

    /// <summary>A chest that gives its powerup once, shown during a zoom, then says so in the HUD's small text.</summary>
    static ZoomAndFunctionChest Chest(Transform room, string name, Vector2 position, float angle, StoryEvent powerup, string textID)
    {
        GameObject go = InteractSpot(room, name, position, angle);
        var look = new RuntimeAnimatorController("Chest");
        look.AddParameter("On", AnimatorControllerParameterType.Bool);
        look.AddState("Closed", 1f, true);
        look.AddState("Opened", 1f, true);
        look.AddTransition("Closed", "Opened").When("On", AnimatorConditionMode.IfNot);
        look.AddTransition("Opened", "Closed").When("On", AnimatorConditionMode.If);
        go.AddComponent<Animator>().runtimeAnimatorController = look;
        DramaticZoomController zoom = go.AddComponent<DramaticZoomController>();
        zoom.zoomInto = go.transform;
        zoom.zoomStyle = ScreenFXManager.DramaticZoomStyle.Interact;
        zoom.timeAfterZoom = 0.5f;
        zoom.timeAfterExecutingFunction = 1f;
        ZoomAndFunctionChest chest = go.AddComponent<ZoomAndFunctionChest>();
        chest.savingStoryEvent = powerup;
        Set(chest, "_uniqueSceneID", name);
        HUDManagerProxy say = go.AddComponent<HUDManagerProxy>();
        say.smallTextID = textID;
        chest.toDo.AddListener(say.ShowSmallText);
        return chest;
    }
}
