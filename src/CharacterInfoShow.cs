/*
 * Fills a UI panel with a dialogue character's name, description and icons. While the character's
 * story event is still locked, it shows a locked view and, if one is set, a fallback character.
 * SetCharacter stores the character and calls ResetInfo, which does all the drawing; OnEnable,
 * Start and the story manager's unlock event also lead into ResetInfo. Start subscribes to
 * OnEventUnlocked, and OnDestroy unsubscribes after checking that the manager still exists.
 */
using DialogueSystem;
using UnityEngine;
using UnityEngine.UI;

public class CharacterInfoShow : MonoBehaviour, ICharacterSetHandler
{
    [Header("Character")]
    public DialogueCharacter character;
    public DialogueCharacter characterIfUnknown;
    [Space]
    public DialogueCharacter.IconStyle iconStyle;

    public Image icon;
    [Space]
    public Image miniIcon;
    public Image normalIcon;
    public Image mediumIcon;
    public Image bigIcon;

    [Space]
    public Text title;
    public Text description;

    [Space]
    public GameObject unlockedObject;
    public GameObject lockedObject;

    // Use this for initialization
    protected virtual void Start()
    {
        SetCharacter(character);

        PersistentSingleton<StoryManager>.instance.OnEventUnlocked += OnEventUnlocked;
    }

    /// <summary>
    /// Refreshes only when the unlocked event is this panel's character's event; unlocks of any
    /// other event are ignored.
    /// </summary>
    private void OnEventUnlocked(StoryEvent e)
    {
        if (character != null && e == character.storyEvent)
        {
            ResetInfo();
        }
    }

    void OnDestroy()
    {
        if(PersistentSingleton<StoryManager>.instance != null)
        {
            PersistentSingleton<StoryManager>.instance.OnEventUnlocked -= OnEventUnlocked;
        }
    }

    /// <summary>
    /// Unity runs OnEnable before Start, so on first activation ResetInfo runs here and then again
    /// through SetCharacter in Start.
    /// </summary>
    protected virtual void OnEnable()
    {
        ResetInfo();
    }

    public virtual void SetCharacter(DialogueCharacter c)
    {
        character = c;
        ResetInfo();
    }

    protected virtual void ResetInfo()
    {
        DialogueCharacter characterToShow = character;

        // Locking is decided only when a story manager exists; without one, the real character is
        // shown and the locked and unlocked objects keep their current state.
        if(PersistentSingleton<StoryManager>.instance != null)
        {
            if(character != null && PersistentSingleton<StoryManager>.instance.GetEvent(character.storyEvent))
            {
                gameObject.SetActive(true);

                if(unlockedObject != null)
                {
                    unlockedObject.SetActive(true);
                }
                if(lockedObject != null)
                {
                    lockedObject.SetActive(false);
                }
            }
            else
            {
                if(unlockedObject != null)
                {
                    unlockedObject.SetActive(false);
                }
                if(lockedObject != null)
                {
                    lockedObject.SetActive(true);
                }
                // With no fallback set, a locked panel still shows the real character's name and
                // icons.
                if(characterIfUnknown != null)
                {
                    characterToShow = characterIfUnknown;
                }
            }
        }

        // With nothing to show, every text and sprite keeps whatever it held before.
        if(characterToShow == null)
        {
            return;
        }

        // Each target is optional and only assigned ones are filled; icon receives the sprite for
        // the chosen iconStyle rather than a fixed size.
        if(title != null)
        {
            title.text = characterToShow.characterName;
        }

        if(description != null)
        {
            description.text = characterToShow.characterInfo;
        }

        if(miniIcon != null)
        {
            miniIcon.sprite = characterToShow.GetIconMini();
        }
        if(normalIcon != null)
        {
            normalIcon.sprite = characterToShow.GetIconNormal();
        }
        if(mediumIcon != null)
        {
            mediumIcon.sprite = characterToShow.GetIconMedium();
        }

        if(bigIcon != null)
        {
            bigIcon.sprite = characterToShow.GetIconBig();
        }

        if(icon != null)
        {
            icon.sprite = characterToShow.GetIcon(iconStyle);
        }
    }
}
