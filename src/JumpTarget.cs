using UnityEngine;

/// <summary>
/// Marks the exact spot (position and rotation) where a SpawnPoint puts the player; without one
/// the spawn point's own transform is used.
/// </summary>
public class JumpTarget : MonoBehaviour
{
}
