/*
 * Behavior Designer action that turns the Gun's current aim direction about the z axis by a fixed
 * angle plus a random spread. It fails only when no Gun is set.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Gun {
    [TaskCategory("JalviVia/Gun")]
    public class RotateAim : Action {
        [RequiredField]
        public SharedGun gun;
        public SharedFloat rotateAmount;
        public SharedFloat randomRotateAmount;

        public override TaskStatus OnUpdate() {
            if (gun.Value == null) {
                return TaskStatus.Failure;
            }
            gun.Value.SetAim(Quaternion.Euler(0, 0, GetRotation()) * (Vector3)gun.Value.AimDirection, 1);


            return TaskStatus.Success;
        }

        float GetRotation() {
            // The spread is halved: with rotateAmount 30 and randomRotateAmount 20 the angle falls
            // between 20 and 40 degrees.
            return rotateAmount.Value + Random.Range(-randomRotateAmount.Value, randomRotateAmount.Value) * 0.5f;
        }
    }
}
