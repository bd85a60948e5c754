using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Base of the glossary, input, rumble, analytics and cheat tests: builds pieces the way a scene holds them.
/// </summary>
public abstract class ExtrasTest : GameTest
{
    protected static T Make<T>(string name, Transform parent = null) where T : Component
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        return go.AddComponent<T>();
    }

    /// <summary>The persistent managers the extras lean on (preferences, save, story, powerups), as a scene load makes them.</summary>
    protected static PowerupManager Managers(params Powerup[] powerups)
    {
        PowerupManager manager = null;
        EngineLoop.Build(() =>
        {
            Transform canvas = Scenes.Canvas("ManagersCanvas");
            new GameObject("PlayerPrefsManager").AddComponent<PlayerPrefsManager>().icon = Scenes.UI<Image>(canvas, "PrefsIcon");
            new GameObject("SaveManager").AddComponent<SaveManager>().icon = Scenes.UI<Image>(canvas, "SaveIcon");
            new GameObject("StoryManager").AddComponent<StoryManager>();
            manager = new GameObject("PowerupManager").AddComponent<PowerupManager>();
            manager.powerups.AddRange(powerups);
        });
        return manager;
    }
}

public class MiscTests : WorldTest
{
    [Fact]
    public void CountByIDCountsAnInactiveObjectOnlyOnceItIsEnabled()
    {
        GameObject spark = null;
        EngineLoop.Build(() => spark = Prefab("Spark"));
        CountByID.CountThisObject(spark, "MiscTests.Spark");     // pooled, not yet active
        Assert.Equal(0, CountByID.QuantityOfObjects("MiscTests.Spark"));
        spark.transform.parent.gameObject.SetActive(true);
        Assert.Equal(1, CountByID.QuantityOfObjects("MiscTests.Spark"));
        spark.SetActive(false);
        Assert.Equal(0, CountByID.QuantityOfObjects("MiscTests.Spark"));
        NoErrors();
    }
}
