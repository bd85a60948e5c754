// Stand-in for Rewired.ReInput (the input manager's static entry point: players, controllers, touch), headless.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        static readonly PlayerHelper playerHelper = new PlayerHelper();
        static readonly ControllerHelper controllerHelper = new ControllerHelper();
        static readonly TouchInputHelper touchHelper = new TouchInputHelper();
        static bool ready;

        static ReInput()
        {
            EngineLoop.BeforeFrame += OnBeforeFrame;
            EngineLoop.Resetting += OnResetting;
            // isReady becomes true as soon as this class is first used, with no Input Manager in
            // any scene. In Rewired it stays false until an Input Manager has initialised.
            ready = true;
        }

        public static bool isReady
        {
            get { return ready; }
        }

        public static PlayerHelper players
        {
            get { return playerHelper; }
        }

        public static ControllerHelper controllers
        {
            get { return controllerHelper; }
        }

        public static TouchInputHelper touch
        {
            get { return touchHelper; }
        }

        // Raised each frame before the players read their inputs, so scripts can write custom controllers.
        public static event Action InputSourceUpdateEvent;

        static void OnBeforeFrame()
        {
            controllerHelper.UpdateVibration();
            if (InputSourceUpdateEvent != null)
            {
                InputSourceUpdateEvent();
            }
            List<Player> all = playerHelper.All();
            foreach (Player p in all)
            {
                p.UpdateFrame();
            }
            foreach (Player p in all)
            {
                p.FireEvents();
            }
        }

        static void OnResetting()
        {
            playerHelper.Clear();
            controllerHelper.Clear();
            touchHelper.Clear();
            InputSourceUpdateEvent = null;
        }

        public sealed class PlayerHelper
        {
            readonly SortedDictionary<int, Player> players = new SortedDictionary<int, Player>();

            internal PlayerHelper()
            {
            }

            public Player GetPlayer(int playerId)
            {
                if (playerId < 0)
                {
                    return null;
                }
                Player p;
                // Any non-negative id gets a new player the first time it is asked for, so the
                // number of players has no upper limit. Rewired instead returns null for an id
                // that no configured player has.
                if (!players.TryGetValue(playerId, out p))
                {
                    p = new Player(playerId);
                    players.Add(playerId, p);
                }
                return p;
            }

            internal List<Player> All()
            {
                return new List<Player>(players.Values);
            }

            internal void Clear()
            {
                players.Clear();
            }
        }

        public sealed class ControllerHelper
        {
            readonly List<Controller> controllers = new List<Controller>();
            readonly List<ActiveControllerChangedDelegate> lastActiveChanged = new List<ActiveControllerChangedDelegate>();
            Mouse mouse;
            Keyboard keyboard;
            Controller lastActive;

            internal ControllerHelper()
            {
                Clear();
            }

            public Mouse Mouse
            {
                get { return mouse; }
            }

            public Keyboard Keyboard
            {
                get { return keyboard; }
            }

            // Null until some controller has been used.
            public Controller GetLastActiveController()
            {
                return lastActive;
            }

            // The input manager defines a custom controller for every tag the game asks for; it belongs to player 0.
            public CustomController GetFirstCustomControllerWithTag(string tag)
            {
                foreach (Controller c in controllers)
                {
                    if (c is CustomController && c.tag == tag)
                    {
                        return (CustomController)c;
                    }
                }
                // When no custom controller has the tag, this stub creates one for player 0.
                // Rewired returns null in that case.
                return AddCustomController(tag, 0);
            }

            public void AddLastActiveControllerChangedDelegate(ActiveControllerChangedDelegate callback)
            {
                if (callback != null)
                {
                    lastActiveChanged.Add(callback);
                }
            }

            internal List<Controller> All
            {
                get { return controllers; }
            }

            internal CustomController AddCustomController(string tag, int playerId)
            {
                CustomController c = new CustomController(NextId(ControllerType.Custom), "Custom Controller", tag);
                c.playerId = playerId;
                controllers.Add(c);
                return c;
            }

            internal Joystick AddJoystick(string name, string tag, int motors)
            {
                Joystick j = new Joystick(NextId(ControllerType.Joystick), name, tag, motors);
                j.playerId = 0;
                controllers.Add(j);
                return j;
            }

            internal void SetLastActive(Controller controller)
            {
                if (controller == lastActive)
                {
                    return;
                }
                lastActive = controller;
                foreach (ActiveControllerChangedDelegate callback in lastActiveChanged.ToArray())
                {
                    callback(controller);
                }
            }

            internal void UpdateVibration()
            {
                foreach (Controller c in controllers)
                {
                    Joystick j = c as Joystick;
                    if (j != null)
                    {
                        j.StopExpiredMotors(Time.unscaledTime);
                    }
                }
            }

            internal void Clear()
            {
                controllers.Clear();
                lastActiveChanged.Clear();
                lastActive = null;
                mouse = new Mouse(0);
                mouse.playerId = 0;
                keyboard = new Keyboard(0);
                keyboard.playerId = 0;
                controllers.Add(keyboard);
                controllers.Add(mouse);
            }

            int NextId(ControllerType type)
            {
                int n = 0;
                foreach (Controller c in controllers)
                {
                    if (c.type == type)
                    {
                        n++;
                    }
                }
                return n;
            }
        }

        public sealed class TouchInputHelper
        {
            int touches;

            internal TouchInputHelper()
            {
            }

            public bool simulateMouseWithTouches { get; set; } = true;

            public int touchCount
            {
                get { return touches; }
            }

            internal void SetTouchCount(int count)
            {
                touches = count < 0 ? 0 : count;
            }

            internal void Clear()
            {
                touches = 0;
                simulateMouseWithTouches = true;
            }
        }
    }
}
