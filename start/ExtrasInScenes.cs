using System.Collections.Generic;
using DialogueSystem;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// What a player reaches of the extras, built the way the scenes held them: the glossary of the camp menu, the cheat
/// activators and the touch controls.
/// </summary>
public static partial class Scenes
{
    /// <summary>A character asset: its translated name and info and the story event that unlocks it.</summary>
    public static DialogueCharacter Character(string name, string nameID, string infoID, StoryEvent storyEvent)
    {
        DialogueCharacter character = ScriptableObject.CreateInstance<DialogueCharacter>();
        character.name = name;
        character.nameID = nameID;
        character.infoID = infoID;
        character.storyEvent = storyEvent;
        return character;
    }

    /// <summary>
    /// The glossary page: a scroll snap of entries (the characters given, then the player's weapons and the powerups
    /// that add to the glossary), each a button that shows its character in the Detail panel; locked ones show as
    /// the unknown character.
    /// </summary>
    public static GlossaryMenu Glossary(Transform parent, DialogueCharacter unknown, bool addWeapons, params DialogueCharacter[] characters)
    {
        GameObject root = new GameObject("Glossary");
        root.transform.SetParent(parent, false);
        RectTransform pages = UI<RectTransform>(root.transform, "Pages");
        HorizontalScrollSnap snap = root.AddComponent<HorizontalScrollSnap>();
        snap._screensContainer = pages;
        snap.enabled = false;

        CharacterInfoShow detail = UI<CharacterInfoShow>(root.transform, "Detail");
        detail.characterIfUnknown = unknown;
        detail.title = Label(detail.transform, "Title", "");
        detail.description = Label(detail.transform, "Description", "");

        // The entry prefab, kept under an inactive holder so it never runs itself.
        GameObject holder = new GameObject("GlossaryPrefabs");
        holder.SetActive(false);
        GameObject entry = new GameObject("Entry");
        entry.transform.SetParent(holder.transform, false);
        entry.AddComponent<Image>();
        entry.AddComponent<SelectionButton>();
        entry.AddComponent<ScrollSnapPage>();
        CharacterSelectionButton button = entry.AddComponent<CharacterSelectionButton>();
        button.characterIfUnknown = unknown;
        button.title = Label(entry.transform, "Title", "");
        button.handlerObjects = new[] { detail.gameObject };

        GlossaryList list = root.AddComponent<GlossaryList>();
        list.infoShowPrefab = button;
        list.container = pages;
        list.horizontalScrollSnap = snap;
        list.sublists.Add(new GlossaryList.ClossarySublist
        {
            addWeapons = addWeapons,
            addPowerups = true,
            characters = new List<DialogueCharacter>(characters)
        });

        GlossaryMenu menu = root.AddComponent<GlossaryMenu>();
        menu.horizontalScrollSnap = snap;
        return menu;
    }
}
