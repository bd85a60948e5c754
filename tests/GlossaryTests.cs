/*
 * Drives the camp glossary and the UI pieces around it (catalog, paged layout, selection
 * reactions, greyable labels and distance-based page fades) by loading the Game scene or building
 * small hierarchies, advancing EngineLoop, and asserting on the text, active flags, positions and
 * colors that result. Two static helpers read labels back: Titles collects the Title text of each
 * child of a container in sibling order, and TextAt reads the Text at a console path. Most objects
 * are created inside EngineLoop.Build so they come up together, and tests that end by asserting
 * EngineLoop.Errors is empty also check that nothing was logged along the way.
 */
using System.Collections.Generic;
using System.Linq;
using DialogueSystem;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Xunit;

public class GlossaryTests : ExtrasTest
{
    /// <summary>
    /// Yields one string per child, in sibling order. Every child must have a "Title" child
    /// carrying a Text; if one lacks it, the lambda dereferences null and throws instead of
    /// returning an empty title.
    /// </summary>
    static string[] Titles(Transform container)
    {
        return Enumerable.Range(0, container.childCount).Select(i => container.GetChild(i).Find("Title").GetComponent<Text>().text).ToArray();
    }

    /// <summary>
    /// A path that resolves to nothing throws here rather than yielding empty text, so an
    /// empty-string result always comes from an existing label.
    /// </summary>
    static string TextAt(string path)
    {
        return GameConsole.FindPath(path).GetComponent<Text>().text;
    }

