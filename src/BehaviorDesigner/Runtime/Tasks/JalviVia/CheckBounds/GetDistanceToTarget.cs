/*
 * Behavior Designer action that writes the CheckBounds DistanceVector into targetDirection and
 * succeeds while InBounds holds. Otherwise it fails and leaves targetDirection untouched.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.CheckBounds {
    [TaskCategory("JalviVia/CheckBounds")]
    public class GetDistanceToTarget : Action {
        [RequiredField]
        public SharedCheckBounds boundsChecker;
        [RequiredField]
        public SharedVector3 targetDirection;
        public SharedBool normalized;

        public override TaskStatus OnUpdate() {
            if (boundsChecker.Value.InBounds) {
                // A zero distance vector stays zero when normalized.
                if (normalized.Value) {
                    targetDirection.Value = boundsChecker.Value.DistanceVector().normalized;
                } else {
                    targetDirection.Value = boundsChecker.Value.DistanceVector();
                }
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
