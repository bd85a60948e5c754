/*
 * Drives the boot scenes through the frame loop. Loading build index 0 and stepping twice checks
 * the settings the splash applies. Clicking the launch button, loading InitGame and stepping until
 * the Game scene exists checks the loading bar and text. Calling Start by hand then drives the
 * fade-out and the self-unload.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class BootTests : GameTest
{
    [Fact]
    public void SplashAppliesTheBootSettings()
    {
        // Logging is turned on first, so the last assertion can only pass if the splash itself
        // turns it off.
        Debug.unityLogger.logEnabled = true;
        SceneManager.LoadScene(0);
        EngineLoop.Step();
        EngineLoop.Step();

        Assert.Equal("Splash", SceneManager.GetActiveScene().name);
        Assert.Equal(60, Application.targetFrameRate);
        Assert.False(Debug.unityLogger.logEnabled);
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
    }

    [Fact]
    public void LaunchLoadsTheNextSceneAndLoadingFillsTheBarThenUnloadsItself()
    {
        SceneManager.LoadScene(0);
        EngineLoop.Step();
        Click("Canvas/LaunchButton");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);

        // Subscribed only after the launch click, so the list records just the loads that follow,
        // expected to be InitGame and then Game.
        var loads = new System.Collections.Generic.List<string>();
        SceneManager.sceneLoaded += (scene, mode) => loads.Add(scene.name);
        SceneManager.LoadScene("InitGame");
        EngineLoop.Step();
        Assert.Equal("InitGame", SceneManager.GetActiveScene().name);
        Image bar = GameConsole.FindPath("Canvas/LoadingBar").GetComponent<Image>();
        Text text = GameConsole.FindPath("Canvas/LoadingText").GetComponent<Text>();
        LaunchGame launch = Object.FindObjectOfType<LaunchGame>();
        float highestBeforeActivation = 0f;
        // Capped at 600 steps, so a load that never starts fails the assertions instead of
        // hanging. Before Game appears, the highest fill seen must stay at or under
        // barFillBeforeLoad, give or take 1e-4 for float rounding.
        for (int i = 0; i < 600 && SceneManager.GetSceneByName("Game").IsValid() == false; i++)
        {
            highestBeforeActivation = Mathf.Max(highestBeforeActivation, bar.fillAmount);
            EngineLoop.Step();
        }
        Assert.Equal("Starting", text.text);
        Assert.True(highestBeforeActivation <= launch.barFillBeforeLoad + 1e-4f);

        // Start is called by hand to go on to the next phase. Alpha and fill are read before each
        // step, so they keep the last values seen before InitGame unloaded.
        launch.Start();
        CanvasGroup canvas = GameConsole.FindPath("Canvas").GetComponent<CanvasGroup>();
        float alpha = 1f, fill = 0f;
        for (int i = 0; i < 300 && SceneManager.GetSceneByName("InitGame").isLoaded; i++)
        {
            alpha = canvas.alpha;
            fill = bar.fillAmount;
            EngineLoop.Step();
        }
        Assert.Equal(1f, fill);
        Assert.Equal(0f, alpha);                                    // faded out, then unloaded by LaunchGame itself
        Assert.Equal(new[] { "InitGame", "Game" }, loads);          // not yet the saved room
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        Assert.Empty(EngineLoop.Errors);
    }
}
