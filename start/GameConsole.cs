/*
 * Turns typed command lines into input for the running game and reports a plain text snapshot of
 * its state. Execute splits a line into a command word and the rest, and Run dispatches it: most
 * commands set an input through Rewired.InputFeed, KeyboardFeed or EventSystem.Click, then advance
 * the engine with EngineLoop.Step or Run, so the game has reacted before the next command is read.
 * Objects are addressed by hierarchy path, which Path builds and FindPath matches, and Show turns
 * the scenes, app settings, player, camera, pad, analytics, GUI labels and every Transform into
 * text. The only state is the writer given to the constructor.
 */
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
    /// <summary>
    /// Receives every reply, error message and snapshot; set once in the constructor.
    /// </summary>
    readonly TextWriter output;

    public GameConsole(TextWriter output)
    {
        this.output = output;
    }

    /// <summary>Runs one command; false when the program should end.</summary>
    public bool Execute(string line)
    {
        // A count of 2 keeps everything after the first word as one argument, so "axis MoveX 0.5"
        // yields "axis" and "MoveX 0.5"; the remainder is trimmed again below.
        string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
        // A blank or all-space line does nothing and keeps the program running.
        if (words.Length == 0) return true;
        string arg = words.Length > 1 ? words[1].Trim() : "";
        // Only argument, format and index errors are caught: a bad number, an unknown key or
        // action, or a missing axis value prints its message and the loop goes on, while any other
        // exception propagates.
        try
        {
            return Run(words[0], arg, words);
        }
        catch (Exception ex) when (ex is ArgumentException || ex is FormatException || ex is IndexOutOfRangeException)
        {
            output.WriteLine(ex.Message);
            return true;
        }
    }

    /// <summary>
    /// The whole word array is passed so that hold and release, which share a case, can tell which
    /// one was typed.
    /// </summary>
    bool Run(string command, string arg, string[] words)
    {
        switch (command)
        {
            case "wait":
                // The number is parsed with the invariant culture, so "0.5" is read with a dot on
                // every machine.
                EngineLoop.Run(float.Parse(arg, CultureInfo.InvariantCulture));
                break;
            case "click":
                GameObject go = FindPath(arg);
                if (go == null) output.WriteLine("no active object at " + arg);
                else
                {
                    // Only the first active match of the path is clicked, and one Step lets its
                    // handlers run before the next command.
                    EventSystem.Click(go);
                    EngineLoop.Step();
                }
                break;
            case "press":
                // The button stays down for one step and up for the next, so the game sees both a
                // press and a release.
                Rewired.InputFeed.SetButton(ActionId(arg), true);
                EngineLoop.Step();
                Rewired.InputFeed.SetButton(ActionId(arg), false);
                EngineLoop.Step();
                break;
            case "hold":
            case "release":
                // The button keeps the state set here through later commands until the opposite
                // command arrives.
                Rewired.InputFeed.SetButton(ActionId(arg), words[0] == "hold");
                EngineLoop.Step();
                break;
            case "axis":
                // Expects "ACTION VALUE": "MoveX" alone throws IndexOutOfRangeException, and
                // "MoveX  0.5" with two spaces gives an empty value and a FormatException; Execute
                // reports both.
                string[] av = arg.Split(' ');
                Rewired.InputFeed.SetAxis(ActionId(av[0]), float.Parse(av[1], CultureInfo.InvariantCulture));
                EngineLoop.Step();
                break;
            case "key":
                // Key names match KeyCode case-insensitively, so "space" gives KeyCode.Space; an
                // unknown name throws ArgumentException, which Execute reports.
                KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), arg, true);
                KeyboardFeed.Set(key, true);
                EngineLoop.Step();
                KeyboardFeed.Set(key, false);
                EngineLoop.Step();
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
        // Besides "quit", any command that leads the game to request a quit also ends the loop.
        return !Application.isQuitRequested;
    }

    /// <summary>A Rewired action by id or by its name in the game's RewiredConsts.Action.</summary>
    public static int ActionId(string nameOrId)
    {
        int id;
        // A numeric argument is used as the id directly and skips the name lookup.
        if (int.TryParse(nameOrId, out id)) return id;
        // Names are matched against the public fields of RewiredConsts.Action, ignoring case; the
        // first match wins.
        var field = typeof(RewiredConsts.Action).GetFields().FirstOrDefault(f => string.Equals(f.Name, nameOrId, StringComparison.OrdinalIgnoreCase));
        if (field == null) throw new ArgumentException("no action " + nameOrId);
        return (int)field.GetValue(null);
    }

    public void Quit()
    {
        // DontRequireReceiver lets objects without an OnApplicationQuit handler pass silently.
        foreach (GameObject go in Object.FindObjectsOfType<Transform>().Select(t => t.gameObject))
            go.SendMessage("OnApplicationQuit", null, SendMessageOptions.DontRequireReceiver);
        output.WriteLine("bye");
    }

    /// <summary>An active object by its path from a scene root, e.g. Canvas/LaunchButton; PATH#2 is the second of that path.</summary>
    public static GameObject FindPath(string path)
    {
        string[] parts = path.Split('#');
        // "Canvas/LaunchButton#2" gives parts "Canvas/LaunchButton" and "2", so the first match is
        // skipped; "x#" with no number throws FormatException, which Execute reports.
        int nth = parts.Length > 1 ? int.Parse(parts[1]) : 1;
        // Slashes are trimmed from both ends, so "/Canvas/LaunchButton/" matches too; matches are
        // counted in the order FindObjectsOfType returns them.
        return Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).Where(g => Path(g) == parts[0].Trim('/')).Skip(nth - 1).FirstOrDefault();
    }

    static string Path(GameObject go)
    {
        string p = go.name;
        // Each parent's name is prepended up to the scene root, so a Text under Panel under Canvas
        // gives "Canvas/Panel/Text".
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
            // The scene equal to the active one is marked "(active)".
            sb.Append(" " + s.name + (s == SceneManager.GetActiveScene() ? "(active)" : ""));
        }
        sb.AppendLine();
        sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "app: time={0:0.00}s timeScale={1} targetFrameRate={2} logEnabled={3} sleepTimeout={4}",
            Time.time, Time.timeScale, Application.targetFrameRate, Debug.unityLogger.logEnabled, Screen.sleepTimeout));
        foreach (string url in Application.openedURLs) sb.AppendLine("opened url: " + url);
        PlayerController player = Object.FindObjectOfType<PlayerController>();
        // The player line needs the player and both its Health and Gun, so the snapshot still
        // works when no player exists.
        if (player != null && player.Health != null && player.Gun != null)
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "player: health={0}/{1} ammo={2:0.##}/{3:0.##} money={4} locked={5}",
                player.Health.GetCurrentHealth(), player.Health.GetMaxHealth(), player.Gun.ammo, player.Gun.maxAmmo, player.GetCurrentMoney(), player.IsLocked()));
        if (Camera.main != null) sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "camera: orthographicSize={0:0.##}", Camera.main.orthographicSize));
        // The cast gives null when the last active controller is not a joystick, and then no
        // joystick line is written.
        Rewired.Joystick pad = Rewired.ReInput.controllers.GetLastActiveController() as Rewired.Joystick;
        if (pad != null) sb.AppendLine("joystick: " + pad.name + " motors=" + string.Join(",", pad.vibrationLevels.Select(v => v.ToString("0.##", CultureInfo.InvariantCulture))));
        foreach (var e in UnityEngine.Analytics.Analytics.sentEvents)
            sb.AppendLine("analytics: " + e.Key + " " + string.Join(" ", e.Value.Select(p => p.Key + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture))));
        if (GUILayout.lastLabels.Count > 0) sb.AppendLine("gui: " + string.Join(" | ", GUILayout.lastLabels));
        foreach (Transform t in Object.FindObjectsOfType<Transform>())
        {
            GameObject go = t.gameObject;
            sb.Append(string.Format(CultureInfo.InvariantCulture, "  {0} ({1:0.##},{2:0.##})", Path(go), t.position.x, t.position.y));
            Text text = go.GetComponent<Text>();
            // Disabled Text components are left out, so hidden labels do not show in the snapshot.
            if (text != null && text.enabled) sb.Append(" text=\"" + text.text + "\"");
            Image image = go.GetComponent<Image>();
            // Fill is written only below 1, so a half-drained bar prints fill=0.50 while full
            // images print nothing.
            if (image != null && image.fillAmount < 1f) sb.Append(string.Format(CultureInfo.InvariantCulture, " fill={0:0.00}", image.fillAmount));
            CanvasGroup group = go.GetComponent<CanvasGroup>();
            if (group != null) sb.Append(string.Format(CultureInfo.InvariantCulture, " alpha={0:0.00}", group.alpha));
            sb.AppendLine();
        }
        return sb.ToString();
    }
}
