/*
 * Builds a minimap from child MapRoom objects, tracks which scenes the player has entered, and
 * places markers for the player and the last death. Awake loads the saved set of discovered
 * scenes, then indexes every room under each scene name it covers and marks already-discovered
 * rooms as explored; Start sizes the map and hooks up the death marker. ChangingToScene is the
 * per-scene entry point: it records first visits, saves them, raises onMapStateUpdated, resizes
 * when a room newly becomes explored, and stores the pivot that RecenterMap later scrolls to.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;
using Dandara.Save;

[RequireComponent(typeof(RectTransform))]
public class Map : MonoBehaviour {
	public const string SAVE_ID_MAP_STATE = "Map.State";
	
	public UnityEvent onMapStateUpdated;
	public RectTransform changeOrderContainer;
	public MapRoom initialRoom;
	public RectTransform playerPositionIndicator;
	public RectTransform playerDeathIndicator;
	public Color mapFGColor;
	public Color roomHightlghtColor;
	public Color mapBGColor;
	public RectTransform mapContent;

	private Dictionary<string, MapRoom> _roomsDic;
	private HashSet<MapRoom> _mapRooms;
	private HashSet<string> _discoveredScenes;
	private int _discoverableScenesCount;
	private MapRoom _currentRoom;
	private RectTransform _rectTransform;
	private Transform _currentRoomPivotTransform;
	private Tweener _recenterTween;
	public float mapExtraBorder = 100f;

	public void Awake() {
		// Must run before the room loop: AddSceneToMapConfiguration tests each scene against
		// _discoveredScenes, which GetState creates.
		GetState();

		_discoverableScenesCount = 0;
		_rectTransform = transform as RectTransform;
		_roomsDic = new Dictionary<string, MapRoom>();
		_mapRooms = new HashSet<MapRoom>();
		MapRoom[] rooms = GetComponentsInChildren<MapRoom>();
		foreach(MapRoom room in rooms) {
			_mapRooms.Add(room);
			// Rooms are moved into changeOrderContainer, and ResizeMap reads their localPosition,
			// so map bounds are measured in that container's space.
			room.transform.SetParent(changeOrderContainer);
			room.hightlghtColor = roomHightlghtColor;
			room.fgColor = mapFGColor;
			room.bgColor = mapBGColor;

			// A room is registered once per scene it covers, so a room with a main scene and two
			// other scenes takes three dictionary entries.
			AddSceneToMapConfiguration(room, room.GetMainScene());
			foreach(MapRoom.SceneArrayElement otherScene in room.GetOtherScenes()) {
				AddSceneToMapConfiguration(room, otherScene.scene);
			}
		}
	}

	private void AddSceneToMapConfiguration(MapRoom room, string scene) {
		// If two rooms list the same scene, the room registered last wins.
		_roomsDic[scene] = room;
		if (_discoveredScenes.Contains(scene)) {
			room.SetExplored(true, false);
		}

		// The count is per scene, not per room: the three-scene room above adds 3 unless
		// neverExplored is set.
		if (!room.neverExplored) {
			_discoverableScenesCount++;
		}
	}

	private void Start() {
		ResizeMap();

		PersistentSingleton<GameManager>.instance.GetPlayer().OnDeathPlaceChanged += OnPlayerDeathPlaceChanged;
		// Called once directly so the marker shows a death place that was already stored before
		// any change event fires.
		OnPlayerDeathPlaceChanged(PersistentSingleton<GameManager>.instance.GetPlayer().GetPlayerDeathPlace());
	}

	private void OnEnable() {
		// Snaps instantly; before the first ChangingToScene there is no pivot, and RecenterMap
		// returns without doing anything.
		RecenterMap(0f);
	}

	private void OnDisable() {
		KillRecenterTween();
	}

	public void StateUpdated() {
		List<string> discoveredScenesList = new List<string>(_discoveredScenes);
		if (PersistentSingleton<SaveManager>.instance != null) {
			PersistentSingleton<SaveManager>.instance.Set(SAVE_ID_MAP_STATE, discoveredScenesList, false);
		}

		// Listeners are notified even when no SaveManager exists.
		onMapStateUpdated.Invoke();
	}

	private void GetState() {
		if (PersistentSingleton<SaveManager>.instance != null && PersistentSingleton<SaveManager>.instance.Has(SAVE_ID_MAP_STATE)) {
			_discoveredScenes = new HashSet<string>(PersistentSingleton<SaveManager>.instance.Get(SAVE_ID_MAP_STATE) as List<string>);
		} else {
			_discoveredScenes = new HashSet<string>();
		}
	}

	public int GetNScenesDiscovered() {
		return _discoveredScenes.Count;
	}

	public int GetDiscoverableScenesCount() {
		return _discoverableScenesCount;
	}

	/// <summary>
	/// Returns the room for the scene, or null with an error log when no room lists it; in that
	/// case the player marker stays where it was.
	/// </summary>
	public MapRoom ChangingToScene(string scene) {
		if (_roomsDic.ContainsKey(scene)) {
			if (_currentRoom != null) {
				_currentRoom.StopCurrentRoomFeedback();
			}

			_currentRoom = _roomsDic[scene];
			if (!_currentRoom.neverExplored) {
				// HashSet.Add returns false on a repeat visit, so saving and onMapStateUpdated
				// happen only the first time a scene is entered.
				if (_discoveredScenes.Add(scene)) {
					if (_currentRoom.SetExplored(true, true)) {
						ResizeMap();
					}
					StateUpdated();
				}
			}
			_currentRoom.StartCurrentRoomFeedback();

			// An optional child named PivotPoint marks where markers sit and what the map centres
			// on; without it, the room's own origin is used.
			_currentRoomPivotTransform = _currentRoom.transform.Find("PivotPoint");
			if (_currentRoomPivotTransform == null) {
				_currentRoomPivotTransform = _currentRoom.transform;
			}

			if (playerPositionIndicator != null) {
				// The pivot's world position is converted into the indicator parent's local space,
				// so the marker lands on the pivot whatever that parent's offset or scale.
				playerPositionIndicator.anchoredPosition = playerPositionIndicator.transform.parent.InverseTransformPoint(_currentRoomPivotTransform.position);
			}
		} else {
			_currentRoom = null;
			Debug.LogError("Could not find MAP ROOM for current scene: " + scene + " , DON'T FORGET TO SET IT UP!!!!");
		}
		return _currentRoom;
	}

	/// <summary>
	/// Scrolls the map so the current room's pivot sits at the map's anchor point. speed is in
	/// units per second along a straight line; a speed of 0, or any speed that gives 0.01 seconds
	/// or less, snaps and calls onComplete at once.
	/// </summary>
	public void RecenterMap(float speed = 0f, DG.Tweening.Ease ease = Ease.OutCubic, TweenCallback onComplete = null) {
		if (_currentRoomPivotTransform == null) {
			return;
		}

		// Any running recenter is stopped first so that two tweens never drive anchoredPosition at
		// once.
		KillRecenterTween();

		RectTransform rect = GetComponent<RectTransform>();

		float recenterTime = 0f;
		// Example: a pivot at local (200, -50) with localScale.x 2 gives a target of (-400, 100).
		// Only the x scale is used, for both axes.
		Vector2 recenterTargetPos = -((transform.InverseTransformPoint(_currentRoomPivotTransform.position)) * (rect.localScale.x));
		if (speed != 0f) {
			// Example: a target 500 units away at speed 1000 gives a 0.5-second tween. A negative
			// speed yields a negative time and falls into the snap branch.
			recenterTime = Vector2.Distance(rect.anchoredPosition, recenterTargetPos) / speed;
		}
		
		if (recenterTime <= 0.01f) {
			rect.anchoredPosition = recenterTargetPos;
			if (onComplete != null) {
				onComplete();
			}
		} else {
			_recenterTween = rect.DOAnchorPos(recenterTargetPos, recenterTime).SetEase(ease);
			if (onComplete != null) {
				_recenterTween.OnComplete(onComplete);
			}
		}
	}

	public void KillRecenterTween() {
		if (_recenterTween != null) {
			_recenterTween.Kill();
		}
	}

	public MapRoom GetRelatedMapRoom(string scene) {
		if (_roomsDic.ContainsKey(scene)) {
			return _roomsDic[scene];
		}
		Debug.LogError("No room for this scene yet!");
		return null;
	}

	public void ResizeMap() {
		Rect rect = new Rect(0f, 0f, 0f, 0f);
		bool first = true;

		// Only explored rooms count toward the bounding box.
		foreach(var room in _mapRooms) {
			if (room.IsExplored()) {

				Rect newRect = (room.transform as RectTransform).rect;

				// x and y are set so the rect is centred on the room's localPosition.
				newRect.x = room.transform.localPosition.x - newRect.width/2;
				newRect.y = room.transform.localPosition.y - newRect.height/2;

				// The first explored room seeds the box; seeding with the zero rect would pull
				// every bound toward the origin.
				if (first) {
					rect = newRect;
					first = false;
				} else {
					rect.xMin = Mathf.Min(rect.xMin, newRect.xMin);
					rect.xMax = Mathf.Max(rect.xMax, newRect.xMax);
					rect.yMin = Mathf.Min(rect.yMin, newRect.yMin);
					rect.yMax = Mathf.Max(rect.yMax, newRect.yMax);
				}
			}
		}

		// With no explored room the box stays zero-sized, so the map ends up 2 * mapExtraBorder
		// square and centred on the origin.
		rect.xMin -= mapExtraBorder;
		rect.xMax += mapExtraBorder;
		rect.yMin -= mapExtraBorder;
		rect.yMax += mapExtraBorder;

		_rectTransform.sizeDelta = new Vector2(rect.width, rect.height);
		// Example: explored rooms spanning x -300..500 with a border of 100 give width 1000 and
		// centre x 100, so mapContent moves to x -100 and the box sits centred in the map's rect.
		mapContent.localPosition = -rect.center;
	}

	public MapRoom GetCurrentRoom() {
		return _currentRoom;
	}

	private void OnPlayerDeathPlaceChanged(PlayerController.PlayerState.PlayerDeathLocation deathLocationData) {
		if (playerDeathIndicator == null) {
			return;
		}

		// The marker is hidden when there is no death record or when its scene has no room.
		if (deathLocationData == null || !_roomsDic.ContainsKey(deathLocationData.sceneName)) {
			playerDeathIndicator.gameObject.SetActive(false);
			return;
		}

		MapRoom deathMapRoom = _roomsDic[deathLocationData.sceneName];
		if (deathMapRoom == null) {
			Debug.LogError("Room should never be null at this point!");
			playerDeathIndicator.gameObject.SetActive(false);
			return;
		}

		var deathLocationPivot = deathMapRoom.transform.Find("PivotPoint");
		if (deathLocationPivot == null) {
			deathLocationPivot = deathMapRoom.transform;
		}

		playerDeathIndicator.gameObject.SetActive(true);
		playerDeathIndicator.anchoredPosition = playerDeathIndicator.transform.parent.InverseTransformPoint(deathLocationPivot.position);
	}
}
