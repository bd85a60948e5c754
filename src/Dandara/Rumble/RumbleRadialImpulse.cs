/*
 * Plays its InstantRumbleData as a rumble centred on this object's transform, either on request
 * through Rumble or each time the object is enabled when impulseOnEnable is set.
 */
using UnityEngine;

namespace Dandara.Rumble {
	public class RumbleRadialImpulse : MonoBehaviour {

		public void Rumble ()
		{
			if(data != null)
				data.Rumble(transform);
		}

		public bool impulseOnEnable;

		public InstantRumbleData data;

		void OnEnable()
		{
			if(impulseOnEnable)
				Rumble();
		}

		void OnDrawGizmosSelected()
		{
			data.DrawGizmos(transform);
		}

	}
}
