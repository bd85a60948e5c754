/*
 * Keeps the SFX and music sliders in step with VolumeManager and passes slider changes to it. Each
 * time the panel is enabled it reloads the saved volumes, then shows them on the sliders.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dandara.Audio
{
    public class VolumeController : MonoBehaviour
    {
        public Slider sfxSlider;
        public Slider musicSlider;

        bool _ignoreValueChanges;

        void OnEnable()
        {
            if (VolumeManager.instance == null)
            {
                return;
            }
            VolumeManager.instance.LoadVolume();
            // Setting slider.value raises onValueChanged. While the flag is set, SetSFXVolume and
            // SetMusicVolume ignore those calls, so the sync writes nothing back and plays no
            // change sound.
            _ignoreValueChanges = true;
            sfxSlider.value = VolumeManager.instance.GetSFXVolume();
            musicSlider.value = VolumeManager.instance.GetMusicVolume();
            _ignoreValueChanges = false;
        }

        public void SetSFXVolume(float volume)
        {
            if (VolumeManager.instance != null && !_ignoreValueChanges)
            {
                VolumeManager.instance.SetSFXVolume(volume);
            }
        }

        public void SetMusicVolume(float volume)
        {
            if (VolumeManager.instance != null && !_ignoreValueChanges)
            {
                VolumeManager.instance.SetMusicVolume(volume);
            }
        }
    }
}
