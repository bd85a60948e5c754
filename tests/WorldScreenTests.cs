/*
 * Tests the camera and screen-effect components on a camera set up by MainCamera. Each test steps
 * the engine loop and reads the camera's position, orthographic size and clear colour, or the
 * colours of the overlay images. MainCamera and Overlays build the shared pieces, setting private
 * fields by name through Scenes.Set. Wobble measures how far a shake moves the camera, ShakeList
 * builds ScreenShakeOnDamage's private entry list through reflection, and Hold and Key drive
 * KeyboardFeed. Each test builds its scene inside EngineLoop.Build, runs fixed spans of time and
 * ends with NoErrors.
 */
using System;
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Screen and time effects and the camera helpers, on a camera built as the Game scene builds it.</summary>
public class WorldScreenTests : WorldTest
{
    static CameraMovement MainCamera(float x = 0f, float y = 0f)
    {
        GameObject go = Obj("Main Camera", x, y);
        // Unity's Camera.main looks for this tag, so components that need the main camera can find
        // this one.
        go.tag = "MainCamera";
        go.AddComponent<Camera>();
        return go.AddComponent<CameraMovement>();
    }

    static ScreenFXManager Overlays(out Image full, out Image vignette)
    {
        // The two Image children stand in for the manager's private full-screen and vignette
        // fields, which are assigned by name below.
        Transform canvas = Scenes.Canvas("ScreenFX");
        ScreenFXManager fx = canvas.gameObject.AddComponent<ScreenFXManager>();
        full = Scenes.UI<Image>(canvas, "FullScreen");
        vignette = Scenes.UI<Image>(canvas, "Vignette");
        Scenes.Set(fx, "_environmentFullScreen", full);
        Scenes.Set(fx, "_environmentVignette", vignette);
        fx.dramaticZoomTypes = new[]
        {
            new ScreenFXManager.DramaticZoomStyleParameter
            {
                // Only the Interact style is registered, so looking up any other style, such as
                // Lever below, returns null.
                kind = ScreenFXManager.DramaticZoomStyle.Interact,
                parameter = new CameraDramaticZoom.ZoomParameters { sizeMultiplier = 0.5f, zoomInDuration = 0.3f, zoomOutDuration = 0.3f }
            }
        };
        return fx;
    }

    /// <summary>The largest distance of the camera from where it rests, over some frames.</summary>
    static float Wobble(Transform cam, Vector3 rest, float seconds)
    {
        float most = 0f;
        // The loop steps one frame at a time for the given seconds and keeps the largest distance
        // seen, so a result of 0 means the camera never left rest.
        for (int i = 0; i < Mathf.RoundToInt(seconds / EngineLoop.FrameTime); i++)
        {
            EngineLoop.Step();
            most = Mathf.Max(most, (cam.position - rest).magnitude);
        }
        return most;
    }

