/*
 * Turns a Hopper's events into animation and sound. The commanded and start events flip the object
 * toward the hop target and set their animator bools. The finish and fail events clear both bools,
 * fail also fires a trigger, and each event plays its own sound. Parameter names left empty are
 * skipped through nothingHash, so unused animator parameters can stay blank.
 */
using UnityEngine;


[RequireComponent(typeof(Hopper))]
public class HopperFeedback : MonoBehaviour {

	private Hopper control;

	[Header("Sounds")]
	public SoundEffect sfx_onCommandedHop;
	public SoundEffect sfx_onStartHop;
	public SoundEffect sfx_onEndHop;
	public SoundEffect sfx_onFailHop;

	[Header("Animation")]
	public Animator anim;
	public string commandedHopBool;
	private int commandedHopBoolHash;
	public string hoppingBool;
	private int hoppingBoolHash;
	public string failedHopTrigger;
	private int failedHopTriggerHash;
	/// <summary>
	/// Hash of the empty name. SetBool and SetTrigger ignore any parameter whose hash equals it.
	/// </summary>
	private int nothingHash;

	public bool flips = true;
	public FlipTool toFlip;

	//------------------------

	private void Awake() {

		this.control = GetComponent<Hopper>();

		// calcula hash das strings das animações
		this.commandedHopBoolHash = Animator.StringToHash(commandedHopBool);
		this.hoppingBoolHash = Animator.StringToHash(hoppingBool);
		this.failedHopTriggerHash = Animator.StringToHash(failedHopTrigger);
		this.nothingHash = Animator.StringToHash(string.Empty);

	}

	/// <summary>
	/// Subscriptions are paired with those in OnDisable, so a disabled component receives no hop
	/// events.
	/// </summary>
	private void OnEnable() {
		this.control.OnCommandedHop += this.OnCommandedHop;
		this.control.OnFailHop += this.OnFailHop;
		this.control.OnStartHop += this.OnStartHop;
		this.control.OnFinishHop += this.OnFinishHop;
	}

	private void OnDisable() {
		this.control.OnCommandedHop -= this.OnCommandedHop;
		this.control.OnFailHop -= this.OnFailHop;
		this.control.OnStartHop -= this.OnStartHop;
		this.control.OnFinishHop -= this.OnFinishHop;
	}

	//------------------------

	private void OnCommandedHop(Vector3 targetPos) {
		FlipToPosition(targetPos);
		SetBool(this.commandedHopBoolHash, true);
	}

	private void OnStartHop(Vector3 targetPos) {
		FlipToPosition(targetPos);
		SetBool(this.hoppingBoolHash, true);
		sfx_onStartHop.PlaySound(transform);
	}

	/// <summary>
	/// Clears both bools the same way finishing does, then adds the fail trigger and its own sound.
	/// </summary>
	private void OnFailHop() {
		SetBool(this.commandedHopBoolHash, false);
		SetBool(this.hoppingBoolHash, false);
		SetTrigger(this.failedHopTriggerHash);
		sfx_onFailHop.PlaySound(transform);
	}

	private void OnFinishHop() {
		SetBool(this.commandedHopBoolHash, false);
		SetBool(this.hoppingBoolHash, false);

		sfx_onEndHop.PlaySound(transform);
	}

	//----------------------------

	private void SetBool(int hash, bool value) {
		if (this.anim != null && hash != nothingHash) {
			this.anim.SetBool(hash, value);
		}
	}
	private void SetTrigger(int hash) {
		if (this.anim != null && hash != nothingHash) {
			this.anim.SetTrigger(hash);
		}
	}

	//--------------------------

	private void FlipToPosition(Vector3 positionToHop) {
		// Passes the direction from the hopper's Center to the hop target to FlipTool; setting
		// flips to false turns this off entirely.
		if (!flips) {
			return;
		}

		Vector3 diff = positionToHop - this.control.Center;
		toFlip.CheckFlipAim(transform, diff);
	}
}
