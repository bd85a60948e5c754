/*
 * Drives the splash and main menu through clicks, Rewired actions and the engine clock. Results
 * are read from sub-menu CanvasGroup alphas, playing clips, PlayerPrefs, the audio mixer and the
 * language manager. MainMenuTest resets run-wide statics on creation and disposal, and provides
 * the path lookups and the two routes into the menu. Cases spanning two runs call
 * EngineLoop.Reset, FreshRun and Scenes.Register before starting again, so PlayerPrefs carry the
 * earlier run's choices into the next.
 */
using System;
using System.IO;
using System.Reflection;
using Dandara.Save;
using System.Linq;
using Dandara.Audio;
using SmartLocalization;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Base of the main menu and save tests: the game's run-wide statics back at their start values, and the ways
/// into the menu that the start takes.
/// </summary>
public abstract class MainMenuTest : GameTest, IDisposable
{
    /// <summary>
    /// FreshRun plus an English system language means each case starts a run as from launch, with
    /// English as the device default.
    /// </summary>
    protected MainMenuTest()
    {
        FreshRun();
        Application.systemLanguage = SystemLanguage.English;
    }

    /// <summary>Leaves no listener of this test's menu behind, and the save system ready as the menu leaves it.</summary>
    public new void Dispose()
    {
        // MainMenuTest lists IDisposable itself, so the interface call maps to this new Dispose.
        // The base clean-up runs first, then the statics are reset and the file system
        // re-initialised.
        base.Dispose();
        FreshRun();
        FileSystemManager.Init();
    }

    /// <summary>
    /// Holds the action for one step, then releases it for one more, so it reads as a single press
    /// and release rather than a held button.
    /// </summary>
    protected static void Press(int action)
    {
        Rewired.InputFeed.SetButton(action, true);
        EngineLoop.Step();
        Rewired.InputFeed.SetButton(action, false);
        EngineLoop.Step();
    }

    /// <summary>Splash, then its launch button: the main menu, as a new run starts it.</summary>
    protected static void StartToMainMenu()
    {
        // Scene 0 is the splash; one step lets it start before the launch button is clicked.
        SceneManager.LoadScene(0);
        EngineLoop.Step();
        Click("Canvas/LaunchButton");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    /// <summary>Back in the menu later in a run: warning and logos were shown, the title menu comes up.</summary>
    protected static void StartToTitle()
    {
        // Set before loading, so the menu skips the save warning and logos; 1.6 s then brings the
        // title in.
        MainMenuManager.HAS_SHOWN_LOGOS = true;
        StartToMainMenu();
        EngineLoop.Run(1.6f);
        Assert.True(IsOn("Title"));
    }

    protected static GameObject Find(string path)
    {
        // Asserts with the path instead of returning null, so an absent object fails at the lookup
        // and not later as a null reference.
        GameObject go = GameConsole.FindPath(path);
        Assert.True(go != null, "no active object at " + path);
        return go;
    }

    protected static string TextAt(string path)
    {
        return Find(path).GetComponent<Text>().text;
    }

    /// <summary>A sub-menu under Canvas is showing.</summary>
    protected static bool IsOn(string menu)
    {
        // Only exactly 1 counts, so a menu caught mid-fade reads as off.
        return Find("Canvas/" + menu).GetComponent<CanvasGroup>().alpha == 1f;
    }

    /// <summary>The clips the sound effects manager is playing now.</summary>
    protected static string[] Playing()
    {
        // Lists every playing SoundSource by clip name; a clip appears more than once if several
        // sources play it.
        return Object.FindObjectsOfType<SoundSource>().Where(s => s.IsPlaying).Select(s => s.Audio.clip.name).ToArray();
    }

    protected static string Pref(string key)
    {
        // Returns null for an absent key, so unsaved and saved-empty can be told apart.
        return PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key) : null;
    }
}

