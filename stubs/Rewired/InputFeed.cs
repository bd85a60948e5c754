// Stand-in host device for Rewired: the start and tests feed actions, controllers and touches here (not part of Rewired's API).
using System.Collections.Generic;

namespace Rewired
{
    public static class InputFeed
    {
        // A custom controller with this tag feeds its player's actions with no map: element id k is action id k.
        public const string FakeTag = "Fake";

        // Which map categories hold each action (the game's input manager asset); kept across EngineLoop.Reset.
        static readonly Dictionary<int, int[]> actionCategories = new Dictionary<int, int[]>();

        // The custom controllers' maps (the input manager asset): by controller tag, element id -> action id.
        static readonly Dictionary<string, Dictionary<int, int>> controllerMaps = new Dictionary<string, Dictionary<int, int>>();

        // An action with no registration answers in every category.
        public static void SetActionCategories(int actionId, params int[] categoryIds)
        {
            if (categoryIds == null || categoryIds.Length == 0)
            {
                actionCategories.Remove(actionId);
            }
            else
            {
                actionCategories[actionId] = (int[])categoryIds.Clone();
            }
        }

        // Maps an element of the custom controllers with that tag to an action; kept across EngineLoop.Reset.
        public static void MapControllerElement(string tag, int elementId, int actionId)
        {
            if (!controllerMaps.ContainsKey(tag))
            {
                controllerMaps[tag] = new Dictionary<int, int>();
            }
            controllerMaps[tag][elementId] = actionId;
        }

        // The action an element of a custom controller feeds: the Fake controller's element k is action k; false
        // for an unmapped element.
        internal static bool MappedAction(string tag, int elementId, out int actionId)
        {
            Dictionary<int, int> map;
            actionId = elementId;
            return tag == FakeTag || (tag != null && controllerMaps.TryGetValue(tag, out map) && map.TryGetValue(elementId, out actionId));
        }

        // Held until changed; takes effect at the start of the next frame.
        public static void SetButton(int actionId, bool down, int playerId = 0)
        {
            ReInput.players.GetPlayer(playerId).feedButtons[actionId] = down;
        }

        public static void SetAxis(int actionId, float value, int playerId = 0)
        {
            ReInput.players.GetPlayer(playerId).feedAxes[actionId] = value;
        }

        // Makes a controller the last active one (created if no such controller exists; a new joystick has 2
        // motors) and raises the last-active-controller-changed delegates if it changed.
        public static Controller SetLastActiveController(ControllerType type, string name = null, string tag = null)
        {
            Controller found = null;
            switch (type)
            {
                case ControllerType.Mouse:
                    found = ReInput.controllers.Mouse;
                    break;
                case ControllerType.Keyboard:
                    found = ReInput.controllers.Keyboard;
                    break;
                case ControllerType.Custom:
                    found = ReInput.controllers.GetFirstCustomControllerWithTag(tag);
                    break;
                case ControllerType.Joystick:
                    foreach (Controller c in ReInput.controllers.All)
                    {
                        if (c is Joystick && (name == null || c.name == name) && (tag == null || c.tag == tag))
                        {
                            found = c;
                            break;
                        }
                    }
                    if (found == null)
                    {
                        found = AddJoystick(name ?? "Joystick", tag, 2);
                    }
                    break;
            }
            ReInput.controllers.SetLastActive(found);
            return found;
        }

        // A joystick assigned to player 0 with that many vibration motors (0 = no vibration).
        public static Joystick AddJoystick(string name, string tag, int motors)
        {
            return ReInput.controllers.AddJoystick(name, tag, motors);
        }

        public static void SetMouseButton(int button, bool down)
        {
            ReInput.controllers.Mouse.buttonValues[button] = down;
        }

        public static void SetTouchCount(int count)
        {
            ReInput.touch.SetTouchCount(count);
        }

        public static bool IsCategoryEnabled(int categoryId, int playerId = 0)
        {
            return ReInput.players.GetPlayer(playerId).controllers.maps.IsCategoryEnabled(categoryId);
        }

        internal static bool ActionAnswers(Player player, int actionId)
        {
            int[] categories;
            if (!actionCategories.TryGetValue(actionId, out categories))
            {
                return true;
            }
            foreach (int category in categories)
            {
                if (player.controllers.maps.IsCategoryEnabled(category))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
