/*
 * Registers this object with the SelectionManager as a default selection while it is enabled and
 * active, and while any parent Switchable is switched on. _added tracks registration so each add
 * is matched by one removal.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Dandara.Input
{
	public class DefaultObjectSelection : MonoBehaviour
	{
		public int priority;

		Switchable _s;

		bool _added;

		public bool checkForParentSwitchable = true;

		public void Awake()
		{
			if (checkForParentSwitchable)
			{
				_s = GetComponentInParent<Switchable>();

				if (_s != null)
				{
					// The Switchable's on/off events reuse the enable hooks, so toggling it
					// registers or unregisters this object; OnDestroy takes them off again.
					_s.eventOff.AddListener(OnDisable);
					_s.eventOn.AddListener(OnEnable);
				}
			}
		}

		void OnEnable()
		{
			// Switchable's eventOn calls this directly, so the component and object state are
			// checked here rather than assumed.
			if(_added || !enabled || !gameObject.activeSelf)
				return;
			
			if (_s == null || _s.IsOn())
			{
				AddToManager();
			}
		}

		void OnDisable()
		{
			if (!_added)
				return;
			
			RemoveFromManager();
		}

		public void OnDestroy()
		{
			if (_s != null)
			{
				_s.eventOff.RemoveListener(OnDisable);
				_s.eventOn.RemoveListener(OnEnable);
			}
			RemoveFromManager();
		}

		void AddToManager()
		{
			if (PersistentSingleton<SelectionManager>.instance)
			{
				PersistentSingleton<SelectionManager>.instance.AddDefaultObject(this);
				// Set only when a manager exists, so without one the object stays unregistered and
				// a later enable tries again.
				_added = true;
			}
		}

		void RemoveFromManager()
		{
			if (PersistentSingleton<SelectionManager>.instance)
			{
				PersistentSingleton<SelectionManager>.instance.RemoveDefaultObject(this);
				_added = false;
			}
		}
	}
}
