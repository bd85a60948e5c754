/*
 * Runs a boss head as a state machine that Update steps each frame and DOTween moves drive. TurnOn
 * enters Appearing on the first activation and Moving afterwards. Appearing waits
 * appearingDelaySeconds and then hands over to Moving. Moving chains amountOfMovements tweens, and
 * when they finish it either raises OnReadyToLeave or picks the next attack. The first attack of
 * each activation is CreateEnemies and every later one is Lasers; both count timeLeft down and
 * return to Moving. ChangeState resets the gun, the physics push, the scream animation flag and
 * timeCount on every transition, and FixedUpdate applies the push only while Lasers has turned it
 * on.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class AI_Boss_GeneralHead : AI_Agent {

	public Rigidbody2D body;
	public Switchable mainSwitchable;
	[SerializeField] private Switchable interactableSwitchable;
	public GameObject gunObject;

	/// <summary>
	/// Update dispatches on this each frame. ChangeState sets it, except ToFinalMode, which writes
	/// END directly.
	/// </summary>
	public State currentState;

	// ===================================================

	private bool usedAppearVFX;
	public VFX appearingVFX;
	[Header("General stuff")]
	public string targetTag = "Player";
	/// <summary>
	/// Compared with a strict greater-than after each movement sequence. With 2, the head runs
	/// CreateEnemies (count 1), Lasers (2) and Lasers (3) before it raises OnReadyToLeave.
	/// </summary>
	public int amountOfAttacksGivenPerAppearence = 2;

	//--------------------------

	[Header("Movement phase")]

	public Rect possibleTweenRect;
	public AnimationCurve movementEase;
	/// <summary>
	/// This circle bounds the push during Lasers, centres the last move of each sequence and is
	/// where ToFinalMode sends the head.
	/// </summary>
	public Circle circleTweenAwayFromPlayer;

	// ===================================================

	[Header("Creating enemies phase")]

	public CreateWalkerOnCollision wispPrefab;
	public CreateWalkerOnCollision wispPrefabHard;
	public SoundEffect sfxOnCreateWisp;
	private int feedbackScreamHash;
	public Transform whereCreateThemFrom;

	//--------------------------

	[Header("Appearing delay")]
	public float appearingDelaySeconds = 4f;
	public float appearingVFXTime = 1f;
	public float movementDuration = 0.5f;
	public int amountOfMovements = 2;
	public float velocityAwayFromPlayerMultiplier = 0.5f;
	public float backToCenterForceMultiplier = 2f;

	//-------------------------
	[Header("Shooting phase")]

	public float timeWhileShooting = 5f;
	public float chanceToCreateHardPrefab = 0.25f;
	public int enemiesCreated = 4;
	public string feedbackScreamID = "Scream";
	public float timeWhileMakingEnemies = 2f;
	private bool createdHardWisp;

	//--------------------------

	[Header("Animator")]
	public Animator animator;
	public string transitionTrigger = "Transition";

	// ========================================================

	[SerializeField] [ReadOnly] [Header("Debug")]
	private Vector2 _lastMovingPositionChosen;

	private Transform target;
	/// <summary>
	/// True only while in Lasers; ChangeState clears it on every transition.
	/// </summary>
	private bool awayFromPlayer;
	private int amountOfAttacks;
	private int enemiesToCreate;
	/// <summary>
	/// TurnOn clears this, so each activation opens with one CreateEnemies phase before switching
	/// to Lasers.
	/// </summary>
	private bool alreadyCreatedEnemies;
	private float timeCount;

	// ===================================================
	// ===================================================


	// Movement Tween
	private bool alreadyAppeared;
	/// <summary>
	/// Holds the running movement sequence so TurnOff can kill it before its completion callback
	/// picks a new state.
	/// </summary>
	private Tween moveTween;
	private int doneMovements;

	// --------------------------------------

	// Shooting phase
	[SerializeField] [ReadOnly] [Space(10)]
	private float timeLeft;

	// ===================================================
	// ===================================================




	//----------------

	public delegate void DelHeadEvent();
	/// <summary>
	/// Raised at the end of a movement sequence once the attack count passes
	/// amountOfAttacksGivenPerAppearence; nothing in this class changes state after it.
	/// </summary>
	public event DelHeadEvent OnReadyToLeave;

	// ================================================

	public void OnDrawGizmosSelected() {

		Gizmos.color = new Color(1f, 0f, 0f, 0.5f);
		Gizmos.DrawWireCube(possibleTweenRect.center, possibleTweenRect.size);


		Gizmos.color = new Color(1f, 1f, 0f, 0.5f);
		Gizmos.DrawWireSphere(circleTweenAwayFromPlayer.center, circleTweenAwayFromPlayer.radius);
	}

	//----------------

	private void SetPossibleRect(Rect rect) {
		this.possibleTweenRect = rect;
	}
	protected override void Awake() {
		base.Awake();

		this.feedbackScreamHash = Animator.StringToHash(this.feedbackScreamID);
		// The target is cached once, so an object tagged targetTag must exist by the time Awake
		// runs.
		this.target = GameObject.FindGameObjectWithTag(targetTag).transform;
		alreadyAppeared = false;
	}
	// 3-1-2 inicializações

	public bool IsOn() {
		return mainSwitchable.IsOn();
	}
	// 4-1 ligar/desligar funcionalidade

	public void TurnOn() {
		mainSwitchable.TurnOn();
		// Resets the per-activation counters before entering a state, so re-enabling the head
		// starts a fresh round of attacks.
		alreadyCreatedEnemies = false;
		amountOfAttacks = 0;

		if (!alreadyAppeared) {
			ChangeState(State.Appearing);
		}
		else {
			ChangeState(State.Moving);
		}
	}
	public void TurnOff() {
		mainSwitchable.TurnOff();
		interactableSwitchable.TurnOff();
		// Ends the running state and movement sequence, so nothing shoots, decides or leaves later.
		ChangeState(State.END);
		if (moveTween != null) {
			moveTween.Kill();
		}

		// Glides back to the rect centre over three times movementDuration, then snaps there and
		// zeroes velocity so force left over from Lasers does not drift it.
		body.DOMove(possibleTweenRect.center, movementDuration * 3)
			.SetEase(movementEase)
			.OnComplete(() => {
				body.MovePosition(possibleTweenRect.center);
				body.velocity = Vector2.zero;
			});
	}

	/// <summary>
	/// Writes END without calling ChangeState, so Update stops dispatching but the resets that
	/// ChangeState performs are not applied here.
	/// </summary>
	public void ToFinalMode() {
		this.currentState = State.END;
		mainSwitchable.TurnOn();
		interactableSwitchable.TurnOff();

		body.DOMove(circleTweenAwayFromPlayer.center, 2);
		animator.SetTrigger(transitionTrigger);
	}
	// 5-1-? comportamento do inimigo

	private void Update() {
		// Moving has no per-frame work because its movement sequence drives the next transition.
		// END falls to the default and does nothing.
		switch (currentState) {
			case State.Appearing:
				UpdateAppearing();
				break;
			case State.Moving:
				UpdateMoving();
				break;
			case State.Lasers:
				UpdateLasers();
				break;
			case State.CreateEnemies:
				UpdateEnemies();
				break;


			default:
				break;
		}
	}

	private void FixedUpdate() {
		if (awayFromPlayer) {
			FixedUpdateGetAwayFromPlayer();
		}
	}

	//-----------------

	private void ChangeState(State newState) {
		// The common resets run before the new state's setup, so a state only has the gun or the
		// push on if it enables them itself.
		this.currentState = newState;
		this.gunObject.SetActive(false);
		this.awayFromPlayer = false;
		this.EndCreatingEnemiesFeedback();
		this.timeCount = 0;

		switch (newState) {
			case State.Appearing:
				// Uses the longer of three movement durations or the whole appearing delay. With
				// the defaults, max(1.5, 4) gives 4 seconds, so the head arrives as
				// UpdateAppearing moves on.
				body.DOMove(possibleTweenRect.center, Mathf.Max(movementDuration * 3, appearingDelaySeconds))
					.SetEase(movementEase);
				break;
			case State.Moving:
				// Finishes any tween still running on the body, such as the return to centre from
				// CreateEnemies, so it cannot pull against the new sequence.
				body.DOComplete();
				interactableSwitchable.TurnOff();

				this.doneMovements = 0;
				MakeMovements();
				break;
			case State.Lasers:
				interactableSwitchable.TurnOn();
				this.gunObject.SetActive(true);
				this.awayFromPlayer = true;
				this.timeLeft = this.timeWhileShooting;
				this.amountOfAttacks++;
				break;
			case State.CreateEnemies:
				// Set on entry, so the next DecideState picks Lasers even when this phase ends by
				// timing out.
				this.alreadyCreatedEnemies = true;
				this.interactableSwitchable.TurnOff();

				body.DOMove(possibleTweenRect.center, Mathf.Max(movementDuration * 3, timeWhileMakingEnemies))
					.SetEase(movementEase);

				this.timeLeft = timeWhileMakingEnemies;
				this.enemiesToCreate = this.enemiesCreated;
				this.createdHardWisp = false;
				this.amountOfAttacks++;
				break;

			default:
				break;
		}
	}

	private void DecideState() {
		// Clears any velocity the body still has before the next attack starts.
		this.body.velocity = Vector2.zero;

		if (!alreadyCreatedEnemies) {
			ChangeState(State.CreateEnemies);
		}
		else {
			ChangeState(State.Lasers);
		}
	}

	/// <summary>
	/// The sequence is built paused and only played once every move and the completion callback are
	/// attached. doneMovements was reset to 0 by ChangeState, so with amountOfMovements 2 the first
	/// move goes to a random point in the rect and the last goes away from the player.
	/// </summary>
	private void MakeMovements() {
		Sequence seq = DOTween.Sequence();
		moveTween = seq;
		seq.Pause();

		this.usedAppearVFX = false;

		while (doneMovements < amountOfMovements) {
			doneMovements++;

			Vector2 pinPos;

			if (doneMovements != amountOfMovements) {
				pinPos = ChooseRandomPoint();
			}
			else {
				pinPos = ChooseFarthestPointFromPlayer();
			}

			this._lastMovingPositionChosen = pinPos;
			Tweener tween = body.DOMove(pinPos, movementDuration).SetEase(movementEase);

			// At most one move per sequence shows the appear VFX, and each move gets a 40% roll.
			// With two moves, that is 1 - 0.6 × 0.6 = 64% of sequences.
			if (!usedAppearVFX && UnityEngine.Random.Range(0f, 1f) < 0.4f) {
				usedAppearVFX = true;
				tween.OnComplete(() =>
				{
					this.appearingVFX.gameObject.SetActive(true);
				});
			}

			seq.Append(
				tween
			);
		}

		seq.OnComplete((() =>
		{
			if (amountOfAttacks > amountOfAttacksGivenPerAppearence) {
				if (this.OnReadyToLeave != null) {
					this.OnReadyToLeave.Invoke();
				}
			}
			else {
				DecideState();
			}
		}));

		seq.Play();
	}

	/// <summary>
	/// Shows the appear VFX once after appearingVFXTime and hands over to Moving after
	/// appearingDelaySeconds. Setting alreadyAppeared makes later TurnOn calls skip this state.
	/// </summary>
	private void UpdateAppearing() {
		this.timeCount += Time.deltaTime;

		if (timeCount >= appearingVFXTime && !usedAppearVFX) {
			usedAppearVFX = true;
			this.appearingVFX.gameObject.SetActive(true);
		}

		if (timeCount >= this.appearingDelaySeconds) {
			alreadyAppeared = true;
			ChangeState(State.Moving);
		}
	}

	private void UpdateMoving() {

	}


	/// <summary>
	/// Picks a uniformly random point inside possibleTweenRect.
	/// </summary>
	private Vector2 ChooseRandomPoint() {
		return new Vector2(UnityEngine.Random.Range(possibleTweenRect.xMin, possibleTweenRect.xMax),
			UnityEngine.Random.Range(possibleTweenRect.yMin, possibleTweenRect.yMax));
	}

	/// <summary>
	/// Returns the point half a radius from the circle centre, on the side opposite the player.
	/// With centre (0,0), radius 4 and the player at (3,0), the offset is (-2,0). A player exactly
	/// at the centre normalizes to zero, so the result is the centre itself.
	/// </summary>
	private Vector2 ChooseFarthestPointFromPlayer() {
		Vector2 offset = ((Vector2)target.position - circleTweenAwayFromPlayer.center);
		offset = offset.normalized * -circleTweenAwayFromPlayer.radius * 0.5f;
		return circleTweenAwayFromPlayer.center + offset;
	}

	/// <summary>
	/// Only counts the phase down; any firing comes from gunObject while it is active.
	/// </summary>
	private void UpdateLasers() {
		this.timeLeft -= Time.deltaTime;
		if (this.timeLeft < 0) {
			ChangeState(State.Moving);
			return;
		}
	}

	/// <summary>
	/// Spreads the spawns evenly over the phase: a wisp is made whenever timeLeft drops below the
	/// phase length times the share still to create. With enemiesCreated 4 and 2 seconds, the
	/// thresholds are 2, 1.5, 1 and 0.5. The first wisp therefore spawns on the first frame and the
	/// rest every half second, at most one per frame.
	/// </summary>
	private void UpdateEnemies() {
		this.timeLeft -= Time.deltaTime;
		if (this.timeLeft < 0) {
			ChangeState(State.Moving);
			return;
		}

		// Cria um número de inimigos no intervalo de 2 segundos
		float amountOfTimeDone = (float)this.enemiesToCreate / (float)this.enemiesCreated;
		if (this.timeLeft < (this.timeWhileMakingEnemies * amountOfTimeDone)) {

			// CREATE PREFAB
			this.StartCreatingEnemiesFeedback();
			this.enemiesToCreate--;

			CreateWalkerOnCollision prefab = this.wispPrefab;
			// Each spawn rolls for the hard prefab, but createdHardWisp limits a phase to one hard
			// wisp.
			if (!createdHardWisp && UnityEngine.Random.Range(0f, 1f) < chanceToCreateHardPrefab) {
				createdHardWisp = true;
				prefab = wispPrefabHard;
			}

			this.sfxOnCreateWisp.PlaySound(whereCreateThemFrom);
			GameObject.Instantiate(prefab, whereCreateThemFrom.position, whereCreateThemFrom.rotation);

			// Turns the spawn point a quarter turn after each wisp, so four spawns face four
			// directions. The rotation carries over into the next phase.
			whereCreateThemFrom.Rotate(0, 0, 90);

			if (this.enemiesToCreate <= 0) {
				this.ChangeState(State.Moving);
			}
		}



	}

	//------------------------

	private void StartCreatingEnemiesFeedback() {
		// Set on each spawn and cleared by the next ChangeState.
		this.animator.SetBool(this.feedbackScreamHash, true);
	}
	private void EndCreatingEnemiesFeedback() {
		this.animator.SetBool(this.feedbackScreamHash, false);
	}

	//--------------------

	private void FixedUpdateGetAwayFromPlayer() {
		// Pushes away from the player with a strength of velocityAwayFromPlayerMultiplier divided
		// by distance: at distance 2 with 0.5, the push is 0.25. Outside the circle it adds a pull
		// toward the centre proportional to the distance past the radius: 5 from the centre with
		// radius 4 and multiplier 2 gives 2.
		Vector2 velocity = Vector2.zero;

		Vector3 posOfThis = body.transform.position;
		Vector2 diff = posOfThis - target.position;
		velocity += diff.normalized / diff.magnitude * this.velocityAwayFromPlayerMultiplier;


		// Força que o traz de volta ao círculo
		if (!circleTweenAwayFromPlayer.Contains(posOfThis)) {
			// ajusta posição
			Vector2 comeBackForce = Vector2.zero;
			Vector2 diff2 = (circleTweenAwayFromPlayer.center - (Vector2)posOfThis);

			if (diff2.sqrMagnitude > circleTweenAwayFromPlayer.squaredRadius) {
				comeBackForce = diff2;
				comeBackForce = comeBackForce.normalized * (diff2.magnitude - circleTweenAwayFromPlayer.radius)
					* this.backToCenterForceMultiplier;
			}

			velocity += comeBackForce;
		}

		// Applied as a force rather than a set velocity, so the result accelerates the body and
		// depends on its mass.
		this.body.AddForce(velocity, ForceMode2D.Force);
	}


	/// <summary>
	/// END has no update branch and is used to halt the behaviour.
	/// </summary>
	public enum State {
		Appearing, Moving, Lasers, CreateEnemies, END
	}
}
