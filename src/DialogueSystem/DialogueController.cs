using System.Collections;
using System.Collections.Generic;
using SmartLocalization;
using UnityEngine;
using UnityEngine.Events;

namespace DialogueSystem
{
    /// <summary>
    /// Plays this object's dialogues through the dialogue panel. The first Play shows the current
    /// dialogue's first line, typed letter by letter; Play again shows the whole line at once if it
    /// is still typing, otherwise the next line; after the last line the dialogue finishes. A
    /// dialogue played to its end moves on to the next one; the last one repeats.
    /// </summary>
    public class DialogueController : MonoBehaviour
    {
        public delegate void DelDialogueEvent();

        /// <summary>
        /// Raised on Start and when the language changes: the dialogues' texts are ready to read.
        /// </summary>
        public event DelDialogueEvent OnDialogueReady;

        public List<Dialogue> dialogues = new List<Dialogue>();
        /// <summary>
        /// Found in the scene when not set.
        /// </summary>
        public DialoguePanel panel;
        /// <summary>
        /// Enabled while a dialogue plays (it locks the player and turns the continue button into
        /// Play). Taken from this object or the panel's when not set.
        /// </summary>
        public GeneralDialogueController continueInput;
        /// <summary>
        /// Seconds between letters; zero or less shows each line at once.
        /// </summary>
        public float letterInterval = 0.03f;

        private int dialogueIndex;
        private int lineIndex;
        private bool playing;
        private int startFrame = -1;
        private Coroutine typing;
        private string lineText;
        private DialogueSide side;
        private UnityAction continueCall;
        private LanguageManager languageManager;

        public bool IsPlaying
        {
            get { return playing; }
        }

        private void Start()
        {
            if (LanguageManager.HasInstance)
            {
                languageManager = LanguageManager.Instance;
                languageManager.OnChangeLanguage += OnChangeLanguage;
            }
            RaiseDialogueReady();
        }

        private void OnDestroy()
        {
            if (languageManager != null)
            {
                languageManager.OnChangeLanguage -= OnChangeLanguage;
            }
        }

        private void OnDisable()
        {
            Finish();
        }

        private void OnChangeLanguage(LanguageManager manager)
        {
            RaiseDialogueReady();
        }

        private void RaiseDialogueReady()
        {
            if (OnDialogueReady != null)
            {
                OnDialogueReady();
            }
        }

        public void Play()
        {
            if (!playing)
            {
                Begin();
                return;
            }
            // The press that started the dialogue must not also skip its first line.
            if (Time.frameCount == startFrame)
            {
                return;
            }
            if (typing != null)
            {
                CompleteLine();
                return;
            }
            ShowNextLine();
        }

        /// <summary>
        /// Hides the panel and gives control back. A dialogue stopped before its end is played again
        /// from its start next time.
        /// </summary>
        public void Finish()
        {
            if (!playing)
            {
                return;
            }
            playing = false;
            StopTyping();
            Dialogue current = CurrentDialogue();
            if (current != null && lineIndex >= current.lines.Count && dialogueIndex < dialogues.Count - 1)
            {
                dialogueIndex++;
            }
            if (panel != null)
            {
                panel.Hide();
            }
            if (continueInput != null)
            {
                continueInput.OnNext.RemoveListener(continueCall);
                continueInput.enabled = false;
            }
        }

        private Dialogue CurrentDialogue()
        {
            if (dialogues == null || dialogues.Count == 0)
            {
                return null;
            }
            return dialogues[Mathf.Clamp(dialogueIndex, 0, dialogues.Count - 1)];
        }

        private void Begin()
        {
            Dialogue current = CurrentDialogue();
            if (current == null || current.lines == null || current.lines.Count == 0)
            {
                return;
            }
            if (panel == null)
            {
                panel = FindObjectOfType<DialoguePanel>();
            }
            if (panel == null)
            {
                Debug.LogWarning("No dialogue panel to play the dialogue of " + name);
                return;
            }
            if (continueInput == null)
            {
                continueInput = GetComponent<GeneralDialogueController>();
            }
            if (continueInput == null)
            {
                continueInput = panel.GetComponent<GeneralDialogueController>();
            }

            // Enabling the continue input locks the player, and the lock lets go of the touched
            // interactable, whose untouch finishes a playing dialogue: so it is enabled before this
            // dialogue counts as playing.
            if (continueInput != null)
            {
                if (continueCall == null)
                {
                    continueCall = Play;
                }
                continueInput.OnNext.AddListener(continueCall);
                continueInput.enabled = true;
            }
            playing = true;
            startFrame = Time.frameCount;
            lineIndex = -1;
            ShowNextLine();
        }

        private void ShowNextLine()
        {
            Dialogue current = CurrentDialogue();
            lineIndex++;
            if (current == null || lineIndex >= current.lines.Count)
            {
                Finish();
                return;
            }
            DialogueLine line = current.lines[lineIndex];
            side = line.side;
            string speaker = line.character != null ? line.character.characterName : string.Empty;

            panel.Appear(side);
            panel.SetName(speaker, side);
            if (side != DialogueSide.NoImage)
            {
                panel.ChangeImage(line.character != null ? line.character.GetIcon(line.portrait) : null, side);
            }
            panel.HideSkipFeedback(side);

            lineText = Translate.Get(line.textID, "Dialogue of " + name);
            if (letterInterval > 0)
            {
                panel.SetText(string.Empty, side);
                typing = StartCoroutine(TypeLine());
            }
            else
            {
                CompleteLine();
            }
        }

        private IEnumerator TypeLine()
        {
            foreach (char letter in lineText)
            {
                panel.AddLetter(letter, side);
                yield return new WaitForSeconds(letterInterval);
            }
            typing = null;
            panel.ShowSkipFeedback(side);
        }

        private void CompleteLine()
        {
            StopTyping();
            panel.SetText(lineText, side);
            panel.ShowSkipFeedback(side);
        }

        private void StopTyping()
        {
            if (typing != null)
            {
                StopCoroutine(typing);
            }
            typing = null;
        }
    }
}
