/*
 * Marks a place where the player appears when the game manager's current spawn id equals this
 * point's spawnID. Once the game has started, a matching point's Awake teleports the player's
 * Platformer there or to a child JumpTarget, notifies spawnable children, applies optional camera
 * overrides, fires onSpawnHere and OnSpawn, removes the "GameStart" lock and calls
 * JustSpawnedPlayer. Start fires onStartAfterSpawningHere on a matching point. Editor gizmos
 * preview the camera frame the overrides would give at 4:3 and 16:9.
 */
using UnityEngine;
using UnityEngine.Events;

public class SpawnPoint : MonoBehaviour {

	public delegate void DelSpawnPointEvent(SpawnPoint spawn);

	[System.Serializable]
	public class SpawnPointEvents{
		public UnityEvent onSpawnHere;
		public UnityEvent onStartAfterSpawningHere;
	}


	[Header("Very important!")]
	public SpawnID spawnID;

	[Header("Camera overriders if wanted")]
	public Transform cameraPositionOverrider;
	/// <summary>
	/// Only values above zero are applied.
	/// </summary>
	public float cameraSizeOverrider;
	public CameraChanger cameraOptionsOverrider;
	/// <summary>
	/// -1 means no rotation override; any other value, including 0, is applied.
	/// </summary>
	public float cameraRotationOverrider = -1;
    public SpawnPointEvents events;

	public bool alwaysDrawGizmos;

	public event DelSpawnPointEvent OnSpawn;

	public virtual void Awake(){
		// Before the game has started, Awake spawns nothing.
		if(!GameManager.gameHasStarted){
			return;
		}

		if(CheckForRightToSpawn()){
			Spawn(PersistentSingleton<GameManager>.instance.GetPlayer().GetComponent<Platformer>());
			PersistentSingleton<GameManager>.instance.GetPlayer().Unlock("GameStart");
			JustSpawnedPlayer();
		}
	}

	private void Start(){
		// Start checks the spawn id but not gameHasStarted, so this event also fires on a matching
		// point when Awake skipped spawning.
		if(CheckForRightToSpawn()){
			if(events.onStartAfterSpawningHere != null){
				events.onStartAfterSpawningHere.Invoke();
			}
		}
	}

	public virtual void OnDrawGizmos(){
		if(alwaysDrawGizmos){
			OnDrawGizmosSelected();
		}
	}

	public virtual void OnDrawGizmosSelected(){
		Color col = Color.magenta;
		
		float radius = 3f;
		
		// Draws a 3-unit ray in the override direction with a sphere at its tip and a faint circle
		// of that radius.
		if(cameraRotationOverrider != -1f){
			Gizmos.color = col;

			Vector3 dir = Quaternion.Euler(0, 0, cameraRotationOverrider)*Vector3.up*radius;
			Gizmos.DrawRay(transform.position, dir);
			Gizmos.DrawSphere(transform.position + dir, 0.45f);

			col.a = 0.25f;
			Gizmos.color = col;
			Gizmos.DrawWireSphere(transform.position, radius);
		}

		Gizmos.color = new Color(1f, 1f, 0, 0.25f);
		DrawCameraSpawnGizmo();
	}

	private void DrawCameraSpawnGizmo(){
		// The size is a half height, so the default 8.25 gives a frame 16.5 tall, 22 wide at 4:3
		// and about 29.3 wide at 16:9.
		float height = GetGizmosSpawnPointCameraHalfHeight()*2;
		GizmosUtils.DrawRotatedWireCube(GetGizmosSpawnPointCameraPosition(), GetGizmosSpawnPointCameraSize(height, 4f/3), GetGizmosSpawnPointCameraRotation()); //4/3
		GizmosUtils.DrawRotatedWireCube(GetGizmosSpawnPointCameraPosition(), GetGizmosSpawnPointCameraSize(height, 16f/9), GetGizmosSpawnPointCameraRotation()); //16/9
	}
	
