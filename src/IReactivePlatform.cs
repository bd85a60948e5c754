using UnityEngine;

/// <summary>
/// A platform that reacts to the pushes of the platformers on it (jumps, landings, recoil).
/// </summary>
public interface IReactivePlatform
{
    bool enabled { get; set; }

    void ApplyForce(Vector2 force, Vector2 forceOrigin);
}
