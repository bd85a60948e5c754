using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// The stand-in host's device and screen: typed commands in, a plain text view of the game out.
/// </summary>
public class GameConsole
{
    readonly TextWriter output;

    public GameConsole(TextWriter output)
    {
        this.output = output;
    }

    /// <summary>Runs one command; false when the program should end.</summary>
    public bool Execute(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return true;
        string arg = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            case "wait":
                EngineLoop.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                break;
            case "click":
                GameObject go = FindPath(arg);
                if (go == null) output.WriteLine("no active object at " + arg);
                else
                {
                    EventSystem.Click(go);
                    EngineLoop.Step();
                }
                break;
            case "show":
                output.Write(Show());
                break;
            case "quit":
                return false;
            default:
                output.WriteLine("unknown command: " + words[0]);
                break;
        }
        return !Application.isQuitRequested;
    }

    public void Quit()
    {
        foreach (GameObject go in Object.FindObjectsOfType<Transform>().Select(t => t.gameObject))
            go.SendMessage("OnApplicationQuit", null, SendMessageOptions.DontRequireReceiver);
        output.WriteLine("bye");
    }

    /// <summary>An active object by its path from a scene root, e.g. Canvas/LaunchButton.</summary>
    public static GameObject FindPath(string path)
    {
        return Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => Path(g) == path.Trim('/'));
    }

    static string Path(GameObject go)
    {
        string p = go.name;
        for (Transform t = go.transform.parent; t != null; t = t.parent) p = t.name + "/" + p;
        return p;
    }

    public static string Show()
    {
        var sb = new StringBuilder();
        sb.Append("scenes:");
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            Scene s = SceneManager.GetSceneAt(i);
            sb.Append(" " + s.name + (s == SceneManager.GetActiveScene() ? "(active)" : ""));
        }
        sb.AppendLine();
        sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "app: time={0:0.00}s timeScale={1} targetFrameRate={2} logEnabled={3} sleepTimeout={4}",
            Time.time, Time.timeScale, Application.targetFrameRate, Debug.unityLogger.logEnabled, Screen.sleepTimeout));
        foreach (string url in Application.openedURLs) sb.AppendLine("opened url: " + url);
        foreach (Transform t in Object.FindObjectsOfType<Transform>())
        {
            GameObject go = t.gameObject;
            sb.Append(string.Format(CultureInfo.InvariantCulture, "  {0} ({1:0.##},{2:0.##})", Path(go), t.position.x, t.position.y));
            Text text = go.GetComponent<Text>();
            if (text != null && text.enabled) sb.Append(" text=\"" + text.text + "\"");
            Image image = go.GetComponent<Image>();
            if (image != null && image.fillAmount < 1f) sb.Append(string.Format(CultureInfo.InvariantCulture, " fill={0:0.00}", image.fillAmount));
            CanvasGroup group = go.GetComponent<CanvasGroup>();
            if (group != null) sb.Append(string.Format(CultureInfo.InvariantCulture, " alpha={0:0.00}", group.alpha));
            sb.AppendLine();
        }
        return sb.ToString();
    }
}
