/*
 * Appends lines to a child UI Text and keeps only the last maxCharacters characters. A static
 * instance lets any code log through StaticLog and StaticLogFormat.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugText : MonoBehaviour {
  private static DebugText _instance;
  public static DebugText Instance {
    set {
      _instance = value;
    }
    // Falls back to a scene search when no instance has registered in Awake yet; the static calls
    // do nothing if none is found.
    get {
      if (_instance != null) {
        return _instance;
      }

      _instance = FindObjectOfType<DebugText>();
      return _instance;
    }
  }

  public int maxCharacters = 1000;

  private Text text;

  private void Awake() {
    text = GetComponentInChildren<Text>();
    Instance = this;
  }

  public void Log(string str) {
    text.text = text.text +"\n"+ str;
    // Example: with maxCharacters 1000 and a text of 1040 characters, everything from index 40
    // onward is kept.
    int currentMin = Mathf.Max(0, text.text.Length - maxCharacters);
    text.text = text.text.Substring(currentMin);
  }

  public void LogFormat(string str, params object[] args) {
    Log(string.Format(str, args));
  }

  public static void StaticLog(string str) {
    if (Instance != null) {
      Instance.Log(str);
    }
  }

  public static void StaticLogFormat(string str, params object[] args) {
    if (Instance != null) {
      Instance.LogFormat(str, args);
    }
  }
}
