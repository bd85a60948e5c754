using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Dandara.Input
{
    /// <summary>
    /// Keeps the objects that want to be selected by default (DefaultObjectSelection, registered
    /// while they show) as a stack: the one with the highest priority wins, and among equals the
    /// latest registered. That one is selected when it is registered, when the one above it goes
    /// away, and whenever the UI has nothing usable selected.
    /// </summary>
    public class SelectionManager : PersistentSingleton<SelectionManager>
    {
        private readonly List<DefaultObjectSelection> _stack = new List<DefaultObjectSelection>();

        public void AddDefaultObject(DefaultObjectSelection obj)
        {
            _stack.Remove(obj);
            _stack.Add(obj);
            if (Top() == obj)
                Select(obj);
        }

        public void RemoveDefaultObject(DefaultObjectSelection obj)
        {
            bool wasTop = Top() == obj;
            _stack.Remove(obj);
            if (!wasTop)
                return;
            DefaultObjectSelection top = Top();
            if (top != null)
                Select(top);
            else if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject == obj.gameObject)
                EventSystem.current.SetSelectedGameObject(null);
        }

        private void Update()
        {
            EventSystem events = EventSystem.current;
            if (events == null)
                return;
            GameObject selected = events.currentSelectedGameObject;
            if (selected != null && selected.activeInHierarchy)
                return;
            DefaultObjectSelection top = Top();
            if (top != null)
                Select(top);
        }

        private DefaultObjectSelection Top()
        {
            _stack.RemoveAll(s => s == null);
            DefaultObjectSelection best = null;
            foreach (DefaultObjectSelection s in _stack)
            {
                if (best == null || s.priority >= best.priority)
                    best = s;
            }
            return best;
        }

        private static void Select(DefaultObjectSelection obj)
        {
            if (EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(obj.gameObject);
        }
    }
}