	private Vector3 GetGizmosSpawnPointCameraPosition(){
		// Precedence: own position, then the position overrider, then the options' non-player
		// followee, then the camera restriction's correction added on top.
		Vector3 pos = transform.position;

		if(cameraPositionOverrider != null){
			pos = cameraPositionOverrider.position;
		}
		
		if(cameraOptionsOverrider != null){
			if(cameraOptionsOverrider.cameraParameters.notPlayerFollowee != null){
				pos = cameraOptionsOverrider.cameraParameters.notPlayerFollowee.position;
			}
		
			Vector3 newPos = cameraOptionsOverrider.GetCameraPositionAndOrientation().position;
			Quaternion newRot = cameraOptionsOverrider.GetCameraPositionAndOrientation().rotation;
		
			pos += (Vector3)cameraOptionsOverrider.cameraParameters.cameraRestriction.CorrectToRestriction(pos, newPos, newRot, Camera.main.aspect, cameraOptionsOverrider.cameraParameters.orthogonalSize);
		}

		return pos;
	}

	private float GetGizmosSpawnPointCameraHalfHeight(){
		// Default half height, replaced by the options' orthogonal size and then by a positive
		// size override.
		float height = 8.25f;
		
		if(cameraOptionsOverrider != null){
			height = cameraOptionsOverrider.cameraParameters.orthogonalSize;
		}
		
		if(cameraSizeOverrider > 0){
			height = cameraSizeOverrider;
		}
		
		return height;
	}

	private Vector3 GetGizmosSpawnPointCameraSize(float height, float ratio){
		// Width is the aspect ratio times the height.
		return new Vector3(ratio*height, height);
	}

	private Quaternion GetGizmosSpawnPointCameraRotation(){
		// Precedence: explicit rotation override, then the options' orientation, then no rotation.
		if(cameraRotationOverrider != -1){
			return Quaternion.Euler(0, 0, cameraRotationOverrider);
		}
		
		if(cameraOptionsOverrider != null && cameraOptionsOverrider.cameraParameters.positionAndOrientation != null){
			return cameraOptionsOverrider.cameraParameters.positionAndOrientation.rotation;
		}
		
		return Quaternion.identity;
	}

	public virtual bool CheckForRightToSpawn(){
		return PersistentSingleton<GameManager>.instance.GetCurrentSpawnPoint() == spawnID;
	}
	
	public virtual void Spawn(Platformer platformer){
		// A child JumpTarget, when present, sets the exact position and rotation.
		JumpTarget jumpTarget = GetComponentInChildren<JumpTarget>();
		

		if(jumpTarget != null){
			platformer.Teleport(jumpTarget.transform.position, jumpTarget.transform.rotation);
		}else{
			platformer.Teleport(transform.position, transform.rotation);
		}


		// Includes inactive children; the Equals(null) test also skips destroyed Unity objects
		// behind the interface.
		foreach(ISpawneable spawneable in platformer.GetComponentsInChildren<ISpawneable>(true)){
			if(spawneable != null && !spawneable.Equals(null)){
				spawneable.OnJustSpawned();
			}
		}
		
		// Camera overrides only apply when a CameraMovement instance exists.
		CameraMovement cam = CameraMovement.instance;

		if(cam != null){
			if(cameraOptionsOverrider != null){
				cam.OverrideBaseOptions(cameraOptionsOverrider.GetCameraParameters());
			}
			
			if(cameraSizeOverrider > 0){
				cam.OverrideInitialSize(cameraSizeOverrider);
			}
			
			if(cameraPositionOverrider != null){
				cam.OverrideInitialPosition(cameraPositionOverrider);
			}
			
			if(cameraRotationOverrider != -1){
				cam.OverrideInitialRotation(Quaternion.Euler(0, 0, cameraRotationOverrider));
			}
			
			Debug.LogFormat("Overriders were {0}({3}) and {1}({4}). Ended up on position {2}.", cameraPositionOverrider, cameraOptionsOverrider, cam.transform.position, cameraPositionOverrider != null ? cameraPositionOverrider.position : Vector3.zero, cameraOptionsOverrider != null ? cameraOptionsOverrider.GetCameraPositionAndOrientation().position : Vector3.zero);
		}

		if(events != null && events.onSpawnHere != null){
			events.onSpawnHere.Invoke();
		}

		// Raised last, after the UnityEvent.
		if(OnSpawn != null){
			OnSpawn(this);
		}
	}

	/// <summary>
	/// Empty hook for subclasses, called from Awake after the spawn and the unlock.
	/// </summary>
	public virtual void JustSpawnedPlayer(){
	}
}
