using UnityEngine;

namespace DialogueSystem
{
    /// <summary>
    /// One line of a dialogue: its text (a translation id), who says it, the box side it shows on
    /// and which of the speaker's icons is the portrait.
    /// </summary>
    [System.Serializable]
    public class DialogueLine
    {
        [TranslationID]
        public string textID;
        public DialogueCharacter character;
        public DialogueSide side;
        public DialogueCharacter.IconStyle portrait = DialogueCharacter.IconStyle.Big;
    }
}
