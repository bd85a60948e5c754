using UnityEngine;

namespace Dandara.Movement
{
    /// <summary>
    /// Something that moves (or makes things move) at a constant velocity that can be read and set.
    /// </summary>
    public interface IConstantMovement
    {
        Vector2 Velocity { get; set; }
    }
}
