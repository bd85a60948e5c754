/*
 * Behavior Designer action that each frame applies the active area's GetForceAt result to a
 * Rigidbody2D, pushing it back inside that rectangle. It never succeeds. It stays Running while
 * paused or while no area is current, and fails only when the rigidbody is missing.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Rigidbody2D {
    [TaskCategory("JalviVia/Movement/Rigidbody2D")]
    public class ForceRelativeToAreaTarget : Action {
        [SharedRequired]
        public SharedRigidbody2D objectToMove;

        public override TaskStatus OnUpdate() {
            if (Time.timeScale == 0) {
                return TaskStatus.Running;
            }
            if (objectToMove.Value == null) {
                Debug.LogWarning("No rigidbody2d to move on Follow keep distance");
                return TaskStatus.Failure;
            }
            if (AreaTargetToBehaviorDesign.currentTarget == null) {
                return TaskStatus.Running;
            }
            Vector2 v = AreaTargetToBehaviorDesign.currentTarget.GetForceAt(objectToMove.Value.position);
            // The debug ray starts at the task owner's transform, not at the rigidbody.
            Debug.DrawRay(transform.position, v, Color.blue);
            objectToMove.Value.AddForce(v, ForceMode2D.Force);
            return TaskStatus.Running;
        }
    }
}
