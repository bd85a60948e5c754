// Stand-in for UnityEngine.AudioSource, AudioClip and AudioListener: playback state over time, no sound output.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A sound asset; only its name and length matter here.</summary>
    public class AudioClip : Object
    {
        int sampleCount;
        int sampleRate;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, sampleCount = lengthSamples, sampleRate = frequency };
        }

        /// <summary>Seconds: samples over frequency.</summary>
        public float length { get { return sampleRate > 0 ? (float)sampleCount / sampleRate : 0f; } }
    }

    /// <summary>
    /// Plays in real (unscaled) time at its pitch while enabled on an active object and the
    /// listener is not paused; a non-looping clip stops at its end, a looping one wraps.
    /// </summary>
    public class AudioSource : Behaviour
    {
        static readonly List<AudioSource> all = new List<AudioSource>();

        [SerializeField] AudioClip _clip;
        [SerializeField] float _volume = 1f;
        [SerializeField] float _pitch = 1f;
        [SerializeField] bool _loop;
        [SerializeField] bool _playOnAwake = true;

        bool playing;
        float position;

        static AudioSource()
        {
            EngineLoop.AfterUpdate += UpdateAll;
            EngineLoop.Resetting += () => all.Clear();
        }

        public AudioSource()
        {
            all.Add(this);
        }

        public AudioClip clip
        {
            get { return _clip; }
            set { _clip = value; }
        }

        public float volume
        {
            get { return _volume; }
            set { _volume = Mathf.Clamp01(value); }
        }

        public float pitch
        {
            get { return _pitch; }
            set { _pitch = value; }
        }

        public bool loop
        {
            get { return _loop; }
            set { _loop = value; }
        }

        public bool playOnAwake
        {
            get { return _playOnAwake; }
            set { _playOnAwake = value; }
        }

        /// <summary>True while the clip plays.</summary>
        public bool isPlaying { get { return playing; } }

        public void Play()
        {
            if (_clip == null) return;
            if (playing) position = 0f;
            playing = true;
        }

        public void Stop()
        {
            playing = false;
            position = 0f;
        }

        void OnEnable()
        {
            if (_playOnAwake) Play();
        }

        void OnDisable()
        {
            Stop();
        }

        static void UpdateAll()
        {
            if (AudioListener.pause) return;
            foreach (AudioSource s in all.ToArray())
            {
                if (s == null)
                {
                    all.Remove(s);
                    continue;
                }
                if (s.gameObject != null && s.isActiveAndEnabled) s.Advance(Time.unscaledDeltaTime * Mathf.Abs(s._pitch));
            }
        }

        void Advance(float dt)
        {
            if (!playing) return;
            float length = _clip != null ? _clip.length : 0f;
            position += dt;
            if (position < length) return;
            if (_loop && length > 0f)
            {
                position %= length;
            }
            else
            {
                playing = false;
                position = 0f;
            }
        }
    }

    /// <summary>The listener; its static pause and volume apply to every source.</summary>
    public class AudioListener : Behaviour
    {
        static AudioListener()
        {
            EngineLoop.Resetting += () =>
            {
                pause = false;
                volume = 1f;
            };
        }

        public static bool pause { get; set; }

        public static float volume { get; set; } = 1f;
    }
}
