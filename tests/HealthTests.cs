/*
 * Checks HealthContainer, HealthChanger and their variants and feedback components. Each test
 * builds its pieces through EnemyScene inside EngineLoop.Build and then either moves objects so
 * triggers fire while EngineLoop runs, or calls OnTriggerEnter2D and Change directly to control
 * the exact order of hits. EnemyScene places named objects at world positions and attaches
 * colliders, bodies, layers and health components, filling private fields through Scenes.Set or
 * reflection. Reactivating a HealthChanger re-arms it, which several tests use to hit the same
 * target twice.
 */
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

/// <summary>
/// Health, damage and their reactions, on objects built the way a room scene holds them: a player tagged "Player"
/// with a body, a collider and a HealthContainer, hazards with trigger colliders and HealthChangers.
/// </summary>
public class HealthTests : GameTest
{
    /// <summary>
    /// GameTest's constructor runs before this body, so the registry is cleared after the engine
    /// reset and scene registration.
    /// </summary>
    public HealthTests()
    {
        // Static registries the engine reset does not reach (the objects are gone without OnDisable).
        HealthContainer.allHealthContainers.Clear();
    }

    [Fact]
    public void SpikesHurtThePlayerOncePerTouchAndAFountainHealsUpToTheMaximum()
    {
        HealthContainer player = null;
        EngineLoop.Build(() =>
        {
            EnemyScene.Manager();
            player = EnemyScene.Player(0, 0, 4);
            player.hurtInvencibilityTime = 0.5f;
            // Each 1x1 box sits three units from the origin, so a player at the origin touches
            // neither hazard.
            EnemyScene.Changer("Spikes", 3, 0, HealthEffectType.Damage, 1);
            EnemyScene.Changer("Fountain", -3, 0, HealthEffectType.Heal, 10);
        });
        EngineLoop.Run(0.1f);
        Assert.Equal(4, player.GetCurrentHealth());

        // Stepping onto the spikes takes 4 down to 3 and starts the 0.5 s invincibility. Staying
        // inside for another second does not hurt again, even once invincibility has ended,
        // because damage comes from entering the trigger.
        player.transform.position = new Vector3(3, 0);
        EngineLoop.Run(0.1f);
        Assert.Equal(3, player.GetCurrentHealth());
        Assert.True(player.IsInvincible());
        EngineLoop.Run(1f);
        Assert.Equal(3, player.GetCurrentHealth());

        // Leaving and entering again counts as a new touch: 3 becomes 2.
        player.transform.position = Vector3.zero;
        EngineLoop.Run(0.1f);
        player.transform.position = new Vector3(3, 0);
        EngineLoop.Run(0.1f);
        Assert.Equal(2, player.GetCurrentHealth());

        // The fountain heals 10, but health stops at the maximum of 4.
        player.transform.position = new Vector3(-3, 0);
        EngineLoop.Run(0.1f);
        Assert.Equal(4, player.GetCurrentHealth());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void AChangerSkipsIgnoredNeverDamagedAndUnaffectedTargetsAndParriesDestroyIt()
    {
        HealthContainer player = null, enemy = null, ghost = null;
        HealthChanger spikes = null;
        EngineLoop.Build(() =>
        {
            player = EnemyScene.Player(0, 0, 4);
            enemy = EnemyScene.Health(EnemyScene.Obj("Enemy", 5, 0), 3);
            ghost = EnemyScene.Health(EnemyScene.Obj("Ghost", 9, 0), 3);
            ghost.gameObject.layer = 13;
            spikes = EnemyScene.Changer("Spikes", 20, 0, HealthEffectType.Damage, 1);
        });
        // The colliders are fetched so the hazards can be triggered directly, without waiting for
        // physics.
        Collider2D P = player.GetComponent<Collider2D>(), E = enemy.GetComponent<Collider2D>(), G = ghost.GetComponent<Collider2D>();

        spikes.OnTriggerEnter2D(P);
        Assert.Equal(4, player.GetCurrentHealth());             // no GameManager: nothing is damaged
        // The mask 1 << 13 matches the ghost's layer 13.
        EngineLoop.Build(() => EnemyScene.Manager(1 << 13));
        spikes.OnTriggerEnter2D(P);
        spikes.OnTriggerEnter2D(P);
        Assert.Equal(3, player.GetCurrentHealth());             // once per touch
        spikes.OnTriggerEnter2D(E);
        spikes.OnTriggerEnter2D(G);
        Assert.Equal(3, enemy.GetCurrentHealth());              // affects allies only by default
        spikes.SetAffectEnemy(true);
        spikes.OnTriggerEnter2D(G);
        Assert.Equal(3, ghost.GetCurrentHealth());              // its layer never takes damage
        spikes.instaKillIfLessThan = 2;
        spikes.OnTriggerEnter2D(E);
        Assert.True(enemy.IsDead);                               // 3 - 1 <= 2: the rest of its health goes too
        Assert.Equal(0, enemy.GetCurrentHealth());

        HealthChanger shot = null, thorn = null;
        EngineLoop.Build(() =>
        {
            shot = EnemyScene.Changer("Shot", 20, 0, HealthEffectType.Damage, 1);
            thorn = EnemyScene.Changer("Thorn", 20, 0, HealthEffectType.Damage, 1);
        });
        // An ignored object is skipped entirely, so the player stays at 3.
        thorn.AddObjectsToIgnore(new[] { player.gameObject });
        thorn.OnTriggerEnter2D(P);
        Assert.Equal(3, player.GetCurrentHealth());
        int parried = 0, hits = 0;
        shot.OnParried += (d, h) => parried++;
        shot.OnHit += (d, h) => hits++;
        shot.autoDestroyWhenParried = true;
        // With parry on, the shot fires OnParried but not OnHit and leaves health unchanged. It is
        // only deactivated, not destroyed, since it is reactivated below.
        player.SetParry(true);
        shot.OnTriggerEnter2D(P);
        Assert.Equal(new[] { 1, 0, 3 }, new[] { parried, hits, player.GetCurrentHealth() });
        Assert.False(shot.gameObject.activeSelf);
        player.SetParry(false);
        shot.gameObject.SetActive(true);                        // re-armed: its hit list is cleared
        // InstantDeath gets through a five-second invincibility, and it is the shot's first
        // counted hit.
        shot.effectType = HealthEffectType.InstantDeath;
        player.SetInvencible(5f);
        shot.OnTriggerEnter2D(P);
        Assert.True(player.IsDead);
        Assert.Equal(1, hits);
    }

    [Fact]
    public void LavaPulsesWhileInsideAndTheOtherContactsHitByTheirOwnRules()
    {
        HealthContainer player = null, crate = null, worm = null, shell = null, bug = null;
        HealthChangerOverTime lava = null;
        HealthChangerGrounded air = null;
        HealthChanger shot = null;
        Walker walker = null;
        EngineLoop.Build(() =>
        {
            EnemyScene.Manager();
            player = EnemyScene.Player(0, 0, 10);
            GameObject zone = EnemyScene.Obj("Lava", 5, 0);
            zone.AddComponent<BoxCollider2D>().isTrigger = true;
            lava = zone.AddComponent<HealthChangerOverTime>();
            lava.damageMode = HealthChangerOverTime.StayDamageMode.Per_HealthContainer;
            // Both the first hit and the pulse interval are 0.5 s, with damage counted per health
            // container.
            lava.initialTimeToHit = lava.timeBetweenEachPulse = 0.5f;

            crate = EnemyScene.Health(EnemyScene.Obj("Crate", -5, 0), 3);
            crate.GetComponent<Collider2D>().isTrigger = true;
            // The crate's DamageOnTrigger mask is the player layer, and the player keeps 7 at the
            // crate, so the damage lands on the crate itself.
            crate.gameObject.AddComponent<DamageOnTrigger>().layer = 1 << EnemyScene.PlayerLayer;

            worm = EnemyScene.Health(EnemyScene.Obj("Worm", 20, 0), 4);
            HealthContainerShared tail = EnemyScene.Obj("WormTail", 22, 0).AddComponent<HealthContainerShared>();
            tail.gameObject.AddComponent<BoxCollider2D>();
            // objectName matches the worm's GameObject name, and a hit on the tail takes 4 down to
            // 3 on the worm.
            tail.objectName = "Worm";

            GameObject shellObject = EnemyScene.Obj("Shell", 30, 0);
            shellObject.AddComponent<BoxCollider2D>();
            HealthContainerParryByPosition parry = shellObject.AddComponent<HealthContainerParryByPosition>();
            parry.initialMaxHealth = parry.initialHealth = 3;
            parry.healthContainerReference = shellObject.transform;
            // A shot is parried when its direction from the shell lies within 45 degrees of up.
            // From (30, 3), directly above the shell at (30, 0), the angle is 0, so the shot is
            // parried; from (33, 0) it is 90, so it hurts.
            parry.angleDifferenceFromUp = 45f;
            parry.parriesBy = HealthContainerParryByPosition.ParriesByWhat.AngleFromPosition;
            shell = parry;

            // The floor is centered at y = -0.5 with height 1, so its top is at y = 0, where the
            // bug's feet stand.
            EnemyScene.Ground("Floor", 40, -0.5f, 10);
            walker = EnemyScene.Walker("Bug", 40, 0);
            bug = EnemyScene.Health(walker.gameObject, 3);
            GameObject gust = EnemyScene.Obj("Gust", 40, 0.5f);
            gust.AddComponent<BoxCollider2D>().isTrigger = true;
            air = gust.AddComponent<HealthChangerGrounded>();
            air.affectEnemy = true;
            // DamageIfFalse hurts only a target that is not grounded.
            air.ifGrounded = HealthChangerGrounded.AffectStyle.DamageIfFalse;

            shot = EnemyScene.Changer("Shot", 60, 0, HealthEffectType.Damage, 1);
            shot.affectEnemy = true;
        });
        int pulses = 0;
        lava.OnPulse += l => pulses++;

        player.transform.position = new Vector3(5, 0);
        // OnPulse fires four times over both runs, but only the pulses while the player was inside
        // cost health.
        EngineLoop.Run(1.2f);
        Assert.Equal(7, player.GetCurrentHealth());             // the touch, then pulses at 0.5 s and 1 s
        player.transform.position = new Vector3(-5, 0);
        EngineLoop.Run(1f);
        Assert.Equal(7, player.GetCurrentHealth());             // out of the lava; a crate hurts itself on the player
        Assert.Equal(4, pulses);
        Assert.Equal(2, crate.GetCurrentHealth());

        shot.OnTriggerEnter2D(GameObject.Find("WormTail").GetComponent<Collider2D>());
        Assert.Equal(3, worm.GetCurrentHealth());               // the tail shares the worm's health

        shot.transform.position = new Vector3(30, 3);           // from above: parried
        shot.OnTriggerEnter2D(shell.GetComponent<Collider2D>());
        shot.gameObject.SetActive(false);                       // re-armed: a parried target also counts as hit
        shot.gameObject.SetActive(true);
        shot.transform.position = new Vector3(33, 0);           // from the side: hurt
        shot.OnTriggerEnter2D(shell.GetComponent<Collider2D>());
        Assert.Equal(2, shell.GetCurrentHealth());
        ((HealthContainerParryByPosition)shell).ifInAngleParry = false;   // inverted: the side parries, the top is open
        shot.gameObject.SetActive(false);
        shot.gameObject.SetActive(true);
        shot.OnTriggerEnter2D(shell.GetComponent<Collider2D>());
        Assert.Equal(2, shell.GetCurrentHealth());
        shot.gameObject.SetActive(false);
        shot.gameObject.SetActive(true);
        shot.transform.position = new Vector3(30, 3);
        shot.OnTriggerEnter2D(shell.GetComponent<Collider2D>());
        Assert.Equal(1, shell.GetCurrentHealth());

        Assert.True(walker.IsGrounded());
        Assert.Equal(3, bug.GetCurrentHealth());                // grounded: only watched
        walker.SetMovement(Walker.Movement.FALL);
        Assert.Equal(2, bug.GetCurrentHealth());                // off the ground: hit at once
        EngineLoop.Run(0.2f);
        Assert.Equal(2, bug.GetCurrentHealth());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void AHitGolemShowsItsHurtAndInvincibilityIsKnockedBackShakesTheCameraAndFiresItsEvents()
    {
        HealthContainer golem = null;
        SpriteRenderer sprite = null, glow = null;
        Animator animator = null;
        Transform camera = null;
        HealthChanger bullet = null;
        int hurt = 0, healed = 0, died = 0, low = 0, invincible = 0;
        EngineLoop.Build(() =>
        {
            EnemyScene.Manager();
            // The camera is tagged MainCamera and carries CameraMovement, so the screen shake has
            // a camera to move.
            camera = EnemyScene.Obj("Main Camera", 0, 0).transform;
            camera.gameObject.tag = "MainCamera";
            camera.gameObject.AddComponent<Camera>();
            camera.gameObject.AddComponent<CameraMovement>();

            GameObject go = EnemyScene.Obj("Golem", 0, 0);
            Rigidbody2D body = go.AddComponent<Rigidbody2D>();
            body.gravityScale = 0f;
            golem = EnemyScene.Health(go, 6);
            golem.hurtInvencibilityTime = 0.5f;
            animator = go.AddComponent<Animator>();
            sprite = EnemyScene.Obj("Sprite", 0, 0, go.transform).AddComponent<SpriteRenderer>();
            glow = EnemyScene.Obj("Glow", 0, 0, go.transform).AddComponent<SpriteRenderer>();

            HealthContainerEvents events = go.AddComponent<HealthContainerEvents>();
            events.OnTakeDamage.AddListener(() => hurt++);
            events.OnHeal.AddListener(() => healed++);
            events.OnDie.AddListener(() => died++);
            events.OnStartInvincible.AddListener(() => invincible++);
            var threshold = new HealthContainerEvents.HealthAmountEvent { whenLessHp = new UnityEngine.Events.UnityEvent(), happenOnLessThan = 0.5f, typeOfCheck = HealthContainerEvents.HealthAmountEvent.KindOfAmount.Ratio };
            threshold.whenLessHp.AddListener(() => low++);
            events.onLessThanEvents = new[] { threshold };

            HealthContainerFeedbackAnimator states = go.AddComponent<HealthContainerFeedbackAnimator>();
            states.animator = animator;
            states.invincibleBool = "Invincible";
            states.hurtTrigger = "Hurt";
            states.deathTrigger = "Die";
            go.AddComponent<AnimatorOnDamage>().trigger = "Damage";
            go.AddComponent<BlinkingOnInvincible>().feedbacks = new[] { sprite };
            go.AddComponent<ColorOnDamage>().feedbacks = new[] { sprite };
            go.AddComponent<PunchScaleOnDamage>().feedbacks = new[] { glow.transform };
            FlickerColorHealthContainerFeedback flicker = go.AddComponent<FlickerColorHealthContainerFeedback>();
            flicker.toChangeColor = new[] { glow };
            go.AddComponent<HealthContainerPhysics>().body = body;
            // A shake entry whose minimum damage is 1, so the bullet's single point of damage is
            // enough to trigger it.
            EnemyScene.Shakes(go.AddComponent<ScreenShakeOnDamage>(), 1f, new Vector3(0.5f, 0.5f, 0f), 0.4f);

            // The bullet's 1x1 box at x = -0.5 overlaps the golem's box at the origin from the
            // left, which is why the push points toward +x. Its collide mask is layer 0, the
            // golem's layer, so it is spent on contact.
            bullet = EnemyScene.Changer("Bullet", -0.5f, 0, HealthEffectType.Damage, 1);
            bullet.affectEnemy = true;
            bullet.autoDestroyWhenCollide = 1 << 0;
            EnemyScene.Obj("Player", -8, 0).tag = "Player";
        });
        EngineLoop.Run(0.1f);
        Assert.Equal(5, golem.GetCurrentHealth());
        Assert.False(bullet.gameObject.activeSelf);             // spent on contact
        Assert.True(animator.GetBool("Hurt") && animator.GetBool("Damage") && animator.GetBool("Invincible"));
        Assert.True(sprite.color.g < 0.9f && glow.color.g < 0.9f);  // tinted red, fading back
        Assert.True(golem.GetComponent<Rigidbody2D>().velocity.x > 0f);   // pushed away from the bullet
        Vector3 shaken = camera.position;
        bool blinked = false;
        // Thirty steps cover the 0.5 s invincibility. Blinking must turn the sprite off at least
        // once, and everything is restored by the end.
        for (int i = 0; i < 30; i++)
        {
            EngineLoop.Step();
            blinked |= !sprite.enabled;
        }
        Assert.True(blinked);
        Assert.True(sprite.enabled && !animator.GetBool("Invincible"));
        Assert.Equal(Color.white, sprite.color);
        Assert.Equal(Vector3.one, glow.transform.localScale);   // punched, and back
        Assert.Equal(Vector3.zero, sprite.transform.localPosition); // shaken in place on the pushed golem, and back
        Assert.NotEqual(shaken, camera.position);

        // Trace: the bullet left 5, and the heal of 2 stops at the maximum of 6. With
        // invincibility off, 4 damage leaves 2, which is below half of 6 and fires the low event.
        // One more point leaves 1 and the event does not fire again. Then 9 kills the golem.
        golem.Change(2, HealthEffectType.Heal);
        golem.hurtInvencibilityTime = 0f;
        golem.Change(4);
        golem.Change(1);
        Assert.Equal(new[] { 3, 1, 1, 0 }, new[] { hurt, healed, low, died });   // below half once, then no more
        golem.Change(9);
        Assert.Equal(1, died);
        Assert.True(animator.GetBool("Die"));
        // Only the bullet hit started invincibility; later hits came with an invincibility time of
        // 0.
        Assert.Equal(1, invincible);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ContainersFilterEffectsStayInvincibleAndDieOnlyOnce()
    {
        HealthContainer boss = null;
        GameObject shadow = null, vfx = null;
        EngineLoop.Build(() =>
        {
            GameObject prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
            vfx = EnemyScene.Obj("Smoke", 0, 0, prefabs.transform);
            boss = EnemyScene.Health(EnemyScene.Obj("Boss", 2, 1), 5);
            // Any effect outside this list is turned away, including a plain Change and Kill.
            boss.onlyAcceptedEffects = new[] { HealthEffectType.UnparriableDamage, HealthEffectType.Heal };
            shadow = EnemyScene.Obj("Shadow", 2, 0);
            boss.destroyOnDie = new[] { shadow };
            boss.instantiateAfterDeath.prefabsToInstantiate = new[] { vfx };
        });
        int died = 0, parried = 0;
        boss.OnDie += (t, h) => died++;
        boss.OnParry += (t, a, h, o) => parried++;

        // Change returns true when the effect was blocked, and false when it was applied or
        // rejected for invincibility. The unparriable 2 takes 5 to 3, and the next point takes 3
        // to 2.
        Assert.True(boss.Change(2));                            // not an accepted effect: blocked as a parry
        Assert.Equal(5, boss.GetCurrentHealth());
        Assert.False(boss.Change(2, HealthEffectType.UnparriableDamage));
        boss.hurtInvencibilityTime = 1f;
        Assert.False(boss.Change(1, HealthEffectType.UnparriableDamage));
        Assert.Equal(2, boss.GetCurrentHealth());
        Assert.False(boss.Change(1, HealthEffectType.UnparriableDamage));   // invincible: rejected
        Assert.Equal(2, boss.GetCurrentHealth());
        EngineLoop.Run(1.1f);
        Assert.False(boss.IsInvincible());
        // Healing 9 stops at the maximum of 5.
        boss.Change(9, HealthEffectType.Heal);
        Assert.Equal(5, boss.GetCurrentHealth());
        boss.SetState(2, 3);                                    // the max clamps; the drop to 2 is Damage, filtered out
        Assert.Equal(new[] { 3, 3 }, new[] { boss.GetCurrentHealth(), boss.GetMaxHealth() });

        boss.Kill();                                            // an InstantDeath: filtered out as well
        Assert.Equal(0, died);
        // A repeated Die does not fire OnDie a second time.
        boss.Die(HealthEffectType.Damage);
        boss.Die(HealthEffectType.Damage);
        Assert.Equal(1, died);
        Assert.Equal(3, parried);
        // The destruction shows after one Step, when the destroyed boss and its shadow compare
        // equal to null. Exactly one clone of the inactive smoke prefab exists.
        EngineLoop.Step();
        Assert.True(boss == null && shadow == null);
        Assert.Single(Object.FindObjectsOfType<Transform>().Where(t => t.name == "Smoke(Clone)"));
        Assert.Empty(EngineLoop.Errors);
    }
}

/// <summary>
/// The pieces the room scenes are made of, built the way the scene files held them.
/// </summary>
public static class EnemyScene
{
    /// <summary>
    /// Aliases for the shared layers, so masks like 1 &lt;&lt; GroundLayer match what Scenes
    /// assigns.
    /// </summary>
    public const int GroundLayer = Scenes.PlatformLayer;
    public const int PlayerLayer = Scenes.PlayerLayer;

    /// <summary>
    /// The Game scene's GameManager as the hazards and AIs read it (the layers that never take damage, the pause state);
    /// kept idle, so it neither loads a save nor hooks the player's input.
    /// </summary>
    public static GameManager Manager(int neverDamagedLayers = 0)
    {
        GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
        // A layer bit mask: a value of 1 << 13 keeps every object on layer 13 from taking damage.
        manager.objectsThatNeverTakeDamage = neverDamagedLayers;
        manager.enabled = false;
        return manager;
    }

    /// <summary>
    /// Places a named object at world coordinates.
    /// </summary>
    public static GameObject Obj(string name, float x, float y, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            // The parent is set before the position and keeps the local transform, so the x and y
            // given are world coordinates whatever the parent is.
            go.transform.SetParent(parent, false);
        }
        go.transform.position = new Vector3(x, y, 0);
        return go;
    }

    /// <summary>A container with a 1x1 box collider, enemy side.</summary>
    public static HealthContainer Health(GameObject go, int health)
    {
        // An existing collider is kept, so shapes set by the caller, such as a walker's raised box
        // or a trigger crate, survive; otherwise a default 1x1 box is added.
        if (go.GetComponent<Collider2D>() == null)
        {
            go.AddComponent<BoxCollider2D>();
        }
        HealthContainer container = go.AddComponent<HealthContainer>();
        // Current and maximum health both start at the given amount.
        container.initialMaxHealth = container.initialHealth = health;
        return container;
    }

    /// <summary>The player: tagged "Player", a kinematic body, a 1x1 box and an allied HealthContainer.</summary>
    public static HealthContainer Player(float x, float y, int health)
    {
        GameObject go = Obj("Player", x, y);
        go.tag = "Player";
        // The player layer is what DamageOnTrigger masks and hurtsPlayer bullets are aimed at.
        go.layer = PlayerLayer;
        // A body on the player lets moves made by setting the transform raise trigger events
        // against hazards that have no body of their own.
        go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        HealthContainer container = Health(go, health);
        container.isAlly = true;
        return container;
    }

    /// <summary>A platform: a box on the platform layer with a Platform.</summary>
    public static Platform Ground(string name, float x, float y, float width, float height = 1f)
    {
        GameObject go = Obj(name, x, y);
        go.layer = GroundLayer;
        // The box is centered on (x, y): a width of 10 at x = 40 spans x 35 to 45.
        go.AddComponent<BoxCollider2D>().size = new Vector2(width, height);
        return go.AddComponent<Platform>();
    }

    /// <summary>A walker with its feet at (x, y): a kinematic body, a 1x1 box above the feet, platforms to walk on.</summary>
    public static Walker Walker(string name, float x, float y)
    {
        GameObject go = Obj(name, x, y);
        go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        // The 0.5 offset makes the 1x1 box span from the feet at y up to y + 1.
        go.AddComponent<BoxCollider2D>().offset = new Vector2(0f, 0.5f);
        Walker walker = go.AddComponent<Walker>();
        // The private platform mask is set so that ground checks see only the platform layer.
        Scenes.Set(walker, "_platformLayers", (LayerMask)(1 << GroundLayer));
        return walker;
    }

    /// <summary>An inactive holder: prefabs built under it never run, Instantiate copies them.</summary>
    public static Transform Prefabs()
    {
        GameObject holder = new GameObject("Prefabs");
        holder.SetActive(false);
        return holder.transform;
    }

    /// <summary>A bullet prefab: a small trigger circle with a HealthChanger and a Projectile, gone on the side it hurts.</summary>
    public static Projectile Bullet(Transform prefabs, bool hurtsPlayer)
    {
        // A small trigger circle that carries both a HealthChanger and a Projectile.
        GameObject go = Obj("Bullet", 0, 0, prefabs);
        go.AddComponent<CircleCollider2D>().radius = 0.2f;
        go.GetComponent<CircleCollider2D>().isTrigger = true;
        HealthChanger changer = go.AddComponent<HealthChanger>();
        // A bullet hits exactly one side: allies when it hurts the player, enemies otherwise.
        changer.affectAlly = hurtsPlayer;
        changer.affectEnemy = !hurtsPlayer;
        changer.onlyDeactivateInsteadOfDestroy = false;
        // The collide mask is the layer of the side it hurts, so it is spent on the same contact
        // that damages.
        changer.autoDestroyWhenCollide = 1 << (hurtsPlayer ? PlayerLayer : Scenes.EnemyLayer);
        Projectile projectile = go.AddComponent<Projectile>();
        projectile.speed = 10f;
        projectile.lifeTime = 2f;
        return projectile;
    }

    public static Gun Gun(string name, float x, float y, Projectile projectile)
    {
        Gun gun = Obj(name, x, y).AddComponent<Gun>();
        gun.projectile = projectile;
        // Shots are at least half a second apart.
        gun.timeBetweenShots = 0.5f;
        return gun;
    }

    /// <summary>An enemy body: on the enemy layer, a kinematic body, a 1x1 box and a HealthContainer.</summary>
    public static HealthContainer Enemy(string name, float x, float y, int health)
    {
        GameObject go = Obj(name, x, y);
        // The enemy layer matches the collide mask of bullets that do not hurt the player.
        go.layer = Scenes.EnemyLayer;
        go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        return Health(go, health);
    }

    /// <summary>A floating body: dynamic, no gravity.</summary>
    public static Rigidbody2D Floater(GameObject go)
    {
        // A dynamic body with gravity off, so it moves only by forces and velocity; its collider
        // is a 0.4-radius circle.
        Rigidbody2D body = go.AddComponent<Rigidbody2D>();
        body.gravityScale = 0f;
        go.AddComponent<CircleCollider2D>().radius = 0.4f;
        return body;
    }

    /// <summary>A square sight on a child: a CheckBounds watching the player.</summary>
    public static CheckBounds Sight(Transform owner, float size)
    {
        // The sight is a child placed at the owner's position, watching a square of the given size
        // on each side.
        CheckBounds sight = Obj("Sight", owner.position.x, owner.position.y, owner).AddComponent<CheckBounds>();
        sight.size = new Vector2(size, size);
        return sight;
    }

    /// <summary>A one-off move on a child, with a part shown while it is active.</summary>
    public static T Attack<T>(GameObject owner, string partName) where T : AI_SingleMove
    {
        // The shown part is a child that starts inactive, while the move component itself goes on
        // the owner. The part is listed in enableWhenActive so that it appears only while the move
        // runs.
        GameObject part = Obj(partName, owner.transform.position.x, owner.transform.position.y, owner.transform);
        part.SetActive(false);
        T attack = owner.AddComponent<T>();
        attack.enableWhenActive.objects = new[] { part };
        return attack;
    }

    /// <summary>A jumper (the player's kind or an enemy's): a kinematic body, a box above the feet, platforms to land on.</summary>
    public static T Jumper<T>(GameObject go) where T : Jumper
    {
        // A body or collider already present is reused; otherwise a kinematic body and a raised
        // 1x1 box are added, as for walkers.
        if (go.GetComponent<Rigidbody2D>() == null)
        {
            go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        }
        if (go.GetComponent<Collider2D>() == null)
        {
            go.AddComponent<BoxCollider2D>().offset = new Vector2(0f, 0.5f);
        }
        T jumper = go.AddComponent<T>();
        // The raycast origin is the object's own transform, at its feet.
        jumper.raycastOrigin = go.transform;
        Scenes.Set(jumper, "_platformLayers", (LayerMask)(1 << GroundLayer));
        return jumper;
    }

    /// <summary>A floating wasp with its sight.</summary>
    public static Rigidbody2D Wasp(string name, float x, float y, float sightSize, out CheckBounds sight)
    {
        GameObject go = Obj(name, x, y);
        sight = Sight(go.transform, sightSize);
        Rigidbody2D body = Floater(go);
        // A drag of 3 slows the floater down once forces stop.
        body.drag = 3f;
        return body;
    }

    /// <summary>A screen shake entry of ScreenShakeOnDamage, as its inspector list holds them.</summary>
    public static void Shakes(ScreenShakeOnDamage target, float minDamage, Vector3 strength, float duration)
    {
        // ShakeWhen and ShakeData are nested types reached by reflection; passing true to
        // CreateInstance allows non-public constructors.
        const BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        object when = Activator.CreateInstance(typeof(ScreenShakeOnDamage).GetNestedType("ShakeWhen", flags), true);
        object shake = Activator.CreateInstance(typeof(ScreenShakeOnDamage).GetNestedType("ShakeData", flags), true);
        Scenes.Set(shake, "strength", strength);
        Scenes.Set(shake, "duration", duration);
        Scenes.Set(when, "minDamageTo", minDamage);
        // The shake data is stored inside the trigger condition, which is then appended to the
        // component's behaviour list through IList.
        Scenes.Set(when, "shake", shake);
        ((IList)typeof(ScreenShakeOnDamage).GetField("behaviour", flags).GetValue(target)).Add(when);
    }

    /// <summary>A hazard: a 1x1 trigger box with a HealthChanger.</summary>
    public static HealthChanger Changer(string name, float x, float y, HealthEffectType type, int amount)
    {
        GameObject go = Obj(name, x, y);
        go.AddComponent<BoxCollider2D>().isTrigger = true;
        // No affect flags are set here, so callers that want enemies hit set affectEnemy
        // themselves.
        HealthChanger changer = go.AddComponent<HealthChanger>();
        changer.effectType = type;
        changer.effectAmount = amount;
        return changer;
    }
}
