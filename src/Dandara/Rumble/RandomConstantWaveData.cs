/*
 * Wave rumble data holding the lower and upper vibration values of a range.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Dandara.Rumble {
	public class RandomConstantWaveData : WaveRumbleData {

		public VibrationValueSerialized valueMin;

		public VibrationValueSerialized valueMax;
	}


}
