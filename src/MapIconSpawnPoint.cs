/*
 * Keeps a map icon hidden until a teleport point in its room is discovered, and switches it on
 * only while its room holds the current base camp scene. Awake subscribes to discovery events,
 * hides the object, then checks the points already available; each activation reruns the base camp
 * check through OnEnable.
 */
using UnityEngine;

[RequireComponent(typeof(Switchable))]
public class MapIconSpawnPoint : MonoBehaviour {

	public MapRoom room;

	private Switchable _switchable;

	private void Awake(){
		if(_switchable == null){
			_switchable = GetComponent<Switchable>();
		}
	
		if(PersistentSingleton<TeleportPointManager>.instance != null){
			PersistentSingleton<TeleportPointManager>.instance.onTeleportPointDiscovered.AddListener(CheckIfTeleportPointDiscoversThisIcon);
		}
	
		// Hidden first so that only a teleport point in this room turns it back on; that
		// activation runs OnEnable, which needs the switchable fetched above.
		gameObject.SetActive(false);
	
		CheckForAllTeleportPoints();
	}

	private void OnDestroy(){
		if(PersistentSingleton<TeleportPointManager>.instance != null){
			PersistentSingleton<TeleportPointManager>.instance.onTeleportPointDiscovered.RemoveListener(CheckIfTeleportPointDiscoversThisIcon);
		}
	}
	
	private void CheckForAllTeleportPoints(){
		System.Collections.Generic.IList<string> availablePoints = PersistentSingleton<TeleportPointManager>.instance.GetAvailablePoints();
		
		foreach(string point in availablePoints){
			CheckIfTeleportPointDiscoversThisIcon(point);
		}
	
	}

	private void CheckIfTeleportPointDiscoversThisIcon(string sceneName){
		// Any scene of the room counts, main or other; the icon is never hidden again here.
		if(room.HasScene(sceneName)){
			gameObject.SetActive(true);
		}
	}

	private void OnEnable(){
		BaseCampChanged();
	}
	
	/// <summary>
	/// Without a game manager the switchable is turned off.
	/// </summary>
	private void BaseCampChanged(){
		if(PersistentSingleton<GameManager>.instance != null && room.HasScene(PersistentSingleton<GameManager>.instance.GetBaseCampScene())){
			_switchable.TurnOn();
		}else{
			_switchable.TurnOff();
		}
	}
}
