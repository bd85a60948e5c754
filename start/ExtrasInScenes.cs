using System.Collections.Generic;
using Dandara.Cheat;
using Dandara.Input;
using DialogueSystem;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// What a player reaches of the extras, built the way the scenes held them: the glossary of the camp menu, the cheat
/// activators (the menu's hidden button sequence, the game's cheat actions) and the touch controls.
/// </summary>
public static partial class Scenes
{
    /// <summary>A character asset: its translated name and info and the story event that unlocks it.</summary>
    public static DialogueCharacter Character(string name, string nameID, string infoID, StoryEvent storyEvent)
    {
        DialogueCharacter character = Character(name, storyEvent);
        character.nameID = nameID;
        character.infoID = infoID;
        return character;
    }

    /// <summary>The Game scene's extras: the camp menu's glossary and the cheats.</summary>
    static void GameExtras(GameManager game, CampMenuManager camp)
    {
        CampGlossary(camp);
        GameCheats(game);
    }

    // ---- the glossary ----
    /// <summary>
    /// The camp menu's glossary page, opened by a Glossary button on the main page like the other pages: the people
    /// met, the player's weapons and the powerups that add to the glossary.
    /// </summary>
    public static void CampGlossary(CampMenuManager camp)
    {
        DialogueCharacter unknown = Character("Unknown", "", "", StoryEvent.None);
        GlossaryMenu glossary = Glossary(camp.campMenu.transform, unknown, true,
            Character("Elder", "Character.Elder", "", StoryEvent.None),
            Character("Sentinel", "Character.Sentinel", "Character.Sentinel.Info", StoryEvent.None));
        Switchable page = ShownWhenOn(glossary);
        var menus = new List<Switchable>(camp.otherMenus);
        menus.Add(page);
        camp.otherMenus = menus.ToArray();
        ChangeMenuButton open = Button(camp.mainMenu.transform, "GlossaryButton", "Glossary").gameObject.AddComponent<ChangeMenuButton>();
        open.menuToOpen = page;
        open.turnsOffMainMenu = true;
    }

    /// <summary>
    /// A glossary: a scroll snap of entries (the characters given, then the player's weapons if asked and the
    /// powerups that add to the glossary), each a button that shows its character in the Detail panel when selected
    /// or clicked; a locked entry shows "?" and the unknown character until its story event is unlocked.
    /// </summary>
    public static GlossaryMenu Glossary(Transform parent, DialogueCharacter unknown, bool addWeapons, params DialogueCharacter[] characters)
    {
        RectTransform root = UI<RectTransform>(parent, "Glossary");
        RectTransform pages = UI<RectTransform>(root, "Pages");
        HorizontalScrollSnap snap = root.gameObject.AddComponent<HorizontalScrollSnap>();
        snap._screensContainer = pages;
        snap.enabled = false;

        CharacterInfoShow detail = UI<CharacterInfoShow>(root, "Detail");
        detail.characterIfUnknown = unknown;
        detail.title = Label(detail.transform, "Title", "");
        detail.description = Label(detail.transform, "Description", "");

        // The entry prefab, under an inactive holder that goes wherever the glossary goes, so it never runs itself.
        GameObject holder = UI<RectTransform>(root, "Prefabs").gameObject;
        holder.SetActive(false);
        GameObject entry = UI<Image>(holder.transform, "Entry").gameObject;
        entry.AddComponent<SelectionButton>();
        CharacterSelectionButton button = entry.AddComponent<CharacterSelectionButton>();
        button.characterIfUnknown = unknown;
        button.title = Label(entry.transform, "Title", "");
        button.lockedObject = Label(entry.transform, "Locked", "?").gameObject;
        button.handlerObjects = new[] { detail.gameObject };

        GlossaryList list = root.gameObject.AddComponent<GlossaryList>();
        list.infoShowPrefab = button;
        list.container = pages;
        list.horizontalScrollSnap = snap;
        list.sublists.Add(new GlossaryList.ClossarySublist
        {
            addWeapons = addWeapons,
            addPowerups = true,
            characters = new List<DialogueCharacter>(characters)
        });

        GlossaryMenu menu = root.gameObject.AddComponent<GlossaryMenu>();
        menu.horizontalScrollSnap = snap;
        return menu;
    }

