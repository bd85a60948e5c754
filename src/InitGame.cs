/*
 * Loads the next scene in build order in single mode, replacing the current one; Launch only
 * forwards to LaunchGameNormally.
 */
using UnityEngine;
using UnityEngine.Events;
using SmartLocalization;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class InitGame : MonoBehaviour {
    bool _going = false;

    void Awake()
    {
        _going = false;
    }
    /// <summary>
    /// Used by launch button inside Splashscreen UI
    /// </summary>
    public void Launch()
    {
        LaunchGameNormally();
    }

    public void LaunchGameNormally()
    {
        _going = true;
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }
}
