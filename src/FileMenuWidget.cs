/*
 * Base for a menu entry that previews a save and starts loading it when its button is pressed.
 * Subclasses supply the save through HasSaveState and GetSaveState and do the actual switch in
 * Load. Start wires the load button and subscribes UpdateInfo to
 * FileSystemManager.OnSaveSystemUpdated, so the preview is redrawn whenever saves change;
 * OnDestroy removes that subscription. Pressing the button sets the music to nothing, plays the
 * click animation with Load handed to it, and plays a sound.
 */
using System;
using System.Collections.Generic;
using Dandara;
using Dandara.Audio;
using DialogueSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Dandara.Save;

public abstract class FileMenuWidget : MonoBehaviour
{
    public Button loadButton;
    public UISoundID sfxWhenLoad;

    public Sprite spriteSelected;

    [Space]
    public VFX clickedOnButtonAnimator;

	[Space]
	[TranslationID]
	public string levelPrefixTID;

	[Space]
    public Text roomInfoText;
    public Text playTimeInfoText;
    public Text moneyInfoText;
    public Text levelInfoText;

    [Space]
    public Switchable healthImgPrefab;
    public RectTransform healthInfoContainer;
    public HUDFillBar ammoInfoBar;

    public AvailableWeaponSet weaponSet;

    public GameObject availableWeaponsParent;
    public GameObject powerupsParent;

    public GameObject map;

    [Space]
    public Image stoneOfCreation;
    public Image stoneOfIntention;
    public Image stoneOfRemembrance;
    public Image stoneOfDreams;

    // Use this for initialization
    protected virtual void Start()
    {
        loadButton.onClick.AddListener(OnPressLoadButton);

        FileSystemManager.OnSaveSystemUpdated += UpdateInfo;

        UpdateInfo();        
    }

    protected virtual void OnDestroy()
    {
        FileSystemManager.OnSaveSystemUpdated -= UpdateInfo;
    }

    /// <summary>
    /// Music is switched to MusicID.Nothing before the animation starts; the sound plays only if a
    /// SoundFXManager instance exists.
    /// </summary>
    protected virtual void OnPressLoadButton()
    {
        PersistentSingleton<MusicManager>.instance.ChangeMusic(MusicID.Nothing);

        LoadAnimation();

        if (PersistentSingleton<SoundFXManager>.instance)
        {
            PersistentSingleton<SoundFXManager>.instance.PlaySound(sfxWhenLoad);
        }
    }

    /// <summary>
    /// Marks this entry as chosen and disables the button component so it cannot be pressed again.
    /// </summary>
    public void ChangeDefaultSpriteButton()
    {
        loadButton.image.sprite = spriteSelected;
        loadButton.enabled = false;
    }

    protected virtual void LoadAnimation()
    {
        // Input maps are disabled so that no further menu input arrives during the animation.
        PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.DisableAllMaps();

        // The parent layout group is disabled first so that moving this entry out of it below does
        // not rearrange its former siblings.
        GetComponentInParent<HorizontalOrVerticalLayoutGroup>().enabled = false;

        clickedOnButtonAnimator.Play(new IReusableEvent(Load));

        // The entry is reparented under the animator with its world position kept, then placed at
        // sibling index 1 there.
        transform.SetParent(clickedOnButtonAnimator.transform, true);
        transform.SetSiblingIndex(1);
    }

    protected void GoToInitScene()
    {
        SceneManager.LoadScene("InitGame");
    }

