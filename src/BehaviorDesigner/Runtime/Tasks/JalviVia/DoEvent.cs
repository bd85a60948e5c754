/*
 * Behavior Designer action that fires every IEvent on one game object. It fails only when the
 * shared object is null.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia {
    [TaskCategory("JalviVia")]
    [TaskDescription("Does an event. Everything that implements the IEvent interface gets called, including any GenericUnityEvent or even DoPatterns.")]
    public class DoEvent : Action {
        [RequiredField]
        public SharedGameObject objectWithIEvent;

        public override TaskStatus OnUpdate() {
            GameObject o = objectWithIEvent.Value;
            if (o == null) {
                return TaskStatus.Failure;
            }

            // GetComponents searches only this object, not its children. When no component
            // implements IEvent the loop does nothing and the task still succeeds.
            IEvent[] arr = o.GetComponents<IEvent>();
            foreach (var item in arr) {
                item.InvokeEvent();
            }
            return TaskStatus.Success;
        }
    }
}
