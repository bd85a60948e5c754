namespace Dandara.Audio
{
    /// <summary>
    /// How a music change sounds: seconds to fade the old music out, then seconds to fade the new
    /// one in.
    /// </summary>
    [System.Serializable]
    public class MusicTransitionParameters
    {
        public float volumeFadeOutTime = 1f;
        public float volumeFadeTime = 1f;
    }
}
