/*
 * Gives the Rigidbody2D one impulse of impulseStrength in a random direction at Start;
 * ApplyRandomImpulse can be called again for another push.
 */
using UnityEngine;

[RequireComponent(typeof (Rigidbody2D))]
public class AIA_FloatRandom : AI_Agent
{
    public float impulseStrength;
    private Rigidbody2D body;

    void Start()
    {
        body = GetComponent<Rigidbody2D>();

        ApplyRandomImpulse();
    }

    public void ApplyRandomImpulse()
    {
        float angle = Random.Range(0f, 360f);
        Vector2 impulse = Quaternion.Euler(0f, 0f, angle) * Vector2.up * impulseStrength;

        body.AddForce(impulse, ForceMode2D.Impulse);
    }
}
