// Stand-in for UnityEngine.UI.Dropdown: a list of options and the chosen index, reported by onValueChanged.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                this.text = text;
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] private List<OptionData> _options = new List<OptionData>();
        [SerializeField] private int _value;
        public DropdownEvent onValueChanged = new DropdownEvent();

        public List<OptionData> options
        {
            get { return _options; }
            set { _options = value; }
        }

        // Kept within the options; a change invokes onValueChanged. Ignored while there are no
        // options.
        public int value
        {
            get { return _value; }
            set
            {
                if (value == _value || _options.Count == 0)
                {
                    return;
                }
                _value = Mathf.Clamp(value, 0, _options.Count - 1);
                onValueChanged.Invoke(_value);
            }
        }
    }
}
