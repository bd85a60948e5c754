/*
 * Makes a Walker walk one way for switchDirTime seconds, stand for timeStopped seconds, then turn
 * around, and repeat. Update runs these phases in order and SwitchDir flips direction and refills
 * the timers. With switchDirOnStateChange set, a Walker state update that leaves it grounded and
 * not moving also turns it.
 */
using UnityEngine;

public class AIW_BackNForth : AI_Walker {
    public Walker.Movement firstMovement = Walker.Movement.RIGHT;
    public bool switchDirOnStateChange = true;
    public float switchDirTime = 1;
    public float timeStopped;

    private Walker.Movement _lastMovementSet;
    private float _switchTimer;
    private float _waitTimer;

    /// <summary>
    /// Marks the first turn point: groundSpeed 3 and switchDirTime 2 put it 6 units right, or left
    /// for a LEFT start.
    /// </summary>
    public void OnDrawGizmosSelected () {
        Walker att = GetComponent<Walker> ();
        float distanceToSwitch = att.groundSpeed * switchDirTime;

        if (firstMovement == Walker.Movement.LEFT) {
            distanceToSwitch *= -1;
        }

        Gizmos.color = Color.magenta;
        Gizmos.DrawSphere (transform.position + transform.right * distanceToSwitch, 0.5f);
    }
    protected virtual void Start () {
        _switchTimer = switchDirTime;
        _waitTimer = timeStopped;
        _lastMovementSet = firstMovement;

        walker.SetMovement (_lastMovementSet);
    }

    protected override void OnEnable () {
        base.OnEnable ();
        if (!switchDirOnStateChange) { return; }

        walker.OnStateUpdated += Walker_OnStateUpdated;
    }

    protected override void OnDisable () {
        base.OnDisable ();
        if (!switchDirOnStateChange) { return; }

        walker.OnStateUpdated -= Walker_OnStateUpdated;
    }

    private void Walker_OnStateUpdated () {
        if (walker.IsGrounded () && !walker.IsMoving ()) {
            SwitchDir ();
        }
    }

    /// <summary>
    /// With switchDirTime at zero or below, the walker keeps its last direction and turns only on
    /// state updates.
    /// </summary>
    protected virtual void Update () {
        if (_switchTimer > 0) {
            _switchTimer -= Time.deltaTime;
        } else if (_waitTimer > 0) {
            if (walker.movingState != Walker.Movement.STOP) {
                walker.SetMovement (Walker.Movement.STOP);
            }
            // A negative timeStopped is never counted down, so once SwitchDir sets it to 1 the
            // walker stays stopped after each walk.
            if (timeStopped >= 0) {
                _waitTimer -= Time.deltaTime;
            }
        } else if (switchDirTime > 0) {
            SwitchDir (false);
        } else {
            walker.SetMovement (_lastMovementSet);
        }
    }

    private void SwitchDir (bool restartTimer = true) {
        if (restartTimer) {
            _switchTimer = switchDirTime;
        } else {
            // Adding keeps the overshoot: a timer at -0.02 with switchDirTime 1 becomes 0.98, so
            // the cycle doesn't drift.
            _switchTimer += switchDirTime;
        }

        switch (_lastMovementSet) {
            case Walker.Movement.LEFT:
                _lastMovementSet = Walker.Movement.RIGHT;
                break;
            case Walker.Movement.RIGHT:
                _lastMovementSet = Walker.Movement.LEFT;
                break;
            default:
                _lastMovementSet = firstMovement;
                break;
        }

        _waitTimer = timeStopped < 0 ? 1 : timeStopped;

        walker.SetMovement (_lastMovementSet);
    }
}
