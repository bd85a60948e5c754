// Stand-in for UnityEngine.Animator (parameters, states, transitions, events, StateMachineBehaviours), headless: nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType
    {
        Float = 1,
        Int = 3,
        Bool = 4,
        Trigger = 9
    }

    public class AnimatorControllerParameter
    {
        public string name = "";
        public AnimatorControllerParameterType type;
        public float defaultFloat;
        public int defaultInt;
        public bool defaultBool;

        public int nameHash { get { return Animator.StringToHash(name); } }
    }

    public struct AnimatorStateInfo
    {
        internal AnimatorState state;

        public int shortNameHash { get { return state != null ? state.nameHash : 0; } }
    }

    public class Animator : Behaviour
    {
        class Parameter
        {
            public string name;
            public AnimatorControllerParameterType type;
            public float value;
            public float defaultValue;
        }

        struct Attached
        {
            public StateMachineBehaviour behaviour;
            public AnimatorState state; // null: on the whole layer
        }

        static readonly List<Animator> all = new List<Animator>();
        static readonly uint[] crcTable = MakeCrcTable();

        [SerializeField] RuntimeAnimatorController _controller;

        RuntimeAnimatorController bound;
        readonly Dictionary<int, Parameter> parameterTable = new Dictionary<int, Parameter>();
        readonly List<int> parameterOrder = new List<int>();
        readonly List<Attached> attached = new List<Attached>();
        AnimatorState current;
        float stateTime;
        bool justEntered;
        float _speed = 1f;

        static Animator()
        {
            EngineLoop.AfterUpdate += UpdateAll;
            EngineLoop.Resetting += () => all.Clear();
        }

        public Animator()
        {
            all.Add(this);
        }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return _controller; }
            set
            {
                _controller = value;
                Bind();
            }
        }

        /// <summary>True once a controller is bound, while the Animator is active and enabled.</summary>
        public bool isInitialized { get { return Bind() && isActiveAndEnabled; } }

        public AnimatorControllerParameter[] parameters
        {
            get
            {
                Bind();
                var result = new AnimatorControllerParameter[parameterOrder.Count];
                for (int i = 0; i < result.Length; i++)
                {
                    Parameter p = parameterTable[parameterOrder[i]];
                    result[i] = new AnimatorControllerParameter
                    {
                        name = p.name,
                        type = p.type,
                        defaultFloat = p.defaultValue,
                        defaultInt = (int)p.defaultValue,
                        defaultBool = p.defaultValue != 0f
                    };
                }
                return result;
            }
        }

        /// <summary>A stable hash of a name (CRC-32 of its UTF-8 bytes).</summary>
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
                crc = crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return (int)(crc ^ 0xFFFFFFFFu);
        }

        static uint[] MakeCrcTable()
        {
            var table = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                table[n] = c;
            }
            return table;
        }

        // ---- parameters ----
        public bool GetBool(string name) { return GetValue(StringToHash(name)) != 0f; }
        public bool GetBool(int id) { return GetValue(id) != 0f; }
        public float GetFloat(string name) { return GetValue(StringToHash(name)); }
        public float GetFloat(int id) { return GetValue(id); }
        public int GetInteger(string name) { return (int)GetValue(StringToHash(name)); }
        public int GetInteger(int id) { return (int)GetValue(id); }

        public void SetBool(string name, bool value) { SetValue(StringToHash(name), name, AnimatorControllerParameterType.Bool, value ? 1f : 0f); }
        public void SetBool(int id, bool value) { SetValue(id, null, AnimatorControllerParameterType.Bool, value ? 1f : 0f); }
        public void SetFloat(string name, float value) { SetValue(StringToHash(name), name, AnimatorControllerParameterType.Float, value); }
        public void SetFloat(int id, float value) { SetValue(id, null, AnimatorControllerParameterType.Float, value); }
        public void SetInteger(int id, int value) { SetValue(id, null, AnimatorControllerParameterType.Int, value); }
        public void SetTrigger(string name) { SetValue(StringToHash(name), name, AnimatorControllerParameterType.Trigger, 1f); }
        public void SetTrigger(int id) { SetValue(id, null, AnimatorControllerParameterType.Trigger, 1f); }

        float GetValue(int id)
        {
            Bind();
            Parameter p;
            return parameterTable.TryGetValue(id, out p) ? p.value : 0f;
        }

        void SetValue(int id, string name, AnimatorControllerParameterType type, float value)
        {
            Parameter p;
            if (Bind())
            {
                // With a controller, only its parameters exist (Unity ignores unknown names).
                if (parameterTable.TryGetValue(id, out p)) p.value = value;
                return;
            }
            // Without a controller, any parameter that is set is kept and can be read back. Unity
            // stores nothing in that case and warns that the Animator is not playing an
            // AnimatorController.
            if (!parameterTable.TryGetValue(id, out p))
            {
                p = new Parameter { name = name ?? "", type = type };
                parameterTable[id] = p;
                parameterOrder.Add(id);
            }
            p.value = value;
        }

        // ---- behaviours and state ----
        public T GetBehaviour<T>() where T : StateMachineBehaviour
        {
            Bind();
            foreach (Attached a in attached)
                if (a.behaviour is T t) return t;
            return null;
        }

        public T[] GetBehaviours<T>() where T : StateMachineBehaviour
        {
            Bind();
            var result = new List<T>();
            foreach (Attached a in attached)
                if (a.behaviour is T t) result.Add(t);
            return result.ToArray();
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Bind();
            // The layer index is ignored, since one state is tracked for the whole Animator; Unity
            // keeps a separate state for each layer.
            return new AnimatorStateInfo { state = current };
        }

        /// <summary>
        /// Takes the assigned controller into use on first need (also after Instantiate copied the
        /// field): parameters at their defaults, one instance of each behaviour, the default state entered.
        /// </summary>
        bool Bind()
        {
            if (_controller == null)
            {
                bound = null;
                return false;
            }
            if (ReferenceEquals(bound, _controller)) return true;
            bound = _controller;
            parameterTable.Clear();
            parameterOrder.Clear();
            foreach (AnimatorControllerParameter def in bound.parameterList)
            {
                float value = def.type == AnimatorControllerParameterType.Float ? def.defaultFloat
                    : def.type == AnimatorControllerParameterType.Int ? def.defaultInt
                    : def.defaultBool ? 1f : 0f;
                parameterTable[def.nameHash] = new Parameter { name = def.name, type = def.type, value = value, defaultValue = value };
                parameterOrder.Add(def.nameHash);
            }
            attached.Clear();
            foreach (var make in bound.layerBehaviours)
                attached.Add(new Attached { behaviour = make(), state = null });
            foreach (AnimatorState s in bound.states)
                foreach (var make in s.behaviours)
                    attached.Add(new Attached { behaviour = make(), state = s });
            current = null;
            if (bound.defaultState != null) Enter(bound.defaultState);
            return true;
        }

        void Enter(AnimatorState state)
        {
            current = state;
            stateTime = 0f;
            justEntered = true;
            AnimatorStateInfo info = GetCurrentAnimatorStateInfo(0);
            foreach (Attached a in attached.ToArray())
                if (a.state == null || a.state == state) Notify(() => a.behaviour.OnStateEnter(this, info, 0), "OnStateEnter");
        }

        void Exit()
        {
            AnimatorStateInfo info = GetCurrentAnimatorStateInfo(0);
            AnimatorState state = current;
            foreach (Attached a in attached.ToArray())
                if (a.state == null || a.state == state) Notify(() => a.behaviour.OnStateExit(this, info, 0), "OnStateExit");
        }

        /// <summary>Runs a behaviour callback; an exception is reported like a script's and does not stop the Animator.</summary>
        void Notify(System.Action callback, string where)
        {
            try
            {
                callback();
            }
            catch (System.Exception ex)
            {
                EngineLoop.Report(ex, this, where);
            }
        }

        static void UpdateAll()
        {
            foreach (Animator a in all.ToArray())
            {
                if (a == null)
                {
                    all.Remove(a);
                    continue;
                }
                if (a.gameObject != null && a.isActiveAndEnabled) a.Advance(Time.deltaTime * a._speed);
            }
        }

        void Advance(float dt)
        {
            if (!Bind() || current == null) return;
            AnimatorState state = current;
            float from = stateTime;
            stateTime += dt;
            FireEvents(state, from, stateTime, justEntered);
            justEntered = false;
            if (current != state || bound != _controller) return; // an event changed the state
            AnimatorStateInfo info = GetCurrentAnimatorStateInfo(0);
            foreach (Attached a in attached.ToArray())
                if (a.state == null || a.state == state) Notify(() => a.behaviour.OnStateUpdate(this, info, 0), "OnStateUpdate");
            if (current != state || bound != _controller) return;
            AnimatorTransition t = FindTransition();
            if (t == null) return;
            foreach (AnimatorTransition.Condition c in t.conditions)
            {
                Parameter p;
                if (parameterTable.TryGetValue(c.parameter, out p) && p.type == AnimatorControllerParameterType.Trigger)
                    p.value = 0f;
            }
            // The move to the destination state is instant, with no blend over the transition's
            // duration as in Unity.
            Exit();
            Enter(t.destination);
        }

        /// <summary>Fires the current state's events whose time lies in (from, to], or [from, to] just after entering.</summary>
        void FireEvents(AnimatorState state, float from, float to, bool includeFrom)
        {
            if (state.events.Count == 0) return;
            float length = state.length;
            if (!state.loop || length <= 0f)
            {
                foreach (AnimationEvent e in state.events.ToArray())
                    if ((e.time > from || (includeFrom && e.time >= from)) && e.time <= to) Fire(e);
                return;
            }
            int firstCycle = Mathf.FloorToInt(from / length);
            int lastCycle = Mathf.FloorToInt(to / length);
            for (int cycle = firstCycle; cycle <= lastCycle; cycle++)
            {
                foreach (AnimationEvent e in state.events.ToArray())
                {
                    float t = cycle * length + e.time;
                    if ((t > from || (includeFrom && t >= from)) && t <= to) Fire(e);
                }
            }
        }

        void Fire(AnimationEvent e)
        {
            if (gameObject == null || destroyed) return;
            // An event with no receiving method is skipped without a message. Unity logs an error
            // that the AnimationEvent has no receiver.
            gameObject.SendMessage(e.functionName, e.argument, SendMessageOptions.DontRequireReceiver);
        }

        AnimatorTransition FindTransition()
        {
            foreach (AnimatorTransition t in bound.transitions)
                if (t.source == null && (t.canTransitionToSelf || t.destination != current) && Holds(t)) return t;
            foreach (AnimatorTransition t in bound.transitions)
                if (t.source == current && Holds(t)) return t;
            return null;
        }

        bool Holds(AnimatorTransition t)
        {
            if (t.hasExitTime || t.conditions.Count == 0)
            {
                float normalized = current.length > 0f ? stateTime / current.length : float.PositiveInfinity;
                if (normalized < t.exitTime) return false;
            }
            foreach (AnimatorTransition.Condition c in t.conditions)
            {
                Parameter p;
                float v = parameterTable.TryGetValue(c.parameter, out p) ? p.value : 0f;
                bool ok;
                switch (c.mode)
                {
                    case AnimatorConditionMode.If: ok = v != 0f; break;
                    case AnimatorConditionMode.IfNot: ok = v == 0f; break;
                    case AnimatorConditionMode.Greater: ok = v > c.threshold; break;
                    case AnimatorConditionMode.Less: ok = v < c.threshold; break;
                    case AnimatorConditionMode.Equals: ok = v == c.threshold; break;
                    default: ok = v != c.threshold; break;
                }
                if (!ok) return false;
            }
            return true;
        }
    }
}
