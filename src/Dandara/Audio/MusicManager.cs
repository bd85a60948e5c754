using DG.Tweening;
using UnityEngine;

namespace Dandara.Audio
{
    /// <summary>
    /// Plays the current music track on one looping AudioSource. A change fades the old track out,
    /// swaps the clip, and fades the new one in, all in real time (it runs during pauses too).
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class MusicManager : PersistentSingleton<MusicManager>
    {
        [System.Serializable]
        public class Music
        {
            public MusicID id;
            public AudioClip clip;
            public float volume = 1f;
        }

        public Music[] musics = new Music[0];
        public MusicTransitionParameters defaultTransition = new MusicTransitionParameters();

        private AudioSource _source;
        private MusicID _current = MusicID.Nothing;
        private Sequence _change;

        private AudioSource Source
        {
            get
            {
                if (_source == null)
                    _source = GetComponent<AudioSource>();
                return _source;
            }
        }

        public MusicID GetCurrentMusic()
        {
            return _current;
        }

        public void ChangeMusic(MusicID id)
        {
            ChangeMusic(id, defaultTransition, false);
        }

        /// <summary>
        /// NoChange does nothing; the track already current is only restarted when forced.
        /// </summary>
        public void ChangeMusic(MusicID id, MusicTransitionParameters transition, bool force)
        {
            // NoChange returns before anything else, so it never touches the current track, even
            // when forced.
            if (id == MusicID.NoChange)
                return;
            if (id == _current && !force)
                return;
            if (transition == null)
                transition = defaultTransition;

            // _current changes at once, before the fade ends, so a repeat request for the same id
            // during the fade returns early.
            _current = id;
            Music next = Find(id);
            AudioSource source = Source;

            // Kill(false) stops the running change where it is: its callback never runs, and the
            // new fade-out starts from the volume it left.
            if (_change != null)
                _change.Kill(false);
            _change = DOTween.Sequence();
            // Fade out only when something plays; otherwise the swap callback runs at the start of
            // the sequence.
            if (source.isPlaying)
                _change.Append(DOTween.To(() => source.volume, v => source.volume = v, 0f, transition.volumeFadeOutTime));
            _change.AppendCallback(() =>
            {
                source.Stop();
                // With no entry or no clip for the id (Nothing, say), the source stays stopped and
                // the music is silent.
                if (next != null && next.clip != null)
                {
                    source.clip = next.clip;
                    source.loop = true;
                    source.volume = 0f;
                    source.Play();
                }
            });
            if (next != null && next.clip != null)
                _change.Append(DOTween.To(() => source.volume, v => source.volume = v, next.volume, transition.volumeFadeTime));
            _change.SetUpdate(UpdateType.Normal, true);
        }

        private Music Find(MusicID id)
        {
            // The first entry with the id wins; null entries are skipped.
            foreach (Music m in musics)
            {
                if (m != null && m.id == id)
                    return m;
            }
            return null;
        }
    }
}
