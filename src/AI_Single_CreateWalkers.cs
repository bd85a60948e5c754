/*
 * Spawns up to two Walker copies at the left and right marker transforms and heads each away from
 * the spawner along its right axis, optionally inverted. Activate resets the timers. Update then
 * waits beforeDelay, spawns, waits afterDelay and calls Deactivate. When both delays are zero or
 * less, Activate spawns and finishes at once without reaching the base Activate.
 */
using UnityEngine;

public class AI_Single_CreateWalkers : AI_SingleMove {
    #region Gameplay Variables
    public Walker prefab;
    public float beforeDelay;
    public float afterDelay;
    public Transform leftWalkerPosition;
    public Transform rightWalkerPosition;
	public bool useLossyScale;
	public bool invertWalkerDirection;
	float count;
    bool created;
    #endregion

    #region Feedback Variables
    [Header("Feedback")]
    public Animator animator;
    public string startBool = "Start";
    int startBoolID;
    public string attackTrigger = "Attack";
    int attackTriggerID;
    public SoundEffect[] sfxOnAttack;
    #endregion

    #region Monobehaviour Events
    protected override void Awake() {
        startBoolID = Animator.StringToHash(startBool);
        attackTriggerID = Animator.StringToHash(attackTrigger);
        base.Awake();
    }
    #endregion

    public override void Activate(MonoBehaviour origin, Transform target) {
        StartFeedback();

        created = false;
        count = beforeDelay;

        if (beforeDelay <= 0 && afterDelay <= 0) {
            InstantiateWalkers();
            Deactivate();
        }
        else
            base.Activate(origin, target);
    }

    void Update() {
        if (count > 0) {
            count -= Time.deltaTime;
            // Returns while time remains; the frame where the count crosses zero falls through.
            // For example, beforeDelay 0.5 and afterDelay 1 spawn at about 0.5 s and deactivate
            // about one second later.
            if (count > 0) return;
        }

        if (!created) {
            created = true;
            count = afterDelay;
            InstantiateWalkers();
        }
        else {
            Deactivate();
        }
    }
    
    public void InstantiateWalkers() {
        AttackFeedback();
        // Each marker is optional; a missing one just skips that side.
        if (leftWalkerPosition) Instantiate(prefab, leftWalkerPosition, GetCorrectMovement(leftWalkerPosition));
        if (rightWalkerPosition) Instantiate(prefab, rightWalkerPosition, GetCorrectMovement(rightWalkerPosition));
    }

	public Walker.Movement GetCorrectMovement(Transform initialPosition) {
		Vector3 direction = transform.right;
		Vector3 relativeVector = initialPosition.position - transform.position;
		// The dot with the projection has the sign of the marker's offset along transform.right. A
		// marker at (-2,1) from a right-facing spawner projects to (-2,0), giving a dot of -2 and
		// LEFT. A marker exactly above or below gives zero and also LEFT.
		Vector3 projection = Vector3.Project(relativeVector, direction);
		
		// Check if the Vector3 is on the right.
		if (Vector2.Dot(direction, projection) > 0)
			return InvertIfNeeded(Walker.Movement.RIGHT);
		else
			return InvertIfNeeded(Walker.Movement.LEFT);
	}
	public Walker.Movement InvertIfNeeded(Walker.Movement movement) {
		if (!invertWalkerDirection) return movement;

		if (movement == Walker.Movement.RIGHT) return Walker.Movement.LEFT;
		if (movement == Walker.Movement.LEFT) return Walker.Movement.RIGHT;
		return movement;
	}
	public Walker Instantiate(Walker prefab, Transform where, Walker.Movement direction) {
		Walker created = Instantiate(prefab, where);
		created.SetMovement(direction);
		return created;
	}
    public Walker Instantiate(Walker prefab, Transform where) {
        // Creates an unparented copy, then places it at the marker's position and rotation. Scale
        // is copied from the marker's world scale only when useLossyScale is set.
        Walker created = Object.Instantiate(prefab);

        var t = created.transform;
        t.position = where.position;
        t.rotation = where.rotation;
		if (useLossyScale)
			t.localScale = where.lossyScale;
        return created;
    }
    #region Feedbacks
    void StartFeedback() {
        if (animator != null)
            animator.SetBool(startBoolID, true);
    }
    void AttackFeedback() {
        foreach (SoundEffect s in sfxOnAttack)
            s.PlaySound(transform);

        if (animator != null) {
            animator.SetTrigger(attackTriggerID);
            animator.SetBool(startBoolID, false);
        }
    }
    #endregion
}
