using UnityEngine;

public static class Vector2Extensions {
  /// <summary>
  /// Positive means dest is anticlockwise from source. The result ranges from -180 to 180.
  /// </summary>
  public static float SignedAngle(this Vector2 source, Vector2 dest) {
    float angle = Vector2.Angle(source, dest);                      // Get the unsigned angle
    var cross = Vector3.Cross(source, dest);                       // Get the perpendicular vector
    var dot = Vector3.Dot(cross, Vector3.forward);                       // See what direction it's pointing

    return dot < 0 ? -angle : angle;                                // Adjust the result based on the vector
  }

  /// <summary>
  /// Parallel vectors give a dot of 0, so they return 1.
  /// </summary>
  public static float SignOfAngle(this Vector2 source, Vector2 dest) {
    var cross = Vector3.Cross(source, dest);                       // Get the perpendicular vector
    var dot = Vector3.Dot(cross, Vector3.forward);                       // See what direction it's pointing

    return dot < 0 ? -1 : 1;                                // Adjust the result based on the vector
  }
}
