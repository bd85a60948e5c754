// Stand-in for Rewired's input event types (InputActionEventData, event and update-loop enums, delegates, ActionIdProperty), headless.
using System;

namespace Rewired
{
    public enum UpdateLoopType
    {
        Update
    }

    public enum InputActionEventType
    {
        ButtonJustPressed,
        ButtonJustReleased
    }

    public delegate void ActiveControllerChangedDelegate(Controller controller);

    public struct InputActionEventData
    {
        internal InputActionEventData(Player player, int action, InputActionEventType type)
        {
            playerId = player.id;
            actionId = action;
            eventType = type;
        }

        public readonly int playerId;
        public readonly int actionId;
        public readonly InputActionEventType eventType;
    }

    // Marks an int field as a Rewired action id (shown as a drop-down in the editor); no runtime effect.
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ActionIdPropertyAttribute : Attribute
    {
        public ActionIdPropertyAttribute(Type type)
        {
            this.type = type;
        }

        public Type type { get; private set; }
    }
}
