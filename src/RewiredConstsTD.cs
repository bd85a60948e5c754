/// <summary>
/// The dialogue system's names for input ids; they are the game's continue action and category.
/// </summary>
public static class RewiredConstsTD
{
    public static class Action
    {
        public const int PromptContinue = RewiredConsts.Action.CONTINUE;
    }

    public static class Category
    {
        public const int ChooseNextDialogue = RewiredConsts.Category.CONTINUE;
    }
}
