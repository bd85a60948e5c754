namespace Dandara.Audio
{
    /// <summary>
    /// The game's music tracks. Nothing is silence; NoChange, given as a room's music, keeps
    /// whatever is playing.
    /// </summary>
    public enum MusicID
    {
        Nothing,
        NoChange,
        MainTheme
    }
}
