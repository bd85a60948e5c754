/*
 * Builds small enemy scenes from helper-made objects (player, ground, bullets, sight bounds)
 * inside one Build call. It then runs the frame loop for set times and checks the positions,
 * velocities, states and counts each AI should have reached. The boss head and Room2 tests load
 * the Game scene and use the real player; the others build their own scene. Static target
 * registries are cleared in the constructor because they outlive the engine reset, and each test
 * ends by requiring an empty error list.
 */
using System.Linq;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks.JalviVia;
using BehaviorDesigner.Runtime.Tasks.JalviVia.CheckBounds;
using BehaviorDesigner.Runtime.Tasks.JalviVia.Gun;
using BehaviorDesigner.Runtime.Tasks.JalviVia.Rigidbody2D;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using Xunit;

/// <summary>
/// The enemies, built the way a room scene holds them (bodies, colliders, a target tagged "Player" with a
/// HealthContainer), run by the frame loop.
/// </summary>
public class EnemyTests : GameTest
{
    /// <summary>
    /// xUnit creates a new instance for each test, so these clears run before every one.
    /// </summary>
    public EnemyTests()
    {
        // Static registries the engine reset does not reach (the objects are gone without OnDisable).
        HealthContainer.allHealthContainers.Clear();
        TargetToBehaviorDesign.targets.Clear();
        AreaTargetToBehaviorDesign.currentTarget = null;
    }

    /// <summary>
    /// Matches names exactly, so spawned copies must be looked up with the (Clone) suffix that
    /// Instantiate adds.
    /// </summary>
    static int Count(string name)
    {
        return Object.FindObjectsOfType<Transform>().Count(t => t.name == name);
    }

    // ---- enemy guns ----

