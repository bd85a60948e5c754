using DG.Tweening;
using UnityEngine;

/// <summary>
/// What a player meets of the world's pieces, placed as the scene files held them.
/// Game: the player carries a CameraTriggerDetector, so camera zones hear it.
/// Room2 (floor top y=0, ceiling y=Height, walls x=±HalfWidth; the player arrives on the floor at x=-5):
/// a Seesaw at (0,5), a block that tilts when jumped on or off and turns a quarter round on a push near its ends;
/// a Lift at (7,2.3), clear of a player standing under it, that rises 5 while stood on and comes back when left; a
/// Brittle ledge at (-6.5,7) that breaks a second after it is stepped on (riders are knocked off, debris falls); and a
/// CameraZone over the right third of the room that brings the camera closer.
/// </summary>
public static partial class Scenes
{
    /// <summary>The Game scene's part: the player reports camera zones.</summary>
    public static void WorldInGame(PlayerController player)
    {
        player.gameObject.AddComponent<CameraTriggerDetector>();
    }

    public static void WorldInRoom2(Transform room)
    {
        Transform prefabs = Child(room, "WorldPrefabs").transform;
        prefabs.gameObject.SetActive(false);

        // The seesaw: the jumps' pushes turn it about its centre.
        Platform seesaw = Surface(room, "Seesaw", new Vector2(0f, 5f), new Vector2(6f, 0.6f));
        seesaw.gameObject.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
        RotatingReactivePlatform turn = seesaw.gameObject.AddComponent<RotatingReactivePlatform>();
        turn.forceToBump = 1f;
        turn.forceToMove = 4f;
        turn.forceToShow = 4f;
        turn.events.whileTweeningBump.objects = new[] { Hidden(seesaw.transform, "Shaking") };
        turn.events.whileTweeningRotate.objects = new[] { Hidden(seesaw.transform, "Turning") };

        // The lift: up while someone stands on it, down when left.
        Platform lift = Surface(room, "Lift", new Vector2(7f, 2.3f), new Vector2(2f, 0.6f));
        MovementRotation rise = lift.gameObject.AddComponent<MovementRotation>();
        rise.destinationPos = new Vector3(0f, 5f, 0f);
        rise.addWithBeginning = true;
        rise.disableRotation = true;
        rise.timeToMove = 2f;
        PlatformEvents liftSteps = lift.gameObject.AddComponent<PlatformEvents>();
        liftSteps.OnStepIn.AddListener(rise.TurnOn);
        liftSteps.OnStepOut.AddListener(rise.TurnOff);

        // The brittle ledge: a step on it lights a one-second fuse; then it breaks.
        GameObject go = Child(room, "Brittle", new Vector2(-6.5f, 7f));
        go.layer = PlatformLayer;
        go.AddComponent<BoxCollider2D>().size = new Vector2(2.5f, 0.6f);
        ExplodablePlatform brittle = go.AddComponent<ExplodablePlatform>();
        brittle.objectsToDeactivate = new[] { Child(go.transform, "Cracks") };
        brittle.behavioursToDeactivate = new Behaviour[] { go.GetComponent<BoxCollider2D>() };
        GameObject debris = Child(prefabs, "Debris");
        debris.AddComponent<Rigidbody2D>();
        debris.AddComponent<LimitedLifetime>().time = 1f;
        brittle.toInstantiate.prefabsToInstantiate = new[] { debris };
        Switchable fuse = Child(go.transform, "Fuse").AddComponent<Switchable>();
        fuse.eventOn.AddListener(brittle.Explode);
        DelayedSwitchable countdown = go.AddComponent<DelayedSwitchable>();
        countdown.firstDelay = 1f;
        countdown.switchables = new[] { fuse };
        go.AddComponent<PlatformEvents>().OnStepIn.AddListener(countdown.TurnOn);

        // The camera zone: the right third of the room is seen closer.
        GameObject zone = Child(room, "CameraZone", new Vector3(HalfWidth - 3.5f, Height / 2f, 0f));
        BoxCollider2D area = zone.AddComponent<BoxCollider2D>();
        area.isTrigger = true;
        area.size = new Vector2(7f, Height);
        zone.AddComponent<CameraChangerTrigger>().cameraParameters.orthogonalSize = 6f;
    }

    static GameObject Hidden(Transform parent, string name)
    {
        GameObject go = Child(parent, name);
        go.SetActive(false);
        return go;
    }
}
