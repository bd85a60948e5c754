/*
 * Spawns an enemy on one of several ground colliders, picked at random each time. It takes the
 * collider's horizontal extent, narrowed to the main camera's view when onlyOnScreen is set, and
 * picks a random point in it. It then casts a ray back toward the ground from directionToCreate
 * away. The enemy appears at the hit point, facing the surface normal, only when that ray hits the
 * chosen ground.
 */
using UnityEngine;

public class GroundEnemySpawner : FighterSpawner {

    [System.Serializable]
    public class SpawnCollider {
        public Collider2D ground;
        public Vector3 directionToCreate;
    }

    [Header("Grounds")]
    public SpawnCollider[] placesToSpawn;
    public LayerMask groundLayer;
    public LayerMask obstacleLayer;
    public bool onlyOnScreen = true;

    public void OnDrawGizmosSelected() {
        Gizmos.color = Color.red;
        foreach (var coll in placesToSpawn) {
            Gizmos.DrawCube(coll.ground.bounds.center, coll.ground.bounds.size);
            Gizmos.DrawLine(coll.ground.bounds.center, coll.ground.bounds.center + coll.directionToCreate);
        }
    }

    protected override void Spawn() {

        var selectedGround = placesToSpawn[Random.Range(0, placesToSpawn.Length)];

        float randomRange = Random.Range(0, 1f);
        Vector3 direction = selectedGround.directionToCreate * -1;

        Vector3 randomPlace;

        var realMaxBounds = selectedGround.ground.bounds;
        Vector2 pointLeft;
        Vector2 pointRight;
        if (onlyOnScreen)
            GetSpawnPositionLimitersInCamera(Camera.main, realMaxBounds, out pointLeft, out pointRight);
        else
            GetSpawnPositionLimitersFree(realMaxBounds, out pointLeft, out pointRight);

        // When the ground lies fully off screen, the clamped left edge passes the right edge and
        // this spawn is skipped until the next period.
        if (pointRight.x - pointLeft.x < 0) {
            return;
        }
        // A linear blend between the edges: randomRange 0.25 with x from 2 to 10 gives 0.25*2 +
        // 0.75*10 = 8.
        randomPlace = pointLeft * randomRange + pointRight * (1 - randomRange);

        // The ray starts directionToCreate away from the point and runs back up to 10 units.
        // Obstacles are included in the mask, so one in between is hit first and fails the check
        // below.
        var hit = Physics2D.Raycast(randomPlace + selectedGround.directionToCreate, direction, 10, obstacleLayer | groundLayer);

        // A zero distance means the hit is at the very start of the ray, for example when the
        // start point already lies inside a collider, and it is rejected.
        if (hit.collider == selectedGround.ground && hit.distance > 0) {
            var newMonster = Instantiate(enemyToCreate);
            newMonster.transform.position = hit.point;
            newMonster.transform.up = hit.normal;
        }

    }

    protected void GetSpawnPositionLimitersInCamera(Camera camera, Bounds bounds, out Vector2 left, out Vector2 right) {
        var minCameraScreenPos = camera.ScreenToWorldPoint(new Vector2(0, 0));
        var maxCameraScreenPos = camera.ScreenToWorldPoint(new Vector2(Screen.width, Screen.height));

        // The z value is dropped when this is stored in the Vector2; y is the centre height of the
        // bounds.
        left = new Vector3(Mathf.Max(bounds.min.x, minCameraScreenPos.x), bounds.center.y, bounds.center.y);
        right = new Vector3(Mathf.Min(bounds.max.x, maxCameraScreenPos.x), bounds.center.y, bounds.center.y);
    }

    protected void GetSpawnPositionLimitersFree(Bounds bounds, out Vector2 left, out Vector2 right) {
        left = new Vector3(bounds.min.x, bounds.center.y, bounds.center.y);
        right = new Vector3(bounds.max.x, bounds.center.y, bounds.center.y);
    }

}
