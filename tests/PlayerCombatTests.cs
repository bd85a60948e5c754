/*
 * Drives the player's combat in the Game scene's Room1. Each test calls Arrive from PlayerTest,
 * may grant a weapon through GetWeapon, and feeds Rewired input through Press, Hold and the attack
 * stick. It then steps or runs the engine loop and checks ammo, health, lock, HUD and save state
 * against fixed numbers. Those numbers track the gameplay tuning, so they must change when it
 * does. Every test ends by requiring EngineLoop.Errors to be empty.
 */
using System.Linq;
using Dandara.Inventory;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using A = RewiredConsts.Action;

/// <summary>The player's gun and ammo, shield and parry, input lock and flasks, in the start's Room1.</summary>
public class PlayerCombatTests : PlayerTest
{
    /// <summary>
    /// Unlocks the weapon's story event in the StoryManager and then adds the same event to the
    /// player's weapons, so both the story flag and the equipped weapon exist, as they would after
    /// picking it up.
    /// </summary>
    void GetWeapon(StoryEvent weapon)
    {
        PersistentSingleton<StoryManager>.instance.UnlockEvent(weapon);
        player.Weapons.AddNewWeapon(weapon);
    }

    /// <summary>
    /// Unlike PlayerTest.Stick this steps no frame, so the aim takes effect on the next step done
    /// by Hold, Press or EngineLoop.Run.
    /// </summary>
    static void AttackStick(float h, float v)
    {
        Rewired.InputFeed.SetAxis(A.AIM_ATTACK_HORIZONTAL, h);
        Rewired.InputFeed.SetAxis(A.AIM_ATTACK_VERTICAL, v);
    }

