/*
 * Turns a Walker's state updates into UnityEvents. onStop fires on every update that finds the
 * walker stopped, and onFall fires in the fall state only while the walker is not grounded. The
 * subscription lasts while this component is enabled.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Walker))]
public class WalkerEvents : MonoBehaviour {

    Walker control;

    public UnityEvent onStop;
    public UnityEvent onFall;

    private void Awake() {
        control = GetComponent<Walker>();
    }

    private void OnEnable() {
        control.OnStateUpdated += OnStateUpdated;
    }

    private void OnDisable() {
        control.OnStateUpdated -= OnStateUpdated;
    }

    void OnStateUpdated() {
        switch (control.movingState) {
            case Walker.Movement.STOP:
                onStop.Invoke();
                break;

            case Walker.Movement.LEFT:
                break;

            case Walker.Movement.RIGHT:
                break;

            case Walker.Movement.FALL:
                if (!control.IsGrounded()) {
                    onFall.Invoke();
                }
                break;
        }


    }

}
