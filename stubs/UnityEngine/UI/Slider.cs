// Stand-in for UnityEngine.UI.Slider: a value kept between minValue and maxValue, reported by onValueChanged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        public float minValue = 0f;
        public float maxValue = 1f;
        // The fill graphic; an Image on it shows the value as its fillAmount (a filled image).
        public RectTransform fillRect;
        [SerializeField] private float _value;
        public SliderEvent onValueChanged = new SliderEvent();

        // Clamped to the range; a change invokes onValueChanged.
        public float value
        {
            get { return _value; }
            set
            {
                float clamped = Mathf.Clamp(value, minValue, maxValue);
                if (_value == clamped)
                {
                    return;
                }
                _value = clamped;
                UpdateFill();
                onValueChanged.Invoke(_value);
            }
        }

        public float normalizedValue
        {
            get { return maxValue > minValue ? (_value - minValue) / (maxValue - minValue) : 0f; }
        }

        protected override void Awake()
        {
            base.Awake();
            UpdateFill();
        }

        // A press on the bar (left to right) sets the value at the pointer's place.
        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            RectTransform rt = transform as RectTransform;
            if (!IsInteractable() || rt == null || rt.rect.width <= 0f)
            {
                return;
            }
            float local = eventData.position.x - transform.position.x;
            float t = Mathf.Clamp01((local - rt.rect.xMin) / rt.rect.width);
            value = Mathf.Lerp(minValue, maxValue, t);
        }

        private void UpdateFill()
        {
            Image fill = fillRect != null ? fillRect.GetComponent<Image>() : null;
            if (fill != null)
            {
                fill.fillAmount = normalizedValue;
            }
        }
    }
}