    [Fact]
    public void HoldingShootFiresAtTheAimWithRecoilOnTheGroundAndTheSecondaryShotSpendsAmmo()
    {
        Arrive();
        GetWeapon(StoryEvent.PU_Stone_Dreams);
        // This lands the player on Room1's Swing, whose ReactivePlatformEvents count the recoil
        // pushes below.
        JumpTo(8.5f, 4.5f);
        int shots = 0, secondary = 0, pushes = 0;
        player.Gun.OnShoot += g => shots++;
        player.Gun.OnSecondaryShot += g => secondary++;
        At<ReactivePlatformEvents>("Room1/Swing").onAnyForce.AddListener(() => pushes++);

        // Aiming left and holding shoot for 0.6 s gives three shots and three swing pushes. Ammo
        // stays at 10, so primary fire spends none.
        AttackStick(-1f, 0f);
        Hold(A.SHOOT, true);
        EngineLoop.Run(0.6f);
        Assert.Equal(3, shots);
        Assert.Equal(3, pushes);
        Projectile shot = Object.FindObjectsOfType<Projectile>().First();
        Assert.Equal(Vector2.left, shot.Direction);
        Assert.True(shot.transform.position.x < 8f);
        Assert.Equal(10f, player.Gun.ammo);

        // Secondary is pressed while shoot is still held, which it needs. One secondary shot takes
        // ammo from 10 to 8, so it costs 2.
        Press(A.SECONDARY_SHOT);
        Hold(A.SHOOT, false);
        AttackStick(0f, 0f);
        Assert.Equal(1, secondary);
        Assert.Equal(8f, player.Gun.ammo);
        EngineLoop.Run(1.5f);
        Assert.Equal(0.2f, At<Image>("HUD/Panel/Ammo/Fill").fillAmount, 3);
        // 0.8 here matches 8 of the 10 ammo.
        Assert.Equal(0.8f, At<Image>("HUD/Panel/Weapon/AmmoBar/Fill").fillAmount, 3);
        // The save holds the spent ammo too, not only the gun.
        Assert.Equal(8f, SavedState().currentAmmo);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void SecondaryNeedsPrimaryFireAWeaponAndItsCostAndALongAimReleasesTheChargedShot()
    {
        Arrive();
        int shots = 0;
        player.Gun.OnShoot += g => shots++;
        Assert.False(player.HasAmmo());                  // no weapon: no special shot to spend ammo on
        GetWeapon(StoryEvent.PU_Stone_Dreams);
        Assert.True(player.HasAmmo());

        // Without primary fire held, secondary fires nothing.
        Press(A.SECONDARY_SHOT);
        Assert.Equal(0, shots);
        // This leaves 1 ammo, below the secondary's cost of 2, so the press at 125 spends nothing.
        player.TakeAmmo(9f);
        AttackStick(1f, 0f);
        Hold(A.SHOOT, true);
        Press(A.SECONDARY_SHOT);
        Assert.Equal(1f, player.Gun.ammo);
        Assert.Equal(1, shots);                         // the first primary shot only

        // Holding shoot a full second charges a shot. Releasing it adds three shots at once.
        EngineLoop.Run(1f);
        int beforeRelease = shots;
        Hold(A.SHOOT, false);
        Assert.Equal(beforeRelease + 3, shots);          // the charged shot's three pellets
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void TheShieldParriesHitsWhileHeldAndDrainsAmmo()
    {
        Arrive();
        GetWeapon(StoryEvent.PU_Stone_Dreams);
        // Before PU_Shield is unlocked, holding the shield button does nothing.
        Hold(A.SHIELD, true);
        Assert.False(player.IsShielding());              // not before the shield's powerup
        Hold(A.SHIELD, false);
        PersistentSingleton<StoryManager>.instance.UnlockEvent(StoryEvent.PU_Shield);
        int parried = 0;
        player.Health.OnParry += (t, a, c, o) => parried++;

        Hold(A.SHIELD, true);
        Assert.True(player.IsShielding());
        Assert.True(player.Health.parrying);
        // One second of shielding drains ammo from 10 to about 9. The parried hit then leaves
        // health at 4 and ammo at about 7.
        EngineLoop.Run(1f);
        Assert.Equal(9f, player.Gun.ammo, 1);
        player.Health.Change(1, HealthEffectType.Damage);
        Assert.Equal(4, player.Health.GetCurrentHealth());
        Assert.Equal(1, parried);
        Assert.Equal(7f, player.Gun.ammo, 1);            // 1 offset + 1 damage
        // A parried hit leaves the player grounded, unlike the unparried hits in the movement
        // tests.
        Assert.True(jumper.IsGrounded());

        Hold(A.SHIELD, false);
        Assert.False(player.IsShielding());
        Assert.False(player.Health.parrying);

        // A shield that locks on a parry holds the player for a moment after a parried hit.
        ShieldController shield = player.GetComponent<ShieldController>();
        // With this flag a parried hit locks the player for timeLockedAfterParry. Running that
        // long plus 0.05 s must release the lock.
        shield.locksPlayerOnParry = true;
        Hold(A.SHIELD, true);
        player.Health.Change(1, HealthEffectType.Damage);
        Assert.True(player.IsLocked());
        EngineLoop.Run(shield.timeLockedAfterParry + 0.05f);
        Assert.False(player.IsLocked());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void TheShieldNeedsGroundAndAmmoLetsUnparriableHitsThroughAndTheParryWindowIsTimed()
    {
        Arrive();
        PersistentSingleton<StoryManager>.instance.UnlockEvent(StoryEvent.PU_Shield);
        Hold(A.SHIELD, true);
        Assert.False(player.IsShielding());              // no weapon: no ammo to spend
        Hold(A.SHIELD, false);
        GetWeapon(StoryEvent.PU_Stone_Dreams);
        Hold(A.SHIELD, true);
        // Unparriable damage passes the shield and takes health from 4 to 3. It knocks the player
        // off the ground, and that drops the shield.
        player.Health.Change(1, HealthEffectType.UnparriableDamage);
        Assert.Equal(3, player.Health.GetCurrentHealth());
        Assert.False(jumper.IsGrounded());
        Assert.False(player.IsShielding());
        Hold(A.SHIELD, false);

        ParryController parry = player.GetComponent<ParryController>();
        // Clearing the invincibility left by the last hit lets the next Change count.
        player.Health.StopInvencibility();
        // A manual parry starts. The hit at 0.1 s lands and takes health from 3 to 2. The hit at
        // 0.3 s is parried and health stays 2. The parry lock ends by 0.65 s.
        Assert.True(parry.ReleaseParry());
        Assert.True(parry.IsParryLocked());
        EngineLoop.Run(0.1f);
        player.Health.Change(1, HealthEffectType.Damage);    // before the window opens
        Assert.Equal(2, player.Health.GetCurrentHealth());
        player.Health.StopInvencibility();
        EngineLoop.Run(0.2f);
        player.Health.Change(1, HealthEffectType.Damage);    // inside it
        Assert.Equal(2, player.Health.GetCurrentHealth());
        Assert.True(parry.IsParryLocked());
        EngineLoop.Run(0.35f);
        Assert.False(parry.IsParryLocked());

        // When no hit comes, parrying has ended by 0.7 s but the lock stays on until some time
        // within the next 0.5 s.
        parry.ReleaseParry();
        EngineLoop.Run(0.7f);                              // the window passes unused
        Assert.False(player.Health.parrying);
        Assert.True(parry.IsParryLocked());
        EngineLoop.Run(0.5f);
        Assert.False(parry.IsParryLocked());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void LocksByIdHideTheHudAndTheBaseInputUntilTheLastUnlock()
    {
        Arrive();
        CanvasGroup hud = At<CanvasGroup>("HUD/Panel");
        var locks = new System.Collections.Generic.List<string>();
        int unlocks = 0;
        player.OnLock += id => locks.Add(id);
        player.OnUnlock += () => unlocks++;

        // Locks stack by id. OnLock fires only for the first one, while the HUD is hidden and the
        // GAMEPLAY input category is off.
        player.Lock("Door");
        player.Lock("Cutscene");
        Assert.Equal(new[] { "Door" }, locks);
        Assert.Equal(0f, hud.alpha);
        Assert.False(Rewired.InputFeed.IsCategoryEnabled(RewiredConsts.Category.GAMEPLAY));
        // An id that was never locked changes nothing. The player stays locked until the last id,
        // Cutscene, is released, and only then does OnUnlock fire once.
        player.Unlock("Nobody");
        player.Unlock("Door");
        Assert.True(player.IsLocked());
        Assert.Equal(0f, hud.alpha);
        player.Unlock("Cutscene");
        Assert.False(player.IsLocked());
        Assert.Equal(1, unlocks);
        Assert.Equal(1f, hud.alpha);
        Assert.True(Rewired.InputFeed.IsCategoryEnabled(RewiredConsts.Category.GAMEPLAY));

        // Drinking a flask locks the player by itself and releases within 2 s.
        Press(A.HEAL_FLASK);
        Assert.True(player.IsFlasking());
        Assert.True(player.IsLocked());
        EngineLoop.Run(2f);
        Assert.False(player.IsLocked());
        // With lockedInputByDamage set, UnlockAll still raises OnUnlock (count 2) but IsLocked
        // stays true.
        player.lockedInputByDamage = true;
        player.Lock("Door");
        player.UnlockAll();
        Assert.True(player.IsLocked());                    // the damage lock outlives UnlockAll
        Assert.Equal(2, unlocks);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void AFlaskHealsOrRefillsAfterTheDrinkAndCountsDownInTheSave()
    {
        Arrive();
        InventoryItem healthFlask = At<InventoryItem>("Room1/Floor/Player/Inventory/HealthFlask");
        // Health reads 2 until the drink's heal lands.
        player.Health.SetInitialState(2, 4);

        // The flask count drops to 1 at the press. The heal lands between 0.8 and 1.2 s, and the
        // drink is over by 1.8 s.
        Press(A.HEAL_FLASK);
        Assert.True(player.IsFlasking());
        Assert.Equal(1, healthFlask.ItemCount());
        EngineLoop.Run(0.8f);
        Assert.Equal(2, player.Health.GetCurrentHealth());
        EngineLoop.Run(0.4f);
        Assert.Equal(3, player.Health.GetCurrentHealth());
        EngineLoop.Run(0.6f);
        Assert.False(player.IsFlasking());
        // The save holds the flask count under this key as an InventoryItem.ItemState.
        var saved = (InventoryItem.ItemState)PersistentSingleton<SaveManager>.instance.Get("InventoryItemPU_HealthFlask");
        Assert.Equal(1, saved.itemCount);

        FlaskController flasks = player.GetComponentInChildren<FlaskController>();
        flasks.feedbacksOfFlasks = flasks.feedbacksOfFlasks.Take(1).ToArray();   // no feedback entry for mana: it still works
        // After the mana drink, ammo reads 9 and the player is no longer drinking.
        player.TakeAmmo(6f);
        Press(A.MANA_FLASK);
        EngineLoop.Run(1.8f);
        Assert.Equal(9f, player.Gun.ammo);
        Assert.False(player.IsFlasking());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void AHitSpoilsTheDrinkNoFlaskOrALockStopsItAndTheCampRefillsThem()
    {
        Arrive();
        InventoryItem healthFlask = At<InventoryItem>("Room1/Floor/Player/Inventory/HealthFlask");
        player.Health.SetInitialState(2, 4);
        Press(A.HEAL_FLASK);
        EngineLoop.Run(0.5f);
        // A hit 0.5 s into the drink stops it. Health falls from 2 to 1 and is not restored, and
        // the flask stays spent.
        player.Health.Change(1, HealthEffectType.Damage);
        Assert.False(player.IsFlasking());
        EngineLoop.Run(player.inputLockedByDamageTime);
        Assert.Equal(1, player.Health.GetCurrentHealth());
        Assert.Equal(1, healthFlask.ItemCount());

        // The hit knocked the player off, so teleporting back to the origin grounds them again
        // before the next press.
        jumper.Teleport(Vector3.zero, Quaternion.identity);
        player.Lock("Test");
        // While the player is locked, a press uses no flask.
        Press(A.HEAL_FLASK);
        Assert.Equal(1, healthFlask.ItemCount());
        player.Unlock("Test");
        Press(A.HEAL_FLASK);
        EngineLoop.Run(2f);
        Assert.Equal(0, healthFlask.ItemCount());
        // With no flasks left, a press starts no drink.
        Press(A.HEAL_FLASK);
        Assert.False(player.IsFlasking());

        Press(A.INTERACT);                                  // rest at the camp
        // After 5 s at the camp, flasks are back to 2 and health to 4.
        EngineLoop.Run(5f);
        Assert.Equal(2, healthFlask.ItemCount());
        Assert.Equal(4, player.Health.GetCurrentHealth());
        Assert.Empty(EngineLoop.Errors);
    }
}
