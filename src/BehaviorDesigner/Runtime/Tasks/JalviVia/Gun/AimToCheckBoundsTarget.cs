/*
 * Behavior Designer action that aims the shared Gun at the CheckBounds target position and
 * succeeds. It fails while the target is out of bounds.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Gun {
    [TaskCategory("JalviVia/Gun")]
    public class AimToCheckBoundsTarget : Action {
        [RequiredField]
        public SharedGun gun;

        [RequiredField]
        public SharedCheckBounds checkBounds;

        public override TaskStatus OnUpdate() {
            if (!checkBounds.Value.InBounds) {
                return TaskStatus.Failure;
            }
            // The position is cut to 2D before aiming. The second call then passes the
            // AimDirection that results back through the two-argument SetAim with 1.
            gun.Value.SetAim((Vector2)checkBounds.Value.GetTargetPosition());
            gun.Value.SetAim(gun.Value.AimDirection, 1);
            return TaskStatus.Success;
        }
    }
}
