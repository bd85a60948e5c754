// Stand-in for UnityEngine.Events.UnityEventBase: the listener list shared by every UnityEvent, headless.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    // The scenes are built in code, so listeners added with AddListener play the part of the
    // inspector's persistent calls: Instantiate copies the list, with listeners on objects inside
    // the copied tree moved to the copies (the engine's serializer does that for UnityEvents).
    [Serializable]
    public abstract class UnityEventBase
    {
        private List<Delegate> _calls = new List<Delegate>();

        protected void AddCall(Delegate call)
        {
            if (call != null)
            {
                Calls.Add(call);
            }
        }

        protected void RemoveCall(Delegate call)
        {
            Calls.RemoveAll(c => c.Equals(call));
        }

        // The listeners at the moment of the call: listeners added or removed while invoking
        // take effect on the next Invoke.
        protected Delegate[] Snapshot()
        {
            return Calls.ToArray();
        }

        public void RemoveAllListeners()
        {
            Calls.Clear();
        }

        private List<Delegate> Calls
        {
            get
            {
                if (_calls == null)
                {
                    _calls = new List<Delegate>();
                }
                return _calls;
            }
        }
    }
}
