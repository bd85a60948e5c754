using UnityEngine;

namespace Dandara.Audio
{
    /// <summary>
    /// Base of the components that play a sound when told to (from code, events or buttons).
    /// </summary>
    public abstract class SoundPlayer : MonoBehaviour
    {
        public abstract void PlaySound();
    }
}
