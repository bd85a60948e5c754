/*
 * Tracks presses on UI objects against orderOfButtonsToPress; when the whole sequence has been
 * pressed in order, the shared CheatMode flag is toggled. A wrong press resets progress and turns
 * cheat mode off. Progress restarts each time the component is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;

namespace Dandara.Cheat
{
    public class CheatModeActivator : MonoBehaviour
    {
        public GameObject[] orderOfButtonsToPress;

        [ReadOnly, SerializeField]
        int indexOfOrder;

        void OnEnable()
        {
            indexOfOrder = 0;
        }

        public void Press(GameObject obj)
        {
            Debug.Log("Hello!");
            if (obj == orderOfButtonsToPress[indexOfOrder])
            {
                // The modulo wraps the index back to 0 exactly when the last element matches,
                // which is the completion test below; e.g. with 3 objects, a match at index 2
                // gives 3 % 3 = 0. Because Unlock toggles, completing the sequence while cheat
                // mode is on turns it off.
                indexOfOrder = (indexOfOrder + 1) % orderOfButtonsToPress.Length;

                PositiveFeedback();

                if (indexOfOrder == 0)
                {
                    Unlock();
                    Debug.Log("Unlocked!");
                }
            }
            else
            {
                Debug.Log("Locked!");
                indexOfOrder = 0;
                NegativeFeedback();
                CheatMode.IsInCheatMode = false;
            }
        }

        void Unlock()
        {
            CheatMode.IsInCheatMode = !CheatMode.IsInCheatMode;
            indexOfOrder = 0;
        }

        void PositiveFeedback()
        {
        }

        void NegativeFeedback()
        {
        }
    }
}
