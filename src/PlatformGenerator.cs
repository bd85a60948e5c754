/*
 * Spawns copies of a moving-platform prefab at its own position, timed so that copies end up
 * distanceBetweenPlatforms apart while travelling at the velocity each receives. The interval is
 * that distance divided by speed. Start can lay out a row of copies in advance, and Update counts
 * down to each spawn, re-timing when the velocity changes. The velocity can be set through
 * IConstantMovement, and the generator can join ConstantMovement's global pool while enabled.
 */
using Dandara.Movement;
using UnityEngine;

public class PlatformGenerator : MonoBehaviour, IConstantMovement
{
    public Vector2 Velocity
    {
        get
        {
            return velocityOfThem;
        }
        set
        {
            velocityOfThem = value;
        }
    }
    public ConstantMovement platformToCreate;
    public float distanceBetweenPlatforms = 1;
    float timeCount;
    float timeBetweenGenerations;
    public Vector2 velocityOfThem;
    public int pregenerations = 0;

    public bool addToGlobalMovementPool;

    void OnEnable()
    {
        if (addToGlobalMovementPool)
            ConstantMovement.AddToGlobal(this);
    }
    void OnDisable()
    {
        if (addToGlobalMovementPool)
            ConstantMovement.RemoveFromGlobal(this);
    }
    
    void Start () {
        timeBetweenGenerations = GetTimeBetweenGenerations();
        // A zero or negative distance makes the interval non-positive and removes the generator; a
        // zero velocity gives an infinite interval, which passes here and is handled in Update.
        if(timeBetweenGenerations <= 0)
        {
            // Called directly so the generator leaves the global pool before it is destroyed.
            OnDisable();
            Destroy(this);
            return;
        }
        Vector3 pos = transform.position;
        // Each pre-spawned copy sits one spacing further along the velocity, as if it had been
        // spawned earlier: velocity (2,0) and interval 0.5 place them at x, x+1 and x+2, and the
        // countdown then starts from one full interval.
        while(pregenerations > 0)
        {
            Generate(pos);
            pos += (Vector3)velocityOfThem * timeBetweenGenerations;
            --pregenerations;
            timeCount = timeBetweenGenerations;
        }
    }

	void OnDrawGizmosSelected()
    {

        var colliders = platformToCreate.GetComponentsInChildren<Collider2D>();
        // The gizmo joins the bounds of all the prefab's colliders, so the prefab needs at least
        // one Collider2D.
        Bounds bounds = colliders[0].bounds;
        foreach(var col in colliders)
        {
            bounds.min = Vector3.Min(bounds.min, col.bounds.min);
            bounds.max = Vector3.Max(bounds.max, col.bounds.max);
        }
        Gizmos.color = new Color(1, 0, 1, 0.25f);
        var pos = transform.position;
        for (int i = 0; i < pregenerations; ++i)
        {
            Gizmos.DrawCube(pos + bounds.center, bounds.size);
            pos += (Vector3)velocityOfThem * timeBetweenGenerations;
        }
    } 
	void Update () {
        // Standing still, nothing travels, so the countdown waits.
        if (velocityOfThem == Vector2.zero) return;
        timeCount -= Time.deltaTime;
        float curr = GetTimeBetweenGenerations();
        // If the velocity changed, the countdown is shifted by the interval's change, so the next
        // spawn keeps the new spacing; an interval left infinite by a start at rest has none.
        if (!float.IsInfinity(timeBetweenGenerations))
            timeCount -= timeBetweenGenerations - curr;
        timeBetweenGenerations = curr;
        // A loop, so a long frame can spawn several copies: with interval 0.5, countdown 0.2 and a
        // 0.9 second frame, the count reaches -0.7, two copies spawn and 0.3 remains.
        while (timeCount < 0)
        {
            timeCount += timeBetweenGenerations;
            Generate(transform.position);
        }
    }

    void Generate(Vector3 pos)
    {
        ConstantMovement newRock = Instantiate<ConstantMovement>(platformToCreate);
        newRock.vel = velocityOfThem;
        newRock.transform.rotation = transform.rotation;
        newRock.transform.position = pos;
        // worldPositionStays keeps the placement while making the copy a child of the generator.
        newRock.transform.SetParent(transform, true);
    }

    float GetTimeBetweenGenerations()
    {
        // Distance 1 at velocity (2,0) gives 0.5 seconds; a zero velocity gives infinity.
        return distanceBetweenPlatforms / velocityOfThem.magnitude;
    }
}
