/*
 * Drives gamepad vibration through Rewired for one listener object. Rumble folds the effect's
 * strength multiplier into the factor, and RumbleRewired then applies the current platform
 * multipliers. Pulses that would be zero, or that a running priority pulse blocks, are dropped;
 * the rest go to the manager's last active joystick. The positions array maps each configured side
 * to a motor index, and headTailOffset in -1..1 scales each motor from 0 to full strength.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Rewired;


namespace Dandara.Rumble {
	public class RumbleListener : MonoBehaviour {

		[Serializable]
		public class RumbleDopplerProperties {
			public float frequencyHighRange = 40.0f;

			public float frequencyLowRange = 20.0f;

			public float maxVelocityChange = 5.0f;
		}

		[Serializable]
		public struct InstantRumbleDurationProperties {
			public float timeInFullResonance;
			public float timeRelaxing;
			public AnimationCurve relaxingCurve;

			public override string ToString()
			{
				return string.Format("[Time: {0} + {1}]", timeInFullResonance, timeRelaxing);
			}

			/// <summary>
			/// Default: no time at full strength, then a quarter second of relaxing along a linear
			/// 0-to-1 curve.
			/// </summary>
			public static InstantRumbleDurationProperties Make()
			{
				return new InstantRumbleDurationProperties(){ timeInFullResonance = 0.0f, timeRelaxing = 0.25f, relaxingCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f)};
			}

			public float GetTotalDuration()
			{
				return timeInFullResonance + timeRelaxing;
			}
		}

		public RumbleDopplerProperties defaultDopplerProperties;
		public SerializedVibrationDevicePosition[] positions;

		public ThreadSafeRandom Random { get; private set; }
		private string ThreadName { get; set; }

		private void InitializeValues()
		{
			ThreadName = this.name;
		}

		void OnDrawGizmosSelected() {
			Gizmos.color = Color.green;
			
			Gizmos.DrawWireSphere(transform.position, 0.5f);

			Color color = Gizmos.color;
			color.a = 0.5f;
			Gizmos.color = color;
		}

		void Awake() {
			InitializeValues();
		}

		void OnDestroy() {
			
		}

		/// <summary>
		/// Only the ifNotSwitch settings reach Rewired. Example: factor 0.8 with strengthMultiplier
		/// 0.5 becomes 0.4 before the platform multiplier is applied.
		/// </summary>
		public void Rumble(InstantRumbleProperties value, float factor = 1.0f, float headTailOffset = 0.0f) {
			factor *= value.strengthMultiplier;
			RumbleRewired(value.ifNotSwitch, factor, headTailOffset);
		}

		/// <summary>
		/// Time.time until which a priority pulse holds the motors; a non-priority pulse arriving
		/// earlier is skipped.
		/// </summary>
		private float rewiredRumblePriorityStamp;

		public void RumbleRewired(InstantRumbleRewiredProperties properties, float strengthFactor, float headTailOffset) {
			strengthFactor *= RumbleListenerManager.instance.CurrentPlatformProperites.strengthMultiplier;
			// The duration scale comes only from the platform multiplier; the effect itself adds
			// no duration factor.
			float durationFactor = 1.0f * RumbleListenerManager.instance.CurrentPlatformProperites.durationMultiplier;
			// Any zero term would make a silent or zero-length pulse, so it returns before it can
			// touch the priority stamp.
			if(strengthFactor == 0.0f || durationFactor == 0.0f || properties.duration == 0.0f || properties.strength == 0.0f)
				return;

			// A priority pulse always passes and replaces the stamp; a non-priority pulse only
			// passes once Time.time reaches the stamp.
			if(properties.priority == false && rewiredRumblePriorityStamp > Time.time)
				return;

			if (RumbleListenerManager.LastActiveJoystick != null)
				RumbleJoystickRewired(RumbleListenerManager.LastActiveJoystick, properties, strengthFactor, durationFactor, headTailOffset);
		}

		public void StopRumbleRewired()
		{
			if (RumbleListenerManager.LastActiveJoystick != null)
				StopRumbleJoystickRewired(RumbleListenerManager.LastActiveJoystick);
		}
		
		private void StopRumbleJoystickRewired(Joystick j)
		{
			if(j.supportsVibration == false)
				return;
			// Motor 0 is set to level 0 for zero duration with stopOtherMotors true, which also
			// stops the rest; each mapped motor is then zeroed explicitly.
			j.SetVibration(0, 0, 0, true);

			foreach(int index in GetRewiredMotorIndexes(j))
				if(j.vibrationMotorCount > 0)
					j.SetVibration(index, 0, false);
		}

		private void RumbleJoystickRewired(Joystick j, InstantRumbleRewiredProperties properties, float strengthFactor, float durationFactor, float headTailOffset)
		{
			if(j.supportsVibration == false)
				return;
			bool stopOthers = properties.stopOtherMotors;

			if(properties.priority)
				rewiredRumblePriorityStamp = Time.time + properties.duration;

			foreach(int index in GetRewiredMotorIndexes(j))
			{
				if(j.vibrationMotorCount > 0)
					j.SetVibration(index, properties.strength * strengthFactor * Mathf.InverseLerp(-1.0f, 1.0f, headTailOffset), properties.duration * durationFactor, stopOthers);
				// Only the first motor may stop the others; otherwise each later motor would
				// cancel the one just started.
				stopOthers = false;
			}
		}

		/// <summary>
		/// Indices come only from positions, in array order: each Left yields 0 and each Right
		/// yields 1. A repeated side yields its index again, and other values yield nothing.
		/// </summary>
		public IEnumerable<int> GetRewiredMotorIndexes(Joystick j)
		{
			foreach(var pos in positions)
				switch (pos)
				{
					case SerializedVibrationDevicePosition.Left: yield return 0; break;
					case SerializedVibrationDevicePosition.Right: yield return 1; break;
				}
				
		}

		/// <summary>
		/// Any configured side gets the same InverseLerp(-1, 1, offset) value, for example 0.5 for
		/// offset 0; a side missing from positions stays 0.
		/// </summary>
		public void GetDirectionalStrength(float headTailsOffset, out float leftValue, out float rightValue)
		{
			leftValue = 0.0f;
			rightValue = 0.0f;
			foreach(var pos in positions)
				switch (pos)
				{
					case SerializedVibrationDevicePosition.Left: leftValue = Mathf.InverseLerp(-1, 1, headTailsOffset); break;
					case SerializedVibrationDevicePosition.Right: rightValue = Mathf.InverseLerp(-1, 1, headTailsOffset); break;
				}
		}
	}
}
