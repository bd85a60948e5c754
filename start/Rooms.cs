using DialogueSystem;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The rooms named in the map, after the four fixed scenes. Each room is a box of Platforms (floor top at y=0,
/// ceiling at y=Height, walls at x=±HalfWidth) built by one method; what a player meets there goes into that method.
/// Room1: the initial room, a camp on the floor and a door on the ceiling to Room2.
/// Room2: the other side of that door on the floor at x=-5, a flag on the ceiling above it, deadly thorns on the lower
/// half of the left wall and a locked door above them, the map cutscene, and the exit on the right wall (interact:
/// ChangeRoomComponent) to Room3.
/// Room3: the ending: a cutscene, then the game is beaten and play goes back to the title.
/// </summary>
public static partial class Scenes
{
    public const float HalfWidth = 10f;
    public const float Height = 10f;

    /// <summary>The rooms, after the four fixed scenes (the map names them by these scene names).</summary>
    static void RegisterRooms()
    {
        EngineLoop.AddScene("Room1", Room1);
        EngineLoop.AddScene("Room2", Room2);
        EngineLoop.AddScene("Room3", Room3);
    }

    static void Room1()
    {
        Transform room = RoomBox("Room1");
        PlayerPlaces(room);
        Camp(room, "Camp", new Vector2(0f, 0f), 0f);
        Door(room, "Door", new Vector2(0f, Height), 180f, SpawnID.Door1, "Room2");
    }

    static void Room2()
    {
        Transform room = RoomBox("Room2", "Ceiling");
        WorldInRoom2(room);
        EnemiesInRoom2(room);
        Door(room, "Door", new Vector2(-5f, 0f), 0f, SpawnID.Door1, "Room1");

        // The flag hangs from the left half of the ceiling: landing there (or spawning at it) discovers it.
        Platform flagCeiling = Surface(room, "FlagCeiling", new Vector2(-HalfWidth / 2f, Height + 0.5f), new Vector2(HalfWidth + 1f, 1f));
        Surface(room, "Ceiling", new Vector2(HalfWidth / 2f, Height + 0.5f), new Vector2(HalfWidth + 1f, 1f));
        Checkpoint flag = Checkpoint(room, "Flag", new Vector2(-5f, Height), 180f);
        flagCeiling.gameObject.AddComponent<PlatformEvents>().OnStepIn.AddListener(flag.SubscribeTeleportPoint);

        // A door that stays locked here: interacting plays its dialogue instead.
        Door locked = Door(room, "LockedDoor", new Vector2(-HalfWidth, Height - 2.5f), -90f, SpawnID.Door2, "Room3");
        locked.unlockedIfEvent = StoryEvent.PU_Stone_Creation;
        DialogueController dialogue = locked.gameObject.AddComponent<DialogueController>();
        dialogue.letterInterval = 0f;
        Dialogue lines = new Dialogue();
        lines.lines.Add(new DialogueLine { textID = "Dialogue.LockedDoor.1", side = DialogueSide.NoImage });
        dialogue.dialogues.Add(lines);

        // Thorns on the lower half of the left wall: touching them kills.
        GameObject thorns = Spot(room, "Thorns", new Vector2(-HalfWidth, Height / 4f), -90f);
        BoxCollider2D thornsBox = thorns.AddComponent<BoxCollider2D>();
        thornsBox.isTrigger = true;
        thornsBox.size = new Vector2(Height / 2f, 0.6f);
        thornsBox.offset = new Vector2(0f, 0.3f);
        HealthChanger deadly = thorns.AddComponent<HealthChanger>();
        deadly.effectType = HealthEffectType.InstantDeath;
        deadly.effectAmount = 9999;

        // The exit: anywhere on the right wall, interact to go on to the ending room; its sign names the room.
        Transform sign = Canvas("ExitSign");
        sign.SetParent(room, false);
        sign.localPosition = new Vector3(HalfWidth - 1f, Height / 2f, 0f);
        GameObject exitSpot = Spot(room, "Exit", new Vector2(HalfWidth, Height / 2f), 90f);
        exitSpot.layer = InteractableLayer;
        BoxCollider2D exitArea = exitSpot.AddComponent<BoxCollider2D>();
        exitArea.isTrigger = true;
        exitArea.size = new Vector2(Height, 2f);
        exitArea.offset = new Vector2(0f, 1f);
        ChangeRoomComponent exit = exitSpot.AddComponent<ChangeRoomComponent>();
        Set(exit, "text", Label(sign, "Text", "Exit"));
        Set(exit, "transitionStyle", ScreenTransitionManager.TransitionStyle.Door);
        Set(exit, "_otherSideID", SpawnID.Door1);
        Set(exit, "_otherSideScene", "Room3");
        exitSpot.AddComponent<Interactable>().onInteract.AddListener(exit.Change);

        Cutscene(room, "MapCutscene", StoryEvent.PU_Map, "Cutscene.Map.1", "Cutscene.Map.2");
    }

    static void Room3()
    {
        Transform room = RoomBox("Room3");
        GameObject arrival = Spot(room, "Arrival", new Vector2(0f, 0f), 0f);
        arrival.AddComponent<SpawnPoint>().spawnID = SpawnID.Door1;
        Child(arrival.transform, "JumpTarget", new Vector3(0f, 0.05f, 0f)).AddComponent<JumpTarget>();
        GameManagerProxy proxy = new GameObject("Ending").AddComponent<GameManagerProxy>();
        proxy.transform.SetParent(room, false);
        FullScreenCutscene ending = Cutscene(room, "EndingCutscene", StoryEvent.None, "Cutscene.Ending.1", "Cutscene.Ending.2");
        ending.onFinish.AddListener(proxy.BeatTheGame);
        ending.onFinish.AddListener(proxy.LeaveToTitleScreen);
    }

    // ---- room pieces ----
    /// <summary>A room's box of Platforms: Floor, Ceiling, LeftWall, RightWall (leaving out the named ones).</summary>
    public static Transform RoomBox(string name, params string[] without)
    {
        Transform room = new GameObject(name).transform;
        var sides = new[]
        {
            ("Floor", new Vector2(0f, -0.5f), new Vector2(2f * HalfWidth + 2f, 1f)),
            ("Ceiling", new Vector2(0f, Height + 0.5f), new Vector2(2f * HalfWidth + 2f, 1f)),
            ("LeftWall", new Vector2(-HalfWidth - 0.5f, Height / 2f), new Vector2(1f, Height)),
            ("RightWall", new Vector2(HalfWidth + 0.5f, Height / 2f), new Vector2(1f, Height)),
        };
        foreach (var side in sides)
            if (System.Array.IndexOf(without, side.Item1) < 0) Surface(room, side.Item1, side.Item2, side.Item3);
        return room;
    }

    /// <summary>A Platform the player can land on: a box collider on the platform layer.</summary>
    public static Platform Surface(Transform parent, string name, Vector2 center, Vector2 size)
    {
        GameObject go = Child(parent, name, center);
        go.layer = PlatformLayer;
        go.AddComponent<BoxCollider2D>().size = size;
        return go.AddComponent<Platform>();
    }

    /// <summary>A spot on a surface, turned so its up points into the room (0 floor, 180 ceiling, -90 left wall, 90 right wall).</summary>
    public static GameObject Spot(Transform parent, string name, Vector2 position, float angle)
    {
        GameObject go = Child(parent, name, position);
        go.transform.localRotation = Quaternion.Euler(0f, 0f, angle);
        return go;
    }

    /// <summary>A spawn point's spot with its JumpTarget just off the surface, and an interaction trigger.</summary>
    static GameObject SpawnSpot(Transform parent, string name, Vector2 position, float angle)
    {
        GameObject go = InteractSpot(parent, name, position, angle);
        Child(go.transform, "JumpTarget", new Vector3(0f, 0.05f, 0f)).AddComponent<JumpTarget>();
        return go;
    }

    /// <summary>A camp: rest here (interact) to open the camp menu; its flag is up while this is the base camp.</summary>
    public static Camp Camp(Transform parent, string name, Vector2 position, float angle)
    {
        Camp camp = CampSpot<Camp>(parent, name, position, angle);
        camp.onFlagRisenID = "UI.Camp.FlagRaised";
        return camp;
    }

    /// <summary>A flag: interact to make this room the base camp.</summary>
    public static Checkpoint Checkpoint(Transform parent, string name, Vector2 position, float angle)
    {
        Checkpoint flag = CampSpot<Checkpoint>(parent, name, position, angle);
        flag.onFlagRisenID = "UI.Camp.FlagRaised";
        return flag;
    }

    /// <summary>What camps and flags share: a camp spawn, discovered on arrival, with a flag that rises.</summary>
    static T CampSpot<T>(Transform parent, string name, Vector2 position, float angle) where T : TeleportPoint
    {
        GameObject go = SpawnSpot(parent, name, position, angle);
        T point = go.AddComponent<T>();
        point.spawnID = SpawnID.Camp;
        point.checkpointDiscoveredID = "UI.Camp.Discovered";
        point.sfx_onSubscribe.clips = new[] { Clip("CampDiscovered", 1f) };
        point.events.onStartAfterSpawningHere.AddListener(point.SubscribeTeleportPoint);
        RaisedFlag(go);
        return point;
    }

    /// <summary>The raised flag shows (a child object) while the Switchable is on.</summary>
    static void RaisedFlag(GameObject go)
    {
        GameObject raised = Child(go.transform, "RaisedFlag", new Vector3(0f, 1.5f, 0f));
        raised.SetActive(false);
        Switchable switchable = go.GetComponent<Switchable>();
        switchable.eventOn.AddListener(() => raised.SetActive(true));
        switchable.eventOff.AddListener(() => raised.SetActive(false));
    }

    /// <summary>A door to another room: its spawn id is shared with the door on the other side.</summary>
    public static Door Door(Transform parent, string name, Vector2 position, float angle, SpawnID spawnID, string otherSide)
    {
        GameObject go = SpawnSpot(parent, name, position, angle);
        Door door = go.AddComponent<Door>();
        door.spawnID = spawnID;
        door._otherSideScene = otherSide;
        door.doorClosedSFX.clips = new[] { Clip("DoorClosed", 0.5f) };
        GameObject skin = Child(go.transform, "Skin");
        door.skin = skin.AddComponent<Animator>();
        door.skin.runtimeAnimatorController = DoorAnimator();
        return door;
    }

    /// <summary>
    /// A door's look: Closed (or Locked) until "Open", then Opening to Open; closing back through Closing. The
    /// CheckStateBehaviour tells the Door when Opening and Closing end.
    /// </summary>
    static RuntimeAnimatorController DoorAnimator()
    {
        var c = new RuntimeAnimatorController("Door");
        c.AddParameter("Open", AnimatorControllerParameterType.Bool);
        c.AddParameter("Lock", AnimatorControllerParameterType.Trigger);
        c.AddParameter("Unlock", AnimatorControllerParameterType.Trigger);
        c.AddState("Closed", 1f, true);
        c.AddState("Locked", 1f, true);
        c.AddState("Opening", 0.3f);
        c.AddState("Open", 1f, true);
        c.AddState("Closing", 0.3f);
        c.AddTransition("Closed", "Locked").When("Lock", AnimatorConditionMode.If);
        c.AddTransition("Locked", "Closed").When("Unlock", AnimatorConditionMode.If);
        c.AddTransition("Closed", "Opening").When("Open", AnimatorConditionMode.If);
        c.AddTransition("Opening", "Open", true);
        c.AddTransition("Open", "Closing").When("Open", AnimatorConditionMode.IfNot);
        c.AddTransition("Closing", "Closed", true);
        c.AddBehaviour<CheckStateBehaviour>();
        return c;
    }

    /// <summary>
    /// A full-screen cutscene of two steps: each step waits at its end for action 37 (CONTINUE); action 38 skips.
    /// Its texts are the translated lines.
    /// </summary>
    public static FullScreenCutscene Cutscene(Transform parent, string name, StoryEvent storyEvent, params string[] lineIDs)
    {
        Transform canvas = Canvas(name);
        canvas.SetParent(parent, false);
        var c = new RuntimeAnimatorController(name);
        c.AddParameter("Next", AnimatorControllerParameterType.Trigger);
        for (int i = 0; i < lineIDs.Length; i++)
        {
            AnimatorState step = c.AddState("Step" + (i + 1), 1f);
            step.AddEvent(1f, i < lineIDs.Length - 1 ? "SetReadyForNext" : "Finish");
            if (i > 0) c.AddTransition("Step" + i, "Step" + (i + 1)).When("Next", AnimatorConditionMode.If);
            Label(canvas, "Line" + (i + 1), Translate.Get(lineIDs[i]));
        }
        Animator animator = canvas.gameObject.AddComponent<Animator>();
        animator.runtimeAnimatorController = c;
        FullScreenCutscene cutscene = canvas.gameObject.AddComponent<FullScreenCutscene>();
        cutscene.storyEvent = storyEvent;
        cutscene.animatorToControl = animator;
        Switchable ready = ShownWhenOn(UI<Image>(canvas, "ReadyArrow"));
        cutscene.isReadyFeedbacks = new[] { ready };
        return cutscene;
    }
}