    [Fact]
    public void ATurretShootsThePlayerWhileInRangeAndStopsWhenTheyLeave()
    {
        HealthContainer player = null;
        Gun gun = null;
        EngineLoop.Build(() =>
        {
            EnemyScene.Manager();
            player = EnemyScene.Player(0, 0, 4);
            Projectile bullet = EnemyScene.Bullet(EnemyScene.Prefabs(), true);
            GameObject turret = EnemyScene.Obj("Turret", 5, 0);
            gun = turret.AddComponent<Gun>();
            gun.projectile = bullet;
            // With the first shot at once and a half-second gap, shots fall at 0, 0.5, 1.0 and 1.5
            // seconds. That makes four within the 1.7 seconds run.
            gun.timeBetweenShots = 0.5f;
            turret.AddComponent<AIGun_Basic>().shootStyle = AIGun_Basic.ShootStyle.WhenHasTarget;
        });
        int shots = 0;
        gun.OnShoot += g => shots++;

        EngineLoop.Run(1.7f);
        Assert.Equal(4, shots);
        Assert.Equal(1, player.GetCurrentHealth());             // three have arrived, one is on its way
        Assert.True(gun.IsFiring());
        // Aim is the unit vector from the turret at x 5 to the player at the origin: (-1, 0).
        Assert.Equal(new Vector2(-1, 0), gun.AimDirection);

        // Ten units to the left takes the player out of the turret's reach. Firing stops and the
        // count stays at four.
        player.transform.position = new Vector3(-10, 0);
        EngineLoop.Run(2.5f);
        Assert.False(gun.IsFiring());
        Assert.Equal(4, shots);
        Assert.Equal(0, Count("Bullet(Clone)"));                // the stray one ran out of life
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void OtherGunsFireByTheirOwnRule()
    {
        HealthContainer player = null;
        Gun spinner = null, eye = null, sentry = null, mortar = null, cannon = null;
        AIGun_Basic cannonAI = null;
        Transform camera = null;
        EngineLoop.Build(() =>
        {
            EnemyScene.Manager();
            // Health 99 keeps the player alive through every hit this test lets through.
            player = EnemyScene.Player(0, 0, 99);
            Projectile bullet = EnemyScene.Bullet(EnemyScene.Prefabs(), true);
            // Placed far from everything: AlwaysShoot fires with no target, so only its timing is
            // checked.
            spinner = EnemyScene.Gun("Spinner", 50, 50, bullet);
            spinner.gameObject.AddComponent<AIGun_AlwaysShoot>();

            // The camera sits at x 100 with an orthographic half-height of 3. The eye at x 200 is
            // off screen until the camera is moved onto it.
            camera = EnemyScene.Obj("Main Camera", 100, 0).transform;
            camera.gameObject.AddComponent<Camera>().orthographicSize = 3f;
            eye = EnemyScene.Gun("Eye", 200, 0, bullet);
            eye.gameObject.AddComponent<SpriteRenderer>();
            AIGun_UpShot up = eye.gameObject.AddComponent<AIGun_UpShot>();
            up.whenToShoot = AIGun_UpShot.ShootStyle.WhenInScreen;
            // An offset of 90 degrees turns the eye's up, (0, 1), to (-1, 0). That is why its aim
            // x is -1 once it fires.
            up.offsetRotationZ = 90f;

            sentry = EnemyScene.Gun("Sentry", 0, 20, bullet);
            AIGun_UseBounds bounds = sentry.gameObject.AddComponent<AIGun_UseBounds>();
            bounds.bounds = EnemyScene.Obj("Sight", 0, 20, sentry.transform).AddComponent<CheckBounds>();
            bounds.bounds.size = new Vector2(6, 6);
            bounds.aimToTarget = true;

            mortar = EnemyScene.Gun("Mortar", -50, 0, bullet);
            AIGun_Command command = mortar.gameObject.AddComponent<AIGun_Command>();
            command.projectilePrefab = bullet;
            // AimDir sits one unit right and one unit up of the mortar at (-50, 0), so a commanded
            // shot goes along (1, 1) normalised.
            command.aimDir = EnemyScene.Obj("AimDir", -49, 1, mortar.transform).transform;

            cannon = EnemyScene.Gun("Cannon", 4, 0, bullet);
            cannonAI = cannon.gameObject.AddComponent<AIGun_Basic>();
            // In this mode the cannon fires only while its facing points close enough to the
            // player. It starts facing up and the player is to its left, so it stays quiet.
            cannonAI.aimStyle = AIGun_Basic.AimStyle.Cannon;
            cannonAI.shootStyle = AIGun_Basic.ShootStyle.MaxAimTargetAngle;
        });
        int spun = 0, seen = 0, guarded = 0;
        spinner.OnShoot += g => spun++;
        eye.OnShoot += g => seen++;
        sentry.OnShoot += g => guarded++;

        EngineLoop.Run(1.1f);
        Assert.Equal(3, spun);                                  // always: at once, then every half second
        Assert.Equal(0, seen);                                  // the eye is off screen
        Assert.Equal(0, guarded);                               // nobody in the sentry's sight
        Assert.False(cannon.IsFiring());                        // pointing up, the player is to the left

        spinner.GetComponent<AIGun_AlwaysShoot>().enabled = false;
        Assert.Equal(4, spun);                                  // one last shot on the way out
        camera.position = new Vector3(200, 0);
        // A 90 degree turn about z points the cannon's up to the left, toward the player at the
        // origin, so it starts firing.
        cannon.transform.rotation = Quaternion.Euler(0, 0, 90);
        EngineLoop.Run(0.2f);
        Assert.Equal(1, seen);
        Assert.Equal(-1f, eye.AimDirection.x, 3);               // its up turned by 90 degrees
        Assert.True(cannon.IsFiring());

        // (1, 21) lies inside the sentry's 6 by 6 sight at (0, 20). With aimToTarget set, the aim
        // from (0, 20) is (1, 1) normalised.
        player.transform.position = new Vector3(1, 21);
        EngineLoop.Run(0.2f);
        Assert.Equal(1, guarded);
        Assert.True(Vector2.Distance(sentry.AimDirection, new Vector2(1, 1).normalized) < 0.01f);
        // Back at the origin the player is outside the sight, and within 0.1 seconds the sentry
        // stops firing.
        player.transform.position = new Vector3(0, 0);
        EngineLoop.Run(0.1f);
        Assert.False(sentry.IsFiring());

        int before = Count("Bullet(Clone)");
        // ShootCommand fires without a loop step. The last Projectile found is read as the lob,
        // which must fly along the AimDir offset.
        mortar.GetComponent<AIGun_Command>().ShootCommand();
        Projectile lob = Object.FindObjectsOfType<Projectile>().Last();
        Assert.Equal(before + 1, Count("Bullet(Clone)"));
        Assert.True(Vector2.Distance(lob.Direction, new Vector2(1, 1).normalized) < 0.01f);
        Assert.Empty(EngineLoop.Errors);
    }

    // ---- floaters and chasers ----

    [Fact]
    public void AWispFloatsAfterThePlayerItSeesTurningToThemAndShooting()
    {
        Rigidbody2D wisp = null;
        Animator animator = null;
        Gun gun = null;
        EngineLoop.Build(() =>
        {
            EnemyScene.Manager();
            EnemyScene.Player(0, 0, 99);
            GameObject go = EnemyScene.Obj("Wisp", 6, 6);
            wisp = EnemyScene.Floater(go);
            animator = go.AddComponent<Animator>();
            gun = go.AddComponent<Gun>();
            AIA_FollowPlayer_Float_And_Shoot ai = go.AddComponent<AIA_FollowPlayer_Float_And_Shoot>();
            // Scenes.Set fills fields that are not set directly. Here that is a 20-unit sight
            // around the wisp and a rotation velocity of 360.
            Scenes.Set(ai, "_detection", EnemyScene.Sight(go.transform, 20));
            Scenes.Set(ai, "_rotationVelocity", 360f);
            ai.doesItRotate = true;
            ai._floatingVelocity = 4f;
            ai.gun = gun;
            ai.projectilePrefab = EnemyScene.Bullet(EnemyScene.Prefabs(), true);
            ai.timeBetweenShots = 1f;
            ai.followPlayerFeedback.anim = animator;
            ai.followPlayerFeedback.detectedBool = "Detected";
        });
        int shots = 0;
        gun.OnShoot += g => shots++;

        // From (6, 6), about 8.49 from the origin, the wisp must end at least a unit closer, with
        // both velocity parts negative. The player lies at 225 degrees, so an up facing them means
        // rotation 225 - 90 = 135.
        EngineLoop.Run(1.5f);
        Assert.True(animator.GetBool("Detected"));
        Assert.True(wisp.position.magnitude < 6f * Mathf.Sqrt(2f) - 1f);   // closer
        Assert.True(wisp.velocity.x < 0f && wisp.velocity.y < 0f);
        Assert.Equal(135f, wisp.rotation, 0);                   // its up faces the player
        // With one second between shots, 1.5 seconds yields one shot, aimed within 5 degrees of
        // the line back to the player.
        Assert.Equal(1, shots);
        Assert.True(Vector2.Angle(gun.AimDirection, -wisp.position) < 5f);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void RammersChargeAndBrakeDriftersPushOffAndWatchersTurnAndAttack()
    {
        HealthContainer player = null;
        Rigidbody2D ram = null, drifter = null, shy = null, keeper = null, aimer = null, butt = null;
        AIA_FollowPlayer_Ram rammer = null;
        AI_Single_Simple keeperAttack = null, aimerAttack = null;
        Transform head = null, pointer = null;
        AI_LookAt look = null;
        EngineLoop.Build(() =>
        {
            EnemyScene.Manager();
            player = EnemyScene.Player(0, 0, 99);

            GameObject go = EnemyScene.Obj("Ram", -6, 0);
            ram = EnemyScene.Floater(go);
            rammer = go.AddComponent<AIA_FollowPlayer_Ram>();
            Scenes.Set(rammer, "_detection", EnemyScene.Sight(go.transform, 20));
            // The ram's timings: a 0.3 s wind-up before a charge at speed 8, 0.6 s after the
            // charge and 0.3 s of braking. The checks below read it at 0.2, 0.5, 0.85 and 1.15 s.
            rammer.chargeDelay = 0.3f;
            rammer.chargeInitialVelocity = 8f;
            rammer.postChargeDelay = 0.6f;
            rammer.brakeDelay = 0.3f;

            go = EnemyScene.Obj("Butt", 0, 8);
            butt = EnemyScene.Floater(go);
            AIA_FollowPlayer_Ram eager = go.AddComponent<AIA_FollowPlayer_Ram>();
            Scenes.Set(eager, "_detection", EnemyScene.Sight(go.transform, 20));
            // A zero charge delay makes this rammer charge on first sight, from (0, 8) straight
            // down at the player.
            eager.chargeDelay = 0f;
            eager.chargeInitialVelocity = 8f;

            drifter = EnemyScene.Floater(EnemyScene.Obj("Drifter", 0, 40));
            drifter.gameObject.AddComponent<AIA_FloatRandom>().impulseStrength = 3f;
            shy = EnemyScene.Floater(EnemyScene.Obj("Shy", 0, -30));
            shy.gameObject.AddComponent<AIA_Float_AwayFromTarget>().impulseStrength = 2f;

            go = EnemyScene.Obj("Keeper", 10, 0);
            keeper = EnemyScene.Floater(go);
            AIA_Float_KeepAroundRadius around = go.AddComponent<AIA_Float_KeepAroundRadius>();
            // The keeper starts 10 units out and aims for radius 4. After 0.3 s it is expected to
            // hand over to its claw attack and disable itself, while still moving left.
            around.boundsChecker = EnemyScene.Sight(go.transform, 30);
            around.radiusTarget = 4f;
            around.forceMultipler = 1f;
            around.maxForce = 5f;
            around.radiusMaxToCount = 20f;
            around.timeToAttack = 0.3f;
            around.attack = keeperAttack = EnemyScene.Attack<AI_Single_Simple>(go, "KeeperClaw");

            go = EnemyScene.Obj("Aimer", 0, -4);
            aimer = EnemyScene.Floater(go);
            AIA_AimToPlayerAndAttack aim = go.AddComponent<AIA_AimToPlayerAndAttack>();
            // The aimer at (0, -4) first backs off to its distance. After 0.5 s it hands over to
            // its claw attack, which then shows as active.
            aim.timeToAttack = 0.5f;
            aim.attack = aimerAttack = EnemyScene.Attack<AI_Single_Simple>(go, "AimerClaw");

            go = EnemyScene.Obj("Statue", -3, 3);
            head = EnemyScene.Obj("Head", -3, 3, go.transform).transform;
            look = go.AddComponent<AI_LookAt>();
            look.transformToRotate = head;
            // instantFollow turns the head with no easing. From (-3, 3) the player lies along (1,
            // -1) normalised, and the head's up must match it.
            look.instantFollow = true;

            go = EnemyScene.Obj("Compass", 5, -5);
            AI_PointToTarget point = go.AddComponent<AI_PointToTarget>();
            // The needle at (5, -5) turns its up toward the player: (-1, 1) normalised.
            point.toRotate = pointer = EnemyScene.Obj("Needle", 5, -5, go.transform).transform;
        });

        // At 0.2 s the ram is still winding up with zero velocity. At 0.5 s, past its 0.3 s delay,
        // it charges right at over 7. At 0.85 s it has braked to zero, and at 1.15 s it winds up
        // again.
        EngineLoop.Run(0.2f);
        Assert.Equal(Vector2.zero, ram.velocity);               // spotted: winding up
        Assert.False(rammer.ramFeedback.Charging);
        Assert.True(butt.velocity.y < -7f);                     // no delay: charged down at the player at once
        // The test expects impulse strength to show directly as speed: 3 for the drifter and (0,
        // -2) for the shy one, which sits straight below the player.
        Assert.Equal(3f, drifter.velocity.magnitude, 3);
        Assert.Equal(new Vector2(0, -2), shy.velocity);         // straight away from the player
        Assert.True(Vector2.Distance(head.up, new Vector2(1, -1).normalized) < 0.01f);   // the player is to its right and below
        Assert.True(Vector2.Distance(pointer.up, new Vector2(-1, 1).normalized) < 0.01f);
        Assert.True(aimer.velocity.y < 0f);                     // backs off to its ideal distance

        EngineLoop.Run(0.3f);
        Assert.True(rammer.ramFeedback.Charging);
        Assert.True(ram.velocity.x > 7f);                       // charged at the player
        Assert.True(keeperAttack.enabled && !keeper.GetComponent<AIA_Float_KeepAroundRadius>().enabled);
        Assert.True(keeper.velocity.x < 0f);
        EngineLoop.Run(0.2f);
        Assert.True(aimerAttack.enabled && !aimer.GetComponent<AIA_AimToPlayerAndAttack>().enabled);
        Assert.True(GameObject.Find("AimerClaw").activeSelf);

        EngineLoop.Run(0.35f);
        Assert.Equal(Vector2.zero, ram.velocity);               // braked to a stop after the charge
        Assert.False(rammer.ramFeedback.Charging);
        EngineLoop.Run(0.3f);
        Assert.True(rammer.ramFeedback.Charging);               // and winds up again while it sees the player

        // Setting a plain transform, then null, and running with time scale zero must raise no
        // errors.
        look.SetTarget(pointer);                                // a plain target, then none, while paused: the statue waits
        look.SetTarget(null);
        Time.timeScale = 0f;
        EngineLoop.Run(0.1f);
        Assert.Empty(EngineLoop.Errors);
    }

    // ---- kinematic movers ----

    [Fact]
    public void KinematicMoversFollowRamAndWalkTheirPaths()
    {
        HealthContainer player = null;
        AIK_FollowPlayer crawler = null;
        AIK_RamTarget rhino = null, goat = null;
        GameObject preLeft = null, ramLeft = null;
        var lifts = new AIT_FollowPath[4];
        EngineLoop.Build(() =>
        {
            EnemyScene.Manager();
            player = EnemyScene.Player(0, 0, 99);

            GameObject go = EnemyScene.Obj("Crawler", 6, 0);
            go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            crawler = go.AddComponent<AIK_FollowPlayer>();
            crawler.bounds = EnemyScene.Sight(go.transform, 20);
            // Speed stays between 1 and 4, with acceleration 20 and damping 5. Starting at x 6,
            // the crawler must be past x 5.5 toward the player after 0.25 s.
            crawler.minVelocity = 1f;
            crawler.maxVelocity = 4f;
            crawler.acceleration = 20f;
            crawler.dampeningVelocity = 5f;

            go = EnemyScene.Obj("Rhino", 20, 0);
            go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            go.AddComponent<BoxCollider2D>().size = new Vector2(2, 1);
            rhino = go.AddComponent<AIK_RamTarget>();
            rhino.bounds = EnemyScene.Sight(go.transform, 50);
            rhino.speed = 5f;
            rhino.delayAfterDecideRam = 0.3f;
            preLeft = EnemyScene.Obj("PreLeft", 20, 0, go.transform);
            ramLeft = EnemyScene.Obj("RamLeft", 20, 0, go.transform);
            // Two ram axes are set. Horizontal has the pre and ram objects on its negative side,
            // left; vertical has empty enablers. With the player at the origin, the rhino at x 20
            // picks left.
            Scenes.Set(rhino, "possibleRamDirections", new[]
            {
                new AIK_RamTarget.RamInformation
                {
                    direction = Vector2.right, directionPositive = AIK_RamTarget.Direction.Right, directionNegative = AIK_RamTarget.Direction.Left,
                    whenRamPositive = new Enabler(), whenRamNegative = new Enabler { objects = new[] { ramLeft } },
                    whenRamPositivePre = new Enabler(), whenRamNegativePre = new Enabler { objects = new[] { preLeft } }
                },
                new AIK_RamTarget.RamInformation
                {
                    direction = Vector2.up, directionPositive = AIK_RamTarget.Direction.Up, directionNegative = AIK_RamTarget.Direction.Down,
                    whenRamPositive = new Enabler(), whenRamNegative = new Enabler(), whenRamPositivePre = new Enabler(), whenRamNegativePre = new Enabler()
                }
            });

            go = EnemyScene.Obj("Goat", 80, 0);
            go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            goat = go.AddComponent<AIK_RamTarget>();
            // The goat's 4-unit sight around x 80 never holds the player, and it has no ram
            // directions, so it stays undecided.
            goat.bounds = EnemyScene.Sight(go.transform, 4);
            Scenes.Set(goat, "possibleRamDirections", new AIK_RamTarget.RamInformation[0]);

            // Lift 0 goes back and forth, lift 1 loops round, and lifts 2 and 3 teleport. Lift 3
            // puts its agent on a child named Brain, so the check reads the body's position, not
            // the child's.
            var styles = new[] { AIT_FollowPath.PathStyle.Ping_Pong, AIT_FollowPath.PathStyle.Circular, AIT_FollowPath.PathStyle.Teleport, AIT_FollowPath.PathStyle.Teleport };
            for (int i = 0; i < 4; i++)
            {
                go = EnemyScene.Obj("Lift" + i, 30 + 10 * i, 0);
                // Each path has three nodes, at offsets (0,0), (2,0) and (2,2) from its root. Lift
                // positions are later read as offsets from that root.
                Transform path = EnemyScene.Obj("Path", 30 + 10 * i, 0).transform;
                EnemyScene.Obj("N0", 30 + 10 * i, 0, path);
                EnemyScene.Obj("N1", 32 + 10 * i, 0, path);
                EnemyScene.Obj("N2", 32 + 10 * i, 2, path);
                Rigidbody2D body = go.AddComponent<Rigidbody2D>();
                body.bodyType = RigidbodyType2D.Kinematic;
                lifts[i] = (i < 3 ? go : EnemyScene.Obj("Brain", 60, 0, go.transform)).AddComponent<AIT_FollowPath>();   // the last one's agent on a child of its body
                lifts[i].rb = body;
                lifts[i].getPathFromChildren = path;
                lifts[i].pathStyle = styles[i];
                // A 0.5 s stop plus a 0.5 s tween gives each lift one node per second, so one
                // reading per second lists the nodes in the order they are visited.
                lifts[i].timeAfterEachStop = 0.5f;
                lifts[i].tweenDuration = 0.5f;
            }
        });
        Vector2 rammed = Vector2.zero;
        rhino.OnRam += d => rammed = d;
        int ends = 0;
        rhino.events.OnEndRam.AddListener(() => ends++);
        var visits = new string[4][];
        for (int i = 0; i < 4; i++) visits[i] = new string[4];

        // By 0.25 s the rhino, past its 0.3 s decide delay... rather, it must already show the
        // left pre object without ramming yet, and the crawler has started toward the player.
        EngineLoop.Run(0.25f);
        Assert.True(crawler.transform.position.x < 5.5f);       // after the player
        Assert.True(preLeft.activeSelf && !ramLeft.activeSelf); // decided: the player is to its left
        Assert.False(goat.IsDecided);                           // nobody in its bounds: it waits
        for (int k = 0; k < 4; k++)
        {
            EngineLoop.Run(1f);
            for (int i = 0; i < 4; i++)
            {
                Vector3 at = lifts[i].rb.transform.position - lifts[i].getPathFromChildren.position;
                // An offset that matches no node is stored as its vector text, so a reading taken
                // mid-tween fails with the actual position.
                visits[i][k] = at == Vector3.zero ? "N0" : at == new Vector3(2, 0) ? "N1" : at == new Vector3(2, 2) ? "N2" : at.ToString();
            }
            // Done once, at 1.25 s: the rhino has rammed left past x 19. EndRamming fires OnEndRam
            // once and clears both enablers, and two more steps must not move it.
            if (k == 0)
            {
                Assert.Equal(Vector2.left, rammed);
                Assert.True(ramLeft.activeSelf);
                Assert.True(rhino.IsRamming && rhino.transform.position.x < 19f);
                rhino.EndRamming();
                Assert.Equal(1, ends);
                Assert.False(ramLeft.activeSelf || preLeft.activeSelf);
                float x = rhino.transform.position.x;
                EngineLoop.Step();
                EngineLoop.Step();
                Assert.Equal(x, rhino.transform.position.x);

                // The crawler is pushed up and the player is moved to (100, 100), outside its
                // 20-unit sight, for the remaining three seconds.
                crawler.ApplyForce(new Vector2(0, 50));
                player.transform.position = new Vector3(100, 100);
            }
        }
        Assert.Equal(new[] { "N1", "N2", "N1", "N0" }, visits[0]);   // there and back
        Assert.Equal(new[] { "N1", "N2", "N0", "N1" }, visits[1]);   // round
        Assert.Equal(new[] { "N1", "N0", "N1", "N0" }, visits[2]);   // jumps back to the start after the last
        Assert.Equal(visits[2], visits[3]);                     // the body jumps, not just its agent's child
        Assert.True(crawler.transform.position.y > 1f);         // pushed up, then
        Vector3 still = crawler.transform.position;
        EngineLoop.Run(0.2f);
        Assert.Equal(still, crawler.transform.position);        // with the player gone it slows to a stop
        Assert.Empty(EngineLoop.Errors);
    }

    // ---- walkers ----

    [Fact]
    public void ABeetlePatrolsItsPlatformTurningAtTheEndAndShowsIt()
    {
        Walker beetle = null, charger = null, roller = null;
        Transform sprite = null;
        Animator animator = null;
        HealthContainer rollerHealth = null;
        int stops = 0, falls = 0;
        EngineLoop.Build(() =>
        {
            EnemyScene.Manager();
            // The player at x 20 is far from the beetle's floor, so only the patrol moves the
            // beetle.
            EnemyScene.Player(20, 0, 99);
            EnemyScene.Ground("Floor", 0, -0.5f, 10);
            beetle = EnemyScene.Walker("Beetle", 0, 0);
            beetle.groundSpeed = 2f;
            AIW_BackNForth patrol = beetle.gameObject.AddComponent<AIW_BackNForth>();
            // Legs last 4 s, with 0.5 s stopped between them. After 1 s at speed 2 the beetle is
            // near x 2 and moving right.
            patrol.switchDirTime = 4f;
            patrol.timeStopped = 0.5f;
            sprite = EnemyScene.Obj("Sprite", 0, 0, beetle.transform).transform;
            animator = sprite.gameObject.AddComponent<Animator>();
            WalkerFeedback feedback = beetle.gameObject.AddComponent<WalkerFeedback>();
            feedback.spriteToFlip = sprite;
            feedback.boolEvents = new[]
            {
                new WalkerFeedback.BoolFeedbackEvent { when = Walker.Movement.STOP, ID = "Walking", value = false },
                new WalkerFeedback.BoolFeedbackEvent { when = Walker.Movement.LEFT, ID = "Walking", value = true },
                new WalkerFeedback.BoolFeedbackEvent { when = Walker.Movement.RIGHT, ID = "Walking", value = true }
            };
            WalkerEvents events = beetle.gameObject.AddComponent<WalkerEvents>();
            events.onStop.AddListener(() => stops++);
            events.onFall.AddListener(() => falls++);

            EnemyScene.Ground("Road", 20, -0.5f, 10);
            // The charger at x 17 heads right toward the player at x 20. Accelerating at 6, it
            // reaches its cap of 3 within the first second.
            charger = EnemyScene.Walker("Charger", 17, 0);
            AIW_FollowPlayerXPos chase = charger.gameObject.AddComponent<AIW_FollowPlayerXPos>();
            chase.maxVelocity = 3f;
            chase.accelerationVelocity = 6f;
            chase.deaccelerationVelocity = 6f;

            EnemyScene.Ground("Ledge", 40, -0.5f, 4);
            roller = EnemyScene.Walker("Roller", 40, 0);
            rollerHealth = EnemyScene.Health(roller.gameObject, 1);
            AIW_DieAfterWall die = roller.gameObject.AddComponent<AIW_DieAfterWall>();
            // After three movement changes the roller destroys its health. The test sets it moving
            // right and expects the ledge to use up the changes.
            die.numberOfChangesToDie = 3;
            die.leaveNullToDestroy = rollerHealth;
        });
        EngineLoop.Run(1f);
        Assert.Equal(Walker.Movement.RIGHT, beetle.movingState);
        Assert.Equal(2f, beetle.transform.position.x, 0);
        Assert.True(animator.GetBool("Walking"));
        Assert.Equal(Vector3.one, sprite.localScale);
        Assert.Equal(Walker.Movement.RIGHT, charger.movingState);   // after the player, speeding up
        Assert.Equal(3f, charger.groundSpeed, 1);
        roller.SetMovement(Walker.Movement.RIGHT);
        // At x 15 the player is behind the charger. It must brake to a stop within 0.75 s, then
        // wait before turning left.
        GameObject.Find("Player").transform.position = new Vector3(15, 0);

        EngineLoop.Run(0.75f);
        Assert.Equal(Walker.Movement.STOP, charger.movingState);   // braked, waits before turning
        EngineLoop.Run(1.25f);
        Assert.Equal(Walker.Movement.LEFT, charger.movingState);
        Assert.Equal(Walker.Movement.LEFT, beetle.movingState);    // blocked at the end: turned
        Assert.True(beetle.transform.position.x < 5f && beetle.transform.position.x > 3f);
        // Facing left flips the sprite's x scale to -1; facing right restores it to 1.
        Assert.Equal(new Vector3(-1, 1, 1), sprite.localScale);
        Assert.True(rollerHealth == null);                      // landed, rolled, stopped at the edge: three changes

        EngineLoop.Run(3.7f);
        Assert.Equal(Walker.Movement.RIGHT, beetle.movingState);   // the leg ran out: its own stop turned it at once
        Assert.Equal(Vector3.one, sprite.localScale);
        // With the patrol off, StopMoving raises onStop once and sets Walking false through the
        // STOP entry. Setting FALL raises onFall once.
        beetle.GetComponent<AIW_BackNForth>().enabled = false;
        beetle.StopMoving();
        Assert.Equal(1, stops);
        Assert.False(animator.GetBool("Walking"));
        beetle.SetMovement(Walker.Movement.FALL);
        Assert.Equal(1, falls);
        Assert.Empty(EngineLoop.Errors);
    }

    // ---- jumpers and hoppers ----

    [Fact]
    public void AFrogJumpsToAPlatformInItsConeAndAFleaHopsWhereThePlayerJumps()
    {
        JumperEnemy frog = null, toad = null, newt = null;
        Jumper player = null;
        Hopper flea = null;
        Platform lily = null, roof = null;
        Animator frogLook = null, fleaLook = null;
        EngineLoop.Build(() =>
        {
            EnemyScene.Manager();
            EnemyScene.Ground("Pond", 0, -0.5f, 6);
            lily = EnemyScene.Ground("Lily", 0, 6.5f, 6);
            frog = EnemyScene.Jumper<JumperEnemy>(EnemyScene.Obj("Frog", 0, 0));
            AIJ_Random random = frog.gameObject.AddComponent<AIJ_Random>();
            // The frog may only aim within 10 degrees of straight up, so the lily above it is the
            // platform in its cone.
            random.groundedMinAngle = -10f;
            random.groundedMaxAngle = 10f;
            frogLook = frog.gameObject.AddComponent<Animator>();
            frog.gameObject.AddComponent<JumperEnemyFeedback>();

            EnemyScene.Ground("Bank", 30, -10.5f, 6);
            toad = EnemyScene.Jumper<JumperEnemy>(EnemyScene.Obj("Toad", 30, -10));
            AIJ_Follower follower = toad.gameObject.AddComponent<AIJ_Follower>();
            // The toad may aim 80 degrees either side of its up, which still covers the player to
            // its upper left.
            follower.groundedMinAngle = -80f;
            follower.groundedMaxAngle = 80f;

            EnemyScene.Ground("Shore", -20, -10.5f, 6);
            newt = EnemyScene.Jumper<JumperEnemy>(EnemyScene.Obj("Newt", -20, -10));
            newt.gameObject.AddComponent<AIJ_Follower>();                 // the whole turn, 0 to 360 degrees

            EnemyScene.Ground("Field", 40, -0.5f, 10);
            roof = EnemyScene.Ground("Roof", 40, 6.5f, 10);
            player = EnemyScene.Jumper<Jumper>(EnemyScene.Player(38, 0, 99).gameObject);
            GameObject go = EnemyScene.Obj("Flea", 42, 0);
            go.AddComponent<BoxCollider2D>().offset = new Vector2(0, 0.5f);
            flea = go.AddComponent<Hopper>();
            // Only the ground layer counts as platform for the flea's hops.
            Scenes.Set(flea, "_platformLayers", (LayerMask)(1 << EnemyScene.GroundLayer));
            AIH_HopWhenPlatformerJumps hop = go.AddComponent<AIH_HopWhenPlatformerJumps>();
            hop.checker = EnemyScene.Sight(go.transform, 20);
            fleaLook = go.AddComponent<Animator>();
            HopperFeedback feedback = go.AddComponent<HopperFeedback>();
            feedback.anim = fleaLook;
            feedback.commandedHopBool = "Commanded";
            feedback.hoppingBool = "Hopping";
        });
        // After two steps the frog must be grounded, aiming and targeted, with the matching
        // animator bools set, and both followers aim within 5 degrees of the player.
        EngineLoop.Step();
        EngineLoop.Step();
        Assert.True(frog.IsGrounded() && frog.IsAiming() && frog.IsJumpTargeted());
        Assert.True(Vector2.Angle(Vector2.up, frog.AimDirection) <= 10f);
        Assert.True(frogLook.GetBool("Aiming") && frogLook.GetBool("JumpingTargeted") && frogLook.GetBool("Grounded"));
        Vector2 toPlayer = (Vector2)(player.transform.position - toad.transform.position);
        Assert.True(Vector2.Angle(toPlayer, toad.AimDirection) < 5f);   // the toad aims at the player
        Assert.True(Vector2.Angle((Vector2)(player.transform.position - newt.transform.position), newt.AimDirection) < 5f);   // and so does the newt, to its right
        // The newt is removed once its aim is checked, and the player is teleported where it
        // stands. Both player and flea must read as grounded before the jump.
        Object.Destroy(newt.gameObject);
        player.Teleport(player.transform.position, Quaternion.identity);
        Assert.True(player.IsGrounded() && flea.IsGrounded());

        // The player aims and jumps straight up. The flea shows Commanded at once and Hopping 0.35
        // s later; after 1.2 s more both stand on the roof at y 6, with the flea within a unit of
        // x 38.
        player.StartAim(Vector2.up, 1f);
        player.JumpAttempt(Vector2.up, 1f);
        Assert.True(fleaLook.GetBool("Commanded"));             // the player took off: the flea follows
        EngineLoop.Run(0.35f);
        Assert.True(fleaLook.GetBool("Hopping"));
        EngineLoop.Run(1.2f);
        Assert.Equal(lily, frog.currentPlatform);               // jumped after aiming half a second
        Assert.Equal(6f, frog.transform.position.y, 3);
        Assert.Equal(180f, frog.transform.eulerAngles.z, 1);    // upside down under the lily
        Assert.True(frog.IsGrounded() && !frog.IsMoving());
        Assert.Equal(roof, flea.currentPlatform);
        Assert.Equal(6f, flea.transform.position.y, 3);
        Assert.True(Mathf.Abs(flea.transform.position.x - 38f) < 1f);
        Assert.False(fleaLook.GetBool("Hopping"));
        Assert.Equal(roof, player.currentPlatform);
        Assert.Empty(EngineLoop.Errors);
    }

    // ---- one-off attacks and gating ----

    [Fact]
    public void AKnightSpotsThePlayerLungesAndGoesBackToItsPatrolAndOtherMovesHandControlBack()
    {
        HealthContainer player = null;
        Walker knight = null;
        AIW_BackNForth_Attacker patrol = null;
        AI_Single_WTackleAttack tackle = null;
        AI_Single_CreateWalkers nest = null;
        AI_Single_ShootOnce archer = null;
        AI_Single_InstantiatePrefab dropper = null;
        AI_Single_AirDash dash = null;
        AIGun_AlwaysShoot nestGuard = null, archerGuard = null;
        AIIF_InBounds gate = null;
        GameObject door = null;
        EngineLoop.Build(() =>
        {
            EnemyScene.Manager();
            Transform prefabs = EnemyScene.Prefabs();
            Projectile arrow = EnemyScene.Bullet(prefabs, true);
            player = EnemyScene.Player(-6, 0, 99);

            EnemyScene.Ground("Hall", 0, -0.5f, 20);
            knight = EnemyScene.Walker("Knight", 0, 0);
            knight.groundSpeed = 2f;
            // The lance attack waits 0.3 s, then lunges at speed 6 for 0.5 s toward the target.
            tackle = EnemyScene.Attack<AI_Single_WTackleAttack>(knight.gameObject, "Lance");
            tackle.lungeDelay = 0.3f;
            tackle.lungeVelocity = 6f;
            tackle.lungeDuration = 0.5f;
            tackle.directionChoose = AI_Single_WTackleAttack.Direction.Towards_target;
            tackle.whereToInstantiateVfxOnAttack = knight.transform;     // what its editor Reset sets
            patrol = knight.gameObject.AddComponent<AIW_BackNForth_Attacker>();
            patrol.switchDirTime = 10f;
            // The patrol hands over to the tackle, stopping the walker, once the player is inside
            // its 6-unit sight.
            patrol.distanceChecker = EnemyScene.Sight(knight.transform, 6);
            patrol.attack = tackle;
            patrol.stopWalker = true;

            EnemyScene.Ground("NestFloor", 40, -0.5f, 10);
            Walker spawn = EnemyScene.Walker("Spawn", 0, 0);
            // Moved under the prefab holder, so it serves only as the nest's template.
            spawn.transform.SetParent(prefabs, false);
            GameObject go = EnemyScene.Obj("Nest", 40, 0);
            go.AddComponent<Gun>().projectile = arrow;
            nestGuard = go.AddComponent<AIGun_AlwaysShoot>();
            nest = EnemyScene.Attack<AI_Single_CreateWalkers>(go, "NestMouth");
            nest.prefab = spawn;
            // The nest waits 0.2 s before its spawn and 0.2 s after it.
            nest.beforeDelay = nest.afterDelay = 0.2f;
            nest.leftWalkerPosition = EnemyScene.Obj("Left", 38, 0, go.transform).transform;
            nest.rightWalkerPosition = EnemyScene.Obj("Right", 42, 0, go.transform).transform;

            go = EnemyScene.Obj("Archer", 60, 0);
            Gun bow = go.AddComponent<Gun>();
            bow.projectile = arrow;
            archerGuard = go.AddComponent<AIGun_AlwaysShoot>();
            archer = EnemyScene.Attack<AI_Single_ShootOnce>(go, "Drawn");
            archer.gun = bow;
            archer.projectilePrefab = arrow;
            archer.beforeDelay = 0.2f;
            archer.afterDelay = 0.1f;

            go = EnemyScene.Obj("Dropper", 80, 0);
            dropper = EnemyScene.Attack<AI_Single_InstantiatePrefab>(go, "Hatch");
            dropper.toInstantiate.prefabsToInstantiate = new[] { EnemyScene.Obj("Egg", 0, 0, prefabs) };
            go.AddComponent<Rigidbody2D>().gravityScale = 0f;
            dash = EnemyScene.Attack<AI_Single_AirDash>(go, "Wings");

            go = EnemyScene.Obj("Gate", -20, 0);
            door = EnemyScene.Obj("GateDoor", -20, 0, go.transform);
            door.SetActive(false);
            gate = go.AddComponent<AIIF_InBounds>();
            gate.bounds = EnemyScene.Sight(go.transform, 6);
            gate.enabler.objects = new[] { door };
        });
        int finished = 0;
        tackle.OnFinishAttack += m => finished++;

        // After 0.5 s the knight walks right. Placing the player 2.5 units behind it, inside its
        // sight, starts the tackle on the next step.
        EngineLoop.Run(0.5f);
        float x = knight.transform.position.x;
        Assert.Equal(Walker.Movement.RIGHT, knight.movingState);
        player.transform.position = new Vector3(x - 2.5f, 0);
        EngineLoop.Step();
        Assert.True(tackle.enabled && !patrol.enabled);         // the lunge takes over
        Assert.True(GameObject.Find("Lance") != null);
        Assert.Equal(Walker.Movement.STOP, knight.movingState);
        // After the 0.3 s delay it lunges left at ground speed 6. Within 0.5 s more the lunge
        // ends, OnFinishAttack fires once, and the old direction and speed 2 return.
        EngineLoop.Run(0.5f);
        Assert.Equal(Walker.Movement.LEFT, knight.movingState);
        Assert.Equal(6f, knight.groundSpeed);
        EngineLoop.Run(0.5f);
        Assert.True(knight.transform.position.x < x - 1.5f);    // lunged at the player
        Assert.Equal(1, finished);
        Assert.True(patrol.enabled && !tackle.enabled);         // and handed control back
        Assert.Equal(Walker.Movement.RIGHT, knight.movingState);   // walking on as before the lunge
        Assert.Equal(2f, knight.groundSpeed);
        Assert.True(GameObject.Find("Lance") == null);

        // Activating an attack with a guard component disables that guard until the attack ends.
        // The nest spawns one walker on each side, each heading outward, and the archer aims at
        // the player.
        nest.Activate(nestGuard, player.transform);
        archer.Activate(archerGuard, player.transform);
        Assert.False(nestGuard.enabled || archerGuard.enabled);
        EngineLoop.Run(0.3f);
        Walker[] spawned = Object.FindObjectsOfType<Walker>().Where(w => w.name == "Spawn(Clone)").OrderBy(w => w.transform.position.x).ToArray();
        Assert.Equal(2, spawned.Length);
        Assert.Equal(new[] { Walker.Movement.LEFT, Walker.Movement.RIGHT }, spawned.Select(w => w.movingState));
        Assert.True(Vector2.Angle(archer.gun.AimDirection, (Vector2)(player.transform.position - archer.transform.position)) < 1f);
        EngineLoop.Run(0.3f);
        Assert.True(nestGuard.enabled && archerGuard.enabled);  // both done
        Assert.False(nest.enabled || archer.enabled);

        string told = "";
        dropper.OnStartAttack += m => told += "start ";
        dropper.OnFinishAttack += m => told += "finish";
        // The dropper spawns its egg and finishes inside Activate, so start and finish are both
        // told in one call. The component passed first, the dash, is enabled on finish.
        dropper.Activate(dash, null);
        Assert.Equal(1, Count("Egg(Clone)"));                   // spawned and finished at once
        Assert.Equal("start finish", told);
        Assert.True(GameObject.Find("Hatch") == null);
        Assert.True(dash.enabled && !dropper.enabled);
        Assert.True(GameObject.Find("Wings") == null);
        // The dash shows Wings while active, and Deactivate hides it again.
        dash.Activate(dropper, null);
        Assert.True(GameObject.Find("Wings") != null);
        dash.Deactivate();
        Assert.True(GameObject.Find("Wings") == null);

        // (-19, 1) is inside the gate's 6-unit sight at x -20, so the door opens. Disabling the
        // gate closes the door.
        player.transform.position = new Vector3(-19, 1);
        EngineLoop.Step();
        Assert.True(door.activeSelf && gate.Enabled);
        gate.enabled = false;
        Assert.False(door.activeSelf);
        gate.SetCondition(true);
        Assert.False(door.activeSelf);                          // a disabled gate never opens
        gate.enabled = true;
        // (0, 20) is outside the sight, so the re-enabled gate keeps the door shut.
        player.transform.position = new Vector3(0, 20);
        EngineLoop.Step();
        Assert.False(door.activeSelf);
        Assert.Empty(EngineLoop.Errors);
    }

    // ---- behaviour-tree tasks ----

    [Fact]
    public void ADroneTreeShootsAtThePlayerInSightAndWaspTreesKeepTheirDistance()
    {
        HealthContainer player = null;
        Gun gun = null;
        GameObject lamp = null, shield = null;
        Rigidbody2D keeper = null, diver = null, left = null, right = null;
        int events = 0, shields = 0;
        EngineLoop.Build(() =>
        {
            EnemyScene.Manager();
            player = EnemyScene.Player(0, 0, 99);
            GameObject go = EnemyScene.Obj("Drone", 0, 5);
            CheckBounds sight = EnemyScene.Sight(go.transform, 12);
            gun = go.AddComponent<Gun>();
            gun.projectile = EnemyScene.Bullet(EnemyScene.Prefabs(), true);
            lamp = EnemyScene.Obj("Lamp", 0, 5, go.transform);
            shield = EnemyScene.Obj("Shield", 0, 5, go.transform);
            GeneralUnityEvent alarm = EnemyScene.Obj("Alarm", 0, 5, go.transform).AddComponent<GeneralUnityEvent>();
            alarm.unityEvent.AddListener(() => events++);
            // The test expects the tasks to run as one pass in list order: sight check, read
            // target, aim, turn the aim, fire for 0.5 s, lamp off, alarm event, then shield on for
            // 0.2 s.
            BehaviorTree tree = go.AddComponent<BehaviorTree>();
            // Tasks share values by variable name. Each task gets its own SharedVector3 that
            // carries only the name Target.
            tree.variables.Add(new SharedVector3 { Name = "Target" });
            tree.tasks.Add(new IsInBounds { boundsChecker = sight });
            tree.tasks.Add(new GetTargetPosition { boundsChecker = sight, targetPosition = new SharedVector3 { Name = "Target" } });
            tree.tasks.Add(new AimToPosition { gun = gun, target = new SharedVector3 { Name = "Target" } });
            tree.tasks.Add(new RotateAim { gun = gun, rotateAmount = 10f });
            tree.tasks.Add(new ShootForAWhile { gun = gun, amountOfTime = 0.5f });
            tree.tasks.Add(new SetActive { objectWithIEvent = lamp, active = false });
            tree.tasks.Add(new BehaviorDesigner.Runtime.Tasks.JalviVia.DoEvent { objectWithIEvent = alarm.gameObject });
            tree.tasks.Add(new TurnOnGameObjectForAWhile { objectToTurnOn = shield, amountOfTime = 0.2f });

            keeper = EnemyScene.Wasp("Keeper", 10, 0, 20, out sight);
            keeper.gameObject.AddComponent<Gun>();
            tree = keeper.gameObject.AddComponent<BehaviorTree>();
            tree.variables.Add(new SharedVector3 { Name = "Target" });
            tree.tasks.Add(new GetTargetPosition { boundsChecker = sight, targetPosition = new SharedVector3 { Name = "Target" } });
            tree.tasks.Add(new GetDistanceToTarget { boundsChecker = sight, targetDirection = new SharedVector3 { Name = "Dir" }, normalized = true });
            tree.tasks.Add(new AimToCheckBoundsTarget { gun = keeper.GetComponent<Gun>(), checkBounds = sight });
            // The keeper closes to 4 units of the target position and succeeds on reaching that
            // distance.
            tree.tasks.Add(new FollowKeepDistance { objectToMove = keeper, targetPosition = new SharedVector3 { Name = "Target" }, distanceToKeep = 4f, successWhenReachedDistance = true, forceFactor = 4f });

            diver = EnemyScene.Wasp("Diver", -10, 0, 30, out sight);
            diver.gameObject.AddComponent<Gun>();
            tree = diver.gameObject.AddComponent<BehaviorTree>();
            tree.variables.Add(new SharedVector3 { Name = "Target" });
            tree.tasks.Add(new AimToTarget { gun = diver.GetComponent<Gun>(), target = player.transform });
            tree.tasks.Add(new GetTargetPosition { boundsChecker = sight, targetPosition = new SharedVector3 { Name = "Target" } });
            tree.tasks.Add(new ForceRelativeToTarget { objectToMove = diver, targetPosition = new SharedVector3 { Name = "Target" }, forceTowards = 5f });

            left = EnemyScene.Wasp("Left", 0, -20, 1, out sight);
            right = EnemyScene.Wasp("Right", 1, -20, 1, out sight);
            foreach (Rigidbody2D body in new[] { left, right })
            {
                body.gameObject.AddComponent<TargetToBehaviorDesign>();
                // Both wasps register as targets and push away from the others with negative
                // force. Starting one unit apart, they must end more than two apart.
                body.gameObject.AddComponent<BehaviorTree>().tasks.Add(new ForceRelativeToOthers { objectToMove = body, maxForceTowards = -10f, minForceTowards = 0f, maxForceDistance = 1f, minForceDistance = 3f });
            }
        });
        // The shield is turned on before the first step, so the tree's own switch-off can be seen.
        shield.SetActive(true);
        EngineLoop.Step();
        Assert.False(shield.activeSelf);                        // turned off when the tree loads
        EngineLoop.Run(0.2f);
        Assert.True(gun.IsFiring());
        // From (0, 5) the player is straight down, at -90 degrees; the 10 degree turn gives -80.
        Assert.Equal(-80f, Mathf.Atan2(gun.AimDirection.y, gun.AimDirection.x) * Mathf.Rad2Deg, 0);   // down at the player, turned 10 degrees
        Assert.True(lamp.activeSelf);
        // By 0.6 s the 0.5 s burst is over: firing has stopped, the lamp is off, the alarm has
        // fired once and the shield is on.
        EngineLoop.Run(0.4f);
        Assert.False(gun.IsFiring());
        Assert.False(lamp.activeSelf);
        Assert.Equal(1, events);
        Assert.True(shield.activeSelf);
        EngineLoop.Run(0.3f);
        Assert.True(gun.IsFiring());                            // the next pass

        // (0, 40) is outside every sight used here, so the drone's first task stops each new pass.
        player.transform.position = new Vector3(0, 40);
        EngineLoop.Run(1f);
        Assert.False(gun.IsFiring());                           // out of sight: the tree fails at once
        Assert.Equal(2, events);
        Assert.Equal(4f, keeper.position.magnitude, 0);         // closed in to about its distance from where it last saw the player
        Assert.True(diver.velocity.x > 0f);
        Assert.Equal(new Vector2(1, 0), diver.GetComponent<Gun>().AimDirection);
        Assert.True(right.position.x - left.position.x > 2f);   // pushed apart
        Assert.Empty(EngineLoop.Errors);
    }

    // ---- the boss head, in the Game scene ----

    [Fact]
    public void TheGeneralHeadAppearsMovesSpawnsWispsShootsThenLeavesAndDiesIntoItsDeadHead()
    {
        SceneManager.LoadScene("Game");
        EngineLoop.Step();
        EngineLoop.Run(2f);
        PlayerController player = Object.FindObjectOfType<PlayerController>();
        AI_Boss_GeneralHead head = null;
        BossHealthContainer health = null;
        GameObject vfx = null, gunObject = null, deadHead = null, halo = null;
        Rigidbody2D drone = null;
        EngineLoop.Build(() =>
        {
            Transform prefabs = EnemyScene.Prefabs();
            Walker wispling = EnemyScene.Walker("Wispling", 0, 0);
            wispling.transform.SetParent(prefabs, false);
            CreateWalkerOnCollision wisp = EnemyScene.Obj("Wisp", 0, 0, prefabs).AddComponent<CreateWalkerOnCollision>();
            wisp.walkerPrefab = wispling;
            // platformLayers holds only the platform layer's bit.
            wisp.platformLayers = 1 << Scenes.PlatformLayer;

            GameObject go = EnemyScene.Obj("GeneralHead", 0, 6);
            go.layer = Scenes.EnemyLayer;
            Rigidbody2D body = EnemyScene.Floater(go);
            body.GetComponent<Collider2D>().isTrigger = true;
            health = go.AddComponent<BossHealthContainer>();
            // Six health, and destroySelfOnDie is false, so the object stays for GeneralHeadDeath.
            // The boss bar shows from the start and PU_Stone_Remembrance is recorded on the kill.
            health.initialMaxHealth = health.initialHealth = 6;
            health.destroySelfOnDie = false;
            health.showBossBarOnStart = true;
            health.killEvent = StoryEvent.PU_Stone_Remembrance;
            health.bossCharacter = Scenes.Character("General", "Character.General", "Character.General.Info", StoryEvent.None);

            head = go.AddComponent<AI_Boss_GeneralHead>();
            head.body = body;
            head.mainSwitchable = EnemyScene.Obj("Presence", 0, 6, go.transform).AddComponent<Switchable>();
            Scenes.Set(head, "interactableSwitchable", EnemyScene.Obj("Face", 0, 6, go.transform).AddComponent<Switchable>());
            gunObject = EnemyScene.Obj("Eyes", 0, 6, go.transform);
            gunObject.AddComponent<Gun>().projectile = EnemyScene.Bullet(prefabs, true);
            gunObject.AddComponent<AIGun_AlwaysShoot>();
            gunObject.SetActive(false);
            head.gunObject = gunObject;
            vfx = EnemyScene.Obj("AppearVFX", 0, 6, go.transform);
            vfx.AddComponent<VFX>();
            vfx.SetActive(false);
            head.appearingVFX = vfx.GetComponent<VFX>();
            head.animator = go.AddComponent<Animator>();
            head.whereCreateThemFrom = EnemyScene.Obj("Mouth", 0, 6, go.transform).transform;
            head.wispPrefab = head.wispPrefabHard = wisp;
            head.movementEase = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
            // Moves pick points in Unity's Rect terms: x from -5 to 5 and y from 4 to 8.
            head.possibleTweenRect = new Rect(-5, 4, 10, 4);
            head.circleTweenAwayFromPlayer = new Circle { center = new Vector2(0, 6), radius = 3 };
            // Timings: 1 s appearing, 0.3 s moves, and 1 s each for shooting and making enemies.
            // The checks read Appearing at 0.7 s, Moving at 1.3 s, CreateEnemies at 2.0 s and
            // Lasers at 3.5 s.
            head.appearingDelaySeconds = 1f;
            head.appearingVFXTime = 0.5f;
            head.movementDuration = 0.3f;
            head.timeWhileShooting = 1f;
            head.timeWhileMakingEnemies = 1f;

            GeneralHeadDeath death = go.AddComponent<GeneralHeadDeath>();
            death.theAliveHead = go.transform;
            death.control = EnemyScene.Obj("Control", 0, 6, go.transform).AddComponent<Switchable>();
            deadHead = EnemyScene.Obj("DeadHead", 8, 8);
            deadHead.SetActive(false);
            death.deadHeads = new[] { deadHead.transform };

            // What else of this issue needs the real player: a halo shown while the player is invincible for good, and
            // an arena area that pulls a drone's tree back toward the player's side.
            halo = EnemyScene.Obj("Halo", 0, 2);
            halo.AddComponent<HealthInvincibleForeverFeedback>();
            // A trigger box centred on the player's current position, so the player stands in it.
            // The drone at x 30 must be pulled left toward it.
            GameObject arena = EnemyScene.Obj("Arena", player.transform.position.x, player.transform.position.y);
            arena.AddComponent<BoxCollider2D>().isTrigger = true;
            arena.AddComponent<AreaTargetToBehaviorDesign>();
            drone = EnemyScene.Floater(EnemyScene.Obj("Drone", 30, 5));
            drone.gameObject.AddComponent<BehaviorTree>().tasks.Add(new ForceRelativeToAreaTarget { objectToMove = drone });
        });
        bool leaving = false;
        head.OnReadyToLeave += () => leaving = true;
        EngineLoop.Step();
        Assert.True(HUDManager.instance.bossHealthInfo.IsOn());  // the bar shows from the start
        Assert.False(halo.activeSelf);

        head.TurnOn();
        EngineLoop.Run(0.7f);
        Assert.Equal(AI_Boss_GeneralHead.State.Appearing, head.currentState);
        Assert.True(vfx.activeSelf && head.IsOn());
        Assert.True(drone.velocity.x < 0f);                     // pulled toward the arena the player stands in
        EngineLoop.Run(0.6f);
        Assert.Equal(AI_Boss_GeneralHead.State.Moving, head.currentState);
        EngineLoop.Run(0.7f);
        Assert.Equal(AI_Boss_GeneralHead.State.CreateEnemies, head.currentState);
        Assert.True(head.animator.GetBool("Scream"));
        EngineLoop.Run(1.5f);
        Assert.Equal(AI_Boss_GeneralHead.State.Lasers, head.currentState);
        Assert.True(gunObject.activeSelf && gunObject.GetComponent<Gun>().IsFiring());
        Assert.True(Count("Wispling(Clone)") >= 1);             // the wisps that met a platform grew walkers
        Assert.False(leaving);
        EngineLoop.Run(3f);
        Assert.True(leaving);                                   // after its third attack
        head.TurnOff();
        Assert.False(head.IsOn() || gunObject.activeSelf);
        foreach (var at in new[] { AI_Boss_GeneralHead.State.Moving, AI_Boss_GeneralHead.State.Lasers })   // on again, off while moving, then while shooting
        {
            head.TurnOn();
            // Steps up to 600 frames until the wanted state, then 0.2 s more. After TurnOff, 300
            // further steps must show neither the gun nor the leave event.
            for (int i = 0; i < 600 && head.currentState != at; i++) EngineLoop.Step();
            EngineLoop.Run(0.2f);
            Assert.Equal(at == AI_Boss_GeneralHead.State.Lasers, gunObject.activeSelf);
            head.TurnOff();
            leaving = false;
            bool shotAgain = false;
            for (int i = 0; i < 300; i++) { EngineLoop.Step(); shotAgain |= gunObject.activeSelf; }
            Assert.False(shotAgain || leaving);
        }

        // Change(2) takes two of the six points, leaving four. Kill then starts the death: after
        // 1.2 s the dead head shows, the live one is hidden, the bar is gone and the kill event is
        // recorded.
        health.Change(2);
        Assert.Equal(4, health.GetCurrentHealth());
        health.Kill();
        EngineLoop.Run(1.2f);
        Assert.True(deadHead.activeSelf);                       // moved onto the dead head and swapped
        Assert.False(head.gameObject.activeSelf);
        Assert.False(HUDManager.instance.bossHealthInfo.IsOn());
        Assert.True(StoryManager.instance.GetEvent(StoryEvent.PU_Stone_Remembrance));

        // The halo follows the player's invincible-forever flag both ways.
        player.Health.SetInvincibleForever(true);
        Assert.True(halo.activeSelf);
        player.Health.SetInvincibleForever(false);
        Assert.False(halo.activeSelf);
        Assert.Empty(EngineLoop.Errors);
    }

    // ---- the start's Room2 ----

    static void Press(int action)
    {
        // One step held and one released, so the action registers as a single press.
        Rewired.InputFeed.SetButton(action, true);
        EngineLoop.Step();
        Rewired.InputFeed.SetButton(action, false);
        EngineLoop.Step();
    }

    [Fact]
    public void Room2sCrawlerTurretAndWispHurtThePlayerInTheirCornerAndFallToItsShots()
    {
        SceneManager.LoadScene("Game");
        EngineLoop.Step();
        EngineLoop.Run(2f);
        PlayerController player = Object.FindObjectOfType<PlayerController>();
        Jumper jumper = player.GetComponent<Jumper>();
        // The map is unlocked and the player placed on Room1's door target, so the interact press
        // takes them into Room2.
        StoryManager.instance.UnlockEvent(StoryEvent.PU_Map);
        Transform door = GameConsole.FindPath("Room1/Door").GetComponentInChildren<JumpTarget>().transform;
        jumper.Teleport(door.position, door.rotation);
        EngineLoop.Run(0.1f);
        Press(RewiredConsts.Action.INTERACT);
        EngineLoop.Run(3f);
        Assert.Equal("Room2", SceneManager.GetActiveScene().name);
        Transform crawler = GameObject.Find("Crawler").transform;
        float x = crawler.position.x;
        EngineLoop.Run(1f);
        Assert.NotEqual(x, crawler.position.x);                 // patrolling
        Assert.Equal(4, player.Health.GetCurrentHealth());      // nothing reaches the door

        // At (8, 0) the player is in the enemies' corner. Up to 120 steps run until health drops
        // from 4, and exactly one point must be lost.
        jumper.Teleport(new Vector3(8f, 0f), Quaternion.identity);
        for (int i = 0; i < 120 && player.Health.GetCurrentHealth() == 4; i++) EngineLoop.Step();
        Assert.Equal(3, player.Health.GetCurrentHealth());      // in the corner: shot or touched

        // ResetState restores the player before they stand on Room2's door to shoot from there.
        player.Health.ResetState();
        door = GameConsole.FindPath("Room2/Door").GetComponentInChildren<JumpTarget>().transform;
        jumper.Teleport(door.position, door.rotation);
        EngineLoop.Run(2.5f);
        Assert.DoesNotContain(Object.FindObjectsOfType<Projectile>(), p => Mathf.Abs(p.transform.position.x) > Scenes.HalfWidth);   // a stray shot ends on the wall
        // Aiming right and holding shoot for three seconds, then releasing both, must destroy the
        // crawler, turret and wisp without leaving Room2.
        Rewired.InputFeed.SetAxis(RewiredConsts.Action.AIM_ATTACK_HORIZONTAL, 1f);
        Rewired.InputFeed.SetButton(RewiredConsts.Action.SHOOT, true);
        EngineLoop.Run(3f);
        Rewired.InputFeed.SetButton(RewiredConsts.Action.SHOOT, false);
        Rewired.InputFeed.SetAxis(RewiredConsts.Action.AIM_ATTACK_HORIZONTAL, 0f);
        EngineLoop.Run(2f);
        Assert.True(GameObject.Find("Crawler") == null && GameObject.Find("Turret") == null && GameObject.Find("Wisp") == null);
        Assert.Equal("Room2", SceneManager.GetActiveScene().name);
        Assert.Empty(EngineLoop.Errors);
    }

    // ---- spawners ----

    /// <summary>The scene's spawner, with a guard that stops an endless spawn loop after 50 enemies.</summary>
    class GuardedSpawner : TransformEnemySpawner
    {
        /// <summary>
        /// Counts Spawn calls. The 51st call throws, so a runaway spawn loop fails quickly instead
        /// of hanging.
        /// </summary>
        public int spawned;

        /// <summary>
        /// The count rises before the base spawn runs, so it includes a spawn that then fails.
        /// </summary>
        protected override void Spawn()
        {
            if (++spawned > 50) throw new System.InvalidOperationException("endless spawn loop");
            base.Spawn();
        }
    }

    [Fact]
    public void ASpawnerMakesAnEnemyEachPeriodAndOneWithoutAPeriodMakesNone()
    {
        GuardedSpawner nest = null, broken = null;
        EngineLoop.Build(() =>
        {
            EnemyScene.Manager();
            EnemyScene.Player(0, 0, 99);
            HealthContainer grub = EnemyScene.Health(EnemyScene.Obj("Grub", 0, 0, EnemyScene.Prefabs()), 1);
            nest = EnemyScene.Obj("Nest", 5, 0).AddComponent<GuardedSpawner>();
            nest.enemyToCreate = grub;
            nest.timeBetweenGenerations = 0.5f;
            broken = EnemyScene.Obj("Broken", -5, 0).AddComponent<GuardedSpawner>();
            // No period is set on this one. The test expects it to spawn nothing and remove
            // itself.
            broken.enemyToCreate = grub;
        });
        EngineLoop.Run(1.1f);
        Assert.Equal(3, nest.spawned);                          // at once, then every half second
        // The clone appears at the nest's position, (5, 0).
        Assert.Equal(new Vector3(5, 0), GameObject.Find("Grub(Clone)").transform.position);
        Assert.Equal(0, broken.spawned);                        // removed itself instead of looping
        // Unity's overloaded == makes a destroyed component compare equal to null.
        Assert.True(broken == null);
        Assert.Empty(EngineLoop.Errors);
    }

    // ---- death and drops ----

    [Fact]
    public void AShotEnemyDiesOnceDropsLootAndItsAIStops()
    {
        HealthContainer slime = null, bat = null;
        Gun playerGun = null;
        AIGun_AlwaysShoot slimeAI = null;
        GameObject shadow = null;
        EngineLoop.Build(() =>
        {
            EnemyScene.Manager();
            Transform prefabs = EnemyScene.Prefabs();
            Projectile shot = EnemyScene.Bullet(prefabs, false);
            Projectile spit = EnemyScene.Bullet(prefabs, true);
            spit.name = "Spit";
            GameObject coin = EnemyScene.Obj("Coin", 0, 0, prefabs.transform);
            GameObject heart = EnemyScene.Obj("Heart", 0, 0, prefabs.transform);
            GameObject puff = EnemyScene.Obj("Puff", 0, 0, prefabs.transform);

            HealthContainer player = EnemyScene.Player(0, 0, 4);
            playerGun = player.gameObject.AddComponent<Gun>();
            playerGun.projectile = shot;

            slime = EnemyScene.Enemy("Slime", 4, 0, 2);
            // Listed in destroyOnDie, so the shadow goes with the slime.
            shadow = EnemyScene.Obj("SlimeShadow", 4, -0.5f);
            slime.destroyOnDie = new[] { shadow };
            slime.instantiateAfterDeath.prefabsToInstantiate = new[] { puff };
            RandomDropsOnDie drops = slime.gameObject.AddComponent<RandomDropsOnDie>();
            drops.randomStyle = RandomDropsOnDie.DropStyle.Always_One_Drop;
            // Always_One_Drop with a zero-chance coin and a certain heart yields only the heart.
            drops.drops = new[] { new RandomDropsOnDie.DropInfo { chance = 0f, prefabToInstantiate = coin }, new RandomDropsOnDie.DropInfo { chance = 1f, prefabToInstantiate = heart } };
            slime.gameObject.AddComponent<Gun>().projectile = spit;
            slimeAI = slime.gameObject.AddComponent<AIGun_AlwaysShoot>();
            // disableWhenDead ties the AI to the slime's health, so it is already off when OnDie
            // runs.
            slimeAI.disableWhenDead = slime;

            bat = EnemyScene.Enemy("Bat", 0, 4, 1);
            drops = bat.gameObject.AddComponent<RandomDropsOnDie>();
            // No style is set here. Only the coin, with chance 1, may drop; the heart, with chance
            // 0, never does.
            drops.drops = new[] { new RandomDropsOnDie.DropInfo { chance = 0f, prefabToInstantiate = heart }, new RandomDropsOnDie.DropInfo { chance = 1f, prefabToInstantiate = coin } };
        });
        int died = 0;
        bool aiOnAtDeath = true;
        slime.OnDie += (t, h) => { died++; aiOnAtDeath = slimeAI.enabled; };

        // Aimed at the slime at (4, 0). The first shot takes it from 2 to 1, and two quick shots
        // follow.
        playerGun.SetAim(new Vector2(4, 0));
        playerGun.Shoot(playerGun.projectile);
        EngineLoop.Run(0.5f);
        Assert.Equal(1, slime.GetCurrentHealth());
        playerGun.Shoot(playerGun.projectile);
        playerGun.Shoot(playerGun.projectile);
        EngineLoop.Run(0.5f);
        Assert.Equal(1, died);
        // Through Unity's == both read null only once destroyed, so this checks the slime and its
        // shadow went together.
        Assert.True(slime == null && shadow == null);
        Assert.False(aiOnAtDeath);                              // the AI switched itself off as the slime died
        Assert.Equal(new[] { 1, 0, 1 }, new[] { Count("Heart(Clone)"), Count("Coin(Clone)"), Count("Puff(Clone)") });
        Assert.Equal(new Vector3(4, 0, 0), GameObject.Find("Heart(Clone)").transform.position);
        Assert.Equal(1, Count("Bullet(Clone)"));                // the third shot passed through the dying slime

        // Kill needs no hit. One step later a single coin must exist.
        bat.Kill();
        EngineLoop.Step();
        Assert.Equal(1, Count("Coin(Clone)"));                  // first drop that passes its chance
        Assert.Empty(EngineLoop.Errors);
    }
}