    [Fact]
    public void ShakesMoveTheCameraForTheirTimeOrUntilRemoved()
    {
        CameraMovement cam = null;
        ScreenShake timed = null, constant = null;
        HealthContainer boss = null;
        EngineLoop.Build(() =>
        {
            cam = MainCamera();
            timed = Obj("Quake").AddComponent<ScreenShake>();
            timed.strength = new Vector3(1, 1, 0);
            timed.duration = 0.5f;
            constant = Obj("Engine").AddComponent<ScreenShake>();
            constant.strength = new Vector3(0.5f, 0, 0);
            constant.constantShake = true;
            constant.shakeOnEnable = true;
            constant.gameObject.SetActive(false);
            GameObject b = Obj("Boss", 20, 0);
            boss = b.AddComponent<HealthContainer>();
            boss.initialHealth = boss.initialMaxHealth = 20;
            ScreenShakeOnDamage onDamage = b.AddComponent<ScreenShakeOnDamage>();
            // Entries: damage from 1 shakes with strength 0.3 for 0.3 seconds, and damage from 5
            // shakes with strength 3 for 0.3 seconds.
            Scenes.Set(onDamage, "behaviour", ShakeList((1f, 0.3f, 0.3f), (5f, 3f, 0.3f)));
        });
        Vector3 rest = cam.transform.position;
        // With no shake running, the camera holds exactly still.
        Assert.Equal(0f, Wobble(cam.transform, rest, 0.2f));

        timed.Shake();
        Assert.InRange(Wobble(cam.transform, rest, 0.3f), 0.05f, 1.5f);
        EngineLoop.Run(0.25f);
        // 0.3 seconds of wobble plus 0.25 seconds more runs past the 0.5-second duration, so the
        // timed shake has ended.
        Assert.Equal(0f, Wobble(cam.transform, rest, 0.2f));

        constant.gameObject.SetActive(true);             // shakes on enable until disabled
        // The constant shake is only along x with strength 0.5, so the wobble is bounded by 0.5.
        Assert.InRange(Wobble(cam.transform, rest, 1f), 0.05f, 0.5f);
        constant.gameObject.SetActive(false);
        Assert.Equal(0f, Wobble(cam.transform, rest, 0.2f));

        boss.Change(1);                                  // small damage, small shake
        // A damage of 1 matches only the first entry, whose strength is 0.3.
        Assert.InRange(Wobble(cam.transform, rest, 0.3f), 0.01f, 0.45f);
        EngineLoop.Run(0.1f);
        boss.Change(3, HealthEffectType.Heal);           // heals do not shake
        Assert.Equal(0f, Wobble(cam.transform, rest, 0.3f));
        boss.Change(6);                                  // the strongest matching entry wins
        // A damage of 6 matches both entries, and the wobble reaching at least 0.5 shows that the
        // strength-3 entry was used.
        Assert.InRange(Wobble(cam.transform, rest, 0.3f), 0.5f, 5f);
        NoErrors();
    }

