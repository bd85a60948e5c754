// Stand-in for UnityEngine.Audio.AudioMixer, AudioMixerSnapshot and AudioMixerGroup: exposed parameters and the current snapshot, no mixing.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    /// <summary>A mixer asset set up in code; an exposed parameter exists once it has been set.</summary>
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> exposed = new Dictionary<string, float>();
        readonly List<AudioMixerSnapshot> snapshots = new List<AudioMixerSnapshot>();

        public AudioMixer()
        {
        }

        public AudioMixer(string name)
        {
            this.name = name;
        }

        /// <summary>The snapshot last transitioned to (null before any).</summary>
        public AudioMixerSnapshot currentSnapshot { get; internal set; }

        public bool SetFloat(string name, float value)
        {
            if (string.IsNullOrEmpty(name)) return false;
            exposed[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value)
        {
            return exposed.TryGetValue(name ?? "", out value);
        }

        /// <summary>Set-up: adds a named snapshot.</summary>
        public AudioMixerSnapshot AddSnapshot(string name)
        {
            var s = new AudioMixerSnapshot(this) { name = name };
            snapshots.Add(s);
            return s;
        }

        /// <summary>Set-up: adds a named group.</summary>
        public AudioMixerGroup AddGroup(string name)
        {
            return new AudioMixerGroup(this) { name = name };
        }

        public AudioMixerSnapshot FindSnapshot(string name)
        {
            return snapshots.Find(s => s.name == name);
        }
    }

    public class AudioMixerSnapshot : Object
    {
        readonly AudioMixer mixer;

        internal AudioMixerSnapshot(AudioMixer mixer)
        {
            this.mixer = mixer;
        }

        public AudioMixer audioMixer { get { return mixer; } }

        /// <summary>Makes this the mixer's current snapshot (the blend time is not simulated).</summary>
        public void TransitionTo(float timeToReach)
        {
            mixer.currentSnapshot = this;
        }
    }

    public class AudioMixerGroup : Object
    {
        readonly AudioMixer mixer;

        internal AudioMixerGroup(AudioMixer mixer)
        {
            this.mixer = mixer;
        }

        public AudioMixer audioMixer { get { return mixer; } }
    }
}
