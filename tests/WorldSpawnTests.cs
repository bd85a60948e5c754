/*
 * Checks the world's spawning, placing, randomizing and lifetime components by building a small
 * scene inside EngineLoop.Build, advancing simulated time with Run or Step, and then inspecting
 * what exists. Helpers from WorldTest supply plain objects, collider boxes, prefabs that are kept
 * under an inactive holder, and tolerant Near comparisons. FindObjectsOfType only returns active
 * objects, so the inactive prefab is left out of every count and only clones are counted. Each
 * test ends with NoErrors, which fails if the loop recorded any error during the run.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Spawners, placers, randomizers and lifetimes.</summary>
public class WorldSpawnTests : WorldTest
{
    [Fact]
    public void TransformSpawnerCopiesItsPoseOnEveryPeriodWhileActive()
    {
        // Declared outside the Build lambda so that the test can later call Deactivate and
        // Activate on the same spawner.
        TransformEnemySpawner spawner = null;
        EngineLoop.Build(() =>
        {
            spawner = Obj("Nest", 3, 2).AddComponent<TransformEnemySpawner>();
            spawner.transform.rotation = Quaternion.Euler(0, 0, 30);
            spawner.transform.localScale = new Vector3(2, 2, 1);
            spawner.enemyToCreate = Prefab("Bug").AddComponent<HealthContainer>();
            spawner.timeBetweenGenerations = 1f;
        });
        // With a one-second period, 1.5 s of running is expected to give exactly two bugs, which
        // implies one spawn at the start and one at 1 s.
        EngineLoop.Run(1.5f);
        HealthContainer[] bugs = Object.FindObjectsOfType<HealthContainer>();
        Assert.Equal(2, bugs.Length);
        // The clone must copy the spawner's position (3, 2), its 30-degree rotation and its (2, 2,
        // 1) scale. Angle uses DeltaAngle, so the rotation is read in the range -180 to 180.
        Near(new Vector3(3, 2), bugs[1].transform.position);
        Near(30f, Angle(bugs[1].transform), 0.1f);
        Assert.Equal(new Vector3(2, 2, 1), bugs[1].transform.localScale);

        // While the spawner is deactivated, two seconds pass without a new bug. After Activate,
        // one more bug must appear within a single period.
        spawner.Deactivate();
        EngineLoop.Run(2f);
        Assert.Equal(2, Object.FindObjectsOfType<HealthContainer>().Length);
        spawner.Activate();
        EngineLoop.Run(1f);
        Assert.Equal(3, Object.FindObjectsOfType<HealthContainer>().Length);
        NoErrors();
    }

    [Fact]
    public void GroundSpawnerPutsEnemiesOnTheVisibleClearGround()
    {
        // There are two spawners with identical settings. FarGround lies at x = 60, well outside
        // the view, so every crawler must come from the ground under the camera.
        EngineLoop.Build(() =>
        {
            Obj("Camera").AddComponent<Camera>().orthographicSize = 5f;
            GameObject ground = Obj("Ground", 0, 0);
            Box(ground, 40, 1);
            // The rock is on layer 9, the obstacle mask. It covers x 2..4 and y 0.6..1.2, which
            // overlaps the top of the ground at y 0.5.
            Box(Obj("Rock", 3, 0.9f), 2, 0.6f, 9);
            GameObject far = Obj("FarGround", 60, 0);
            Box(far, 10, 1);
            HealthContainer crawler = Prefab("Crawler").AddComponent<HealthContainer>();
            foreach (GameObject g in new[] { ground, far })
            {
                GroundEnemySpawner spawner = Obj(g.name + "Spawner").AddComponent<GroundEnemySpawner>();
                spawner.enemyToCreate = crawler;
                spawner.timeBetweenGenerations = 0.05f;
                spawner.groundLayer = 1 << GroundLayer;
                spawner.obstacleLayer = 1 << 9;
                spawner.placesToSpawn = new[] { new GroundEnemySpawner.SpawnCollider { ground = g.GetComponent<Collider2D>(), directionToCreate = Vector3.up } };
            }
        });
        EngineLoop.Run(1f);
        Transform[] crawlers = Object.FindObjectsOfType<HealthContainer>().Select(h => h.transform).ToArray();
        // A period of 0.05 s over 1 s allows at most 21 attempts (0, 0.05, … 1.0). The lower bound
        // of 8 leaves room for attempts that do not produce a crawler.
        Assert.InRange(crawlers.Length, 8, 21);
        // The orthographic half height is 5. Multiplying it by the aspect ratio gives the half
        // width of the view around the camera, which sits at the origin.
        float halfView = 5f * Screen.width / Screen.height;
        Assert.All(crawlers, c =>
        {
            Assert.InRange(c.position.x, -halfView, halfView);
            Assert.False(c.position.x > 2f && c.position.x < 4f, "spawned under the rock at " + c.position.x);
            // y 0.5 is the top of the 1-unit-high ground centred at 0, and up must match
            // directionToCreate.
            Near(0.5f, c.position.y);
            Near(Vector3.up, c.up);
        });
        NoErrors();
    }

    [Fact]
    public void SpawnOnAllCollidersFillsWholeCellsOfTheChosenLayer()
    {
        SpawnOnAllColliders filler = null;
        EngineLoop.Build(() =>
        {
            filler = Obj("Filler").AddComponent<SpawnOnAllColliders>();
            filler.toSpawn = Prefab("Grass").transform;
            filler.layerToSpawn = 1 << 9;
            // The bed spans x 8.15..11.85 and y 8.9..11.1. Whole 1-unit cells fit 3 across (3.7)
            // and 2 up (2.2), which gives 6. The first cell centre is 8.15 + 0.5 = 8.65 and 8.9 +
            // 0.5 = 9.4, and the last is 10.65, 10.4. The wall is on the ground layer, so it gets
            // no grass.
            Box(Obj("Bed", 10, 10), 3.7f, 2.2f, 9);
            Box(Obj("Wall", 0, 0), 5, 5);
        });
        filler.SpawnAll();
        // Sorting by x and then by y puts the bottom-left cell first and the top-right cell last.
        Vector3[] grass = Object.FindObjectsOfType<Transform>().Where(t => t.name == "Grass(Clone)").Select(t => t.position).OrderBy(p => p.x).ThenBy(p => p.y).ToArray();
        Assert.Equal(6, grass.Length);
        Near(new Vector3(8.65f, 9.4f), grass[0]);
        Near(new Vector3(10.65f, 10.4f), grass[5]);
        NoErrors();
    }

    [Fact]
    public void SpawnOutsideGeometryStepsOutOfWallsOnce()
    {
        SpawnOutsideGeometry stuck = null, free = null;
        EngineLoop.Build(() =>
        {
            Box(Obj("Wall", 0, 0), 2, 2);
            stuck = Obj("Stuck", 0, 0).AddComponent<SpawnOutsideGeometry>();
            stuck.circleCastRadius = 0.4f;
            stuck.geometry = 1 << GroundLayer;
            free = Obj("Free", 10, 0).AddComponent<SpawnOutsideGeometry>();
            free.geometry = 1 << GroundLayer;
        });
        // One step is expected to move the object that overlaps the 2×2 wall to (0, 2) and leave
        // the free one in place. Both components must then be disabled, so the check runs only
        // once.
        EngineLoop.Step();
        // Comparing as Vector2 ignores z.
        Near(new Vector3(0, 2), (Vector2)stuck.transform.position);
        Near(new Vector3(10, 0), free.transform.position);
        Assert.False(stuck.enabled || free.enabled);
        NoErrors();
    }

    [Fact]
    public void TrailClonesItselfAlongThePathWithEffects()
    {
        SpawnTrail head = null;
        EngineLoop.Build(() =>
        {
            head = Obj("Fire", 0, 0).AddComponent<SpawnTrail>();
            head.totalAmountInTheTrail = 3;
            head.delayBetweenSpawns = 0.2f;
            head.vfxsOnSpawn.prefabsToInstantiate = new[] { Prefab("Smoke") };
        });
        // Spawns are expected at 0.2 s and 0.4 s. The head is moved between them, so the two
        // copies sit at x 0 and x 2.
        EngineLoop.Run(0.3f);
        head.transform.position = new Vector3(2, 0, 0);  // the head goes on; the trail stays where it was left
        EngineLoop.Run(0.7f);
        SpawnTrail[] trail = Object.FindObjectsOfType<SpawnTrail>();
        Assert.Equal(3, trail.Length);
        // The head itself ends at 1 because its count goes down with each spawn. The copies also
        // carry 1, and the total of three objects shows they start no trail of their own.
        Assert.All(trail, t => Assert.Equal(1, t.totalAmountInTheTrail));
        Assert.Equal(new[] { 0f, 2f }, trail.Where(t => t != head).Select(t => t.transform.position.x).OrderBy(x => x));
        // Each copy brings one smoke clone, placed where that copy appears.
        Assert.Equal(new[] { 0f, 2f }, Object.FindObjectsOfType<Transform>().Where(t => t.name == "Smoke(Clone)").Select(t => t.position.x).OrderBy(x => x));
        NoErrors();
    }

    [Fact]
    public void PlacerPutsThingsOnItsPlacesOrItsOwnFreeTarget()
    {
        ObjectPlacer placer = null, loose = null;
        Walker walker = null;
        Transform box = null;
        EngineLoop.Build(() =>
        {
            GameObject ground = Obj("Ground", 0, -1);
            Box(ground, 30, 1);
            ground.AddComponent<Platform>();
            placer = Obj("Placer").AddComponent<ObjectPlacer>();
            // Each place sits at y -0.5, which is the top of the ground box centred at -1 with a
            // height of 1.
            placer.places = new[] { Obj("Left", -5, -0.5f).transform, Obj("Right", 5, -0.5f).transform };
            // This placer has no places, so it must use its own position as the target.
            loose = Obj("Loose", 0, 0).AddComponent<ObjectPlacer>();
            walker = Rider("Walker", 0, 3);
            box = Obj("Box", 20, 20).transform;
        });
        // Time passes first so the rider can settle before it is placed.
        EngineLoop.Run(0.5f);
        placer.PlaceObject(walker.transform);
        Assert.Contains(walker.transform.position.x, new[] { -5f, 5f });
        // Placing the rider must leave it standing on the ground.
        Assert.True(walker.IsGrounded());

        // The placement is repeated so that every result, not only the first, is checked to land
        // on one of the two places.
        for (int i = 0; i < 8; i++)
        {
            placer.PlaceObject(box);
            Assert.Contains(box.position.x, new[] { -5f, 5f });
        }
        loose.transform.position = new Vector3(1, 8, 0);   // the free target follows its placer
        loose.PlaceObject(box);
        Near(new Vector3(1, 8), box.position);
        NoErrors();
    }

    [Fact]
    public void RandomizersPickWithinTheirRanges()
    {
        RandomChanceToBeActive[] coins = null;
        RandomRotationOnEnable leaf = null;
        RandomSpriteOnStart bush = null, bare = null;
        Sprite[] looks = Sprites(3);
        Sprite own = new Sprite("own");
        EngineLoop.Build(() =>
        {
            // Forty coins give a loose statistical check. With a 1-in-4 chance, about 10 should
            // stay active, and 4..18 accepts normal spread.
            coins = Enumerable.Range(0, 40).Select(i => Obj("Coin" + i).AddComponent<RandomChanceToBeActive>()).ToArray();
            foreach (var c in coins) c.denominator = 4;
            RandomChanceToBeActive always = Obj("Always").AddComponent<RandomChanceToBeActive>();
            RandomChanceToBeActive never = Obj("Never").AddComponent<RandomChanceToBeActive>();
            // A numerator of 0 must always deactivate the object. GameObject.Find only sees active
            // objects, so Find returning null confirms it.
            never.numerator = 0;
            leaf = Obj("Leaf").AddComponent<RandomRotationOnEnable>();
            bush = Obj("Bush").AddComponent<RandomSpriteOnStart>();
            bush.possibleSprites = looks;
            bare = Obj("Bare").AddComponent<RandomSpriteOnStart>();
            // This renderer has no possible sprites, so it must keep the sprite it already had.
            bare.GetComponent<SpriteRenderer>().sprite = own;
        });
        EngineLoop.Step();
        Assert.InRange(coins.Count(c => c.gameObject.activeSelf), 4, 18);
        Assert.True(GameObject.Find("Always") != null && GameObject.Find("Never") == null);
        Assert.Contains(bush.GetComponent<SpriteRenderer>().sprite, looks);
        Assert.Same(own, bare.GetComponent<SpriteRenderer>().sprite);

        // Switching the object off and on re-runs the enable logic. All five angles must fall
        // within 0..360 and all must differ.
        var angles = Enumerable.Range(0, 5).Select(i =>
        {
            leaf.gameObject.SetActive(false);
            leaf.gameObject.SetActive(true);
            return leaf.transform.eulerAngles.z;
        }).ToArray();
        Assert.All(angles, a => Assert.InRange(a, 0f, 360f));
        Assert.Equal(5, angles.Distinct().Count());
        NoErrors();
    }

    [Fact]
    public void LifetimesAndDestroyersRemoveTheirTargets()
    {
        LimitedLifetime spark = null;
        GameObject ember = null, crate = null;
        DestroyFunction rubble = null;
        EngineLoop.Build(() =>
        {
            spark = Obj("Spark", 4, 4).AddComponent<LimitedLifetime>();
            // The spark is also destroyed with ember, and it leaves an Ash clone where it stood.
            spark.time = 0.5f;
            ember = Obj("Ember");
            spark.toDestroyTogether = new[] { ember };
            spark.onDestroyInstantiate.prefabsToInstantiate = new[] { Prefab("Ash") };

            GameObject pit = Obj("Pit", 0, -4);
            pit.AddComponent<BoxCollider2D>().size = new Vector2(4, 1);
            pit.GetComponent<BoxCollider2D>().isTrigger = true;
            // The lid is one level below the crate. With getParentSteps set to 3, the test expects
            // the whole crate, which is the root, to be destroyed.
            pit.AddComponent<DestroyOnTrigger>().getParentSteps = 3;
            crate = Obj("Crate", 0, 0);
            GameObject lid = Obj("Lid", 0, 0, crate.transform);
            lid.AddComponent<CircleCollider2D>().radius = 0.3f;
            lid.AddComponent<Rigidbody2D>();
            rubble = Obj("Rubble").AddComponent<DestroyFunction>();
        });
        // At 0.4 s the spark is still alive. Re-enabling it and running another 0.4 s, 0.8 s in
        // total, would exceed 0.5 s had the clock not restarted. It is gone 0.6 s after the
        // restart.
        EngineLoop.Run(0.4f);
        Assert.True(spark != null);
        spark.gameObject.SetActive(false);               // re-enabling restarts the clock (pooled use)
        spark.gameObject.SetActive(true);
        EngineLoop.Run(0.4f);
        Assert.True(spark != null && ember != null);
        EngineLoop.Run(0.2f);
        Assert.True(spark == null && ember == null);
        Near(new Vector3(4, 4), GameObject.Find("Ash(Clone)").transform.position);

        EngineLoop.Run(1.5f);                            // the lid falls into the pit: its whole crate goes
        Assert.True(crate == null);

        rubble.MoveToInfinity();
        // MoveToInfinity puts x at float.MaxValue.
        Assert.Equal(float.MaxValue, rubble.transform.position.x);
        rubble.DestroyThisObject();
        // Destruction takes effect only after a step, and the destroyed object then compares equal
        // to null.
        EngineLoop.Step();
        Assert.True(rubble == null);
        NoErrors();
    }
}
