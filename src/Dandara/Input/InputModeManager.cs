/*
 * Tracks whether the player is using a gamepad, touch or mouse and keyboard, from Rewired's
 * last-active-controller callback and from per-frame touch and mouse polling. Each case goes
 * through ChangeInputMode. That method first switches the glyph map, which picks the switched or
 * default Rewired layout, sets the cursor and raises OnChangeControllerUIMap. Only if the mode
 * changed does it then show the matching on-screen controller object and raise OnChangeInputMode.
 * The nested ControllerUIMap serves the glyph sprite for an action under the current map.
 */
using System.Collections.Generic;
using UnityEngine;
using Rewired;

namespace Dandara.Input
{
	/// <summary>
	/// Manages which input mode is being used and enables a specific on screen controller associated with it
	/// </summary>
	public class InputModeManager : PersistentSingleton<InputModeManager>
	{
		public enum InputMode
		{
			Gamepad,
			Touch,
			MouseAndKeyboard,
			None
		}

		public enum CanvasCustomController
		{
			None,
			Mouse,
			Touch,
		}

		/// <summary>
		/// Raised only when the mode actually changes, after the on-screen controller has been
		/// switched, with the new mode.
		/// </summary>
		public delegate void DelInputModeEvent(InputMode mode);
		public event DelInputModeEvent OnChangeInputMode;

		public GameObject touchScreenController;
		public GameObject mouseScreenController;

		InputMode _currentMode;

		public InputMode Mode { 
			get { return _currentMode; } 
			protected set 
			{ 
				_currentMode = value;
			}
		}

		public enum ControllerUIMapID
		{
			None,
			XBox,
			Switch,
			MouseAndKeyboard,
			PS4,
			MFI,
			AppleTVRemote
		}
		public delegate void DelControllerUIMapEvent();
		public event DelControllerUIMapEvent OnChangeControllerUIMap;

		public ControllerUIMap uiArtMaps;
		/// <summary>
		/// Starts at None, so GetUIForAction returns null until a controller sets a real map.
		/// </summary>
		public Dandara.Input.InputModeManager.ControllerUIMapID CurrentUIMapID { get; private set; } // none at start

		CanvasCustomController _currentCanvasCustomController;

		public bool debugChanges = false;

		bool _ignoreFirstKeyboardChange = true;

		void Start()
		{
			ReInput.touch.simulateMouseWithTouches = false;

			_player = ReInput.players.GetPlayer(0);

			ReInput.controllers.AddLastActiveControllerChangedDelegate(OnChangeController);

			// The mode is set to None first so the Touch request below counts as a change,
			// enabling the touch screen controller and raising OnChangeInputMode. The map is
			// already None, so that call leaves the layout and cursor untouched.
			_currentMode = InputMode.None;
			CurrentUIMapID = InputModeManager.ControllerUIMapID.None;
			
			ChangeInputMode(InputMode.Touch, InputModeManager.ControllerUIMapID.None);
		}

		/// <summary>
		/// Afterwards exactly one of the two screen controller objects is active, except for None,
		/// which hides both; both fields must be assigned.
		/// </summary>
		void EnableCanvasCustomController(CanvasCustomController controller)
		{
			switch (controller)
			{
				case CanvasCustomController.None:
					mouseScreenController.SetActive(false);
					touchScreenController.SetActive(false);
					break;
				case CanvasCustomController.Mouse:
					mouseScreenController.SetActive(true);
					touchScreenController.SetActive(false);
					break;
				case CanvasCustomController.Touch:
					Debug.Log("Enabling touch");
					mouseScreenController.SetActive(false);
					touchScreenController.SetActive(true);
					break;
			}
			_currentCanvasCustomController = controller;
		}

		void Update()
		{
			// Any touch at all switches to touch mode, even while a gamepad is in use.
			if (Mode != InputMode.Touch && ReInput.touch.touchCount > 0)
			{
				ChangeInputMode(InputMode.Touch, InputModeManager.ControllerUIMapID.None);
			}
			
			if (Mode != InputMode.MouseAndKeyboard && UnityEngine.Input.mousePresent)
			{
				// Only a press of one of the first three mouse buttons switches to mouse and
				// keyboard; movement alone does not.
				if (ReInput.controllers.Mouse.GetButton(0) || ReInput.controllers.Mouse.GetButton(1) || ReInput.controllers.Mouse.GetButton(2))
				{
					ChangeInputMode(InputMode.MouseAndKeyboard, InputModeManager.ControllerUIMapID.MouseAndKeyboard);
				}
			}
		}

