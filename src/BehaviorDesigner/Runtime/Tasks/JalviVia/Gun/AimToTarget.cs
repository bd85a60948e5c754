/*
 * Behavior Designer action that aims the shared Gun at a shared Transform's current position. It
 * fails only when that Transform is null; otherwise it succeeds every tick.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Gun
{
    [TaskCategory("JalviVia/Gun")]
    public class AimToTarget : Action {
        [RequiredField]
        public SharedGun gun;
        [RequiredField]
        public SharedTransform target;

        public override TaskStatus OnUpdate() {
            if (target.Value == null) {
                return TaskStatus.Failure;
            }
            gun.Value.SetAim((Vector2)target.Value.position);
            return TaskStatus.Success;
        }
    }
}
