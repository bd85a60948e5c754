// Stand-in for UnityEngine.GUILayout (immediate-mode GUI), headless: nothing is drawn; the labels of the current frame are kept.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GUILayoutOption
    {
        internal GUILayoutOption()
        {
        }
    }

    public static class GUILayout
    {
        // The labels drawn by OnGUI since the current frame began, in drawing order.
        public static readonly List<string> lastLabels = new List<string>();

        static GUILayout()
        {
            EngineLoop.BeforeFrame += lastLabels.Clear;
            EngineLoop.Resetting += lastLabels.Clear;
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
            lastLabels.Add(text);
        }

        // The player cannot click an undrawn toggle, so it keeps the value it is given.
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
        {
            return value;
        }

        // Likewise no one types into an undrawn field: the text comes back unchanged.
        public static string TextField(string text, params GUILayoutOption[] options)
        {
            return text;
        }

        public static void Space(float pixels)
        {
        }

        public static void BeginHorizontal(params GUILayoutOption[] options)
        {
        }

        public static void EndHorizontal()
        {
        }
    }
}
