/*
 * Checks the rumble path from gameplay and hand-built scenes to the motors of the last active pad.
 * It covers radial impulses weighted by distance and pan, platform multipliers, priority rumbles,
 * pause, source announcements and a random drawn off the main thread. BuildRumble fills the shared
 * manager and impulse fields. Each radial case picks a controller through InputFeed before calling
 * Rumble, because the levels are read back from that Joystick. Most cases end by asserting that
 * the engine logged no errors.
 */
using System.Collections.Generic;
using System.Threading;
using Dandara.Input;
using Dandara.Rumble;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class InputRumbleTests : ExtrasTest
{
    /// <summary>
    /// Filled by BuildRumble; it stays null in tests that never call it.
    /// </summary>
    RumbleListenerManager manager;
    /// <summary>
    /// Sits at x 9.5, which is 8.5 from the right listener and 9.5 from the left. Its data starts
    /// as a fresh InstantRumbleData, so defaults such as the 0.1 s duration apply.
    /// </summary>
    RumbleRadialImpulse impulse;

    /// <summary>
    /// The rumble manager with two listeners (left motor at x 0, right motor at x 1, default falloff 1..16, pan over
    /// 2) and an impulse at x 9.5, as a scene holds them.
    /// </summary>
    void BuildRumble(params PlatformSpecificProperties[] platforms)
    {
        // Both listeners are children of the manager and only the right one is moved, so the left
        // motor's listener stays at the origin.
        EngineLoop.Build(() =>
        {
            manager = Make<RumbleListenerManager>("RumbleListenerManager");
            manager.specificPlatformProperties = platforms;
            Make<RumbleListener>("Left", manager.transform).positions = new[] { SerializedVibrationDevicePosition.Left };
            RumbleListener right = Make<RumbleListener>("Right", manager.transform);
            right.positions = new[] { SerializedVibrationDevicePosition.Right };
            right.transform.localPosition = new Vector3(1f, 0f, 0f);
            impulse = Make<RumbleRadialImpulse>("Impulse");
            impulse.transform.position = new Vector3(9.5f, 0f, 0f);
            impulse.data = new InstantRumbleData();
        });
    }

    [Fact]
    public void ThePadRumblesWhenThePlayerDiesInTheGame()
    {
        // The pad is made last active before the scene loads, so the death rumble reaches it; both
        // motors must read above zero.
        Joystick pad = (Joystick)InputFeed.SetLastActiveController(ControllerType.Joystick, "Xbox Pad");
        SceneManager.LoadScene("Game");
        EngineLoop.Run(2f);
        PersistentSingleton<GameManager>.instance.GetPlayer().Health.Kill();
        Assert.True(pad.GetVibration(0) > 0f && pad.GetVibration(1) > 0f);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void RadialImpulseRumblesEachMotorByDistanceAndPanAndPauseStopsIt()
    {
        SceneManager.LoadScene("Game");
        EngineLoop.Run(2f);
        // Here the pad is chosen after the Game scene has run, and the hand-built rumble objects
        // then join that running scene.
        Joystick pad = (Joystick)InputFeed.SetLastActiveController(ControllerType.Joystick, "Xbox Pad");
        BuildRumble();

        impulse.Rumble();
        // Left: distance 9.5 less the falloff start 1 is 8.5 over the span 15, so 1 - 8.5/15 ≈
        // 0.433, times its 0.25 share ≈ 0.108. Right: 8.5 away gives 1 - 7.5/15 = 0.5, and 0.375
        // is 0.5 times the remaining 0.75 share.
        Assert.Equal(0.375f, pad.GetVibration(1), 4);
        Assert.Equal((1f - 8.5f / 15f) * 0.25f, pad.GetVibration(0), 4);
        // The default duration is 0.1 s, so after 0.2 s the right motor is back at zero.
        Assert.Equal(0.1f, pad.vibrationDurations[1], 4);
        EngineLoop.Run(0.2f);
        Assert.Equal(0f, pad.GetVibration(1));

        // A 5 s rumble outlasts the steps below, so the zeros after Pause come from pausing and
        // not from expiry.
        impulse.data.properties.ifNotSwitch.duration = 5f;
        impulse.Rumble();
        PersistentSingleton<GameManager>.instance.Pause();
        Assert.Equal(new[] { 0f, 0f }, pad.vibrationLevels);
        // A rumble fired while paused leaves the motor at zero; after Unpause the same impulse
        // reaches 0.375 again.
        impulse.Rumble();
        Assert.Equal(0f, pad.GetVibration(1));
        PersistentSingleton<GameManager>.instance.Unpause();
        impulse.Rumble();
        Assert.Equal(0.375f, pad.GetVibration(1), 4);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void PlatformMultipliersPriorityAndPlainRumblesShapeTheMotors()
    {
        EngineLoop.Build(() =>
        {
            new GameObject("RewiredCategoryAndLayoutManager").AddComponent<RewiredCategoryAndLayoutManager>();
            InputModeManager modes = Make<InputModeManager>("InputModeManager");
            modes.touchScreenController = new GameObject("Touch");
            modes.mouseScreenController = new GameObject("Mouse");
        });
        // One step after building lets the managers start before BuildRumble and the controller
        // switch.
        EngineLoop.Step();
        BuildRumble(new PlatformSpecificProperties { mapID = InputModeManager.ControllerUIMapID.Switch, strengthMultiplier = 0.5f, durationMultiplier = 2f },
            new PlatformSpecificProperties { mapID = InputModeManager.ControllerUIMapID.PS4, strengthMultiplier = 0f });
        Joystick pad = (Joystick)InputFeed.SetLastActiveController(ControllerType.Joystick, "Nintendo Switch Pro");

        // The Switch entry scales strength 0.375 × 0.5 = 0.1875 and duration 0.1 × 2 = 0.2.
        impulse.Rumble();
        Assert.Equal(0.1875f, pad.GetVibration(1), 4);
        Assert.Equal(0.2f, pad.vibrationDurations[1], 4);

        // The PS4 entry has strength 0, so both motors stay at zero.
        Joystick ps4 = (Joystick)InputFeed.SetLastActiveController(ControllerType.Joystick, "Sony PS4");
        impulse.Rumble();
        Assert.Equal(new[] { 0f, 0f }, ps4.vibrationLevels);

        Joystick xbox = (Joystick)InputFeed.SetLastActiveController(ControllerType.Joystick, "Xbox Pad");
        // A non-radial priority rumble lasting 1 s sets both motors to 0.5. While it lasts, the
        // impulse cannot replace it; after 1.1 s the impulse reaches 0.375 again.
        InstantRumbleData plain = new InstantRumbleData { radial = false };
        plain.properties.ifNotSwitch.priority = true;
        plain.properties.ifNotSwitch.duration = 1f;
        plain.Rumble(null);
        Assert.Equal(new[] { 0.5f, 0.5f }, xbox.vibrationLevels);
        impulse.Rumble();
        Assert.Equal(new[] { 0.5f, 0.5f }, xbox.vibrationLevels);
        EngineLoop.Run(1.1f);
        impulse.Rumble();
        Assert.Equal(0.375f, xbox.GetVibration(1), 4);

        // This rumble uses its own radial settings with a zero maxDistanceDelta and fires at the
        // impulse's own position. Both motors still come out at 0.5, with no error logged.
        InstantRumbleData near = new InstantRumbleData { useDefaultRadial = false };
        near.radialProperties.maxDistanceDelta = 0f;
        near.Rumble(impulse.transform);
        Assert.Equal(new[] { 0.5f, 0.5f }, xbox.vibrationLevels);

        // First a joystick added with null and 0, then a keyboard as last controller. The impulse
        // must run on both without logging errors.
        InputFeed.AddJoystick("Wheel", null, 0);
        InputFeed.SetLastActiveController(ControllerType.Joystick, "Wheel");
        impulse.Rumble();
        InputFeed.SetLastActiveController(ControllerType.Keyboard);
        impulse.Rumble();
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void RumbleSourcesAnnounceThemselvesAndFadeWithDistance()
    {
        List<string> announced = new List<string>();
        // These are static events, so the handlers are removed in finally; otherwise they would
        // keep filling this list from later tests' sources.
        RumbleSource.DelRumbleSourcePoolChange added = s => announced.Add("+" + s.name);
        RumbleSource.DelRumbleSourcePoolChange removed = s => announced.Add("-" + s.name);
        RumbleSource.OnAddRumbleSource += added;
        RumbleSource.OnRemoveRumbleSource += removed;
        try
        {
            RumbleSourceConstantChanger changer = Make<RumbleSourceConstantChanger>("Engine");
            RumbleSourceConstant source = changer.GetComponent<RumbleSourceConstant>();
            source.proprieties = ScriptableObject.CreateInstance<RandomConstantWaveData>();
            // After one step the source has announced itself. Disabling and re-enabling the object
            // then yields a remove and a second add.
            EngineLoop.Step();
            changer.gameObject.SetActive(false);
            changer.gameObject.SetActive(true);
            Assert.Equal(new[] { "+Engine", "-Engine", "+Engine" }, announced);

            RumbleSource.PositionalData data = source.PositionData;
            // With the default positional data, distance 3 at angle 0 gives a quarter and distance
            // 5 gives nothing.
            Assert.Equal(0.25f, data.GetDistanceFactor(3f, 0f), 4);
            Assert.Equal(0f, data.GetDistanceFactor(5f, 0f));
            data.arc = 90f;                              // within 90 degrees of up: full; beyond: none
            Assert.Equal(1f, data.GetDistanceFactor(1f, 0f));
            Assert.Equal(0f, data.GetDistanceFactor(1f, 135f));
            source.transform.position = new Vector3(3f, 4f, 0f);
            // GetDistance gives the source's offset from the given transform. The new origin sits
            // at zero, so the offset equals the source position.
            Assert.Equal(new Vector3(3f, 4f, 0f), source.GetDistance(new GameObject("Origin").transform));
            // Adding a RumbleListenerValueGetter alone leaves the object carrying a
            // RumbleListener.
            Assert.NotNull(Make<RumbleListenerValueGetter>("Pad").GetComponent<RumbleListener>());
        }
        finally
        {
            RumbleSource.OnAddRumbleSource -= added;
            RumbleSource.OnRemoveRumbleSource -= removed;
        }
    }

    [Fact]
    public void ThreadSafeRandomDrawsOnAnotherThreadWithoutTheEngineRandom()
    {
        // Runs the draw on a fresh thread and joins it. An exception there is caught and surfaces
        // as a failed Assert.Null here, instead of escaping the worker thread.
        T OnWorker<T>(System.Func<T> draw)
        {
            T result = default(T);
            System.Exception error = null;
            Thread worker = new Thread(() => { try { result = draw(); } catch (System.Exception e) { error = e; } });
            worker.Start();
            worker.Join();
            Assert.Null(error);
            return result;
        }
        // Reset puts the engine random back at its start, so first is the value the next draw
        // after another Reset should give.
        EngineLoop.Reset();
        float first = UnityEngine.Random.value;
        EngineLoop.Reset();
        ThreadSafeRandom random = new ThreadSafeRandom();   // made on this thread, drawn from others
        Assert.True(OnWorker(random.Next) >= 0);
        Assert.InRange(OnWorker(() => random.Range(2f, 4f)), 2f, 4f);
        Assert.Equal(first, UnityEngine.Random.value);     // the engine's main-thread random is left alone
    }
}
