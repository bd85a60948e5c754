using UnityEngine;

namespace DialogueSystem
{
    /// <summary>
    /// A character (also a weapon, powerup or item shown as one): translated name and info, the
    /// story event tied to it, and its icons in four sizes.
    /// </summary>
    public class DialogueCharacter : ScriptableObject
    {
        /// <summary>
        /// Icon sizes; each is the index of its sprite in sprites.
        /// </summary>
        public enum IconStyle
        {
            Mini,
            Normal,
            Medium,
            Big
        }

        [TranslationID]
        public string nameID;
        [TranslationID]
        public string infoID;
        public StoryEvent storyEvent;
        /// <summary>
        /// Icons by IconStyle: mini, normal, medium, big.
        /// </summary>
        public Sprite[] sprites = new Sprite[0];

        public string characterName { get { return Translate.Get(nameID, "DialogueCharacterName"); } }
        public string characterInfo { get { return Translate.Get(infoID, "DialogueCharacterInfo"); } }

        /// <summary>
        /// The icon of that size; when missing, the nearest size present (the smaller one on a tie);
        /// null when there are no icons.
        /// </summary>
        public Sprite GetIcon(IconStyle style)
        {
            int wanted = (int)style;
            if (sprites == null)
            {
                return null;
            }
            for (int distance = 0; distance < sprites.Length + wanted + 1; distance++)
            {
                int lower = wanted - distance;
                if (lower >= 0 && lower < sprites.Length && sprites[lower] != null)
                {
                    return sprites[lower];
                }
                int higher = wanted + distance;
                if (higher < sprites.Length && sprites[higher] != null)
                {
                    return sprites[higher];
                }
            }
            return null;
        }

        public Sprite GetIconMini() { return GetIcon(IconStyle.Mini); }
        public Sprite GetIconNormal() { return GetIcon(IconStyle.Normal); }
        public Sprite GetIconMedium() { return GetIcon(IconStyle.Medium); }
        public Sprite GetIconBig() { return GetIcon(IconStyle.Big); }
    }
}
