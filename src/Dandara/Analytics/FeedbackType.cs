namespace Dandara.Analytics
{
    /// <summary>
    /// What a player says about a room; sent by name as feedback_value.
    /// </summary>
    public enum FeedbackType
    {
        Liked,
        TooHard,
        Bug
    }
}
