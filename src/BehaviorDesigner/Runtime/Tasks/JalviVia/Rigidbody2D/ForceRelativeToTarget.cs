/*
 * Behavior Designer action that each frame pushes a Rigidbody2D toward targetPosition. It adds a
 * constant forceTowards, plus sine waves along that direction and perpendicular to it, driven by
 * _time. It stays Running and fails only when the rigidbody is missing.
 */
using UnityEngine;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.JalviVia.Rigidbody2D {
    [TaskCategory("JalviVia/Movement/Rigidbody2D")]
    public class ForceRelativeToTarget : Action {
        [SharedRequired]
        public SharedRigidbody2D objectToMove;
        public SharedVector3 targetPosition;

        /// <summary>
        /// _time counts scaled seconds only while unpaused, and nothing in this class resets it.
        /// </summary>
        float _time;

        [Header("About the force applied")]
        public SharedFloat forceTowards = 1f;
        public SharedFloat perpendicularSinForce = 0f;
        public SharedFloat perpendicularSinFrequency = 1f;
        public SharedFloat towardsSinForce = 0f;
        public SharedFloat towardsSinFrequency = 1f;


        public override TaskStatus OnUpdate() {
            if (Time.timeScale == 0) {
                return TaskStatus.Running;
            }
            if (objectToMove.Value == null) {
                Debug.LogWarning("No rigidbody2d to move on Follow keep distance");
                return TaskStatus.Failure;
            }
            // The pause check above keeps _time from advancing when timeScale is 0.
            _time += Time.deltaTime;

            objectToMove.Value.AddForce(GetForce((Vector2)targetPosition.Value), ForceMode2D.Force);

            return TaskStatus.Running;
        }

        Vector2 GetForce(Vector2 targetPos) {
            // If the target equals the body's position, toDir is zero and every term below is
            // zero.
            Vector2 toDir = (targetPos - objectToMove.Value.position).normalized;


            Vector2 upDir = toDir;
            // upDir is toDir turned by 90 through the Rotate extension, giving the sideways axis.
            upDir = upDir.Rotate(90);

            Vector2 final = Vector2.zero;


            if (forceTowards.Value != 0) {
                final = toDir * forceTowards.Value;
            }

            if (towardsSinForce.Value != 0) {
                // Sin takes radians, so the period is 2π divided by the frequency; frequency 1
                // gives about 6.28 s. Along toDir the total swings between forceTowards −
                // towardsSinForce and forceTowards + towardsSinForce.
                final += toDir * towardsSinForce.Value * Mathf.Sin(towardsSinFrequency.Value * _time);
            }
            if (perpendicularSinForce.Value != 0) {
                final += upDir * perpendicularSinForce.Value * Mathf.Sin(perpendicularSinFrequency.Value * _time);
            }
            Debug.DrawRay(transform.position, final);
            return final;
        }
    }
}
