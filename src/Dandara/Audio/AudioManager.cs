using DG.Tweening;
using UnityEngine;
using UnityEngine.Audio;

namespace Dandara.Audio
{
    /// <summary>
    /// Moves the mixer between level snapshots: normal play, pause, and any other snapshot asked
    /// for (see SnapshotChanger). A snapshot is a music and an effects level in decibels, written
    /// to two exposed mixer parameters; changes glide over real time, so they work while paused.
    /// Unpausing returns to the snapshot that was on before the pause.
    /// </summary>
    public class AudioManager : PersistentSingleton<AudioManager>
    {
        [System.Serializable]
        public class Snapshot
        {
            public float musicLevel;
            public float sfxLevel;
        }

        public AudioMixer mixer;
        public string musicLevelParameter = "MusicSnapshotLevel";
        public string sfxLevelParameter = "SFXSnapshotLevel";

        public Snapshot normal = new Snapshot();
        public Snapshot paused = new Snapshot { musicLevel = -12f, sfxLevel = -80f };
        public float defaultTransitionTime = 0.5f;
        public float pauseTransitionTime = 0.1f;

        private Snapshot _current;
        private Snapshot _beforePause;
        private Tween _musicTween, _sfxTween;

        public void TransitionToNormal()
        {
            TransitionToNormal(defaultTransitionTime);
        }

        public void TransitionToNormal(float time)
        {
            _beforePause = null;
            TransitionTo(normal, time);
        }

        public void TransitionToPause()
        {
            if (_current != paused)
                _beforePause = _current ?? normal;
            TransitionTo(paused, pauseTransitionTime);
        }

        public void TransitionToUnpause()
        {
            Snapshot back = _beforePause ?? normal;
            _beforePause = null;
            TransitionTo(back, pauseTransitionTime);
        }

        /// <summary>
        /// Glides both mixer levels to the snapshot's over the given real-time seconds (at once
        /// for 0).
        /// </summary>
        public void TransitionTo(Snapshot snapshot, float time)
        {
            if (snapshot == null)
                return;
            _current = snapshot;
            if (mixer == null)
                return;
            Glide(ref _musicTween, musicLevelParameter, snapshot.musicLevel, time);
            Glide(ref _sfxTween, sfxLevelParameter, snapshot.sfxLevel, time);
        }

        private void Glide(ref Tween tween, string parameter, float target, float time)
        {
            if (tween != null)
                tween.Kill(false);
            tween = null;
            float start;
            if (time <= 0f || !mixer.GetFloat(parameter, out start))
            {
                mixer.SetFloat(parameter, target);
                return;
            }
            AudioMixer m = mixer;
            float value = start;
            tween = DOTween.To(() => value, v => { value = v; m.SetFloat(parameter, v); }, target, time)
                .SetUpdate(UpdateType.Normal, true);
        }
    }
}
