/*
 * Destroys whatever touches this object's 2D collider, by trigger or collision, after climbing up
 * to getParentSteps parents.
 */
using UnityEngine;
public class DestroyOnTrigger : MonoBehaviour

{

  public int getParentSteps;

  public void OnTriggerEnter2D(Collider2D collision) {
    Destroy(collision);

  }

  public void OnCollisionEnter2D(Collision2D collision) {
    Destroy(collision.collider);
  }

  public void Destroy(Collider2D collider) {
    var target = collider.transform;
    if (getParentSteps > 0) {
      // Climbing stops at the root and any leftover steps do nothing, so the root object is the
      // one destroyed.
      for (int i = getParentSteps; i > 0; i--) {
        if (target.parent != null) {
          target = target.parent;
        }
      }
    }

    Destroy(target.gameObject);
  }

}
