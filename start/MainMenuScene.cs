/*
 * Builds the main menu scene in code. MainMenu first creates the persistent audio, volume, file,
 * input and selection managers. It then builds a canvas with the title sequence objects, six
 * hidden panels linked by buttons, three save slots, a modal message box and the menu-to-game
 * transition. Last it creates MainMenuManager and hands it the references. The static
 * menuBackButtons list is the shared state: BackButton fills it while the panels are built, and
 * MainMenu wires every entry to the manager's ButtonBack at the end. Templates such as the heart
 * and the language page sit under an inactive "Prefabs" object, so they never show on their own.
 */
using System.Collections.Generic;
using Dandara;
using Dandara.Audio;
using Dandara.Input;
using Dandara.Save;
using DialogueSystem;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public static partial class Scenes
{
    /// <summary>The player's weapons (PlayerInRooms), which the slot summaries know by their character's story event (an ammo bar shows for these).</summary>
    static readonly StoryEvent[] MenuWeaponEvents = { StoryEvent.PU_Stone_Dreams, StoryEvent.PU_Stone_Intention };

    /// <summary>
    /// Scene 1: the title sequence (save warning, logos, title image, music, particles), the six sub-menus
    /// (title, load, options, second options page, language, credits), the three save slots, the modal message
    /// box, the menu-to-game transition and the menu's persistent managers (sounds, music, volume, file system,
    /// input maps, selection).
    /// </summary>
    static void MainMenu()
    {
        Managers();
        // The inactive parent keeps the heart and language page templates created under it
        // inactive in the hierarchy, so only the copies made from them can appear.
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        Transform canvas = Canvas("Canvas");
        // The list is static and outlives a build, so it is emptied first; otherwise back buttons
        // from an earlier build would also get this build's manager as a listener.
        menuBackButtons.Clear();

        // ---- title sequence ----
        CanvasGroup warning = UI<CanvasGroup>(canvas, "SaveWarning");
        // The warning and its Continue prompt start invisible and inactive; after this method,
        // only the manager holds references to them.
        warning.alpha = 0f;
        TextOf(warning.transform, "Text", "UI.Menu.SaveWarning");
        Switchable next = MenuPanel(warning.transform, "Continue");
        TextOf(next.transform, "Text", "UI.Menu.PressContinue");
        next.gameObject.SetActive(false);
        warning.gameObject.SetActive(false);
        // Two logos, each paired with the sound stored as its inSound; Logo leaves each image
        // inactive.
        MainMenuManager.LogoSetup[] logos = { Logo(canvas, "Logo1", UISoundID.Level_Introduction), Logo(canvas, "Logo2", UISoundID.Rise_Flag) };
        Image titleImage = UI<Image>(canvas, "TitleImage");
        titleImage.gameObject.SetActive(false);
        // Only the GameObject of the particle system is kept, because the manager takes it as
        // particlesObject.
        GameObject particles = UI<ParticleSystem>(canvas, "Particles").gameObject;
        particles.SetActive(false);

        // ---- sub-menus ----
        Switchable titleMenu = MenuPanel(canvas, "Title");
        Switchable loadMenu = MenuPanel(canvas, "Load");
        Switchable optionsMenu = MenuPanel(canvas, "Options");
        Switchable options2Menu = MenuPanel(canvas, "Options2");
        Switchable languageMenu = MenuPanel(canvas, "Language");
        Switchable creditsMenu = MenuPanel(canvas, "Credits");

        Transform title = titleMenu.transform;
        MenuButton(title, "PlayButton", "UI.Menu.Play", loadMenu);
        MenuButton(title, "OptionsButton", "UI.Menu.Options", optionsMenu);
        MenuButton(title, "CreditsButton", "UI.Menu.Credits", creditsMenu);
        // Quit gets no handler of its own: it joins menuBackButtons, so its click ends up in the
        // manager's ButtonBack like every back button.
        BackButton(title, "QuitButton", "UI.Menu.Quit");

        // The load menu needs the canvas for the shared load animation and the prefabs root for
        // the heart template.
        LoadMenu(loadMenu.transform, canvas, prefabs.transform);
        // The second options page is passed twice: its transform receives the page's content, and
        // its Switchable is what the MoreButton opens.
        OptionsMenu(optionsMenu.transform, options2Menu.transform, languageMenu, options2Menu);
        LanguageMenu(languageMenu.transform, prefabs.transform);

        Transform credits = creditsMenu.transform;
        TextOf(credits, "Text", "UI.Menu.Credits.Text");
        BackButton(credits, "BackButton", "UI.Menu.Command.Back");
        MenuCheatActivator(credits);

        MessageBox();
        MenuToGameTransition();

        // The manager comes last, so its input handlers run after the save slots': on MENU_DELETE each slot first
        // puts the mode back to Load (asking about the selected slot), then the manager flips it to delete mode.
        MainMenuManager manager = new GameObject("MainMenu").AddComponent<MainMenuManager>();
        manager.saveWarning = warning;
        manager.nextButtonFeedback = next;
        manager.logos = logos;
        manager.titleImage = titleImage;
        manager.particlesObject = particles;
        manager.titleMenu = titleMenu;
        manager.loadMenu = loadMenu;
        manager.optionsMenu = optionsMenu;
        manager.options2Menu = options2Menu;
        manager.languageMenu = languageMenu;
        manager.creditsMenu = creditsMenu;
        // Every button added through BackButton in any panel gets the same listener here; a back
        // button created after this loop would get none.
        foreach (Button back in menuBackButtons)
            back.onClick.AddListener(manager.ButtonBack);
    }

    /// <summary>
    /// Filled only by BackButton and emptied at the start of MainMenu.
    /// </summary>
    static readonly List<Button> menuBackButtons = new List<Button>();

    /// <summary>A button calling MainMenuManager.ButtonBack (wired once the manager exists).</summary>
    static void BackButton(Transform parent, string name, string translationId)
    {
        menuBackButtons.Add(ButtonOf(parent, name, translationId));
    }

    /// <summary>The persistent managers the menu needs; a later copy in another scene destroys itself.</summary>
    static void Managers()
    {
        // One UISound per UISoundID value, each with a 0.5 second mono clip named after the value,
        // so a new enum value gets a clip with no change here.
        SoundFXManager sounds = new GameObject("SoundFX").AddComponent<SoundFXManager>();
        var uiSounds = new List<SoundFXManager.UISound>();
        foreach (UISoundID id in System.Enum.GetValues(typeof(UISoundID)))
            uiSounds.Add(new SoundFXManager.UISound { id = id, clip = MenuClip(id.ToString(), 0.5f) });
        sounds.uiSounds = uiSounds.ToArray();

        GameObject music = new GameObject("Music");
        // playOnAwake is off, so the source does not start by itself when the object is created.
        music.AddComponent<AudioSource>().playOnAwake = false;
        MusicManager musicManager = music.AddComponent<MusicManager>();
        // Only MainTheme is registered, with a 120 second clip.
        musicManager.musics = new[] { new MusicManager.Music { id = MusicID.MainTheme, clip = MenuClip("MainTheme", 120f) } };

        VolumeManager volume = new GameObject("Volume").AddComponent<VolumeManager>();
        volume.mainVolumeMixer = new AudioMixer("MainMixer");

        // These three components get no fields set here.
        new GameObject("FileSystem").AddComponent<FileSystemManager>();
        new GameObject("InputMaps").AddComponent<RewiredCategoryAndLayoutManager>();
        new GameObject("Selection").AddComponent<SelectionManager>();
    }

    static void LoadMenu(Transform load, Transform canvas, Transform prefabs)
    {
        VerticalLayoutGroup slots = UI<VerticalLayoutGroup>(load, "Slots");

        // The load animation the chosen slot moves into; its end calls VFX.Finish, which loads the slot.
        VFX loadAnimation = UI<VFX>(canvas, "LoadAnimation");
        loadAnimation.dontDoAnything = true;
        // A single "Chosen" state lasting 1 second, with its "Finish" event at time 1, that is at
        // the very end of the state.
        var animation = new RuntimeAnimatorController("SlotChosen");
        animation.AddState("Chosen", 1f).AddEvent(1f, "Finish");
        loadAnimation.gameObject.AddComponent<Animator>().runtimeAnimatorController = animation;
        loadAnimation.gameObject.SetActive(false);

        // A lit heart fades in, an empty one out.
        Switchable heart = UI<Switchable>(prefabs, "Heart");
        heart.gameObject.AddComponent<Image>();
        CanvasGroupFade heartFade = heart.gameObject.AddComponent<CanvasGroupFade>();
        // A lit heart takes 0.2 seconds to fade in or out.
        heartFade.fadeDuration = 0.2f;
        heart.eventOn.AddListener(heartFade.TurnOn);
        heart.eventOff.AddListener(heartFade.TurnOff);

        // One weapon set is shared by all three slots: one Weapon per entry in MenuWeaponEvents,
        // each with a new DialogueCharacter that carries only its story event.
        AvailableWeaponSet weapons = ScriptableObject.CreateInstance<AvailableWeaponSet>();
        foreach (StoryEvent e in MenuWeaponEvents)
        {
            DialogueCharacter character = ScriptableObject.CreateInstance<DialogueCharacter>();
            character.storyEvent = e;
            weapons.weapons.Add(new PlayerWeapons.Weapon { character = character });
        }

        // Slots are numbered 1 to 3; only slot 1's load button gets DefaultObjectSelection.
        for (int i = 1; i <= 3; i++)
        {
            GameSaveWidget slot = SaveSlot(slots.transform, i, loadAnimation, heart, weapons);
            if (i == 1) slot.loadButton.gameObject.AddComponent<DefaultObjectSelection>();
        }

        // The delete button toggles the proxy's behaviour; the proxy plays TrashIcon on entering
        // delete mode and TrashIcon_Return on leaving it.
        Button delete = ButtonOf(load, "DeleteButton", "UI.Menu.Delete");
        GameSaveWidgetProxy proxy = delete.gameObject.AddComponent<GameSaveWidgetProxy>();
        proxy.doOnEnable = GameSaveWidgetProxy.Change.ChangeToTryDeleteThenLoad;
        proxy.playSoundsOnToggle = true;
        proxy.sfxOnPreDelete = UISoundID.TrashIcon;
        proxy.sfxOnCancelDelete = UISoundID.TrashIcon_Return;
        delete.onClick.AddListener(proxy.ToggleCurrentBehaviour);

        Button resync = ButtonOf(load, "ReSyncButton", "UI.Menu.ReSync");
        resync.onClick.AddListener(resync.gameObject.AddComponent<ReSyncFileSystemFunctionality>().ReSync);
        BackButton(load, "BackButton", "UI.Menu.Command.Back");
    }

    static GameSaveWidget SaveSlot(Transform parent, int number, VFX loadAnimation, Switchable heart, AvailableWeaponSet weapons)
    {
        // The object name and saveSlotName are the same string, and the load button shows just the
        // digit: number 2 gives "Slot2" and a button labelled "2".
        GameSaveWidget slot = UI<GameSaveWidget>(parent, "Slot" + number);
        slot.saveSlotName = "Slot" + number;
        slot.loadButton = Button(slot.transform, "LoadButton", number.ToString());
        slot.sfxWhenLoad = UISoundID.Button;
        slot.sfxWhenPreDelete = UISoundID.TrashIcon;
        // Cancelling a delete on the slot plays ButtonDisabled, unlike the proxy's
        // TrashIcon_Return.
        slot.sfxWhenCancelDelete = UISoundID.ButtonDisabled;
        slot.clickedOnButtonAnimator = loadAnimation;
        slot.levelPrefixTID = "UI.Menu.Level";
        // "Empty" holds the NewGame and Loading texts and is the object shown when there is no
        // file.
        Transform empty = UI<RectTransform>(slot.transform, "Empty");
        slot.activateWhenNoFile = empty.gameObject;
        slot.newGameObject = TextOf(empty, "NewGame", "UI.Menu.NewGame").gameObject;
        slot.loadingObject = TextOf(empty, "Loading", "UI.Menu.Loading").gameObject;

        // The room, the money (whose parent the summary hides and shows with the file), the level label and the
        // story icons go in Info, shown only with a file; the rest the summary shows and hides one by one.
        Transform info = UI<RectTransform>(slot.transform, "Info");
        slot.deactivateWhenNoFile = info.gameObject;
        slot.roomInfoText = Label(info, "Room", "");
        // PlayTime and Level sit directly under the slot, not in Info, so the summary handles them
        // one by one.
        slot.playTimeInfoText = Label(slot.transform, "PlayTime", "");
        slot.moneyInfoText = Label(info, "Money", "");
        // The label is the translated "UI.Menu.Level" text, the same ID as levelPrefixTID.
        TextOf(info, "LevelLabel", "UI.Menu.Level");
        slot.levelInfoText = Label(slot.transform, "Level", "");
        slot.healthImgPrefab = heart;
        slot.healthInfoContainer = UI<HorizontalLayoutGroup>(slot.transform, "Hearts").transform as RectTransform;

        // Ammo bar: a 100 by 10 border area growing horizontally, not inverted, with its fill
        // starting empty at fillAmount 0.
        HUDFillBar ammo = UI<RectTransform>(slot.transform, "Ammo").gameObject.AddComponent<HUDFillBar>();
        ammo.inverted = false;
        ammo.borderAxisGrowth = RectTransform.Axis.Horizontal;
        ammo.borderArea = ammo.transform as RectTransform;
        ammo.borderArea.sizeDelta = new Vector2(100f, 10f);
        ammo.fillImg = UI<Image>(ammo.transform, "Fill");
        ammo.fillImg.fillAmount = 0f;
        slot.ammoInfoBar = ammo;
        slot.weaponSet = weapons;

        // One story image per weapon event, named after the enum value, for example
        // "PU_Stone_Dreams".
        Transform weaponIcons = UI<RectTransform>(info, "Weapons");
        foreach (StoryEvent e in MenuWeaponEvents)
            UI<GameSaveStoryImage>(weaponIcons, e.ToString()).eventToUncover = e;
        slot.availableWeaponsParent = weaponIcons.gameObject;

        Transform powerups = UI<RectTransform>(info, "Powerups");
        // Four power-up counters, each named after its event, each with a "Count" label that
        // starts at "0".
        foreach (StoryEvent e in new[] { StoryEvent.PU_Health, StoryEvent.PU_Ammo, StoryEvent.PU_HealthFlask, StoryEvent.PU_ManaFlask })
        {
            GameSaveStoryGameObjectWithText counter = UI<GameSaveStoryGameObjectWithText>(powerups, e.ToString());
            counter.eventToUncover = e;
            counter.text = Label(counter.transform, "Count", "0");
        }
        slot.powerupsParent = powerups.gameObject;

        // The four stones and the map sit directly under the slot, not in Info.
        slot.stoneOfCreation = UI<Image>(slot.transform, "StoneOfCreation");
        slot.stoneOfIntention = UI<Image>(slot.transform, "StoneOfIntention");
        slot.stoneOfRemembrance = UI<Image>(slot.transform, "StoneOfRemembrance");
        slot.stoneOfDreams = UI<Image>(slot.transform, "StoneOfDreams");
        slot.map = UI<Image>(slot.transform, "Map").gameObject;

        // Delete mode marks the slot; its button then asks for confirmation through the message box.
        slot.preRemovalFeedback = MenuPanel(slot.transform, "DeleteMark");
        TextOf(slot.preRemovalFeedback.transform, "Text", "UI.Menu.Delete");
        // Turning the prompt on shows the message. Confirm runs slot.Remove and then turns the
        // prompt off, while Cancel only turns it off, so after either choice the prompt is off and
        // can be turned on again.
        Switchable ask = UI<Switchable>(slot.transform, "DeletePrompt");
        UIMessageShow message = ask.gameObject.AddComponent<UIMessageShow>();
        message.titleID = "UI.Menu.Delete.Title";
        message.messageID = "UI.Menu.Delete.Message";
        var confirm = new UnityEvent();
        confirm.AddListener(slot.Remove);
        confirm.AddListener(ask.TurnOff);
        var cancel = new UnityEvent();
        cancel.AddListener(ask.TurnOff);
        message.mainOption = new UIMessageShow.UIMessageOption { buttonTextID = "UI.Menu.Command.Confirm", onOptionChosen = confirm };
        message.otherOptions = new[] { new UIMessageShow.UIMessageOption { buttonTextID = "UI.Menu.Command.Cancel", onOptionChosen = cancel } };
        ask.eventOn.AddListener(message.Show);
        slot.whenRemoveSwitchable = ask;
        return slot;
    }

    static void OptionsMenu(Transform options, Transform more, Switchable languageMenu, Switchable options2Menu)
    {
        VolumeController volume = UI<VolumeController>(options, "Volume");
        TextOf(volume.transform, "SFXLabel", "UI.Menu.SFXVolume");
        // Each slider's onValueChanged feeds straight into the controller's setter for that
        // channel.
        volume.sfxSlider = VolumeSlider(volume.transform, "SFXSlider");
        volume.sfxSlider.onValueChanged.AddListener(volume.SetSFXVolume);
        TextOf(volume.transform, "MusicLabel", "UI.Menu.MusicVolume");
        volume.musicSlider = VolumeSlider(volume.transform, "MusicSlider");
        volume.musicSlider.onValueChanged.AddListener(volume.SetMusicVolume);
        MenuButton(options, "LanguageButton", "UI.Menu.Language", languageMenu);
        MenuButton(options, "MoreButton", "UI.Menu.MoreOptions", options2Menu);
        BackButton(options, "BackButton", "UI.Menu.Command.Back");

        // The statistics info text below follows the same key as this toggle.
        PrefsToggle(more, "StatisticsToggle", "UI.Menu.ShowStatistics", PlayerPrefsManager.PlayerPrefsBoolEnum.StatisticsShowEnabled, false);
        PlayerPrefsDependency statistics = TextOf(more, "StatisticsInfo", "UI.Menu.Statistics.Info").gameObject.AddComponent<PlayerPrefsDependency>();
        statistics.playerPrefsBool = PlayerPrefsManager.PlayerPrefsBoolEnum.StatisticsShowEnabled;
        PrefsToggle(more, "LowGraphicsToggle", "UI.Menu.LowGraphics", PlayerPrefsManager.PlayerPrefsBoolEnum.LowGraphics, false);
        // The stored key for rumble is RumbleDisabled, so invertedShow is true and the check mark
        // is set to turn off when that key is set.
        PrefsToggle(more, "RumbleToggle", "UI.Menu.Rumble", PlayerPrefsManager.PlayerPrefsBoolEnum.RumbleDisabled, true);

        Button website = ButtonOf(more, "WebsiteButton", "UI.Menu.Website");
        // GotoLink, wired to the click, uses the url stored on the WebsiteLink.
        WebsiteLink link = website.gameObject.AddComponent<WebsiteLink>();
        link.url = "https://example.org/";
        website.onClick.AddListener(link.GotoLink);
        ClickSound(website);
        Button privacy = ButtonOf(more, "PrivacyButton", "UI.Menu.Privacy");
        // errorMessageTitleID is the translation ID for the title of the caller's error message.
        UnityPrivacyCaller privacyCaller = privacy.gameObject.AddComponent<UnityPrivacyCaller>();
        privacyCaller.errorMessageTitleID = "UI.Menu.Privacy.Error.Title";
        privacy.onClick.AddListener(privacyCaller.OpenPrivacyURL);
        ClickSound(privacy);
        Button reset = ButtonOf(more, "ResetButton", "UI.Menu.ResetPreferences");
        // The cleanup component is added and its Clean method wired to the click in one
        // expression.
        reset.onClick.AddListener(reset.gameObject.AddComponent<PlayerPrefsCleanup>().Clean);
        ClickSound(reset);
        BackButton(more, "BackButton", "UI.Menu.Command.Back");
    }

    static void LanguageMenu(Transform language, Transform prefabs)
    {
        // The page template lives under the inactive prefabs root; its Text gets
        // LanguageDependantTextProperties like other translated texts.
        LanguagePage page = UI<LanguagePage>(prefabs, "LanguagePage");
        page.textLanguage = Label(page.transform, "Text", "");
        page.textLanguage.gameObject.AddComponent<LanguageDependantTextProperties>();

        LanguageList list = UI<LanguageList>(language, "List");
        list.sfxChangeLanguage = UISoundID.Button;
        // Yellow is the colour given to the language in use.
        list.languageInUsedColor = Color.yellow;
        list.languagePagePrefab = page;
        VerticalScrollSnap snap = UI<VerticalScrollSnap>(list.transform, "Snap");
        // The same RectTransform is the snap's screens container and, below, the list's container,
        // so the pages the list puts there are the ones the snap scrolls.
        snap._screensContainer = UI<RectTransform>(snap.transform, "Pages");
        snap.PrevButton = ClickSound(ButtonOf(list.transform, "Previous", "UI.Menu.Previous")).gameObject;
        snap.NextButton = ClickSound(ButtonOf(list.transform, "Next", "UI.Menu.Next")).gameObject;
        // The scroll snap starts disabled.
        snap.enabled = false;
        list.verticalScrollSnap = snap;
        list.container = snap._screensContainer;
        ButtonOf(list.transform, "ChooseButton", "UI.Menu.Language.Choose").onClick.AddListener(list.ChangeLanguage);

        // A Dropdown with a LanguageDropdown is offered beside the paged list.
        UI<Dropdown>(language, "Dropdown").gameObject.AddComponent<LanguageDropdown>();
        BackButton(language, "BackButton", "UI.Menu.Command.Back");
    }

    /// <summary>The modal message box: title, text and a hidden template button copied once per choice.</summary>
    static void MessageBox()
    {
        GameObject root = new GameObject("UIMessage");
        // The message box has its own Canvas, separate from the menu's "Canvas".
        root.AddComponent<Canvas>();
        UIMessageManager messages = root.AddComponent<UIMessageManager>();
        messages.defaultConfirmText = "UI.Menu.Command.Confirm";
        messages.screenContentCanvasGroup = UI<CanvasGroup>(root.transform, "Screen");
        messages.messageTitle = Label(messages.screenContentCanvasGroup.transform, "Title", "");
        messages.messageText = Label(messages.screenContentCanvasGroup.transform, "Text", "");
        messages.buttonsContainer = UI<HorizontalLayoutGroup>(messages.screenContentCanvasGroup.transform, "Buttons").gameObject;
        // The only child of Buttons: a "Choice" button with an empty label.
        Button(messages.buttonsContainer.transform, "Choice", "");
    }

    /// <summary>The menu-to-game transition: an animator whose "On" state starts loading the game scene.</summary>
    static void MenuToGameTransition()
    {
        GameObject root = new GameObject("MenuToGame");
        GameMenuTransitionManager transition = root.AddComponent<GameMenuTransitionManager>();
        Animator animator = UI<Animator>(root.transform, "Transition");
        var controller = new RuntimeAnimatorController("MainMenuToGame");
        // A bool parameter "On": true moves Off to On, false moves On to Offing, and Offing
        // returns to Off (the transition built with true).
        controller.AddParameter("On", AnimatorControllerParameterType.Bool);
        controller.AddState("Off", 0.1f);
        // The On state (0.5 s) calls event 1 through CallEventBehaviour; Offing (0.5 s) calls
        // event 5 through CallEventOnExitBehaviour.
        controller.AddState("On", 0.5f).AddBehaviour<CallEventBehaviour>(b => b.eventID = 1);
        controller.AddState("Offing", 0.5f).AddBehaviour<CallEventOnExitBehaviour>(b => b.eventID = 5);
        controller.AddTransition("Off", "On").When("On", AnimatorConditionMode.If);
        controller.AddTransition("On", "Offing").When("On", AnimatorConditionMode.IfNot);
        controller.AddTransition("Offing", "Off", true);
        animator.runtimeAnimatorController = controller;
        Transform selected = UI<RectTransform>(animator.transform, "SelectedSlot");
        // The transition animator starts inactive.
        animator.gameObject.SetActive(false);
        // _onBehaviourID must equal the eventID on the On state (1 here); if one changes, the
        // other must change with it.
        Set(transition, "_onBehaviourID", 1);
        Set(transition, "_mainMenuToGame", animator);
        Set(transition, "_selectedSlotContainer", selected);
        // The scene that the transition loads is named "InitGame".
        transition.gameScene = "InitGame";
    }

    // ---- small pieces of the menu ----

    /// <summary>A panel shown while its Switchable is on: visible, clickable and interactable, else hidden.</summary>
    static Switchable MenuPanel(Transform parent, string name)
    {
        Switchable panel = UI<Switchable>(parent, name);
        CanvasGroup group = panel.gameObject.AddComponent<CanvasGroup>();
        ShowGroup(group, false);
        // The lambdas capture this panel's own CanvasGroup, so each panel shows and hides only
        // itself.
        panel.eventOn.AddListener(() => ShowGroup(group, true));
        panel.eventOff.AddListener(() => ShowGroup(group, false));
        return panel;
    }

    static void ShowGroup(CanvasGroup group, bool on)
    {
        // All three are set together, so a hidden panel neither shows nor takes clicks or focus.
        group.alpha = on ? 1f : 0f;
        group.interactable = on;
        group.blocksRaycasts = on;
    }

    static MainMenuManager.LogoSetup Logo(Transform canvas, string name, UISoundID sound)
    {
        Image image = UI<Image>(canvas, name);
        image.gameObject.SetActive(false);
        return new MainMenuManager.LogoSetup { image = image, inSound = sound };
    }

    /// <summary>A text in the current language, sized for it.</summary>
    static Text TextOf(Transform parent, string name, string translationId)
    {
        // The text is looked up with Translate.Get once, when the menu is built;
        // LanguageDependantTextProperties is added on top.
        Text text = Label(parent, name, Translate.Get(translationId));
        text.gameObject.AddComponent<LanguageDependantTextProperties>();
        return text;
    }

    static Button ButtonOf(Transform parent, string name, string translationId)
    {
        Button button = Button(parent, name, Translate.Get(translationId));
        // Button must create a child named "Text"; if it does not, Find returns null and the
        // .gameObject access throws.
        button.transform.Find("Text").gameObject.AddComponent<LanguageDependantTextProperties>();
        return button;
    }

    /// <summary>The button plays the UI button sound when clicked.</summary>
    static Button ClickSound(Button button)
    {
        UISoundPlayer sound = button.gameObject.AddComponent<UISoundPlayer>();
        // attachToButton ties the button sound to this button.
        sound.attachToButton = true;
        sound.sound = UISoundID.Button;
        return button;
    }

    static void MenuButton(Transform parent, string name, string translationId, Switchable menu)
    {
        Button button = ButtonOf(parent, name, translationId);
        // ChangeMenuButtonMainMenu holds the panel this button opens, and ClickSound adds the
        // button sound.
        button.gameObject.AddComponent<ChangeMenuButtonMainMenu>().menuToOpen = menu;
        ClickSound(button);
    }

    /// <summary>A 0..1 slider 200 wide with a filled image; its children 0, 25, 50, 75 and 100 are points on the bar to click.</summary>
    static Slider VolumeSlider(Transform parent, string name)
    {
        Slider slider = UI<Slider>(parent, name);
        ((RectTransform)slider.transform).sizeDelta = new Vector2(200f, 20f);
        slider.fillRect = UI<Image>(slider.transform, "Fill").transform as RectTransform;
        foreach (int percent in new[] { 0, 25, 50, 75, 100 })
        {
            GameObject point = new GameObject(percent.ToString());
            point.transform.SetParent(slider.transform, false);
            // x is -100 + 2 × percent: 0 gives -100, 50 gives 0 and 100 gives +100, 200 units in
            // all, matching the slider's width.
            point.transform.localPosition = new Vector3(-100f + 2f * percent, 0f, 0f);
        }
        return slider;
    }

    static void PrefsToggle(Transform parent, string name, string translationId, PlayerPrefsManager.PlayerPrefsBoolEnum key, bool invertedShow)
    {
        Toggle toggle = UI<Toggle>(parent, name);
        TextOf(toggle.transform, "Text", translationId);
        // The toggle plays the button sound, through attachToToggle.
        UISoundPlayer sound = toggle.gameObject.AddComponent<UISoundPlayer>();
        sound.attachToToggle = true;
        sound.sound = UISoundID.Button;
        PlayerPrefsToggle prefs = toggle.gameObject.AddComponent<PlayerPrefsToggle>();
        prefs.playerPrefsBool = key;
        // The same invertedShow value goes to the toggle and, as offWhenSet, to its check mark, so
        // both follow the key the same way.
        prefs.invertedShow = invertedShow;
        // The check mark shows while the toggle is on.
        PlayerPrefsDependency check = UI<Image>(toggle.transform, "Checkmark").gameObject.AddComponent<PlayerPrefsDependency>();
        check.playerPrefsBool = key;
        check.offWhenSet = invertedShow;
    }

    static AudioClip MenuClip(string name, float seconds)
    {
        // The sample count is 44100 × seconds, truncated: 0.5 s gives 22050 samples and 120 s
        // gives 5292000. Clips are mono, 44100 Hz and not streamed.
        return AudioClip.Create(name, (int)(44100 * seconds), 1, 44100, false);
    }
}
