/*
 * Serializable vibration sample with low and high amplitudes and frequencies. The frequencies
 * start from the static defaults, 160 and 320, which are read at construction, so changing a
 * default affects only instances created afterwards.
 */
using System;

namespace Dandara.Rumble
{
	[Serializable]
	public class VibrationValueSerialized
	{
		public float amplitudeLow;
		public float amplitudeHigh;
		public static float FrequencyLowDefault = 160.0f;
		public static float FrequencyHighDefault = 320.0f;
		public float frequencyLow = FrequencyLowDefault;
		public float frequencyHigh = FrequencyHighDefault;
	}
}
