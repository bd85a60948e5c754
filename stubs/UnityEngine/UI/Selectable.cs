// Stand-in for UnityEngine.UI.Selectable (base of the controls the player selects), headless.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour, ISelectHandler, IDeselectHandler, IPointerDownHandler
    {
        [SerializeField] private bool _interactable = true;
        [SerializeField] private Graphic _targetGraphic;

        public bool interactable
        {
            get { return _interactable; }
            set { _interactable = value; }
        }

        public Image image
        {
            get { return _targetGraphic as Image; }
            set { _targetGraphic = value; }
        }

        protected override void Awake()
        {
            base.Awake();
            if (_targetGraphic == null)
            {
                _targetGraphic = GetComponent<Graphic>();
            }
        }

        // Interactable unless switched off here or by an enabled CanvasGroup above it.
        public virtual bool IsInteractable()
        {
            if (!_interactable)
            {
                return false;
            }
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.interactable)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        // A press on an interactable control selects it.
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (IsInteractable() && EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(gameObject);
            }
        }

        // Selection changes only the look of a control in Unity; nothing is drawn here.
        public virtual void OnSelect(BaseEventData eventData)
        {
        }

        public virtual void OnDeselect(BaseEventData eventData)
        {
        }
    }
}
