/*
 * Tests player movement on top of PlayerTest, a base that loads the Game scene and gives tests
 * scripted input. Arrive steps frames until Room1 is active and the player is unlocked at the
 * origin, and it caches the player and its Jumper. The input helpers set Rewired buttons or axes
 * and then step frames, so each action lands on a known frame. The movement tests check aiming and
 * targeting, landing on and pushing platforms, ignored jumps, and how hits, heals and lost ground
 * change grounding and the rigidbody.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Base of the player's tests: the start's Game scene, played until the player stands at Room1's camp, and the
/// input a player gives (the jump stick aimed at a point of the room, buttons pressed and held).
/// </summary>
public abstract class PlayerTest : GameTest
{
    /// <summary>
    /// Set only by Arrive, so both are null until a test calls it.
    /// </summary>
    protected PlayerController player;
    protected Jumper jumper;

    protected PlayerTest()
    {
        // xUnit builds a new instance for each test. Clearing the static list here keeps health
        // containers from an earlier test's scene out of this one.
        HealthContainer.allHealthContainers.Clear();
    }

    /// <summary>Loads Game and plays until the player is unlocked at Room1's camp.</summary>
    protected void Arrive()
    {
        SceneManager.LoadScene("Game");
        // The scene loads on a later frame, so one step is needed before FindObjectOfType can see
        // the player.
        EngineLoop.Step();
        player = Object.FindObjectOfType<PlayerController>();
        jumper = player.GetComponent<Jumper>();
        // The loop is capped at 600 frames. If Room1 or the unlock never comes, the asserts below
        // fail.
        for (int i = 0; i < 600 && (player.IsLocked() || SceneManager.GetActiveScene().name != "Room1"); i++)
            EngineLoop.Step();
        Assert.False(player.IsLocked());
        // Coordinates in the tests assume this start at the origin. Teleport(Vector3.zero) puts
        // the player back there.
        Assert.Equal(Vector3.zero, player.transform.position);
    }

    /// <summary>The jump stick (actions 22 horizontal, 21 vertical), held from the next frame.</summary>
    protected static void Stick(float h, float v)
    {
        Rewired.InputFeed.SetAxis(RewiredConsts.Action.AIM_JUMP_HORIZONTAL, h);
        Rewired.InputFeed.SetAxis(RewiredConsts.Action.AIM_JUMP_VERTICAL, v);
        // Each Stick call uses one frame, so the stick is already held when the next line runs.
        EngineLoop.Step();
    }

    /// <summary>The jump stick pointed from the player's raycast origin at a point of the room.</summary>
    protected void AimAt(float x, float y)
    {
        // The direction runs from the raycast origin, not the transform, and is normalized. If the
        // point is that origin, the vector is zero, the same as a released stick.
        Vector2 dir = (new Vector2(x, y) - (Vector2)jumper.RaycastOriginPosition).normalized;
        Stick(dir.x, dir.y);
    }

    /// <summary>Aims at a point, presses jump, lets go of the stick and waits for the landing.</summary>
    protected void JumpTo(float x, float y)
    {
        AimAt(x, y);
        // Jump is pressed while the aim is held, and only then is the stick released. The 1.5 s
        // wait allows for the flight.
        Press(RewiredConsts.Action.JUMP);
        Stick(0f, 0f);
        EngineLoop.Run(1.5f);
    }

    protected static void Press(int action)
    {
        // Two frames: the button is down for one frame and up on the next, so code that polls for
        // a press sees exactly one.
        Rewired.InputFeed.SetButton(action, true);
        EngineLoop.Step();
        Rewired.InputFeed.SetButton(action, false);
        EngineLoop.Step();
    }

    protected static void Hold(int action, bool down)
    {
        // The new state lasts until Hold is called again. Only one frame is stepped.
        Rewired.InputFeed.SetButton(action, down);
        EngineLoop.Step();
    }

    protected static T At<T>(string path) where T : Component
    {
        GameObject go = GameConsole.FindPath(path);
        // Fails with the path in the message. The returned component is null when the object lacks
        // it.
        Assert.True(go != null, "no active object at " + path);
        return go.GetComponent<T>();
    }

    protected static void Near(Vector2 expected, Vector3 actual, float tolerance = 0.05f)
    {
        // Actual is turned into a Vector2, so z is ignored.
        Assert.True(Vector2.Distance(expected, actual) < tolerance, "expected " + expected + " got " + actual);
    }

    protected PlayerController.PlayerState SavedState()
    {
        // Throws InvalidCastException if the save entry is of another type.
        return (PlayerController.PlayerState)PersistentSingleton<SaveManager>.instance.Get(PlayerController.SAVE_ID_PLAYER_STATE);
    }
}

public class PlayerMovementTests : PlayerTest
{
    [Fact]
    public void AimingTheJumpStickFindsThePlatformShowsTheLandingMarkerAndLooksAhead()
    {
        Arrive();
        Camera camera = Camera.main;
        float cameraY = camera.transform.position.y;

        // Aiming straight up from the origin targets (0, 10) on the ceiling. The landing marker
        // sits there, and the camera has moved up more than 0.5 by 0.5 s.
        Stick(0f, 1f);
        EngineLoop.Run(0.5f);
        Assert.True(jumper.IsAiming());
        Assert.True(jumper.IsJumpTargeted());
        Near(new Vector2(0f, 10f), jumper.JumpTarget.position);
        Near(new Vector2(0f, 10f), jumper.RaycastTarget.position);
        Assert.NotSame(jumper.JumpTarget, jumper.RaycastTarget);          // each kept in its own object
        Near(new Vector2(0f, 10f), At<Transform>("Room1/Floor/Player/LandingMarker").position);
        Assert.True(camera.transform.position.y > cameraY + 0.5f);

        // Releasing the stick ends the aim, and the marker can no longer be found by its path.
        Stick(0f, 0f);
        Assert.False(jumper.IsAiming());
        Assert.Null(GameConsole.FindPath("Room1/Floor/Player/LandingMarker"));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void TheConeFindsOnlyFacesInReachThatTheirPlatformTakesAndALockCancelsTheAim()
    {
        Arrive();
        // Along the floor toward the far wall: out of reach.
        jumper.Teleport(new Vector3(-8.5f, 0f), Quaternion.identity);
        // An almost horizontal aim to the right from (-8.5, 0) finds no target.
        Stick(0.999f, 0.04f);
        Assert.True(jumper.IsAiming());
        Assert.False(jumper.IsJumpTargeted());
        // From the ceiling above it, the ledge's top is a target.
        Stick(0f, 0f);
        // Upside down on the ceiling at (-8.5, 10), aiming down finds the ledge's top at y 5.5.
        jumper.Teleport(new Vector3(-8.5f, 10f), Quaternion.Euler(0f, 0f, 180f));
        Stick(0f, -1f);
        Near(new Vector2(-8.5f, 5.5f), jumper.JumpTarget.position);

        // A lock cancels the aim at once, and it stays cancelled on the next frame. After the
        // unlock, the still-held stick finds the target again within one frame.
        player.Lock("Test");
        Assert.False(jumper.IsAiming());
        EngineLoop.Step();
        Assert.False(jumper.IsAiming());
        player.Unlock("Test");
        EngineLoop.Step();
        Assert.True(jumper.IsJumpTargeted());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ADestroyedPlayerNoLongerHearsTheInputMode()
    {
        Arrive();
        Dandara.Input.InputModeManager modes = PersistentSingleton<Dandara.Input.InputModeManager>.instance;
        // Reads the private OnChangeInputMode event by reflection. It is true while any handler's
        // target is this player.
        System.Func<bool> hears = () => ((System.Delegate)typeof(Dandara.Input.InputModeManager)
            .GetField("OnChangeInputMode", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
            .GetValue(modes))?.GetInvocationList().Any(d => ReferenceEquals(d.Target, player)) == true;
        Assert.True(hears());
        Object.Destroy(player.gameObject);                  // e.g. back to the menu
        EngineLoop.Step();
        Assert.False(hears());
        // A controller change after the player is gone must log no error.
        Rewired.InputFeed.SetLastActiveController(Rewired.ControllerType.Joystick, "Xbox Controller");
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void AJumpLeavesThePlatformLandsOnTheNextAndPushesTheReactiveOnes()
    {
        Arrive();
        Platform floor = At<Platform>("Room1/Floor");
        Platform swing = At<Platform>("Room1/Swing");
        int steppedOff = 0, steppedIn = 0, pushes = 0, sideways = 0;
        floor.OnJustSteppedOut += p => steppedOff++;
        swing.GetComponent<PlatformEvents>().OnStepIn.AddListener(() => steppedIn++);
        swing.GetComponent<ReactivePlatformEvents>().onAnyForce.AddListener(() => pushes++);
        swing.GetComponent<ReactivePlatformEvents>().onForceToSide.AddListener(() => sideways++);
        PlayerStatisticsManager statistics = PersistentSingleton<PlayerStatisticsManager>.instance;

        // The player lands upside down on the swing, parented to it. Each counter reads 1, and the
        // jump is counted in the statistics.
        JumpTo(8.5f, 4.5f);
        Assert.Same(swing.transform, player.transform.parent);
        Assert.True(jumper.IsGrounded());
        Assert.False(jumper.IsMoving());
        Near(new Vector2(0f, -1f), player.transform.up);
        Assert.Equal(1, steppedOff);
        Assert.Equal(1, steppedIn);
        Assert.Equal(1, pushes);
        Assert.Equal(1, sideways);                          // the landing pushes from the upside-down player's middle, below the swing
        Assert.Equal(1f, statistics.GetStat(PlayerStatisticsManager.StatisticType.CountJumps));

        // The jump back reparents the player to the floor and takes pushes to 2.
        JumpTo(8.5f, 0f);
        Assert.Same(floor.transform, player.transform.parent);
        Assert.Equal(2, pushes);
        Assert.Equal(2f, statistics.GetStat(PlayerStatisticsManager.StatisticType.CountJumps));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void JumpWithoutATargetOrMidFlightDoesNothing()
    {
        Arrive();
        PlayerStatisticsManager statistics = PersistentSingleton<PlayerStatisticsManager>.instance;
        // Under the ledge: its PlatformCollider takes no landing on its bottom face.
        jumper.Teleport(new Vector3(-8.5f, 0f), Quaternion.identity);
        Stick(0f, 1f);
        Assert.True(jumper.IsAiming());
        Assert.False(jumper.IsJumpTargeted());
        // Jump with no target doesn't move the player or count a jump.
        Press(RewiredConsts.Action.JUMP);
        Assert.False(jumper.IsMoving());
        Assert.Same(At<Transform>("Room1/Floor"), player.transform.parent);
        Assert.Equal(0f, statistics.GetStat(PlayerStatisticsManager.StatisticType.CountJumps));

        // Mid-flight the aim is off and the second press isn't counted. The jump count stays 1 and
        // the player still ends at (-3, 10).
        AimAt(-3f, 10f);
        Press(RewiredConsts.Action.JUMP);
        Assert.True(jumper.IsMoving());
        AimAt(8.5f, 4.5f);
        Assert.False(jumper.IsAiming());
        Press(RewiredConsts.Action.JUMP);
        Assert.Equal(1f, statistics.GetStat(PlayerStatisticsManager.StatisticType.CountJumps));
        Stick(0f, 0f);
        EngineLoop.Run(1.5f);
        Near(new Vector2(-3f, 10f), player.transform.position);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void AHitThrowsThePlayerOffLockedUntilANewJumpGroundsIt()
    {
        Arrive();
        Rigidbody2D body = player.GetComponent<Rigidbody2D>();
        // After a jump to the left, up to 120 frames are stepped until health drops from 4.
        AimAt(-10f, 2f);
        Press(RewiredConsts.Action.JUMP);
        Stick(0f, 0f);
        for (int i = 0; i < 120 && player.Health.GetCurrentHealth() == 4; i++)
            EngineLoop.Step();
        // The hit leaves the player airborne, dynamic and unparented, with input locked by damage.
        // Aiming is ignored while that lock holds.
        Assert.Equal(3, player.Health.GetCurrentHealth());
        Assert.False(jumper.IsGrounded());
        Assert.False(body.isKinematic);
        Assert.Null(player.transform.parent);
        Assert.True(player.lockedInputByDamage);
        Vector3 hitAt = player.transform.position;
        AimAt(0f, 10f);
        Assert.False(jumper.IsAiming());
        EngineLoop.Run(player.inputLockedByDamageTime);
        Assert.False(player.IsLocked());
        // By the end of the lock the hit has moved the player more than 1 unit.
        Assert.True(Vector3.Distance(hitAt, player.transform.position) > 1f);

        // A new jump grounds the player on the ceiling and makes the body kinematic again.
        JumpTo(0f, 10f);
        Assert.True(jumper.IsGrounded());
        Assert.True(body.isKinematic);
        Assert.Same(At<Transform>("Room1/Ceiling"), player.transform.parent);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void AHitAtTakeOffDriftsBackIntoTheFloorItStandsOnAndStopsThere()
    {
        Arrive();
        AimAt(5f, 10f);
        Hold(RewiredConsts.Action.JUMP, true);
        Assert.True(jumper.IsMoving());
        Vector3 hitAt = player.transform.position;               // a corner still in the floor, facing the jump
        // The explosion comes on the take-off frame. After 2 s the body is still dynamic but stays
        // within 0.05 of where it was hit.
        player.Health.Change(1, HealthEffectType.DamageExplosion);
        Hold(RewiredConsts.Action.JUMP, false);
        Stick(0f, 0f);
        EngineLoop.Run(2f);
        Assert.False(player.GetComponent<Rigidbody2D>().isKinematic);
        Near(hitAt, player.transform.position, 0.05f);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void DamageKindsAndLostGroundKnockOffHealsDoNotAndATeleportGrounds()
    {
        Arrive();
        Rigidbody2D body = player.GetComponent<Rigidbody2D>();
        // Healing doesn't unground the player.
        player.Health.Change(1, HealthEffectType.Heal);
        Assert.True(jumper.IsGrounded());

        // Each of these damage types ungrounds the player. The teleport grounds them again.
        // StopInvencibility lets the second hit count.
        foreach (HealthEffectType hit in new[] { HealthEffectType.DamageExplosion, HealthEffectType.UnparriableDamage })
        {
            player.Health.StopInvencibility();
            player.Health.Change(1, hit);
            Assert.False(jumper.IsGrounded());
            Assert.False(body.isKinematic);
            jumper.Teleport(Vector3.zero, Quaternion.identity);
            Assert.True(jumper.IsGrounded());
            Assert.True(body.isKinematic);
        }

        // When the floor under the player announces its destruction, the player is ungrounded and
        // the body turns dynamic.
        At<Platform>("Room1/Floor").AlertPlatformBeingDestroyed();
        Assert.False(jumper.IsGrounded());
        Assert.False(body.isKinematic);
        Assert.Empty(EngineLoop.Errors);
    }
}
