/*
 * Tests scripted movers, switchables, fades, toggles, spike walkers, timed traps, pattern groups
 * and movement restrictions. Each test builds objects inside EngineLoop.Build, then steps or runs
 * the loop and checks positions, angles, active flags, sprites and event counts. Counter returns a
 * one-element array, and the tests read its first entry as the number of calls so far. Two helpers
 * build inputs. Events fills every slot of MovementRotationEvents with a new UnityEvent or
 * Enabler. Pattern wraps one GameObject in a DoPatterns.Pattern through Scenes.Set.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

/// <summary>Scripted movers and switchables, and keeping things inside limits.</summary>
public class WorldMoverTests : WorldTest
{
    /// <summary>
    /// Each call returns new instances, so two movers built from it share no listeners. The two
    /// Enablers have no objects until a test sets them.
    /// </summary>
    static MovementRotation.MovementRotationEvents Events()
    {
        return new MovementRotation.MovementRotationEvents
        {
            beforeAnyMovement = new UnityEvent(),
            afterAnyMovement = new UnityEvent(),
            afterAnyCompleteMovement = new UnityEvent(),
            afterPositiveCompleteMovement = new UnityEvent(),
            afterNegativeCompleteMovement = new UnityEvent(),
            stuffOnWhileMovement = new Enabler(),
            stuffOnWhilePositiveMoviment = new Enabler()
        };
    }

    [Fact]
    public void MoverGoesReturnsTogglesAndSnapsWithItsCompanion()
    {
        MovementRotation door = null;
        Transform gear = null;
        GameObject lights = null, opening = null, closing = null;
        EngineLoop.Build(() =>
        {
            GameObject go = Obj("Door", 0, 0);
            door = go.AddComponent<MovementRotation>();
            // With addWithBeginning, the offset 0,3 and the 90 degree turn are added to the start
            // pose at the origin. The gear starts at 5,0 but is expected at 0,3 afterwards, so a
            // tweened move takes the companion to the mover's own place.
            door.destinationPos = new Vector3(0, 3, 0);
            door.destinationRot = new Vector3(0, 0, 90);
            door.addWithBeginning = true;
            door.easingFunction = Ease.Linear;
            door.otherEvents = Events();
            lights = Obj("Lights", 0, 0, go.transform);
            door.otherEvents.stuffOnWhileMovement.objects = new[] { lights };
            gear = Obj("Gear", 5, 0).transform;
            door.toDoTheSameMovement = new[] { gear };
            MovementRotationEvents dirs = go.AddComponent<MovementRotationEvents>();
            opening = Obj("Opening", 0, 0, go.transform);
            closing = Obj("Closing", 0, 0, go.transform);
            dirs.whenPositiveMovement.objects = new[] { opening };
            dirs.whenNegativeMovement.objects = new[] { closing };
        });
        // The counters are created after Build, so only the explicit moves below are counted.
        int[] after = Counter(door.afterMovement), back = Counter(door.afterReturn);
        int[] before = Counter(door.otherEvents.beforeAnyMovement);
        int[] positive = Counter(door.otherEvents.afterPositiveCompleteMovement), negative = Counter(door.otherEvents.afterNegativeCompleteMovement);
        // One step while idle: the lights in stuffOnWhileMovement stay off.
        EngineLoop.Step();
        Assert.False(lights.activeSelf);

        // With a Linear ease, the door reaches y 1.5 of 3 after 0.5 s, which implies the move
        // takes one second.
        door.TurnOn();
        EngineLoop.Run(0.5f);
        Near(1.5f, door.transform.position.y, 0.05f);
        Assert.True(lights.activeSelf && opening.activeSelf && !closing.activeSelf);
        door.TurnOn();                                   // already going: ignored
        // The door has now run 0.5 + 0.6 = 1.1 s, past the end of the move. Position, angle and
        // gear are final. beforeAnyMovement, afterMovement and afterPositiveCompleteMovement have
        // each fired once, and afterReturn has not fired.
        EngineLoop.Run(0.6f);
        Near(new Vector3(0, 3), door.transform.position);
        Near(90f, Angle(door.transform), 0.5f);
        Near(new Vector3(0, 3), gear.position);          // the companion goes to the same place
        Assert.Equal((1, 1, 1, 0), (before[0], after[0], positive[0], back[0]));
        // At rest, the while-moving lights and the positive-direction object turn off again.
        Assert.False(lights.activeSelf || opening.activeSelf);
        Assert.True(door.HasDoneMovement());

        // Toggling from the done state starts the return. Half way through, the negative-direction
        // object is active.
        door.ToggleMovement();
        EngineLoop.Run(0.5f);
        Assert.True(closing.activeSelf);
        door.DoTheMovement();                            // turned round half way: the return ends unfinished
        EngineLoop.Run(1.1f);
        // before is now 3: the first move, the return and the second forward move. afterReturn
        // fired once for the turned-round return, while afterNegativeCompleteMovement did not
        // fire. The second forward move completed, so positive is 2.
        Assert.Equal((3, 1, 2, 0), (before[0], back[0], positive[0], negative[0]));
        Near(new Vector3(0, 3), door.transform.position);

        // No tween: the pose jumps back to the origin. The gear, which stood at 0,3, is shifted by
        // the same -3 in y and lands at 0,0.
        door.TurnOffImmediate();
        Near(Vector3.zero, door.transform.position);
        Near(0f, Angle(door.transform), 0.5f);
        Near(new Vector3(0, 0), gear.position);          // immediate moves shift the companion by the same amount
        door.TurnOff();                                  // already off: ignored
        door.timeToSnap = 2f;                            // shorter than the snap time: no tween
        // With timeToSnap at 2 the door is at 0,3 at once, with no Step. before stays 3, so a
        // snapped move does not raise beforeAnyMovement.
        door.Switch();
        Near(new Vector3(0, 3), door.transform.position);
        Assert.Equal(3, before[0]);
        NoErrors();
    }

    [Fact]
    public void SnappedMovesTellTheirDirectionAndPlaceCompanionsOnce()
    {
        MovementRotation door = null;
        Transform gear = null;
        EngineLoop.Build(() =>
        {
            door = Obj("Door", 0, 0).AddComponent<MovementRotation>();
            door.destinationPos = new Vector3(0, 3, 0);
            door.addWithBeginning = true;
            door.disableRotation = true;
            door.timeToSnap = 2f;                        // every move snaps
            gear = Obj("Gear", 5, 0).transform;
            door.toDoTheSameMovement = new[] { gear };
        });
        // Records OnEndMovementEvent's flag for each snapped move. Two forward moves and one
        // return give false, false, true.
        var ends = new List<bool>();
        door.OnEndMovementEvent += isReturn => ends.Add(isReturn);
        EngineLoop.Step();
        // The gear starts at 5,0. After two forward snaps it is at 0,3, not 0,6, so a repeated
        // forward move does not shift the companion again.
        door.DoTheMovement();
        door.DoTheMovement();                            // again: the companion stays at the target
        Near(new Vector3(0, 3), gear.position);
        door.ReturnToOriginalPosition();
        Assert.Equal(new[] { false, false, true }, ends);
        NoErrors();
    }

    [Fact]
    public void LocalMoverUnderAnOffsetParentKeepsToItsParentsSpace()
    {
        MovementRotation lift = null;
        Transform gear = null;
        EngineLoop.Build(() =>
        {
            // The frame is offset from the origin, so the parent's space differs from world space.
            // With localMovement the destination is taken in that space, and the lift's world x is
            // expected to stay 10.
            Transform frame = Obj("Frame", 10, 0).transform;
            lift = Obj("Lift", 10, 0, frame).AddComponent<MovementRotation>();
            lift.localMovement = true;
            lift.useDistanceToCalculateTime = true;
            lift.destinationPos = new Vector3(0, 4, 0);
            lift.addWithBeginning = true;
            lift.disableRotation = true;
            gear = Obj("Gear", 10, 0, frame).transform;
            lift.toDoTheSameMovement = new[] { gear };
        });
        EngineLoop.Step();
        lift.DoTheMovement();                            // 4 of 4 units left: the whole second
        // 1.1 s covers the whole move, so the lift ends at world 10,4.
        EngineLoop.Run(1.1f);
        Near(new Vector3(10, 4), lift.transform.position);
        lift.TurnOffImmediate();
        Near(new Vector3(10, 0), gear.position);         // moved back by what the lift moved
        // A destination Transform wins over destinationPos here: TurnOnImmediate puts the lift at
        // the mark's world position, 10,6.
        lift.destination = Obj("Mark", 10, 6).transform;
        lift.TurnOnImmediate();
        Near(new Vector3(10, 6), lift.transform.position);
        NoErrors();
    }

    [Fact]
    public void MoverTurnsBackOnContactAndFindsItsDestinationByRay()
    {
        MovementRotationInterruptOnCollision piston = null;
        MovementRotationRayCastDestination lift = null;
        EngineLoop.Build(() =>
        {
            GameObject go = Obj("Piston", 0, 0);
            // The piston is a 1 by 1 trigger on a kinematic body, moving up toward 0,10. The 1 by
            // 1 stone at y 5 lies in its path, so the two boxes meet when the piston's centre
            // reaches y 4.
            Box(go, 1, 1, 0).isTrigger = true;
            go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            piston = go.AddComponent<MovementRotationInterruptOnCollision>();
            piston.destinationPos = new Vector3(0, 10, 0);
            piston.disableRotation = true;
            piston.easingFunction = Ease.Linear;
            Box(Obj("Stone", 0, 5), 1, 1, 0);

            lift = Obj("Lift", 10, 0).AddComponent<MovementRotationRayCastDestination>();
            lift.disableRotation = true;
            // The ray only sees the ground layer. The roof is 2 tall and centred at y 6, so its
            // underside is at y 5, and that is where the lift is expected to stop.
            lift.layer = 1 << GroundLayer;
            Box(Obj("Roof", 10, 6), 4, 2);
        });
        EngineLoop.Step();
        piston.DoTheMovement();
        float highest = 0f;
        // 150 steps cover the rise, the turn at the stone and the trip back. The highest point
        // must fall between 3.5 and 4.5, and the piston must end at the origin without
        // HasDoneMovement.
        for (int i = 0; i < 150; i++)
        {
            EngineLoop.Step();
            highest = Mathf.Max(highest, piston.transform.position.y);
        }
        Assert.InRange(highest, 3.5f, 4.5f);
        Near(Vector3.zero, piston.transform.position);
        Assert.False(piston.HasDoneMovement());

        lift.DoTheMovement();
        EngineLoop.Run(1.1f);
        Near(new Vector3(10, 5), lift.transform.position);
        NoErrors();
    }

    [Fact]
    public void RotationAnimationTurnsForceIntoFramesAndIdles()
    {
        RotationAnimation wheel = null;
        SpriteRenderer look = null;
        // The wheel has eight frames and a minimum force of 0.5, so a single AddRotation below 0.5
        // is ignored.
        Sprite[] frames = Sprites(8);
        EngineLoop.Build(() =>
        {
            GameObject go = Obj("Wheel");
            look = go.AddComponent<SpriteRenderer>();
            wheel = go.AddComponent<RotationAnimation>();
            Scenes.Set(wheel, "layers", new[] { look });
            Scenes.Set(wheel, "animationLayers", new[] { new RotationAnimation.LayerAnimation { animation = frames } });
            Scenes.Set(wheel, "minimumForce", 0.5f);
            Scenes.Set(wheel, "ifIdle", new RotationAnimation.IdleAnimationProperties { hasIdleAnimation = true, timeIdleToStart = 0.5f });
        });
        EngineLoop.Step();
        Assert.Same(frames[0], look.sprite);
        // The expected frames fit the running total taken down to a whole frame and wrapped into
        // eight frames. 1.5 + 1 = 2.5 gives frame 2. 2.5 − 3 = −0.5 wraps to 7.5, which gives
        // frame 7.
        wheel.AddRotation(1.5f);
        wheel.AddRotation(1f);
        EngineLoop.Step();
        Assert.Same(frames[2], look.sprite);
        wheel.AddRotation(-3f);                          // past zero backwards wraps to the last frames
        wheel.AddRotation(0.2f);                         // under the minimum: ignored
        EngineLoop.Step();
        Assert.Same(frames[7], look.sprite);

        // With hasIdleAnimation and timeIdleToStart 0.5, an idle wheel should cycle sprites on its
        // own. Over 90 steps more than three distinct sprites must appear.
        var seen = new HashSet<Sprite>();
        for (int i = 0; i < 90; i++)
        {
            EngineLoop.Step();
            seen.Add(look.sprite);
        }
        Assert.True(seen.Count > 3, "idle animation showed " + seen.Count + " frames");

        wheel.enabled = false;
        wheel.AddRotation(3f);                           // ignored while disabled
        wheel.enabled = true;                            // back to rest
        EngineLoop.Step();
        Assert.Same(frames[0], look.sprite);
        NoErrors();
    }

    [Fact]
    public void RotationAnimationRestsOnItsInitialFrameFromTheStart()
    {
        SpriteRenderer look = null;
        Sprite[] frames = Sprites(8);
        EngineLoop.Build(() =>
        {
            GameObject go = Obj("Wheel");
            look = go.AddComponent<SpriteRenderer>();
            RotationAnimation wheel = go.AddComponent<RotationAnimation>();
            Scenes.Set(wheel, "layers", new[] { look });
            Scenes.Set(wheel, "animationLayers", new[] { new RotationAnimation.LayerAnimation { animation = frames } });
            Scenes.Set(wheel, "initialFrame", 3);
        });
        // No rotation is added, yet after the first step the wheel shows frame 3 from initialFrame
        // instead of frame 0.
        EngineLoop.Step();
        Assert.Same(frames[3], look.sprite);
        NoErrors();
    }

    [Fact]
    public void SwitchablesTurnTheirTargetsOnAndOff()
    {
        SimpleSwitchable simple = null;
        DelayedSwitchable delayed = null;
        OnlyImmediateSwitchable immediate = null;
        GameObject shown = null, hidden = null;
        Switchable[] lamps = null, pair = null;
        EngineLoop.Build(() =>
        {
            simple = Obj("Lever").AddComponent<SimpleSwitchable>();
            shown = Obj("Shown");
            hidden = Obj("Hidden");
            simple.activatedWhenOn = new[] { shown };
            // This array and the toggle's objectsToToggle below both contain a null entry. Both
            // tests still expect NoErrors to pass.
            simple.deactivatedWhenOn = new[] { hidden, null };
            simple.behaviours.enabledWhenOn = new Behaviour[] { shown.AddComponent<Animator>() };
            lamps = Enumerable.Range(0, 3).Select(i => Obj("Lamp" + i).AddComponent<Switchable>()).ToArray();
            delayed = Obj("Row").AddComponent<DelayedSwitchable>();
            delayed.switchables = lamps;
            delayed.firstDelay = 0.2f;
            delayed.delay = 0.5f;
            pair = Enumerable.Range(0, 2).Select(i => Obj("Gate" + i).AddComponent<Switchable>()).ToArray();
            immediate = Obj("Gates").AddComponent<OnlyImmediateSwitchable>();
            immediate.switchables = pair;
        });
        // whenTurnOn fires once from TurnOn. whenTurnOff is counted once, from TurnOffImmediate,
        // even though the silent Switch had already turned the lever off.
        int[] on = Counter(simple.whenTurnOn), off = Counter(simple.whenTurnOff);
        simple.TurnOn();
        Assert.True(simple.isOn && shown.activeSelf && !hidden.activeSelf && shown.GetComponent<Animator>().enabled);
        simple.Switch();                                 // sets the state without the events
        Assert.True(!simple.isOn && !shown.activeSelf && hidden.activeSelf);
        simple.TurnOffImmediate();
        Assert.Equal((1, 1), (on[0], off[0]));

        // With firstDelay 0.2 and delay 0.5, the lamps come on at 0.2, 0.7 and 1.2 s. The checks
        // at 0.25, 0.75 and 1.25 s therefore see one, two and three lamps on.
        delayed.TurnOn();
        EngineLoop.Run(0.25f);
        Assert.Equal(new[] { true, false, false }, lamps.Select(l => l.IsOn()));
        EngineLoop.Run(0.5f);
        Assert.Equal(new[] { true, true, false }, lamps.Select(l => l.IsOn()));
        // The second TurnOn at 0.75 s does not restart the row: lamp 2 still comes on by 1.25 s.
        delayed.TurnOn();                                // already on: the row goes on as it was
        EngineLoop.Run(0.5f);
        Assert.True(lamps.All(l => l.IsOn()));
        delayed.TurnOffImmediate();
        Assert.True(lamps.All(l => !l.IsOn()));
        delayed.waitsForCommandOn = true;                // waits for the command
        delayed.TurnOn();
        // A full second passes after TurnOn with lamp 0 still off. After CommandStart, the 0.2 s
        // first delay has passed by 0.25 s, so lamp 0 is on.
        EngineLoop.Run(1f);
        Assert.False(lamps[0].IsOn());
        delayed.CommandStart();
        EngineLoop.Run(0.25f);
        Assert.True(lamps[0].IsOn());

        immediate.TurnOn();                              // only the immediate calls reach the targets
        immediate.Switch();
        Assert.True(pair.All(g => !g.IsOn()));
        immediate.TurnOnImmediate();
        Assert.True(pair.All(g => g.IsOn()));
        immediate.TurnOffImmediate();
        Assert.True(pair.All(g => !g.IsOn()));
        NoErrors();
    }

    [Fact]
    public void FadesTweenColourAndAlphaAndHideAfterFadingOut()
    {
        Fade fade = null, child = null;
        SpriteRenderer look = null, childLook = null;
        CanvasGroupFade panel = null;
        EngineLoop.Build(() =>
        {
            GameObject go = Obj("Curtain");
            look = go.AddComponent<SpriteRenderer>();
            fade = go.AddComponent<Fade>();
            fade.easingFunction = Ease.Linear;
            fade.signalsToChildFades = true;
            // signalsToChildFades makes the child Fade follow this one. disableImageAfterFadeOut
            // turns the renderer off once it reaches black.
            fade.disableImageAfterFadeOut = true;
            GameObject c = Obj("Fringe", 0, 0, go.transform);
            childLook = c.AddComponent<SpriteRenderer>();
            child = c.AddComponent<Fade>();
            GameObject p = Obj("Panel");
            p.AddComponent<CanvasGroup>();
            panel = p.AddComponent<CanvasGroupFade>();
            panel.fadeDuration = 0.5f;
        });
        Assert.Equal(Color.black, look.color);           // awakes faded out
        Assert.Equal(0f, panel.GetComponent<CanvasGroup>().alpha);

        fade.TurnOn();
        EngineLoop.Run(0.5f);
        // With a Linear ease, red is 0.5 after 0.5 s, so the fade from black to white takes one
        // second. By 1.1 s both the curtain and its child are white.
        Near(0.5f, look.color.r, 0.03f);
        EngineLoop.Run(0.6f);
        Assert.Equal(Color.white, look.color);
        Assert.Equal(Color.white, childLook.color);      // the child fade follows

        fade.Switch();                                   // faded in: switching fades out, then hides
        EngineLoop.Run(1.1f);
        Assert.Equal(Color.black, look.color);
        Assert.False(look.enabled);
        // TurnOnImmediate turns the renderer back on at once. The colour is only white after the
        // next step.
        fade.TurnOnImmediate();
        Assert.True(look.enabled);
        EngineLoop.Step();
        Assert.Equal(Color.white, look.color);

        panel.TurnOn();
        EngineLoop.Run(0.25f);
        // With fadeDuration 0.5, alpha is about half way after 0.25 s. TurnOffImmediate returns it
        // to 0 without stepping.
        Near(0.5f, panel.GetComponent<CanvasGroup>().alpha, 0.05f);
        panel.TurnOffImmediate();
        Assert.Equal(0f, panel.GetComponent<CanvasGroup>().alpha);
        NoErrors();
    }

    [Fact]
    public void ToggleFlipsItsTargetsSpawnsAndCleansUp()
    {
        ToggleActive toggle = null;
        ToggleActiveOnTrigger zone = null;
        GameObject door = null, bars = null, secret = null;
        Rigidbody2D ball = null;
        EngineLoop.Build(() =>
        {
            door = Obj("Door");
            bars = Obj("Bars");
            toggle = Obj("Switch", 3, 0).AddComponent<ToggleActive>();
            toggle.objectsToToggle = new[] { door, null };
            toggle.behavioursToToggle = new Behaviour[] { bars.AddComponent<Animator>() };
            // OnAwake flips the targets during Build: the door, active at creation, ends inactive,
            // and the bars' animator ends disabled.
            toggle.OnAwake = true;
            toggle.instantiateOnToggle.prefabsToInstantiate = new[] { Prefab("Spark") };
            toggle.instantiateOnToggle.rotationMode = InstantiatePrefabsHelper.InstatiationRotationMode.TRANSFORM;
            toggle.afterTrigger = ToggleActive.AfterwardsStyle.DELETE_SCRIPT;

            GameObject z = Obj("Zone", 0, -5);
            z.AddComponent<BoxCollider2D>().size = new Vector2(4, 2);
            zone = z.AddComponent<ToggleActiveOnTrigger>();
            secret = Obj("Secret");
            zone.objectsToToggle = new[] { secret };
            // The zone's toggle runs on the first step and hides the secret. The zone's collider
            // is expected to be a trigger even though the test never set isTrigger.
            zone.OnStart = true;
            zone.afterTrigger = ToggleActive.AfterwardsStyle.DEACTIVATE_OBJECT;
            GameObject b = Obj("Ball", 0, -2);
            b.AddComponent<CircleCollider2D>().radius = 0.25f;
            ball = b.AddComponent<Rigidbody2D>();
        });
        Assert.False(door.activeSelf);
        Assert.False(bars.GetComponent<Animator>().enabled);
        Assert.True(zone.GetComponent<Collider2D>().isTrigger);
        EngineLoop.Step();
        Assert.False(secret.activeSelf);

        toggle.ToggleEverything();
        Assert.True(door.activeSelf && bars.GetComponent<Animator>().enabled);
        // The spark is spawned at the switch's position, 3,0.
        Near(new Vector3(3, 0), GameObject.Find("Spark(Clone)").transform.position);
        EngineLoop.Step();
        // Unity's overloaded equality reports a destroyed component as null, so this check passes
        // once DELETE_SCRIPT has removed the toggle after the step.
        Assert.True(toggle == null);                     // deletes itself afterwards

        EngineLoop.Run(1.5f);                            // the ball falls into the zone
        // The ball falls into the zone and flips the secret back on. DEACTIVATE_OBJECT then
        // deactivates the zone's own object.
        Assert.True(secret.activeSelf);
        Assert.False(zone.gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void WalkingSpikeLeavesATrailOfSpikes()
    {
        WalkingSpike walker = null;
        EngineLoop.Build(() =>
        {
            walker = Obj("SpikeWalker", 0, 0).AddComponent<WalkingSpike>();
            walker.spikePrefab = Prefab("Spike").AddComponent<Switchable>();
            walker.stayDuration = 0.5f;
            walker.nSpikes = 3;
        });
        EngineLoop.Step();
        // Exactly three Switchables are found after one step, all off, so the walker has created
        // nSpikes spikes ahead of time.
        Switchable[] spikes = Object.FindObjectsOfType<Switchable>();
        Assert.Equal(3, spikes.Length);
        Assert.True(spikes.All(s => !s.IsOn()));

        EngineLoop.Run(0.6f);
        walker.transform.position = new Vector3(2, 0, 0);
        EngineLoop.Run(0.5f);
        walker.transform.position = new Vector3(4, 0, 0);
        EngineLoop.Run(0.5f);
        // The walker stands at 0, then at 2, then at 4. At the end only the spikes at x 2 and x 4
        // are expected to be on.
        Switchable[] lit = spikes.Where(s => s.IsOn()).OrderBy(s => s.transform.position.x).ToArray();
        Assert.Equal(new[] { 2f, 4f }, lit.Select(s => s.transform.position.x));
        NoErrors();
    }

    [Fact]
    public void OffPreOnCyclesThroughItsStatesAndSkipsNegativeOnes()
    {
        OffPreOn trap = null, quick = null;
        EngineLoop.Build(() =>
        {
            trap = Obj("Trap").AddComponent<OffPreOn>();
            trap.offDuration = 1f;
            trap.preDuration = 0.5f;
            trap.onDuration = 1f;
            quick = Obj("Quick").AddComponent<OffPreOn>();
            quick.offDuration = 1f;
            quick.preDuration = -1f;                     // no warning: off goes straight on
            quick.onDuration = 0f;                       // and stays on
        });
        var log = new List<string>();
        trap.turnedOff.AddListener(() => log.Add("off"));
        trap.turnedPre.AddListener(() => log.Add("pre"));
        trap.turnedOn.AddListener(() => log.Add("on"));
        int[] quickPre = Counter(quick.turnedPre), quickOn = Counter(quick.turnedOn);
        // The listeners are added after Build. The trap's phases last 1 + 0.5 + 1 s, so 2.6 s
        // covers one full cycle plus the start of the next off, and the animator's Off bool is set
        // again.
        EngineLoop.Run(2.6f);
        Assert.Equal(new[] { "off", "pre", "on", "off" }, log);
        Assert.True(trap.GetComponent<Animator>().GetBool("Off"));
        EngineLoop.Run(2f);
        // After 4.6 s in all, quick has never raised turnedPre and has raised turnedOn once, so an
        // on-duration of zero does not cycle back.
        Assert.Equal((0, 1), (quickPre[0], quickOn[0]));
        NoErrors();
    }

    [Fact]
    public void PatternsStepThroughTheirGroupsAndRelayToJointEvents()
    {
        DoPatterns patterns = null;
        GameObject a = null, b = null, c = null;
        DoEvent spawn = null;
        JointEvent joint = null;
        EngineLoop.Build(() =>
        {
            GameObject go = Obj("Boss");
            patterns = go.AddComponent<DoPatterns>();
            a = Obj("A", 0, 0, go.transform);
            b = Obj("B", 0, 0, go.transform);
            c = Obj("C", 0, 0, go.transform);
            spawn = Obj("Spawn", 0, 0, go.transform).AddComponent<DoEvent>();
            var first = new DoPatterns.PatternGroup { style = DoPatterns.PatternGroup.PatternGroupStyle.Loop };
            first.patterns.Add(Pattern(a));
            first.patterns.Add(Pattern(b));
            var second = new DoPatterns.PatternGroup();
            DoPatterns.Pattern last = Pattern(c);
            last.AddEvent(spawn);
            second.patterns.Add(last);
            patterns.patternGroups = new List<DoPatterns.PatternGroup> { first, second };
            joint = go.AddComponent<JointEvent>();
        });
        int[] spawned = Counter(spawn.unityEvent), relayed = Counter(joint.theEvent);
        Assert.False(a.activeSelf || b.activeSelf || c.activeSelf);

        // The first Invoke shows B, and InvokeEvent then shows A. NextGroupAndInvoke(false) moves
        // to the second group, shows C and fires spawn. After these three calls the joint event
        // has relayed 3 times.
        patterns.Invoke();
        Assert.True(b.activeSelf && !a.activeSelf);
        patterns.InvokeEvent();
        Assert.True(a.activeSelf && !b.activeSelf);
        patterns.NextGroupAndInvoke(false);
        Assert.True(c.activeSelf && !a.activeSelf);
        Assert.Equal((1, 3), (spawned[0], relayed[0]));
        patterns.NextGroup();                            // already the last group: stays
        patterns.Invoke();
        Assert.Equal(2, spawned[0]);
        // The next Invoke and this call each relay, bringing the count to 5. With the joint event
        // disabled, the following Invoke leaves it at 5.
        patterns.NextGroupAndInvoke(true);               // looping: back to the first group
        Assert.True(b.activeSelf && !c.activeSelf);

        joint.enabled = false;
        patterns.Invoke();
        Assert.Equal(5, relayed[0]);
        patterns.enabled = false;                        // disabling hides the current group
        Assert.False(a.activeSelf || b.activeSelf);
        NoErrors();
    }

    /// <summary>
    /// Sets the pattern's whatToDo by field name through Scenes.Set, so the pattern shows only the
    /// given object.
    /// </summary>
    static DoPatterns.Pattern Pattern(GameObject show)
    {
        var p = new DoPatterns.Pattern();
        Scenes.Set(p, "whatToDo", new Enabler { objects = new[] { show } });
        return p;
    }

    [Fact]
    public void DoEventFiresOnEnableNowOrAfterTheFrame()
    {
        DoEvent now = null, later = null, fixedLater = null;
        int nowCount = 0;
        EngineLoop.Build(() =>
        {
            now = Obj("Now").AddComponent<DoEvent>();
            now.doOnEnable = true;
            now.unityEvent.AddListener(() => nowCount++);
            later = Obj("Later").AddComponent<DoEvent>();
            later.doOnEnable = later.doNextFrame = true;
            fixedLater = Obj("FixedLater").AddComponent<DoEvent>();
            fixedLater.doOnEnable = fixedLater.doNextFixedFrame = true;
        });
        int[] laterCount = Counter(later.unityEvent), fixedCount = Counter(fixedLater.unityEvent);
        // now fires during Build. later waits for one Step. fixedLater has fired by 0.1 s of run
        // time. Re-enabling later fires it again on the next frame.
        Assert.Equal((1, 0, 0), (nowCount, laterCount[0], fixedCount[0]));
        EngineLoop.Step();
        Assert.Equal(1, laterCount[0]);
        EngineLoop.Run(0.1f);
        Assert.Equal((1, 1, 1), (nowCount, laterCount[0], fixedCount[0]));
        later.gameObject.SetActive(false);
        later.gameObject.SetActive(true);
        EngineLoop.Step();
        Assert.Equal(2, laterCount[0]);
        NoErrors();
    }

    [Fact]
    public void RestrictionKeepsThingsInsideCirclesAndRectangles()
    {
        MovementRestriction leash = null, fence = null;
        AIK_FollowPlayer bat = null;
        Animator feedback = null;
        EngineLoop.Build(() =>
        {
            GameObject go = Obj("Bat", 0, 0);
            bat = go.AddComponent<AIK_FollowPlayer>();
            bat.maxVelocity = 10f;
            bat.onlyDampIfTargetIsAlive = false;
            leash = go.AddComponent<MovementRestriction>();
            leash.toRestrict = go.transform;
            // The circle has radius 3 around the bat's start at the origin. forceForceables lets
            // the restriction act on the bat's movement.
            leash.restriction.circle = new Circle { radius = 3f };
            leash.forceForceables = true;

            GameObject crate = Obj("Crate", 20, 0);
            fence = crate.AddComponent<MovementRestriction>();
            fence.toRestrict = crate.transform;
            fence.restriction.shape = Restriction.Shape.Rectangle;
            // The rectangle is relative to the pen at 20,0, so it spans x 15 to 25 and y -5 to 5.
            // The crate's 2 by 2 box must fit inside it.
            fence.restriction.rect = new Rect(-5, -5, 10, 10);
            fence.restriction.relativeTo = Obj("Pen", 20, 0).transform;
            fence.restrictBounds = crate.AddComponent<Rigidbody2D>();
            fence.restrictBounds.bodyType = RigidbodyType2D.Kinematic;
            crate.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
            crate.AddComponent<CircleCollider2D>().isTrigger = true;   // triggers are not part of the bounds
            feedback = crate.AddComponent<Animator>();
            fence.onRestricted.animator = feedback;
            fence.onRestricted.triggerName = "Bump";
        });
        EngineLoop.Step();
        bat.ApplyForce(new Vector2(6, 0), ForceMode2D.Impulse);
        float farthest = 0f;
        for (int i = 0; i < 120; i++)
        {
            EngineLoop.Step();
            // farthest tracks distance from the origin after the impulse. It may not pass 3.01, so
            // the bat never leaves the circle.
            farthest = Mathf.Max(farthest, bat.transform.position.magnitude);
        }
        Assert.True(farthest <= 3.01f, "went out to " + farthest);
        leash.enabled = false;                           // each push back slowed the bat down
        float x0 = bat.transform.position.x;
        EngineLoop.Run(0.5f);
        // With the leash off, the bat's x speed over 0.5 s must lie between 0.1 and 3 units per
        // second.
        Assert.InRange((bat.transform.position.x - x0) / 0.5f, 0.1f, 3f);

        int bumps = 0;
        for (int i = 0; i < 3; i++)                      // pushed out three frames running: one feedback
        {
            // Placed at 25,-4.5, the crate's box pokes out, and the fence pushes it back to 24,-4
            // so the box's edges sit on the rectangle's. The Bump bool is cleared after each
            // frame, and only one of the three frames shows it set.
            fence.transform.position = new Vector3(25, -4.5f, 0);
            EngineLoop.Step();
            Near(new Vector3(24, -4), fence.transform.position);
            if (feedback.GetBool("Bump")) bumps++;
            feedback.SetBool("Bump", false);
        }
        Assert.Equal(1, bumps);
        NoErrors();
    }
}
