using UnityEngine;
using UnityEngine.UI;

namespace DialogueSystem
{
    /// <summary>
    /// One dialogue box on screen: the speaker's name, the line's text typed letter by letter, an
    /// optional portrait and a "press to continue" mark. Shown and hidden by activating its object.
    /// </summary>
    public class DialogueBox : MonoBehaviour
    {
        public Text nameText;
        public Text lineText;
        public Image portrait;
        /// <summary>
        /// Shown once the line is fully typed and can be skipped.
        /// </summary>
        public GameObject skipFeedback;

        public bool IsOn()
        {
            return gameObject.activeSelf;
        }

        public void Appear()
        {
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void SetName(string characterName)
        {
            if (nameText != null)
            {
                nameText.text = characterName;
            }
        }

        public void SetText(string text)
        {
            if (lineText != null)
            {
                lineText.text = text;
            }
        }

        public void AddLetter(char letter)
        {
            if (lineText != null)
            {
                lineText.text += letter;
            }
        }

        /// <summary>
        /// A missing sprite hides the portrait image.
        /// </summary>
        public void ChangeImage(Sprite image)
        {
            if (portrait != null)
            {
                portrait.sprite = image;
                portrait.enabled = image != null;
            }
        }

        public void EnableSkipFeedback()
        {
            if (skipFeedback != null)
            {
                skipFeedback.SetActive(true);
            }
        }

        public void DisableSkipFeedback()
        {
            if (skipFeedback != null)
            {
                skipFeedback.SetActive(false);
            }
        }
    }
}
