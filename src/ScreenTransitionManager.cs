/*
 * Picks one of four preconfigured Transition components by style and starts it toward a scene,
 * passing along the optional black-screen and end callbacks. Transitions report back through
 * BlackScreenHappened, which raises the static OnTransitionBlackScreen event with the scene name.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ScreenTransitionManager : PersistentSingleton<ScreenTransitionManager>
{
    public delegate void DelTransition(string newSceneName);
    /// <summary>
    /// Static, so subscribers need no reference to the instance.
    /// </summary>
    public static event DelTransition OnTransitionBlackScreen;

    [SerializeField] private Transition _gameOverTransition;
    [SerializeField] private Transition _doorTransition;
    [SerializeField] private Transition _deadTransition;
    [SerializeField] private Transition _sleepTransition;
    public enum TransitionStyle
    {
        Door, Dead, GameOver, Sleep
    }

    public void Transition(string sceneToLoad, TransitionStyle style, Transition.DelTransitionEvent onBlackScreen = null, Transition.DelTransitionEvent onEndCallback = null)
    {
        switch (style)
        {
            case TransitionStyle.Door:
                _doorTransition.IN(sceneToLoad, onBlackScreen, onEndCallback);
                break;
            case TransitionStyle.GameOver:
                _gameOverTransition.IN(sceneToLoad, onBlackScreen, onEndCallback);
                break;
            case TransitionStyle.Dead:
                _deadTransition.IN(sceneToLoad, onBlackScreen, onEndCallback);
                break;
            case TransitionStyle.Sleep:
                _sleepTransition.IN(sceneToLoad, onBlackScreen, onEndCallback);
                break;
            // Any other style value is ignored and no transition starts.
            default:
                break;
        }
    }

    public void BlackScreenHappened(string scene)
    {
        // The event is null when nothing has subscribed.
        if (OnTransitionBlackScreen != null)
            OnTransitionBlackScreen(scene);
    }
}
