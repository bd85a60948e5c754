using UnityEngine;

/// <summary>
/// An aim input: the stick's direction and its strength.
/// </summary>
public delegate void DelAimEvent(Vector2 direction, float force);
