/*
 * Checks how the input mode manager follows the last active controller: mode, glyph art, overlays,
 * layout, cursor and controller family. It also covers fake controller buttons, touch areas
 * feeding axes, and default UI selection. BuildModes builds the managers, both overlays and a JUMP
 * glyph, and subscribes to mode changes before the first step, so modeChanges opens with the
 * start-up mode. Controllers are switched through InputFeed. Results are read back from the
 * manager, the glyph, Cursor, ReInput's player 0 and the event system.
 */
using System.Collections.Generic;
using Dandara.Input;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Mode = Dandara.Input.InputModeManager.InputMode;
using MapID = Dandara.Input.InputModeManager.ControllerUIMapID;

public class InputTests : ExtrasTest
{
    InputModeManager modes;
    ControllerUI glyph;
    /// <summary>
    /// Shared between BuildModes and the tests. xUnit makes a new instance per test, so this list
    /// starts empty each time.
    /// </summary>
    readonly List<Mode> modeChanges = new List<Mode>();

    /// <summary>The input mode manager with its two overlays and one glyph (for JUMP), as the scenes hold them.</summary>
    void BuildModes()
    {
        EngineLoop.Build(() =>
        {
            new GameObject("RewiredCategoryAndLayoutManager").AddComponent<RewiredCategoryAndLayoutManager>();
            modes = Make<InputModeManager>("InputModeManager");
            modes.touchScreenController = new GameObject("Touch");
            modes.mouseScreenController = new GameObject("Mouse");
            // Only JUMP gets an entry, so a lookup for any other action finds nothing.
            modes.uiArtMaps.UIEntries = new[]
            {
                new InputModeManager.ControllerUIMap.ActionIDArtPair
                {
                    actionID = RewiredConsts.Action.JUMP, xboxArt = new Sprite("xbox"), switchArt = new Sprite("switch"),
                    ps4Art = new Sprite("ps4"), mfiArt = new Sprite("mfi"), mouseAndKeyboardArt = new Sprite("mouse")
                }
            };
            glyph = Make<ControllerUI>("JumpGlyph", Scenes.Canvas("Canvas"));
            glyph.action = RewiredConsts.Action.JUMP;
            glyph.icon = glyph.gameObject.AddComponent<Image>();
        });
        // Subscribed before the first step, so the start-up Touch mode is recorded as the first
        // entry.
        modes.OnChangeInputMode += m => modeChanges.Add(m);
        EngineLoop.Step();
    }

