/*
 * Moves a body by a velocity per step: through a Rigidbody2D on this object or a parent, or by
 * translating the transform when there is none.
 */
using UnityEngine;

public class AI_Kinematic : AI_Agent
{
    public Rigidbody2D affectedBody;

    protected override void Awake()
    {
        base.Awake();

        if (affectedBody == null)
        {
            affectedBody = GetComponentInParent<Rigidbody2D>();
        }
    }

    /// <summary>
    /// Steps use fixedDeltaTime: (2,0) at 0.02 moves 0.04 units. The fallback translates in local
    /// space.
    /// </summary>
    protected void MoveFixedUpdate(Vector2 velocity)
    {
        if(affectedBody != null)
        {
            affectedBody.MovePosition(affectedBody.position + velocity * Time.fixedDeltaTime);
        }
        else
        {
            transform.Translate(velocity * Time.deltaTime);
        }
    }
}
