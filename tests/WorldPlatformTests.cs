/*
 * Drives the platform components through a stepped engine loop. Each test builds a small scene
 * inside EngineLoop.Build and hooks counters or flags onto the components' events. It then
 * advances time with Step or Run and asserts on event counts, angles, positions, parenting and
 * child counts. Reactive platforms are pushed directly with ApplyForce, while riders push their
 * ground through ApplyForceToGround. Generators and movers are checked by counting children and
 * reading positions after fixed spans of time, and every test finishes with NoErrors.
 */
using System.Linq;
using Dandara.Movement;
using DG.Tweening;
using UnityEngine;
using Xunit;

/// <summary>Reactive platforms, platform lifecycle and generation.</summary>
public class WorldPlatformTests : WorldTest
{
    [Fact]
    public void ReactivePlatformBumpsOnAPushAndTurnsOnAStrongOne()
    {
        // These locals are assigned inside the Build lambda and only read after Build has
        // returned.
        RotatingReactivePlatform block = null;
        GameObject bumping = null, turning = null;
        EngineLoop.Build(() =>
        {
            GameObject go = Obj("Block");
            go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            block = go.AddComponent<RotatingReactivePlatform>();
            // The contact point (1,0) used below is the block's right edge, and (-1,0) is its left
            // edge.
            block.forceToShow = 1f;
            bumping = Obj("Bumping", 0, 0, go.transform);
            turning = Obj("Turning", 0, 0, go.transform);
            block.events.whileTweeningBump.objects = new[] { bumping };
            block.events.whileTweeningRotate.objects = new[] { turning };
        });
        // Each counter tracks one event, and the asserts read the counters together as a tuple.
        int bumps = 0, moves = 0, inside = 0;
        block.OnBump += () => bumps++;
        block.OnMove += () => moves++;
        block.OnForceToInside += () => inside++;
        // One step runs the first frame before any force is applied.
        EngineLoop.Step();

        block.ApplyForce(new Vector2(0, -2), new Vector2(1, 0));     // turning part 2: under forceToBump
        block.ApplyForce(new Vector2(-10, 0), new Vector2(1, 0));    // straight at the centre: felt inside only
        EngineLoop.Run(0.1f);
        // Neither the weak push nor the central push bumps or moves the block, and only the
        // central push raises OnForceToInside, so the counts are 0, 0 and 1.
        Assert.Equal((0, 0, 1), (bumps, moves, inside));
        Assert.Equal(0f, Angle(block.transform));

        block.ApplyForce(new Vector2(0, -10), new Vector2(1, 0));    // a jump off the right edge: tilts clockwise
        EngineLoop.Run(0.08f);
        Assert.Equal(1, bumps);
        // Partway through the bump the block sits near -10 degrees with the bump object shown.
        // Half a second later it is back at 0 with the object hidden, so the object follows the
        // bump tween.
        Near(-10f, Angle(block.transform), 0.5f);
        Assert.True(bumping.activeSelf);
        EngineLoop.Run(0.5f);
        Near(0f, Angle(block.transform), 0.5f);
        Assert.False(bumping.activeSelf);

        block.ApplyForce(new Vector2(0, 100), new Vector2(-1, 0));   // strong push: a quarter turn clockwise
        EngineLoop.Run(0.2f);
        // The rotate-tween object is on while the quarter turn is still running.
        Assert.True(turning.activeSelf);
        block.ApplyForce(new Vector2(0, -10), new Vector2(1, 0));    // a bump while turning is ignored
        EngineLoop.Run(0.5f);
        // The earlier bump still counts as one and the ignored bump adds nothing, so the counts
        // are 1 bump and 1 move.
        Assert.Equal((1, 1), (bumps, moves));
        // A clockwise quarter turn reads as -90 degrees.
        Near(-90f, Angle(block.transform), 0.5f);
        Assert.False(turning.activeSelf);
        NoErrors();
    }