    [Fact]
    public void CampGlossaryShowsLockedEntriesAsUnknownUntilUnlockedAndAnEntryFillsTheDetail()
    {
        // Holding INTERACT for a single Step and then releasing it gives one press. The two-second
        // run before it lets the scene settle, and the four-second run after it lets the camp menu
        // come up before its glossary button is clicked.
        SceneManager.LoadScene("Game");
        EngineLoop.Run(2f);
        Rewired.InputFeed.SetButton(RewiredConsts.Action.INTERACT, true);
        EngineLoop.Step();
        Rewired.InputFeed.SetButton(RewiredConsts.Action.INTERACT, false);
        EngineLoop.Run(4f);
        Click("CampMenu/Menu/Main/GlossaryButton");
        EngineLoop.Run(0.1f);

        GlossaryMenu menu = GameConsole.FindPath("CampMenu/Menu/Glossary").GetComponent<GlossaryMenu>();
        Transform pages = menu.transform.Find("Pages");
        // With no power-up unlocked, the two named entries show their titles and the two locked
        // ones show empty titles. Four pages also means the scroll snap holds four children, and
        // the first page is what the menu selects first.
        Assert.Equal(new[] { "Elder", "Sentinel", "", "" }, Titles(pages));
        Assert.True(pages.GetChild(2).Find("Locked").gameObject.activeSelf);
        Assert.Equal(4, menu.horizontalScrollSnap.ChildObjects.Length);
        Assert.Same(pages.GetChild(0).GetComponent<Selectable>(), menu.GetFirstSelectable());

        // UnlockEvent updates the pages that are already built, with no Step in between. The third
        // title fills in and its Locked marker hides, while the fourth page stays locked.
        PersistentSingleton<StoryManager>.instance.UnlockEvent(StoryEvent.PU_Stone_Dreams);
        Assert.Equal(new[] { "Elder", "Sentinel", "Stone of dreams", "" }, Titles(pages));
        Assert.False(pages.GetChild(2).Find("Locked").gameObject.activeSelf);
        // Clicking the still-locked fourth page leaves the detail title empty. Clicking the
        // unlocked third page fills both title and description, and plain selection without a
        // click also refreshes the detail, as the Sentinel description shows.
        EventSystem.Click(pages.GetChild(3).gameObject);
        Assert.Equal("", TextAt("CampMenu/Menu/Glossary/Detail/Title"));
        EventSystem.Click(pages.GetChild(2).gameObject);
        Assert.Equal("Stone of dreams", TextAt("CampMenu/Menu/Glossary/Detail/Title"));
        Assert.Equal("A heavy shot that costs 2 ammo.", TextAt("CampMenu/Menu/Glossary/Detail/Description"));
        EventSystem.current.SetSelectedGameObject(pages.GetChild(1).gameObject);
        Assert.Equal("Keeper of the hall", TextAt("CampMenu/Menu/Glossary/Detail/Description"));

        // CAMP_BACK is pressed for one step and released on the next. Afterwards the glossary no
        // longer resolves by path and the main menu's button is reachable again.
        Rewired.InputFeed.SetButton(RewiredConsts.Action.CAMP_BACK, true);
        EngineLoop.Step();
        Rewired.InputFeed.SetButton(RewiredConsts.Action.CAMP_BACK, false);
        EngineLoop.Step();
        Assert.Null(GameConsole.FindPath("CampMenu/Menu/Glossary"));
        Assert.NotNull(GameConsole.FindPath("CampMenu/Menu/Main/GlossaryButton"));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void HudMoneyAndMapBuiltBeforeThereIsAPlayerStartAndStopQuietly()
    {
        HUDMoney money = null;
        // A disabled GameManager and a HUD holding a money counter and a map are built, with no
        // player object anywhere in the scene.
        EngineLoop.Build(() =>
        {
            new GameObject("GameManager").AddComponent<GameManager>().enabled = false;
            Transform canvas = Scenes.Canvas("HUD");
            HUDScore score = Scenes.UI<HUDScore>(canvas, "Money");
            score.score = Scenes.Label(score.transform, "Score", "0");
            money = score.gameObject.AddComponent<HUDMoney>();
            Scenes.UI<MapManager>(canvas, "Map").scrollRect = Scenes.UI<ScrollRect>(canvas, "View");
        });
        // One Step runs the HUD's start with no player present. Disabling HUDMoney afterwards
        // covers its stop, and EngineLoop.Errors catches anything either phase logged.
        EngineLoop.Step();
        money.enabled = false;
        Assert.Equal("0", TextAt("HUD/Money/Score"));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void OlderGlossaryAddsEveryPowerupAndTogglesLockedAndUnlockedLooks()
    {
        // The character's title is a translation key, and the entry later shows "Set as base
        // camp", so the list shows the translated text rather than the key.
        DialogueCharacter shield = Scenes.Character("Shield", "UI.Camp.SetAsBase", "", StoryEvent.PU_Shield);
        Managers(new Powerup { storyEvent = StoryEvent.PU_Shield, character = shield });
        // The prefab sits under an inactive holder, so it never runs itself; the list clones it
        // once for each entry.
        GameObject holder = new GameObject("Prefabs");
        holder.SetActive(false);
        CharacterInfoShow prefab = Make<CharacterInfoShow>("Entry", holder.transform);
        prefab.title = Scenes.Label(prefab.transform, "Title", "");
        prefab.lockedObject = new GameObject("Locked");
        prefab.lockedObject.transform.SetParent(prefab.transform);
        prefab.unlockedObject = new GameObject("Unlocked");
        prefab.unlockedObject.transform.SetParent(prefab.transform);
        GlossarryList list = null;
        EngineLoop.Build(() =>
        {
            list = Make<GlossarryList>("List");
            list.infoShowPrefab = prefab;
            list.container = list.transform;
            // A single sublist with addPowerups set and no characters, so the only entry is the
            // one power-up passed to Managers.
            list.sublists.Add(new GlossarryList.ClossarySublist { addPowerups = true, characters = new List<DialogueCharacter>() });
        });
        EngineLoop.Run(0.1f);

        Transform entry = list.transform.GetChild(0);
        Assert.Equal(1, list.transform.childCount);
        Assert.Equal("Set as base camp", entry.Find("Title").GetComponent<Text>().text);
        Assert.True(entry.Find("Locked").gameObject.activeSelf);
        Assert.False(entry.Find("Unlocked").gameObject.activeSelf);
        // The entry is deactivated first so the test can show that unlocking the story event
        // reactivates it as well as swapping its Locked and Unlocked looks.
        entry.gameObject.SetActive(false);
        PersistentSingleton<StoryManager>.instance.UnlockEvent(StoryEvent.PU_Shield);
        Assert.True(entry.gameObject.activeSelf);
        Assert.False(entry.Find("Locked").gameObject.activeSelf);
        Assert.True(entry.Find("Unlocked").gameObject.activeSelf);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void CatalogClonesThreeNumberedTranslatedLevels()
    {
        GameObject holder = new GameObject("Prefabs");
        holder.SetActive(false);
        // Level-2 items carry only a number and a title. Level-1 items add a description and a
        // container for their level-2 children.
        CatalogItem lvl2 = Make<CatalogItem>("Item2", holder.transform);
        lvl2.itemNumberText = Scenes.Label(lvl2.transform, "Number", "");
        lvl2.itemTitle = Scenes.Label(lvl2.transform, "Title", "");
        CatalogItem lvl1 = Make<CatalogItem>("Item1", holder.transform);
        lvl1.itemNumberText = Scenes.Label(lvl1.transform, "Number", "");
        lvl1.itemTitle = Scenes.Label(lvl1.transform, "Title", "");
        lvl1.itemDesc = Scenes.Label(lvl1.transform, "Desc", "");
        lvl1.subItemsContainer = Scenes.UI<RectTransform>(lvl1.transform, "Items");
        lvl1.subItemPrefab = lvl2;
        CatalogInfoObject info = ScriptableObject.CreateInstance<CatalogInfoObject>();
        // The tree has a root titled "Catalog" and two level-1 elements. The first uses a title ID
        // that translates to "Camp discovered", has the description "First" and two children; the
        // second has a literal title, no description and an empty child array.
        info.rootElement = new CatalogInfoObject.RootElement
        {
            element = new CatalogInfoObject.Element { itemTitle = "Catalog" },
            lvl1Elements = new[]
            {
                new CatalogInfoObject.LVL1Element
                {
                    element = new CatalogInfoObject.Element { itemTitleID = "UI.Camp.Discovered", itemDesc = "First" },
                    lvl2Elements = new[] { Lvl2("a"), Lvl2("b") }
                },
                new CatalogInfoObject.LVL1Element { element = new CatalogInfoObject.Element { itemTitle = "Second" }, lvl2Elements = new CatalogInfoObject.LVL2Element[0] }
            }
        };
        CatalogItem root = null;
        EngineLoop.Build(() =>
        {
            Catalog catalog = Make<Catalog>("Catalog");
            root = Make<CatalogItem>("Root", catalog.transform);
            root.itemNumberText = Scenes.Label(root.transform, "Number", "");
            root.itemTitle = Scenes.Label(root.transform, "Title", "");
            root.subItemPrefab = lvl1;
            catalog.catalogInfo = info;
            catalog.highestItemContainer = root;
        });

        // Numbering starts at "0." on every level, the root included.
        Assert.Equal("0.", root.itemNumberText.text);
        Assert.Equal("Catalog", root.itemTitle.text);
        // GetComponentsInChildren also returns the root and every nested item, so only the root's
        // direct children are kept.
        CatalogItem[] items = root.GetComponentsInChildren<CatalogItem>().Where(i => i.transform.parent == root.transform).ToArray();
        Assert.Equal(new[] { "0.", "1." }, items.Select(i => i.itemNumberText.text));
        Assert.Equal(new[] { "Camp discovered", "Second" }, items.Select(i => i.itemTitle.text));
        // The description label is active only for the element that has a description.
        Assert.True(items[0].itemDesc.gameObject.activeSelf);
        Assert.False(items[1].itemDesc.gameObject.activeSelf);
        CatalogItem[] sub = items[0].subItemsContainer.GetComponentsInChildren<CatalogItem>();
        Assert.Equal(new[] { "0. a", "1. b" }, sub.Select(i => i.itemNumberText.text + " " + i.itemTitle.text));
        // An empty level-2 array leaves the sub-item container with no children at all.
        Assert.Equal(0, items[1].subItemsContainer.childCount);
    }

    /// <summary>
    /// Builds a level-2 element that sets only a literal title.
    /// </summary>
    static CatalogInfoObject.LVL2Element Lvl2(string title)
    {
        return new CatalogInfoObject.LVL2Element { element = new CatalogInfoObject.Element { itemTitle = title } };
    }

    [Fact]
    public void PagesLayoutStepsThroughPagesAndParksOrWrapsAtTheEnds()
    {
        PagesLayout layout = null;
        int lastReached = 0;
        EngineLoop.Build(() =>
        {
            layout = Make<PagesLayout>("Layout");
            layout.pagesContainer = layout.transform;
            for (int i = 0; i < 3; i++)
            {
                Make<PagesLayoutElement>("Page" + i, layout.transform);
            }
            // Counts how many times Next is called past the last page.
            layout.onNextLast.AddListener(() => lastReached++);
        });
        EngineLoop.Step();
        // Lists the indices of the active pages, comma-joined, so "" means no page is shown.
        System.Func<string> shown = () => string.Join(",", Enumerable.Range(0, 3).Where(i => layout.transform.GetChild(i).gameObject.activeSelf));

        // Trace: the layout starts on page 0 and two Next calls reach page 2. A third Next hides
        // every page and fires onNextLast once, and Previous brings page 2 back. With circular on,
        // Next wraps to page 0 and Previous wraps back to page 2.
        Assert.Equal("0", shown());
        layout.Next();
        layout.Next();
        Assert.Equal("2", shown());
        layout.Next();
        Assert.Equal("", shown());
        Assert.Equal(1, lastReached);
        layout.Previous();
        Assert.Equal("2", shown());
        layout.circular = true;
        layout.Next();
        Assert.Equal("0", shown());
        layout.Previous();
        Assert.Equal("2", shown());
    }

    [Fact]
    public void SelectionMovesMarkersShowsObjectsAndClickedPagesScroll()
    {
        Transform canvas = Scenes.Canvas("Canvas");
        RectTransform marker = Scenes.UI<RectTransform>(canvas, "Marker");
        // The marker starts at x = 30 and the mover sits at y = -40.
        marker.localPosition = new Vector3(30f, 0f, 0f);
        GameObject tip = new GameObject("Tip");
        SetActiveOnSelect shower = Make<SetActiveOnSelect>("ItemA", canvas);
        shower.gameObjectToEnable = tip;
        ChangePositionOnSelect mover = Scenes.UI<RectTransform>(canvas, "ItemB").gameObject.AddComponent<ChangePositionOnSelect>();
        mover.transform.localPosition = new Vector3(0f, -40f, 0f);
        mover.transformToChangePosition = marker;
        mover.changeY = true;

        // Selecting the first item activates the tip. Selecting the mover deactivates the tip and
        // moves the marker to (0, -40, 0), so its x of 30 does not survive. Clearing the selection
        // hides the marker.
        EventSystem.current.SetSelectedGameObject(shower.gameObject);
        Assert.True(tip.activeSelf);
        EventSystem.current.SetSelectedGameObject(mover.gameObject);
        Assert.False(tip.activeSelf);
        Assert.Equal(new Vector3(0f, -40f, 0f), marker.localPosition);
        EventSystem.current.SetSelectedGameObject(null);
        Assert.False(marker.gameObject.activeSelf);

        RectTransform snapRect = Scenes.UI<RectTransform>(canvas, "Snap");
        HorizontalScrollSnap snap = snapRect.gameObject.AddComponent<HorizontalScrollSnap>();
        snap._screensContainer = snapRect;
        ScrollSnapPage[] pages = { Make<ScrollSnapPage>("P0", snap.transform), Make<ScrollSnapPage>("P1", snap.transform), Make<ScrollSnapPage>("P2", snap.transform) };
        // One Step lets the scroll snap pick up its three pages before any of them is clicked.
        EngineLoop.Step();
        // Only the third page is given a number. Clicking it moves the snap to page 2, while
        // clicking P1, whose number was never set, moves it to page 0.
        pages[2].SetPageNumber(2);
        EventSystem.Click(pages[2].gameObject);
        Assert.Equal(2, snap.CurrentPage);
        EventSystem.Click(pages[1].gameObject);
        Assert.Equal(0, snap.CurrentPage);
    }

    [Fact]
    public void GreyablesSwapTheirLookAndPagesFadeWithDistance()
    {
        Transform canvas = Scenes.Canvas("Canvas");
        GameObject textObject = new GameObject("Label");
        // The label is built inactive so its grayed and ungrayed properties are in place before it
        // enables. Activating it then applies the ungrayed "Go".
        textObject.SetActive(false);
        GreyableText text = textObject.AddComponent<GreyableText>();
        text.whenNotGrayed = new GreyableText.TextProperties { translatedText = "Go", color = Color.white };
        text.whenGrayed = new GreyableText.TextProperties { translatedText = "No", color = Color.black };
        textObject.SetActive(true);
        Assert.Equal("Go", textObject.GetComponent<Text>().text);
        text.SetGrayed(true);
        Assert.Equal("No", textObject.GetComponent<Text>().text);
        Assert.Equal(Color.black, textObject.GetComponent<Text>().color);
        GreyableImage image = Make<GreyableImage>("Icon", canvas);
        image.imageOnEnabled = new Sprite("on");
        image.imageOnDisabled = new Sprite("off");
        // When grayed, the image shows the sprite assigned for the disabled state.
        image.SetGrayed(true);
        Assert.Equal("off", image.GetComponent<Image>().sprite.name);

        VerticalPageAnimation vertical = Make<VerticalPageAnimation>("Vertical", canvas);
        vertical.text = Scenes.Label(vertical.transform, "Text", "x");
        vertical.content = Scenes.UI<RectTransform>(vertical.transform, "Content");
        // At distance 2 the vertical page's text alpha is 0.6 and its content scale is 0.85, each
        // checked to three decimals.
        vertical.UpdateBasedOnDistance(2f);
        Assert.Equal(0.6f, vertical.text.color.a, 3);
        Assert.Equal(0.85f, vertical.content.localScale.x, 3);

        GlossaryPage page = Make<GlossaryPage>("Page", canvas);
        page.textTitle = Scenes.Label(page.transform, "Title", "t");
        page.textDescription = Scenes.Label(page.transform, "Desc", "d");
        page.imageRibbon = Scenes.UI<Image>(page.transform, "Ribbon");
        page.imageIcon = Scenes.UI<Image>(page.transform, "Icon");
        page.rectIcon = page.imageIcon.rectTransform;
        page.content = Scenes.UI<RectTransform>(page.transform, "Content");
        // At distance 0.2 the glossary page shows title alpha 0.4 and ribbon alpha 0.8, resizes
        // its content to 138 by 174.8, and places the icon at y = -69.
        page.UpdateBasedOnDistance(0.2f);
        Assert.Equal(0.4f, page.textTitle.color.a, 3);
        Assert.Equal(0.8f, page.imageRibbon.color.a, 3);
        Assert.Equal(new Vector2(138f, 174.8f), page.content.sizeDelta);
        Assert.Equal(-69f, page.rectIcon.anchoredPosition.y, 3);
    }
}
