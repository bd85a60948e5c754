/*
 * Turns one Enabler on while the sibling MovementRotation runs forward and another while it
 * returns, and turns each off when that direction finishes. Both start disabled. Awake finds the
 * component before OnEnable attaches the handlers, and OnDisable removes them so re-enabling does
 * not subscribe twice. Snapped movements skip the start event and only switch off.
 */
using UnityEngine;
using UnityEngine.Events;


[RequireComponent(typeof(MovementRotation))]
public class MovementRotationEvents : MonoBehaviour
{
    MovementRotation move;

    public Enabler whenPositiveMovement;
    public Enabler whenNegativeMovement;
    void Awake()
    {
        move = GetComponent<MovementRotation>();

        whenPositiveMovement.SetEnabled(false);
        whenNegativeMovement.SetEnabled(false);
    }

    private void OnEnable()
    {
        move.OnStartMovementEvent += OnBeginMovement;
        move.OnEndMovementEvent += OnEndMovement;
    }
    private void OnDisable()
    {
        move.OnStartMovementEvent -= OnBeginMovement;
        move.OnEndMovementEvent -= OnEndMovement;
    }

    private void OnBeginMovement(bool isReturningMovement)
    {
        if (isReturningMovement)
        {
            whenNegativeMovement.SetEnabled(true);
        }
        else
        {
            whenPositiveMovement.SetEnabled(true);
        }
    }
    private void OnEndMovement(bool isReturningMovement)
    {
        if (isReturningMovement)
        {
            whenNegativeMovement.SetEnabled(false);
        }
        else
        {
            whenPositiveMovement.SetEnabled(false);
        }
    }
}
