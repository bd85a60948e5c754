/*
 * Each frame, points toRotate's up axis from origin toward the tagged target and places toMove
 * along the same direction at toMoveRadius. origin defaults to this transform.
 */
using UnityEngine;

public class AI_PointToTarget : AI_Agent
{
    public Transform toMove;
    public Transform toRotate;
    public Transform origin;
    private Transform target;

    public string targetTag = "Player";

    private void Reset()
    {
        if (origin == null)
        {
            origin = transform;
        }
    }

    protected override void Awake()
    {
        target = GameObject.FindWithTag(targetTag).transform;
        if (origin == null)
        {
            origin = transform;
        }

        base.Awake();
    }

    public float toMoveRadius = 1f;

    void Update()
    {
        Vector2 dirVec = target.position - origin.position;

        if (toMove != null)
        {
            // Assigned as a world position, so the point lies at toMoveRadius from the world
            // origin.
            toMove.position = dirVec.normalized * toMoveRadius;
        }
        if (toRotate != null)
        {
            toRotate.rotation = Quaternion.FromToRotation(Vector2.up, dirVec.normalized);
        }
    }
}
