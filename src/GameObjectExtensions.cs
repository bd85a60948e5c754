/*
 * Searches this object and its ancestors for a component of type T. When includeInactive is true,
 * inactive objects are searched as well.
 */
using UnityEngine;

public static class GameObjectExtensions {
  public static T GetComponentInParent<T>(this GameObject obj, bool includeInactive) {
    if (!includeInactive)
      return obj.GetComponentInParent<T>();
    T component = default(T);
    while (component == null && obj != null) {
      // Once the walk reaches an active object, the built-in search takes over for the rest of the
      // chain.
      if (obj.activeInHierarchy && obj.activeSelf)
        return obj.GetComponentInParent<T>();
      // Inactive objects are checked one at a time while climbing.
      component = obj.GetComponent<T>();
      Transform parent = obj.transform.parent;
      obj = parent != null ? parent.gameObject : null;
    }
    return component;
  }
}
