/*
 * Logs a message and then quits the application, from an inspector button or a static call.
 */
using UnityEngine;

public class ExitGame : MonoBehaviour {
  [Button]
  public void Exit() {
    Debug.Log("Quiting Game");
    ApplicationQuit();
  }

  public static void ApplicationQuit() {
    Application.Quit();
  }
}
