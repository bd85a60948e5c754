using UnityEngine;

/// <summary>
/// The enemies a player meets, one of each family, as the room scenes held them: a crawler (a walker patrolling the
/// floor, hurting on touch), a turret (a gun that shoots at the player in range) and a wisp (a floater that chases the
/// player it sees and hurts on touch). Each has a HealthContainer on the enemy layer: the player's shots kill it.
/// Room2 (floor top y=0, ceiling y=Height, walls x=±HalfWidth): all three in the bottom right corner, under and beside
/// the lift, out of the way of the jumps between the door, the lift and the seesaw, and off the right wall (the exit):
/// the crawler on the floor (x 5.8..7.75), the turret on the floor at x=8.8 (range 3.5) and the wisp beside the lift
/// at (8.6,4.8), watching x 7.1..10.1, y 2.3..7.3. A player who comes into that corner (or jumps through it to the
/// right wall) meets them.
/// </summary>
public static partial class Scenes
{
    public static void EnemiesInRoom2(Transform room)
    {
        Transform prefabs = Child(room, "EnemyPrefabs").transform;
        prefabs.gameObject.SetActive(false);
        Projectile spit = EnemyShot(prefabs);

        Crawler(room, "Crawler", new Vector2(5.8f, 0f), 1.3f);
        AIGun_Basic turret = Turret(room, "Turret", new Vector2(8.8f, 0f), 0f, spit, 3.5f);
        Saver saver = turret.gameObject.AddComponent<Saver>();              // a turret shot down stays down until a rest
        saver.link = turret.GetComponent<HealthContainer>();
        saver.saveOnContainerDeath = true;
        Wisp(room, "Wisp", new Vector2(8.6f, 4.8f), new Vector2(3f, 5f));
    }

    /// <summary>The enemies' shot: a small trigger that hurts the player and is gone on the player or a surface.</summary>
    public static Projectile EnemyShot(Transform prefabs)
    {
        GameObject go = Child(prefabs, "Spit");
        go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        CircleCollider2D circle = go.AddComponent<CircleCollider2D>();
        circle.radius = 0.15f;
        circle.isTrigger = true;
        HealthChanger changer = go.AddComponent<HealthChanger>();
        changer.autoDestroyWhenCollide = (1 << PlayerLayer) | (1 << PlatformLayer) | (1 << WallLayer);
        changer.onlyDeactivateInsteadOfDestroy = false;
        Projectile projectile = go.AddComponent<Projectile>();
        projectile.speed = 8f;
        projectile.lifeTime = 3f;
        return projectile;
    }

    /// <summary>What every enemy has: the enemy layer, health that blinks and reddens when hit, a sprite.</summary>
    static HealthContainer EnemyBody(GameObject go, int health)
    {
        go.layer = EnemyLayer;
        HealthContainer container = go.AddComponent<HealthContainer>();
        container.initialMaxHealth = health;
        container.initialHealth = health;
        container.hurtInvencibilityTime = 0.2f;
        SpriteRenderer sprite = Child(go.transform, "Sprite").AddComponent<SpriteRenderer>();
        go.AddComponent<ColorOnDamage>().feedbacks = new[] { sprite };
        go.AddComponent<BlinkingOnInvincible>().feedbacks = new[] { sprite };
        return container;
    }

    /// <summary>
    /// A walker patrolling back and forth along its surface (legs of legTime seconds, a short rest between), its
    /// sprite turned the way it walks; touching it hurts.
    /// </summary>
    public static Walker Crawler(Transform room, string name, Vector2 position, float legTime)
    {
        GameObject go = Spot(room, name, position, 0f);
        go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.isTrigger = true;
        box.size = new Vector2(0.9f, 1.2f);
        box.offset = new Vector2(0f, 0.6f);
        EnemyBody(go, 2);
        go.AddComponent<HealthChanger>();

        Walker walker = go.AddComponent<Walker>();
        walker.groundSpeed = 1.5f;
        Set(walker, "_platformLayers", (LayerMask)(1 << PlatformLayer));
        Set(walker, "_wallLayers", (LayerMask)(1 << WallLayer));
        AIW_BackNForth patrol = go.AddComponent<AIW_BackNForth>();
        patrol.switchDirTime = legTime;
        patrol.timeStopped = 0.5f;
        patrol.switchDirOnStateChange = false;
        patrol.disableWhenDead = go.GetComponent<HealthContainer>();
        go.AddComponent<WalkerFeedback>().spriteToFlip = go.transform.Find("Sprite");
        return walker;
    }

    /// <summary>A turret on a surface: it aims at the player within range and shoots once a second.</summary>
    public static AIGun_Basic Turret(Transform room, string name, Vector2 position, float angle, Projectile shot, float range)
    {
        GameObject go = Spot(room, name, position, angle);
        CircleCollider2D circle = go.AddComponent<CircleCollider2D>();
        circle.radius = 0.5f;
        circle.offset = new Vector2(0f, 0.5f);
        circle.isTrigger = true;
        EnemyBody(go, 3);

        Gun gun = go.AddComponent<Gun>();
        gun.projectile = shot;
        gun.timeBetweenShots = 1f;
        gun.shootPoint = Child(go.transform, "Muzzle", new Vector3(0f, 0.8f, 0f)).transform;
        AIGun_Basic ai = go.AddComponent<AIGun_Basic>();
        ai.shootStyle = AIGun_Basic.ShootStyle.WhenHasTarget;
        ai.maxDistanceAllStyles = range;
        ai.disableWhenDead = go.GetComponent<HealthContainer>();
        return ai;
    }

    /// <summary>A floating wisp: it turns to the player it sees (a box of sight around it) and floats after them; touching it hurts.</summary>
    public static AIA_FollowPlayer_Float Wisp(Transform room, string name, Vector2 position, Vector2 sight)
    {
        GameObject go = Spot(room, name, position, 0f);
        Rigidbody2D body = go.AddComponent<Rigidbody2D>();
        body.gravityScale = 0f;
        body.drag = 1f;
        go.AddComponent<CircleCollider2D>().radius = 0.4f;
        EnemyBody(go, 1);
        go.AddComponent<HealthChanger>();

        CheckBounds bounds = Child(go.transform, "Sight").AddComponent<CheckBounds>();
        bounds.size = sight;
        AIA_FollowPlayer_Float ai = go.AddComponent<AIA_FollowPlayer_Float>();
        Set(ai, "_detection", bounds);
        Set(ai, "_rotationVelocity", 180f);
        ai.doesItRotate = true;
        ai._floatingVelocity = 3f;
        ai.disableWhenDead = go.GetComponent<HealthContainer>();
        return ai;
    }
}
