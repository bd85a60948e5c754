/*
 * Enables its Image only when its story event appears in the list given to CheckEvent; Awake
 * disables it, so a slot that is never checked shows nothing.
 */
using Dandara.Save;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class GameSaveStoryImage : MonoBehaviour
{
    private Image img;
    public StoryEvent eventToUncover;

    private void Awake()
    {
        img = GetComponent<Image>();

        img.enabled = false;
    }

    public void CheckEvent(List<StoryEvent> storyEventsList)
    {
        img.enabled = storyEventsList.Contains(eventToUncover);
    }
}
