/*
 * Behavior Designer action that, while the shared CheckBounds is InBounds, copies its
 * GetTargetPosition result into targetPosition and succeeds. Otherwise it fails and writes
 * nothing.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.CheckBounds {
    [TaskCategory("JalviVia/CheckBounds")]
    public class GetTargetPosition : Action {
        [RequiredField]
        public SharedCheckBounds boundsChecker;
        [RequiredField]
        public SharedVector3 targetPosition;

        public override TaskStatus OnUpdate() {
            if (boundsChecker.Value.InBounds) {
                targetPosition.Value = boundsChecker.Value.GetTargetPosition();
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
