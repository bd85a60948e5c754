// Stand-in for UnityEngine.ParticleSystem (play state, main and emission modules), headless: no particles are simulated or drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemCurveMode
    {
        Constant = 0,
        Curve = 1,
        TwoCurves = 2,
        TwoConstants = 3
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }

    /// <summary>
    /// Keeps the play state over time: a playing system emits until stopped (or, when not looping,
    /// until its duration has passed) and stays playing until its last particles would have died
    /// (the longest start lifetime later). playOnAwake starts it when its object becomes active.
    /// </summary>
    public class ParticleSystem : Component
    {
        static readonly List<ParticleSystem> all = new List<ParticleSystem>();

        [SerializeField] bool _playOnAwake = true;
        [SerializeField] float _duration = 5f;
        [SerializeField] bool _loop = true;
        [SerializeField] MinMaxCurve _startLifetime = new MinMaxCurve(5f);
        [SerializeField] MinMaxCurve _rateOverTime = new MinMaxCurve(10f);
        [SerializeField] MinMaxCurve _rateOverDistance = new MinMaxCurve(0f);

        bool playing;
        bool paused;
        bool emitting;
        float playTime;
        float aliveUntil;

        static ParticleSystem()
        {
            EngineLoop.AfterUpdate += UpdateAll;
            EngineLoop.Resetting += () => all.Clear();
        }

        public ParticleSystem()
        {
            all.Add(this);
        }

        public MainModule main { get { return new MainModule(this); } }

        public EmissionModule emission { get { return new EmissionModule(this); } }

        public bool isPlaying { get { return playing && !paused; } }

        public void Play()
        {
            Play(true);
        }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
                ps.PlaySelf();
        }

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
                if (ps.playing) ps.paused = true;
        }

        public void Stop()
        {
            Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
                ps.StopSelf(stopBehavior);
        }

        List<ParticleSystem> Targets(bool withChildren)
        {
            var list = new List<ParticleSystem> { this };
            if (withChildren && gameObject != null)
                foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
                    if (!ReferenceEquals(ps, this)) list.Add(ps);
            return list;
        }

        void PlaySelf()
        {
            if (playing && paused)
            {
                paused = false;
                return;
            }
            if (!playing)
            {
                playing = true;
                playTime = 0f;
            }
            else if (!emitting && !_loop && playTime >= _duration)
            {
                playTime = 0f;
            }
            paused = false;
            emitting = true;
            aliveUntil = playTime + MaxOf(_startLifetime);
        }

        void StopSelf(ParticleSystemStopBehavior behavior)
        {
            if (!playing) return;
            paused = false;
            if (behavior == ParticleSystemStopBehavior.StopEmittingAndClear)
            {
                playing = false;
                emitting = false;
                return;
            }
            if (emitting) aliveUntil = playTime + MaxOf(_startLifetime);
            emitting = false;
        }

        void OnEnable()
        {
            if (_playOnAwake) Play(false);
        }

        static void UpdateAll()
        {
            foreach (ParticleSystem ps in all.ToArray())
            {
                if (ps == null)
                {
                    all.Remove(ps);
                    continue;
                }
                if (ps.playing && !ps.paused && ps.gameObject != null && ps.gameObject.activeInHierarchy)
                    ps.Advance(Time.deltaTime);
            }
        }

        void Advance(float dt)
        {
            playTime += dt;
            if (emitting)
            {
                if (!_loop && playTime >= _duration)
                {
                    emitting = false;
                    aliveUntil = _duration + MaxOf(_startLifetime);
                }
                else
                {
                    aliveUntil = playTime + MaxOf(_startLifetime);
                }
            }
            // Playing lasts a full maximum start lifetime past the end of emission, whatever the
            // emission rate, because no particles are counted. For example, with loop off,
            // duration 5 and start lifetime 5, emission ends at playTime 5 and playing ends at 10,
            // even when rateOverTime is 0. Unity's isPlaying instead follows the particles
            // actually alive, so when nothing was emitted it ends once emission ends.
            if (!emitting && playTime >= aliveUntil) playing = false;
        }

        /// <summary>The largest value a curve can give (keys of the curves times the multiplier).</summary>
        static float MaxOf(MinMaxCurve c)
        {
            switch (c.mode)
            {
                case ParticleSystemCurveMode.TwoConstants:
                    return Mathf.Max(c.constantMin, c.constantMax);
                case ParticleSystemCurveMode.Curve:
                case ParticleSystemCurveMode.TwoCurves:
                    float highest = 0f;
                    foreach (AnimationCurve curve in new[] { c.curveMin, c.curveMax })
                        if (curve != null)
                            foreach (Keyframe k in curve.keys)
                                highest = Mathf.Max(highest, k.value * c.curveMultiplier);
                    return highest;
                default:
                    return c.constant;
            }
        }

        /// <summary>A constant curve's multiplier is its constant; other curves have their own multiplier.</summary>
        static float GetMultiplier(MinMaxCurve c)
        {
            return c.mode == ParticleSystemCurveMode.Constant ? c.constant : c.curveMultiplier;
        }

        static MinMaxCurve WithMultiplier(MinMaxCurve c, float value)
        {
            if (c.mode == ParticleSystemCurveMode.Constant) c.constant = value;
            else c.curveMultiplier = value;
            return c;
        }

        /// <summary>A view onto the system's main settings; setting a property writes to the system.</summary>
        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool playOnAwake
            {
                get { return system._playOnAwake; }
                set { system._playOnAwake = value; }
            }

            public MinMaxCurve startLifetime
            {
                get { return system._startLifetime; }
                set { system._startLifetime = value; }
            }
        }

        /// <summary>A view onto the system's emission settings; setting a property writes to the system.</summary>
        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public MinMaxCurve rateOverTime
            {
                get { return system._rateOverTime; }
                set { system._rateOverTime = value; }
            }

            public float rateOverTimeMultiplier
            {
                get { return GetMultiplier(system._rateOverTime); }
                set { system._rateOverTime = WithMultiplier(system._rateOverTime, value); }
            }

            public float rateOverDistanceMultiplier
            {
                get { return GetMultiplier(system._rateOverDistance); }
                set { system._rateOverDistance = WithMultiplier(system._rateOverDistance, value); }
            }
        }

        /// <summary>A value given as a constant, two constants, a curve or two curves.</summary>
        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] ParticleSystemCurveMode _mode;
            [SerializeField] float _constantMin;
            [SerializeField] float _constantMax;
            [SerializeField] float _curveMultiplier;
            [SerializeField] AnimationCurve _curveMin;
            [SerializeField] AnimationCurve _curveMax;

            public MinMaxCurve(float constant)
            {
                _mode = ParticleSystemCurveMode.Constant;
                _constantMin = 0f;
                _constantMax = constant;
                _curveMultiplier = 1f;
                _curveMin = null;
                _curveMax = null;
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }

            public ParticleSystemCurveMode mode
            {
                get { return _mode; }
                set { _mode = value; }
            }

            /// <summary>The value in Constant mode (the same store as constantMax).</summary>
            public float constant
            {
                get { return _constantMax; }
                set { _constantMax = value; }
            }

            public float constantMin
            {
                get { return _constantMin; }
                set { _constantMin = value; }
            }

            public float constantMax
            {
                get { return _constantMax; }
                set { _constantMax = value; }
            }

            public float curveMultiplier
            {
                get { return _curveMultiplier; }
                set { _curveMultiplier = value; }
            }

            /// <summary>The curve in Curve mode (the same store as curveMax).</summary>
            public AnimationCurve curve
            {
                get { return _curveMax; }
                set { _curveMax = value; }
            }

            public AnimationCurve curveMin
            {
                get { return _curveMin; }
                set { _curveMin = value; }
            }

            public AnimationCurve curveMax
            {
                get { return _curveMax; }
                set { _curveMax = value; }
            }
        }
    }
}
