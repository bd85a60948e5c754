using UnityEngine;

/// <summary>
/// Keeps this object at the position of the transform it was told to follow, until told to
/// follow another (or null) or until that transform is destroyed.
/// </summary>
public class FollowTransform : MonoBehaviour
{
    public Transform target;

    public void Follow(Transform toFollow)
    {
        target = toFollow;
        if (target != null)
        {
            transform.position = target.position;
        }
    }

    private void LateUpdate()
    {
        if (target == null)
        {
            // A destroyed target only compares equal to null; drop the reference for good.
            target = null;
            return;
        }
        transform.position = target.position;
    }
}
