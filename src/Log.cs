/*
 * Writes its toLog text to the Unity console at the chosen severity, either on demand through
 * WriteLog or on each enable.
 */
using UnityEngine;

public class Log : MonoBehaviour {

    public delegate void DelLog (string toLog);

    public string toLog;

    public enum LogType {Log, Warning, Error};

    public LogType logType;

    private DelLog logFunction;

    public bool logOnEnable;

    /// <summary>
    /// The logging function is picked once here, so a later change to logType has no effect on
    /// WriteLog.
    /// </summary>
    void Awake() {
        switch (logType) {
            case LogType.Log:
                    logFunction = Debug.Log;
                break;
            case LogType.Warning:
                    logFunction = Debug.LogWarning;
                break;
            case LogType.Error:
                    logFunction = Debug.LogError;
                break;
            default:
                    logFunction = Debug.Log;
                break;
        }
    }

    public void WriteLog() {
        logFunction (toLog);
    }

    void OnEnable() {
        if (logOnEnable) {
            WriteLog ();
        }
    }
}
