// Stand-in for UnityEngine.UI.Toggle: isOn, switched by click or submit, reported by onValueChanged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool _isOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        // Setting a different value invokes onValueChanged.
        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value)
                {
                    return;
                }
                _isOn = value;
                onValueChanged.Invoke(_isOn);
            }
        }

        private void Switch()
        {
            if (!IsActive() || !IsInteractable())
            {
                return;
            }
            isOn = !isOn;
        }

        /// <summary>
        /// Any pointer button switches here; Unity's Toggle ignores all but the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            Switch();
        }

        public virtual void OnSubmit(BaseEventData eventData)
        {
            Switch();
        }
    }
}
