// Stand-in for Rewired.Player (a player's actions: per-frame buttons and axes, input event delegates, controllers and map categories), headless.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public sealed class Player
    {
        // Raw values fed by the start or a test (InputFeed); they stay until changed.
        internal readonly Dictionary<int, bool> feedButtons = new Dictionary<int, bool>();
        internal readonly Dictionary<int, float> feedAxes = new Dictionary<int, float>();

        // Action values of this frame and of the frame before (missing = 0).
        Dictionary<int, float> current = new Dictionary<int, float>();
        Dictionary<int, float> previous = new Dictionary<int, float>();

        readonly List<Registration> registrations = new List<Registration>();

        internal Player(int playerId)
        {
            id = playerId;
            name = "Player" + playerId;
            controllers = new ControllerHelper(this);
        }

        public int id { get; private set; }

        public string name { get; private set; }

        public ControllerHelper controllers { get; private set; }

        public bool GetButton(int actionId)
        {
            return Value(current, actionId) > 0f;
        }

        public bool GetButtonDown(int actionId)
        {
            return Value(current, actionId) > 0f && !(Value(previous, actionId) > 0f);
        }

        public bool GetButtonUp(int actionId)
        {
            return !(Value(current, actionId) > 0f) && Value(previous, actionId) > 0f;
        }

        public float GetAxis(int actionId)
        {
            return Value(current, actionId);
        }

        public Vector2 GetAxis2D(int xAxisActionId, int yAxisActionId)
        {
            return new Vector2(GetAxis(xAxisActionId), GetAxis(yAxisActionId));
        }

        public void AddInputEventDelegate(Action<InputActionEventData> callback, UpdateLoopType updateLoop, InputActionEventType eventType, int actionId)
        {
            if (callback == null)
            {
                return;
            }
            Registration r = new Registration();
            r.callback = callback;
            r.updateLoop = updateLoop;
            r.eventType = eventType;
            r.actionId = actionId;
            registrations.Add(r);
        }

        public void RemoveInputEventDelegate(Action<InputActionEventData> callback, UpdateLoopType updateLoop, InputActionEventType eventType, int actionId)
        {
            RemoveWhere(r => r.callback.Equals(callback) && r.updateLoop == updateLoop && r.eventType == eventType && r.actionId == actionId);
        }

        public void RemoveInputEventDelegate(Action<InputActionEventData> callback)
        {
            RemoveWhere(r => r.callback.Equals(callback));
        }

        void RemoveWhere(Predicate<Registration> match)
        {
            for (int i = registrations.Count - 1; i >= 0; i--)
            {
                if (match(registrations[i]))
                {
                    registrations[i].removed = true;
                    registrations.RemoveAt(i);
                }
            }
        }

        static float Value(Dictionary<int, float> values, int actionId)
        {
            float v;
            return values.TryGetValue(actionId, out v) ? v : 0f;
        }

        // Start of a frame: the raw values (the feed, and every custom controller of this player through its map)
        // become this frame's action values; actions whose categories are all disabled read 0.
        internal void UpdateFrame()
        {
            Dictionary<int, bool> buttons = new Dictionary<int, bool>(feedButtons);
            Dictionary<int, float> axes = new Dictionary<int, float>(feedAxes);
            foreach (Controller c in ReInput.controllers.All)
            {
                if (!(c is CustomController) || c.playerId != id)
                {
                    continue;
                }
                int actionId;
                foreach (KeyValuePair<int, bool> e in c.buttonValues)
                {
                    bool b;
                    if (InputFeed.MappedAction(c.tag, e.Key, out actionId))
                    {
                        buttons[actionId] = e.Value || (buttons.TryGetValue(actionId, out b) && b);
                    }
                }
                foreach (KeyValuePair<int, float> e in c.axisValues)
                {
                    float a;
                    if (InputFeed.MappedAction(c.tag, e.Key, out actionId) && (!axes.TryGetValue(actionId, out a) || Math.Abs(e.Value) > Math.Abs(a)))
                    {
                        axes[actionId] = e.Value;
                    }
                }
            }

            SortedSet<int> ids = new SortedSet<int>(buttons.Keys);
            ids.UnionWith(axes.Keys);
            previous = current;
            current = new Dictionary<int, float>();
            foreach (int actionId in ids)
            {
                if (!InputFeed.ActionAnswers(this, actionId))
                {
                    continue;
                }
                bool button;
                buttons.TryGetValue(actionId, out button);
                float axis;
                axes.TryGetValue(actionId, out axis);
                float v = axis != 0f ? axis : (button ? 1f : 0f);
                if (v != 0f)
                {
                    current[actionId] = v;
                }
            }
        }

        internal void FireEvents()
        {
            foreach (Registration r in registrations.ToArray())
            {
                if (r.removed)
                {
                    continue;
                }
                bool fire = false;
                switch (r.eventType)
                {
                    case InputActionEventType.ButtonJustPressed:
                        fire = GetButtonDown(r.actionId);
                        break;
                    case InputActionEventType.ButtonJustReleased:
                        fire = GetButtonUp(r.actionId);
                        break;
                }
                if (fire)
                {
                    r.callback(new InputActionEventData(this, r.actionId, r.eventType));
                }
            }
        }

        class Registration
        {
            public Action<InputActionEventData> callback;
            public UpdateLoopType updateLoop;
            public InputActionEventType eventType;
            public int actionId;
            public bool removed;
        }

        public sealed class ControllerHelper
        {
            readonly Player player;

            internal ControllerHelper(Player owner)
            {
                player = owner;
                maps = new MapHelper();
            }

            public MapHelper maps { get; private set; }

            // A custom controller with that tag is defined for the player when first asked for.
            public T GetControllerWithTag<T>(string tag) where T : Controller
            {
                foreach (Controller c in ReInput.controllers.All)
                {
                    if (c.playerId == player.id && c.tag == tag && c is T)
                    {
                        return (T)c;
                    }
                }
                // Rewired gives null when the player has no controller with that tag, but this
                // stub creates a custom controller with that tag for the player instead.
                if (typeof(T) == typeof(CustomController))
                {
                    return (T)(Controller)ReInput.controllers.AddCustomController(tag, player.id);
                }
                return null;
            }

            // Map categories: all enabled at the start; an action answers while one of its categories is enabled.
            public sealed class MapHelper
            {
                bool allEnabled = true;
                readonly HashSet<int> exceptions = new HashSet<int>();

                internal MapHelper()
                {
                }

                public void SetMapsEnabled(bool state, int categoryId)
                {
                    if (state == allEnabled)
                    {
                        exceptions.Remove(categoryId);
                    }
                    else
                    {
                        exceptions.Add(categoryId);
                    }
                }

                /// <summary>The layouts only reassign buttons, which the stand-in doesn't model: a category's maps count as one.</summary>
                public void SetMapsEnabled(bool state, int categoryId, int layoutId)
                {
                    SetMapsEnabled(state, categoryId);
                }

                public void SetAllMapsEnabled(bool state)
                {
                    allEnabled = state;
                    exceptions.Clear();
                }

                internal bool IsCategoryEnabled(int categoryId)
                {
                    return exceptions.Contains(categoryId) ? !allEnabled : allEnabled;
                }
            }
        }
    }
}
