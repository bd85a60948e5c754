using System.Collections.Generic;
using UnityEngine;

namespace Dandara.Audio
{
    /// <summary>
    /// Plays the sound effects: the interface sounds by id, and any clip at a position through a
    /// pool of SoundSources kept under this object.
    /// </summary>
    public class SoundFXManager : PersistentSingleton<SoundFXManager>
    {
        /// <summary>
        /// What happens to the sounds still playing when the scene changes.
        /// </summary>
        public enum MuffleSoundStyle
        {
            None,
            FadeOut,
            Stop
        }

        [System.Serializable]
        public class UISound
        {
            public UISoundID id;
            public AudioClip clip;
            public float volume = 1f;
        }

        public UISound[] uiSounds = new UISound[0];

        private readonly List<SoundSource> _pool = new List<SoundSource>();

        /// <summary>
        /// Plays the clip set for the id; an id without a clip stays silent.
        /// </summary>
        public void PlaySound(UISoundID id)
        {
            foreach (UISound s in uiSounds)
            {
                if (s != null && s.id == id)
                {
                    if (s.clip != null)
                        Play(s.clip, transform.position, s.volume, 1f, false, s);
                    return;
                }
            }
        }

        /// <summary>
        /// Plays a clip on a free source of the pool (a new one if all are busy) and returns it.
        /// </summary>
        public SoundSource Play(AudioClip clip, Vector3 position, float volume, float pitch, bool loop, object owner)
        {
            SoundSource source = GetFreeSource();
            source.Play(clip, position, volume, pitch, loop, owner);
            return source;
        }

        /// <summary>
        /// Before a scene change: FadeOut fades every playing sound out over the given seconds,
        /// Stop silences them at once, None leaves them.
        /// </summary>
        public void MuffleSoundToChangeScene(MuffleSoundStyle style, float time)
        {
            if (style == MuffleSoundStyle.None)
                return;
            foreach (SoundSource s in _pool)
            {
                if (s == null || !s.IsPlaying)
                    continue;
                if (style == MuffleSoundStyle.Stop)
                    s.Stop();
                else
                    s.FadeOutAndStop(time);
            }
        }

        private SoundSource GetFreeSource()
        {
            _pool.RemoveAll(s => s == null);
            foreach (SoundSource s in _pool)
            {
                if (!s.IsPlaying)
                    return s;
            }
            GameObject go = new GameObject("SoundSource " + _pool.Count);
            go.transform.SetParent(transform, false);
            SoundSource created = go.AddComponent<SoundSource>();
            _pool.Add(created);
            return created;
        }
    }
}
