/*
 * Persistent singleton that turns linear 0–1 volumes into mixer decibels. It saves the linear
 * values through PlayerPrefsManager, keyed by the mixer parameter names, and pushes them back into
 * the mixer on Start or on LoadVolume. Each setter updates the mixer, saves the value and plays a
 * feedback sound when SoundFXManager exists.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace Dandara.Audio {
	public class VolumeManager : PersistentSingleton<VolumeManager> {
		public AudioMixer mainVolumeMixer;

		public string sfxVolumeParameter = "SFXVolume";
		public string musicVolumeParameter = "MusicVolume";

		[Range(0.0f, 1.0f)]
		public float defaultMusicVolume = 1f;

		[Range(0.0f, 1.0f)]
		public float defaultSFXVolume = 1f;

		public UISoundID changeSFXVolumeSound = UISoundID.Slider_Slide;
		public UISoundID changeMusicVolumeSound = UISoundID.Slider_Slide;

		public void Start() {
			LoadVolume();
		}

		public void SetSFXVolume(float volume) {
			float v_db = LinearToDecibel(volume);
			mainVolumeMixer.SetFloat(sfxVolumeParameter, v_db);

			PlayerPrefsManager.instance.SetFloat(sfxVolumeParameter, volume);
			if (SoundFXManager.instance != null) {
				SoundFXManager.instance.PlaySound(changeSFXVolumeSound);
			}
		}

		public void SetMusicVolume(float volume) {
			float v_db = LinearToDecibel(volume);
			mainVolumeMixer.SetFloat(musicVolumeParameter, v_db);
			PlayerPrefsManager.instance.SetFloat(musicVolumeParameter, volume);
			if (SoundFXManager.instance != null) {
				SoundFXManager.instance.PlaySound(changeMusicVolumeSound);
			}
		}

		/// <summary>
		/// If the mixer lacks the parameter, the default is returned.
		/// </summary>
		public float GetSFXVolume() {
			// GetFloat's out parameter overwrites this start value, so the return after the if is
			// what yields the default.
			float val = defaultSFXVolume;
			if (mainVolumeMixer.GetFloat(sfxVolumeParameter, out val)) {
				return DecibelToLinear(val);
			}

			return defaultSFXVolume;
		}

		public float GetMusicVolume() {
			float val = defaultMusicVolume;
			if (mainVolumeMixer.GetFloat(musicVolumeParameter, out val)) {
				return DecibelToLinear(val);
			}

			return defaultMusicVolume;
		}

		public void LoadVolume() {
			// A key that was never saved falls back to the default volume.
			mainVolumeMixer.SetFloat(sfxVolumeParameter, LinearToDecibel(PlayerPrefsManager.instance.GetFloat(sfxVolumeParameter, defaultSFXVolume)));
			mainVolumeMixer.SetFloat(musicVolumeParameter, LinearToDecibel(PlayerPrefsManager.instance.GetFloat(musicVolumeParameter, defaultMusicVolume)));
		}

		/// <summary>
		/// 20·log10 maps 1 to 0 dB and 0.5 to about −6.02 dB; values above 1 give positive dB. Zero
		/// maps to −144 dB because log10(0) is negative infinity.
		/// </summary>
		float LinearToDecibel(float linear) {
			float dB;

			if (linear != 0)
				dB = 20.0f * Mathf.Log10(linear);
			else
				dB = -144.0f;

			return dB;
		}

		/// <summary>
		/// Inverse of LinearToDecibel, except that −144 dB reads back as about 6.3e-8, not exactly
		/// 0.
		/// </summary>
		float DecibelToLinear(float dB) {
			float linear = Mathf.Pow(10.0f, dB / 20.0f);

			return linear;
		}
	}
}
