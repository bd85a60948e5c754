/*
 * Represents one room on the map: tracks explored state, colors all child Images by that state,
 * pulses a highlight for the current room, and answers which scenes belong to it and its
 * translated names.
 */
using DG.Tweening;
using UnityEngine;

[RequireComponent (typeof(CanvasGroup))]
public class MapRoom : MonoBehaviour {

	[System.Serializable]
	public struct SceneArrayElement{
		[SceneInfo]
		public string scene;		
	}

	public Dandara.Audio.MusicID roomMusicID;

	[SerializeField][TranslationID]
	private string roomNameID;
	
	[SerializeField][TranslationID]
	private string areaNameID;
	
	/// <summary>
	/// Forces IsExplored to false whatever SetExplored stored.
	/// </summary>
	public bool neverExplored;

	[SerializeField][SceneInfo]
	private string _mainScene;

	[SerializeField]
	private SceneArrayElement[] _otherScenes;

	private bool _isExplored;

	public Color hightlghtColor;
	public Color bgColor;
	public Color fgColor;

	private CanvasGroup _canvasGroup;
	private System.Collections.Generic.List<UnityEngine.UI.Image> imgs;

	public bool showRoomName =true;

	private void Awake(){
		_canvasGroup = GetComponentInChildren<CanvasGroup>();
	}

	public void Start(){
		StateUpdated();
	}

	/// <summary>
	/// Returns true only when the value changed; updatesState false lets the caller defer the
	/// visual update.
	/// </summary>
	public bool SetExplored(bool value, bool updatesState = true){
		if(_isExplored != value){
			_isExplored = value;
			
			if(updatesState){
				StateUpdated();
			}
			
			return true;
		}

		return false;
	}
	
	public bool IsExplored(){
		if(neverExplored){
			return false;
		}
		
		return _isExplored;
	}

	private void SetColor(Color color){
		// The list is filled on first use, so Images added later are not recolored.
		if(imgs == null){ //Lazy loading
			imgs = new System.Collections.Generic.List<UnityEngine.UI.Image>(1);
			GetComponentsInChildren<UnityEngine.UI.Image>(imgs);
		}
		
		foreach(UnityEngine.UI.Image img in imgs){
			img.color = color;
		}
	}

	private void StateUpdated(){
		if(IsExplored()){
			SetColor(bgColor);
			
			// Explored rooms move to the front of the sibling list and unexplored ones to the
			// back, so in UI order unexplored rooms draw on top.
			transform.SetAsFirstSibling();
			_canvasGroup.alpha = 1;
		}else if(!IsExplored()){
			SetColor(fgColor);
			
			transform.SetAsLastSibling();
			_canvasGroup.alpha = 1;
		}
	}

	public void StartCurrentRoomFeedback(){
		SetColor(hightlghtColor);
		// Starts faint, then fades between 0.1 and 0.9 forever until StopCurrentRoomFeedback kills
		// the tween and restores the state colors.
		_canvasGroup.alpha = 0.1f;
		_canvasGroup.DOFade(0.9f, 0.3f).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.InOutQuart);
	}
	
	public void StopCurrentRoomFeedback(){
		_canvasGroup.DOKill();
		StateUpdated();
	}
	
	public string GetRoomName(){
		if(GetRoomNameID() == string.Empty){
			return null;	
		}
		
		return Translate.Get(GetRoomNameID(), "Room name ID");
	}
	
	public string GetAreaName(){
		if(areaNameID == string.Empty){
			return null;	
		}
		
		return Translate.Get(areaNameID, "Room area name ID");
	}

	public string GetRoomNameID(){
		// An empty ID falls back to a key built from the main scene, e.g. main scene "Cave" gives
		// "Map.Cave".
		if (roomNameID == string.Empty) {
			return "Map."+_mainScene;
		}else{
			return roomNameID;
		}
	}
	
	public string GetAreaNameID(){
		return areaNameID;
	}
	
	public string GetMainScene(){
		return _mainScene;
	}
	
	public bool HasScene(string scene){
		// The main scene is checked first, then each other scene in order.
		if(_mainScene == scene){
			return true;
		}
		
		foreach(SceneArrayElement element in _otherScenes){
			if(element.scene == scene){
				return true;
			}
		}
		
		return false;
	}
	
	public SceneArrayElement[] GetOtherScenes(){ return _otherScenes; }
}
