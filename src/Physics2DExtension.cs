/*
 * Raycasts against one specific 2D collider. It moves the collider's object to layer 31, runs a
 * Physics2D.Raycast masked to that layer only, then restores the original layer.
 */
using UnityEngine;

public static class Physics2DExtension {
  private const int TempCollider2DLayer = 31;
  /// <summary>
  /// A mask with only bit 31 set.
  /// </summary>
  private const int TempCollider2DLayerMask = 1 << TempCollider2DLayer;

  public static bool Raycast(this Collider2D collider, Ray2D ray, out RaycastHit2D hitInfo, float maxDistance) {
    int oldLayer = collider.gameObject.layer;
    // The layer change and restore both happen around a single synchronous cast, so the object is
    // on its old layer before and after the call.
    collider.gameObject.layer = TempCollider2DLayer;
    hitInfo = Physics2D.Raycast(ray.origin, ray.direction, maxDistance, TempCollider2DLayerMask);
    collider.gameObject.layer = oldLayer;

    // A hit on any other collider means another object also uses layer 31. The result is then
    // logged as an error and reported as a miss.
    if (!!hitInfo.collider && hitInfo.collider != collider) {
      Debug.LogError("Collider2D.Raycast() need a unique temp layer to work! Make sure Layer #" + TempCollider2DLayer + " is unused!");
      return false;
    }

    return hitInfo.collider != null;
  }

  public static bool Raycast(this Collider2D collider, Ray2D ray) {
    int oldLayer = collider.gameObject.layer;
    collider.gameObject.layer = TempCollider2DLayer;
    // Works like the overload above, but with unlimited range and no hit info returned.
    RaycastHit2D hitInfo = Physics2D.Raycast(ray.origin, ray.direction, float.PositiveInfinity, TempCollider2DLayerMask);
    collider.gameObject.layer = oldLayer;

    if (!!hitInfo.collider && hitInfo.collider != collider) {
      Debug.LogError("Collider2D.Raycast() need a unique temp layer to work! Make sure Layer #" + TempCollider2DLayer + " is unused!");
      return false;
    }

    return hitInfo.collider != null;
  }
}
