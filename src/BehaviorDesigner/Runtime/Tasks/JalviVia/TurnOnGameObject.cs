/*
 * Timed on/off action for Behavior Designer. Subclasses supply TurnOn and TurnOff. OnAwake turns
 * the thing off unless dontTurnOffOnAwake is set, OnStart stamps the time and turns it on,
 * OnUpdate runs until amountOfTime has passed, and OnEnd turns it off.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia {
    public abstract class TurnOnForAWhileAction : Action {
        public SharedFloat amountOfTime;
        public SharedBool dontTurnOffOnAwake;

        float timeRightNow;
        bool alreadyStarted;

        protected abstract void TurnOn();
        protected abstract void TurnOff();

        public override void OnAwake() {
            base.OnAwake();
            if (!dontTurnOffOnAwake.Value) {
                TurnOff();
            }
        }

        public override void OnStart() {
            base.OnStart();
            timeRightNow = Time.time;
            TurnOn();
        }

        public override TaskStatus OnUpdate() {
            // Time.time is scaled game time. With amountOfTime 2 and a start at 10 s, the task is
            // Running until 12 s and then succeeds.
            float deltaTime = Time.time - timeRightNow;
            if (deltaTime < amountOfTime.Value) {
                return TaskStatus.Running;
            } else {
                return TaskStatus.Success;
            }
        }

        public override void OnEnd() {
            base.OnEnd();
            TurnOff();
        }
    }

    /// <summary>
    /// Shows or hides one object for amountOfTime. invert swaps which state counts as on. A null
    /// object is skipped, so the task never fails.
    /// </summary>
    [TaskCategory("JalviVia/Switches/GameObject")]
    [TaskDescription("Turn on an object for a while, then returns success. This never returns failure, it works anyway.")]
    public class TurnOnGameObjectForAWhile : TurnOnForAWhileAction {
        [RequiredField]
        public SharedGameObject objectToTurnOn;
        public SharedBool invert;

        float timeRightNow;
        bool alreadyStarted;
        protected override void TurnOn() {
            if (objectToTurnOn.Value != null) {
                objectToTurnOn.Value.SetActive(!invert.Value);
            }
        }
        protected override void TurnOff() {
            if (objectToTurnOn.Value != null) {
                objectToTurnOn.Value.SetActive(invert.Value);
            }
        }
    }
}
