// Stand-in for UnityEngine.RuntimeAnimatorController: a plain controller asset set up in code (parameters, states, transitions, events, behaviours).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// A one-layer animator controller built in code. The first state added is the default state.
    /// </summary>
    public class RuntimeAnimatorController : Object
    {
        internal readonly List<AnimatorControllerParameter> parameterList = new List<AnimatorControllerParameter>();
        internal readonly List<AnimatorState> states = new List<AnimatorState>();
        internal readonly List<AnimatorTransition> transitions = new List<AnimatorTransition>();
        internal readonly List<Func<StateMachineBehaviour>> layerBehaviours = new List<Func<StateMachineBehaviour>>();

        public RuntimeAnimatorController()
        {
        }

        public RuntimeAnimatorController(string name)
        {
            this.name = name;
        }

        /// <summary>The state entered when an Animator starts; defaults to the first state added.</summary>
        public AnimatorState defaultState { get; set; }

        /// <summary>Declares a parameter; for a Bool or Trigger any non-zero default means true.</summary>
        public AnimatorControllerParameter AddParameter(string name, AnimatorControllerParameterType type, float defaultValue = 0f)
        {
            var p = new AnimatorControllerParameter { name = name, type = type };
            p.defaultFloat = defaultValue;
            p.defaultInt = (int)defaultValue;
            p.defaultBool = defaultValue != 0f;
            parameterList.Add(p);
            return p;
        }

        /// <summary>Adds a state that plays for length seconds (looping or holding its end).</summary>
        public AnimatorState AddState(string name, float length = 1f, bool loop = false)
        {
            var s = new AnimatorState(name, length, loop);
            states.Add(s);
            if (defaultState == null) defaultState = s;
            return s;
        }

        public AnimatorState FindState(string name)
        {
            return states.Find(s => s.name == name);
        }

        /// <summary>
        /// Adds a transition between states by name; from null means Any State. A transition without
        /// conditions is taken at the source state's exit time.
        /// </summary>
        public AnimatorTransition AddTransition(string from, string to, bool hasExitTime = false)
        {
            AnimatorState source = from == null ? null : FindState(from);
            AnimatorState destination = FindState(to);
            if ((from != null && source == null) || destination == null)
                throw new ArgumentException("Unknown state in transition " + from + " -> " + to);
            var t = new AnimatorTransition(source, destination) { hasExitTime = hasExitTime };
            transitions.Add(t);
            return t;
        }

        /// <summary>Attaches a behaviour to the whole layer: it hears the enter and exit of every state. One instance per Animator.</summary>
        public void AddBehaviour<T>(Action<T> setup = null) where T : StateMachineBehaviour
        {
            layerBehaviours.Add(AnimatorState.Factory(setup));
        }
    }

    /// <summary>A state of a RuntimeAnimatorController.</summary>
    public class AnimatorState
    {
        public readonly string name;
        public readonly int nameHash;
        public float length;
        public bool loop;
        internal readonly List<AnimationEvent> events = new List<AnimationEvent>();
        internal readonly List<Func<StateMachineBehaviour>> behaviours = new List<Func<StateMachineBehaviour>>();

        internal AnimatorState(string name, float length, bool loop)
        {
            this.name = name;
            this.length = length;
            this.loop = loop;
            nameHash = Animator.StringToHash(name);
        }

        /// <summary>
        /// Calls functionName at the given time (seconds into the state) on the Animator's
        /// GameObject's scripts, with the argument if one is given (string, float, int or an object).
        /// </summary>
        public AnimatorState AddEvent(float time, string functionName, object argument = null)
        {
            var e = new AnimationEvent { time = time, functionName = functionName, argument = argument };
            events.Add(e);
            events.Sort((a, b) => a.time.CompareTo(b.time));
            return this;
        }

        /// <summary>Attaches a behaviour to this state; each Animator gets its own instance, set up by setup.</summary>
        public AnimatorState AddBehaviour<T>(Action<T> setup = null) where T : StateMachineBehaviour
        {
            behaviours.Add(Factory(setup));
            return this;
        }

        internal static Func<StateMachineBehaviour> Factory<T>(Action<T> setup) where T : StateMachineBehaviour
        {
            return () =>
            {
                T b = ScriptableObject.CreateInstance<T>();
                if (setup != null) setup(b);
                return b;
            };
        }
    }

    /// <summary>How a transition condition compares its parameter with the threshold.</summary>
    public enum AnimatorConditionMode
    {
        If = 1,
        IfNot = 2,
        Greater = 3,
        Less = 4,
        Equals = 6
    }

    /// <summary>A transition; taken when all its conditions hold and, with exit time, when the source state has played that far.</summary>
    public class AnimatorTransition
    {
        internal struct Condition
        {
            public int parameter;
            public AnimatorConditionMode mode;
            public float threshold;
        }

        public readonly AnimatorState source;
        public readonly AnimatorState destination;
        public bool hasExitTime;
        /// <summary>Normalized time of the source state at which an exit-time transition may be taken.</summary>
        public float exitTime = 1f;
        /// <summary>For Any State transitions: whether the transition may restart the state it leads to.</summary>
        public bool canTransitionToSelf = true;
        internal readonly List<Condition> conditions = new List<Condition>();

        internal AnimatorTransition(AnimatorState source, AnimatorState destination)
        {
            this.source = source;
            this.destination = destination;
        }

        /// <summary>Adds a condition: If / IfNot for bools and triggers, Greater / Less / Equals / NotEqual for numbers.</summary>
        public AnimatorTransition When(string parameter, AnimatorConditionMode mode, float threshold = 0f)
        {
            conditions.Add(new Condition { parameter = Animator.StringToHash(parameter), mode = mode, threshold = threshold });
            return this;
        }
    }

    /// <summary>An animation event of a state: a method called by name at a time.</summary>
    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
        internal object argument;
    }
}
