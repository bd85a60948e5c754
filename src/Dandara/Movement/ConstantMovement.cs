using System.Collections.Generic;
using UnityEngine;

namespace Dandara.Movement
{
    /// <summary>
    /// Moves its transform by vel (world units per second) every frame; whatever is parented to it
    /// (platformers standing on it) is carried along. Movers put in the global pool can all be given
    /// a new velocity at once.
    /// </summary>
    public class ConstantMovement : MonoBehaviour, IConstantMovement
    {
        private static readonly List<IConstantMovement> global = new List<IConstantMovement>();

        public Vector2 vel;
        public bool addToGlobalMovementPool;

        public Vector2 Velocity
        {
            get
            {
                return vel;
            }
            set
            {
                vel = value;
            }
        }

        public static void AddToGlobal(IConstantMovement movement)
        {
            if (movement != null && !global.Contains(movement))
            {
                global.Add(movement);
            }
        }

        public static void RemoveFromGlobal(IConstantMovement movement)
        {
            global.Remove(movement);
        }

        private void OnEnable()
        {
            if (addToGlobalMovementPool)
            {
                AddToGlobal(this);
            }
        }

        private void OnDisable()
        {
            RemoveFromGlobal(this);
        }

        private void Update()
        {
            transform.position += (Vector3)(vel * Time.deltaTime);
        }
    }
}
