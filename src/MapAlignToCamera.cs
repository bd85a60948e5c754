/*
 * Turns the map so its rotation follows the main camera's roll while the align action is held, and
 * turns it back to zero on release. Input callbacks and the public methods all end in
 * SwitchAlignment, which flips the shared flag, plays a sound, tweens the feedback canvas group,
 * and then rotates the map. When aligning, RotateMap is passed as a callback to the map's recenter
 * call; when restoring, the map rotates at once. RotateMap stores start and target angles in
 * fields that the virtual tween's update callback reads each step. OnEnable and OnDisable both
 * return the map to its original orientation.
 */
using DG.Tweening;
using Rewired;
using UnityEngine;

public class MapAlignToCamera : MonoBehaviour {

	public Transform viewCenter;
	public CanvasGroup cameraCanvasGroupFeedback;
	
	[Space]
	public SoundEffect sfx_align_on;
	public SoundEffect sfx_align_out;
	public SoundEffectLoop sfx_rotate_on_loop;
	public SoundEffectLoop sfx_rotate_off_loop;

	private Player _player;
	private Transform _transformToAlign;
	private Map _map;
	private bool _alignedWithCamera;
	/// <summary>
	/// Holds the running rotation tween so a new rotation can kill it before starting.
	/// </summary>
	private Tweener _tween;
	/// <summary>
	/// Start and target z angles are written by RotateMap and read by TweenUpdateFunction on every
	/// tween step.
	/// </summary>
	private float _startAngle;
	private float _finalAngle;

	[Space]
	public float rotationSpeed = 100f;
	/// <summary>
	/// Shapes the 0..1 tween parameter that TweenUpdateFunction turns into an angle.
	/// </summary>
	public AnimationCurve ease = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
	
	[Space]
	public float recenterSpeed = 100f;
	public Ease recenterEase = Ease.OutCubic;

	private void Start(){
		_player = ReInput.players.GetPlayer(0);
		_map = PersistentSingleton<MapManager>.instance.map;
		_transformToAlign = _map.transform;
		
		if(_player != null){
			// Press aligns and release restores, so the map stays turned only while the align action is
			// held.
			_player.AddInputEventDelegate(OnAlignToCameraButtonPressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, RewiredConsts.Action.MAP_ALIGN);
			_player.AddInputEventDelegate(OnAlignToOriginalButtonPressed, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, RewiredConsts.Action.MAP_ALIGN);
		}
	}

	private void OnEnable(){
		// Puts the feedback into the same state the unaligned branch of SwitchAlignment tweens it
		// to: counter-rotated by the camera angle, scale 2, invisible.
		cameraCanvasGroupFeedback.transform.localRotation = Quaternion.Euler(new Vector3(0f, 0f, GetCameraAngle()));
		cameraCanvasGroupFeedback.transform.localScale = Vector3.one * 2f;
		cameraCanvasGroupFeedback.alpha = 0f;
		AlignToOriginal();
	}

	private void OnDisable(){
		AlignToOriginal();
		// Killing after AlignToOriginal also stops the feedback tweens that call may have just
		// started.
		cameraCanvasGroupFeedback.DOKill();
		cameraCanvasGroupFeedback.transform.DOKill();
	}

	private void OnDestroy(){
		if(_player != null){
			_player.RemoveInputEventDelegate(OnAlignToCameraButtonPressed, UpdateLoopType.Update, InputActionEventType.ButtonJustPressed, RewiredConsts.Action.MAP_ALIGN);
			_player.RemoveInputEventDelegate(OnAlignToOriginalButtonPressed, UpdateLoopType.Update, InputActionEventType.ButtonJustReleased, RewiredConsts.Action.MAP_ALIGN);
		}
	}

	private void OnSwitchAlignmentButtonPressed(InputActionEventData data){
		SwitchAlignment();
	}

	private void OnAlignToCameraButtonPressed(InputActionEventData data){
		AlignToCamera();
	}

	private void OnAlignToOriginalButtonPressed(InputActionEventData data){
		AlignToOriginal();
	}

