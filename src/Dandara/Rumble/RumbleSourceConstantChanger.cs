/*
 * Requires a RumbleSourceConstant on the same object and caches a reference to it in Awake.
 */
using UnityEngine;

namespace Dandara.Rumble{
	[RequireComponent(typeof(RumbleSourceConstant))]
	public class RumbleSourceConstantChanger : MonoBehaviour {
		
		private RumbleSourceConstant source;

		void Awake()
		{
			source = GetComponent<RumbleSourceConstant>();
		}
	}
}
