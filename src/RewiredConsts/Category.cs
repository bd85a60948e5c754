namespace RewiredConsts
{
    /// <summary>
    /// The ids of the controller map categories, each a group of actions enabled together.
    /// </summary>
    public static class Category
    {
        public const int UI = 1;
        public const int GAMEPLAY = 3;
        public const int PAUSE = 5;
        public const int CAMP = 6;
        public const int MAP = 7;
        public const int MAIN_MENU = 8;
        public const int CONTINUE = 9;
    }
}