	public void SwitchAlignment(){
		// Flipped first, so the branch below acts on the new state.
		_alignedWithCamera = !_alignedWithCamera;
		
		// Stops any feedback tweens still running, so opposing scale, rotation and fade tweens do
		// not overlap.
		cameraCanvasGroupFeedback.DOKill();
		cameraCanvasGroupFeedback.transform.DOKill();
		
		if(_alignedWithCamera){
			sfx_align_on.PlaySound();
			cameraCanvasGroupFeedback.transform.DOScale(1f, 0.3f);
			cameraCanvasGroupFeedback.transform.DOLocalRotate(new Vector3(0f, 0f, 0f), 0.3f, RotateMode.Fast);
			cameraCanvasGroupFeedback.DOFade(1f, 0.2f);
			_map.RecenterMap(recenterSpeed, recenterEase, RotateMap);
		}else{
			sfx_align_out.PlaySound();
			cameraCanvasGroupFeedback.transform.DOScale(2f, 0.3f);
			cameraCanvasGroupFeedback.transform.DOLocalRotate(new Vector3(0f, 0f, GetCameraAngle()), 0.3f, RotateMode.Fast);
			cameraCanvasGroupFeedback.DOFade(0f, 0.3f);
			// Restoring cancels a pending recenter and rotates back to zero immediately.
			_map.KillRecenterTween();
			RotateMap();
		}
	}

	public void SetAlignment(bool alignToCamera){
		if(alignToCamera){
			AlignToCamera();
		}else{
			AlignToOriginal();
		}
	}

	public void AlignToCamera(){
		// Acts only when the state differs, so repeated presses or calls do nothing.
		if(!_alignedWithCamera){
			SwitchAlignment();
		}
	}

	public void AlignToOriginal(){
		if(_alignedWithCamera){
			SwitchAlignment();
		}
	}

	private void RotateMap(){
		// The map transform is only set in Start, so earlier calls do nothing.
		if(_transformToAlign == null){
			return;
		}
		
		if(_tween != null){
			_tween.Kill();
		}
		
		_startAngle = _transformToAlign.rotation.eulerAngles.z;
		// Target is zero when restoring and the camera angle when aligned.
		_finalAngle = 0f;
		
		if(_alignedWithCamera){
			_finalAngle = GetCameraAngle();
		}
		
		// Shortest turn in degrees, e.g. start 350 and target 10 give 20, not 340.
		float angleDistance = Mathf.Abs(Mathf.DeltaAngle(_startAngle, _finalAngle));
		
		// Nearly equal angles skip the tween and sounds and apply the final step directly.
		if(angleDistance <= 0.01f){
			TweenUpdateFunction(1f);
		}else{
			// Both loops are ended before starting the one that matches the direction.
			sfx_rotate_on_loop.EndSound(transform);
			sfx_rotate_off_loop.EndSound(transform);
			
			if(_alignedWithCamera){
				sfx_rotate_on_loop.BeginSound(transform);
			}else{
				sfx_rotate_off_loop.BeginSound(transform);
			}
			
			_tween = DOVirtual.Float(0f, 1f, angleDistance / rotationSpeed, TweenUpdateFunction).SetEase(ease).OnComplete(OnCompleteRotation);
		}
	}

	private void OnCompleteRotation(){
		sfx_rotate_on_loop.EndSound(transform);
		sfx_rotate_off_loop.EndSound(transform);
	}

	private float GetCameraAngle(){
		float cameraZ = Camera.main.transform.rotation.eulerAngles.z;
		float north = MapNorthAlignment.CurrentNorthAlignment;
		
		Debug.Log("CameraZ: " + cameraZ + ", MapNorth" + north + ", Before: " + (360f - cameraZ) + ", Now: " + (360f - (cameraZ - north)));
		
		// E.g. camera z 30 with north 0 gives 330, which turns the map by minus 30 to undo the
		// camera roll; the north offset shifts the result.
		return 360f - (cameraZ - north);
	}

	/// <summary>
	/// Rotates by the difference between the current angle and the interpolated target rather than
	/// setting the angle, so it can pivot around the view center (world origin when none is set).
	/// </summary>
	private void TweenUpdateFunction(float t){
		if(_transformToAlign == null){
			return;
		}
		
		Vector3 center = Vector3.zero;
		
		if(viewCenter != null){
			center = viewCenter.position;
		}
		
		Debug.DrawLine(_transformToAlign.position, center, Color.red, 1f);
		
		float currentAngle = _transformToAlign.rotation.eulerAngles.z;
		float targetAngle = AngleLerpExtrapolate(_startAngle, _finalAngle, t);
		float delta = Mathf.DeltaAngle(currentAngle, targetAngle);
		
		_transformToAlign.RotateAround(center, Vector3.forward, delta);
	}

	private float AngleLerpExtrapolate(float a0, float a1, float t){
		// Interpolates along the shortest turn without wrapping: a0 350, a1 10, t 0.5 gives 360; t
		// outside 0..1 from the ease curve goes past the endpoints.
		return a0 + Mathf.DeltaAngle(a0, a1) * t;
	}
}