    /// <summary>ScreenShakeOnDamage's inspector list: (damage from, strength, duration) entries.</summary>
    static object ShakeList(params (float min, float strength, float duration)[] entries)
    {
        // The entry types are non-public nested types, so they are found by name, and the list is
        // built as List<ShakeWhen> through MakeGenericType.
        Type when = typeof(ScreenShakeOnDamage).GetNestedType("ShakeWhen", System.Reflection.BindingFlags.NonPublic);
        Type data = typeof(ScreenShakeOnDamage).GetNestedType("ShakeData", System.Reflection.BindingFlags.NonPublic);
        var list = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(when));
        foreach (var e in entries)
        {
            // Passing true lets Activator use a non-public parameterless constructor.
            object shake = Activator.CreateInstance(data, true);
            // The strength goes on x and y alike, with z left at 0.
            Scenes.Set(shake, "strength", new Vector3(e.strength, e.strength, 0));
            Scenes.Set(shake, "duration", e.duration);
            object w = Activator.CreateInstance(when, true);
            Scenes.Set(w, "minDamageTo", e.min);
            Scenes.Set(w, "shake", shake);
            list.Add(w);
        }
        return list;
    }

    [Fact]
    public void OverlaysFadeAndHideWhenClear()
    {
        ScreenFXManager fx = null;
        ScreenFXController flash = null;
        Image full = null, vignette = null;
        EngineLoop.Build(() =>
        {
            fx = Overlays(out full, out vignette);
            flash = Obj("Flash").AddComponent<ScreenFXController>();
            flash.style = ScreenFXManager.ScreenOverlayStyle.EnvironmentVignette;
            flash.fromColor = new Color(1, 1, 1, 0);
            flash.toColor = Color.red;
            flash.duration = 0f;
        });
        // This is a linear one-second fade from clear black to black, and it shows the full-screen
        // image at once.
        fx.OverlayFade(1f, new Color(0, 0, 0, 0), Color.black, Ease.Linear, ScreenFXManager.ScreenOverlayStyle.EnvironmentFullScreen, false);
        Assert.True(full.gameObject.activeSelf);
        EngineLoop.Run(0.5f);
        // Halfway through the linear fade, alpha is 0.5.
        Near(0.5f, full.color.a, 0.03f);
        EngineLoop.Run(0.55f);
        Assert.Equal(Color.black, full.color);
        // This overload takes no start colour and fades from the image's current black to clear.
        fx.OverlayFade(0.5f, new Color(0, 0, 0, 0), Ease.Linear, ScreenFXManager.ScreenOverlayStyle.EnvironmentFullScreen);
        EngineLoop.Run(0.6f);
        Assert.False(full.gameObject.activeSelf);        // fully clear: hidden

        flash.Do();                                      // Do needs the GameManager: nothing here
        // The assert fails only if the vignette is both shown and red.
        Assert.False(vignette.gameObject.activeSelf && vignette.color == Color.red);
        flash.DoInversed();                              // no time: set at once, clear, so hidden
        Assert.Equal(new Color(1, 1, 1, 0), vignette.color);
        Assert.False(vignette.gameObject.activeSelf);
        fx.SetOverlayColor(Color.red, ScreenFXManager.ScreenOverlayStyle.EnvironmentVignette);
        fx.OverlayFade(1f, new Color(1, 0, 0, 0), Ease.Linear, ScreenFXManager.ScreenOverlayStyle.EnvironmentVignette);
        EngineLoop.Run(0.5f);                            // from the vignette's own red, not the clear full screen
        Near(1f, vignette.color.r);
        // Worked number: the fade runs from red at alpha 1 to clear red, so halfway the red
        // channel stays at 1 while alpha is 0.5.
        Near(0.5f, vignette.color.a, 0.03f);
        Assert.Null(fx.GetDramaticZoomParameters(ScreenFXManager.DramaticZoomStyle.Lever));
        NoErrors();
    }

    [Fact]
    public void DramaticZoomClosesInRunsTheCallbackAndGoesBack()
    {
        CameraMovement cam = null;
        DramaticZoomController zoom = null, delayed = null, none = null;
        GameObject letterbox = null;
        EngineLoop.Build(() =>
        {
            cam = MainCamera();
            Obj("Hero").tag = "Player";                  // what the camera follows
            Overlays(out _, out _);
            Transform target = Obj("Statue", 6, 3).transform;
            zoom = Obj("Zoom").AddComponent<DramaticZoomController>();
            zoom.zoomInto = target;
            zoom.timeAfterZoom = 1f;
            zoom.timeAfterExecutingFunction = 1f;
            letterbox = Obj("Letterbox");
            zoom.whileZooming.objects = new[] { letterbox };
            delayed = Obj("Delayed").AddComponent<DramaticZoomController>();
            delayed.zoomInto = target;
            delayed.useDelayedCalls = true;
            delayed.timeAfterZoom = 1f;
            delayed.timeAfterExecutingFunction = 1.5f;
            none = Obj("None").AddComponent<DramaticZoomController>();
        });
        // One second lets the camera settle before its base size is measured.
        EngineLoop.Run(1f);
        float baseSize = cam.GetComponent<Camera>().orthographicSize;
        int called = 0;
        zoom.DoFunctionDuringZoom(() => called++);
        Assert.True(letterbox.activeSelf);
        EngineLoop.Run(0.9f);
        // timeAfterZoom is 1 second, so at 0.9 seconds the callback has not run yet.
        Assert.Equal(0, called);
        Near(new Vector3(6, 3), cam.transform.position, 0.3f);
        // Zoomed in, the orthographic size is about half the base size.
        Assert.InRange(cam.GetComponent<Camera>().orthographicSize, baseSize * 0.4f, baseSize * 0.6f);
        EngineLoop.Run(0.2f);
        // The callback runs between 0.9 and 1.1 seconds.
        Assert.Equal(1, called);
        EngineLoop.Run(2f);                              // undone one second after the callback
        Assert.False(letterbox.activeSelf);
        Near(Vector3.zero, cam.transform.position, 0.3f);
        Near(baseSize, cam.GetComponent<Camera>().orthographicSize, 0.3f);

        delayed.DoFunctionDuringZoom(() => called++);    // delayed calls count both times from the start
        EngineLoop.Run(1.1f);
        // The callback runs within 1.1 seconds, which matches timeAfterZoom of 1.
        Assert.Equal(2, called);
        EngineLoop.Run(1.5f);
        // By 2.6 seconds from the start, which is past timeAfterExecutingFunction of 1.5, the
        // camera is back at the origin.
        Near(Vector3.zero, cam.transform.position, 0.3f);

        none.DoFunctionDuringZoom(() => called++);       // nothing to wait for: at once, no zoom
        Assert.Equal(3, called);
        NoErrors();
    }

    [Fact]
    public void SpriteVanishFadesOutLocksAnimatorsAndComesBack()
    {
        SpriteVanish vanish = null;
        SpriteRenderer body = null, cape = null;
        Animator anim = null;
        EngineLoop.Build(() =>
        {
            GameObject go = Obj("Ghost");
            body = go.AddComponent<SpriteRenderer>();
            // The body starts at alpha 0.8, and reappearing restores it to that value, not to 1.
            body.color = new Color(1, 1, 1, 0.8f);
            cape = Obj("Cape", 0, 0, go.transform).AddComponent<SpriteRenderer>();
            anim = go.AddComponent<Animator>();
            vanish = go.AddComponent<SpriteVanish>();
            // The third entry has no sprite, and the run still has to finish without errors.
            vanish.toVanish = new[] { new SpriteVanish.VanishedEntity { sprite = body }, new SpriteVanish.VanishedEntity { sprite = cape }, new SpriteVanish.VanishedEntity() };
            vanish.animatorsToLock = new[] { anim };
            vanish.vanishTime = 0.5f;
        });
        var log = new System.Collections.Generic.List<string>();
        vanish.OnBeforeVanish += () => log.Add("before vanish");
        vanish.OnAfterVanish += () => log.Add("after vanish");
        vanish.OnAfterAppear += () => log.Add("after appear");
        vanish.Vanish();
        EngineLoop.Step();
        // One step is enough for the animator to be locked.
        Assert.False(anim.enabled);
        EngineLoop.Run(0.5f);
        // After the 0.5-second vanish time, both sprites are fully transparent.
        Assert.Equal((0f, 0f), (body.color.a, cape.color.a));
        vanish.Reappear();
        EngineLoop.Run(0.3f);
        Assert.False(anim.enabled);                      // unlocked only once fully back
        EngineLoop.Run(0.3f);
        // The cape had the default white colour, so it comes back to alpha 1 while the body
        // returns to its own 0.8.
        Assert.Equal((0.8f, 1f), (body.color.a, cape.color.a));
        Assert.True(anim.enabled);
        // Each event fired once, and they fired in this order.
        Assert.Equal(new[] { "before vanish", "after vanish", "after appear" }, log);
        vanish.Vanish();
        EngineLoop.Run(0.6f);
        vanish.Reappear();
        EngineLoop.Run(0.2f);
        vanish.Vanish();                                 // the running reappear is dropped
        EngineLoop.Run(0.6f);
        Assert.Equal((0f, 0f), (body.color.a, cape.color.a));
        // The second Vanish wins over the interrupted reappear, so the sprites end hidden and the
        // animator stays locked.
        Assert.False(anim.enabled);
        NoErrors();
    }

    [Fact]
    public void ColourBlendTintsTheCameraWhileBlending()
    {
        CameraMovement cam = null;
        CameraColorBlend blend = null;
        EngineLoop.Build(() =>
        {
            cam = MainCamera();
            // The plain background is black, so the red channel alone shows how far the blend has
            // gone.
            cam.GetComponent<Camera>().backgroundColor = Color.black;
            blend = Obj("Dusk").AddComponent<CameraColorBlend>();
            blend.color = Color.red;
        });
        blend.TurnOn();
        blend.TweenBlend(1f, 1f, true);
        EngineLoop.Run(0.5f);
        // Halfway through the one-second tween, the clear colour's red channel is partway between
        // black and red.
        Assert.InRange(cam.ClearColor.r, 0.2f, 0.8f);
        EngineLoop.Run(0.6f);
        Near(1f, cam.ClearColor.r, 0.01f);
        blend.blend = 0f;                                // blending stopped with the tween
        EngineLoop.Step();
        Near(1f, cam.ClearColor.r, 0.01f);
        blend.TurnOn();
        EngineLoop.Step();
        // Turning on again with blend at 0 gives back the plain black background.
        Assert.Equal(Color.black, cam.ClearColor);
        blend.TurnOff();
        NoErrors();
    }

    [Fact]
    public void ParallaxLayersFollowAShareOfTheCameraMovement()
    {
        CameraMovement cam = null;
        FakeParallax far = null, near = null;
        EngineLoop.Build(() =>
        {
            cam = MainCamera();
            far = Obj("Mountains", 10, 0).AddComponent<FakeParallax>();
            // The numbers fit an implied starting camera position equal to the layer's position
            // plus this offset, which is the origin for this layer.
            far.initialCameraPositionRelative = new Vector3(-10, 0, 0);
            far.movementMultiplier = new Vector3(0.5f, 0.5f, 0);
            near = Obj("Bushes", 0, 5).AddComponent<FakeParallax>();
            near.initialCameraPositionRelative = new Vector3(-4, -5, 0);   // placed as if the camera had moved 4 right
            near.movementMultiplier = new Vector3(0.25f, 0, 0);
        });
        // Worked trace: near's implied camera start is (-4,0), and the real camera at 0 is 4 units
        // right of it. That gives 4 times 0.25 = 1 on x and no change on y, so near starts at
        // (1,5).
        Near(new Vector3(1, 5), near.transform.position);
        cam.OverrideInitialPosition(Obj("Spot", 4, 2).transform);
        EngineLoop.Step();
        // The camera moved from (0,0) to (4,2), and times 0.5 that gives (2,1), so far moves from
        // (10,0) to (12,1).
        Near(new Vector3(12, 1), far.transform.position);
        far.enabled = false;
        cam.OverrideInitialPosition(Obj("Spot2", 8, 2).transform);
        EngineLoop.Step();
        // A disabled layer stays where it was.
        Near(new Vector3(12, 1), far.transform.position);
        // The camera is now 12 units right of near's implied start at x=-4, and 12 times 0.25 = 3.
        Near(new Vector3(3, 5), near.transform.position);
        NoErrors();
    }

    [Fact]
    public void CameraZonesChangeTheViewAndWaitWhileLocked()
    {
        CameraMovement cam = null;
        CameraTriggerDetector detector = null;
        EngineLoop.Build(() =>
        {
            cam = MainCamera();
            GameObject zone = Obj("Zone", 10, 0);
            zone.AddComponent<BoxCollider2D>().size = new Vector2(4, 4);
            zone.GetComponent<BoxCollider2D>().isTrigger = true;
            zone.AddComponent<CameraChangerTrigger>().cameraParameters.orthogonalSize = 3f;
            GameObject hero = Obj("Hero", 0, 0);
            hero.AddComponent<BoxCollider2D>();
            hero.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            detector = hero.AddComponent<CameraTriggerDetector>();
        });
        Camera view = cam.GetComponent<Camera>();
        // The camera settles before the wide size is recorded.
        EngineLoop.Run(1.5f);
        float wide = view.orthographicSize;
        // This moves the hero into the 4 by 4 trigger zone centred at x=10.
        detector.transform.position = new Vector3(10, 0, 0);
        EngineLoop.Run(1.5f);
        Near(3f * 1.0296296f, view.orthographicSize, 0.05f);

        detector.SetLockCameraConfiguration(true);       // locked: leaving waits
        detector.transform.position = Vector3.zero;
        EngineLoop.Run(1.5f);
        Near(3f * 1.0296296f, view.orthographicSize, 0.05f);
        detector.SetLockCameraConfiguration(false);
        // Once unlocked, the exit that happened while locked is applied, and the size goes back to
        // the wide one.
        EngineLoop.Run(1.5f);
        Near(wide, view.orthographicSize, 0.05f);

        detector.SetLockCameraConfiguration(true);       // in and out while locked: nothing at all
        detector.transform.position = new Vector3(10, 0, 0);
        EngineLoop.Run(0.2f);
        detector.transform.position = Vector3.zero;
        EngineLoop.Run(0.2f);
        detector.SetLockCameraConfiguration(false);
        EngineLoop.Run(1f);
        Near(wide, view.orthographicSize, 0.05f);
        NoErrors();
    }

    /// <summary>
    /// The key stays in the given state until it is set again.
    /// </summary>
    static void Hold(KeyCode key, bool down) { KeyboardFeed.Set(key, down); }

    /// <summary>
    /// This presses the key for exactly one frame.
    /// </summary>
    static void Key(KeyCode key)
    {
        KeyboardFeed.Set(key, true);
        EngineLoop.Step();
        KeyboardFeed.Set(key, false);
    }

    [Fact]
    public void FreeCameraFliesByKeysAndReplaysMarkedMoves()
    {
        CameraMovement cam = null;
        FreeCamera free = null;
        EngineLoop.Build(() =>
        {
            cam = MainCamera();
            free = cam.gameObject.AddComponent<FreeCamera>();
            // The free camera starts disabled and is only turned on through Activate.
            free.enabled = false;
        });
        free.Activate();
        Assert.False(cam.enabled);                       // the free camera takes over
        Key(KeyCode.Space);                              // mark the start
        Hold(KeyCode.RightArrow, true);
        EngineLoop.Run(0.5f);
        Hold(KeyCode.RightArrow, false);
        EngineLoop.Step();
        float x = cam.transform.position.x;
        Assert.InRange(x, 8f, 10.5f);                    // up to 20 units a second
        EngineLoop.Step();
        // With no key held, the camera does not drift.
        Assert.Equal(x, cam.transform.position.x);       // stops when let go
        Key(KeyCode.Space);                              // mark here

        Key(KeyCode.Alpha1);                             // replay: from the older mark to the newer in a second
        EngineLoop.Run(0.5f);
        // Halfway through the replay, the camera is between the two marks and clear of both.
        Assert.InRange(cam.transform.position.x, 1f, x - 1f);
        EngineLoop.Run(0.6f);
        // After 1.1 seconds, the replay has reached the newer mark.
        Near(x, cam.transform.position.x);

        Hold(KeyCode.LeftShift, true);
        Key(KeyCode.F);
        Hold(KeyCode.LeftShift, false);
        // Shift+F hands control back, turning the free camera off and CameraMovement on again.
        Assert.False(free.enabled);
        Assert.True(cam.enabled);
        NoErrors();
    }

    [Fact]
    public void CameraFollowersTurnWithItAndHideByAspect()
    {
        AlignWithCamera sign = null;
        AspectRatioDependet wideOnly = null, tallOnly = null;
        Transform cam = null;
        EngineLoop.Build(() =>
        {
            cam = Obj("Main Camera").transform;
            cam.gameObject.tag = "MainCamera";
            cam.gameObject.AddComponent<Camera>();
            sign = Obj("Sign", 3, 3).AddComponent<AlignWithCamera>();
            wideOnly = Obj("WideOnly").AddComponent<AspectRatioDependet>();
            wideOnly.minRange = 0f;
            wideOnly.maxRange = 1.5f;
            wideOnly.deactivateIfInRange = true;
            tallOnly = Obj("TallOnly").AddComponent<AspectRatioDependet>();
            tallOnly.minRange = 0f;
            // tallOnly leaves deactivateIfInRange unset, and it is turned off when the ratio falls
            // outside 0 to 1.5.
            tallOnly.maxRange = 1.5f;
        });
        Assert.True(wideOnly.gameObject.activeSelf);     // 16:9 is about 1.78: out of range
        Assert.False(tallOnly.gameObject.activeSelf);
        cam.rotation = Quaternion.Euler(0, 0, 30);
        EngineLoop.Step();
        // After one step, the sign's angle matches the camera's 30-degree roll.
        Near(30f, Angle(sign.transform), 0.1f);
        NoErrors();
    }
}