    // ---- cheats ----
    /// <summary>
    /// The game's cheats: the cheat actions 39-42 (up, up, down, down, left, right, left, right turns cheat mode on;
    /// then up and down buff, left and right pick a room shown in RoomToGo, up goes there) and a label shown only in
    /// cheat mode. Removed with the game's other persistent objects on quit.
    /// </summary>
    public static CheatModeManager GameCheats(GameManager game)
    {
        Transform canvas = Canvas("Cheats");
        CheatModeManager cheats = canvas.gameObject.AddComponent<CheatModeManager>();
        CheatModeManager.CheatButton up = CheatModeManager.CheatButton.Up, down = CheatModeManager.CheatButton.Down;
        CheatModeManager.CheatButton left = CheatModeManager.CheatButton.Left, right = CheatModeManager.CheatButton.Right;
        cheats.cheatButtonOrder = new[] { up, up, down, down, left, right, left, right };
        cheats.changeRoomControll.roomToGoFeedback = Label(canvas, "RoomToGo", "");
        cheats.changeRoomControll.roomsToGo = new[] { "Room1", "Room2", "Room3" };
        CheatModeLabel(canvas);
        var deleted = new List<GameObject>(game.objectsToDeleteOnQuit);
        deleted.Add(canvas.gameObject);
        game.objectsToDeleteOnQuit = deleted.ToArray();
        return cheats;
    }

    /// <summary>
    /// The menu's cheat activator: three small stars in the credits; pressing them in the order A, B, A, C turns
    /// cheat mode on (again: off), any other press turns it off. A label shows while cheat mode is on.
    /// </summary>
    public static CheatModeActivator MenuCheatActivator(Transform parent)
    {
        RectTransform root = UI<RectTransform>(parent, "Stars");
        CheatModeActivator activator = root.gameObject.AddComponent<CheatModeActivator>();
        Button a = Button(root, "StarA", "*");
        Button b = Button(root, "StarB", "*");
        Button c = Button(root, "StarC", "*");
        activator.orderOfButtonsToPress = new[] { a.gameObject, b.gameObject, a.gameObject, c.gameObject };
        foreach (Button star in new[] { a, b, c })
        {
            GameObject pressed = star.gameObject;
            star.onClick.AddListener(() => activator.Press(pressed));
        }
        CheatModeLabel(root);
        return activator;
    }

    static void CheatModeLabel(Transform parent)
    {
        OnlyEnabledInCheatMode only = parent.gameObject.AddComponent<OnlyEnabledInCheatMode>();
        only.enabledOnCheatMode.objects = new[] { Label(parent, "CheatMode", "Cheat mode").gameObject };
    }

    // ---- touch controls ----
    /// <summary>
    /// The touch overlay the input mode manager shows in touch mode: a left and a right screen area feeding the
    /// custom controller tagged "TouchScreen" (drag axes, hold, release and tap buttons), swapped while the
    /// InvertTouchControll preference is set.
    /// </summary>
    public static void TouchControls(InputModeManager input)
    {
        GameObject overlay = input.touchScreenController;
        overlay.AddComponent<Canvas>();
        ScreenInputArea left = UI<Image>(overlay.transform, "LeftArea").gameObject.AddComponent<ScreenInputArea>();
        ScreenInputArea right = UI<Image>(overlay.transform, "RightArea").gameObject.AddComponent<ScreenInputArea>();
        left.transform.localPosition = new Vector3(-Screen.width / 4f, 0f, 0f);
        right.transform.localPosition = new Vector3(Screen.width / 4f, 0f, 0f);
        LeftRightScreenInputController controller = overlay.AddComponent<LeftRightScreenInputController>();
        controller.customControllerTag = "TouchScreen";
        controller.leftArea = left;
        controller.rightArea = right;
        controller.playerPrefsInvert = PlayerPrefsManager.PlayerPrefsBoolEnum.InvertTouchControll;
    }
}
