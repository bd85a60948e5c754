using UnityEngine;

namespace Dandara.Rumble
{
	/// <summary>
	/// A rumble set in the inspector and sent through RumbleListenerManager: radial ones fade with
	/// the listeners' distance from the origin (with the manager's default falloff or this one's),
	/// others rumble every listener fully.
	/// </summary>
	[System.Serializable]
	public class InstantRumbleData
	{
		public InstantRumbleProperties properties = new InstantRumbleProperties();

		public bool radial = true;
		public bool useDefaultRadial = true;
		public RumbleListenerManager.RadialRumbleProperties radialProperties = new RumbleListenerManager.RadialRumbleProperties();

		public void Rumble(Transform origin)
		{
			RumbleListenerManager manager = RumbleListenerManager.instance;
			if (manager == null)
				return;

			if (!radial)
				manager.RumbleAll(properties);
			else if (useDefaultRadial)
				manager.RumbleRadial(origin, properties);
			else if (manager.isActiveAndEnabled)
				manager.RumbleRadial(origin, properties, radialProperties);
		}

		/// <summary>
		/// Shows the radial falloff: full strength inside the inner sphere, none beyond the outer.
		/// </summary>
		public void DrawGizmos(Transform origin)
		{
			if (!radial || origin == null)
				return;
			RumbleListenerManager.RadialRumbleProperties falloff = radialProperties;
			if (useDefaultRadial && RumbleListenerManager.instance != null)
				falloff = RumbleListenerManager.instance.DefaultRadial;
			if (falloff == null)
				return;

			float multiplier = falloff.distanceMultiplier != 0f ? falloff.distanceMultiplier : 1f;
			Gizmos.color = Color.cyan;
			Gizmos.DrawWireSphere(origin.position, falloff.minDistance / multiplier);
			Gizmos.DrawWireSphere(origin.position, falloff.maxDistance / multiplier);
		}
	}
}
