/*
 * Links a RumbleValueShow display to an object that must carry a RumbleListener.
 */
using UnityEngine;

namespace Dandara.Rumble{
	[RequireComponent(typeof(RumbleListener))]
	public class RumbleListenerValueGetter : MonoBehaviour {
		public RumbleValueShow show;
	}
}
