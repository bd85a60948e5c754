/*
 * Holds the vibration data to preload as text assets and resource path strings, plus extra
 * capacity for the preload dictionary.
 */
using UnityEngine;

namespace Dandara.Rumble {
	public class RumbleLoader : MonoBehaviour {

		public TextAsset[] bnvibsPreloaded;
		public string[] bnvibPreloadResources;

		public int extraSpaceInPreloadDictionary;
	}
}