    static int Layout()
    {
        // Reads the manager's private _layout by reflection. If the field is renamed, GetField
        // returns null and this call throws.
        return (int)typeof(RewiredCategoryAndLayoutManager).GetField("_layout", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
            .GetValue(PersistentSingleton<RewiredCategoryAndLayoutManager>.instance);
    }

    [Fact]
    public void InputModeFollowsTheLastControllerAndSwapsGlyphsOverlaysLayoutAndCursor()
    {
        BuildModes();
        // The manager starts in Touch, with the touch overlay shown and the gamepad glyph hidden.
        Assert.Equal(Mode.Touch, modes.Mode);
        Assert.True(modes.touchScreenController.activeSelf);
        Assert.False(glyph.gameObject.activeSelf);

        // A DualShock name gives Gamepad mode, PS4 art and a hidden, locked cursor, while the
        // touch overlay stays active.
        InputFeed.SetLastActiveController(ControllerType.Joystick, "Sony DualShock 4");
        Assert.Equal(Mode.Gamepad, modes.Mode);
        Assert.True(glyph.gameObject.activeSelf);
        Assert.Equal("ps4", glyph.icon.sprite.name);
        Assert.False(Cursor.visible);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        Assert.True(modes.touchScreenController.activeSelf);

        InputFeed.SetLastActiveController(ControllerType.Joystick, "Nintendo Switch Pro Controller");
        Assert.Equal("switch", glyph.icon.sprite.name);
        // Switch pads take layout 1; mouse and keyboard, below, take layout 0.
        Assert.Equal(1, Layout());

        // The mouse press counts only with a mouse present, and only after a step lets the manager
        // see the click.
        KeyboardFeed.MousePresent = true;
        InputFeed.SetMouseButton(0, true);
        EngineLoop.Step();
        Assert.Equal(Mode.MouseAndKeyboard, modes.Mode);
        Assert.Equal("mouse", glyph.icon.sprite.name);
        Assert.Equal(0, Layout());
        Assert.True(Cursor.visible);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(modes.mouseScreenController.activeSelf);
        Assert.False(modes.touchScreenController.activeSelf);

        // The button is released first, so the next step sees only the touch.
        InputFeed.SetMouseButton(0, false);
        InputFeed.SetTouchCount(1);
        EngineLoop.Step();
        Assert.Equal(Mode.Touch, modes.Mode);
        Assert.False(glyph.gameObject.activeSelf);
        Assert.True(modes.touchScreenController.activeSelf);
        Assert.False(modes.mouseScreenController.activeSelf);
        // The four modes in order of change, the first coming from start-up.
        Assert.Equal(new[] { Mode.Touch, Mode.Gamepad, Mode.MouseAndKeyboard, Mode.Touch }, modeChanges);
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void ControllerFamilyComesFromTagsOrTheFirstMatchingNameAndMissingArtIsNull()
    {
        BuildModes();
        int uiMapChanges = 0;
        // Counted only from here, so the start-up family is not included.
        modes.OnChangeControllerUIMap += () => uiMapChanges++;
        // The first matching name wins: "Sony Switch Pad" reads as Switch, not PS4, and an
        // unmatched name like "Logitech F310" falls back to XBox.
        string[] names = { "NX Pro", "Sony Switch Pad", "MFi Gamepad", "Apple Remote", "Logitech F310", "Wireless PS4" };
        MapID[] expected = { MapID.Switch, MapID.Switch, MapID.MFI, MapID.AppleTVRemote, MapID.XBox, MapID.PS4 };
        for (int i = 0; i < names.Length; i++)
        {
            InputFeed.SetLastActiveController(ControllerType.Joystick, names[i]);
            Assert.Equal(expected[i], modes.CurrentUIMapID);
        }
        // Six controllers give five changes, because the first two both map to Switch and the
        // second raises nothing.
        Assert.Equal(5, uiMapChanges);

        // There is no Apple TV remote art for JUMP, so the lookup returns null and the glyph
        // hides.
        InputFeed.SetLastActiveController(ControllerType.Joystick, "Apple Remote");
        Assert.Null(modes.GetUIForAction(RewiredConsts.Action.JUMP));
        Assert.False(glyph.gameObject.activeSelf);
        // A custom controller's tag sets the family directly. SHOOT has no entry at all, so its
        // lookup is null as well.
        InputFeed.SetLastActiveController(ControllerType.Custom, null, "Switch");
        Assert.Equal(MapID.Switch, modes.CurrentUIMapID);
        Assert.Null(modes.GetUIForAction(RewiredConsts.Action.SHOOT));
        // The MouseScreen and TouchScreen tags switch the mode, and TouchScreen also clears the
        // family to None.
        InputFeed.SetLastActiveController(ControllerType.Custom, null, "MouseScreen");
        Assert.Equal(Mode.MouseAndKeyboard, modes.Mode);
        InputFeed.SetLastActiveController(ControllerType.Custom, null, "TouchScreen");
        Assert.Equal(Mode.Touch, modes.Mode);
        Assert.Equal(MapID.None, modes.CurrentUIMapID);
        // A keyboard as last controller does not move the mode away from Touch.
        InputFeed.SetLastActiveController(ControllerType.Keyboard);
        Assert.Equal(Mode.Touch, modes.Mode);
    }

    [Fact]
    public void FakeControllerButtonsPressTheFakeTaggedControllerForAFrameOrWhileHeld()
    {
        FakeControllerUIHandler start = null;
        FakeControllerUIHandler hold = null;
        EngineLoop.Build(() =>
        {
            Make<FakeController>("FakeController");
            Transform canvas = Scenes.Canvas("Canvas");
            start = Scenes.Button(canvas, "StartButton", "Start").gameObject.AddComponent<FakeControllerUIHandler>();
            start.onClickInput = FakeController.FakeButtonInput.Start;
            start.onCancelInput = FakeController.FakeButtonInput.B;
            hold = Scenes.UI<Image>(canvas, "HoldArea").gameObject.AddComponent<FakeControllerUIHandler>();
            hold.onPointerInput = FakeController.FakeButtonInput.R1;
            hold.onSubmitInput = FakeController.FakeButtonInput.A;
        });
        EngineLoop.Step();
        Player player = ReInput.players.GetPlayer(0);
        // Button elements sit one below their FakeButtonInput values.
        int startElement = (int)FakeController.FakeButtonInput.Start - 1;

        // A click presses Start for a single frame: it is down after one step and released within
        // 0.1 s.
        EventSystem.Click(start.gameObject);
        EngineLoop.Step();
        Assert.True(player.GetButtonDown(startElement));
        EngineLoop.Run(0.1f);
        Assert.False(player.GetButton(startElement));

        // Cancel on the Start button presses B, and submit on the hold area presses A.
        EventSystem.Cancel(start.gameObject);
        EventSystem.Submit(hold.gameObject);
        EngineLoop.Step();
        Assert.True(player.GetButton((int)FakeController.FakeButtonInput.B - 1));
        Assert.True(player.GetButton((int)FakeController.FakeButtonInput.A - 1));

        int r1 = (int)FakeController.FakeButtonInput.R1 - 1;
        // Pointer down holds R1 for as long as it stays down: still held after 0.5 s, and released
        // on the step after pointer up.
        hold.OnPointerDown(new PointerEventData(EventSystem.current));
        EngineLoop.Run(0.5f);
        Assert.True(player.GetButton(r1));
        hold.OnPointerUp(new PointerEventData(EventSystem.current));
        EngineLoop.Step();
        Assert.False(player.GetButton(r1));
        Assert.Empty(EngineLoop.Errors);
    }

    [Fact]
    public void TouchAreasFeedAxesAndButtonsSwappedWhileInvertIsSet()
    {
        Managers();
        ScreenInputArea left = null;
        ScreenInputArea right = null;
        EngineLoop.Build(() =>
        {
            Transform canvas = Scenes.Canvas("Canvas");
            left = Scenes.UI<Image>(canvas, "Left").gameObject.AddComponent<ScreenInputArea>();
            right = Scenes.UI<Image>(canvas, "Right").gameObject.AddComponent<ScreenInputArea>();
            LeftRightScreenInputController controller = Make<LeftRightScreenInputController>("TouchController", canvas);
            // Tagged with InputFeed.FakeTag, so its elements show up on ReInput's player 0.
            controller.customControllerTag = InputFeed.FakeTag;
            controller.leftArea = left;
            controller.rightArea = right;
            controller.playerPrefsInvert = PlayerPrefsManager.PlayerPrefsBoolEnum.InvertTouchControll;
        });
        Player player = ReInput.players.GetPlayer(0);

        // With invert set, a 50-unit drag to the right on the left area reads 0.5 on axis 2 and
        // holds button 7 rather than 4.
        Press(left, new Vector2(0f, 0f));
        left.OnDrag(new PointerEventData(EventSystem.current) { position = new Vector2(50f, 0f) });
        EngineLoop.Step();
        Assert.Equal(0.5f, player.GetAxis(2), 3);
        Assert.True(player.GetButton(7));
        Assert.False(player.GetButton(4));

        // Turning invert off moves the same held drag to axis 0 and button 4 after one step.
        PersistentSingleton<PlayerPrefsManager>.instance.SetBool(PlayerPrefsManager.PlayerPrefsBoolEnum.InvertTouchControll, false);
        EngineLoop.Step();
        Assert.Equal(0.5f, player.GetAxis(0), 3);
        Assert.Equal(0f, player.GetAxis(2));
        Assert.True(player.GetButton(4));
        Assert.False(player.GetButton(9));                  // pressed by the enable only once

        // Pressing and releasing the right area leaves button 8 held and 11 down this frame, with
        // 10 not held.
        Press(right, Vector2.zero);
        EngineLoop.Step();
        right.OnPointerUp(new PointerEventData(EventSystem.current));
        EngineLoop.Step();
        Assert.True(player.GetButton(8));
        Assert.True(player.GetButtonDown(11));
        Assert.False(player.GetButton(10));
        // Releasing the left area at the dragged position holds button 5 rather than 6, and axis 0
        // returns to zero.
        left.OnPointerUp(new PointerEventData(EventSystem.current) { position = new Vector2(50f, 0f) });
        EngineLoop.Step();
        Assert.True(player.GetButton(5));
        Assert.False(player.GetButton(6));
        Assert.Equal(0f, player.GetAxis(0));
        Assert.Empty(EngineLoop.Errors);
    }

    /// <summary>
    /// Sends only the pointer down at the given screen position; callers send their own drags and
    /// releases.
    /// </summary>
    static void Press(ScreenInputArea area, Vector2 position)
    {
        area.OnPointerDown(new PointerEventData(EventSystem.current) { position = position });
    }

    [Fact]
    public void DefaultSelectionPicksTheHighestPriorityShownAndFallsBackWhenItHides()
    {
        DefaultObjectSelection low = null;
        DefaultObjectSelection high = null;
        Switchable page = null;
        EngineLoop.Build(() =>
        {
            Make<SelectionManager>("SelectionManager");
            Transform canvas = Scenes.Canvas("Canvas");
            low = Scenes.Button(canvas, "Low", "Low").gameObject.AddComponent<DefaultObjectSelection>();
            page = Scenes.UI<Switchable>(canvas, "Page");
            page.startsOn = true;
            high = Scenes.Button(page.transform, "High", "High").gameObject.AddComponent<DefaultObjectSelection>();
            // Priority 1 outranks the low button, so High is picked while its page shows.
            high.priority = 1;
        });
        EngineLoop.Step();
        Assert.Same(high.gameObject, EventSystem.current.currentSelectedGameObject);

        // Hiding the page falls back to Low at once, and showing it again returns to High.
        page.TurnOff();
        Assert.Same(low.gameObject, EventSystem.current.currentSelectedGameObject);
        page.TurnOn();
        Assert.Same(high.gameObject, EventSystem.current.currentSelectedGameObject);

        // A cleared selection is restored on the next step.
        EventSystem.current.SetSelectedGameObject(null);
        EngineLoop.Step();
        Assert.Same(high.gameObject, EventSystem.current.currentSelectedGameObject);
        // Two steps are needed: one for the destroy to take effect, and one for the selection to
        // fall back to Low.
        Object.Destroy(high.gameObject);
        EngineLoop.Step();
        EngineLoop.Step();
        Assert.Same(low.gameObject, EventSystem.current.currentSelectedGameObject);

        // The page comes back without its destroyed button: nothing is left to select.
        low.gameObject.SetActive(false);
        // Cycling the page with Low inactive leaves the selection null rather than pointing at a
        // gone or hidden button.
        page.TurnOff();
        page.TurnOn();
        Assert.Null(EventSystem.current.currentSelectedGameObject);
        Assert.Empty(EngineLoop.Errors);
    }
}
