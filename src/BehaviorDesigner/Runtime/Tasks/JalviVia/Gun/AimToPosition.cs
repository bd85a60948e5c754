/*
 * Behavior Designer action that aims the shared Gun at a shared position and always succeeds. The
 * z value is dropped by the Vector2 cast.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Gun
{
    [TaskCategory("JalviVia/Gun")]
    public class AimToPosition : Action {
        [RequiredField]
        public SharedGun gun;
        public SharedVector3 target;

        public override TaskStatus OnUpdate() {
            gun.Value.SetAim((Vector2)target.Value);
            return TaskStatus.Success;
        }
    }
}
