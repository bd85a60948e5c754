/*
 * Shows a save-preview element only when its story event is in the list given to CheckEvent; Awake
 * hides it until that check runs.
 */
using Dandara.Save;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameSaveStoryGameObjectWithText : MonoBehaviour
{

    public StoryEvent eventToUncover;
    public Text text;

    private void Awake()
    {
        gameObject.SetActive(false);
    }

    public void CheckEvent(List<StoryEvent> storyEventsList)
    {
        gameObject.SetActive(storyEventsList.Contains(eventToUncover));
    }
}
