using System.Collections.Generic;

namespace DialogueSystem
{
    /// <summary>
    /// One conversation: lines shown one after another.
    /// </summary>
    [System.Serializable]
    public class Dialogue
    {
        public List<DialogueLine> lines = new List<DialogueLine>();
    }
}
