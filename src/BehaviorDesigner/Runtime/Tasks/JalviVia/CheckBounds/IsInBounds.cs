/*
 * Behavior Designer conditional that mirrors the shared CheckBounds InBounds flag as Success or
 * Failure on every tick.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.CheckBounds {
    [TaskCategory("JalviVia/CheckBounds")]
    public class IsInBounds : Conditional {
        [RequiredField]
        public SharedCheckBounds boundsChecker;

        public override TaskStatus OnUpdate() {
            if (boundsChecker.Value.InBounds) {
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