		void OnChangeController(Controller controller)
		{
			// Keyboard and Mouse types fall through with no change, so mouse mode comes only from
			// the button polling in Update.
			switch(controller.type)
			{
				case Rewired.ControllerType.Custom:
					{
						// Custom controllers are told apart by tag; any other tag is ignored.
						switch (controller.tag)
						{
							case "Switch":
								ChangeInputMode(InputMode.Gamepad, InputModeManager.ControllerUIMapID.Switch);
								break;

							case "TouchScreen":
								ChangeInputMode(InputMode.Touch, InputModeManager.ControllerUIMapID.None);
								break;

							case "MouseScreen":
								ChangeInputMode(InputMode.MouseAndKeyboard, InputModeManager.ControllerUIMapID.MouseAndKeyboard);
								break;
						}
						break;
					}
				
				case Rewired.ControllerType.Joystick:
					{
						// Names are matched by substring in this order, so the first matching
						// family wins. A name holding both "iOS" and "Remote" maps to MFI, and
						// anything unmatched falls back to XBox.
						if (controller.name.Contains("NX") ||
							controller.name.Contains("Switch") ||
							controller.name.Contains("Nintendo"))
						{
							ChangeInputMode(InputMode.Gamepad, InputModeManager.ControllerUIMapID.Switch);
						}
						else if (controller.name.Contains("Sony") ||
								 controller.name.Contains("PS3") ||
								 controller.name.Contains("PS4") ||
								 controller.name.Contains("Playstation"))
						{
							ChangeInputMode(InputMode.Gamepad, InputModeManager.ControllerUIMapID.PS4);
						}
						else if (controller.name.Contains("MFi") ||
								 controller.name.Contains("OSX") ||
								 controller.name.Contains("iOS"))
						{
							ChangeInputMode(InputMode.Gamepad, InputModeManager.ControllerUIMapID.MFI);
						}
						else if (controller.name.Contains("Apple") ||
								 controller.name.Contains("Remote"))
						{
							ChangeInputMode(InputMode.Gamepad, InputModeManager.ControllerUIMapID.AppleTVRemote);
						}
						else
						{
							ChangeInputMode(InputMode.Gamepad, InputModeManager.ControllerUIMapID.XBox);
						}
						break;
					}
					
				case Rewired.ControllerType.Keyboard:
					{
						break;
					}

				case Rewired.ControllerType.Mouse:
					{
						break;
					}
			}
		}

		void ChangeInputMode(InputMode newMode, ControllerUIMapID mapID)
		{
			// The map is switched before the mode check. A move from one gamepad family to
			// another, for example XBox to PS4, still updates glyphs and layout while the mode
			// stays Gamepad.
			ChangeUIMap(mapID);

			if (Mode != newMode)
			{
				Mode = newMode;

				switch (newMode)
				{
					// Gamepad and None leave whichever on-screen controller was last enabled as it
					// is.
					case InputMode.Gamepad:
						{
							break;
						}
					case InputMode.Touch:
						{
							EnableCanvasCustomController(CanvasCustomController.Touch);
							
							break;
						}
					case InputMode.MouseAndKeyboard:
						{
							EnableCanvasCustomController(CanvasCustomController.Mouse);
							break;
						}
					case InputMode.None:
						{
							break;
						}
				}

				if (OnChangeInputMode != null)
				{
					OnChangeInputMode(Mode);
				}
			}
		}

		Player _player;

		public Sprite GetUIForAction(int action)
		{
			// None short-circuits here without building the art dictionaries.
			if (CurrentUIMapID == InputModeManager.ControllerUIMapID.None)
				return null;

			return uiArtMaps.GetUIForAction(action, CurrentUIMapID);
		}

