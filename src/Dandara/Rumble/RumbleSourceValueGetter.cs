/*
 * Links a RumbleValueShow display to an object that must carry a RumbleSource.
 */
using UnityEngine;

namespace Dandara.Rumble{
	[RequireComponent(typeof(RumbleSource))]
	public class RumbleSourceValueGetter : MonoBehaviour {
		public RumbleValueShow show;
		private RumbleSource source;
	}
}
