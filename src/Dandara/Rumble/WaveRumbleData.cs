/*
 * Abstract asset base for wave rumbles. It holds the PositionalData that RumbleSource uses for
 * distance and angle falloff, and subclasses may override the getter.
 */
using UnityEngine;

namespace Dandara.Rumble {
	public abstract class WaveRumbleData : ScriptableObject {

		[SerializeField]
		RumbleSource.PositionalData positionData = new RumbleSource.PositionalData();

		public virtual RumbleSource.PositionalData GetPositionalData()
		{
			return positionData;
		}
		
	}
}
