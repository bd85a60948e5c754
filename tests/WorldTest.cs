using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

/// <summary>
/// Building blocks of the world tests: plain objects placed as a scene places them, prefabs kept
/// under an inactive holder, event counters.
/// </summary>
public abstract class WorldTest : GameTest
{
    protected const int GroundLayer = 8;

    protected static GameObject Obj(string name, float x = 0f, float y = 0f, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.position = new Vector3(x, y, 0f);
        return go;
    }

    /// <summary>A solid box on the ground layer (what platforms and walls are made of).</summary>
    protected static BoxCollider2D Box(GameObject go, float width, float height, int layer = GroundLayer)
    {
        go.layer = layer;
        BoxCollider2D box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        return box;
    }

    /// <summary>An object under an inactive holder, so it never runs: Instantiate copies it.</summary>
    protected GameObject Prefab(string name)
    {
        if (prefabs == null)
        {
            prefabs = new GameObject("Prefabs");
            prefabs.SetActive(false);
        }
        return Obj(name, 0f, 0f, prefabs.transform);
    }

    GameObject prefabs;

    /// <summary>A walker that falls on the ground layer below it and stays.</summary>
    protected static Walker Rider(string name, float x, float y)
    {
        GameObject go = Obj(name, x, y);
        Walker w = go.AddComponent<Walker>();
        Scenes.Set(w, "_platformLayers", (LayerMask)(1 << GroundLayer));
        return w;
    }

    protected static int[] Counter(UnityEvent evt)
    {
        int[] count = { 0 };
        evt.AddListener(() => count[0]++);
        return count;
    }

    protected static Sprite[] Sprites(int n)
    {
        return Enumerable.Range(0, n).Select(i => new Sprite("frame" + i)).ToArray();
    }

    protected static int Clones(string name)
    {
        return Object.FindObjectsOfType<Transform>().Count(t => t.name == name + "(Clone)");
    }

    protected static void Near(Vector3 expected, Vector3 actual, float tolerance = 0.02f)
    {
        Assert.True((expected - actual).magnitude <= tolerance, "expected " + expected + " got " + actual);
    }

    protected static void Near(float expected, float actual, float tolerance = 0.02f)
    {
        Assert.True(Mathf.Abs(expected - actual) <= tolerance, "expected " + expected + " got " + actual);
    }

    protected static float Angle(Transform t)
    {
        return Mathf.DeltaAngle(0f, t.eulerAngles.z);
    }

    protected static void NoErrors()
    {
        Assert.True(EngineLoop.Errors.Count == 0, string.Join("\n", EngineLoop.Errors.Select(e => e.ToString())));
    }
}
