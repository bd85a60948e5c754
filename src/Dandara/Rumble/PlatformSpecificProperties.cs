/*
 * Per-controller-map multipliers on the strength and duration of every Rewired pulse; the entry
 * whose mapID matches the current UI map is chosen.
 */
using UnityEngine;
using Dandara.Input;

namespace Dandara.Rumble{
	[System.Serializable]
	public class PlatformSpecificProperties
	{
		public InputModeManager.ControllerUIMapID mapID;
		
		[Space]
		public float strengthMultiplier = 1.0f;
		public float durationMultiplier = 1.0f;
	}
}
