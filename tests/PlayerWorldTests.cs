/*
 * Drives the player through the start room with simulated input and frame steps. It checks the
 * elder's dialogue, a chest and a lookout, the camp weapon menu, money pickups and death drops,
 * and the HUD. Every fact calls Arrive first, places the player by jumping or teleporting, presses
 * or holds actions, and advances time with EngineLoop.Step or Run. It then reads scene objects by
 * path and requires that the engine loop logged no errors. Teleports that come before a press are
 * followed by a Step so the touched interactable has changed by the time the input arrives.
 */
using System.Linq;
using DialogueSystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using A = RewiredConsts.Action;

/// <summary>Interaction and dialogue, chests, weapon selection, money and the HUD, in the start's Room1.</summary>
public class PlayerWorldTests : PlayerTest
{
    /// <summary>
    /// Returns the string of the Text component at a scene path, so the HUD and dialogue checks
    /// below compare exact strings.
    /// </summary>
    static string TextAt(string path)
    {
        return At<Text>(path).text;
    }

    [Fact]
    public void TalkingToTheElderPlaysItsLinesInThePanelWhileThePlayerWaits()
    {
        Arrive();
        // Jumping up to y 10 and back down to y 0 at x -6 leaves the player touching the elder,
        // which the next assertion checks through the player's current interactable.
        JumpTo(-6f, 10f);
        JumpTo(-6f, 0f);
        DialogueController talk = At<DialogueController>("Room1/Elder");
        Assert.Same(talk.GetComponent<DialogueInteractable>(), player.GetInteractable());

        // Interacting starts the talk and locks the player, and the HUD panel sits at alpha 0
        // while that lock holds; it is back at 1 once the talk ends.
        Press(A.INTERACT);
        Assert.True(talk.IsPlaying);
        Assert.True(player.IsLocked());
        Assert.Equal(0f, At<CanvasGroup>("HUD/Panel").alpha);
        Assert.Equal("Elder", TextAt("DialoguePanel/LeftBox/Name"));
        // Right after the press the first line is only partly shown: it starts with "We" but is
        // not yet the whole line.
        Assert.StartsWith("We", TextAt("DialoguePanel/LeftBox/Line"));
        Assert.NotEqual("Welcome, traveller.", TextAt("DialoguePanel/LeftBox/Line"));
        // The first CONTINUE completes the partly shown line instead of advancing to the next one.
        Press(A.CONTINUE);
        Assert.Equal("Welcome, traveller.", TextAt("DialoguePanel/LeftBox/Line"));
        // The second CONTINUE moves on, and the one-second run lets the next line be shown in full
        // before it is compared.
        Press(A.CONTINUE);
        EngineLoop.Run(1f);
        Assert.Equal("Rest here before you go on.", TextAt("DialoguePanel/LeftBox/Line"));
        // CONTINUE on the last fully shown line ends the talk, removes the left box and releases
        // the lock.
        Press(A.CONTINUE);
        Assert.False(talk.IsPlaying);
        Assert.Null(GameConsole.FindPath("DialoguePanel/LeftBox"));
        Assert.False(player.IsLocked());
        Assert.Equal(1f, At<CanvasGroup>("HUD/Panel").alpha);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ATapOnTheTouchOverlaysRightAreaTalksToTheElder()
    {
        Arrive();
        JumpTo(-6f, 10f);
        JumpTo(-6f, 0f);
        // A click on the touch overlay's right area acts as the interact input and starts the same
        // dialogue.
        Click("InputModeManager/TouchScreenController/RightArea");
        Assert.True(At<DialogueController>("Room1/Elder").IsPlaying);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void AChestGivesItsPowerupOnceDuringAZoomLeavingUntouchFinishesATalkAndInteractablesFireTheirEvents()
    {
        Arrive();
        PowerupManager powerups = PersistentSingleton<PowerupManager>.instance;
        ShieldController shield = player.GetComponent<ShieldController>();
        // The chest sits at (6, 0); one Step after the teleport the player reports it as the
        // touched interactable.
        jumper.Teleport(new Vector3(6f, 0f), Quaternion.identity);
        EngineLoop.Step();
        Assert.Equal("ShieldChest", player.GetInteractable().transform.name);
        Assert.False(shield.enabled);

        // Opening the chest locks the player and enables the shield at once; within 0.6 s the
        // camera is within 0.5 units of the chest and the small HUD text names the find.
        Press(A.INTERACT);
        Assert.True(player.IsLocked());
        Assert.True(shield.enabled);
        EngineLoop.Run(0.6f);
        Near(new Vector2(6f, 0f), Camera.main.transform.position, 0.5f);
        Assert.Equal("You found the shield", TextAt("HUD/SmallText"));
        // After one more second the lock is released and the player level is 2.
        EngineLoop.Run(1f);
        Assert.False(player.IsLocked());
        Assert.Equal(2, powerups.GetCurrentPlayerLevel());
        // Moving away and back re-touches the chest; interacting again neither locks the player
        // nor raises the level above 2, so the powerup is given once.
        jumper.Teleport(Vector3.zero, Quaternion.identity);
        EngineLoop.Step();
        jumper.Teleport(new Vector3(6f, 0f), Quaternion.identity);
        EngineLoop.Step();
        Press(A.INTERACT);
        Assert.False(player.IsLocked());
        Assert.Equal(2, powerups.GetCurrentPlayerLevel());

        // Leaving the elder's spot (its untouch) ends the talk.
        jumper.Teleport(new Vector3(-6f, 0f), Quaternion.identity);
        EngineLoop.Step();
        Press(A.INTERACT);
        DialogueController talk = At<DialogueController>("Room1/Elder");
        Assert.True(talk.IsPlaying);
        // With the player still standing at the elder, calling UntouchedFeedback directly is
        // enough to stop playback and free the player.
        talk.GetComponent<DialogueInteractable>().UntouchedFeedback();
        Assert.False(talk.IsPlaying);
        Assert.False(player.IsLocked());

        ZoomInteractable lookout = At<ZoomInteractable>("Room1/Lookout");
        // The listeners record the order in which the lookout raises its four events.
        var events = new System.Collections.Generic.List<string>();
        lookout.onTouched.AddListener(() => events.Add("touched"));
        lookout.onInteract.AddListener(() => events.Add("interact"));
        lookout.onInteractAnimationEnded.AddListener(() => events.Add("ended"));
        lookout.onUntouched.AddListener(() => events.Add("untouched"));
        // The lookout is reached at (-6, 10) with the player turned 180 degrees about z; the zoom
        // brings the camera near (0, 4) within 0.6 s, and the extra second lets it finish.
        jumper.Teleport(new Vector3(-6f, 10f), Quaternion.Euler(0f, 0f, 180f));
        EngineLoop.Step();
        Press(A.INTERACT);
        EngineLoop.Run(0.6f);
        Near(new Vector2(0f, 4f), Camera.main.transform.position, 0.5f);
        EngineLoop.Run(1f);
        // The zoom's lock lets go of the lookout before its function runs.
        Assert.Equal(new[] { "touched", "interact", "untouched", "ended" }, events);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void TheCampMenuListsTheUnlockedWeaponsOnceEachAndAClickEquipsShowsAndSavesOne()
    {
        Arrive();
        // With one stone unlocked, the weapon list has exactly one button.
        PersistentSingleton<StoryManager>.instance.UnlockEvent(StoryEvent.PU_Stone_Dreams);
        // Interacting at the arrival spot and waiting 5 s comes before the camp menu's weapons
        // button is clicked.
        Press(A.INTERACT);
        EngineLoop.Run(5f);
        Click("CampMenu/Menu/Main/WeaponsButton");
        Assert.Single(Object.FindObjectsOfType<WeaponSelectButton>());
        // After backing out and unlocking a second stone, reopening the list shows each stone
        // once: two buttons, not three.
        Press(A.CAMP_BACK);
        PersistentSingleton<StoryManager>.instance.UnlockEvent(StoryEvent.PU_Stone_Intention);
        Click("CampMenu/Menu/Main/WeaponsButton");
        WeaponSelectButton[] buttons = Object.FindObjectsOfType<WeaponSelectButton>();
        // The check does not rely on button order, because the names are sorted before they are
        // compared.
        Assert.Equal(new[] { "Stone of dreams", "Stone of intention" }, buttons.Select(b => b.nameText.text).OrderBy(t => t));
        WeaponSelectButton intention = buttons.Single(b => b.nameText.text == "Stone of intention");

        // A click followed by one Step equips the stone. The equipped button becomes disabled
        // while the other stays enabled, and the choice reaches the HUD title, the secondary ammo
        // cost and the saved player state.
        UnityEngine.EventSystems.EventSystem.Click(intention.gameObject);
        EngineLoop.Step();
        Assert.Equal(StoryEvent.PU_Stone_Intention, player.Weapons.CurrentEquippedWeaponStoryEvent);
        Assert.Equal(3f, player.Gun.GetAmmoCostForSecondaryShots());
        Assert.Equal("Stone of intention", TextAt("HUD/Panel/Weapon/Title"));
        Assert.False(intention.GetComponent<Button>().interactable);
        Assert.True(buttons.Single(b => b != intention).GetComponent<Button>().interactable);
        Assert.Equal(StoryEvent.PU_Stone_Intention, SavedState().currentWeapon);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void TheSentinelShotDownSpillsItsMoneyAndTouchingTheCoinsAddsIt()
    {
        Arrive();
        int changes = 0;
        player.OnMoneyChange += m => changes++;
        // Aiming straight up (vertical axis 1) and holding SHOOT for one second destroys the
        // sentinel, which spills four coins worth 1, 1, 5 and 5.
        Rewired.InputFeed.SetAxis(A.AIM_ATTACK_VERTICAL, 1f);
        Hold(A.SHOOT, true);
        EngineLoop.Run(1f);
        Hold(A.SHOOT, false);
        Assert.Null(GameConsole.FindPath("Room1/Sentinel"));
        MoneyPickup[] coins = Object.FindObjectsOfType<MoneyPickup>();
        Assert.Equal(new[] { 1, 1, 5, 5 }, coins.Select(c => c.value).OrderBy(v => v));

        // Two seconds is enough for every coin to be picked up: 1 + 1 + 5 + 5 = 12, with one
        // money-change event per coin, and the adder shows the total gained as +12.
        EngineLoop.Run(2f);
        Assert.Equal(12, player.GetCurrentMoney());
        Assert.Equal(4, changes);
        Assert.Empty(Object.FindObjectsOfType<MoneyPickup>());
        Assert.Equal("+12", TextAt("HUD/Panel/Money/Adder"));
        Assert.Equal("12", TextAt("HUD/Panel/Money/Score"));
        Assert.Equal(12, SavedState().currentMoney);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void CoinsSplitTheAmountSpendingNeedsTheMoneyAndDeathLeavesItInAToken()
    {
        Arrive();
        // Ten is split into coins of 1, 1, 1, 1, 1 and 5, which add up to 10.
        PersistentSingleton<MoneyManager>.instance.InstanceMoney(10, new Vector2(-6f, 5f));
        Assert.Equal(new[] { 1, 1, 1, 1, 1, 5 }, Object.FindObjectsOfType<MoneyPickup>().Select(c => c.value).OrderBy(v => v));

        player.AddMoney(50);
        // Spending more than is held fails: 51 against 50 returns false. Spending 20 succeeds,
        // leaving 30 and adding 20 to the salt-spent statistic.
        Assert.False(player.SpendMoney(51));
        Assert.True(player.SpendMoney(20));
        Assert.Equal(30, player.GetCurrentMoney());
        Assert.Equal(20f, PersistentSingleton<PlayerStatisticsManager>.instance.GetStat(PlayerStatisticsManager.StatisticType.AmmountSaltSpent));

        jumper.Teleport(new Vector3(6f, 0f), Quaternion.identity);
        // Instant death zeroes the money at once; 6 s later a drop whose name starts with
        // MoneyToken holds the lost 30 near the death spot at (6, 0).
        player.Health.Change(9999, HealthEffectType.InstantDeath);
        Assert.Equal(0, player.GetCurrentMoney());
        EngineLoop.Run(6f);
        MoneyDrop token = Object.FindObjectsOfType<MoneyDrop>().Single(d => d.name.StartsWith("MoneyToken"));
        Assert.Equal(30, token.amount);
        Near(new Vector2(6f, 0f), token.transform.position);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void TheHudShowsTheRoomHealthPipsAndTheBossBarAndHidesWhileLocked()
    {
        Arrive();
        Assert.Equal("Camp hall", TextAt("HUD/RoomName/Text"));
        Assert.Equal("Village", TextAt("HUD/BigText"));
        // The pips are the CanvasGroups under the single HUDHealth; one point of damage turns four
        // full pips into three, with the last at alpha 0.
        CanvasGroup[] pips = Object.FindObjectsOfType<HUDHealth>().Single().GetComponentsInChildren<CanvasGroup>();
        Assert.Equal(new[] { 1f, 1f, 1f, 1f }, pips.Select(p => p.alpha));
        player.Health.Change(1, HealthEffectType.Damage);
        Assert.Equal(new[] { 1f, 1f, 1f, 0f }, pips.Select(p => p.alpha));

        Assert.Equal("Sentinel", TextAt("HUD/BossTitle/Title"));
        Assert.Equal("Keeper of the hall", TextAt("HUD/BossTitle/Subtitle"));
        Assert.Equal(1f, At<CanvasGroup>("HUD/BossBar").alpha);
        EngineLoop.Run(1f);
        // After a one-second run the boss bar is full; one point of damage and 0.5 s later its
        // fill is 0.75, compared to three decimal places.
        Assert.Equal(1f, At<Image>("HUD/BossBar/Bar/Fill").fillAmount);
        At<BossHealthContainer>("Room1/Sentinel").Change(1, HealthEffectType.Damage);
        EngineLoop.Run(0.5f);
        Assert.Equal(0.75f, At<Image>("HUD/BossBar/Bar/Fill").fillAmount, 3);

        // A lock under any key, here "Test", hides the HUD panel, and unlocking with the same key
        // shows it again.
        player.Lock("Test");
        Assert.Equal(0f, At<CanvasGroup>("HUD/Panel").alpha);
        player.Unlock("Test");
        Assert.Equal(1f, At<CanvasGroup>("HUD/Panel").alpha);
        Assert.Empty(EngineLoop.Errors);
    }
}