    /// <summary>A reactive platform whose bump has no tween.</summary>
    public class StillBlock : DiscreteReactivePlatform
    {
        /// <summary>
        /// Counts calls to TweenInBump. Every tween hook returns null, so a bump here has no tween
        /// that has to finish.
        /// </summary>
        public int bumpsIn;
        protected override void BackToRestBumpPosition() { }
        protected override Tween TweenInBump(ForceInfo info, TweenCallback onBumpEnd = null) { bumpsIn++; return null; }
        protected override Tween TweenOutBump(ForceInfo info) { return null; }
        protected override Tween TweenMove(ForceInfo info) { return null; }
    }

    [Fact]
    public void ABumpCutShortByDisablingOrEndedAtOnceLetsTheNextOneStart()
    {
        RotatingReactivePlatform block = null;
        StillBlock still = null;
        GameObject bumping = null;
        EngineLoop.Build(() =>
        {
            GameObject go = Obj("Block");
            block = go.AddComponent<RotatingReactivePlatform>();
            bumping = Obj("Bumping", 0, 0, go.transform);
            block.events.whileTweeningBump.objects = new[] { bumping };
            still = Obj("Still", 5, 0).AddComponent<StillBlock>();
        });
        int bumps = 0;
        block.OnBump += () => bumps++;
        EngineLoop.Step();

        // This pushes downward at the right edge, which is the same push that tilted the block in
        // the previous test.
        block.ApplyForce(new Vector2(0, -10), new Vector2(1, 0));
        EngineLoop.Run(0.08f);
        Assert.True(bumping.activeSelf);
        block.enabled = false;                   // cut short while held in
        Assert.False(bumping.activeSelf);
        // Disabling also snaps the angle back to 0 at once, not only the bump object.
        Near(0f, Angle(block.transform), 0.5f);
        block.enabled = true;
        block.ApplyForce(new Vector2(0, -10), new Vector2(1, 0));
        EngineLoop.Run(0.08f);
        // The bump after re-enabling is counted, so cutting the first bump short did not block the
        // next one.
        Assert.Equal(2, bumps);

        // StillBlock is placed at x=5, so the point (6,0) is its right edge.
        still.ApplyForce(new Vector2(0, -10), new Vector2(6, 0));
        EngineLoop.Run(0.5f);
        still.ApplyForce(new Vector2(0, -10), new Vector2(6, 0));
        // Both forces reached TweenInBump, so a bump with no tween ends at once and lets the next
        // bump start.
        Assert.Equal(2, still.bumpsIn);
        NoErrors();
    }

    [Fact]
    public void ReactivePlatformEventsHearTheRiderAndSortForcesByAngle()
    {
        ReactivePlatformEvents events = null;
        Walker rider = null;
        EngineLoop.Build(() =>
        {
            GameObject ground = Obj("Ground");
            Box(ground, 6, 1);
            ground.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            ground.AddComponent<Platform>();
            events = ground.AddComponent<ReactivePlatformEvents>();
            // Forces weaker than 1 are ignored, which is why the 0.5 push below raises no event.
            events.minimumForceToFeelAnything = 1f;
            rider = Rider("Rider", 2, 2);
        });
        // The first element of each Counter array holds how many times its event fired.
        int[] any = Counter(events.onAnyForce), inside = Counter(events.onForceToInside), side = Counter(events.onForceToSide);
        EngineLoop.Run(0.5f);
        // The rider must be grounded before ApplyForceToGround can reach the platform.
        Assert.True(rider.IsGrounded());
        Vector2 feet = rider.transform.position;

        rider.ApplyForceToGround(new Vector2(0.5f, 0), feet);                  // too weak: nothing
        rider.ApplyForceToGround((Vector2.zero - feet).normalized * 5, feet);  // at the centre of mass
        rider.ApplyForceToGround(new Vector2(0, -5), new Vector2(0, 2));       // straight down from above the centre
        rider.ApplyForceToGround(new Vector2(5, 0), new Vector2(0, 2));        // sideways: 90 degrees
        rider.ApplyForceToGround(new Vector2(0, 5), new Vector2(0, 2));        // away: 180 degrees
        // Worked count: four of the five pushes are strong enough. The push aimed at the centre of
        // mass and the straight-down push count as inside, the 90-degree push counts as side, and
        // the 180-degree push raises only onAnyForce, giving 4, 2 and 1.
        Assert.Equal((4, 2, 1), (any[0], inside[0], side[0]));

        events.enabled = false;                                                // disabled platforms feel nothing
        rider.ApplyForceToGround(new Vector2(0, -5), new Vector2(0, 2));
        Assert.Equal(4, any[0]);

        events.enabled = true;
        // A straight-down push from above the moved platform still counts as inside, so the angle
        // is measured from where the platform is now, not from the world origin.
        events.transform.position = new Vector3(10, 0);                        // away from the origin
        rider.ApplyForceToGround(new Vector2(0, -5), new Vector2(10, 2));      // straight down from above the centre
        Assert.Equal((5, 3, 1), (any[0], inside[0], side[0]));
        NoErrors();
    }

