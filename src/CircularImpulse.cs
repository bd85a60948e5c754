/*
 * Pushes 2D rigidbodies straight away from this object's position with an impulse, and spins them
 * with an impulse torque. The torque is the base value plus a random offset within plus or minus
 * the amplitude.
 */
using UnityEngine;

public class CircularImpulse : MonoBehaviour
{
    public float impulseStrength = 1f;
    public float torqueStrength;
    public float torqueStrengthRandomAmplitude = 1f;
    public bool divideByDistance;

    protected Vector2 GetDistance(Rigidbody2D body)
    {
        return body.position - (Vector2)transform.position;
    }

    protected float CalcForce(float strength, float dist)
    {
        float result = strength;
        // A body exactly at the center keeps the full strength, which avoids dividing by zero. For
        // example, strength 4 at distance 2 gives 2.
        if(divideByDistance && dist != 0){
            result /= dist;
        }
        return result;
    }

    public void ImpulseOnRB(Rigidbody2D rb)
    {
        if(rb != null)
        {
            Vector2 distance = GetDistance(rb);
            float dist = distance.magnitude;
        
            rb.AddForce(distance.normalized * CalcForce(impulseStrength, dist), ForceMode2D.Impulse);
            rb.AddTorque(CalcForce(torqueStrength + Random.Range(-torqueStrengthRandomAmplitude, torqueStrengthRandomAmplitude), dist), ForceMode2D.Impulse);
        }
    }
}
