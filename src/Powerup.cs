using System;
using System.Collections.Generic;
using DialogueSystem;

/// <summary>
/// A powerup the player can unlock from chests. Its amount is initialCount plus the times it was unlocked;
/// each chest gives it once, and maxCount (when above zero) caps the unlocks. Its state is kept by the PowerupManager.
/// </summary>
[Serializable]
public class Powerup
{
    [Serializable]
    public class State
    {
        public int currentCount;
        /// <summary>
        /// Unique ids of the chests this powerup was unlocked from.
        /// </summary>
        public List<string> unlockedFrom = new List<string>();
    }

    public StoryEvent storyEvent;
    public DialogueCharacter character;
    public bool addsToGlossary;
    public int initialCount;
    public int maxCount;

    [NonSerialized]
    public State state = new State();

    /// <summary>
    /// Whether the chest with this unique id (null: no chest) can still unlock the powerup.
    /// </summary>
    public bool CanUnlock(string uniqueID)
    {
        if (maxCount > 0 && state.currentCount >= maxCount)
        {
            return false;
        }
        return uniqueID == null || !state.unlockedFrom.Contains(uniqueID);
    }
}
