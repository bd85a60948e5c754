namespace Dandara.Audio
{
    /// <summary>
    /// The interface sounds; SoundFXManager maps each to a clip.
    /// </summary>
    public enum UISoundID
    {
        Button,
        ButtonDisabled,
        Return,
        Pause,
        Unpause,
        Camp_Open,
        Camp_Close,
        Rise_Flag,
        Level_Introduction,
        Slider_Slide,
        TrashIcon,
        TrashIcon_Return
    }
}
