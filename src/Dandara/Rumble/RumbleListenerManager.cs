/*
 * Singleton that collects the RumbleListener children and fans rumble requests out to them.
 * RumbleAll sends the same pulse to each listener. RumbleRadial sorts the listeners by distance
 * from an origin, scales each pulse by distance, and gives the nearest and farthest opposite
 * head/tail offsets. OnEnable picks the last active Rewired joystick and the platform multipliers,
 * then keeps both current through change callbacks. Pausing disables the component, which stops
 * vibration and makes RumbleAll and the two-argument RumbleRadial return early.
 */
using Rewired;
using UnityEngine;
using Dandara.Input;
using System.Linq;
using System;

namespace Dandara.Rumble
{
	public class RumbleListenerManager : Singleton<RumbleListenerManager>
	{
		public static RumbleListenerManager threadSafeInstance { get { return instance;} }

		public const float LowFrequencyMin = 40;
		public const float LowFrequencyMax = 640;

		public const float HighFrequencyMin = 80;
		public const float HighFrequencyMax = 1280;

		/// <summary>
		/// Widths of the two frequency ranges: 600 and 1200.
		/// </summary>
		public const float LowFrequencyDelta = LowFrequencyMax - LowFrequencyMin;
		public const float HighFrequencyDelta = HighFrequencyMax - HighFrequencyMin;

		/// <summary>
		/// RumbleSource multiplies each position change by this value to get its velocity.
		/// </summary>
		public static float timeDelta = 0;

		//	MINI CLASSES  ########################################################################################

		[Serializable]
		public class RadialRumbleProperties
		{
			/// <summary>
			/// Distances from minDistance up to maxDistance map the factor from 1 down to 0.
			/// distanceMultiplier scales a distance before that mapping, and maxDistanceDelta is
			/// the spread that gives the full head/tail offset.
			/// </summary>
			public float minDistance = 1;
			public float maxDistance = 16;
			public float maxDistanceDelta = 2;
			public float distanceMultiplier = 1.0f;
		}

		/// <summary>
		/// A slot pairing an index into listeners with that listener's distance from the origin;
		/// sorting these slots leaves the listeners array untouched.
		/// </summary>
		private struct ListenerOrderData
		{
			public int index;
			public float distance;
		}

		//	PROPERTIES ###########################################################################################

		[SerializeField]
		private RadialRumbleProperties defaultRadialRumble;

		public RadialRumbleProperties DefaultRadial { get { return defaultRadialRumble;}}

		public RumbleLoader loader;

		private RumbleListener[] listeners;
		private RumbleListenerManager.ListenerOrderData[] tempOrderData;
		
		//	UNITY METHODS ########################################################################################
		private void Awake()
		{
			AssignInstance(this);
			// The listeners are gathered once here, so children added later are never rumbled.
			listeners = GetComponentsInChildren<RumbleListener>();

			if(GameManager.instance)
				GameManager.instance.OnPausedStateChange += OnPaused;
		}

		public RumbleListener.InstantRumbleDurationProperties defaultInstantRumbleDuration = RumbleListener.InstantRumbleDurationProperties.Make();

		public float radialInstantRumbleMaxChangeTime = 0.5f;

		public static Joystick LastActiveJoystick { get; private set; }

		void OnEnable()
		{
			// The default is set first, so currentPlatformProperties is non-null even without an
			// InputModeManager or a matching map.
			currentPlatformProperties = defaultPlatformProperties;
			if(ReInput.isReady)
			{
				// Seeds LastActiveJoystick with the current controller before subscribing, so
				// rumble works before any controller change.
				OnChangeController(ReInput.controllers.GetLastActiveController());
				ReInput.controllers.AddLastActiveControllerChangedDelegate(OnChangeController);
			}
			if(InputModeManager.instance)
			{
				OnChangeMapID();
				InputModeManager.instance.OnChangeControllerUIMap += OnChangeMapID;
			}

			if (ScreenTransitionManager.instance != null)
				ScreenTransitionManager.OnTransitionBlackScreen += OnTransitionBlackScreen;
		}
		
		void Start () {
			
		}
		
		void OnDisable()
		{	
			// Any vibration still running is cut when the manager is disabled, including through
			// pausing.
			StopRumbleRewiredAll();
		}

		void OnDestroy()
		{
			if(GameManager.instance != null)
			{
				GameManager.instance.OnPausedStateChange -= OnPaused;
			}
		}

		private void OnPaused(bool isPaused)
		{
			enabled = !isPaused;
		}

		private void OnTransitionBlackScreen(string newSceneName)
		{
		}

		public PlatformSpecificProperties defaultPlatformProperties;
		public PlatformSpecificProperties[] specificPlatformProperties;
		private PlatformSpecificProperties currentPlatformProperties;
		/// <summary>
		/// The first entry with a matching mapID wins; if none matches, the defaults are used.
		/// </summary>
		private void ChoosePlatformSpecificProperties(InputModeManager.ControllerUIMapID mapID)
		{
			foreach(PlatformSpecificProperties properties in specificPlatformProperties)
				if(properties.mapID == mapID)
				{
					currentPlatformProperties = properties;
					return;
				}
			currentPlatformProperties = defaultPlatformProperties;
		}
		private void OnChangeMapID()
		{
			ChoosePlatformSpecificProperties(InputModeManager.instance.CurrentUIMapID);
		}

