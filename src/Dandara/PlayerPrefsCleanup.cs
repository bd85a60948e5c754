/*
 * Offers a Button-marked method that calls DeleteAll on the shared PlayerPrefsManager instance.
 */
using UnityEngine;

namespace Dandara
{
    public class PlayerPrefsCleanup : MonoBehaviour
    {
        [Button]
        public void Clean()
        {
            PersistentSingleton<PlayerPrefsManager>.instance.DeleteAll();
        }
    }
}
