/*
 * Behavior Designer action that sums a pull toward every registered TargetToBehaviorDesign,
 * skipping those whose parent behavior is this task's own tree. The summed force is applied to a
 * Rigidbody2D each frame. It always stays Running unless the rigidbody is missing.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Rigidbody2D {
    [TaskCategory("JalviVia/Movement/Rigidbody2D")]
    public class ForceRelativeToOthers : Action {
        [SharedRequired]
        public SharedRigidbody2D objectToMove;

        [Header("About the force applied")]
        public SharedFloat maxForceTowards = 10f;
        public SharedFloat maxForceDistance = 1f;
        public SharedFloat minForceTowards = 0f;
        public SharedFloat minForceDistance = 2f;

        public override TaskStatus OnUpdate() {
            if (Time.timeScale == 0) {
                return TaskStatus.Running;
            }
            if (objectToMove.Value == null) {
                Debug.LogWarning("No rigidbody2d to move on Follow keep distance");
                return TaskStatus.Failure;
            }
            Vector2 forceSum = Vector2.zero;

            foreach (var item in TargetToBehaviorDesign.targets) {
                // Owner matches the tree that TargetToBehaviorDesign cached from its parents, so
                // an agent ignores its own marker.
                if (Owner == item.GetParentBehavior()) {
                    continue;
                }
                Vector2 dir = (item.GetPosition() - objectToMove.Value.position);
                float dist = dir.magnitude;
                // Normalizing a zero vector leaves it zero, so a target at the same position adds
                // nothing.
                dir.Normalize();

                Vector2 result = Vector2.zero;

                // The strength falls from maxForceTowards at maxForceDistance or closer to
                // minForceTowards at minForceDistance or farther. With the defaults (10 at 1, 0 at
                // 2), a distance of 1.5 gives t = 0.5 and a strength of 5. Negative strengths push
                // away instead.
                if (dist >= minForceDistance.Value) {
                    result = dir * minForceTowards.Value;
                } else if (dist <= maxForceDistance.Value) {
                    result = dir * maxForceTowards.Value;
                } else {
                    result = dir * Mathf.Lerp(maxForceTowards.Value, minForceTowards.Value, (dist - maxForceDistance.Value) / (minForceDistance.Value - maxForceDistance.Value));
                }
                Debug.DrawRay(transform.position, result);
                forceSum += result;
            }

            Debug.DrawRay(transform.position, forceSum);
            objectToMove.Value.AddForce(forceSum, ForceMode2D.Force);

            return TaskStatus.Running;
        }
    }
}
