/*
 * Tests three analytics paths: the Story and Death events sent to Unity Analytics, the buffer of
 * feedback infos that is saved in the slot and posted in chunks to an HTTP server, and the views
 * that tint rooms and draw arrows from the server's answers. Every test enters the Game scene
 * through EnterGame, which sets the AnalyticsManager's send flag and sizes before the game runs
 * on. The posting tests put the URL from server.Start() in the variable named by
 * ServerCommunication.serverUrlVariable, then poll with RunUntil, because the requests need real
 * time and not just frames. Dispose stops the server and clears the variable and the save name
 * before the inherited Dispose runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Threading;
using AnalyticsServer;
using Dandara.Analytics;
using Dandara.Cheat;
using Dandara.Save;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using UnityAnalytics = UnityEngine.Analytics.Analytics;

public class AnalyticsTests : ExtrasTest, IDisposable
{
    readonly StandInServer server = new StandInServer();
    AnalyticsManager analytics;

    /// <summary>Enters the game, saving into slot "Slot1", with the Game scene's analytics manager set up before it starts.</summary>
    void EnterGame(bool send, int chunk = 500, int buffer = 5000)
    {
        FileSystemManager.Init();
        // The name is set before the scene loads, so saves go to "Slot1", which the second test
        // reads back from disk.
        SaveManager.SetCurrentSaveName("Slot1");
        SceneManager.LoadScene("Game");
        // One step loads the scene so that AnalyticsManager.instance exists; its fields are set
        // before EngineLoop.Run lets 2 seconds of game pass.
        EngineLoop.Step();
        analytics = AnalyticsManager.instance;
        analytics.doesActuallySaveAndSend = send;
        // chunkOfSendablesSize is how many infos one /send carries, and sizeOfSendablesBuffer is
        // how many the buffer holds: with 2 and 5, the second test expects six feedbacks to keep
        // notes 1 to 5 and to post them as 2, 2 and 1.
        analytics.chunkOfSendablesSize = chunk;
        analytics.sizeOfSendablesBuffer = buffer;
        EngineLoop.Run(2f);
    }

    static Dictionary<string, object> Sent(string name, int index = 0)
    {
        // Gives the data of the index-th event with that name, in send order; ElementAt throws
        // when there are fewer, which fails the test.
        return UnityAnalytics.sentEvents.Where(e => e.Key == name).Select(e => e.Value).ElementAt(index);
    }

    static List<GeneralInfo> Buffer()
    {
        // A null from Get counts as an empty buffer, so tests can count it before anything is
        // buffered.
        return (List<GeneralInfo>)PersistentSingleton<SaveManager>.instance.Get("analyticsBuffer") ?? new List<GeneralInfo>();
    }

    /// <summary>Runs frames (with real time for the HTTP requests) until done or 10 s passed.</summary>
    static void RunUntil(Func<bool> done)
    {
        // 2000 rounds of 5 ms make the 10 s; a timeout returns silently, and the asserts that
        // follow report the failure.
        for (int i = 0; i < 2000 && !done(); i++)
        {
            EngineLoop.Step();
            Thread.Sleep(5);
        }
    }

    string[] SentFeedbackTexts(StandInServer.ReceivedRequest request)
    {
        using (JsonDocument body = JsonDocument.Parse(request.Body))
        {
            // Every posted body must name this device under user_info; the feedback texts come
            // back in the order of the infos array.
            Assert.Equal(SystemInfo.deviceUniqueIdentifier, body.RootElement.GetProperty("user_info").GetProperty("device_uid").GetString());
            return body.RootElement.GetProperty("infos").EnumerateArray().Select(i => i.GetProperty("feedback_info").GetProperty("feedback_text").GetString()).ToArray();
        }
    }

    [Fact]
    public void StoryAndDeathEventsGoToUnityAnalyticsWithTheirData()
    {
        // With sending off, nothing is saved or posted, but events still reach
        // UnityAnalytics.sentEvents.
        EnterGame(false);
        PlayerController player = PersistentSingleton<GameManager>.instance.GetPlayer();
        PersistentSingleton<StoryManager>.instance.UnlockEvent(StoryEvent.HUD_Unlock);
        Dictionary<string, object> story = Sent("Story");
        Assert.Equal("HUD_Unlock", story["id"]);
        Assert.Equal(1, story["level"]);
        Assert.Equal((float)player.Health.GetCurrentHealth(), story["life"]);
        Assert.Equal(Application.version, story["version"]);

        PowerupManager powerups = PersistentSingleton<PowerupManager>.instance;
        powerups.TryUnlockWithoutShow(powerups.GetPowerup(StoryEvent.PU_Health));
        powerups.TryUnlockWithoutShow(powerups.GetPowerup(StoryEvent.PU_Health));
        // Unlocking the same powerup twice still sends two Story events, and level goes from 1
        // after HUD_Unlock to 3 after the second PU_Health.
        Assert.Equal(new[] { "HUD_Unlock", "PU_Health", "PU_Health" }, UnityAnalytics.sentEvents.Where(e => e.Key == "Story").Select(e => e.Value["id"]));
        Assert.Equal(3, Sent("Story", 2)["level"]);

        // The position is read before the killing blow; the Death event must carry this x.
        float x = player.transform.position.x;
        player.Health.Change(9999, HealthEffectType.InstantDeath);
        Dictionary<string, object> death = Sent("Death");
        Assert.Equal("Room1", death["room"]);
        Assert.Equal(3, death["level"]);
        Assert.Equal(x, (float)death["posX"]);
        // The time is compared to one decimal place only.
        Assert.Equal(PersistentSingleton<GameManager>.instance.GetCurrentTimePlayedFloat(), (float)death["seconds"], 1);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void BufferedInfosAreSavedInTheSlotAndPostedInChunks()
    {
        // The variable is read at post time: the third test changes it after entering, and the
        // next post no longer reaches the server.
        Environment.SetEnvironmentVariable(ServerCommunication.serverUrlVariable, server.Start());
        EnterGame(true, 2, 5);
#pragma warning disable CS0618
        for (int i = 1; i <= 6; i++)
        {
            analytics.PrepareToSendFeedbackLater(FeedbackType.TooHard, "note " + i);
        }
#pragma warning restore CS0618
        Assert.Equal(5, Buffer().Count);
        PersistentSingleton<SaveManager>.instance.Save();
        List<GeneralInfo> saved = (List<GeneralInfo>)FileSystemManager.LoadSaveState("Slot1").savedObjects["analyticsBuffer"];
        Assert.Equal(5, saved.Count);
        // The last kept info has feedback_number 5, so the sixth feedback was the one dropped when
        // the buffer was full.
        Assert.Contains("\"feedback_number\":5", saved[4].toJSON());

        analytics.PostAllSendables();
        RunUntil(() => Buffer().Count == 0 && server.Requests.Count == 6);
        List<StandInServer.ReceivedRequest> requests = server.Requests;
        // Each chunk is a /test followed by a /send: 5 infos in chunks of 2 make three pairs, 6
        // requests in all.
        Assert.Equal(new[] { "/test", "/send", "/test", "/send", "/test", "/send" }, requests.Select(r => r.Path));
        Assert.Equal(new[] { "note 1,note 2", "note 3,note 4", "note 5" }, requests.Where(r => r.Path == "/send").Select(r => string.Join(",", SentFeedbackTexts(r))));
        Assert.Empty(Buffer());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void NothingIsBufferedInCheatModeAndAFailedPostKeepsTheBuffer()
    {
        Environment.SetEnvironmentVariable(ServerCommunication.serverUrlVariable, server.Start());
        EnterGame(true, 2);
#pragma warning disable CS0618
        // In cheat mode nothing enters the buffer; it is switched off again before the real
        // feedbacks.
        CheatMode.IsInCheatMode = true;
        analytics.PrepareToSendFeedbackLater(FeedbackType.Bug, "cheating");
        Assert.Empty(Buffer());
        CheatMode.IsInCheatMode = false;
        analytics.PrepareToSendFeedbackLater(FeedbackType.Bug, "one");
        analytics.PrepareToSendFeedbackLater(FeedbackType.Liked, "two");
        analytics.PrepareToSendFeedbackLater(FeedbackType.Liked, "three");
#pragma warning restore CS0618

        // The failed first request stops the post; the extra half second shows that no further
        // request follows and that all 3 infos stay buffered.
        server.FailWith = "database down";
        analytics.PostAllSendables();
        RunUntil(() => server.Requests.Count == 1);
        EngineLoop.Run(0.5f);
        Assert.Single(server.Requests);
        Assert.Equal(3, Buffer().Count);

        server.FailWith = null;
        // With an unusable URL no request goes out at all, the buffer is kept, and no error may be
        // recorded.
        Environment.SetEnvironmentVariable(ServerCommunication.serverUrlVariable, "not a url");
        analytics.PostAllSendables();
        EngineLoop.Run(0.5f);
        Assert.Single(server.Requests);
        Assert.Equal(3, Buffer().Count);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ViewsTintRoomsAndDrawArrowsFromTheServersAnswersAndFiltersAreJson()
    {
        EnterGame(false);
        Map map = PersistentSingleton<MapManager>.instance.map;
        // On this 0 (red) to 10 (white) scale, the expected tints put green and blue at 0.4 for a
        // health loss of 4 and at 0.25 for one of 2.5.
        ViewOptions options = new ViewOptions { roomViewStyle = AnalyticsRoomView.RoomViewStyle.HealthLost, roomRedValue = 0f, roomWhiteValue = 10f };
        AnalyticsViewManager panel = Make<AnalyticsViewManager>("AnalyticsViewManager");
        AnalyticsRoomView room = Scenes.UI<Image>(null, "RoomView").gameObject.AddComponent<AnalyticsRoomView>();
        room.SetRoom("Room2", map, options);
        room.SetRoomInfo(new RoomInfoReturn { room = "Room2", avg_health_diff = "4", avg_money_diff = "20" });
        // The room view moves under the map, at Room2's position in the map's local space.
        Assert.Same(map.transform, room.transform.parent);
        Assert.Equal(map.transform.InverseTransformPoint(map.GetRelatedMapRoom("Room2").transform.position), room.transform.localPosition);
        Assert.Equal(new Color(1f, 0.4f, 0.4f), room.GetComponent<Image>().color);

        AnalyticsTransitionView arrow = Scenes.UI<Image>(null, "Arrow").gameObject.AddComponent<AnalyticsTransitionView>();
        GeneralInfoReturn totals = new GeneralInfoReturn { user_count = "120" };
        arrow.SetTransitionInfo(new TransitionInfoReturn { pre_room = "Room1", pos_room = "Room2", user_count = "30", avg_health = "1.5" }, totals, map);
        RectTransform rect = (RectTransform)arrow.transform;
        Vector3 from = map.transform.InverseTransformPoint(map.GetRelatedMapRoom("Room1").transform.position);
        Vector3 to = map.transform.InverseTransformPoint(map.GetRelatedMapRoom("Room2").transform.position);
        // The arrow starts 3.125 units to the left of the Room1-to-Room2 line and ends at Room2
        // itself, so its length is the distance from that start to `to`; the expected height 0.25
        // equals 30 of the 120 users.
        Vector3 side = (Quaternion.Euler(0, 0, 90) * (to - from)).normalized * 3.125f;
        Assert.Equal(from + side, rect.localPosition);
        Assert.Equal((to - from - side).magnitude, rect.sizeDelta.x, 3);
        Assert.Equal(0.25f, rect.sizeDelta.y, 4);
        Assert.Equal(new Color(1f, 0.5f, 0.5f), arrow.GetComponent<Image>().color);
        Assert.Equal("Room1 -> Room2", arrow.name);
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");   // comma decimals here; the server's stay dots
        try
        {
            // The colours must match the ones above, so "2.5" has to be read as two and a half,
            // not as 25.
            room.SetRoomInfo(new RoomInfoReturn { room = "Room2", avg_health_diff = "2.5" });
            Assert.Equal(new Color(1f, 0.25f, 0.25f), room.GetComponent<Image>().color);
            arrow.SetTransitionInfo(new TransitionInfoReturn { pre_room = "Room1", pos_room = "Room2", user_count = "30", avg_health = "1.5" }, totals, map);
            Assert.Equal(new Color(1f, 0.5f, 0.5f), arrow.GetComponent<Image>().color);
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }

        AnalyticsTransitionView quit = Scenes.UI<Image>(null, "Quit").gameObject.AddComponent<AnalyticsTransitionView>();
        quit.SetTransitionInfo(new TransitionInfoReturn { pre_room = "Room1", pos_room = "quit", user_count = "60", avg_health = "3" }, totals, map);
        // An arrow to "quit" has no room to reach: it gets length 100 and a z angle of −90,
        // pointing down; DeltaAngle maps the 270 that localEulerAngles reports to −90.
        Assert.Equal(100f, ((RectTransform)quit.transform).sizeDelta.x, 3);
        Assert.Equal(-90f, Mathf.DeltaAngle(0f, quit.transform.localEulerAngles.z), 3);

        EventSystem.Click(room.gameObject);
        quit.OnPointerEnter(new PointerEventData(EventSystem.current));
        // One step lets the GUI draw, and GUILayout.lastLabels keeps its labels: the clicked
        // room's info and the hovered transition's info must both show.
        EngineLoop.Step();
        Assert.Contains("Room info: Room2", GUILayout.lastLabels);
        Assert.Contains("Transition info", GUILayout.lastLabels);
        // Filter fields left unset serialize as "*".
        Assert.Equal("{\"pre_room\":\"Room1\",\"pos_room\":\"*\"}", new TransitionFilter { pre_room = "Room1" }.toJSON());
        Assert.Contains("\"room_achieved\":\"*\"", new UserFilter().toJSON());
        Assert.Contains("\"app_version\":\"1.0\"", new PlayFilter { app_version = "1.0" }.toJSON());
        Assert.Empty(EngineLoop.Errors);
    }

    void IDisposable.Dispose()
    {
        server.Stop();
        // Clears what the tests set, so the next test starts with no server URL and no slot name.
        Environment.SetEnvironmentVariable(ServerCommunication.serverUrlVariable, null);
        SaveManager.SetCurrentSaveName(string.Empty);
        Dispose();
    }
}
