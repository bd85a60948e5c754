using UnityEngine;

/// <summary>
/// A flying seed (the boss's wisp): it flies along its up at speed and, when it meets a platform,
/// puts a walker there (standing on the surface, up along its normal) and is gone. Meeting a wall,
/// or flying for lifeTime seconds, it is gone without a walker.
/// </summary>
public class CreateWalkerOnCollision : MonoBehaviour
{
    public Walker walkerPrefab;
    public Walker.Movement walkerMovement = Walker.Movement.RIGHT;
    public float speed = 6f;
    public float lifeTime = 10f;
    public LayerMask platformLayers;
    public LayerMask wallLayers;

    private float _age;

    private void FixedUpdate()
    {
        _age += Time.deltaTime;
        if (_age >= lifeTime)
        {
            Destroy(gameObject);
            return;
        }

        Vector2 direction = transform.up;
        float step = speed * Time.deltaTime;
        RaycastHit2D hit = Physics2D.Raycast(transform.position, direction, step, platformLayers | wallLayers);
        if (hit.collider == null)
        {
            transform.position += (Vector3)(direction * step);
            return;
        }

        Platform platform = hit.collider.GetComponentInParent<Platform>();
        if (platform != null && platformLayers.Contains(hit.collider.gameObject.layer))
        {
            CreateWalker(hit);
        }
        Destroy(gameObject);
    }

    private Walker CreateWalker(RaycastHit2D hit)
    {
        Walker walker = Instantiate(walkerPrefab);
        walker.transform.position = hit.point;
        walker.transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(hit.normal.y, hit.normal.x) * Mathf.Rad2Deg - 90);
        walker.SetMovement(walkerMovement);
        return walker;
    }
}
