// Stand-in for UnityEngine.AnimationCurve and Keyframe (curves evaluated with Hermite interpolation).
using System;

namespace UnityEngine
{
    public struct Keyframe
    {
        float _time;
        float _value;
        float _inTangent;
        float _outTangent;

        public Keyframe(float time, float value)
            : this(time, value, 0f, 0f)
        {
        }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            _time = time;
            _value = value;
            _inTangent = inTangent;
            _outTangent = outTangent;
        }

        public float time { get { return _time; } set { _time = value; } }
        public float value { get { return _value; } set { _value = value; } }
        public float inTangent { get { return _inTangent; } set { _inTangent = value; } }
        public float outTangent { get { return _outTangent; } set { _outTangent = value; } }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField]
        Keyframe[] _keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        public AnimationCurve()
        {
            _keys = new Keyframe[0];
        }

        // A copy of the keys, sorted by time.
        public Keyframe[] keys
        {
            get { return (Keyframe[])Keys.Clone(); }
            set
            {
                Keyframe[] sorted = value == null ? new Keyframe[0] : (Keyframe[])value.Clone();
                Array.Sort(sorted, (a, b) => a.time.CompareTo(b.time));
                _keys = sorted;
            }
        }

        Keyframe[] Keys { get { return _keys ?? (_keys = new Keyframe[0]); } }

        /// <summary>
        /// Value at time: cubic Hermite between the two surrounding keys, using the left key's out
        /// tangent and the right key's in tangent; an infinite tangent holds the left value (a step).
        /// Before the first key and after the last the end values hold. No keys give 0.
        /// </summary>
        public float Evaluate(float time)
        {
            Keyframe[] k = Keys;
            if (k.Length == 0)
            {
                return 0f;
            }
            if (time <= k[0].time)
            {
                return k[0].value;
            }
            if (time >= k[k.Length - 1].time)
            {
                return k[k.Length - 1].value;
            }
            int i = 1;
            while (k[i].time < time)
            {
                i++;
            }
            Keyframe a = k[i - 1];
            Keyframe b = k[i];
            float dt = b.time - a.time;
            if (dt <= 0f)
            {
                return b.value;
            }
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent))
            {
                return a.value;
            }
            float s = (time - a.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * a.value + h10 * dt * a.outTangent + h01 * b.value + h11 * dt * b.inTangent;
        }

        // Straight line from (timeStart, valueStart) to (timeEnd, valueEnd).
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float tangent = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
            return new AnimationCurve(
                new Keyframe(timeStart, valueStart, 0f, tangent),
                new Keyframe(timeEnd, valueEnd, tangent, 0f));
        }

        // S-shaped curve with flat tangents at both ends.
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            return new AnimationCurve(
                new Keyframe(timeStart, valueStart, 0f, 0f),
                new Keyframe(timeEnd, valueEnd, 0f, 0f));
        }
    }
}
