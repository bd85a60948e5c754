using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Action = RewiredConsts.Action;

/// <summary>The world's pieces as the player meets them: the start's Game scene and rooms, played by input.</summary>
public class WorldInRoomsTests : WorldTest
{
    static void Press(int action)
    {
        Rewired.InputFeed.SetButton(action, true);
        EngineLoop.Step();
        Rewired.InputFeed.SetButton(action, false);
        EngineLoop.Step();
    }

    /// <summary>Aims, jumps and lets go of the aim, as the start's axis/press commands do; then waits.</summary>
    static void Jump(float h, float v, float wait = 1.5f)
    {
        Rewired.InputFeed.SetAxis(Action.AIM_JUMP_HORIZONTAL, h);
        EngineLoop.Step();
        Rewired.InputFeed.SetAxis(Action.AIM_JUMP_VERTICAL, v);
        EngineLoop.Step();
        Press(Action.JUMP);
        Rewired.InputFeed.SetAxis(Action.AIM_JUMP_HORIZONTAL, 0f);
        EngineLoop.Step();
        Rewired.InputFeed.SetAxis(Action.AIM_JUMP_VERTICAL, 0f);
        EngineLoop.Step();
        EngineLoop.Run(wait);
    }

    static PlayerController StartGame()
    {
        SceneManager.LoadScene("Game");
        EngineLoop.Step();
        EngineLoop.Run(2f);
        return Object.FindObjectOfType<PlayerController>();
    }

    [Fact]
    public void Room2LiftSeesawAndBrittleLedgeCarryZoomAndDropThePlayer()
    {
        PlayerController player = StartGame();
        Jump(0f, 1f);                                    // up to the door on the ceiling, through it
        Press(Action.INTERACT);
        EngineLoop.Run(4f);
        Press(Action.SKIP);                              // the map cutscene
        EngineLoop.Run(1f);
        Assert.Equal("Room2", SceneManager.GetActiveScene().name);
        foreach (HealthContainer enemy in Object.FindObjectsOfType<HealthContainer>())
            if (enemy.gameObject != player.gameObject) enemy.gameObject.SetActive(false);   // the room's enemies are another job's
        Camera view = Camera.main;
        float wide = view.orthographicSize;
        Transform lift = GameObject.Find("Room2/Lift").transform;
        Transform seesaw = GameObject.Find("Room2/Seesaw").transform;
        Transform brittle = GameObject.Find("Room2/Brittle").transform;
        GameObject cracks = GameObject.Find("Room2/Brittle/Cracks");

        Jump(0.98f, 0.2f);                               // onto the lift: it rises with the player, in the camera zone
        Assert.Same(lift, player.transform.parent);
        Assert.InRange(lift.position.y, 6f, 7f);
        Near(6f * 1.0296296f, view.orthographicSize, 0.15f);
        Jump(-0.5f, -0.86f, 2.5f);                       // down to the floor: the lift goes back, the view widens
        Assert.Equal("Floor", player.transform.parent.name);
        Near(new Vector3(7, 2.3f), lift.position);
        Near(wide, view.orthographicSize, 0.05f);

        Jump(0.1f, 1f);                                  // onto an end of the seesaw: it turns a quarter with the player
        Assert.Same(seesaw, player.transform.parent);
        Near(90f, Angle(seesaw), 0.5f);
        Near(new Vector3(0.3f, 6.59f), player.transform.position, 0.1f);

        Jump(0.3f, 0.95f);                               // to the ceiling, then onto the brittle ledge
        Jump(-0.95f, -0.3f, 0.5f);
        Assert.Same(brittle, player.transform.parent);
        Assert.True(cracks.activeSelf);
        EngineLoop.Run(0.8f);                            // a second after the step it breaks
        Assert.False(cracks.activeSelf);
        Assert.False(brittle.GetComponent<BoxCollider2D>().enabled);
        Assert.Equal(1, Clones("Debris"));
        Assert.Null(player.transform.parent);            // the player is knocked off
        Assert.False(player.GetComponent<Jumper>().IsGrounded());
        NoErrors();
    }

    [Fact]
    public void ControllersInARoomReachThePlayerAndTheManagers()
    {
        PlayerController player = StartGame();
        TimeScaleController slow = null;
        SpawnClosestToPlayer spawn = null;
        DramaticZoomController zoom = null;
        MapNorthAlignment north = null;
        EngineLoop.Build(() =>
        {
            slow = Obj("SlowMotion").AddComponent<TimeScaleController>();
            slow.onOnEnable = slow.offOnDisable = true;
            slow.timeScaleOn = 0.5f;
            slow.gameObject.SetActive(false);
            spawn = Obj("Bat").AddComponent<SpawnClosestToPlayer>();
            spawn.spawnPoints = new[] { Obj("Low", 5, 1).transform, Obj("High", -3, 9).transform };
            zoom = Obj("Altar", 4, 0).AddComponent<DramaticZoomController>();
            zoom.zoomInto = zoom.transform;
            zoom.zoomStyle = ScreenFXManager.DramaticZoomStyle.Interact;
            zoom.timeAfterZoom = 0.5f;
            zoom.timeAfterExecutingFunction = 0.5f;
            north = Obj("North").AddComponent<MapNorthAlignment>();
            north.transform.rotation = Quaternion.Euler(0, 0, 90);
            north.gameObject.SetActive(false);
        });
        EngineLoop.Step();
        Near(new Vector3(5, 1), spawn.transform.position);   // the point nearest the player

        slow.gameObject.SetActive(true);
        Assert.Equal(0.5f, Time.timeScale);
        slow.gameObject.SetActive(false);
        Assert.Equal(1f, Time.timeScale);

        bool done = false;
        zoom.DoFunctionDuringZoom(() => done = true);
        Assert.True(player.IsLocked());
        EngineLoop.Run(0.6f);
        Assert.True(done && player.IsLocked());
        EngineLoop.Run(0.5f);
        Assert.False(player.IsLocked());

        Jump(0f, 1f);                                    // to the ceiling: now the high point is nearer
        spawn.Spawn();
        Near(new Vector3(-3, 9), spawn.transform.position);

        north.gameObject.SetActive(true);                // the map's north is turned: aligning turns the map
        Transform map = PersistentSingleton<MapManager>.instance.map.transform;
        Rewired.InputFeed.SetButton(Action.MAP_ALIGN, true);
        EngineLoop.Run(2f);
        Near(90f, Angle(map), 1f);
        Rewired.InputFeed.SetButton(Action.MAP_ALIGN, false);
        EngineLoop.Run(2f);
        Near(0f, Angle(map), 1f);
        north.gameObject.SetActive(false);
        NoErrors();
    }
}
