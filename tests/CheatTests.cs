/*
 * Exercises the cheat features. These are the action sequence that turns cheat mode on, then adds
 * buffs in stages and picks a room; the credit stars pressed in order; the components that swap
 * objects and scripts on cheat mode or on a key combination; and the on-screen and text log
 * helpers. Input goes through button and key feeds, one frame at a time, and shown objects are
 * found by path. Dispose resets the static logo flag set by the menu test, then runs the base
 * cleanup.
 */
using System;
using System.Collections.Generic;
using Dandara.Cheat;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class CheatTests : ExtrasTest, IDisposable
{
    const int Up = RewiredConsts.Action.CHEAT_UP, Down = RewiredConsts.Action.CHEAT_DOWN;
    const int Left = RewiredConsts.Action.CHEAT_LEFT, Right = RewiredConsts.Action.CHEAT_RIGHT;

    /// <summary>
    /// Each action is held for one step and released for another, so it is seen as a separate down
    /// and up. Actions given in one call are pressed in the order given.
    /// </summary>
    static void Press(params int[] actions)
    {
        foreach (int action in actions)
        {
            Rewired.InputFeed.SetButton(action, true);
            EngineLoop.Step();
            Rewired.InputFeed.SetButton(action, false);
            EngineLoop.Step();
        }
    }

    /// <summary>
    /// A path lookup that returns non-null counts as the object being shown.
    /// </summary>
    static bool Shown(string path)
    {
        return GameConsole.FindPath(path) != null;
    }

    [Fact]
    public void CheatActionsTurnCheatModeOnThenBuffInStagesAndPickARoom()
    {
        SceneManager.LoadScene("Game");
        EngineLoop.Run(2f);
        PlayerController player = PersistentSingleton<GameManager>.instance.GetPlayer();
        StoryManager story = PersistentSingleton<StoryManager>.instance;
        PowerupManager powerups = PersistentSingleton<PowerupManager>.instance;

        // Ten presses of the sequence still leave cheat mode off. Only the eleventh, Right,
        // completes it, stores 1 under the CheatMode preference and shows the marker.
        Press(Up, Up, Down, Up, Up, Down, Down, Left, Right, Left);
        Assert.False(CheatMode.IsInCheatMode);
        Assert.False(Shown("Cheats/CheatMode"));
        Press(Right);
        Assert.True(CheatMode.IsInCheatMode);
        Assert.Equal(1, PlayerPrefs.GetInt("CheatMode"));
        Assert.True(Shown("Cheats/CheatMode"));

        // Health is changed first, so the fourth Up can be seen to bring current health back up to
        // the maximum.
        player.Health.Change(1);
        // In cheat mode each Up adds a stage: invincibility, then the HUD unlock without the
        // stones, then both stones, then one more health powerup together with full health.
        Press(Up);
        Assert.True(player.Health.IsInvincibleForever());
        Press(Up);
        Assert.True(story.GetEvent(StoryEvent.HUD_Unlock));
        Assert.False(story.GetEvent(StoryEvent.PU_Stone_Dreams));
        Press(Up);
        Assert.True(story.GetEvent(StoryEvent.PU_Stone_Dreams) && story.GetEvent(StoryEvent.PU_Stone_Creation));
        int health = powerups.GetPowerupAmount(StoryEvent.PU_Health);
        Press(Up);
        Assert.Equal(health + 1, powerups.GetPowerupAmount(StoryEvent.PU_Health));
        Assert.Equal(player.Health.GetMaxHealth(), player.Health.GetCurrentHealth());

        // Down takes the stages back off. The first ends invincibility; the second leaves cheat
        // mode and hides its marker.
        Press(Down);
        Assert.False(player.Health.IsInvincibleForever());
        Press(Down);
        Assert.False(CheatMode.IsInCheatMode);
        Assert.False(Shown("Cheats/CheatMode"));

        // A second sequence opens the room picker on the Flag hall entry. Up confirms it and hides
        // the picker, and after five seconds Room2 is expected to be the active scene.
        Press(Up, Up, Down, Down, Left, Right, Left, Right, Right);
        Assert.Equal("Village - Flag hall", GameConsole.FindPath("Cheats/RoomToGo").GetComponent<Text>().text);
        Press(Up);
        Assert.False(Shown("Cheats/RoomToGo"));
        EngineLoop.Run(5f);
        Assert.Equal("Room2", SceneManager.GetActiveScene().name);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void MenuStarsInOrderToggleCheatModeAndAWrongStarTurnsItOff()
    {
        // Set so the menu skips its logos. Dispose sets it back, so later tests see it false.
        MainMenuManager.HAS_SHOWN_LOGOS = true;
        SceneManager.LoadScene(0);
        EngineLoop.Step();
        Click("Canvas/LaunchButton");
        EngineLoop.Run(1.6f);
        Click("Canvas/Title/CreditsButton");
        EngineLoop.Run(0.5f);
        Action<string> star = name => Click("Canvas/Credits/Stars/Star" + name);

        // A, B, A leaves cheat mode off and C completes the order. A then C while cheat mode is on
        // turns it off. The full order pressed twice in a row ends off, because the second run
        // toggles it back.
        star("A");
        star("B");
        star("A");
        Assert.False(Shown("Canvas/Credits/Stars/CheatMode"));
        star("C");
        Assert.True(CheatMode.IsInCheatMode);
        Assert.True(Shown("Canvas/Credits/Stars/CheatMode"));
        star("A");
        star("C");
        Assert.False(CheatMode.IsInCheatMode);
        Assert.False(Shown("Canvas/Credits/Stars/CheatMode"));
        foreach (string name in new[] { "A", "B", "A", "C", "A", "B", "A", "C" })
        {
            star(name);
        }
        Assert.False(CheatMode.IsInCheatMode);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void CheatModeSwapsScriptsAndKeyboardCheatsToggleAndRemember()
    {
        Managers();
        List<string> changes = new List<string>();
        // Records the value passed and the static flag at call time, as passed/current. The single
        // entry True/False shows that the event fires before the flag changes, and only once for
        // two identical sets.
        CheatMode.DelOnCheatModeChange listener = on => changes.Add(on + "/" + CheatMode.IsInCheatMode);
        CheatMode.OnCheatModeChange += listener;
        // The listener is removed in finally, so a failed assertion cannot leave it on the static
        // event for later tests.
        try
        {
            OnlyEnabledInCheatMode only = null;
            EngineLoop.Build(() =>
            {
                only = Make<OnlyEnabledInCheatMode>("Only");
                only.enabledOnCheatMode.objects = new[] { new GameObject("CheatPanel") };
                only.scriptsDisabledOnCheatMode = new Behaviour[] { Make<Log>("NormalOnly") };
            });
            Assert.True(only.scriptsDisabledOnCheatMode[0].enabled);
            CheatMode.IsInCheatMode = true;
            CheatMode.IsInCheatMode = true;
            Assert.False(only.scriptsDisabledOnCheatMode[0].enabled);
            Assert.True(only.enabledOnCheatMode.objects[0].activeSelf);
            Assert.Equal(new[] { "True/False" }, changes);
        }
        finally
        {
            CheatMode.OnCheatModeChange -= listener;
        }

        GameObject overlay = new GameObject("Overlay");
        KeyboardCheat cheat = null;
        // Wrapped so the same cheat can be rebuilt after the first one is destroyed. The rebuilt
        // one turns the overlay on with no key held, which shows the toggle was remembered under
        // KeyboardCheatF5.
        Func<KeyboardCheat> build = () =>
        {
            EngineLoop.Build(() =>
            {
                cheat = Make<KeyboardCheat>("KeyboardCheat");
                cheat.key = KeyCode.F5;
                cheat.pressingCtrl = true;
                cheat.enabledWhenPressed.objects = new[] { overlay };
            });
            return cheat;
        };
        build();
        Assert.False(overlay.activeSelf);
        // F5 alone does nothing because pressingCtrl is set. With right Control held as well, the
        // overlay turns on and 1 is stored.
        KeyboardFeed.Set(KeyCode.F5, true);
        EngineLoop.Step();
        KeyboardFeed.Set(KeyCode.F5, false);
        Assert.False(overlay.activeSelf);
        KeyboardFeed.Set(KeyCode.RightControl, true);
        KeyboardFeed.Set(KeyCode.F5, true);
        EngineLoop.Step();
        Assert.True(overlay.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("KeyboardCheatF5"));
        UnityEngine.Object.Destroy(cheat.gameObject);
        // Switched off by hand, so only the rebuilt cheat can turn it back on.
        overlay.SetActive(false);
        build();
        Assert.True(overlay.activeSelf);
    }

    [Fact]
    public void DebugHelpersShowAndWriteTheLog()
    {
        DebugLogOnScreen screen = null;
        Log warn = null;
        EngineLoop.Build(() =>
        {
            screen = Make<DebugLogOnScreen>("LogOnScreen");
            // At most three entries are kept and only errors carry a stack trace. That is why the
            // text before the error entry holds this test's method name.
            screen.maxCount = 3;
            screen.toShowStackTrace = new[] { LogType.Error };
            warn = Make<Log>("Warn");
            warn.logType = Log.LogType.Warning;
            warn.toLog = "careful";
            warn.logOnEnable = true;
        });
        // The shown text lists the newest entry first: error two, then log one, then the warning
        // written on enable. No error entry for careful appears.
        warn.logType = Log.LogType.Error;
        warn.WriteLog();
        Debug.Log("one");
        Debug.LogError("two");
        EngineLoop.Step();
        string shown = GUILayout.lastLabels[0];
        Assert.StartsWith("\n", shown);
        Assert.True(shown.IndexOf("[Error] : two") < shown.IndexOf("[Log] : one"));
        Assert.True(shown.IndexOf("[Log] : one") < shown.IndexOf("[Warning] : careful"));
        Assert.Contains("DebugHelpersShowAndWriteTheLog", shown.Substring(0, shown.IndexOf("[Error] : two")));
        Assert.DoesNotContain("[Error] : careful", shown);
        // Two more logs go past the limit of three. Log one drops out, while error two stays among
        // the three shown.
        Debug.Log("three");
        Debug.Log("four");
        EngineLoop.Step();
        Assert.Contains("[Error] : two", GUILayout.lastLabels[0]);
        Assert.DoesNotContain("[Log] : one", GUILayout.lastLabels[0]);
        screen.enabled = false;

        // The text keeps at most twelve characters. Its first character is skipped in the first
        // comparison, and after a ten-letter log the test expects a 2 and a newline before that
        // log.
        DebugText text = Scenes.Label(Scenes.Canvas("Canvas"), "Debug", "").gameObject.AddComponent<DebugText>();
        text.maxCharacters = 12;
        DebugText.StaticLog("hello");
        DebugText.StaticLogFormat("n={0}", 42);
        Assert.Equal("hello\nn=42", text.GetComponent<Text>().text.Substring(1));
        text.Log("abcdefghij");
        Assert.Equal("2\nabcdefghij", text.GetComponent<Text>().text);
    }

    /// <summary>
    /// Explicit interface implementation, so the menu flag is reset before the base Dispose runs,
    /// after every test in the class.
    /// </summary>
    void IDisposable.Dispose()
    {
        MainMenuManager.HAS_SHOWN_LOGOS = false;
        Dispose();
    }
}
