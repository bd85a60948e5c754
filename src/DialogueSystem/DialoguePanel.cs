/*
 * Routes dialogue output to one of up to three boxes keyed by side, so callers only need to name a
 * side. Awake registers only the boxes that are assigned, and each per-side method falls back to
 * the first registered box when the requested side has none. Appear shows exactly one box and
 * hides the others, while Hide hides them all.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace DialogueSystem
{
    public class DialoguePanel : MonoBehaviour
    {
        public DialogueBox leftBox;
        public DialogueBox rightBox;
        public DialogueBox noImageBox;

        /// <summary>
        /// Holds only the assigned boxes. If none are assigned, the fallback call to First() throws
        /// InvalidOperationException, so at least one box is required.
        /// </summary>
        private Dictionary<DialogueSide, DialogueBox> _dicBox;

        public void Awake()
        {
            // A capacity of 3 matches the three possible sides.
            _dicBox = new Dictionary<DialogueSide, DialogueBox>(3);
            
            if (leftBox != null)
                _dicBox.Add(DialogueSide.LeftSide, leftBox);
            if (rightBox != null)
                _dicBox.Add(DialogueSide.RightSide, rightBox);
            if (noImageBox != null)
                _dicBox.Add(DialogueSide.NoImage, noImageBox);
        }

        public void ChangeImage(Sprite newImage, DialogueSide side)
        {
            if (!_dicBox.ContainsKey(side))
            {
                // try to get the first "valid" side        
                side = _dicBox.First().Key;
            }
            // The fallback side is the first entry the dictionary enumerates.
            _dicBox[side].ChangeImage(newImage);
        }

        public void SetName(string name, DialogueSide side)
        {
            if (!_dicBox.ContainsKey(side))
            {
                // try to get the first "valid" side        
                side = _dicBox.First().Key;
            }
            _dicBox[side].SetName(name);
        }


        public void SetText(string str, DialogueSide side)
        {
            if (!_dicBox.ContainsKey(side))
            {
                // try to get the first "valid" side        
                side = _dicBox.First().Key;
            }
            _dicBox[side].SetText(str);
        }

        public void AddLetter(char letter, DialogueSide side)
        {
            if (!_dicBox.ContainsKey(side))
            {
                // try to get the first "valid" side        
                side = _dicBox.First().Key;
            }
            _dicBox[side].AddLetter(letter);
        }

        public void Appear(DialogueSide side)
        {
            if (!_dicBox.ContainsKey(side))
            {
                // try to get the first "valid" side        
                side = _dicBox.First().Key;
            }
            // Hiding every other box leaves at most one box visible after the call, even when the
            // side fell back to another one.
            foreach (var kv in _dicBox)
            {
                if (kv.Key == side)
                {
                    kv.Value.Appear();
                }
                else
                {
                    kv.Value.Hide();
                }
            }
        }

        public bool IsOn(DialogueSide side)
        {
            if (!_dicBox.ContainsKey(side))
            {
                // try to get the first "valid" side        
                side = _dicBox.First().Key;
            }

            // Reports the state of the fallback box when the side is not registered.
            return _dicBox[side].IsOn();
        }

        public void ShowSkipFeedback(DialogueSide side)
        {
            if (!_dicBox.ContainsKey(side))
            {
                // try to get the first "valid" side        
                side = _dicBox.First().Key;
            }
            _dicBox[side].EnableSkipFeedback();
        }

        public void HideSkipFeedback(DialogueSide side)
        {
            if (!_dicBox.ContainsKey(side))
            {
                // try to get the first "valid" side        
                side = _dicBox.First().Key;
            }
            _dicBox[side].DisableSkipFeedback();
        }

        public void Hide()
        {
            // Hides all registered boxes, whatever their side.
            foreach (var kv in _dicBox)
            {
                kv.Value.Hide();
            }
        }
    }
}