    [Fact]
    public void ExplodingPlatformDropsOrKillsItsRidersAndBreaksApart()
    {
        ExplodablePlatform platform = null;
        Walker faller = null;
        HealthContainer doomed = null;
        GameObject crack = null, glow = null;
        BoxCollider2D solid = null;
        int destroyedEvents = 0;
        EngineLoop.Build(() =>
        {
            GameObject ground = Obj("Ground", 0, 0);
            solid = Box(ground, 8, 1);
            platform = ground.AddComponent<ExplodablePlatform>();
            PlatformEvents pe = ground.AddComponent<PlatformEvents>();
            // Only this first PlatformEvents has the listener. The second PlatformEvents added
            // below goes into behavioursToDeactivate.
            pe.OnDestroyed.AddListener(() => destroyedEvents++);
            crack = Obj("Crack", 0, 0, ground.transform);
            glow = Obj("Glow", 0, 0, ground.transform);
            platform.objectsToDestroy = new[] { crack };
            platform.objectsToDeactivate = new[] { glow };
            platform.behavioursToDeactivate = new Behaviour[] { ground.AddComponent<PlatformEvents>() };
            platform.toInstantiate.prefabsToInstantiate = new[] { Prefab("Debris") };
            faller = Rider("Faller", -2, 2);
            Walker enemy = Rider("Enemy", 2, 2);
            doomed = enemy.gameObject.AddComponent<HealthContainer>();
            enemy.gameObject.AddComponent<PlatformerDieOnLosePlatform>().toDie = doomed;
        });
        EngineLoop.Run(0.5f);
        Assert.True(faller.IsGrounded());
        // A grounded rider is parented to the platform it stands on.
        Assert.Equal(platform.transform, faller.transform.parent);

        // The platform is moved first, so the debris position check shows where the debris is
        // spawned.
        platform.transform.position = new Vector3(0, 1, 0);
        platform.Explode();
        Assert.Equal(1, destroyedEvents);
        Assert.False(faller.IsGrounded());
        Assert.Equal(Walker.Movement.FALL, faller.movingState);
        // The enemy's PlatformerDieOnLosePlatform kills its HealthContainer when the ground
        // explodes.
        Assert.True(doomed.IsDead);
        Assert.False(glow.activeSelf);
        Assert.False(platform.behavioursToDeactivate[0].enabled);
        Assert.Equal(1, Clones("Debris"));
        Near(new Vector3(0, 1, 0), GameObject.Find("Debris(Clone)").transform.position);
        // Unity's Destroy takes effect at the end of a frame, so the destroyed objects compare
        // equal to null only after a step.
        EngineLoop.Step();
        Assert.True(crack == null);
        Assert.True(doomed == null);
        // The platform's own collider survives the explosion.
        Assert.True(solid != null);
        NoErrors();
    }

