namespace Dandara.Movement
{
    /// <summary>
    /// Something that moves (or makes things move) at a constant velocity.
    /// </summary>
    public interface IConstantMovement
    {
    }
}