    public virtual void UpdateInfo()
    {
        // While the file system is not ready, the widget is left exactly as it was.
        if (!FileSystemManager.IsReady())
        {
            return;
        }

        // Every save-dependent element is hidden first, and the block below shows them again only
        // when a save exists, so an empty slot shows none of them.
        playTimeInfoText.gameObject.SetActive(false);
        // The money text's parent is hidden here and shown again below with a save.
        moneyInfoText.transform.parent.gameObject.SetActive(false);
        levelInfoText.gameObject.SetActive(false);
        healthInfoContainer.gameObject.SetActive(false);
        ammoInfoBar.gameObject.SetActive(false);
        stoneOfCreation.gameObject.SetActive(false);
        stoneOfIntention.gameObject.SetActive(false);
        stoneOfRemembrance.gameObject.SetActive(false);
        stoneOfDreams.gameObject.SetActive(false);
        map.gameObject.SetActive(false);

        if (HasSaveState())
        {
            if (playTimeInfoText != null) playTimeInfoText.gameObject.SetActive(true);
            if (moneyInfoText != null) moneyInfoText.transform.parent.gameObject.SetActive(true);
            if (healthInfoContainer != null) healthInfoContainer.gameObject.SetActive(true);
            if (levelInfoText != null) levelInfoText.gameObject.SetActive(true);
            
            SaveManager.SaveState saveState = GetSaveState();
            // The game state, player state and story state entries are read without a presence
            // check, so a save must contain all three.
            var gameState = (GameManager.GameState)saveState.savedObjects["GameManager.GameState"];
            var playerState = (PlayerController.PlayerState)saveState.savedObjects["PlayerController.PlayerState"];

            // A save without a powerup entry falls back to level 1 and an empty powerup
            // dictionary, so the count lookup below finds nothing.
            int playerLvl = 1;
            var powerupManagerState = new PowerupManager.State { powerupStates = new Dictionary<StoryEvent, Powerup.State>() };
            if (saveState.savedObjects.ContainsKey("PowerupManager.State"))
            {
                powerupManagerState = (PowerupManager.State)saveState.savedObjects["PowerupManager.State"];
                playerLvl = powerupManagerState.CurrentPlayerLevel;
                
            }

            var eventList = (List<StoryEvent>)saveState.savedObjects["StoryManager.StoryState"];

            if (availableWeaponsParent != null)
            {
                foreach (GameSaveStoryImage image in availableWeaponsParent.GetComponentsInChildren<GameSaveStoryImage>(true))
                {
                    image.CheckEvent(eventList);
                }
            }
            if (powerupsParent != null)
            {
                foreach (GameSaveStoryGameObjectWithText storyEle in powerupsParent.GetComponentsInChildren<GameSaveStoryGameObjectWithText>(true))
                {
                    storyEle.CheckEvent(eventList);
                    // Counts are written only for powerups that have a saved state; the others
                    // keep their current text.
                    if (powerupManagerState.powerupStates.ContainsKey(storyEle.eventToUncover))
                    {
                        storyEle.text.text = powerupManagerState.powerupStates[storyEle.eventToUncover].currentCount.ToString();
                    }
                }
            }

            stoneOfCreation.gameObject.SetActive(eventList.Contains(StoryEvent.PU_Stone_Creation));
            stoneOfIntention.gameObject.SetActive(eventList.Contains(StoryEvent.PU_Stone_Intention));
            stoneOfRemembrance.gameObject.SetActive(eventList.Contains(StoryEvent.PU_Stone_Remembrance));
            stoneOfDreams.gameObject.SetActive(eventList.Contains(StoryEvent.PU_Stone_Dreams));
            map.gameObject.SetActive(eventList.Contains(StoryEvent.PU_Map));

            // Played seconds are shown as h:mm:ss built from the TimeSpan components, e.g. 3725
            // seconds gives 1:02:05.
            TimeSpan t = TimeSpan.FromSeconds(gameState.playedTime);
            if (roomInfoText != null)
            {
                roomInfoText.text = Translate.Get(gameState.currentRoomNameID, "Menu saved game info id");
            }
            if (playTimeInfoText != null)
            {
                playTimeInfoText.text = string.Format("{0:D1}:{1:D2}:{2:D2}",
                                t.Hours,
                                t.Minutes,
                                t.Seconds);
            }
            if (moneyInfoText != null)
            {
                moneyInfoText.text = playerState.currentMoney.ToString();
            }
            if (levelInfoText != null)
            {
                levelInfoText.text = playerLvl.ToString();
            }            
            
            UpdateHeartInfo(playerState.currentHealth, playerState.maxHealth);
            UpdateAmmoInfo(playerState.currentWeapon, playerState.currentAmmo, playerState.maxAmmo);
        }
    }

    protected abstract SaveManager.SaveState GetSaveState();
    protected abstract bool HasSaveState();

    /// <summary>
    /// Makes the container hold exactly maxHealth heart switchables, destroying extras and
    /// instantiating missing ones from healthImgPrefab, then turns the first currentHealth of them
    /// on and the rest off.
    /// </summary>
    private void UpdateHeartInfo(int currentHealth, int maxHealth)
    {
        // childCount only sets the starting capacity; GetComponentsInChildren fills the list with
        // the container's switchables.
        List<Switchable> switchables = new List<Switchable>(transform.childCount);
        healthInfoContainer.GetComponentsInChildren(switchables);

        while (switchables.Count > maxHealth)
        {
            GameObject o = switchables.Pop().gameObject;
            Destroy(o);
        }

        while (switchables.Count < maxHealth)
        {
            Switchable p = Instantiate(healthImgPrefab);
            p.transform.SetParent(healthInfoContainer, true);
            p.transform.localScale = Vector3.one;
            switchables.Add(p);
        }

        // A health of zero or less is drawn as a full bar: 0 of 5 lights all 5, while 3 of 5
        // lights the first 3 and turns 2 off.
        if (currentHealth <= 0)
        {
            currentHealth = maxHealth; //initial value, set current health to max
        }

        int count = 0;

        foreach (Switchable s in switchables)
        {
            // A switchable on this widget's own object is neither lit nor counted.
            if (s.gameObject == gameObject)
                continue;

            if (count < currentHealth)
            {
                s.TurnOn();
                count++;
            }
            else
            {
                s.TurnOff();
            }
        }
    }

    /// <summary>
    /// Shows the ammo bar only when the saved weapon is not None and matches a weapon in weaponSet
    /// by story event. The fill rate is currentAmmo / maxAmmo, e.g. 3 of 6 gives 0.5. In every
    /// other case the bar is hidden.
    /// </summary>
    private void UpdateAmmoInfo(StoryEvent playerWeapon, float currentAmmo, float maxAmmo)
    {
        if (playerWeapon != StoryEvent.None)
        {
            foreach (PlayerWeapons.Weapon w in weaponSet.weapons)
            {
                if (w.character.storyEvent == playerWeapon)
                {
                    ammoInfoBar.gameObject.SetActive(true);
                    ammoInfoBar.SetBorderUnits(maxAmmo);
                    ammoInfoBar.SetRate(currentAmmo / maxAmmo, true);

                    return;
                }
            }
        }

		ammoInfoBar.gameObject.SetActive(false);
	}

    public abstract void Load();
}
