// Stand-in for UnityEngine.Audio.AudioMixer: exposed parameters, no mixing.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    /// <summary>A mixer asset set up in code; an exposed parameter exists once it has been set.</summary>
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> exposed = new Dictionary<string, float>();

        public AudioMixer()
        {
        }

        public AudioMixer(string name)
        {
            this.name = name;
        }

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
    }
}
