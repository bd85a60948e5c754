/*
 * Adds its local z rotation to a shared static total on enable and subtracts it on disable, so the
 * total follows the enabled instances.
 */
using UnityEngine;

public class MapNorthAlignment : MonoBehaviour {

	static float _currentNorthAlignment = 0;

	public static float CurrentNorthAlignment{
		get { return _currentNorthAlignment; }	
	}
	
	void OnDrawGizmos(){
		Gizmos.DrawSphere(transform.position, 0.3f);
		Gizmos.DrawRay(transform.position, transform.up*5);		                        
	}
	
	void OnEnable(){
		_currentNorthAlignment += transform.localRotation.eulerAngles.z;
	}

	void OnDisable(){		
		_currentNorthAlignment -= transform.localRotation.eulerAngles.z;
	}
}
