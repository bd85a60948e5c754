/*
 * Checks the Animator helpers by building scene objects inside EngineLoop.Build, then stepping
 * frames and reading Animator parameters, active flags, listener logs and transform scale. The
 * lever test follows one controller's Off and On states through state behaviours and
 * OnOffAnimatorEventsManagerFeedback. The parameter test sends values from an inspector setter, an
 * on-enable component, a copier and a trigger sensor into several animators. The punch test reads
 * scale frame by frame. Each test ends with NoErrors.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

/// <summary>The Animator helpers: state events, parameter setters and copies, and the punch feedback.</summary>
public class WorldAnimatorTests : WorldTest
{
    [Fact]
    public void StateEventsReachTheirListenersAndTheOnOffFeedback()
    {
        // Off and On are switched by the On bool. Off carries event id 1 and On carries id 0 named
        // "on". On also has an exit behaviour with id 7, which is the id the feedback's whenLeft
        // entry waits for.
        var lever = new RuntimeAnimatorController("Lever");
        lever.AddParameter("On", AnimatorControllerParameterType.Bool);
        lever.AddState("Off", 1f, true).AddBehaviour<CallEventBehaviour>(b => b.eventID = 1);
        lever.AddState("On", 1f, true)
            .AddBehaviour<CallEventBehaviour>(b => { b.eventID = 0; b.eventName = "on"; })
            .AddBehaviour<CallEventOnExitBehaviour>(b => b.eventID = 7);
        lever.AddTransition("Off", "On").When("On", AnimatorConditionMode.If);
        lever.AddTransition("On", "Off").When("On", AnimatorConditionMode.IfNot);
        // CheckStateBehaviour is added to the controller, not to a state. Listeners are registered
        // on it by state name through anim.GetBehaviour.
        lever.AddBehaviour<CheckStateBehaviour>();

        Animator anim = null;
        OnOffAnimatorEventsManagerFeedback feedback = null;
        GameObject light = null;
        // Counts calls to the whenLeft UnityEvent. The test expects it to rise only when On is
        // left while the feedback is enabled.
        int leftOn = 0;
        EngineLoop.Build(() =>
        {
            GameObject go = Obj("Lever");
            anim = go.AddComponent<Animator>();
            anim.runtimeAnimatorController = lever;
            feedback = go.AddComponent<OnOffAnimatorEventsManagerFeedback>();
            feedback.animator = anim;
            // Id 7 matches the CallEventOnExitBehaviour on the On state, so this entry is tied to
            // leaving On rather than entering it.
            var whenLeft = new AnimatorEventsManager.AnimatorStateAndEvent { stateEventID = 7, whatToHappen = new UnityEvent() };
            whenLeft.whatToHappen.AddListener(() => leftOn++);
            feedback.functions = new List<AnimatorEventsManager.AnimatorStateAndEvent> { whenLeft };
            light = Obj("Light", 0, 0, go.transform);
            feedback.whileOn.objects = new[] { light };
        });
        var states = new List<string>();
        AnimatorStateEventHandler onState = e => states.Add(e.ToString());
        AnimatorStateEventHandler once = null;
        // The once handler removes itself from inside its own call. The expected log of once,
        // OnEnter, OnExit shows two things: onState still gets that same enter event, and once is
        // not called again on exit.
        once = e => { states.Add("once"); anim.GetBehaviour<CheckStateBehaviour>().RemoveEventListener("On", once); };
        anim.GetBehaviour<CheckStateBehaviour>().AddEventListener("On", once);   // leaves while being called
        anim.GetBehaviour<CheckStateBehaviour>().AddEventListener("On", onState);
        var exits = new List<AnimatorStateEvent>();
        // The exit behaviour passes its AnimatorStateEvent value. One on-off cycle should log
        // exactly one OnExit.
        anim.GetBehaviour<CallEventOnExitBehaviour>().AddEventListener(exits.Add);
        Assert.False(light.activeSelf);

        // Each SetBool is followed by one Step, so the transition and its state events happen
        // within that frame. The light follows the On state through the feedback's whileOn
        // objects.
        anim.SetBool("On", true);
        EngineLoop.Step();
        Assert.True(light.activeSelf);
        anim.SetBool("On", false);
        EngineLoop.Step();
        Assert.False(light.activeSelf);
        // One full cycle enters On once and leaves it once, so leftOn is 1.
        Assert.Equal(1, leftOn);
        Assert.Equal(new[] { "once", "OnEnter", "OnExit" }, states);
        Assert.Equal(new[] { AnimatorStateEvent.OnExit }, exits);

        // The second cycle has onState removed and the feedback disabled. So states keeps its
        // three entries, leftOn stays 1 and the light stays off even while On is entered.
        anim.GetBehaviour<CheckStateBehaviour>().RemoveEventListener("On", onState);
        feedback.enabled = false;                        // unhooked while disabled
        anim.SetBool("On", true);
        EngineLoop.Step();
        anim.SetBool("On", false);
        EngineLoop.Step();
        Assert.False(light.activeSelf);
        Assert.Equal(1, leftOn);
        Assert.Equal(3, states.Count);
        NoErrors();
    }

    [Fact]
    public void ParameterHelpersSetCopyAndFollowTriggers()
    {
        // Body and Shadow share Speed and Alert, but Hits is an Int in Body and a Float in Shadow.
        // Hurt has no counterpart in Shadow.
        var body = new RuntimeAnimatorController("Body");
        body.AddParameter("Speed", AnimatorControllerParameterType.Float);
        body.AddParameter("Hits", AnimatorControllerParameterType.Int);
        body.AddParameter("Alert", AnimatorControllerParameterType.Bool);
        body.AddParameter("Hurt", AnimatorControllerParameterType.Trigger);
        body.AddState("Idle");
        var shadow = new RuntimeAnimatorController("Shadow");
        shadow.AddParameter("Speed", AnimatorControllerParameterType.Float);
        shadow.AddParameter("Alert", AnimatorControllerParameterType.Bool);
        shadow.AddParameter("Hits", AnimatorControllerParameterType.Float);   // another type: not copied
        shadow.AddState("Idle");

        Animator main = null, extra = null, copy = null, door = null;
        AnimatorsParameterOnInspector setter = null;
        AnimatorParameterOnEnable onEnable = null;
        EngineLoop.Build(() =>
        {
            GameObject go = Obj("Guard");
            main = go.AddComponent<Animator>();
            main.runtimeAnimatorController = body;
            extra = Obj("Helmet", 0, 0, go.transform).AddComponent<Animator>();
            extra.runtimeAnimatorController = body;
            // The assertions show that the setter drives main, the animator on its own object, as
            // well as each animator in moreAnimators.
            setter = go.AddComponent<AnimatorsParameterOnInspector>();
            setter.moreAnimators = new[] { extra };
            // Two Alert entries: the first sets true and the second leaves value at its default.
            // ExecuteAll applies both in order, so Alert ends false.
            setter.boolEvents = new[] { new AnimatorParameterOnInspector.BoolFeedbackEvent { parameterName = "Alert", value = true }, new AnimatorParameterOnInspector.BoolFeedbackEvent { parameterName = "Alert" } };
            setter.intEvents = new[] { new AnimatorParameterOnInspector.IntFeedbackEvent { parameterName = "Hits", value = 3 } };
            setter.floatEvents = new[] { new AnimatorParameterOnInspector.FloatFeedbackEvent { parameterName = "Speed", value = 2.5f } };
            setter.triggerEvents = new[] { new AnimatorParameterOnInspector.TriggerFeedbackEvent { parameterName = "Hurt" } };
            // After Build, Alert and Hurt are expected to be set on main. Disabling the component
            // later clears Alert.
            onEnable = go.AddComponent<AnimatorParameterOnEnable>();
            onEnable.boolName = "Alert";
            onEnable.mountOnAwake = true;
            onEnable.triggers.onEnable.Add(0);

            GameObject mirror = Obj("Mirror");
            copy = mirror.AddComponent<Animator>();
            copy.runtimeAnimatorController = shadow;
            AnimatorParameterCopy copier = mirror.AddComponent<AnimatorParameterCopy>();
            copier.copyFrom = main;
            copier.copyTo = copy;

            // The porch is a 4 by 1 trigger at y -5, and the sensor keeps the door's Inside and
            // Outside bools opposite. The ball starts above it at y -2 with a default (dynamic)
            // Rigidbody2D, so gravity carries it down through the porch.
            GameObject porch = Obj("Porch", 0, -5);
            porch.AddComponent<BoxCollider2D>().size = new Vector2(4, 1);
            porch.GetComponent<BoxCollider2D>().isTrigger = true;
            door = porch.AddComponent<Animator>();
            AnimatorParameterCollider sensor = porch.AddComponent<AnimatorParameterCollider>();
            sensor.animator = door;
            sensor.insideBool = "Inside";
            sensor.outsideBool = "Outside";
            GameObject ball = Obj("Ball", 0, -2);
            ball.AddComponent<CircleCollider2D>().radius = 0.2f;
            ball.AddComponent<Rigidbody2D>();
        });
        // Outside is already true before any contact, so the sensor sets its starting state during
        // Build.
        Assert.True(main.GetBool("Alert") && main.GetBool("Hurt"));    // mounted on awake, applied on enable
        Assert.True(door.GetBool("Outside") && !door.GetBool("Inside"));

        setter.ExecuteAll();
        Assert.Equal((2.5f, 3, false), (main.GetFloat("Speed"), main.GetInteger("Hits"), main.GetBool("Alert")));
        Assert.Equal((2.5f, 3), (extra.GetFloat("Speed"), extra.GetInteger("Hits")));
        // Index 0 is the Alert-true entry. Index 5 is past the single int entry, and it is
        // expected to change nothing and log no error.
        setter.ExecuteBoolEvent(0);
        setter.ExecuteIntEvent(5);                       // no such entry: ignored
        Assert.True(extra.GetBool("Alert"));
        // Disabling clears Alert on main even though the setter had just set it true.
        onEnable.enabled = false;
        Assert.False(main.GetBool("Alert"));

        // One step later copy shows Speed 4 and Alert false. Hits stays 0 because the two types
        // differ.
        main.SetFloat("Speed", 4f);
        EngineLoop.Step();
        Assert.Equal((4f, false, 0f), (copy.GetFloat("Speed"), copy.GetBool("Alert"), copy.GetFloat("Hits")));

        bool wasInside = false;
        // wasInside records any frame in which the sensor had flipped to Inside. After the ball
        // leaves the band, the sensor must be back on Outside.
        for (int i = 0; i < 90; i++)                     // the ball falls through the porch
        {
            EngineLoop.Step();
            wasInside |= door.GetBool("Inside") && !door.GetBool("Outside");
        }
        Assert.True(wasInside);
        Assert.True(door.GetBool("Outside") && !door.GetBool("Inside"));
        NoErrors();
    }

    [Fact]
    public void PunchSwellsAndSettlesWithoutDrifting()
    {
        // The tween targets the coin's own transform, with a punch of 0.5 on x and y.
        PunchFeedback punch = null;
        EngineLoop.Build(() =>
        {
            punch = Obj("Coin").AddComponent<PunchFeedback>();
            punch.toPunch = punch.transform;
            punch.punchTween.tweenPunch = new Vector3(0.5f, 0.5f, 0);
        });
        punch.Punch();
        // largest tracks how far x scale moved away from 1 over six frames. A value above 0.1
        // shows that the punch swelled.
        float largest = 0f;
        for (int i = 0; i < 6; i++)
        {
            EngineLoop.Step();
            largest = Mathf.Max(largest, Mathf.Abs(punch.transform.localScale.x - 1f));
        }
        Assert.True(largest > 0.1f);
        punch.Punch();                                   // again mid-way: starts from the first scale
        // After 0.3 seconds the scale must be exactly one again, so a second Punch made mid-way
        // does not build on the swollen scale.
        EngineLoop.Run(0.3f);
        Assert.Equal(Vector3.one, punch.transform.localScale);
        NoErrors();
    }
}