public class MenuTests : MainMenuTest
{
    [Fact]
    public void LanguageStartUpTakesTheSavedLanguageOnTheNextRun()
    {
        SceneManager.LoadScene(0);
        EngineLoop.Step();
        // A fresh run with no saved language starts in English, with the launch text at size 30.
        Assert.Equal("en", LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
        Assert.Equal(30, Find("Canvas/LaunchButton/Text").GetComponent<Text>().fontSize);

        // The menu of that run saved another language; the next run starts in it, its texts at its size ratio.
        PlayerPrefs.SetString(LanguageSystemInit.PLAYER_PREFS_LANGCODE, "pt-BR");
        // Reset, FreshRun and Register start the next run; the saved PlayerPrefs key is what
        // carries over.
        EngineLoop.Reset();
        FreshRun();
        Scenes.Register();
        StartToTitle();
        Assert.Equal("pt-BR", LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
        Assert.Equal("Jogar", TextAt("Canvas/Title/PlayButton/Text"));
        Assert.Equal(12, Find("Canvas/Title/PlayButton/Text").GetComponent<Text>().fontSize);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void LanguageChoiceOrderDeviceCulturePortugueseSystemSavedThenForcedDefault()
    {
        // Resets the engine, then sets or clears the saved code and sets the device language. It
        // builds only the prefs manager and the language start-up, and returns the loaded culture
        // code.
        string Init(SystemLanguage system, string saved, bool force)
        {
            EngineLoop.Reset();
            if (saved != null) PlayerPrefs.SetString(LanguageSystemInit.PLAYER_PREFS_LANGCODE, saved);
            else PlayerPrefs.DeleteAll();
            Application.systemLanguage = system;
            EngineLoop.Build(() =>
            {
                new GameObject("Prefs").AddComponent<PlayerPrefsManager>().icon = new GameObject("Icon").AddComponent<Image>();
                new GameObject("Init").AddComponent<LanguageSystemInit>().forceDefaultLanguage = force;
            });
            return LanguageManager.Instance.CurrentlyLoadedCulture.languageCode;
        }

        // With no save, an English device gives en, a Portuguese one pt-BR, and German has no
        // match and falls back to en. An unknown saved xx also gives en. Forcing the default
        // ignores both a saved pt-BR and a Portuguese device.
        Assert.Equal("en", Init(SystemLanguage.English, null, false));
        Assert.Equal("pt-BR", Init(SystemLanguage.Portuguese, null, false));
        Assert.Equal("en", Init(SystemLanguage.German, null, false));
        Assert.Equal("en", Init(SystemLanguage.English, "xx", false));
        Assert.Equal("en", Init(SystemLanguage.Portuguese, "pt-BR", true));
    }

    [Fact]
    public void TitleSequenceWaitsForContinueThenLogosMusicAndTitleMenu()
    {
        StartToMainMenu();
        // Five seconds in, the save warning still shows at full alpha: it waits for Continue, and
        // the credits action does nothing meanwhile.
        EngineLoop.Run(5f);
        Assert.Equal(1f, Find("Canvas/SaveWarning").GetComponent<CanvasGroup>().alpha);
        Find("Canvas/SaveWarning/Continue");
        Press(RewiredConsts.Action.MENU_CREDITS);
        Assert.False(IsOn("Title") || IsOn("Credits"));

        // Continue plays the button sound. 1.2 s later the warning is gone and the first logo
        // plays its intro clip.
        Press(RewiredConsts.Action.CONTINUE);
        Assert.Contains("Button", Playing());
        EngineLoop.Run(1.2f);
        Assert.Null(GameConsole.FindPath("Canvas/SaveWarning"));
        Find("Canvas/Logo1");
        Assert.Contains("Level_Introduction", Playing());
        // Rise_Flag plays after 4 s more. After another 4 s the logos give way to the title image
        // and main theme, and the title menu comes on 1.5 s later.
        EngineLoop.Run(4f);
        Assert.Contains("Rise_Flag", Playing());
        EngineLoop.Run(4f);
        Assert.Null(GameConsole.FindPath("Canvas/Logo1"));
        Find("Canvas/TitleImage");
        Assert.Equal(MusicID.MainTheme, MusicManager.instance.GetCurrentMusic());
        Assert.Equal("MainTheme", MusicManager.instance.GetComponent<AudioSource>().clip.name);
        EngineLoop.Run(1.5f);
        Assert.True(IsOn("Title"));
        Find("Canvas/Particles");
        // The flag is set once the logos have run, so a later load of MainMenu in the same run
        // skips them.
        Assert.True(MainMenuManager.HAS_SHOWN_LOGOS);

        // Back to the menu in the same run: no warning, no logos.
        SceneManager.LoadScene("MainMenu");
        EngineLoop.Step();
        Assert.Null(GameConsole.FindPath("Canvas/SaveWarning"));
        EngineLoop.Run(1.6f);
        Assert.True(IsOn("Title"));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void OptionsDuringTheLogosSkipsThem()
    {
        StartToMainMenu();
        // After the warning's Continue and 3 s into the logos, the options action removes both
        // logos at once and lands on the title, not on options.
        EngineLoop.Run(1.1f);
        Press(RewiredConsts.Action.CONTINUE);
        EngineLoop.Run(3f);
        Find("Canvas/Logo1");
        Press(RewiredConsts.Action.MENU_OPTIONS);
        Assert.Null(GameConsole.FindPath("Canvas/Logo1"));
        Assert.Null(GameConsole.FindPath("Canvas/Logo2"));
        EngineLoop.Run(1.5f);
        Assert.True(IsOn("Title"));
        Assert.False(IsOn("Options"));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void MenuNavigationByActionsAndButtonsAndQuitFromTheTitle()
    {
        StartToTitle();
        // The same action opens options and closes them again, with Button and then Return sounds.
        Press(RewiredConsts.Action.MENU_OPTIONS);
        Assert.True(IsOn("Options") && !IsOn("Title"));
        Assert.Contains("Button", Playing());
        Press(RewiredConsts.Action.MENU_OPTIONS);
        Assert.True(IsOn("Title"));
        Assert.Contains("Return", Playing());
        Press(RewiredConsts.Action.MENU_CREDITS);
        Assert.True(IsOn("Credits"));
        // UI_CANCEL closes credits back to the title.
        Press(RewiredConsts.Action.UI_CANCEL);
        Assert.True(IsOn("Title") && !IsOn("Credits"));

        // The 0.6 s waits let earlier clips end, so after the Language back button, Return is the
        // only clip playing.
        EngineLoop.Run(0.6f);
        Click("Canvas/Title/OptionsButton");
        Assert.Contains("Button", Playing());
        Click("Canvas/Options/LanguageButton");
        Assert.True(IsOn("Language") && !IsOn("Options"));
        EngineLoop.Run(0.6f);
        Click("Canvas/Language/BackButton");
        Assert.Equal(new[] { "Return" }, Playing());
        Assert.True(IsOn("Options"));
        // MoreButton opens Options2, whose back button returns to Options rather than to the
        // title.
        Click("Canvas/Options/MoreButton");
        Click("Canvas/Options2/BackButton");
        Assert.True(IsOn("Options"));
        Click("Canvas/Options/BackButton");
        Assert.True(IsOn("Title"));

        // A selected button keeps cancel for itself; with nothing selected, back from the title quits.
        Press(RewiredConsts.Action.UI_CANCEL);
        Assert.False(Application.isQuitRequested);
        // Only the quit button sets the quit request here.
        Click("Canvas/Title/QuitButton");
        Assert.True(Application.isQuitRequested);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ChoosingAnotherLanguageSavesItAndReloadsTheMenuInIt()
    {
        StartToTitle();
        Click("Canvas/Title/OptionsButton");
        Click("Canvas/Options/LanguageButton");
        // Previous moves the list to pt-BR. Choosing it plays Button and closes the language menu,
        // and 0.3 s later both the culture and the saved key are pt-BR.
        Click("Canvas/Language/List/Previous");
        Click("Canvas/Language/List/ChooseButton");
        Assert.Contains("Button", Playing());
        Assert.False(IsOn("Language"));
        EngineLoop.Run(0.3f);

        Assert.Equal("pt-BR", LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
        Assert.Equal("pt-BR", Pref(LanguageSystemInit.PLAYER_PREFS_LANGCODE));
        // The menu comes back in the new language, with the title showing Jogar after 1.6 s.
        EngineLoop.Run(1.6f);
        Assert.True(IsOn("Title"));
        Assert.Equal("Jogar", TextAt("Canvas/Title/PlayButton/Text"));

        // The dropdown changes it back the same way.
        Find("Canvas/Language/Dropdown").GetComponent<Dropdown>().value = 0;
        // One step applies the dropdown choice: en is loaded and saved, and after the reload the
        // title reads Play.
        EngineLoop.Step();
        Assert.Equal("en", LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
        Assert.Equal("en", Pref(LanguageSystemInit.PLAYER_PREFS_LANGCODE));
        EngineLoop.Run(1.6f);
        Assert.Equal("Play", TextAt("Canvas/Title/PlayButton/Text"));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ChoosingTheCurrentLanguageIsRejected()
    {
        StartToTitle();
        Click("Canvas/Title/OptionsButton");
        Click("Canvas/Options/LanguageButton");
        // Choosing without moving the list picks en, which is already loaded. The disabled sound
        // plays, the menu stays open after 1 s, and nothing is saved.
        Click("Canvas/Language/List/ChooseButton");
        Assert.Contains("ButtonDisabled", Playing());
        EngineLoop.Run(1f);
        Assert.True(IsOn("Language"));
        // Each page has its own language's size (pt-BR: 0.8 of 14), however often the format is applied.
        LanguagePage[] pages = Find("Canvas/Language/List").GetComponentsInChildren<LanguagePage>();
        Assert.Equal(new[] { "pt-BR 12", "en 14" }, pages.Select(p => p.cultureInfo.languageCode + " " + p.textLanguage.fontSize));
        Assert.Equal("en", LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
        // Null means the key was never written, not that en was written to it.
        Assert.Null(Pref(LanguageSystemInit.PLAYER_PREFS_LANGCODE));
    }

    [Fact]
    public void VolumeSlidersSetTheMixerInDecibelsAndTheNextRunRestoresThem()
    {
        StartToTitle();
        Click("Canvas/Title/OptionsButton");
        // The 25 mark sets 0.25, and 20·log10(0.25) ≈ -12.04 dB. The 0 mark has no finite
        // logarithm and comes out at the -144 dB floor.
        Click("Canvas/Options/Volume/SFXSlider/25");
        Assert.Contains("Slider_Slide", Playing());
        Click("Canvas/Options/Volume/MusicSlider/0");
        AudioMixer mixer = VolumeManager.instance.mainVolumeMixer;
        float db;
        Assert.True(mixer.GetFloat("SFXVolume", out db));
        Assert.Equal(-12.04f, db, 2);
        Assert.True(mixer.GetFloat("MusicVolume", out db));
        Assert.Equal(-144f, db);
        // PlayerPrefs keep the slider values, not decibels. The default of 1 in the music read
        // shows the key was really written as 0.
        Assert.Equal(0.25f, PlayerPrefs.GetFloat("SFXVolume"));
        Assert.Equal(0f, PlayerPrefs.GetFloat("MusicVolume", 1f));

        // In the next run, the mixer and both sliders are restored from PlayerPrefs, and restoring
        // them plays no slide sound.
        EngineLoop.Reset();
        FreshRun();
        Scenes.Register();
        StartToTitle();
        Assert.True(VolumeManager.instance.mainVolumeMixer.GetFloat("SFXVolume", out db));
        Assert.Equal(-12.04f, db, 2);
        Assert.Equal(0.25f, Find("Canvas/Options/Volume/SFXSlider").GetComponent<Slider>().value, 3);
        Assert.Equal(0f, Find("Canvas/Options/Volume/MusicSlider").GetComponent<Slider>().value, 3);
        Assert.Empty(Playing());
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void PreferenceTogglesSaveShowTheIconAndTheirDependants()
    {
        StartToTitle();
        Click("Canvas/Title/OptionsButton");
        Click("Canvas/Options/MoreButton");
        // Before any click, the statistics info is hidden and rumble is checked.
        Assert.Null(GameConsole.FindPath("Canvas/Options2/StatisticsInfo"));
        Find("Canvas/Options2/RumbleToggle/Checkmark");

        Click("Canvas/Options2/StatisticsToggle");
        Click("Canvas/Options2/RumbleToggle");
        // Each toggle saves under BoolEnum plus its number: statistics under 1 and rumble under 4.
        // Both store 1 here, rumble while its checkmark goes away, and the prefs file in dataPath
        // gets the key as well.
        Assert.Equal(1, PlayerPrefs.GetInt("BoolEnum1"));
        Assert.Equal(1, PlayerPrefs.GetInt("BoolEnum4"));
        Assert.Contains("BoolEnum1", File.ReadAllText(Path.Combine(dataPath, "playerprefs.txt")));
        Find("Canvas/Options2/StatisticsInfo");
        Find("Canvas/Options2/StatisticsToggle/Checkmark");
        Assert.Null(GameConsole.FindPath("Canvas/Options2/RumbleToggle/Checkmark"));
        // The save icon fades: it is partly visible 0.5 s in and removed after 3.1 s.
        Image icon = Find("PlayerPrefsManager/SaveIcon").GetComponent<Image>();
        EngineLoop.Run(0.5f);
        Assert.InRange(icon.color.a, 0.1f, 0.9f);
        EngineLoop.Run(2.6f);
        Assert.Null(GameConsole.FindPath("PlayerPrefsManager/SaveIcon"));

        Click("Canvas/Options2/StatisticsToggle");
        // The default of 5 in the read shows that 0 was written, rather than the key being
        // removed.
        Assert.Equal(0, PlayerPrefs.GetInt("BoolEnum1", 5));
        Assert.Null(GameConsole.FindPath("Canvas/Options2/StatisticsInfo"));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void LegacyPreferenceKeysMigrateOnceAndCleanupClearsAll()
    {
        // Three legacy keys are set before the menu starts. Start-up moves them into BoolEnum keys
        // and deletes the old names.
        PlayerPrefs.SetInt("GameBeaten", 1);
        PlayerPrefs.SetInt("ShowStatistics", 1);
        PlayerPrefs.SetInt("ParallaxDisabled", 1);
        StartToTitle();
        PlayerPrefsManager prefs = PlayerPrefsManager.instance;
        Assert.False(PlayerPrefs.HasKey("GameBeaten") || PlayerPrefs.HasKey("ShowStatistics") || PlayerPrefs.HasKey("ParallaxDisabled"));
        Assert.True(prefs.GetBool(PlayerPrefsManager.PlayerPrefsBoolEnum.GameBeaten));
        Assert.True(prefs.GetBool(PlayerPrefsManager.PlayerPrefsBoolEnum.StatisticsShowEnabled));
        // ParallaxDisabled becomes LowGraphics, and cloud save reads on without any legacy key.
        Assert.True(prefs.GetBool(PlayerPrefsManager.PlayerPrefsBoolEnum.LowGraphics));
        Assert.True(prefs.GetBool(PlayerPrefsManager.PlayerPrefsBoolEnum.CloudSaveEnabled));
        // BoolEnum2 holds LowGraphics and only a stored 1 reads true, so 7 reads false; None reads
        // false.
        PlayerPrefs.SetInt("BoolEnum2", 7);
        Assert.False(prefs.GetBool(PlayerPrefsManager.PlayerPrefsBoolEnum.LowGraphics));
        Assert.False(prefs.GetBool(PlayerPrefsManager.PlayerPrefsBoolEnum.None));

        Click("Canvas/Title/OptionsButton");
        Click("Canvas/Options/MoreButton");
        Find("Canvas/Options2/StatisticsInfo");
        // Reset deletes the BoolEnum keys and turns off the statistics toggle, its info and its
        // checkmark.
        Click("Canvas/Options2/ResetButton");
        Assert.False(PlayerPrefs.HasKey("BoolEnum1") || PlayerPrefs.HasKey("BoolEnum3"));
        Assert.False(Find("Canvas/Options2/StatisticsToggle").GetComponent<Toggle>().isOn);
        Assert.Null(GameConsole.FindPath("Canvas/Options2/StatisticsInfo"));
        Assert.Null(GameConsole.FindPath("Canvas/Options2/StatisticsToggle/Checkmark"));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ASavedSlotShowsItsMoneyInItsOwnBox()
    {
        // A minimal save with game, player and story entries, written to Slot1 before the menu
        // starts so the load menu lists it.
        var state = new SaveManager.SaveState();
        state.savedObjects[GameManager.SAVE_ID_GAME_STATE] = new GameManager.GameState { currentRoomNameID = "Map.Room1" };
        state.savedObjects[PlayerController.SAVE_ID_PLAYER_STATE] = new PlayerController.PlayerState { maxHealth = 1, currentMoney = 12 };
        state.savedObjects[StoryManager.SAVE_ID_STORY_STATE] = new System.Collections.Generic.List<StoryEvent>();
        FileSystemManager.Init();
        FileSystemManager.SaveSaveState("Slot1", state);
        StartToTitle();
        Click("Canvas/Title/PlayButton");

        // A slot whose money label sits in a box of its own, beside the file's other details.
        GameObject box = new GameObject("MoneyBox");
        box.transform.SetParent(Find("Canvas/Load/Slots/Slot1").transform, false);
        Find("Canvas/Load/Slots/Slot1/Info/Money").transform.SetParent(box.transform, false);
        // ReSync and a step refresh the slot after the move; the money label is then found in its
        // new box, showing 12.
        FileSystemManager.ReSync();
        EngineLoop.Step();
        Assert.Equal("12", TextAt("Canvas/Load/Slots/Slot1/MoneyBox/Money"));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void FadesSwitchBothWaysFollowTheirEnableModeAndSignalTheirChildren()
    {
        CanvasGroupFade group = null;
        Fade shown = null, parent = null, child = null;
        EngineLoop.Build(() =>
        {
            // fadeDuration is 0.5, so each 0.6 s run ends a fade: Switch fades the group in to 1,
            // and the next Switch fades it back out to 0.
            group = new GameObject("Group").AddComponent<CanvasGroupFade>();
            group.fadeDuration = 0.5f;
            shown = new GameObject("Shown").AddComponent<Fade>();
            shown.gameObject.AddComponent<SpriteRenderer>();
            // Shown fades in when enabled, so it starts white and a Switch fades it to black.
            shown.enableMode = Fade.AwakingMode.IN;
            parent = new GameObject("Parent").AddComponent<Fade>();
            parent.gameObject.AddComponent<SpriteRenderer>();
            // Parent does nothing on awake, fades in when enabled, and passes its fades on to
            // child fades. The child, with default modes, starts black.
            parent.awakeMode = Fade.AwakingMode.DO_NOTHING;
            parent.enableMode = Fade.AwakingMode.IN;
            parent.signalsToChildFades = true;
            child = new GameObject("Child").AddComponent<Fade>();
            child.transform.SetParent(parent.transform);
            child.gameObject.AddComponent<SpriteRenderer>();
        });
        CanvasGroup alpha = group.GetComponent<CanvasGroup>();
        group.Switch();
        EngineLoop.Run(0.6f);
        Assert.Equal(1f, alpha.alpha);
        group.Switch();
        EngineLoop.Run(0.6f);
        Assert.Equal(0f, alpha.alpha);

        // Enabled faded in: it shows the in colour, so switching fades it out.
        Assert.Equal(Color.white, shown.rend.color);
        shown.Switch();
        EngineLoop.Run(1.1f);
        Assert.Equal(Color.black, shown.rend.color);

        Assert.Equal(Color.white, parent.rend.color);
        Assert.Equal(Color.black, child.rend.color);
        // Parent fading in signals the child, which turns white.
        parent.FadeIn();
        EngineLoop.Run(1.1f);
        Assert.Equal(Color.white, child.rend.color);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void LinksOpenTheWebsiteAndShowThePrivacyError()
    {
        StartToTitle();
        Click("Canvas/Title/OptionsButton");
        Click("Canvas/Options/MoreButton");
        // The website button opens one address.
        Click("Canvas/Options2/WebsiteButton");
        Assert.Equal(new[] { "https://example.org/" }, Application.openedURLs);

        // The privacy button shows a UI message instead. After 0.6 s the screen is at full alpha
        // with its title, text and one Confirm choice.
        Click("Canvas/Options2/PrivacyButton");
        EngineLoop.Run(0.6f);
        Assert.Equal(1f, Find("UIMessage/Screen").GetComponent<CanvasGroup>().alpha);
        Assert.Equal("Privacy page unavailable", TextAt("UIMessage/Screen/Title"));
        Assert.Equal("No network: the privacy service cannot be reached", TextAt("UIMessage/Screen/Text"));
        Assert.Equal("Confirm", TextAt("UIMessage/Screen/Buttons/Choice(Clone)/Text"));
        // Confirm closes the message. The single opened URL shows the privacy button opened
        // nothing.
        Click("UIMessage/Screen/Buttons/Choice(Clone)");
        EngineLoop.Run(0.6f);
        Assert.Null(GameConsole.FindPath("UIMessage/Screen"));
        Assert.Single(Application.openedURLs);
        Assert.Empty(EngineLoop.Errors);
    }
}