		public PlatformSpecificProperties CurrentPlatformProperites
		{
			get
			{
				return currentPlatformProperties;
			}
		}

		private void OnChangeController(Controller controller)
		{
			// The as cast yields null for a non-joystick controller such as a keyboard, and rumble
			// requests are then ignored until a joystick is used.
			LastActiveJoystick = controller as Joystick;
		}

		public void RumbleRadial(Transform origin, InstantRumbleProperties value, RadialRumbleProperties properties)
		{
			if (origin == null)
			{
				RumbleAll(value);
				return;
			}
			// Allocated once at the listener count and reused on later calls.
			if(tempOrderData == null)
			{
				tempOrderData = new ListenerOrderData[listeners.Length];
				for(int i = 0; i < tempOrderData.Length;i++)
				{
					tempOrderData[i].index = i;
				}
			}

			if(properties.maxDistanceDelta <= 0)
			{
				// Indices are reset because an earlier sorted call may have left the slots
				// reordered.
				for(int i = 0; i < tempOrderData.Length; i++)
				{
					tempOrderData[i].index = i;
				}
				RumbleInOrder(listeners, tempOrderData, origin, value, properties);
			}
			else
			{
				for(int i = 0; i < tempOrderData.Length;i++)
				{
					if(listeners[i] == null)
						continue;
					tempOrderData[i].index = i;
					tempOrderData[i].distance = Vector3.Distance(listeners[i].transform.position, origin.position);
				}
				// OrderBy puts the nearest listener first and builds a new array that replaces the
				// cached one.
				tempOrderData = tempOrderData.OrderBy(x => x.distance).ToArray();
				RumbleInOrder(listeners, tempOrderData, origin, value, properties);
			}
		}

		private void RumbleInOrder(RumbleListener[] listenersToDo, RumbleListenerManager.ListenerOrderData[] listenersOrder, Transform origin, InstantRumbleProperties value, RadialRumbleProperties properties)
		{
			int count = listenersOrder.Length;
			if(properties.maxDistanceDelta <= 0)
			{
				for(int i = 0; i < count; i++)
				{
					// Every listener gets factor 1 and offset 0, which RumbleListener turns into
					// half of the pulse's strength.
					listenersToDo[listenersOrder[i].index].Rumble(value, 1.0f, 0.0f);
				}
			}
			else
			{
				float headTail = 0.0f;
				if(count > 1)
				{
					// Example: nearest 2, farthest 3 and maxDistanceDelta 2 give a spread of 1, so
					// headTail is 0.5. The nearest listener then rumbles at 0.75 of its strength
					// and the farthest at 0.25. With one listener, headTail stays 0.
					float rumbleDelta = listenersOrder[count-1].distance - listenersOrder[0].distance;
					if(rumbleDelta < properties.maxDistanceDelta)
						headTail = rumbleDelta / properties.maxDistanceDelta;
					else
						headTail = 1.0f;
				}

				for(int i = 0; i < count; i++)
				{
					RumbleListener listener = listenersToDo[listenersOrder[i].index];
					float distance = listenersOrder[i].distance;
					// Example: minDistance 1, maxDistance 16, multiplier 1 and distance 8.5 give a
					// factor of 0.5. A distance of 16 or more gives 0, and RumbleRewired then
					// drops the pulse.
					float factor = 1.0f - Mathf.InverseLerp(properties.minDistance, properties.maxDistance, distance * properties.distanceMultiplier);
					
					// The nearest listener gets +headTail and the farthest -headTail; listeners in
					// between get the neutral offset 0.
					if(i == 0)
						listener.Rumble(value, factor, headTail);
					else if (i == listenersOrder.Length - 1)
						listener.Rumble(value, factor, -headTail);
					else
						listener.Rumble(value, factor, 0.0f);
				}
			}
		}

		public void RumbleRadial(Transform origin, InstantRumbleProperties value)
		{
			if(!isActiveAndEnabled)
				return;
			RumbleRadial(origin, value, defaultRadialRumble);
		}

		public void RumbleAll(InstantRumbleProperties data)
		{
			if(!isActiveAndEnabled)
				return;
			foreach(RumbleListener listener in listeners)
				listener.Rumble(data);
		}

		public void StopRumbleAll()
		{
			StopRumbleRewiredAll();
		}
		
		private void StopRumbleRewiredAll()
		{
			// StopVibration on the joystick halts all of its motors at once, rather than going
			// through each listener.
			if (RumbleListenerManager.LastActiveJoystick != null)
				RumbleListenerManager.LastActiveJoystick.StopVibration();	
		}

		public bool debugRewiredRumble = false;
		public bool debugAllRumbles = false;
	}
}