    [Fact]
    public void PlatformEventsFollowStepsOnAndOff()
    {
        Platform ground = null;
        PlatformEvents events = null;
        Walker rider = null;
        EngineLoop.Build(() =>
        {
            GameObject go = Obj("Ground");
            Box(go, 20, 1);
            ground = go.AddComponent<Platform>();
            events = go.AddComponent<PlatformEvents>();
            rider = Rider("Rider", 0, 2);
        });
        int[] stepIn = Counter(events.OnStepIn), stepOut = Counter(events.OnStepOut);
        EngineLoop.Run(0.5f);
        // Landing during the first half second counts as one step in.
        Assert.Equal((1, 0), (stepIn[0], stepOut[0]));
        rider.Teleport(rider.transform.position, rider.transform.rotation);    // grounded again on the same platform: no step
        Assert.Equal((1, 0), (stepIn[0], stepOut[0]));
        rider.SetMovement(Walker.Movement.FALL);
        // Switching the rider to falling raises a step out at once, without waiting for a frame.
        Assert.Equal((1, 1), (stepIn[0], stepOut[0]));

        events.enabled = false;                 // unhooked while disabled
        EngineLoop.Run(0.5f);
        Assert.True(rider.IsGrounded());
        // Landing again while the events component is disabled is not counted.
        Assert.Equal(1, stepIn[0]);
        NoErrors();
    }

    public class Caster : Platformer
    {
        public override void StopMoving() { }
        /// <summary>
        /// Exposes the protected box cast, which casts straight down from this transform for up to
        /// 10 units and uses oldHit as the earlier hit.
        /// </summary>
        public RaycastHit2D Cast(RaycastHit2D oldHit, Vector2 size) { return BoxCastBasedOnRaycastPlatforms(oldHit, Vector2.down, transform, size, 10f, false); }
    }

    [Fact]
    public void ABoxCastAfterAHitOnASlopeLiesFlatAgainstIt()
    {
        Caster caster = null;
        EngineLoop.Build(() =>
        {
            GameObject slope = Obj("Slope");
            Box(slope, 20, 1);
            slope.transform.rotation = Quaternion.Euler(0, 0, 30);
            caster = Obj("Caster", 0, 5).AddComponent<Caster>();
            // Limits the caster's private platform mask to the ground layer alone.
            Scenes.Set(caster, "_platformLayers", (LayerMask)(1 << GroundLayer));
        });
        EngineLoop.Step();
        // This ray starts where the box cast starts, and its hit on the slope is passed in as the
        // earlier hit.
        RaycastHit2D slopeHit = Physics2D.Raycast(new Vector2(0, 5), Vector2.down, 10f, 1 << GroundLayer);
        RaycastHit2D hit = caster.Cast(slopeHit, new Vector2(4, 0.2f));
        Assert.True(hit.collider != null);
        Near(4.33f, hit.distance, 0.05f);       // its whole lower face meets the slope; tilted the other way, a corner meets it sooner
        NoErrors();
    }

