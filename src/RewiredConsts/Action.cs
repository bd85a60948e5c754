/*
 * Integer ids for the game's input actions, kept as named constants so code can pass an action by
 * name instead of a raw number. Each value must equal the action's id in the Rewired input
 * manager; changing one here without changing it there makes that code read a different action.
 */
namespace RewiredConsts
{
    /// <summary>
    /// The ids of the game's input actions, as set up in its Rewired input manager.
    /// </summary>
    public static class Action
    {
        public const int UI_CANCEL = 5;
        public const int PAUSE = 10;
        public const int MAP_OPEN = 11;
        public const int MAP_CLOSE = 13;
        public const int RESUME = 14;
        public const int MENU_OPTIONS = 17;
        public const int MENU_CREDITS = 18;
        public const int AIM_ATTACK_HORIZONTAL = 19;
        public const int AIM_ATTACK_VERTICAL = 20;
        public const int AIM_JUMP_VERTICAL = 21;
        public const int AIM_JUMP_HORIZONTAL = 22;
        public const int JUMP = 23;
        public const int SHOOT = 24;
        public const int HEAL_FLASK = 26;
        public const int MANA_FLASK = 27;
        public const int SECONDARY_SHOT = 28;
        public const int INTERACT = 29;
        public const int SHIELD = 30;
        public const int MENU_DELETE = 34;
        public const int CAMP_EXIT = 35;
        public const int CAMP_BACK = 36;
        /// <summary>
        /// RewiredConstsTD.Action.PromptContinue is defined as this value, so the dialogue system's
        /// continue prompt reads this same action and follows any change to it.
        /// </summary>
        public const int CONTINUE = 37;
        public const int SKIP = 38;
        public const int CHEAT_UP = 39;
        public const int CHEAT_DOWN = 40;
        public const int CHEAT_LEFT = 41;
        public const int CHEAT_RIGHT = 42;
        public const int MAP_ALIGN = 44;
    }
}
