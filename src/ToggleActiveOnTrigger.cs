/*
 * Flips the ToggleActive targets whenever any 2D collider enters, forcing its own collider to a
 * trigger in Awake.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class ToggleActiveOnTrigger : ToggleActive
{
    protected override void Awake()
    {
        base.Awake();
        
        GetComponent<Collider2D>().isTrigger = true;
    }

    public virtual void OnTriggerEnter2D(Collider2D collision)
    {
        ToggleEverything();
    }
}
