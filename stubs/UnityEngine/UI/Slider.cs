// Stand-in for UnityEngine.UI.Slider: a value kept between minValue and maxValue, reported by onValueChanged.
using System;
using UnityEngine.Events;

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
                onValueChanged.Invoke(_value);
            }
        }
    }
}
