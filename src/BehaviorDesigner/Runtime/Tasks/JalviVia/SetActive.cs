/*
 * Behavior Designer action that sets the shared game object active or inactive from the active
 * flag. It fails only when the object is null and otherwise succeeds.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia {
    [TaskCategory("JalviVia/Switches/GameObject")]
    [TaskDescription("Enable or disable a game object.")]
    public class SetActive : Action {
        [RequiredField]
        public SharedGameObject objectWithIEvent;
        public SharedBool active;

        public override TaskStatus OnUpdate() {
            GameObject o = objectWithIEvent.Value;
            if (o == null) {
                return TaskStatus.Failure;
            }
            o.SetActive(active.Value);
            return TaskStatus.Success;
        }
    }
}
