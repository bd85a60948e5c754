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
        readonly Player owner;

        internal InputActionEventData(Player player, int action, InputActionEventType type)
        {
            owner = player;
            playerId = player.id;
            actionId = action;
            eventType = type;
        }

        public readonly int playerId;
        public readonly int actionId;
        public readonly InputActionEventType eventType;

        public Player player
        {
            get { return owner; }
        }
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