    [Fact]
    public void GeneratorSpacesCopiesByDistanceAndGivesThemItsVelocity()
    {
        PlatformGenerator generator = null;
        EngineLoop.Build(() =>
        {
            GameObject rock = Prefab("Rock");
            Box(rock, 1, 1);
            generator = Obj("Generator").AddComponent<PlatformGenerator>();
            generator.platformToCreate = rock.AddComponent<ConstantMovement>();
            generator.velocityOfThem = new Vector2(2, 0);
            generator.distanceBetweenPlatforms = 1f;
            generator.pregenerations = 2;
        });
        EngineLoop.Step();
        // The children are read again on every call, so the counts include rocks generated since
        // the last call.
        ConstantMovement[] rocks() => generator.GetComponentsInChildren<ConstantMovement>();
        // Two pregenerations give two rocks after the first frame.
        Assert.Equal(2, rocks().Length);

        EngineLoop.Run(1f);
        float[] xs = rocks().Select(r => r.transform.position.x).OrderBy(x => x).ToArray();
        // Worked number: at 2 units a second for 1 second with 1 unit spacing, two more rocks
        // appear, making four.
        Assert.Equal(4, xs.Length);
        for (int i = 1; i < xs.Length; i++)
            Near(1f, xs[i] - xs[i - 1], 0.05f);
        Assert.All(rocks(), r => Assert.Equal(new Vector2(2, 0), r.vel));

        generator.Velocity = new Vector2(4, 0);  // faster: same spacing, sooner
        EngineLoop.Run(1f);
        // At 4 units a second, one second covers 4 units of spacing, so 4 more rocks appear and
        // the total is 8.
        Assert.Equal(8, rocks().Length);
        // The rocks move right from the generator, so the lowest x belongs to the newest rock,
        // which already carries the new velocity.
        Assert.Equal(new Vector2(4, 0), rocks().OrderBy(r => r.transform.position.x).First().vel);

        generator.Velocity = Vector2.zero;       // stopped: none, then on again
        EngineLoop.Run(1f);
        Assert.Equal(8, rocks().Length);
        generator.Velocity = new Vector2(4, 0);
        EngineLoop.Run(0.5f);
        // Half a second at 4 units a second adds 2 rocks, so the total goes from 8 to 10.
        Assert.Equal(10, rocks().Length);

        PlatformGenerator still = null;          // at rest from the start
        EngineLoop.Build(() =>
        {
            still = Obj("Still").AddComponent<PlatformGenerator>();
            // This generator keeps its default velocity, spacing and pregeneration count, and only
            // the prefab is shared.
            still.platformToCreate = generator.platformToCreate;
        });
        EngineLoop.Run(0.5f);
        still.Velocity = new Vector2(2, 0);
        EngineLoop.Run(0.9f);
        Assert.Equal(2, still.GetComponentsInChildren<ConstantMovement>().Length);
        NoErrors();
    }

    [Fact]
    public void InfiniteMoverLoopsItsChildrenAndWarnsRidersBeforeTheJumpBack()
    {
        MovementRotationInfinite mover = null;
        Transform near = null, far = null;
        int jumpsBack = 0;
        EngineLoop.Build(() =>
        {
            GameObject belt = Obj("Belt");
            mover = belt.AddComponent<MovementRotationInfinite>();
            mover.origin = Obj("Origin", 0, 0, belt.transform).transform;
            mover.destination = Obj("Destination", 4, 0, belt.transform).transform;
            mover.removePlatformersWhenTeleport = true;
            near = Obj("Near", 0, 0, belt.transform).transform;
            far = Obj("Far", 2, 0, belt.transform).transform;
            far.gameObject.AddComponent<Platform>().OnPlatformBeingDestroyed += () => jumpsBack++;
        });
        EngineLoop.Run(0.5f);
        // Near moved from 0 to 1 in 0.5 seconds, so the belt carries its children at 2 units a
        // second.
        Near(new Vector3(1, 0), near.position, 0.05f);
        Near(new Vector3(3, 0), far.position, 0.05f);

        EngineLoop.Run(1f);
        // Far passes the destination and is sent back to the origin, which raises
        // OnPlatformBeingDestroyed once on its Platform.
        Assert.Equal(1, jumpsBack);
        // Worked trace: after 1.5 seconds far has moved 3 units, 2+3=5, which wraps past the
        // destination at 4 back to 1. Near reaches 0+3=3.
        Near(new Vector3(1, 0), far.position, 0.05f);
        Near(new Vector3(3, 0), near.position, 0.05f);

        mover.TurnOff();
        Vector3 stopped = near.position;
        EngineLoop.Run(0.5f);
        Assert.Equal(stopped, near.position);
        mover.Switch();
        EngineLoop.Run(0.25f);
        // Switch turns the mover back on, and 0.25 seconds at 2 units a second carries near from 3
        // to 3.5.
        Near(new Vector3(3.5f, 0), near.position, 0.05f);
        NoErrors();
    }
}
