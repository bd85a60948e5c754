// Stand-in for UnityEngine.Events.UnityEventBase: the listener list shared by every UnityEvent, headless.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    // The scenes are built in code, so listeners added with AddListener play the part of the
    // inspector's persistent calls: they are kept in serialized fields, and Instantiate copies them.
    // A listener whose target is a UnityEngine.Object keeps that target in a serialized field, so a
    // copy inside an instantiated tree calls the same method on the copied object (as Unity does).
    [Serializable]
    public abstract class UnityEventBase
    {
        // Delegates are kept out of the serialized fields; the calls refer to them by id.
        private static readonly Dictionary<int, Delegate> delegates = new Dictionary<int, Delegate>();
        private static int nextId;

        [Serializable]
        private class Call
        {
            public int id;
            public Object target;

            [NonSerialized] private Delegate bound;

            // The delegate to run: the stored one, or the same method bound to the copied target.
            public Delegate Resolve()
            {
                Delegate stored = delegates[id];
                if (ReferenceEquals(target, null) || ReferenceEquals(target, stored.Target))
                {
                    return stored;
                }
                if (bound == null || !ReferenceEquals(bound.Target, target))
                {
                    bound = Delegate.CreateDelegate(stored.GetType(), target, stored.Method);
                }
                return bound;
            }
        }

        [SerializeField] private List<Call> _calls = new List<Call>();

        protected void AddCall(Delegate call)
        {
            if (call == null)
            {
                return;
            }
            int id = ++nextId;
            delegates[id] = call;
            Calls.Add(new Call { id = id, target = call.Target as Object });
        }

        protected void RemoveCall(Delegate call)
        {
            if (call == null)
            {
                return;
            }
            Calls.RemoveAll(c => c.Resolve().Equals(call));
        }

        // The listeners at the moment of the call: listeners added or removed while invoking
        // take effect on the next Invoke.
        protected Delegate[] Snapshot()
        {
            List<Call> calls = Calls;
            Delegate[] result = new Delegate[calls.Count];
            for (int i = 0; i < calls.Count; i++)
            {
                result[i] = calls[i].Resolve();
            }
            return result;
        }

        public void RemoveAllListeners()
        {
            Calls.Clear();
        }

        private List<Call> Calls
        {
            get
            {
                if (_calls == null)
                {
                    _calls = new List<Call>();
                }
                return _calls;
            }
        }
    }
}
