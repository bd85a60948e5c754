/// <summary>
/// A mover that goes to its destination and back to where it started.
/// </summary>
public interface IMovementRotation
{
    void DoTheMovement();
    void ReturnToOriginalPosition();
}
