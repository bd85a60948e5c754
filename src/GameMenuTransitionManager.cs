/*
 * Runs the main-menu-to-game transition. The chosen save-slot object is moved into a holding
 * container, and the transition Animator is switched on with its "On" bool set. The Animator's
 * CallEventOutside behaviours then call back here. On Enter from the behaviour matching
 * _onBehaviourID, the game scene loads asynchronously in single mode. When the behaviour with ID 5
 * fires, the Animator object is deactivated. GameReadyToBegin clears "On".
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameMenuTransitionManager : PersistentSingleton<GameMenuTransitionManager>
{
    [SerializeField] int _onBehaviourID;
    [SerializeField] Animator _mainMenuToGame;
    [SerializeField] Transform _selectedSlotContainer;
    /// <summary>
    /// Event ID of the behaviour that marks the end of the exit; it is private and not serialized,
    /// so it is fixed here.
    /// </summary>
    int _offingExitBehaviourID = 5;

    [SceneInfo]
    public string gameScene;

    public float minTimeToKeepSaveWarningOn = 10;

    void Start()
    {
        CallEventOutside[] behaviour = _mainMenuToGame.GetBehaviours<CallEventOutside>();
        Debug.Log("GAMEMENUTRANS: START");
        foreach (CallEventOutside e in behaviour)
        {
            Debug.Log("GAMEMENUTRANS: Behaviour list");
            if (e.eventID == _onBehaviourID)
            {
                e.AddEventListener(MainMenuToGameIsOnCallback);
                Debug.Log("GAMEMENUTRANS: Behaviour ON");
            }

            else if (e.eventID == _offingExitBehaviourID)
            {
                e.AddEventListener(MainMenuToGameOffingEndedCallback);
                Debug.Log("GAMEMENUTRANS: Behaviour OFFingEXIT");
            }
        }
    }

    [Button]
    public void TransitionMainMenuToGame(GameObject selectedSlotObject)
    {
        // Removes any slot left from an earlier transition, so the container holds only the new
        // one.
        foreach (Transform child in _selectedSlotContainer)
        {
            Destroy(child.gameObject);
        }

        // worldPositionStays true keeps the slot where it already appears when it is reparented.
        selectedSlotObject.transform.SetParent(_selectedSlotContainer, true);
        _mainMenuToGame.gameObject.SetActive(true);
        _mainMenuToGame.SetBool("On", true);
    }

    [Button]
    public void GameReadyToBegin()
    {
        _mainMenuToGame.SetBool("On", false);
    }

    void MainMenuToGameIsOnCallback(AnimatorStateEvent e)
    {
        if (e == AnimatorStateEvent.Enter)
        {
            StartCoroutine(LoadGameSceneAsync());
        }
    }

    void MainMenuToGameOffingEndedCallback(AnimatorStateEvent e)
    {
        // Acts on any event phase from the exit behaviour, because the phase is not checked.
        _mainMenuToGame.gameObject.SetActive(false);
    }

    IEnumerator LoadGameSceneAsync()
    {
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(gameScene, LoadSceneMode.Single);

        while (!asyncLoad.isDone)
        {
            Debug.Log("Loading: " + asyncLoad.progress);
            yield return null;
        }
    }

}
