// Stand-in for UnityEngine.EventSystems.EventSystem: current selection and UI event delivery, headless.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        // Enabled event systems in the order they were enabled; the first is `current`.
        private static readonly List<EventSystem> systems = new List<EventSystem>();

        private GameObject selected;
        private bool selecting;

        static EventSystem()
        {
            EngineLoop.Resetting += systems.Clear;
        }

        public static EventSystem current
        {
            get
            {
                systems.RemoveAll(s => s == null);
                return systems.Count > 0 ? systems[0] : null;
            }
            set
            {
                if (value != null)
                {
                    systems.Remove(value);
                    systems.Insert(0, value);
                }
            }
        }

        public GameObject currentSelectedGameObject
        {
            get { return selected; }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            systems.Add(this);
        }

        protected override void OnDisable()
        {
            systems.Remove(this);
            base.OnDisable();
        }

        // The old selection gets OnDeselect, then the new one gets OnSelect.
        public void SetSelectedGameObject(GameObject selected)
        {
            if (selecting)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            if (ReferenceEquals(selected, this.selected))
            {
                return;
            }
            selecting = true;
            try
            {
                BaseEventData data = new BaseEventData(this);
                GameObject previous = this.selected;
                foreach (IDeselectHandler handler in Handlers<IDeselectHandler>(previous))
                {
                    handler.OnDeselect(data);
                }
                this.selected = selected;
                foreach (ISelectHandler handler in Handlers<ISelectHandler>(selected))
                {
                    handler.OnSelect(data);
                }
            }
            finally
            {
                selecting = false;
            }
        }

        // The start's and the tests' pointer: a press and release on the object, as a mouse
        // click would give. Each event goes to the nearest object, from `go` up its parents,
        // that handles it. Nothing reaches an inactive object or one under a CanvasGroup that
        // does not block raycasts.
        public static void Click(GameObject go)
        {
            if (go == null || !go.activeInHierarchy || !ReachesRaycasts(go))
            {
                return;
            }
            PointerEventData data = new PointerEventData(current);
            data.position = ScreenCenter(go);
            foreach (IPointerDownHandler handler in Handlers<IPointerDownHandler>(HandlerObject<IPointerDownHandler>(go)))
            {
                handler.OnPointerDown(data);
            }
            foreach (IPointerUpHandler handler in Handlers<IPointerUpHandler>(HandlerObject<IPointerUpHandler>(go)))
            {
                handler.OnPointerUp(data);
            }
            foreach (IPointerClickHandler handler in Handlers<IPointerClickHandler>(HandlerObject<IPointerClickHandler>(go)))
            {
                handler.OnPointerClick(data);
            }
        }

        // Submit and cancel go to the object itself, as Unity sends them to the selection.
        public static void Submit(GameObject go)
        {
            BaseEventData data = new BaseEventData(current);
            foreach (ISubmitHandler handler in Handlers<ISubmitHandler>(go))
            {
                handler.OnSubmit(data);
            }
        }

        public static void Cancel(GameObject go)
        {
            BaseEventData data = new BaseEventData(current);
            foreach (ICancelHandler handler in Handlers<ICancelHandler>(go))
            {
                handler.OnCancel(data);
            }
        }

        // The components of `go` that handle T; behaviours only when active and enabled.
        private static List<T> Handlers<T>(GameObject go) where T : class
        {
            List<T> result = new List<T>();
            if (go == null || !go.activeInHierarchy)
            {
                return result;
            }
            foreach (T handler in go.GetComponents<T>())
            {
                Behaviour behaviour = handler as Behaviour;
                if (behaviour == null || behaviour.isActiveAndEnabled)
                {
                    result.Add(handler);
                }
            }
            return result;
        }

        private static GameObject HandlerObject<T>(GameObject go) where T : class
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                if (Handlers<T>(t.gameObject).Count > 0)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        private static bool ReachesRaycasts(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.blocksRaycasts)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        // The centre of the object's rect in screen space (see RectTransformUtility).
        private static Vector2 ScreenCenter(GameObject go)
        {
            Vector3 position = go.transform.position;
            RectTransform rect = go.transform as RectTransform;
            Vector2 center = rect != null ? rect.rect.center : Vector2.zero;
            return new Vector2(position.x + center.x, position.y + center.y);
        }
    }
}
