/*
 * Records which story events have happened as a set and mirrors the set into SaveManager as a
 * list. Awake loads the saved set, or starts empty, and writes it straight back. Each successful
 * unlock saves again and raises OnEventUnlocked. StoryEvent.None is never stored and always counts
 * as occurred. The static eventUnlocked event forwards subscriptions to the instance's event.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StoryManager : PersistentSingleton<StoryManager>
{
    public delegate void EventUnlocked(StoryEvent e);
    public static event EventUnlocked eventUnlocked
    {
        add
        {
            // Subscriptions made while no instance exists are dropped silently.
            if (instance != null)
                instance.OnEventUnlocked += value;
        }
        remove
        {
            if(instance != null)
                instance.OnEventUnlocked -= value;
        }
    }
    public event EventUnlocked OnEventUnlocked;

    public const string SAVE_ID_STORY_STATE = "StoryManager.StoryState";

    HashSet<StoryEvent> ocurredEvents;

    protected override void Awake()
    {
        base.Awake();
        GetState();
        StateUpdated();
    }

    public void StateUpdated()
    {
        // Saved as a List, the type that GetState casts back to when loading.
        var objectToSerialize = new List<StoryEvent>(ocurredEvents);
        SaveManager.instance.Set(SAVE_ID_STORY_STATE, objectToSerialize, temporary: false);
    }

    void GetState()
    {
        if (SaveManager.instance.Has(SAVE_ID_STORY_STATE))
        {
            ocurredEvents = new HashSet<StoryEvent>((List<StoryEvent>)SaveManager.instance.Get(SAVE_ID_STORY_STATE));
        }
        else
        {
            ocurredEvents = new HashSet<StoryEvent>();
        }
    }

    public bool UnlockEvent(StoryEvent eventID)
    {
        // Lazy load covers calls that arrive before Awake has run.
        if (ocurredEvents == null)
            GetState();
        // HashSet.Add returns false for a duplicate, so unlocking an event twice saves nothing and
        // raises no event.
        if (eventID != StoryEvent.None && ocurredEvents.Add(eventID))
        {
            StateUpdated();
            if (OnEventUnlocked != null)
                OnEventUnlocked(eventID);
            return true;
        }
        return false;
    }

    public bool GetEvent(StoryEvent eventID)
    {
        if (eventID == StoryEvent.None)
            return true;
        if (ocurredEvents == null)
            GetState();
        return ocurredEvents.Contains(eventID);
    }

    //Copies list
    public HashSet<StoryEvent> GetCurrentOcurredEvents()
    {
        if (ocurredEvents == null)
            GetState();

        var copy = new HashSet<StoryEvent>(ocurredEvents);
        return copy;
    }

    public void RemoveUnlockedEvent(StoryEvent eventID)
    {
        if (ocurredEvents == null)
            GetState();
        if (eventID != StoryEvent.None)
        {
            ocurredEvents.Remove(eventID);
        }
    }


}
