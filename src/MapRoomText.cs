/*
 * Shows the current room's area and/or room name, built from the flags below, refreshed on each
 * scene load and once at Start; the object is hidden when the text comes out empty.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

[RequireComponent(typeof(Text))]
public class MapRoomText : MonoBehaviour {
	public bool includeAreaName;
	public bool doNotIncludeAreaNameIfNoOrEqualRoomName;
	public bool includeRoomName;
	public string areaRoomSeparator = string.Empty;
	
	private Text _text;

	private void Start(){
		_text = GetComponent<Text>();
		SceneManager.sceneLoaded += OnSceneLoaded;
		OnSceneLoaded(SceneManager.GetActiveScene(), LoadSceneMode.Single);
	}

	private void OnSceneLoaded(Scene arg0, LoadSceneMode arg1){
		string str = string.Empty;
		MapRoom room = PersistentSingleton<MapManager>.instance.map.GetCurrentRoom();

		if(includeAreaName && room != null){
			// With the flag set, the area is left out when the room name is empty or equals the
			// area name.
			if(!doNotIncludeAreaNameIfNoOrEqualRoomName || (room.GetRoomName() != string.Empty && room.GetAreaName() != room.GetRoomName())){
				str += room.GetAreaName();
			}
		}
		
		if(includeRoomName && room != null){
			// Skips a room name equal to the text so far, e.g. area "Docks" and room "Docks" give
			// "Docks" once.
			if(str != room.GetRoomName()){
				// The separator only goes between two non-empty parts.
				if(str != string.Empty && room.GetRoomName() != string.Empty){
					str += areaRoomSeparator;
				}
				
				str += room.GetRoomName();
			}
		}

		_text.text = str;
		
		if(str == string.Empty){
			// The scene load subscription stays until OnDestroy, so a hidden object is shown again
			// on a later load that yields text.
			gameObject.SetActive(false);
		}else{
			gameObject.SetActive(true);
		}
	}

	public void OnDestroy(){
		SceneManager.sceneLoaded -= OnSceneLoaded;
	}
}
