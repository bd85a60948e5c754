using DG.Tweening;
using UnityEngine;

namespace Dandara.Audio
{
    /// <summary>
    /// One sound emitter: an AudioSource that plays a clip for one owner at a time.
    /// SoundFXManager keeps a pool of them.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class SoundSource : MonoBehaviour
    {
        private AudioSource _audio;
        private object _owner;
        private Tween _fade;

        public AudioSource Audio
        {
            get
            {
                if (_audio == null)
                    _audio = GetComponent<AudioSource>();
                return _audio;
            }
        }

        public bool IsPlaying { get { return Audio.isPlaying; } }

        /// <summary>
        /// True while this source is playing for the given owner and nobody took it since.
        /// </summary>
        public bool IsPlayingFor(object owner)
        {
            return _owner == owner && IsPlaying;
        }

        public void Play(AudioClip clip, Vector3 position, float volume, float pitch, bool loop, object owner)
        {
            KillFade();
            _owner = owner;
            transform.position = position;
            AudioSource a = Audio;
            a.clip = clip;
            a.volume = volume;
            a.pitch = pitch;
            a.loop = loop;
            a.Play();
        }

        public void Stop()
        {
            KillFade();
            Audio.Stop();
            _owner = null;
        }

        /// <summary>
        /// Lowers the volume to silence over the given real-time seconds, then stops.
        /// </summary>
        public void FadeOutAndStop(float time)
        {
            if (time <= 0f || !IsPlaying)
            {
                Stop();
                return;
            }
            KillFade();
            AudioSource a = Audio;
            _fade = DOTween.To(() => a.volume, v => a.volume = v, 0f, time)
                .SetUpdate(UpdateType.Normal, true)
                .OnComplete(Stop);
        }

        private void KillFade()
        {
            if (_fade != null)
            {
                _fade.Kill(false);
                _fade = null;
            }
        }
    }
}
