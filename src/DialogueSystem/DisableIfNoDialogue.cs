/*
 * Turns enabledWithDialogue off when the sibling DialogueController's dialogues hold nothing to
 * show, and on otherwise. The check runs each time the controller raises OnDialogueReady, which is
 * subscribed in Awake.
 */
using UnityEngine;

namespace DialogueSystem
{
    [RequireComponent(typeof(DialogueController))]
    public class DisableIfNoDialogue : MonoBehaviour
    {
        public Enabler enabledWithDialogue;

        private DialogueController diag;

        private void Awake()
        {
            diag = GetComponent<DialogueController>();
            diag.OnDialogueReady += OnDialogueReady;
        }

        private void OnDialogueReady()
        {
            if (HasAnyEmpty(diag))
            {
                enabledWithDialogue.SetEnabled(false);
            }
            else
            {
                enabledWithDialogue.SetEnabled(true);
            }
        }

        /// <summary>
        /// Empty means no dialogues, a dialogue with no lines, or any line whose translated text is
        /// blank; one such case is enough to disable.
        /// </summary>
        private bool HasAnyEmpty(DialogueController controller)
        {
            if (controller.dialogues.Count == 0)
            {
                return true;
            }

            foreach (var dialogue in controller.dialogues)
            {
                if (dialogue.lines.Count == 0)
                {
                    return true;
                }

                foreach (var line in dialogue.lines)
                {
                    if (IsEmpty(line))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private bool IsEmpty(DialogueLine line)
        {
            // Trim makes translations that contain only whitespace count as empty.
            return Translate.Get(line.textID).Trim() == string.Empty; 
        }
    }
}
