/*
 * Mirrors every Unity log message on screen through OnGUI, newest first. HandleLog pushes each
 * entry onto the front of a list, adds its stack trace for types listed in toShowStackTrace, and
 * rebuilds the shown text from the list.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugLogOnScreen : MonoBehaviour {
  string myLog;
  LinkedList<string> myLogQueue = new LinkedList<string>();

  public int maxCount = 100;

  public LogType[] toShowStackTrace;

  /// <summary>
  /// Subscribing in OnEnable and unsubscribing in OnDisable stops a disabled object from collecting
  /// logs.
  /// </summary>
  void OnEnable() {
    Application.logMessageReceived += HandleLog;
  }

  void OnDisable() {
    Application.logMessageReceived -= HandleLog;
  }

  void HandleLog(string logString, string stackTrace, LogType type) {
    myLog = logString;
    string newString = "\n [" + type + "] : " + myLog;
    myLogQueue.AddFirst(newString);
    if (ShowsStackTrace(type)) {
      newString = "\n" + stackTrace;
      myLogQueue.AddFirst(newString);
    }
    myLog = string.Empty;
    foreach (string mylog in myLogQueue) {
      myLog += mylog;
    }

    // Trimming runs after the text is rebuilt, so the shown text can hold up to two entries beyond
    // maxCount until the next message arrives.
    while (myLogQueue.Count > maxCount) {
      myLogQueue.RemoveLast();
    }
  }

  bool ShowsStackTrace(LogType type) {
    foreach (var item in toShowStackTrace) {
      if (type == item) {
        return true;
      }
    }
    return false;
  }

  void OnGUI() {
    GUILayout.Label(myLog);
  }

}
