/*
 * Tests the effect components: effect systems and their trigger, repeat, timed, region and
 * children variants, particle wrappers, text effects, the effect manager, the object pool,
 * ghosting and a sprite-based line. Prefabs come from WorldTest.Prefab and are inactive, so
 * Instances, which relies on FindObjectsOfType, only finds active clones, and hidden finished
 * effects drop out of the counts. Much of what is asserted is reuse: a finished reusable effect is
 * hidden and handed out again, so a clone count shows how many were needed at the same time. Each
 * test runs its scene through EngineLoop and ends with NoErrors.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Visual effects, effect systems, particles, texts and pooling.</summary>
public class WorldVfxTests : WorldTest
{
    /// <summary>
    /// Builds one effect-system entry whose prefab appears time seconds after Play, with a new
    /// SoundEffect filling the sfx slot.
    /// </summary>
    static VFXSystem.VFXandTimes Entry(GameObject prefab, float time = 0f)
    {
        return new VFXSystem.VFXandTimes { vfxPrefab = prefab, timeToAppear = time, sfx = new SoundEffect() };
    }

    /// <summary>
    /// The prefab stays inactive under the prefab holder and only its clones run.
    /// </summary>
    GameObject Effect(string name)
    {
        GameObject prefab = Prefab(name);
        prefab.AddComponent<VFX>();
        return prefab;
    }

    /// <summary>
    /// Clones are named with the "(Clone)" suffix. Inactive ones are not returned.
    /// </summary>
    static Transform[] Instances(string name)
    {
        return Object.FindObjectsOfType<Transform>().Where(t => t.name == name + "(Clone)").ToArray();
    }

    [Fact]
    public void EffectSystemPlaysItsEffectsInTimeAndReusesFinishedOnes()
    {
        VFXSystem system = null;
        VFXEvents events = null;
        VFX lone = null;
        EngineLoop.Build(() =>
        {
            GameObject go = Obj("Explosion", 2, 0);
            system = go.AddComponent<VFXSystem>();
            system.vfxs = new[] { Entry(Effect("Flash")), Entry(Effect("Smoke"), 0.5f) };
            // With sameParent set, the flash must be created as a child of the system at its
            // position. The smoke has no such setting.
            system.vfxs[0].sameParent = true;
            events = go.AddComponent<VFXEvents>();
            events.whereToGetFrom = go.transform;
            lone = Obj("Lone").AddComponent<VFX>();
        });
        int[] finished = Counter(events.onFinishVFX);
        system.Play();
        Transform flash = Instances("Flash").Single();
        Assert.Equal(system.transform, flash.parent);
        Near(new Vector3(2, 0), flash.position);
        Assert.True(system.IsPlaying());
        // After 0.55 s the smoke at 0.5 s has appeared, onFinishVFX has fired once and the system
        // is no longer playing. The system therefore finishes once its last entry has appeared,
        // even though that smoke is still shown.
        EngineLoop.Run(0.55f);
        Assert.Single(Instances("Smoke"));
        Assert.Equal(1, finished[0]);
        Assert.False(system.IsPlaying());

        flash.GetComponent<VFX>().Finish();              // reusable: only hidden
        Assert.False(flash.gameObject.activeSelf);
        // Moving the system before the replay checks that the reused flash is placed at the new
        // position (5, 0).
        system.transform.position = new Vector3(5, 0, 0);
        system.Play();
        EngineLoop.Run(0.55f);
        Assert.Single(Instances("Flash"));
        Assert.True(flash.gameObject.activeSelf);
        Near(new Vector3(5, 0), flash.position);
        Transform[] smokes = Instances("Smoke");
        // The first smoke was never finished, so it cannot be reused and a second clone is made.
        Assert.Equal(2, smokes.Length);                   // the first smoke still plays: a second one
        system.Stop();
        // Stop must hide every smoke it started.
        Assert.All(smokes, s => Assert.False(s.gameObject.activeSelf));
        system.Play();
        system.Stop();                                    // stopped mid-sequence: no smoke comes later
        Assert.False(system.IsPlaying());
        EngineLoop.Run(0.55f);
        Assert.All(smokes, s => Assert.False(s.gameObject.activeSelf));
        // The earlier Play and Stop must cancel the smoke that was still pending, and 0.55 s later
        // none has come back.
        system.enabled = false;                           // a disabled system drops the call
        system.Play();
        Assert.False(system.IsPlaying());

        int done = 0;
        // The callback passed to Play must run once, even though Finish is called twice.
        lone.Play(() => done++);
        lone.Finish();
        lone.Finish();
        Assert.Equal(1, done);                            // one-shot callback
        EngineLoop.Step();
        Assert.True(lone == null);                        // not reusable: destroyed
        NoErrors();
    }

    [Fact]
    public void EffectSystemVariantsPlayOnTriggerRepeatedlyOverTimeAndInARegion()
    {
        VFXSystemOnTrigger splash = null;
        VFXSystemPlayMultipleTimes triple = null;
        VFXSystemPlayOverTime drizzle = null;
        VFXSystemRegion sparks = null;
        VFXSystemChildren lights = null;
        GameObject[] bulbs = null;
        EngineLoop.Build(() =>
        {
            GameObject water = Obj("Water", 0, -5);
            water.AddComponent<BoxCollider2D>().isTrigger = true;
            water.GetComponent<BoxCollider2D>().size = new Vector2(20, 1);
            splash = water.AddComponent<VFXSystemOnTrigger>();
            splash.vfxs = new[] { Entry(Effect("Splash")) };
            // Only layer 10 is in the mask. The stone is on layer 10 at x -3 and the leaf on layer
            // 0 at x 3. Both fall onto the trigger strip at y -5.
            splash.whatToPlayWith = 1 << 10;
            // The tuple array is deconstructed into name, x and layer.
            foreach (var (name, x, layer) in new[] { ("Stone", -3f, 10), ("Leaf", 3f, 0) })
            {
                GameObject body = Obj(name, x, -2);
                body.layer = layer;
                body.AddComponent<CircleCollider2D>().radius = 0.2f;
                body.AddComponent<Rigidbody2D>();
            }

            // The repeat wrapper sits on the same object as a VFXSystem and plays that sibling's
            // entries. The test expects three plays from one call.
            triple = Obj("Triple", 20, 0).AddComponent<VFXSystem>().gameObject.AddComponent<VFXSystemPlayMultipleTimes>();
            triple.GetComponent<VFXSystem>().vfxs = new[] { Entry(Effect("Pop")) };
            // The drizzle gets no call, so it must start playing on its own.
            drizzle = Obj("Drizzle", 30, 0).AddComponent<VFXSystem>().gameObject.AddComponent<VFXSystemPlayOverTime>();
            drizzle.GetComponent<VFXSystem>().vfxs = new[] { Entry(Effect("Drop")) };
            drizzle.timeBetweenPlays = 0.5f;
            drizzle.playsAtTheSameTime = 2;

            sparks = Obj("Sparks", 40, 10).AddComponent<VFXSystemRegion>();
            sparks.vfxs = new[] { Entry(Effect("Spark")) };
            // The rect is relative to the system at (40, 10), which gives x 38..42 and y 9..11.
            sparks.regionRect = new Rect(-2, -1, 4, 2);

            lights = Obj("Garland", 50, 0).AddComponent<VFXSystemChildren>();
            lights.loop = true;
            lights.delayBetweenPlays = 0.2f;
            bulbs = Enumerable.Range(0, 2).Select(i => Obj("Bulb" + i, 50 + i, 0, lights.transform)).ToArray();
            foreach (GameObject b in bulbs)
            {
                b.AddComponent<VFX>();
                b.SetActive(false);
            }
        });
        triple.PlayMultipleTimes();
        for (int i = 0; i < 5; i++) sparks.Play();
        lights.Play();
        EngineLoop.Run(0.3f);
        // The delay is 0.2 s, so at 0.3 s only the first child is shown.
        Assert.True(bulbs[0].activeSelf && !bulbs[1].activeSelf);
        // By 1.5 s the stone has hit the water and both bulbs have shown. Because of loop, the
        // garland is still playing.
        EngineLoop.Run(1.2f);

        Transform drop = Assert.Single(Instances("Splash"));
        Near(-3f, drop.position.x, 0.01f);               // where the stone fell in; the leaf's layer is ignored
        Assert.Equal(3, Instances("Pop").Length);
        Assert.Equal(6, Instances("Drop").Length);       // at 0, 0.5 and 1 s, two at a time
        Transform[] spots = Instances("Spark");
        Assert.Equal(5, spots.Length);
        Assert.All(spots, s =>
        {
            Assert.InRange(s.position.x, 38f, 42f);
            Assert.InRange(s.position.y, 9f, 11f);
            // Each spark must face outward: its up vector points from the region's centre to the
            // spark.
            Near(((Vector2)s.position - new Vector2(40, 10)).normalized, (Vector2)s.up, 0.01f);
        });
        Assert.True(bulbs.All(b => b.activeSelf));
        Assert.True(lights.IsPlaying());
        lights.Stop();
        Assert.False(lights.IsPlaying());
        NoErrors();
    }

    [Fact]
    public void ChildrenSystemPlaysEachChildOnceOrLoopsWithoutFreezing()
    {
        VFXSystemChildren once = null, empty = null;
        GameObject[] bulbs = null;
        EngineLoop.Build(() =>
        {
            once = Obj("Garland").AddComponent<VFXSystemChildren>();
            once.delayBetweenPlays = 0.2f;
            bulbs = Enumerable.Range(0, 2).Select(i => Obj("Bulb" + i, i, 0, once.transform)).ToArray();
            foreach (GameObject b in bulbs)
            {
                b.AddComponent<VFX>();
                b.SetActive(false);
            }
            empty = Obj("Bare").AddComponent<VFXSystemChildren>();
            empty.loop = true;
        });
        int done = 0;
        once.OnFinish += () => done++;
        // Finish is not reported at once. It is reported only after both children have shown,
        // which takes two 0.2 s delays.
        once.Play();                                     // loop off (the default): each child once, then finish
        Assert.Equal(0, done);
        EngineLoop.Run(0.5f);
        Assert.True(bulbs.All(b => b.activeSelf));
        Assert.Equal(1, done);
        Assert.False(once.IsPlaying());

        // Play runs on a background thread joined with a 5 s limit. If it never returned, the test
        // would fail there instead of hanging, and IsBackground keeps such a thread from holding
        // the process open.
        var play = new System.Threading.Thread(() => empty.Play()) { IsBackground = true };
        play.Start();
        Assert.True(play.Join(5000), "a loop with no children froze the game");
        EngineLoop.Run(0.1f);
        // With no children, the looping system must still count as playing until it is stopped.
        Assert.True(empty.IsPlaying());
        empty.Stop();
        NoErrors();
    }

    [Fact]
    public void ParticleEffectsPlayStopFinishAndFollowDistance()
    {
        ParticleBurstVFX burst = null, curved = null;
        ParticleLoopVariableMinMax loop = null;
        ParticleChangeByDistance wind = null;
        Transform walker = null;
        EngineLoop.Build(() =>
        {
            GameObject b = Obj("Burst");
            var main = b.AddComponent<ParticleSystem>().main;
            main.startLifetime = 1f;
            burst = b.AddComponent<ParticleBurstVFX>();
            GameObject c = Obj("Curved");
            var curveMain = c.AddComponent<ParticleSystem>().main;
            // In curve mode the longest lifetime is the curve's maximum, 0.5, times the multiplier
            // 2, which is 1 s, the same as the constant burst.
            curveMain.startLifetime = new ParticleSystem.MinMaxCurve { mode = ParticleSystemCurveMode.Curve, curve = AnimationCurve.Linear(0, 0.2f, 1, 0.5f), curveMultiplier = 2f };
            curved = c.AddComponent<ParticleBurstVFX>();
            GameObject l = Obj("Loop");
            l.AddComponent<ParticleSystem>();
            loop = l.AddComponent<ParticleLoopVariableMinMax>();
            loop.useOverTime = true;
            GameObject w = Obj("Wind", 0, 0);
            w.AddComponent<ParticleSystem>();
            wind = w.AddComponent<ParticleChangeByDistance>();
            wind.origin = w.transform;
            wind.distance = 10f;
            wind.maxValue = 100f;
            walker = Obj("Walker", -1, 3).transform;
            wind.target = walker;
        });
        int burstDone = 0, loopDone = 0, curvedDone = 0;
        burst.OnFinish += () => burstDone++;
        curved.OnFinish += () => curvedDone++;
        loop.OnFinish += () => loopDone++;

        burst.TurnOn();
        curved.TurnOn();
        Assert.True(burst.IsPlaying());
        EngineLoop.Run(0.9f);
        Assert.Equal((0, 0), (burstDone, curvedDone));   // the curve's 0.5 times its multiplier 2: one second
        EngineLoop.Run(0.2f);
        Assert.Equal((1, 1), (burstDone, curvedDone));   // after the longest lifetime

        // The loop is stopped and its counter reset, so only the finish caused by Switch is
        // counted.
        loop.Stop();
        loopDone = 0;
        loop.TurnOn();
        Assert.True(loop.IsPlaying());
        // The test expects a rate multiplier of 15 at a factor of 0.5.
        loop.SetFactor(0.5f);
        Assert.Equal(15f, loop.GetComponent<ParticleSystem>().emission.rateOverTimeMultiplier);
        loop.Switch();                                   // stopping a loop finishes it
        Assert.Equal(1, loopDone);

        // The target starts at (-1, 3), and the rate is expected to be 40 there.
        Near(40f, wind.GetComponent<ParticleSystem>().emission.rateOverTime.constant, 0.01f);
        walker.position = new Vector3(-7, 0, 0);         // behind the start of the line
        EngineLoop.Step();
        // Before the start of the line, the rate is clamped to 0. Beyond its end, it is clamped to
        // maxValue, 100.
        Assert.Equal(0f, wind.GetComponent<ParticleSystem>().emission.rateOverTime.constant);
        walker.position = new Vector3(9, 0, 0);          // past its end
        EngineLoop.Step();
        Assert.Equal(100f, wind.GetComponent<ParticleSystem>().emission.rateOverTime.constant);
        NoErrors();
    }

    [Fact]
    public void TextEffectsShowTranslatedLinesOneBelowTheOther()
    {
        TextVFXSystem banner = null;
        Text label = null;
        EngineLoop.Build(() =>
        {
            GameObject line = Prefab("Line");
            TextVFX tv = line.AddComponent<TextVFX>();
            tv.text = line.AddComponent<Text>();
            banner = Obj("Banner", 0, 0).AddComponent<TextVFXSystem>();
            banner.prefab = tv;
            banner.where = banner.transform;
            banner.padding = new Vector3(0, 1, 0);
            banner.lineSize = new Vector3(0, -0.5f, 0);
            // The ids are translated on display: "UI.Hud.Saved" appears as "Game saved" and
            // "UI.Hud.NewArea" as "New area".
            banner.textsAndTimes = new[] { Line("UI.Hud.Saved", 0f), Line("UI.Hud.NewArea", 0.5f) };
            label = Scenes.Label(Scenes.Canvas("Hud"), "Money", "120");
            label.fontSize = 40;
            label.transform.position = new Vector3(6, 6, 0);
        });
        int done = 0;
        banner.OnFinish += () => done++;
        banner.Play();
        TextVFX first = Object.FindObjectsOfType<TextVFX>().Single();
        Assert.Equal("Game saved", first.text.text);
        // The first line sits at where plus padding, (0, 1). Each later line moves by lineSize, so
        // the second is at (0, 0.5).
        Near(new Vector3(0, 1), first.transform.position);
        EngineLoop.Run(0.55f);
        TextVFX second = Object.FindObjectsOfType<TextVFX>().Single(t => t != first);
        Assert.Equal("New area", second.text.text);
        Near(new Vector3(0, 0.5f), second.transform.position);
        // The banner finishes once its last line has appeared.
        Assert.Equal(1, done);
        Assert.False(banner.IsPlaying());

        first.Finish();                                  // finished lines are hidden and reused
        // Replaying reuses the hidden first line. The second line is still shown, so a third
        // TextVFX is created.
        banner.Play();
        Assert.True(first.gameObject.activeSelf);
        EngineLoop.Run(0.55f);
        Assert.Equal(3, Object.FindObjectsOfType<TextVFX>().Length);

        // The text, font size and position are copied from the source label.
        first.CopyFromAndPlay(label);
        Assert.Equal(("120", 40), (first.text.text, first.text.fontSize));
        Near(new Vector3(6, 6), first.transform.position);
        NoErrors();
    }

    /// <summary>
    /// Sets the entry's toPrint field through Scenes.Set on a boxed object and then unboxes that
    /// same object. If TextAndTime is a value type, this keeps the change, which would otherwise
    /// land on a copy.
    /// </summary>
    static TextVFXSystem.TextAndTime Line(string id, float time)
    {
        object line = new TextVFXSystem.TextAndTime { time = time };
        Scenes.Set(line, "toPrint", id);
        return (TextVFXSystem.TextAndTime)line;
    }

    [Fact]
    public void EffectManagerPlaysItsOneInstancePerTypeWhereAsked()
    {
        VFXManager manager = null;
        HealthContainer crate = null;
        EngineLoop.Build(() =>
        {
            Obj("Camera", 7, 8).AddComponent<Camera>();
            manager = Obj("VFXManager").AddComponent<VFXManager>();
            manager.prefabsSetup = new[]
            {
                new VFXManager.VFXStruct { type = VFXManager.VFXType.GetMoney, prefab = Prefab("Coins").AddComponent<DoEvent>() },
                new VFXManager.VFXStruct { type = VFXManager.VFXType.MoneyExplode, prefab = Prefab("Burst").AddComponent<DoEvent>(), tMode = VFXManager.TransformMode.Screen },
                new VFXManager.VFXStruct { type = VFXManager.VFXType.None, prefab = Prefab("Nothing").AddComponent<DoEvent>() }
            };
            VFXDiePlay chest = Obj("Chest", 3, 3).AddComponent<VFXDiePlay>();
            chest.positionTransform = chest.transform;
            chest.type = VFXManager.VFXType.GetMoney;
            chest.playOnStart = true;
            VFXDiePlay lamp = Obj("Lamp", -2, 5).AddComponent<VFXDiePlay>();
            lamp.positionTransform = lamp.transform;
            lamp.type = VFXManager.VFXType.GetMoney;
            lamp.playOnEnabled = true;                   // plays on enable, before the manager's Start
            crate = Obj("Crate", -4, 0).AddComponent<HealthContainer>();
            crate.onDieParticles = VFXManager.VFXType.MoneyExplode;
        });
        // The lamp plays on enable, before the manager's Start. The coins instance must already
        // exist then and be placed at the lamp, (-2, 5).
        DoEvent coins = manager.GetComponentsInChildren<DoEvent>().Single(d => d.name == "Coins(Clone)");
        Near(new Vector3(-2, 5), coins.transform.position);
        EngineLoop.Step();
        DoEvent burst = manager.GetComponentsInChildren<DoEvent>().Single(d => d.name == "Burst(Clone)");
        Assert.Equal(2, manager.transform.childCount);
        // The counters are attached only after setup, so the final counts include only the plays
        // below.
        int[] coinPlays = Counter(coins.unityEvent), burstPlays = Counter(burst.unityEvent);
        EngineLoop.Step();
        Near(new Vector3(3, 3), coins.transform.position);  // the chest's Start ran in the first frame

        // The manager keeps one instance per type and moves it to each requested point.
        manager.Play(new Vector2(-1, 2), VFXManager.VFXType.GetMoney);
        Near(new Vector3(-1, 2), coins.transform.position);
        crate.Die(HealthEffectType.InstantDeath);
        Near(new Vector3(7, 8), burst.transform.position); // screen effects go where the camera is
        // WoodenCrash1 has no entry, so the call must do nothing: no play, no error and no new
        // child.
        manager.Play(Vector2.zero, VFXManager.VFXType.WoodenCrash1);
        Assert.Equal((1, 1), (coinPlays[0], burstPlays[0]));
        Assert.Equal(2, manager.transform.childCount);
        NoErrors();
    }

    [Fact]
    public void PoolHandsOutFreeInstancesFollowsAndCleansOnBlackScreen()
    {
        ObjectPoolingManager pool = null;
        GameObject glow = null, bat = null;
        Transform hand = null;
        VFXPoolFollower torch = null;
        EngineLoop.Build(() =>
        {
            pool = Obj("Pool").AddComponent<ObjectPoolingManager>();
            glow = Effect("Glow");
            bat = Prefab("Bat");
            HealthContainer health = bat.AddComponent<HealthContainer>();
            bat.AddComponent<Reusable>().healthToReviveWhenReusable = health;
            hand = Obj("Hand", 1, 1).transform;
            torch = Obj("Torch", -6, 0).AddComponent<VFXPoolFollower>();
            torch.vfx = glow;
            torch.gameObject.SetActive(false);
        });
        // The last argument decides whether the instance follows the given transform. Instances
        // are parented under the pool.
        IReusable a = pool.GetFromPool(glow, hand, true);
        Assert.Equal(pool.transform, a.transform.parent);
        Assert.True(a.IsPlaying());
        hand.position = new Vector3(3, 3, 0);
        EngineLoop.Step();
        Near(new Vector3(3, 3), a.transform.position);   // follows the hand
        // a is still playing, so the pool must hand out a different instance.
        IReusable b = pool.GetFromPool(glow, hand, false);
        Assert.NotSame(a, b);                            // a still plays: a new one
        a.Stop();
        // After a is stopped, it is free again and comes back for this request, placed at (5, 5).
        // Following is off, so it must not move with the hand.
        IReusable c = pool.GetFromPool(glow, new Vector3(5, 5, 0), Quaternion.identity, hand, false);
        Assert.Same(a, c);
        hand.position = new Vector3(1, 1, 0);
        EngineLoop.Step();
        Near(new Vector3(5, 5), c.transform.position);   // reused without follow: stays put

        // Activating the follower takes an instance from the pool and plays it at the torch's
        // position. Deactivating it stops the instance.
        torch.gameObject.SetActive(true);
        IReusable lit = torch.instance;
        Assert.True(lit.IsPlaying());
        EngineLoop.Step();
        Near(new Vector3(-6, 0), lit.transform.position);
        torch.gameObject.SetActive(false);
        Assert.False(lit.IsPlaying());

        IReusable bat1 = pool.GetFromPool(bat, hand, false);
        HealthContainer hp = bat1.transform.GetComponent<HealthContainer>();
        hp.Change(3);
        int[] stops = { 0 };
        bat1.OnFinish += () => stops[0]++;
        // Stop must raise OnFinish once and free the instance.
        bat1.Stop();
        Assert.Equal(1, stops[0]);
        var catcher = new IVFXCatcher();
        catcher.SetGameObject(bat1.transform.gameObject);
        // Reusing the bat restores its health to the maximum.
        Assert.Same(bat1, pool.GetFromPool(bat, hand, false));
        Assert.Equal(hp.GetMaxHealth(), hp.GetCurrentHealth());   // revived on reuse
        // The catcher wraps the bat's game object, and its Stop and Play drive the same instance.
        catcher.Stop();
        Assert.False(bat1.IsPlaying());
        catcher.Play();
        Assert.True(bat1.IsPlaying());

        // A black-screen transition empties the pool after one step. The next request builds a new
        // instance.
        Obj("Transitions").AddComponent<ScreenTransitionManager>().BlackScreenHappened("Room2");
        EngineLoop.Step();
        Assert.Equal(0, pool.transform.childCount);
        IReusable fresh = pool.GetFromPool(glow, hand, false);
        Assert.True(fresh.IsPlaying());
        Assert.Equal(1, pool.transform.childCount);
        NoErrors();
    }

    [Fact]
    public void GhostingLeavesFadingCopiesAndReusesThem()
    {
        GhostingEffect ghosting = null;
        SpriteRenderer look = null;
        Sprite pose = new Sprite("pose");
        EngineLoop.Build(() =>
        {
            GameObject go = Obj("Runner", 0, 0);
            look = go.AddComponent<SpriteRenderer>();
            look.sprite = pose;
            ghosting = go.AddComponent<GhostingEffect>();
            ghosting.spriteToCopy = look;
            ghosting.parameters.timeBetweenEachCreation = 0.05f;
            ghosting.parameters.timeEachCopyExists = 0.1f;
            // Ghosting starts disabled and is enabled after setup, so the test controls when
            // copies begin.
            ghosting.enabled = false;
        });
        ghosting.enabled = true;
        // The runner moves 0.1 per step and ends at x 5.9, so a ghost at x > 5 proves that copies
        // record recent positions.
        for (int i = 0; i < 60; i++)
        {
            look.transform.position = new Vector3(i * 0.1f, 0, 0);
            EngineLoop.Step();
        }
        SpriteRenderer[] ghosts = Object.FindObjectsOfType<SpriteRenderer>().Where(s => s.name.StartsWith("Runner_ghost")).ToArray();
        // Each copy lives 0.1 s and one is made every 0.05 s. Copies are reused, so only a few
        // exist at any time.
        Assert.InRange(ghosts.Length, 2, 4);
        Assert.All(ghosts, g => Assert.Same(pose, g.sprite));
        Assert.True(ghosts.Select(g => g.transform.position.x).Max() > 5f);
        ghosting.enabled = false;
        // After 0.3 s, longer than a copy's lifetime, every ghost renderer must be disabled and no
        // new one started.
        EngineLoop.Run(0.3f);
        Assert.All(ghosts, g => Assert.False(g.enabled));  // all faded out, none started
        NoErrors();
    }

    [Fact]
    public void LifetimeAndTrailSpawnTheirEffectsOnceAndTellIt()
    {
        LimitedLifetime lantern = null;
        SpawnTrail head = null;
        EngineLoop.Build(() =>
        {
            lantern = Obj("Lantern", 4, 4).AddComponent<LimitedLifetime>();
            lantern.time = 0.2f;
            // With destroyThisObject false, the object outlives its 0.2 s lifetime, and its effect
            // must still be made exactly once.
            lantern.destroyThisObject = false;
            lantern.onDestroyInstantiate.prefabsToInstantiate = new[] { Prefab("Ash") };
            head = Obj("Fire").AddComponent<SpawnTrail>();
            head.totalAmountInTheTrail = 3;
            head.delayBetweenSpawns = 0.2f;
        });
        var spawned = new System.Collections.Generic.List<int>();
        head.OnSpawn.AddListener(spawned.Add);
        EngineLoop.Run(0.5f);
        Assert.True(lantern != null);                    // kept, and its effect made once
        Assert.Equal(1, Clones("Ash"));
        // OnSpawn receives the index of each spawn. With 3 in the trail, two spawns occur, at 0.2
        // s and 0.4 s.
        Assert.Equal(new[] { 0, 1 }, spawned);
        NoErrors();
    }

    [Fact]
    public void FakeLineStartsAtTheBeginningAndReachesTheEnd()
    {
        FakeLineRenderer line = null;
        EngineLoop.Build(() =>
        {
            line = Obj("Aim").AddComponent<FakeLineRenderer>();
            line.toMakeALine = Obj("Ray").transform;        // its sprite's pivot is at the bottom
            line.pixelToUnitRatio = 1f;
            line.percentageLength = 0.5f;
        });
        line.SetPosition(new Vector2(1, 1), new Vector2(1, 9));
        Near(new Vector3(1, 1), line.toMakeALine.position);
        // From (1, 1) to (1, 9) is 8 units. At a ratio of 1, percentageLength 0.5 gives a y scale
        // of 4. The transform is placed at the start and its up vector points along the segment.
        Near(new Vector3(1, 4, 1), line.toMakeALine.localScale);
        Near(new Vector3(0, 1), line.toMakeALine.up);
        NoErrors();
    }
}
