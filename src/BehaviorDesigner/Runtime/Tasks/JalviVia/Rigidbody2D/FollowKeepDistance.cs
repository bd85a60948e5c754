/*
 * Behavior Designer action that pushes a Rigidbody2D toward a point held distanceToKeep away from
 * targetPosition, on the line between them. The force is scaled and clamped between minForce and
 * maxForce. It stays Running, or succeeds once within distanceToKeep if successWhenReachedDistance
 * is set.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Rigidbody2D {
    [TaskCategory("JalviVia/Movement/Rigidbody2D")]
    public class FollowKeepDistance : Action {
        public SharedFloat distanceToKeep;
        [SharedRequired]
        public SharedRigidbody2D objectToMove;

        public SharedVector3 targetPosition;
        public SharedBool successWhenReachedDistance;

        [Header("About the force applied")]
        public SharedFloat maxForce = 10f;
        public SharedFloat minForce = 0f;
        public SharedFloat forceFactor = 1f;

        public override TaskStatus OnUpdate() {
            // While the game is paused it keeps Running without pushing.
            if (Time.timeScale == 0) {
                return TaskStatus.Running;
            }
            if (objectToMove.Value == null) {
                Debug.LogWarning("No rigidbody2d to move on Follow keep distance");
                return TaskStatus.Failure;
            }

            Vector2 pos = objectToMove.Value.position;
            objectToMove.Value.AddForce(GetForce(pos, targetPosition.Value), ForceMode2D.Force);
            // The distance check uses the position from before this frame's force is applied.
            if (successWhenReachedDistance.Value && Vector3.Distance(pos, targetPosition.Value) <= distanceToKeep.Value) {
                return TaskStatus.Success;
            }
            return TaskStatus.Running;
        }

        /// <summary>
        /// Example: body at (0,0), target at (10,0), distanceToKeep 4. dir normalizes to (1,0), so
        /// the destination is (6,0) and the raw force is (6,0) times forceFactor. A body closer
        /// than 4 gets a destination behind it, which pushes it away.
        /// </summary>
        Vector2 GetForce(Vector2 pos, Vector2 targetPos) {
            Vector2 dir = targetPos - pos;
            Vector2 destinationInRelation = -(dir.normalized * distanceToKeep.Value) + targetPos;
            Vector2 goToDir = destinationInRelation - pos;

            Vector2 final = goToDir * forceFactor.Value;


            Debug.DrawLine(pos, destinationInRelation);

            float mag = final.magnitude;
            // When the body sits exactly on the destination the force is zero, and minForce cannot
            // lift it because a normalized zero vector stays zero.
            if (mag > maxForce.Value) {
                final = final.normalized * maxForce.Value;
            } else if (mag < minForce.Value) {
                final = final.normalized * minForce.Value;
            }

            return final;
        }
    }
}
