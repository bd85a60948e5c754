/*
 * Serializable settings for one Rewired vibration pulse: strength, duration, whether it stops the
 * other motors, and whether it is a priority pulse that blocks non-priority ones.
 */
using UnityEngine;

namespace Dandara.Rumble {
	[System.Serializable]
	public class InstantRumbleRewiredProperties {

		/// <summary>
		/// A priority pulse sets a stamp in RumbleListener, and non-priority pulses are dropped
		/// until that time passes.
		/// </summary>
		public bool priority;

		public bool stopOtherMotors;

		public float strength = 1.0f;

		public float duration = 0.1f;

		public override string ToString()
		{
			return string.Format("[REwired {0}, during {1}{2}{3}]", strength, duration, stopOtherMotors ? " STOP" : string.Empty, priority ? " o_O" : string.Empty);
		}
	}
}
