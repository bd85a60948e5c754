namespace DialogueSystem
{
    /// <summary>
    /// Which dialogue box shows a line: the speaker's portrait on the left or on the right, or a box
    /// without a portrait.
    /// </summary>
    public enum DialogueSide
    {
        LeftSide,
        RightSide,
        NoImage
    }
}
