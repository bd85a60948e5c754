/*
 * Plays a UISoundID through SoundFXManager in several cases, each chosen by a flag: on a Button
 * click, on a Toggle change, on Start, on enable and on disable. Awake caches the Button and
 * Toggle. OnEnable subscribes to them and OnDisable unsubscribes, so each enable/disable pair
 * leaves one listener at most.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Dandara.Audio {
    public class UISoundPlayer : SoundPlayer {
        [Header("If clip is null, then the soundToPlay is played.")]
        public UISoundID sound;

        [Header("Use button in this GameObject?")]
        public bool attachToButton;
        Button button;

        public bool attachToToggle;
        Toggle toggle;

        public bool playSoundOnStart;
        public bool playSoundAfterStart;

        public bool playOnEnable;
        public bool playOnDisable;

        bool started;

        public virtual void Awake() {
            // Components are looked up only when their flag is set, so the listeners below attach
            // only then.
            if (attachToButton) {
                button = GetComponent<Button>();
            }
            if (attachToToggle) {
                toggle = GetComponent<Toggle>();
            }
        }

        public void Start() {
            started = true;
            if (playSoundOnStart || playSoundAfterStart) {
                PlaySound();
            }
        }

        protected virtual void OnEnable() {
            if (button != null) {
                button.onClick.AddListener(PlaySound);
            }
            if (toggle != null) {
                toggle.onValueChanged.AddListener(PlaySoundBool);
            }
            if (playOnEnable) {
                // OnEnable runs before Start on the first activation. With playSoundAfterStart,
                // that first enable is skipped and Start plays instead; later re-enables play
                // here.
                if (!playSoundAfterStart || (playSoundAfterStart && started)) {
                    PlaySound();
                }
            }
        }

        protected virtual void OnDisable() {
            if (button != null) {
                button.onClick.RemoveListener(PlaySound);
            }
            if (toggle != null) {
                toggle.onValueChanged.RemoveListener(PlaySoundBool);
            }
            if (playOnDisable) {
                PlaySound();
            }
        }

        /// <summary>
        /// The Toggle's bool is ignored, so turning it on and turning it off both play the sound.
        /// </summary>
        void PlaySoundBool(bool arg0) {
            PlaySound();
        }

        public override void PlaySound() {
            SoundFXManager.instance.PlaySound(sound);
        }
    }
}
