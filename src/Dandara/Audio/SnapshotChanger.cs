using UnityEngine;

namespace Dandara.Audio
{
    /// <summary>
    /// Puts the mixer in its own snapshot while on (e.g. the calm sound near a camp) and back to
    /// normal when turned off.
    /// </summary>
    public class SnapshotChanger : MonoBehaviour
    {
        public AudioManager.Snapshot snapshot = new AudioManager.Snapshot();
        public float transitionTime = 1f;

        private bool _on;

        public void TurnOn()
        {
            if (_on || AudioManager.instance == null)
                return;
            _on = true;
            AudioManager.instance.TransitionTo(snapshot, transitionTime);
        }

        public void TurnOff()
        {
            if (!_on)
                return;
            _on = false;
            if (AudioManager.instance != null)
                AudioManager.instance.TransitionToNormal(transitionTime);
        }
    }
}
