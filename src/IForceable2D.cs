using UnityEngine;

/// <summary>
/// Something that can be pushed like a 2D body.
/// </summary>
public interface IForceable2D
{
    void ApplyForce(Vector2 force, ForceMode2D mode);
}
