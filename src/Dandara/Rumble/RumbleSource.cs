/*
 * Scene object that emits continuous rumble. It announces itself through the static
 * OnAddRumbleSource and OnRemoveRumbleSource events so that other code can track the active
 * sources. Its WaveRumbleData asset supplies the PositionalData that turns a distance and an angle
 * into an amplitude, and subclasses may override how distance and velocity are measured. The first
 * announcement waits for Start; after that, each enable adds the source again and each disable
 * removes it.
 */
using UnityEngine;

namespace Dandara.Rumble {
	public class RumbleSource : MonoBehaviour {

		[System.Serializable]
		public class PositionalData
		{
			public float rumbleAmplitudeBase = 1.0f;

			[Header("Distance")]
			public float minDistance = 1.0f;
			public float maxDistance = 5.0f;
			public float exponent = 2.0f;

			[Header("Angle")]
			public float arc = 180.0f;

			public float GetDistanceFactor(float distanceMagnitude, float angleFromUp)
			{
				// Below a full half-circle arc, an angle beyond the arc gives no rumble at all.
				if(arc < 180.0f)
				{
					if(angleFromUp > arc)
						return 0.0f;
				}

				// An empty or inverted distance range disables the falloff, so the base amplitude
				// applies at any distance.
				if(minDistance >= maxDistance)
					return rumbleAmplitudeBase;

				// Example: minDistance 1, maxDistance 5, exponent 2, base 1 and distance 3 give
				// InverseLerp 0.5 and then 0.5 squared, which is 0.25. Distances of 5 or more give
				// 0.
				return Mathf.Pow(1.0f - Mathf.InverseLerp(minDistance, maxDistance, distanceMagnitude), exponent) * rumbleAmplitudeBase;
			}
		}

		public PositionalData PositionData { get {
			if(proprieties == null)
				return null;
			return proprieties.GetPositionalData();
		}}

		void OnDrawGizmosSelected() {
			Gizmos.color = Color.yellow;
			if(proprieties != null)
			{
				Gizmos.DrawWireSphere(transform.position, proprieties.GetPositionalData().minDistance);
				Gizmos.DrawWireSphere(transform.position, proprieties.GetPositionalData().maxDistance);

				Gizmos.color = Color.red;
				// The two red lines mark the arc's edges, rotated by plus and minus arc around z
				// from the up vector, each maxDistance long.
				Gizmos.DrawLine(transform.position, transform.position + (Quaternion.Euler(0.0f, 0.0f, proprieties.GetPositionalData().arc) * transform.up) * proprieties.GetPositionalData().maxDistance);
				Gizmos.DrawLine(transform.position, transform.position + (Quaternion.Euler(0.0f, 0.0f, -proprieties.GetPositionalData().arc) * transform.up) * proprieties.GetPositionalData().maxDistance);
			}
		}

		public virtual Vector3 GetDistance(Transform origin)
		{
			// The vector points from the origin to this source.
			return this.transform.position - origin.position;
		}

		
		Vector3 lastPosition;
		Vector3 lastVelocity;
		float lastPositionTimeStamp;

		public virtual Vector3 GetVelocitySinceLastTime()
		{
			// Samples at most once per Time.time value, so repeated calls in the same frame return
			// the cached velocity.
			if(Time.time != lastPositionTimeStamp)
				SetLastPosition(this.transform.position);
			
			return lastVelocity;
		}

		private void SetLastPosition(Vector3 position)
		{
			// The delta uses the argument, but the new reference point is always the transform's
			// current position.
			Vector3 deltaPosition = position - lastPosition;
			lastPosition = this.transform.position;
			lastVelocity = deltaPosition * RumbleListenerManager.timeDelta;
			lastPositionTimeStamp = Time.time;
		}

		public WaveRumbleData proprieties;


		

		public delegate void DelRumbleSourcePoolChange(RumbleSource source);

		public static event DelRumbleSourcePoolChange OnAddRumbleSource;
		public static event DelRumbleSourcePoolChange OnRemoveRumbleSource;

		

		#region EventHandlingCode
		/// <summary>
		/// Unity calls OnEnable before Start, so this flag keeps the first enable from announcing;
		/// Start makes that first announcement.
		/// </summary>
		bool started = false;

		void OnEnable()
		{
			// Resets the reference point on enable; the next sample measures from the position at enable.
			SetLastPosition(Vector3.zero);

			if(started)
				SetInEffect(true);
		}

		void Start()
		{
			started = true;
			SetInEffect(true);
		}
		
		void OnDisable()
		{
			SetInEffect(false);
		}

		void SetInEffect(bool isInEffect)
		{
			if(isInEffect)
			{
				// A null check is needed because the event is null when it has no subscribers.
				if(OnAddRumbleSource != null)
					OnAddRumbleSource(this);
			}
			else
			{
				if(OnRemoveRumbleSource != null)
					OnRemoveRumbleSource(this);
			}
		}
		#endregion
	}
}