		void ChangeUIMap(ControllerUIMapID id)
		{
			// Repeating the current ID returns early, so the layout, cursor and event are not
			// touched again.
			if (CurrentUIMapID == id)
				return;

			CurrentUIMapID = id;
			if (CurrentUIMapID == InputModeManager.ControllerUIMapID.Switch)
			{
				PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.SetLayoutSwitched();
			}
			else
			{
				PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.SetLayoutDefault();
			}
			
			// Only the mouse-and-keyboard map shows and frees the cursor; every other map,
			// including None once set, hides and locks it.
			if (CurrentUIMapID == InputModeManager.ControllerUIMapID.MouseAndKeyboard)
			{
				Cursor.visible = true;
				Cursor.lockState = CursorLockMode.None;
			}
			else
			{
				Cursor.visible = false;
				Cursor.lockState = CursorLockMode.Locked;
			}

			if (OnChangeControllerUIMap != null)
			{
				OnChangeControllerUIMap();
			}
		}

		[System.Serializable]
		public class ControllerUIMap
		{
			[System.Serializable]
			public struct ActionIDArtPair
			{
				[ActionIdProperty(typeof(RewiredConsts.Action))]
				public int actionID;
				public Sprite xboxArt;
				public Sprite switchArt;
				public Sprite ps4Art;
				public Sprite mfiArt;
				public Sprite mouseAndKeyboardArt;
			}

			public ActionIDArtPair[] UIEntries;

			/// <summary>
			/// Built lazily on first lookup from UIEntries, then kept; later edits to UIEntries are
			/// not seen.
			/// </summary>
			Dictionary<ControllerUIMapID, Dictionary<int, Sprite>> _artsDictionaries;
			
			public Sprite GetUIForAction(int action, ControllerUIMapID controllID)
			{
				if (_artsDictionaries == null)
				{
					BuildDictionary();
				}

				// AppleTVRemote and None have no dictionary, so they return null without a log,
				// unlike a missing action below.
				if (!_artsDictionaries.ContainsKey(controllID))
				{
					return null;
				}

				var dict = _artsDictionaries[controllID];
				if (!dict.ContainsKey(action))
				{
					Debug.LogError("Art dicionary for " + controllID + " doesnt contain definition for action " + action);
					return null;
				}
				return dict[action];					
			}

			public bool ContainsUIMapID(ControllerUIMapID id)
			{
				if (_artsDictionaries == null)
				{
					BuildDictionary();
				}
				return _artsDictionaries.ContainsKey(id);
			}

			/// <summary>
			/// One dictionary per map that has art, each keyed by action ID. A repeated actionID
			/// overwrites the earlier entry's sprites, and a null sprite is stored as is. UIEntries
			/// must be non-null here.
			/// </summary>
			void BuildDictionary()
			{
				_artsDictionaries = new Dictionary<ControllerUIMapID, Dictionary<int, Sprite>>(5);
				_artsDictionaries.Add(ControllerUIMapID.XBox, 				new Dictionary<int, Sprite>(UIEntries.Length));
				_artsDictionaries.Add(ControllerUIMapID.Switch, 			new Dictionary<int, Sprite>(UIEntries.Length));
				_artsDictionaries.Add(ControllerUIMapID.PS4, 				new Dictionary<int, Sprite>(UIEntries.Length));
				_artsDictionaries.Add(ControllerUIMapID.MFI, 				new Dictionary<int, Sprite>(UIEntries.Length));
				_artsDictionaries.Add(ControllerUIMapID.MouseAndKeyboard, 	new Dictionary<int, Sprite>(UIEntries.Length));

				foreach (var entry in UIEntries)
				{
					_artsDictionaries[ControllerUIMapID.XBox][entry.actionID] = entry.xboxArt;
					_artsDictionaries[ControllerUIMapID.Switch][entry.actionID] = entry.switchArt;
					_artsDictionaries[ControllerUIMapID.PS4][entry.actionID] = entry.ps4Art;
					_artsDictionaries[ControllerUIMapID.MFI][entry.actionID] = entry.mfiArt;
					_artsDictionaries[ControllerUIMapID.MouseAndKeyboard][entry.actionID] = entry.mouseAndKeyboardArt;
				}
			}
		}
	}
}
