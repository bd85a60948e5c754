/*
 * Pushes a Rigidbody2D away from the source of each health change that has an origin. It first
 * scales the current velocity, then adds an impulse from the origin toward the body's centre of
 * mass, sized as amount times forceByDamage. The effect type is not checked, so heals that have an
 * origin also push.
 */
using UnityEngine;

[RequireComponent(typeof(IHealthContainer))]
public class HealthContainerPhysics : MonoBehaviour
{
    public Rigidbody2D body;
    private IHealthContainer health;

    /// <summary>
    /// 1 keeps the current velocity, and 0 stops the body before the impulse.
    /// </summary>
    public float currentVelocityMultiplerWhenHit = 1;
    public float forceByDamage = 1f;

    private void Reset()
    {
        if (body == null)
        {
            body = GetComponentInParent<Rigidbody2D>();
        }
    }

    void Awake()
    {
        health = GetComponent<IHealthContainer>();
    }

    void OnEnable()
    {
        health.OnHealthChange += OnTakeDamage;
    }

    void OnDisable()
    {
        health.OnHealthChange -= OnTakeDamage;
    }

    private void ApplyImpulse(Vector2 force)
    {
        body.AddForce(force, ForceMode2D.Impulse);
    }

    private Vector2 GetDirectionVector(HealthChanger origin)
    {
        // The direction is normalised. An origin exactly at the centre of mass gives a zero
        // vector, so there is no push.
        return (body.worldCenterOfMass - (Vector2)origin.transform.position).normalized;
    }

    private float GetImpulseForce(float amountDamage)
    {
        // For example, amount 2 with forceByDamage 1.5 gives an impulse of magnitude 3.
        return amountDamage * forceByDamage;
    }
    
    void OnTakeDamage(HealthEffectType type, float amount, IHealthContainer health, HealthChanger origin)
    {
        if (origin == null)
            return;
        
        body.velocity = body.velocity * currentVelocityMultiplerWhenHit;
        
        ApplyImpulse(GetDirectionVector(origin) * GetImpulseForce(amount));
    }
}
