/*
 * Rotates a 2D vector counterclockwise by an angle in degrees, using the standard rotation matrix.
 */
using UnityEngine;

public static class ExtendVector2
{
  public static Vector2 Rotate(this Vector2 vec, float angle) {

    float sin = Mathf.Sin(angle * Mathf.Deg2Rad);
    float cos = Mathf.Cos(angle * Mathf.Deg2Rad);

    float tx = vec.x;
    float ty = vec.y;
    // Example: (1, 0) rotated by 90 gives (0, 1).
    vec.x = (cos * tx) - (sin * ty);
    vec.y = (sin * tx) + (cos * ty);
    return vec;
  }

}
