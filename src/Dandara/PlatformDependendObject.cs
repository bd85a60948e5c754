/*
 * Sets its own object active or inactive on Awake and on every enable, deciding from the Android
 * flag. The deactivateOnSelectedPlatforms flag inverts the result.
 */
using UnityEngine;

namespace Dandara
{
    public class PlatformDependendObject : MonoBehaviour
    {
        public bool deactivateOnSelectedPlatforms;

        [Space]
        public bool Android;
        public bool iPhoneX;
        public bool iOS;
        public bool Standalone;
        public bool Steam;
        public bool Switch;
        public bool PS4;
        public bool XBoxOne;
        public bool TVOS;
        private void Awake()
        {
            Check();
        }

        private void OnEnable()
        {
            Check();
        }

        private void Check()
        {
            // With Android checked and deactivate unchecked, the object stays active. With Android
            // unchecked and deactivate unchecked, it is hidden.
            bool activated = Android;

            if (activated)
            {
                gameObject.SetActive(!deactivateOnSelectedPlatforms);
            }
            else
            {
                gameObject.SetActive(deactivateOnSelectedPlatforms);
            }
        }

    }
}
