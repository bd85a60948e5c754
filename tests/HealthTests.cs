using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Health, damage and their reactions, on objects built the way a room scene holds them: a player tagged "Player"
/// with a body, a collider and a HealthContainer, hazards with trigger colliders and HealthChangers.
/// </summary>
public class HealthTests : GameTest
{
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
            Fixture.Manager();
            player = Fixture.Player(0, 0, 4);
            player.hurtInvencibilityTime = 0.5f;
            Fixture.Changer("Spikes", 3, 0, HealthEffectType.Damage, 1);
            Fixture.Changer("Fountain", -3, 0, HealthEffectType.Heal, 10);
        });
        EngineLoop.Run(0.1f);
        Assert.Equal(4, player.GetCurrentHealth());

        player.transform.position = new Vector3(3, 0);
        EngineLoop.Run(0.1f);
        Assert.Equal(3, player.GetCurrentHealth());
        Assert.True(player.IsInvincible());
        EngineLoop.Run(1f);
        Assert.Equal(3, player.GetCurrentHealth());

        player.transform.position = Vector3.zero;
        EngineLoop.Run(0.1f);
        player.transform.position = new Vector3(3, 0);
        EngineLoop.Run(0.1f);
        Assert.Equal(2, player.GetCurrentHealth());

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
            player = Fixture.Player(0, 0, 4);
            enemy = Fixture.Health(Fixture.Obj("Enemy", 5, 0), 3);
            ghost = Fixture.Health(Fixture.Obj("Ghost", 9, 0), 3);
            ghost.gameObject.layer = 13;
            spikes = Fixture.Changer("Spikes", 20, 0, HealthEffectType.Damage, 1);
        });
        Collider2D P = player.GetComponent<Collider2D>(), E = enemy.GetComponent<Collider2D>(), G = ghost.GetComponent<Collider2D>();

        spikes.OnTriggerEnter2D(P);
        Assert.Equal(4, player.GetCurrentHealth());             // no GameManager: nothing is damaged
        EngineLoop.Build(() => Fixture.Manager(1 << 13));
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
            shot = Fixture.Changer("Shot", 20, 0, HealthEffectType.Damage, 1);
            thorn = Fixture.Changer("Thorn", 20, 0, HealthEffectType.Damage, 1);
        });
        thorn.AddObjectsToIgnore(new[] { player.gameObject });
        thorn.OnTriggerEnter2D(P);
        Assert.Equal(3, player.GetCurrentHealth());
        int parried = 0, hits = 0;
        shot.OnParried += (d, h) => parried++;
        shot.OnHit += (d, h) => hits++;
        shot.autoDestroyWhenParried = true;
        player.SetParry(true);
        shot.OnTriggerEnter2D(P);
        Assert.Equal(new[] { 1, 0, 3 }, new[] { parried, hits, player.GetCurrentHealth() });
        Assert.False(shot.gameObject.activeSelf);
        player.SetParry(false);
        shot.gameObject.SetActive(true);                        // re-armed: its hit list is cleared
        shot.effectType = HealthEffectType.InstantDeath;
        player.SetInvencible(5f);
        shot.OnTriggerEnter2D(P);
        Assert.True(player.IsDead);
        Assert.Equal(1, hits);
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
            vfx = Fixture.Obj("Smoke", 0, 0, prefabs.transform);
            boss = Fixture.Health(Fixture.Obj("Boss", 2, 1), 5);
            boss.onlyAcceptedEffects = new[] { HealthEffectType.UnparriableDamage, HealthEffectType.Heal };
            shadow = Fixture.Obj("Shadow", 2, 0);
            boss.destroyOnDie = new[] { shadow };
            boss.instantiateAfterDeath.prefabsToInstantiate = new[] { vfx };
        });
        int died = 0, parried = 0;
        boss.OnDie += (t, h) => died++;
        boss.OnParry += (t, a, h, o) => parried++;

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
        boss.Change(9, HealthEffectType.Heal);
        Assert.Equal(5, boss.GetCurrentHealth());
        boss.SetState(2, 3);                                    // the max clamps; the drop to 2 is Damage, filtered out
        Assert.Equal(new[] { 3, 3 }, new[] { boss.GetCurrentHealth(), boss.GetMaxHealth() });

        boss.Kill();
        boss.Die(HealthEffectType.Damage);
        Assert.Equal(1, died);
        Assert.Equal(2, parried);
        EngineLoop.Step();
        Assert.True(boss == null && shadow == null);
        Assert.Single(Object.FindObjectsOfType<Transform>().Where(t => t.name == "Smoke(Clone)"));
        Assert.Empty(EngineLoop.Errors);
    }
}

/// <summary>
/// The pieces the room scenes are made of, built the way the scene files held them.
/// </summary>
public static class Fixture
{
    public const int GroundLayer = Scenes.PlatformLayer;
    public const int PlayerLayer = Scenes.PlayerLayer;

    /// <summary>
    /// The Game scene's GameManager as the hazards and AIs read it (the layers that never take damage, the pause state);
    /// kept idle, so it neither loads a save nor hooks the player's input.
    /// </summary>
    public static GameManager Manager(int neverDamagedLayers = 0)
    {
        GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
        manager.objectsThatNeverTakeDamage = neverDamagedLayers;
        manager.enabled = false;
        return manager;
    }

    public static GameObject Obj(string name, float x, float y, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        go.transform.position = new Vector3(x, y, 0);
        return go;
    }

    /// <summary>A container with a 1x1 box collider, enemy side.</summary>
    public static HealthContainer Health(GameObject go, int health)
    {
        if (go.GetComponent<Collider2D>() == null)
        {
            go.AddComponent<BoxCollider2D>();
        }
        HealthContainer container = go.AddComponent<HealthContainer>();
        container.initialMaxHealth = container.initialHealth = health;
        return container;
    }

    /// <summary>The player: tagged "Player", a kinematic body, a 1x1 box and an allied HealthContainer.</summary>
    public static HealthContainer Player(float x, float y, int health)
    {
        GameObject go = Obj("Player", x, y);
        go.tag = "Player";
        go.layer = PlayerLayer;
        go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        HealthContainer container = Health(go, health);
        container.isAlly = true;
        return container;
    }

    /// <summary>A hazard: a 1x1 trigger box with a HealthChanger.</summary>
    public static HealthChanger Changer(string name, float x, float y, HealthEffectType type, int amount)
    {
        GameObject go = Obj(name, x, y);
        go.AddComponent<BoxCollider2D>().isTrigger = true;
        HealthChanger changer = go.AddComponent<HealthChanger>();
        changer.effectType = type;
        changer.effectAmount = amount;
        return changer;
    }
}
