/*
 * Uses the timed on/off cycle of TurnOnForAWhileAction to hold the Gun firing for amountOfTime.
 * Firing starts when the task starts. When it ends, the Gun stops firing and aiming, and
 * shootOnEnd is passed on.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Gun {
    [TaskCategory("JalviVia/Gun")]
    public class ShootForAWhile : TurnOnForAWhileAction {
        [RequiredField]
        public SharedGun gun;
        public SharedBool shootOnEnd;

        public override void OnReset() {
            base.OnReset();
            // OnReset restores shootOnEnd to true as its default.
            shootOnEnd.Value = true;
        }

        protected override void TurnOn() {
            if (gun.Value != null) {
                gun.Value.StartFiring();
            }
        }
        protected override void TurnOff() {
            if (gun.Value != null) {
                gun.Value.StopFiringAndAiming(shootOnEnd.Value);
            }
        }
    }
}
