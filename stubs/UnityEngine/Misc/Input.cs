// Stand-in for UnityEngine.Input (keyboard and mouse presence), fed by KeyboardFeed from the start or a test.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        // True while the key is held, and in the frame it went down.
        public static bool GetKey(KeyCode key)
        {
            return KeyboardFeed.IsHeld(key) || KeyboardFeed.WentDown(key);
        }

        // True only in the first frame after the key went down.
        public static bool GetKeyDown(KeyCode key)
        {
            return KeyboardFeed.WentDown(key);
        }

        public static bool mousePresent { get { return KeyboardFeed.MousePresent; } }
    }

    /// <summary>
    /// The host's keyboard: the start or a test sets keys down and up. A key stays held until set up;
    /// a key that went down counts as pressed in the next frame (EngineLoop.BeforeFrame), even if it was
    /// already released. Everything clears on EngineLoop.Resetting.
    /// </summary>
    public static class KeyboardFeed
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pressedSinceFrame = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pressedThisFrame = new HashSet<KeyCode>();

        static KeyboardFeed()
        {
            EngineLoop.BeforeFrame += AdvanceFrame;
            EngineLoop.Resetting += () =>
            {
                held.Clear();
                pressedSinceFrame.Clear();
                pressedThisFrame.Clear();
                MousePresent = false;
            };
        }

        // Whether the host has a mouse; the console host has none unless a test says so.
        public static bool MousePresent { get; set; }

        public static void Set(KeyCode key, bool down)
        {
            if (down)
            {
                if (held.Add(key))
                {
                    pressedSinceFrame.Add(key);
                }
            }
            else
            {
                held.Remove(key);
            }
        }

        internal static bool IsHeld(KeyCode key)
        {
            return held.Contains(key);
        }

        internal static bool WentDown(KeyCode key)
        {
            return pressedThisFrame.Contains(key);
        }

        static void AdvanceFrame()
        {
            pressedThisFrame.Clear();
            pressedThisFrame.UnionWith(pressedSinceFrame);
            pressedSinceFrame.Clear();
        }
    }
}
