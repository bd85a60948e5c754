/*
 * Owns the single map instance, places it in a scroll view, and opens or closes the map while
 * locking the player under its own lock id. Awake instantiates the prefab or adopts a child Map
 * and subscribes to pause changes; Start hooks input and health. Pausing, any health change, or a
 * lock with another id closes the map. Opening needs the map closed, the player unlocked and the
 * PU_Map story event, and also turns on map input through RewiredCategoryAndLayoutManager.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Switchable))]
public class MapManager : PersistentSingleton<MapManager>{    
    /// <summary>
    /// Used both to lock the player on open and to tell that lock apart in OnPlayerLock.
    /// </summary>
    private const string MapLockID = "Map";	 
    
	public Map mapPrefab;
	public ScrollRect scrollRect;
	
	private Map _map;
	private Switchable _switchable;
	private PlayerController _player;

    public Map map{
        get { return _map; }
    }
    	
	protected override void  Awake(){
		_switchable = GetComponent<Switchable>();
		
		base.Awake();

		// A prefab takes priority; otherwise a Map already placed under this object is used.
		if (_map == null && mapPrefab != null){
			SetMap(Instantiate(mapPrefab));
		}else{
			//Verifies if a map has been fed directly in pauseMenu
			Map map = base.GetComponentInChildren<Map>();
			if(map != null){
				SetMap(map);
			}
		}
		
		if(scrollRect == null){
			Debug.LogError("Ops! A scroll Rect is needed for MapManager to know where to put the map");
		}
		
		_player = PersistentSingleton<GameManager>.instance.GetPlayer();
		PersistentSingleton<GameManager>.instance.OnPausedStateChange += OnPauseChanged;
	}
	
	private void Start(){
		if(_player != null && _player.Health != null){
			_player.Health.OnHealthChange += OnPlayerHealthChange;
		}
		
		// MAP_OPEN opens the map and MAP_CLOSE closes it; they are separate actions, not a
		// toggle.
		if(_player != null){
			// Registration needs the player, which Awake takes from the game manager.
			_player.RewiredPlayer.AddInputEventDelegate(TurnOnMap, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, RewiredConsts.Action.MAP_OPEN);
			_player.RewiredPlayer.AddInputEventDelegate(TurnOffMap, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, RewiredConsts.Action.MAP_CLOSE);
		}
	}
	
	private void OnDestroy(){
		if(_player != null){
			_player.RewiredPlayer.RemoveInputEventDelegate(TurnOnMap);
			_player.RewiredPlayer.RemoveInputEventDelegate(TurnOffMap);
		}
		
		if(_player != null && _player.Health != null){
			_player.Health.OnHealthChange -= OnPlayerHealthChange;
		}
	}
	
	private void OnEnable(){
		if(_player != null){
			_player.OnLock += OnPlayerLock;
		}
	}
	
	private void OnDisable(){
		if(_player != null){
			_player.OnLock -= OnPlayerLock;
		}
	}

	private void OnPlayerLock(string id){
		// TurnOnMap's own lock raises this event too; the id check keeps the map from closing
		// itself.
		if(id != MapLockID){
			TurnOffMap();
		}
	}
	
	private void OnPauseChanged(bool isPaused){
		if(isPaused){
			TurnOffMap();
		}
	}
	
	/// <summary>
	/// Any change closes the map, whether damage or healing.
	/// </summary>
	private void OnPlayerHealthChange(HealthEffectType type, float amount, IHealthContainer health, HealthChanger origin){
		TurnOffMap();
	}
	
	private void SetMap(Map newMap){
		// Only the first map is accepted; later calls are ignored.
		if (_map == null) {
			_map = newMap;

			RectTransform rect = newMap.transform as RectTransform;
			// On a non-RectTransform map, _map stays set but is not placed in the scroll view.
			if(rect == null){
				Debug.LogError("Map transform should be rectTransform");
				return;
			}
			
			scrollRect.content = rect;
			if(scrollRect.viewport != null){
				// false keeps the map's local layout values instead of its world position.
				rect.SetParent(scrollRect.viewport, false);
			}
		}		
	}
	
	private void RemoveMap(){
		if(_map != null){
			scrollRect.content = null;
			Destroy(_map.gameObject);
		}
	}
	
	/// <summary>
	/// Closing ignores the lock; opening is attempted only when unlocked, and TurnOnMap checks
	/// again along with the story event.
	/// </summary>
	public void ToggleMapHUD(){
		if (_switchable.IsOn()) {
			TurnOffMap();
		} else if (!_player.IsLocked()){
			TurnOnMap();
		}
	}
	
	public void TurnOnMap(InputActionEventData data){
        TurnOnMap();
	}

    public void TurnOnMap(){
        if (!_switchable.IsOn() 
            && !_player.IsLocked() 
            && PersistentSingleton<StoryManager>.instance.GetEvent(StoryEvent.PU_Map)){
            _switchable.TurnOn();
            _player.Lock(MapLockID, false, false);
            PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.SetMapsEnabled(true);
        }
    }
	
	public void TurnOffMap(InputActionEventData data){
        TurnOffMap();
	}
	
	public void TurnOffMap(){
		// Acts only when open, so repeated calls never unlock the player twice or disable map
		// input again.
		if (_switchable.IsOn()){
			_switchable.TurnOff();
            _player.Unlock(MapLockID);
			PersistentSingleton<RewiredCategoryAndLayoutManager>.instance.SetMapsEnabled(false);
		}
	}
}
